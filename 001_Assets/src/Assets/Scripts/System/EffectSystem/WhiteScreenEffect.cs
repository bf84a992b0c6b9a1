/*
 * Fades a full-screen white texture from opaque to transparent over m_fTimeLength seconds, counted
 * from Start, and then destroys its own GameObject.
 */
using AssemblyCSharp;
using UnityEngine;

public class WhiteScreenEffect: MonoBehaviour
{
    private float m_fBeginTime;
    public Texture2D m_kTexture;
    public float m_fTimeLength = 1.0f;
	void Start () 
    {
        m_fBeginTime = Time.time;
        m_kTexture = Resources.Load("Effect/White") as Texture2D;
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    void OnGUI()
    {
        // t is the fraction of the fade that has elapsed. With the default 1 second, 0.5 s after
        // Start t is 0.5 and alpha is 0.5.
        float t = (Time.time - m_fBeginTime) / m_fTimeLength;
        if (t >= 1.0f)
        {
            // Unity finishes Destroy at the end of the frame, so this call still draws once, at
            // alpha 0.
            Destroy(gameObject);
        }
        float fAlpha = Mathf.Lerp(1.0f, 0.0f, t);
        fAlpha = Mathf.Clamp01(fAlpha);
        Color color = Color.white;
        color.a = fAlpha;
        GUI.color = color;
        GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),m_kTexture);
    }

    void OnDestroy()
    {

    }
}
