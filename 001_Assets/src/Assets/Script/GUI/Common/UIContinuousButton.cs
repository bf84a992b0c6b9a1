/*
 * Turns a held button into repeated click events that come faster the longer it is held, while a
 * short tap fires one click with a sound. OnPress starts and stops the timing, and Update fires
 * repeats once m_fMaxWaitTime has passed. m_bContinuous keeps the click sent on release from
 * firing again once repeats have begun.
 */
using UnityEngine;
using System;

namespace AssemblyCSharp
{
public class UIContinuousButton : MonoBehaviour 
{
	public Action<GameObject> m_EventOnClicked=null;
	private float m_fWaitTime = 0.0f;
	private float m_fPressTime = 0.0f;
	private bool m_bContinuous = false;
	private bool m_bPressed = false;
	private int nClickCount = 0;

	public float m_fMinFireEventTime = 0.02f;
	public float m_fAcceleration = 0.1f;
	public float m_fMaxWaitTime = 0.4f;
	public float m_fVelocity = 0.3f;

	void Update()
	{
		if( m_bPressed )
		{
			m_fWaitTime += BtDateTime.DeltaTime;
			if (m_fWaitTime > m_fMaxWaitTime)
			{
                if (null == CameraMgr.instance.uiCamera)
                {
                    return;
                }
                Vector3 mp = Input.mousePosition;
                Ray ray=CameraMgr.instance.uiCamera.ScreenPointToRay(mp);
                RaycastHit hit;
                // Repeats are skipped while the pointer is over another collider on layer 8 within
                // 100 units; when nothing is hit they continue.
                if (Physics.Raycast(ray, out hit, 100, 1 << 8))
                {
                    if (null == hit.collider.transform)
                    {
                        return;
                    }
                    if (hit.collider.transform != transform)
                    {
                        return;
                    }
                }
                    // The repeat interval shrinks with hold time. With the defaults, a hold of 1.4
                    // s gives (1.4 - 0.4) * 0.1 = 0.1, so 0.3 - 0.1 = 0.2 s. From about 3.2 s on,
                    // the interval is clamped to 0.02 s.
                    float fWaitTimeOverflow = ( m_fWaitTime - m_fMaxWaitTime ) * m_fAcceleration;
				float fPressTime = m_fVelocity - fWaitTimeOverflow;
				fPressTime = fPressTime < m_fMinFireEventTime ? m_fMinFireEventTime : fPressTime;
				m_fPressTime += BtDateTime.DeltaTime;
				if( m_fPressTime >= fPressTime )
				{
					m_bContinuous = true;
					m_fPressTime = 0.0f;
					if( null != m_EventOnClicked )
					{
						m_EventOnClicked(this.gameObject);
					}
				}
			}
		}
	}

	void OnClick()
	{
		if( false == m_bContinuous )
		{
            if( null != m_EventOnClicked )
            {
                m_EventOnClicked(this.gameObject);
                SoundManager.instance.PlaySoundEffect("ClickSound");

            }
		}		
	}

    void OnPress(bool bPressed)
    {
		m_bPressed = bPressed;
		if( bPressed )
		{
			m_bContinuous = false;
			m_fWaitTime = 0.0f;
		}
    }
}
}
