// The game server's plain stand-in: the chat server (ChatMgr connects to it after the account login).
using System.Collections.Generic;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// ChatMgr's login (who the connection speaks for) and its chat: world to everyone, town to the players in the same
    /// scene, guild to the same guild, private to the named player and back to the sender; the sender's own world, town
    /// and guild words are shown by its client, so they are not sent back.
    /// </summary>
    internal class ChatServer : MessageServer
    {
        private const uint MODE_WORLD = 0;                  // ChatMode
        private const uint MODE_CITY = 1;
        private const uint MODE_SILIAO = 2;
        private const uint MODE_BANGPAI = 3;
        private const uint RESULT_SUCCESS = 0;
        private const uint RESULT_NOT_ONLINE = 1;           // S2C_Chat_Respond: the private chat's player is not here

        private readonly Dictionary<Session, C2S_ChatLogin_Request> m_kSpeakers = new Dictionary<Session, C2S_ChatLogin_Request>();

        public ChatServer(GameServer kServer)
            : base(kServer, "chat")
        {
        }

        protected override void OnDisconnect(Session s)
        {
            m_kSpeakers.Remove(s);
        }

        /// <summary>Sent on connecting and again when the guild changes: the latest tells who this connection is.</summary>
        private void C2S_ChatLogin_Request(Session s, C2S_ChatLogin_Request msg)
        {
            foreach (KeyValuePair<Session, C2S_ChatLogin_Request> kPair in new List<KeyValuePair<Session, C2S_ChatLogin_Request>>(m_kSpeakers))
            {
                if (kPair.Key != s && kPair.Value.uPlayerGuid == msg.uPlayerGuid)
                {
                    m_kSpeakers.Remove(kPair.Key);
                }
            }
            m_kSpeakers[s] = msg;
        }

        private void C2S_Chat_Request(Session s, C2S_Chat_Request msg)
        {
            C2S_ChatLogin_Request kFrom;
            if (!m_kSpeakers.TryGetValue(s, out kFrom) || string.IsNullOrEmpty(msg.sWords))
            {
                return;
            }
            S2C_Chat_Notify kNotify = new S2C_Chat_Notify();
            kNotify.uChatMode = msg.uChatMode;
            kNotify.uFromGuid = kFrom.uPlayerGuid;
            kNotify.sFromName = kFrom.sPlayerName;
            kNotify.sToName = msg.sToName;
            kNotify.sWords = msg.sWords;
            kNotify.uPlayerType = kFrom.uPlayerType;
            S2C_Chat_Respond kRespond = new S2C_Chat_Respond();
            kRespond.uRetCode = RESULT_SUCCESS;
            if (msg.uChatMode == MODE_SILIAO)
            {
                Session kTo = null;
                foreach (KeyValuePair<Session, C2S_ChatLogin_Request> kPair in m_kSpeakers)
                {
                    if (kPair.Value.sPlayerName == msg.sToName && kPair.Key != s)
                    {
                        kTo = kPair.Key;
                    }
                }
                if (kTo == null)
                {
                    kRespond.uRetCode = RESULT_NOT_ONLINE;
                    s.Send(kRespond);
                    return;
                }
                kTo.Send(kNotify);
                s.Send(kNotify);
                s.Send(kRespond);
                return;
            }
            foreach (KeyValuePair<Session, C2S_ChatLogin_Request> kPair in m_kSpeakers)
            {
                if (kPair.Key != s && Hears(kFrom, kPair.Value, msg.uChatMode))
                {
                    kPair.Key.Send(kNotify);
                }
            }
            s.Send(kRespond);
        }

        private bool Hears(C2S_ChatLogin_Request kFrom, C2S_ChatLogin_Request kOther, uint uChatMode)
        {
            switch (uChatMode)
            {
                case MODE_WORLD:
                    return true;
                case MODE_CITY:
                    return m_kServer.IsInSameScene(kFrom.uPlayerGuid, kOther.uPlayerGuid);
                case MODE_BANGPAI:
                    return !string.IsNullOrEmpty(kFrom.sGuildName) && kFrom.sGuildName == kOther.sGuildName;
                default:
                    return false;
            }
        }
    }
}
