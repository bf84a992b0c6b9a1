// Replacement of iTween: MoveTo/ScaleTo/ShakePosition move the transform over time and send the onstart/onupdate/oncomplete callbacks.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInCubic,
        easeOutCubic,
        easeOutExpo,
    }

    private string m_sType;                             // "move", "scale" or "shake"
    private Hashtable m_kArgs;
    private float m_fTime;
    private float m_fDelay;
    private float m_fRunning;
    private bool m_bStarted;
    private bool m_bLoop;
    private EaseType m_eEase;
    private Vector3 m_kFrom;
    private Vector3 m_kTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    // Moves to "position" (world space).
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move");
    }

    // Scales to "scale" (local scale).
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale");
    }

    // Shakes the position by up to "amount", dying away, and puts it back.
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, "shake");
    }

    private static void Launch(GameObject target, Hashtable args, string type)
    {
        Hashtable clean = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            clean[entry.Key.ToString().ToLower()] = entry.Value;
        }
        iTween tween = target.AddComponent<iTween>();
        tween.m_sType = type;
        tween.m_kArgs = clean;
        tween.m_fTime = clean.Contains("time") ? Convert.ToSingle(clean["time"]) : 1f;
        tween.m_fDelay = clean.Contains("delay") ? Convert.ToSingle(clean["delay"]) : 0f;
        tween.m_bLoop = clean.Contains("looptype") && clean["looptype"].ToString().ToLower() == "loop";
        // Enum.Parse throws on any ease name but these three, while real iTween has many more; a
        // "pingPong" loop type is treated here as no loop.
        tween.m_eEase = clean.Contains("easetype") ? (EaseType)Enum.Parse(typeof(EaseType), clean["easetype"].ToString()) : EaseType.easeOutExpo;
    }

    // Starts the running tween again from its beginning.
    public void ReStart()
    {
        m_fRunning = 0f;
    }

    protected void Update()
    {
        if (!m_bStarted)
        {
            m_fDelay -= Time.deltaTime;
            if (m_fDelay > 0f)
            {
                return;
            }
            m_bStarted = true;
            m_kFrom = m_sType == "scale" ? transform.localScale : transform.position;
            // Only the "position", "scale" and "amount" keys are read; real iTween also takes
            // single "x", "y" or "z" axes, a Transform as target and "speed" in place of "time",
            // none of which this stub reads.
            m_kTo = (Vector3)m_kArgs[m_sType == "move" ? "position" : m_sType == "scale" ? "scale" : "amount"];
            CallBack("onstart");
        }
        m_fRunning += Time.deltaTime;
        float t = m_fTime > 0f ? Mathf.Clamp01(m_fRunning / m_fTime) : 1f;
        if (m_sType == "shake")
        {
            float left = 1f - t;
            transform.position = m_kFrom + new Vector3(UnityEngine.Random.Range(-m_kTo.x, m_kTo.x) * left, UnityEngine.Random.Range(-m_kTo.y, m_kTo.y) * left, UnityEngine.Random.Range(-m_kTo.z, m_kTo.z) * left);
        }
        else
        {
            Vector3 v = t >= 1f ? m_kTo : m_kFrom + (m_kTo - m_kFrom) * Ease(t);
            if (m_sType == "move")
            {
                transform.position = v;
            }
            else
            {
                transform.localScale = v;
            }
        }
        CallBack("onupdate");
        if (t < 1f)
        {
            return;
        }
        if (m_bLoop)
        {
            m_fRunning = 0f;
            return;
        }
        CallBack("oncomplete");
        Destroy(this);
    }

    private float Ease(float t)
    {
        switch (m_eEase)
        {
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            default:
                return 1f - Mathf.Pow(2f, -10f * t);
        }
    }

    // Sends the named callback to its "...target" (default: this GameObject) with its "...params".
    private void CallBack(string name)
    {
        string method = m_kArgs[name] as string;
        if (method == null)
        {
            return;
        }
        GameObject target = m_kArgs[name + "target"] as GameObject;
        if (target == null)
        {
            target = gameObject;
        }
        target.SendMessage(method, m_kArgs[name + "params"], SendMessageOptions.DontRequireReceiver);
    }
}
