// Replacement of NGUI (NGUITools, NGUIMath, NGUIDebug, RealTime): the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        return Attach(parent, new GameObject());
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        return Attach(parent, Object.Instantiate(prefab) as GameObject);
    }

    // Puts go under parent with a reset local transform and the parent's layer.
    private static GameObject Attach(GameObject parent, GameObject go)
    {
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Unlike NGUI, a Transform is not turned into its GameObject first, and outside play mode this
    /// still calls Object.Destroy rather than DestroyImmediate.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj != null)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.transform.parent = null;
            }
            Object.Destroy(obj);
        }
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null)
        {
            Object.DestroyImmediate(obj);
        }
    }

    // A box collider that covers the widgets of go.
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }

    internal static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    // UICamera reaches only what has no collider or an enabled one.
    internal static bool IsColliderEnabled(Component comp)
    {
        Collider col = comp.GetComponent<Collider>();
        return col == null || col.enabled;
    }

    // Switches the collider (or, without one, the behaviour) so that UICamera reaches it or not.
    internal static void SetColliderEnabled(Behaviour comp, bool value)
    {
        Collider col = comp.GetComponent<Collider>();
        if (col != null)
        {
            col.enabled = value;
        }
        else
        {
            comp.enabled = value;
        }
    }
}

public static class NGUIMath
{
    // World-space bounds of the widgets under trans.
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, bool considerInactive = false)
    {
        return WidgetBounds(trans.GetComponentsInChildren<UIWidget>(considerInactive), null, trans.position);
    }

    // Bounds of the widgets under content, in relativeTo's space.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        return WidgetBounds(content.GetComponentsInChildren<UIWidget>(false), relativeTo, Vector3.zero);
    }

    private static Bounds WidgetBounds(UIWidget[] widgets, Transform relativeTo, Vector3 empty)
    {
        if (widgets.Length == 0)
        {
            return new Bounds(empty, Vector3.zero);
        }
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        foreach (UIWidget w in widgets)
        {
            Vector4 d = w.drawingDimensions;
            for (int i = 0; i < 4; ++i)
            {
                Vector3 p = w.transform.TransformPoint(new Vector3(i < 2 ? d.x : d.z, i % 2 == 0 ? d.y : d.w, 0f));
                if (relativeTo != null)
                {
                    p = relativeTo.InverseTransformPoint(p);
                }
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}

public static class NGUIDebug
{
    /// <summary>
    /// This stub only writes to the Unity console, while NGUI's NGUIDebug also shows the lines on
    /// screen.
    /// </summary>
    public static void Log(params object[] objs)
    {
        Debug.Log(string.Join(", ", objs));
    }
}

public static class RealTime
{
    // Time that ignores the time scale.
    public static float time
    {
        get { return Time.realtimeSinceStartup; }
    }
}
