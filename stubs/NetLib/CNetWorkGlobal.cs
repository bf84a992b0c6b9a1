// Replacement for the network library: a real TCP client; a reader thread queues frames, Update() hands them to the game on the main thread.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TorteVia_Mobile_NETLIB
{
    public enum EClientNetWorkState
    {
        eClient_Connected,
        eClient_FailConnected,
        eClient_Disconnected,
        ENWS_CONNECT_OK = eClient_Connected,
        CONNECTED = eClient_Connected,
    }

    public delegate void dNetWorkStateCallBack(EClientNetWorkState state, string ip, ushort port);

    public class CNetWorkGlobal
    {
        /// <summary>One connection attempt: its socket and what its reader thread has queued (state changes and messages).</summary>
        private class Connection
        {
            public string m_sIp;
            public ushort m_uPort;
            public TcpClient m_kClient = new TcpClient();
            public NetworkStream m_kStream;
            public ConcurrentQueue<object> m_kEvents = new ConcurrentQueue<object>();
            public bool m_bConnected;
        }

        private Connection m_kConnection;
        private CClientHandleMessage m_kHandler;
        private dNetWorkStateCallBack m_dStateListener;

        /// <summary>The game passes false for its login connections; nothing here depends on the flag.</summary>
        public CNetWorkGlobal(bool bFlag)
        {
        }

        /// <summary>Starts connecting in the background; the outcome reaches the state listener in Update().</summary>
        public void Connect(string ip, ushort port)
        {
            DisConnect();
            Connection kConnection = new Connection();
            kConnection.m_sIp = ip;
            kConnection.m_uPort = port;
            m_kConnection = kConnection;
            Thread kThread = new Thread(() => Run(kConnection));
            kThread.IsBackground = true;
            kThread.Name = "NetLib " + ip + ":" + port;
            kThread.Start();
        }

        /// <summary>True once the connection has been reported to the state listener, until it ends.</summary>
        public bool IsConnected()
        {
            return m_kConnection != null && m_kConnection.m_bConnected;
        }

        /// <summary>Closes the connection; what it had queued is dropped and no state is reported.</summary>
        public void DisConnect()
        {
            if (m_kConnection != null)
            {
                m_kConnection.m_kClient.Close();
                m_kConnection = null;
            }
        }

        /// <summary>The handler that receives the messages from now on (each client state registers its own).</summary>
        public void RegisterHandleMessageClient(CClientHandleMessage kHandler)
        {
            m_kHandler = kHandler;
        }

        public void RegisterNetWorkStateLister(dNetWorkStateCallBack dListener)
        {
            m_dStateListener += dListener;
        }

        /// <summary>Sends one frame named typeof(T).FullName; dropped when not connected.</summary>
        public void SendNetMessage<T>(T msg)
        {
            if (!IsConnected())
            {
                return;
            }
            Connection kConnection = m_kConnection;
            try
            {
                NetFrame.Write(kConnection.m_kStream, typeof(T).FullName, NetFrame.Serialize(msg));
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // the reader thread sees the closed socket and queues the disconnection
                kConnection.m_kClient.Close();
            }
        }

        /// <summary>Main thread: reports queued state changes to the listener and hands queued messages to the handler.</summary>
        public void Update()
        {
            object kEvent;
            while (m_kConnection != null && m_kConnection.m_kEvents.TryDequeue(out kEvent))
            {
                Connection kConnection = m_kConnection;
                CNetRecvMsg kMsg = kEvent as CNetRecvMsg;
                if (kMsg != null)
                {
                    if (m_kHandler == null || !m_kHandler.HandleMessage(kMsg))
                    {
                        Console.Error.WriteLine("NetLib: no handler for " + kMsg.p_sName);
                    }
                    continue;
                }
                EClientNetWorkState eState = (EClientNetWorkState)kEvent;
                if (eState == EClientNetWorkState.eClient_Connected)
                {
                    kConnection.m_bConnected = true;
                }
                else
                {
                    kConnection.m_kClient.Close();
                    m_kConnection = null;
                }
                if (m_dStateListener != null)
                {
                    m_dStateListener(eState, kConnection.m_sIp, kConnection.m_uPort);
                }
            }
        }

        /// <summary>Reader thread: connects, then queues every frame until the connection ends.</summary>
        private static void Run(Connection kConnection)
        {
            try
            {
                kConnection.m_kClient.NoDelay = true;
                kConnection.m_kClient.Connect(kConnection.m_sIp, kConnection.m_uPort);
                kConnection.m_kStream = kConnection.m_kClient.GetStream();
            }
            catch (Exception)
            {
                kConnection.m_kEvents.Enqueue(EClientNetWorkState.eClient_FailConnected);
                return;
            }
            kConnection.m_kEvents.Enqueue(EClientNetWorkState.eClient_Connected);
            try
            {
                CNetRecvMsg kMsg;
                while ((kMsg = NetFrame.Read(kConnection.m_kStream)) != null)
                {
                    kConnection.m_kEvents.Enqueue(kMsg);
                }
            }
            catch (Exception)
            {
                // closed by either side, or a malformed frame: the connection ends
            }
            kConnection.m_kEvents.Enqueue(EClientNetWorkState.eClient_Disconnected);
        }
    }
}
