/*
 * Caches the player's mail by mail ID, keeps a mailbox state that drives a red-point badge, and
 * exchanges mail requests and replies with the server. Send methods issue requests, and the
 * matching result handlers deserialize the replies and forward them to the UIMailbox screen
 * through UIMgr. Only OnMailListResult rebuilds the cache: it replaces it wholesale, sorts it
 * newest first and recomputes the state. Deletions and attachment claims reach the cache only
 * through DeleteMailByID and the Update methods.
 */
using UnityEngine;
using System.Collections.Generic;
using vallerel;
using TorteVia_Mobile_NETLIB;

namespace AssemblyCSharp
{
    public class MailboxMgr : Singleton<MailboxMgr>
    {
        /// <summary>
        /// MailState_HasNew has the same value as MailState_New, so the two compare equal.
        /// </summary>
        public enum MailState
        { 
            MailState_New,
            MailState_Show,
            MailState_Hide,
            MailState_HasNew = MailState_New,
        };

        /// <summary>
        /// Keyed by each mail's nMailID.
        /// </summary>
        private Dictionary<ulong, Mail_Info> m_MailDictionary = new Dictionary<ulong, Mail_Info>();
        /// <summary>
        /// Stays hidden until a mail list or a new-mail notice arrives.
        /// </summary>
        private MailState m_hasNewMail = MailState.MailState_Hide;
        
        public MailState HasNewMail
        {
            get { return m_hasNewMail; }
            set { m_hasNewMail = value; }
        }

        /// <summary>
        /// Returns the live dictionary, so callers that change it change the cache directly.
        /// </summary>
        public Dictionary<ulong, Mail_Info> MailList
        {
            get { return m_MailDictionary; }
        }

        public void DeleteMailByID(ulong mailID)
        {
            m_MailDictionary.Remove(mailID);
        }

        /// <summary>
        /// Returns null when the ID is not cached.
        /// </summary>
        public Mail_Info GetMailInfo(ulong mailID)
        {
            Mail_Info stMailInfo = null;
            m_MailDictionary.TryGetValue(mailID, out stMailInfo);
            return stMailInfo;
        }

        /// <summary>
        /// Unknown IDs are ignored without notice, and the badge state is not recomputed here.
        /// </summary>
        public void UpdateMailReadByID(ulong mailID, MailReadState eReadStatus)
        {
            Mail_Info stMailInfo = null;
            m_MailDictionary.TryGetValue(mailID, out stMailInfo);
            if (stMailInfo != null)
            {
                stMailInfo.eReadStatus = eReadStatus;
            }
        }

        public void UpdateMailReceiveByID(ulong mailID, IfHasAttachment eHasAttachment)
        {
            Mail_Info stMailInfo = null;
            m_MailDictionary.TryGetValue(mailID, out stMailInfo);
            if (stMailInfo != null)
            {
                stMailInfo.eHasAttachment = eHasAttachment;
            }
        }

        public void OnMailListResult(CNetRecvMsg msg)
        {
            // A reply holding a duplicate nMailID would make Add throw, leaving the cache partly
            // filled.
            m_MailDictionary.Clear();
            S2C_Get_Mail_List_Respond stResponse = msg.DeSerializeProtocol<S2C_Get_Mail_List_Respond>();
            foreach (var stMailInfo in stResponse.mailList)
            {
                m_MailDictionary.Add(stMailInfo.nMailID, stMailInfo);
            }
            SortByTime();
            UIMgr.instance.SendMessage<UIMailbox>("LoadMails");

        }

        /// <summary>
        /// The cache is not changed here; removing entries is left to DeleteMailByID.
        /// </summary>
        public void OnDeleteMailResult(CNetRecvMsg msg)
        {
            S2C_Delete_Mail_Respond stResponse = msg.DeSerializeProtocol<S2C_Delete_Mail_Respond>();
            UIMgr.instance.SendMessage<UIMailbox, S2C_Delete_Mail_Respond>("DeleteMails", stResponse);
        }

        public void OnReceiveMailResult(CNetRecvMsg msg)
        {
            S2C_Get_Mail_Attach_Respond stResponse = msg.DeSerializeProtocol<S2C_Get_Mail_Attach_Respond>();
            UIMgr.instance.SendMessage<UIMailbox, S2C_Get_Mail_Attach_Respond>("ReceiveMails", stResponse);
        }

        /// <summary>
        /// With an empty cache a full list is requested, and its result sets the state; otherwise
        /// the state becomes New and the badge is refreshed directly.
        /// </summary>
        public void OnNewMailNotify(CNetRecvMsg msg)
        {
            if(m_MailDictionary.Count == 0)
            {
                SendMailListMsg();
            }
            else
            {
                m_hasNewMail = MailState.MailState_New;
                Singleton<RedPointEvent>.Instance.SendMessage(SystemType.MailBox);
            }
        }

        public void SendMailListMsg()
        {
            C2S_Get_Mail_List_Request stRequest = new C2S_Get_Mail_List_Request();
            NetWorkMgr.NetWork.SendNetMessage(stRequest);
        }

        public void SendDeleteMailMsg(List<ulong> mailGuidList)
        {
            C2S_Delete_Mail_Request stRequest = new C2S_Delete_Mail_Request();
            foreach (ulong mailGuid in mailGuidList)
            {
                stRequest.nMailIDList.Add(mailGuid);
            }
            NetWorkMgr.NetWork.SendNetMessage(stRequest);
            
        }

        public void SendReadMailMsg(ulong mailGuid)
        {
            C2S_Read_Mail_Request stRequest = new C2S_Read_Mail_Request();
            stRequest.nMailI = mailGuid;
            NetWorkMgr.NetWork.SendNetMessage(stRequest);
        }

        public void SendReceiveMailMsg(List<ulong> mailGuidList)
        {
            C2S_Get_Mail_Attach_Request stRequest = new C2S_Get_Mail_Attach_Request();
            foreach (ulong mailGuid in mailGuidList)
            {
                stRequest.nMailIDList.Add(mailGuid);
            }
            NetWorkMgr.NetWork.SendNetMessage(stRequest);
        }

        /// <summary>
        /// Reorders the cache by nSendDataTime, newest first, by copying it to a list, sorting it,
        /// clearing the cache and adding the entries back in order.
        /// </summary>
        private void SortByTime()
        {
            var dicSort = new List<KeyValuePair<ulong, Mail_Info>>(m_MailDictionary);
            dicSort.Sort((s1, s2) =>
            {
                return s2.Value.nSendDataTime.CompareTo(s1.Value.nSendDataTime);
            });
            m_MailDictionary.Clear();
            m_hasNewMail = MailState.MailState_Hide;
            foreach (var s in dicSort)
            {
                // Gives New if any mail is unread, otherwise Show if any has an attachment,
                // otherwise Hide; for example, [read with attachment, unread] gives Show and then
                // New, and an unread mail seen first blocks the attachment check.
                if (s.Value.eReadStatus == MailReadState.MRS_NOREAD)
                {
                    m_hasNewMail = MailState.MailState_New;
                }
                if (s.Value.eHasAttachment == IfHasAttachment.IHA_YES && m_hasNewMail != MailState.MailState_New)
                {
                    m_hasNewMail = MailState.MailState_Show;
                }
                m_MailDictionary.Add(s.Value.nMailID, s.Value);
            }
            Singleton<RedPointEvent>.Instance.SendMessage(SystemType.MailBox);
        }
    }
}
