// The game server's plain stand-in: one client connection; it writes frames as the network library reads them.
using System;
using System.IO;
using System.Net.Sockets;
using TorteVia_Mobile_NETLIB;

namespace GameServerStandIn
{
    internal class Session
    {
        private TcpClient m_kClient;
        private NetworkStream m_kStream;
        private bool m_bClosed;

        // the game server's view of this client (unused on the login and chat servers)
        internal Account m_kAccount;            // after C2S_CtrlAccountLogin
        internal Role m_kRole;                  // after the role login, until the return to role choice
        internal WorldInfo m_kWorld;            // the world it is in (null: none)
        internal int m_nSceneId;
        internal uint m_uEntityId;              // its player's entity id in that world
        internal float m_fX;
        internal float m_fZ;
        internal bool m_bSceneReady;            // C2S_ClientSceneReady came: it sees the others and they see it

        internal Session(TcpClient kClient)
        {
            m_kClient = kClient;
            m_kClient.NoDelay = true;
            m_kStream = kClient.GetStream();
        }

        internal NetworkStream p_kStream
        {
            get { return m_kStream; }
        }

        public bool p_bClosed
        {
            get { return m_bClosed; }
        }

        /// <summary>Sends a message under its type's full name; a broken connection is closed.</summary>
        public void Send(object kMessage)
        {
            Send(kMessage.GetType().FullName, NetFrame.Serialize(kMessage));
        }

        /// <summary>Sends a frame by name, e.g. a message the client registers by name only, with an empty body.</summary>
        public void Send(string sName, byte[] aBody)
        {
            if (m_bClosed)
            {
                return;
            }
            try
            {
                NetFrame.Write(m_kStream, sName, aBody);
                Console.WriteLine("   -> " + sName);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Close();
            }
        }

        /// <summary>Ends the connection after what was sent: the client reads it, then sees the end; nothing more is sent or handled.</summary>
        public void Close()
        {
            if (m_bClosed)
            {
                return;
            }
            m_bClosed = true;
            try
            {
                m_kClient.Client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                m_kClient.Close();
            }
        }

        /// <summary>Closes the socket (its reader ends, or the server stops).</summary>
        internal void End()
        {
            m_bClosed = true;
            m_kClient.Close();
        }
    }
}
