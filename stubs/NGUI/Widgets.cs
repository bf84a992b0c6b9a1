// Replacement of NGUI (UIWidget, UILabel, UISprite, UITexture, UIFont, UIAtlas): widgets hold their state; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        Center,
        Left,
    }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int width = 100;
    public int height = 100;
    public int depth;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    // The widget's rectangle in its own space: left, bottom, right, top.
    public Vector4 drawingDimensions
    {
        get
        {
            float x0 = pivot == Pivot.Left ? 0f : -0.5f * width;
            float y0 = -0.5f * height;
            return new Vector4(x0, y0, x0 + width, y0 + height);
        }
    }
}

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
    }

    private string m_sText = "";

    public Color effectColor = Color.black;
    public int fontSize = 16;
    public int spacingY;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public UIFont bitmapFont;
    public Font trueTypeFont;

    public string text
    {
        get { return m_sText; }
        set { m_sText = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
    public enum Type
    {
        Simple,
        Partial,
    }

    public UIAtlas atlas;
    public string spriteName;
    public Type type = Type.Simple;
    public Vector4 border;
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Material material;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

    public void MakePixelPerfect()
    {
        if (mainTexture != null)
        {
            width = mainTexture.width;
            height = mainTexture.height;
        }
    }
}

public class UIFont : MonoBehaviour
{
}

/// <summary>
/// Empty here, unlike NGUI's UIAtlas, which holds the sprite list and material; no sprite name is
/// looked up in it.
/// </summary>
public class UIAtlas : MonoBehaviour
{
}
