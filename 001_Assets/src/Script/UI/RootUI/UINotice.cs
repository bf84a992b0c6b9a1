/*
 * Scrolls queued broadcast messages one at a time across a label, from the right screen edge to
 * the left, and closes the UI through UIMgr once no message is left. AddBroadcast appends to a
 * first-in, first-out list. Update watches the label's position and has ScrollMessage start a
 * position tween for the next message.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class UINotice : UILogicBase
    {
        public static string assetUrl = "UI/UINotice.zwres";
        UILabel m_lblBroadcast;
        List<string> m_scrollMsgList;
        float m_textWidth;

        void Start()
        {
            m_lblBroadcast = transform.FindChild("Camera/Anchor/Panel/Label_Notice").GetComponent<UILabel>();
            BeginUi(gameObject);
        }

        void Update()
        {
            // Moves on when the label sits exactly at the tween's end point or at x 0. A null or
            // empty queue closes the UI.
            if (m_lblBroadcast.transform.localPosition.x == -Screen.width / 2 - m_textWidth || m_lblBroadcast.transform.localPosition.x == 0)
            {
                if (!ScrollNextMessage())
                    UIMgr.instance.CloseUi<UINotice>();
            }
        }

        public void AddBroadcast( string msg)
        {
            if (m_scrollMsgList == null)
                m_scrollMsgList = new List<string>();
            
            m_scrollMsgList.Add(msg);
        }

        private bool ScrollNextMessage()
        {
            if (m_scrollMsgList == null)
                return false;

            if (m_scrollMsgList.Count == 0)
            {
                // An empty queue also blanks the label before the UI closes.
                m_lblBroadcast.text = null;
                return false ;
            }
            ScrollMessage(m_scrollMsgList[0]);
            m_scrollMsgList.RemoveAt(0);
            return true ;
        }

        private void ScrollMessage(string msg)
        {
            m_lblBroadcast.text = msg;
            // Width is estimated as font size times character count. For example, size 20 and 10
            // characters give 200.
            m_textWidth = m_lblBroadcast.fontSize * m_lblBroadcast.text.Length;
            m_lblBroadcast.transform.localPosition = new Vector3(Screen.width / 2, m_lblBroadcast.transform.localPosition.y, m_lblBroadcast.transform.localPosition.z);
            // The text moves a tenth of the screen width per second. A width of 800 and text of
            // 200 give (800 + 200) / 80 = 12.5 seconds.
            float duration = (Screen.width + m_textWidth) / (Screen.width / 10);
            TweenPosition.Begin(m_lblBroadcast.gameObject, duration, new Vector3(-Screen.width / 2 - m_textWidth, m_lblBroadcast.transform.localPosition.y, m_lblBroadcast.transform.localPosition.z));
        }
    }
}
