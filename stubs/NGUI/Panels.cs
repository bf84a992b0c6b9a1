// Replacement of NGUI (UIPanel, UIDrawCall, UIRoot, UICamera, UIAnchor): panels hold depth, render queue and clipping; nothing is drawn.
using UnityEngine;

public static class UIDrawCall
{
    public enum Clipping
    {
        None,
        SoftClip,
    }
}

public class UIPanel : MonoBehaviour
{
    public enum RenderQueue
    {
        Automatic,
        StartAt,
    }

    public int depth;
    public float alpha = 1f;
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion;                      // centre x, y and size z, w in the panel's space
    public Vector2 clipOffset;                          // moved against the transform by SpringPanel and UIScrollView
    public Vector2 clipSoftness = new Vector2(4f, 4f);

    public Vector4 finalClipRegion
    {
        get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
    }

    public Vector2 GetViewSize()
    {
        return clipping != UIDrawCall.Clipping.None ? new Vector2(baseClipRegion.z, baseClipRegion.w) : new Vector2(Screen.width, Screen.height);
    }

    public bool IsVisible(Vector3 worldPos)
    {
        if (alpha < 0.001f)
        {
            return false;
        }
        if (clipping == UIDrawCall.Clipping.None)
        {
            return true;
        }
        Vector3 pos = transform.InverseTransformPoint(worldPos);
        Vector4 cr = finalClipRegion;
        return Mathf.Abs(pos.x - cr.x) <= cr.z * 0.5f && Mathf.Abs(pos.y - cr.y) <= cr.w * 0.5f;
    }

    // Nothing is drawn, so there is no geometry to rebuild.
    public void SetDirty()
    {
    }

    public void Refresh()
    {
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        FixedSize,
        FixedWidth,
    }

    public Scaling scalingStyle = Scaling.FixedSize;
    public int manualWidth = 1280;
    public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;
}

public class UICamera : MonoBehaviour
{
    private static GameObject s_kSelected;

    // The object with the input focus: changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.
    public static GameObject selectedObject
    {
        get { return s_kSelected; }
        set
        {
            if (s_kSelected == value)
            {
                return;
            }
            GameObject old = s_kSelected;
            s_kSelected = value;
            if (old != null)
            {
                old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            }
            if (value != null)
            {
                value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
