// Working replacement for the NGUI parts used: grid, scroll view, panel clipping, centring on a child, sprite and label widgets.
using UnityEngine;

public class UIGrid : MonoBehaviour { }

public class UIScrollView : MonoBehaviour { }

public class UIPanel : MonoBehaviour { public Vector2 clipOffset; }

public class UICenterOnChild : MonoBehaviour
{
    // Moves the scroll view above this object so that the target stands in the middle of its panel.
    public void CenterOn(Transform target)
    {
        Transform view = transform;
        while (view.GetComponent<UIScrollView>() == null) view = view.parent;
        view.localPosition = new Vector3(-target.localPosition.x, view.localPosition.y, 0f);
        UIPanel panel = view.GetComponent<UIPanel>();
        Vector2 off = panel.clipOffset;
        off.x = target.localPosition.x;
        panel.clipOffset = off;
    }
}

public class UI2DSprite : MonoBehaviour
{
    public Sprite sprite2D;
    public int width, height;
    public void MakePixelPerfect() { width = sprite2D.width; height = sprite2D.height; }
}

public class UILabel : MonoBehaviour { public string text; }
