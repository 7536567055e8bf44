using UnityEngine;

/// <summary>
/// The yes/no popup: its buttons call YesClick and CloseClick, which run the caller's callback with the
/// popup's object and then remove the popup when objectdestoy is set.
/// </summary>
public class UIPopup : MonoBehaviour
{
    public delegate void OnYesClick(GameObject g);
    public delegate void OnCloseClick(GameObject g);
    public OnYesClick OnYesCallback;
    public OnCloseClick OnCloseCallback;
    public bool objectdestoy;

    public void YesClick(GameObject g)
    {
        if (OnYesCallback != null) OnYesCallback(gameObject);
        if (objectdestoy) Destroy(gameObject);
    }

    public void CloseClick(GameObject g)
    {
        if (OnCloseCallback != null) OnCloseCallback(gameObject);
        if (objectdestoy) Destroy(gameObject);
    }
}
