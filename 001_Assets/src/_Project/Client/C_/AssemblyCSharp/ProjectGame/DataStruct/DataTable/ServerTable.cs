/*
 * Parses a server list XML into ServerInfo records kept in order of appearance. Init clears the
 * previous list first, so each call replaces the list rather than adding to it.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ServerInfo
    {
        public string ServerName { get; set; }
        public string ServerIp { get; set; }
        public uint ServerPort { get; set; }
        public uint ServerState { get; set; } 
    }
    public class ServerTable : DataTableBase
    {
        List<ServerInfo> m_serverInfoList = new List<ServerInfo>();
        public ServerTable() { }
        /// <summary>
        /// Returns the stored list itself, so callers see later Init calls and any edits they make.
        /// </summary>
        public List<ServerInfo> ServerInfoList
        {
            get { return m_serverInfoList; }
        }
	    public override void Init(string content)
        {
            ClearServerList();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            if (xmlRoot.Name != "serverlist")
            {
                throw new System.Exception("服务器列表根结点配置错误");
            }

            // Non-element nodes and elements other than server are skipped. Each server element
            // yields one record, even when some of its fields are missing.
            for (int i = 0; i < xmlRoot.ChildNodes.Count; i++)
            {
                XmlNode serabountElement = xmlRoot.ChildNodes[i];
                if (serabountElement.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (serabountElement.Name != "server")
                {
                    continue;
                }
                XmlNodeList nodes = serabountElement.ChildNodes;
                ServerInfo info = new ServerInfo();
                // Child elements are matched by name. Absent ones leave the name and IP null and
                // the port and state 0. Non-numeric port or state text makes uint.Parse throw.
                for (int j = 0; j < nodes.Count; j++)
                {
                    if (nodes[j].Name == "servername")
                    {
                        info.ServerName = nodes[j].InnerText;
                    }
                    if (nodes[j].Name == "serverip")
                    {
                        info.ServerIp = nodes[j].InnerText;
                    }
                    if (nodes[j].Name == "serverport")
                    {
                        info.ServerPort = uint.Parse(nodes[j].InnerText);
                    }
                    if (nodes[j].Name == "serverstate")
                    {
                        info.ServerState = uint.Parse(nodes[j].InnerText);
                    }
                }
                m_serverInfoList.Add(info);
            }
        }

        public void ClearServerList()
        {
            m_serverInfoList.Clear();
        }
    }
}
