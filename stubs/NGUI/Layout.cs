// Replacement of NGUI (UIGrid, UITable): Reposition lays the active children out in cells or one below another.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;

    protected void Start()
    {
        Reposition();
    }

    /// <summary>
    /// Children go in hierarchy order with no sorting or pivot offset, both of which NGUI's UIGrid
    /// can apply.
    /// </summary>
    public void Reposition()
    {
        int x = 0;
        int y = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf)
            {
                continue;
            }
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    // One column, top down: each active child's widgets start where the previous child's ended.
    public void Reposition()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf)
            {
                continue;
            }
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
            Vector3 pos = t.localPosition;
            pos.y = y - b.max.y * t.localScale.y;
            t.localPosition = pos;
            // No padding is added between rows, unlike NGUI's UITable.
            y -= b.size.y * t.localScale.y;
        }
    }
}
