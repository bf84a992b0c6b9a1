// Replacement of NGUI (UIScrollView, UIDragScrollView, UICenterOnChild, SpringPanel, UIDragDropItem, UIDragDropRoot): scrolling moves the panel's transform and clip offset; nothing is drawn.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public enum DragEffect
    {
        None,
        MomentumAndSpring,
    }

    public delegate void OnDragFinished();
    public delegate void DragDelegate(Vector3 offset);

    /// <summary>
    /// Unlike NGUI's UIScrollView, this stub takes no press or drag input and keeps no momentum;
    /// its own code never reads dragEffect, restrictWithinPanel or disableDragIfFits, and never
    /// calls onDragFinished or m_dDrag.
    /// </summary>
    public Movement movement = Movement.Horizontal;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public OnDragFinished onDragFinished;
    public DragDelegate m_dDrag;                        // the game's own hook, told each drag offset

    // Bounds of the content's widgets in the scroll view's space.
    public Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
    }

    private bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    private bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    // Scrolls so that the view shows the content at x (0 left, 1 right) and y (0 top, 1 bottom).
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel panel = GetComponent<UIPanel>();
        Bounds b = bounds;
        if (panel == null || b.min.x == b.max.x || b.min.y == b.max.y)
        {
            return;
        }
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        float soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? 1f : 0f;
        float left = b.min.x + hx - soft * panel.clipSoftness.x;
        float right = b.max.x - hx + soft * panel.clipSoftness.x;
        float bottom = b.min.y + hy - soft * panel.clipSoftness.y;
        float top = b.max.y - hy + soft * panel.clipSoftness.y;
        float ox = Mathf.Lerp(left, right, x);
        float oy = Mathf.Lerp(top, bottom, y);
        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (canMoveHorizontally) pos.x += clip.x - ox;
            if (canMoveVertically) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        panel.clipOffset = new Vector2(ox - panel.baseClipRegion.x, oy - panel.baseClipRegion.y);
    }

    public void ResetPosition()
    {
        SetDragAmount(0f, 0f, false);
        SetDragAmount(0f, 0f, true);
    }
}

/// <summary>
/// Empty here, unlike NGUI's UIDragScrollView, which passes the presses, drags and scroll-wheel
/// input on its object to a UIScrollView, so in this stub dragging a child moves nothing.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    // Moves the transform towards the target, shifting the panel's clip offset back so the view follows.
    protected void Update()
    {
        Vector3 before = transform.localPosition;
        // Uses Time.deltaTime, which Time.timeScale scales, so a paused game stops the spring;
        // NGUI's SpringPanel uses RealTime.deltaTime and keeps moving.
        int ms = Mathf.RoundToInt(Mathf.Min(Time.deltaTime, 1f) * 1000f);
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        }
        if (done && onFinished != null)
        {
            onFinished();
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    private GameObject m_kCentered;

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;

    public GameObject centeredObject
    {
        get { return m_kCentered; }
    }

    protected void OnEnable()
    {
        Recenter();
    }

    // as NGUI's: the children a prefab holds are there by Start
    protected void Start()
    {
        Recenter();
    }

    // Centres on the active child nearest to the panel's centre.
    public void Recenter()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null)
        {
            return;
        }
        Vector4 cr = panel.finalClipRegion;
        Vector3 center = panel.transform.TransformPoint(new Vector3(cr.x, cr.y, 0f));
        Transform closest = null;
        float best = float.MaxValue;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            float dist = (t.position - center).sqrMagnitude;
            if (t.gameObject.activeInHierarchy && dist < best)
            {
                best = dist;
                closest = t;
            }
        }
        if (closest != null)
        {
            CenterOn(closest);
        }
    }

    // Springs the panel so that the target sits at its centre, then calls onFinished.
    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (target == null || panel == null)
        {
            m_kCentered = null;
            return;
        }
        Transform pt = panel.transform;
        Vector4 cr = panel.finalClipRegion;
        Vector3 offset = pt.InverseTransformPoint(target.position) - new Vector3(cr.x, cr.y, 0f);
        offset.z = 0f;
        m_kCentered = target.gameObject;
        SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
    }
}

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction
    {
        None,
        PressAndHold,
    }

    public Restriction restriction = Restriction.None;
}

public class UIDragDropRoot : MonoBehaviour
{
}
