/*
 * Keeps a priority-ordered queue of system notice texts and makes sure the UISystemNotice panel is
 * running to show them. AddSystemNotice inserts a message and, if m_isRun is false, sets it and
 * either opens the panel or sends it "StartSystemNotice"; texts are taken off through
 * GetSysNoticeContent. After construction, only the isRun setter can set m_isRun back to false.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

namespace AssemblyCSharp
{
public class SystemNoticeMgr : Singleton<SystemNoticeMgr>
{
    private struct MessageContent
    {
        public uint priority;
        public string content;
    }

    private List<MessageContent> m_MessageList;
    private bool m_isRun;

    public SystemNoticeMgr()
    {
        m_MessageList = new List<MessageContent>();
        m_isRun = false;
    }

    public void AddSystemNotice(string content,uint priority)
    {
        MessageContent message;
        message = new MessageContent();
        message.priority = priority;
        message.content = content;
        if (m_MessageList.Count == 0)
        {
            m_MessageList.Add(message);
        }
        else
        {
            int length = m_MessageList.Count;
            // Inserts before the first entry with a strictly larger priority, so smaller numbers
            // come out first and equal priorities keep arrival order: with [1,3], adding 2 gives
            // [1,2,3], and another 3 goes after the existing 3.
            for (int i = 0; i < length; i++)
            {
                if (priority < m_MessageList[i].priority)
                {
                    m_MessageList.Insert(i, message);
                    break;
                }
            }
            // An unchanged count means no insert happened, so the message goes at the end.
            if(length == m_MessageList.Count)
            {
                m_MessageList.Add(message);
            } 
        }
        
        if(!m_isRun)
        {
            m_isRun = true;
            if (UIMgr.instance.IsOpen<UISystemNotice>() == false)
            {
                UIMgr.instance.ShowUi<UISystemNotice>();
            }
            else
            {
                UIMgr.instance.SendMessage<UISystemNotice>("StartSystemNotice");
            }
        }

        
    }

    
    public string GetSysNoticeContent()
    {
        // Removes and returns the head; an empty queue returns null.
        if(m_MessageList.Count != 0)
        {
            string content = m_MessageList[0].content;
            m_MessageList.RemoveAt(0);                 
            return content;
        }
        return null;
    }

    public bool isRun
    {
        set
        {
            m_isRun = value;
        }
        get
        {
            return m_isRun;
        }
    }
    public bool ListIsEmpty
    {
        get
        {
            if(m_MessageList.Count == 0)
            {
                return true;
            }
            return false;
        }
    }
}
}
