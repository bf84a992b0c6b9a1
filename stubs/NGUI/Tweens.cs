// Replacement of NGUI (UITweener, TweenPosition, TweenRotation, TweenScale, TweenAlpha, UIPlayTween): tweens run in Update over Time and call onFinished.
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        PingPong,
    }

    public enum Method
    {
        Linear,
        EaseInOut,
    }

    public Style style = Style.Once;
    public Method method = Method.Linear;
    /// <summary>
    /// Null by default, so Sample passes the factor straight through; NGUI's UITweener starts with
    /// a gentle ease-in-out curve here.
    /// </summary>
    public AnimationCurve animationCurve;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool m_bStarted;
    private float m_fStartTime;
    private float m_fFactor;
    private float m_fDirection = 1f;

    /// <summary>
    /// Driven by Time.time and Time.deltaTime, so Time.timeScale slows or stops it; NGUI's tweeners
    /// ignore the time scale by default.
    /// </summary>
    protected void Update()
    {
        if (!m_bStarted)
        {
            m_bStarted = true;
            m_fStartTime = Time.time + delay;
        }
        if (Time.time < m_fStartTime)
        {
            return;
        }
        m_fFactor += (duration > 0f ? 1f / duration : 1000f) * m_fDirection * Time.deltaTime;
        if (style == Style.PingPong && (m_fFactor > 1f || m_fFactor < 0f))
        {
            m_fFactor = m_fFactor > 1f ? 1f - (m_fFactor - Mathf.Floor(m_fFactor)) : -m_fFactor - Mathf.Floor(-m_fFactor);
            m_fDirection = -m_fDirection;
        }
        if (style == Style.Once && (duration == 0f || m_fFactor > 1f || m_fFactor < 0f))
        {
            m_fFactor = Mathf.Clamp01(m_fFactor);
            Sample(m_fFactor);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(m_fFactor);
        }
    }

    private void Sample(float factor)
    {
        if (method == Method.EaseInOut)
        {
            factor -= Mathf.Sin(factor * 2f * Mathf.PI) / (2f * Mathf.PI);
        }
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(factor) : factor);
    }

    protected virtual void OnUpdate(float factor)
    {
    }

    public void Play(bool forward)
    {
        m_fDirection = forward ? 1f : -1f;
        enabled = true;
        Update();
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void ResetToBeginning()
    {
        m_bStarted = false;
        m_fFactor = m_fDirection < 0f ? 1f : 0f;
        Sample(m_fFactor);
    }

    // Starts (or restarts) a tween of type T on the GameObject; a zero duration jumps to the end.
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.m_bStarted = false;
        comp.m_fFactor = 0f;
        comp.m_fDirection = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }

    protected static T Finish<T>(T comp) where T : UITweener
    {
        if (comp.duration <= 0f)
        {
            comp.Sample(1f);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        return Finish(comp);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localEulerAngles = from * (1f - factor) + to * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        return Finish(comp);
    }
}

// Fades the widget (or else the panel) on its GameObject.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                return widget.alpha;
            }
            UIPanel panel = GetComponent<UIPanel>();
            return panel != null ? panel.alpha : 1f;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.alpha = value;
                return;
            }
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        return Finish(comp);
    }
}

// Plays the tweens on its GameObject when clicked.
public class UIPlayTween : MonoBehaviour
{
    /// <summary>
    /// Unlike NGUI's UIPlayTween, which has a tween target, trigger condition, group and child
    /// option, this one has no settings: it plays each UITweener on its own GameObject, forward
    /// when clicked.
    /// </summary>
    private void OnClick()
    {
        if (enabled)
        {
            Play(true);
        }
    }

    public void Play(bool forward)
    {
        foreach (UITweener tween in GetComponents<UITweener>())
        {
            tween.Play(forward);
        }
    }
}
