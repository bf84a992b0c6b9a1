/*
 * Loads the list of server groups into static fields that the rest of the client reads. Begin
 * starts DownloadServerList on ResMgr's coroutine runner. Unless the local-server switch is set,
 * that coroutine fetches the list with WWW and passes the text to ParseServerList. ParseServerList
 * fills the group list and dictionary and the active and global login server fields, then raises
 * OnLoadComplete. The lookup helpers find a group's servers or a server by name. The collections
 * are static and only ever appended to, so a second load adds repeated group names to the list and
 * makes the dictionary Add throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class SelectServerState : Singleton<SelectServerState>
    {
        // 非空时不下载服务器列表，只使用本地服务器
        private const string LOCAL_SERVER_SWITCH = "";

        private const string LOCAL_SERVER_IP = "192.168.18.47";

        private const uint LOCAL_SERVER_PORT = 5050;

        /// <summary>
        /// Group names in document order; m_serverListDict stores each group's servers under the
        /// same name.
        /// </summary>
        public static List<string> m_servergroupList = new List<string>();

        public static Dictionary<string, List<ServerInfo>> m_serverListDict = new Dictionary<string, List<ServerInfo>>();

        public static string m_ActiveServer = null;

        public static string m_GlobalLoginServerIP = null;

        public static uint m_GlobalLoginServerPort = 0;

        /// <summary>
        /// Raised only at the end of a successful parse; it is not raised when the download fails
        /// or when the local branch is taken.
        /// </summary>
        public event Action OnLoadComplete;

        public SelectServerState()
        {
        }

        public void Begin()
        {
        	string serverListUrl = GameConfig.SERVER_LIST_ADDRESS;
            ResMgr.instance.StartCoroutine(DownloadServerList(serverListUrl, ParseServerList));
        }

        /// <summary>
        /// 解析服务器列表XML
        /// </summary>
        /// <param name="serverListContent"></param>
        private void ParseServerList(string serverListContent)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, the parser does not fetch external resources that the document
            // references.
            xmlDoc.XmlResolver = null;
            
            // Trim removes leading whitespace, which LoadXml would otherwise reject when it comes
            // before an XML declaration.
            xmlDoc.LoadXml(serverListContent.Trim());

            XmlElement root = xmlDoc.DocumentElement;
            // A wrong root name throws before any static field is touched, and OnLoadComplete is
            // not raised.
            if (root.Name != "serverlist")
            {
                throw new Exception("服务器列表根结点配置错误");
            }

            // Only element children are read and unknown names are ignored; if a scalar element
            // such as activeserverip appears more than once, the last value wins.
            for (int i = 0; i < root.ChildNodes.Count; ++i)
            {
                XmlNode node = root.ChildNodes[i];

                if (node.NodeType == XmlNodeType.Element)
                {
                    if (node.Name == "activeserverip")
                    {
                        m_ActiveServer = node.InnerText;
                    }

                    if (node.Name == "globalloginserverip")
                    {
                        m_GlobalLoginServerIP = node.InnerText;
                    }

                    if (node.Name == "globalloginserverport")
                    {
                        m_GlobalLoginServerPort = uint.Parse(node.InnerText);
                    }

                    if (node.Name == "servergroup")
                    {
                        // A servergroup with no name attribute throws here, because the attribute
                        // lookup returns null.
                        string serverGroupName = node.Attributes["name"].Value;
                        // The name is added to the list before the dictionary, so a repeated group
                        // name stays in m_servergroupList even though the dictionary Add for it
                        // throws.
                        m_servergroupList.Add(serverGroupName);

                        XmlNodeList servers = node.ChildNodes;
                        List<ServerInfo> groupServers = new List<ServerInfo>();
                        for (int j = 0; j < servers.Count; ++j)
                        {
                            XmlNode serverNode = servers[j];
                            if (serverNode.NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }
                            if (serverNode.Name != "server")
                            {
                                continue;
                            }
                            XmlNodeList serverProperties = serverNode.ChildNodes;
                            ServerInfo sInfo = new ServerInfo();
                            // Properties are matched by element name. A missing property keeps
                            // whatever new ServerInfo() set, and a non-numeric port or state makes
                            // uint.Parse throw.
                            for (int m = 0; m < serverProperties.Count; ++m)
                            {
                                if (serverProperties[m].Name == "servername")
                                {
                                    sInfo.ServerName = serverProperties[m].InnerText;
                                }
                                if (serverProperties[m].Name == "serverip")
                                {
                                    sInfo.ServerIp = serverProperties[m].InnerText;
                                }
                                if (serverProperties[m].Name == "serverport")
                                {
                                    sInfo.ServerPort = uint.Parse(serverProperties[m].InnerText);
                                }
                                if (serverProperties[m].Name == "serverstate")
                                {
                                    sInfo.ServerState = uint.Parse(serverProperties[m].InnerText);
                                }
                            }
                            groupServers.Add(sInfo);
                        }
                        m_serverListDict.Add(serverGroupName, groupServers);

                    }
                }
            }

            if (OnLoadComplete != null)
            {
                OnLoadComplete();
            }
        }

        private IEnumerator DownloadServerList(string serverListUrl, Action<string> callBack)
        {
            // The local-server switch chooses between downloading the list and building a single
            // Local group with no network access.
            if (string.IsNullOrEmpty(LOCAL_SERVER_SWITCH))
            {
                WWW www = new WWW(serverListUrl);
                yield return www;

                // On a download error only an alert is shown; the callback is not called, so
                // OnLoadComplete never fires.
                if (!string.IsNullOrEmpty(www.error))
                {
                    UIMgr.instance.CallAlertWindow("网络异常");
                }
                else
                {
                    string serverListContent = www.text;
                    // 解析服务器列表
                    callBack(serverListContent);
                }
            }
            else
            {
                // The local branch clears all PlayerPrefs, which also removes the saved
                // quick-login GUID that LoginingState reads.
                PlayerPrefs.DeleteAll();
                ServerInfo serverInfo = new ServerInfo();
                serverInfo.ServerIp = LOCAL_SERVER_IP;
                serverInfo.ServerName = string.Empty;
                serverInfo.ServerPort = LOCAL_SERVER_PORT;

                List<ServerInfo> groupServers = new List<ServerInfo>();
                groupServers.Add(serverInfo);

                m_servergroupList.Add("Local");
                m_serverListDict.Add("Local", groupServers);
                yield return null;
            }
        }

        public static List<ServerInfo> GetGroupServers(string groupName)
        {
            // An unknown group name makes the dictionary indexer throw KeyNotFoundException.
            List<ServerInfo> serverList = m_serverListDict[groupName];

            if (!string.IsNullOrEmpty(LOCAL_SERVER_SWITCH))
            {
                // 强制使用本地服务器的IP地址和端口号
                // 若开启后只会连上一个服务器
                serverList[0].ServerName = string.Empty;
                // This overwrites the first entry of the stored list in place, so every later
                // lookup of that group sees the local values.
                serverList[0].ServerIp = LOCAL_SERVER_IP;
                serverList[0].ServerPort = LOCAL_SERVER_PORT;
            }

            return serverList;
        }

        public static ServerInfo GetServerInfo(string groupName, string serverName)
        {
            List<ServerInfo> serverList = GetGroupServers(groupName);
            // Returns the first server in the group whose name matches exactly, or null when none
            // does.
            return serverList.Find(delegate (ServerInfo serverinfo)
            {
                return serverinfo.ServerName == serverName;
            });
        }

        //通过服务器名称 找到对应的IP端口等信息
        public static ServerInfo GetServerInfo(string serverName)
        {
            // Searches every group in dictionary enumeration order and returns the first exact
            // name match, or null; unlike the two-argument overload, it does not apply the
            // local-server override.
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<ServerInfo>> kv in m_serverListDict)
            {
                var items = kv.Value;
                for (int serverNum = 0; serverNum < items.Count; ++serverNum)
                {
                    if (items[serverNum].ServerName == serverName)
                    {
                        return items[serverNum];
                    }
                }
            }
            return null;
        }
    }
}
