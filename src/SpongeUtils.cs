/*
 * Sends one named message to the components of every object FindObjectsOfType returns, and
 * searches below a transform depth first, in child order, for the first descendant with the given
 * name, giving null when none matches.
 */
using UnityEngine;

/// <summary>
/// Scene helpers: a message to every active object, and a descendant found by name.
/// </summary>
public class SpongeUtils
{
    public static void BroadcastAll(string message)
    {
        foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject)))
        {
            go.SendMessage(message, null);
        }
    }

    public static GameObject getChildGameObject(Transform parent, string name, bool includeInactive)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            // An inactive child is skipped along with its whole subtree, because the recursive
            // search would only start from that child.
            if (!includeInactive && !child.gameObject.activeInHierarchy)
                continue;
            if (child.gameObject.name == name)
                return child.gameObject;
            GameObject found = getChildGameObject(child, name, includeInactive);
            if (found != null)
                return found;
        }
        return null;
    }
}
