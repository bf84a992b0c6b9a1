// The game server's plain stand-in: the chat server (ChatMgr connects to it after the account login).
using TorteVia_Mobile_NETLIB;

namespace GameServerStandIn
{
    /// <summary>
    /// The chat messages are not in the protocol yet, so every message a client sends is passed on to everyone connected.
    /// </summary>
    internal class ChatServer : MessageServer
    {
        public ChatServer(GameServer kServer)
            : base(kServer, "chat")
        {
        }

        protected override void OnUnhandled(Session s, CNetRecvMsg msg)
        {
            foreach (Session kSession in m_aSessions.ToArray())
            {
                kSession.Send(msg.p_sName, msg.p_aBody);
            }
        }
    }
}
