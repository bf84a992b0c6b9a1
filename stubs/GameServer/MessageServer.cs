// The game server's plain stand-in: a loopback listener that hands each frame to the handler named after it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TorteVia_Mobile_NETLIB;

namespace GameServerStandIn
{
    /// <summary>
    /// A request is handled by the method named after the message's type, e.g. <c>void C2LSLogin(Session s, C2LSLogin msg)</c>:
    /// adding a request is adding one such method.
    /// </summary>
    internal abstract class MessageServer
    {
        private readonly string m_sName;
        private readonly Dictionary<string, MethodInfo> m_kHandlers = new Dictionary<string, MethodInfo>();
        private TcpListener m_kListener;

        protected readonly GameServer m_kServer;

        /// <summary>The connected clients; read and changed only under the server's lock.</summary>
        protected readonly List<Session> m_aSessions = new List<Session>();

        protected MessageServer(GameServer kServer, string sName)
        {
            m_kServer = kServer;
            m_sName = sName;
            foreach (MethodInfo kMethod in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] aParameters = kMethod.GetParameters();
                if (aParameters.Length == 2 && aParameters[0].ParameterType == typeof(Session)
                    && aParameters[1].ParameterType.Name == kMethod.Name && aParameters[1].ParameterType.Namespace == "vallerel")
                {
                    m_kHandlers[aParameters[1].ParameterType.FullName] = kMethod;
                }
            }
        }

        public int p_nPort
        {
            get { return ((IPEndPoint)m_kListener.LocalEndpoint).Port; }
        }

        internal void Start(int nPort)
        {
            m_kListener = new TcpListener(IPAddress.Loopback, nPort);
            m_kListener.Start();
            Thread kThread = new Thread(Accept);
            kThread.IsBackground = true;
            kThread.Name = "GameServer " + m_sName;
            kThread.Start();
        }

        internal void Stop()
        {
            m_kListener.Stop();
            lock (m_kServer.m_kLock)
            {
                foreach (Session kSession in m_aSessions.ToArray())
                {
                    kSession.End();
                }
            }
        }

        /// <summary>A client connected (under the server's lock).</summary>
        protected virtual void OnConnect(Session s)
        {
        }

        /// <summary>A client's connection ended (under the server's lock; it is no longer in m_aSessions).</summary>
        protected virtual void OnDisconnect(Session s)
        {
        }

        /// <summary>A message with no handler method (under the server's lock).</summary>
        protected virtual void OnUnhandled(Session s, CNetRecvMsg msg)
        {
            Console.Error.WriteLine("GameServer " + m_sName + ": no handler for " + msg.p_sName);
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient kClient;
                try
                {
                    kClient = m_kListener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                Session kSession = new Session(kClient);
                lock (m_kServer.m_kLock)
                {
                    m_aSessions.Add(kSession);
                    OnConnect(kSession);
                }
                Thread kThread = new Thread(() => Read(kSession));
                kThread.IsBackground = true;
                kThread.Name = "GameServer " + m_sName + " client";
                kThread.Start();
            }
        }

        private void Read(Session kSession)
        {
            try
            {
                CNetRecvMsg kMsg;
                while ((kMsg = NetFrame.Read(kSession.p_kStream)) != null)
                {
                    lock (m_kServer.m_kLock)
                    {
                        Dispatch(kSession, kMsg);
                    }
                }
            }
            catch (Exception)
            {
                // closed by either side, or a malformed frame: the connection ends
            }
            lock (m_kServer.m_kLock)
            {
                kSession.End();
                m_aSessions.Remove(kSession);
                OnDisconnect(kSession);
            }
        }

        private void Dispatch(Session kSession, CNetRecvMsg kMsg)
        {
            if (kSession.p_bClosed)
            {
                return;
            }
            MethodInfo kMethod;
            if (!m_kHandlers.TryGetValue(kMsg.p_sName, out kMethod))
            {
                OnUnhandled(kSession, kMsg);
                return;
            }
            object kRequest = NetFrame.Deserialize(kMethod.GetParameters()[1].ParameterType, kMsg.p_aBody);
            Console.WriteLine(m_sName + " <- " + kMsg.p_sName);
            try
            {
                kMethod.Invoke(this, new object[] { kSession, kRequest });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine("GameServer " + m_sName + ": " + kMsg.p_sName + " failed: " + e.InnerException);
            }
        }
    }
}
