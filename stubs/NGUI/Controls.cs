// Replacement of NGUI (UIButton, UIImageButton, UIToggle, UIInput, UISlider, UIScrollBar): controls hold their value and answer the click.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // A disabled button has its collider switched off, so UICamera no longer reaches it.
    public bool isEnabled
    {
        get { return enabled && NGUITools.IsColliderEnabled(this); }
        set { NGUITools.SetColliderEnabled(this, value); }
    }

    /// <summary>
    /// Unlike NGUI's UIButton, which sets UIButton.current while the onClick handlers run, this
    /// stub has no current button.
    /// </summary>
    private void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

/// <summary>
/// Only the sprite names are stored here; NGUI's UIImageButton also swaps the shown sprite on hover
/// and when it is disabled.
/// </summary>
public class UIImageButton : MonoBehaviour
{
    public string normalSprite;
    public string hoverSprite;
    public string disabledSprite;

    public bool isEnabled
    {
        get { return enabled && NGUITools.IsColliderEnabled(this); }
        set { NGUITools.SetColliderEnabled(this, value); }
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    private static List<UIToggle> s_kList = new List<UIToggle>();

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool m_bActive = true;
    private bool m_bStarted;

    public bool value
    {
        get { return m_bStarted ? m_bActive : startsActive; }
        set
        {
            if (!m_bStarted)
            {
                startsActive = value;
            }
            else if (group == 0 || value || optionCanBeNone)
            {
                Set(value);
            }
        }
    }

    protected void OnEnable()
    {
        s_kList.Add(this);
    }

    protected void OnDisable()
    {
        s_kList.Remove(this);
    }

    // As NGUI does, every toggle reports its starting state once.
    protected void Start()
    {
        m_bActive = !startsActive;
        m_bStarted = true;
        Set(startsActive);
    }

    private void OnClick()
    {
        if (enabled && NGUITools.IsColliderEnabled(this))
        {
            value = !value;
        }
    }

    private void Set(bool state)
    {
        if (!m_bStarted)
        {
            m_bActive = state;
            startsActive = state;
            return;
        }
        if (m_bActive == state)
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle tog in s_kList.ToArray())
            {
                if (tog != this && tog.group == group)
                {
                    tog.Set(false);
                }
            }
        }
        m_bActive = state;
        // A toggle changed from inside another toggle's callback does not call its own.
        if (current == null)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = null;
            }
        }
    }
}

public class UIInput : MonoBehaviour
{
    public enum Validation
    {
        None,
        Alphanumeric,
    }

    private string m_sValue = "";

    public int characterLimit;
    public Validation validation = Validation.None;
    public EventDelegate.Callback onSelected;
    public EventDelegate.Callback onDeselected;

    // As typed: characters the validation refuses are dropped, and the text is cut at characterLimit.
    public string value
    {
        get { return m_sValue; }
        set
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? "")
            {
                if (validation == Validation.None || char.IsAsciiLetterOrDigit(c))
                {
                    sb.Append(c);
                }
            }
            m_sValue = characterLimit > 0 && sb.Length > characterLimit ? sb.ToString(0, characterLimit) : sb.ToString();
            Transform kLabel = transform.Find("Label");
            if (kLabel != null)
            {
                kLabel.GetComponent<UILabel>().text = m_sValue;   // the input shows what was typed in its label
            }
        }
    }

    public bool isSelected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (value)
            {
                UICamera.selectedObject = gameObject;
            }
            else if (isSelected)
            {
                UICamera.selectedObject = null;
            }
        }
    }

    private void OnSelect(bool selected)
    {
        EventDelegate.Callback callback = selected ? onSelected : onDeselected;
        if (callback != null)
        {
            callback();
        }
    }
}

public class UISlider : MonoBehaviour
{
    private float m_fValue = 1f;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    public float value
    {
        get { return m_fValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (m_fValue != v)
            {
                // Unlike NGUI, no foreground or thumb is moved when the value changes.
                m_fValue = v;
                EventDelegate.Execute(onChange);
            }
        }
    }

    public float sliderValue
    {
        get { return value; }
        set { this.value = value; }
    }
}

public class UIScrollBar : MonoBehaviour
{
    /// <summary>
    /// A plain field in this stub, whereas NGUI clamps a scroll bar's value to 0..1 and calls its
    /// onChange handlers.
    /// </summary>
    public float value;
}
