// The game server's plain stand-in: a small HTTP/1.0 responder for the files the client downloads.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>
    /// GameConfig's addresses: GET /ServerList.xml (SelectServerState.ParseServerList) and GET /announcement.xml
    /// (UIAnnouncement.ParseXml).
    /// </summary>
    internal class HttpServer
    {
        private readonly GameServer m_kServer;
        private TcpListener m_kListener;

        public HttpServer(GameServer kServer)
        {
            m_kServer = kServer;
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
            kThread.Name = "GameServer http";
            kThread.Start();
        }

        internal void Stop()
        {
            m_kListener.Stop();
        }

        /// <summary>
        /// The login server is this machine's, both as the server to choose and as the global login server;
        /// activeserverip is where UILogin posts activation codes (not served: there are none).
        /// </summary>
        private string ServerList()
        {
            string sLoginPort = m_kServer.p_nLoginPort.ToString();
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
                + "<serverlist>\n"
                + "  <activeserverip>" + m_kServer.p_sHttpAddress + "/activate</activeserverip>\n"
                + "  <globalloginserverip>" + GameServer.HOST + "</globalloginserverip>\n"
                + "  <globalloginserverport>" + sLoginPort + "</globalloginserverport>\n"
                + "  <servergroup name=\"Local\">\n"
                + "    <server>\n"
                + "      <servername>Local</servername>\n"
                + "      <serverip>" + GameServer.HOST + "</serverip>\n"
                + "      <serverport>" + sLoginPort + "</serverport>\n"
                + "      <serverstate>1</serverstate>\n"
                + "    </server>\n"
                + "  </servergroup>\n"
                + "</serverlist>\n";
        }

        /// <summary>One post: name (its tab), title, pic (an image address; none) and content.</summary>
        private static string Announcement()
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
                + "<announcement>\n"
                + "  <post name=\"公告\">\n"
                + "    <title>欢迎</title>\n"
                + "    <pic></pic>\n"
                + "    <content>本机的游戏服务器替身：登录、角色与主城，没有战斗。</content>\n"
                + "  </post>\n"
                + "</announcement>\n";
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
                Thread kThread = new Thread(() => Answer(kClient));
                kThread.IsBackground = true;
                kThread.Start();
            }
        }

        /// <summary>Reads the request's head and answers it, then closes the connection.</summary>
        private void Answer(TcpClient kClient)
        {
            using (kClient)
            {
                try
                {
                    NetworkStream kStream = kClient.GetStream();
                    StreamReader kReader = new StreamReader(kStream, Encoding.ASCII);
                    string sRequestLine = kReader.ReadLine();
                    string sHeader;
                    while (!string.IsNullOrEmpty(sHeader = kReader.ReadLine()))
                    {
                    }
                    string[] aParts = sRequestLine == null ? new string[0] : sRequestLine.Split(' ');
                    string sPath = aParts.Length > 1 ? aParts[1].Split('?')[0] : string.Empty;
                    string sBody = null;
                    if (aParts.Length > 1 && aParts[0] == "GET" && sPath == "/ServerList.xml")
                    {
                        sBody = ServerList();
                    }
                    else if (aParts.Length > 1 && aParts[0] == "GET" && sPath == "/announcement.xml")
                    {
                        sBody = Announcement();
                    }
                    byte[] aBody = Encoding.UTF8.GetBytes(sBody == null ? "not found\n" : sBody);
                    string sHead = (sBody == null ? "HTTP/1.0 404 Not Found" : "HTTP/1.0 200 OK") + "\r\n"
                        + "Content-Type: " + (sBody == null ? "text/plain" : "text/xml") + "; charset=utf-8\r\n"
                        + "Content-Length: " + aBody.Length + "\r\n"
                        + "Connection: close\r\n\r\n";
                    byte[] aHead = Encoding.ASCII.GetBytes(sHead);
                    kStream.Write(aHead, 0, aHead.Length);
                    kStream.Write(aBody, 0, aBody.Length);
                    kClient.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    // the client went away
                }
            }
        }
    }
}
