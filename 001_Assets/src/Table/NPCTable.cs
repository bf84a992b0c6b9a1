/*
 * Reads NPC definitions from XML into a dictionary keyed by NPC name and returns them by name.
 * Each call to Init rebuilds the dictionary. For each NPC child it reads the name, type, icon, an
 * optional ui and an optional list of task-ID ranges.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class NPCInfo
    {
        public string Name;
        public string Type;
        public string Speak;
        public string UI;
        public string ICON;
        public List<ActiveRange> ActiveRangeList;
    }

    public class NPCTable : DataTableBase
    {
        /// <summary>
        /// Created fresh in Init, so it is null until Init runs, and a second Init discards the
        /// earlier entries.
        /// </summary>
        Dictionary<string, NPCInfo> m_npcDict;
        public override void Init(string content)
        {
            base.Init(content);
            m_npcDict = new Dictionary<string, NPCInfo>();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(content);
            XmlElement rootelement = xmldoc.DocumentElement;
            for (int i = 0, count = rootelement.ChildNodes.Count; i < count; i++)
            {
                XmlNode node = rootelement.ChildNodes[i];
                // Text and comment nodes carry names such as #text and #comment, so this name test
                // skips them as well.
                if (!node.Name.Equals("NPC"))
                {
                    continue;
                }

                NPCInfo info = new NPCInfo();
                // name, type and icon are required. A missing attribute makes the indexer return
                // null, and InnerText then throws.
                info.Name = node.Attributes["name"].InnerText;
                info.Type = node.Attributes["type"].InnerText;
                info.ICON = node.Attributes["icon"].InnerText;
                if (node.Attributes["ui"] != null)
                    info.UI = node.Attributes["ui"].InnerText;
                //遍历range节点
                if (node["ActiveRangeList"] != null)
                {
                    info.ActiveRangeList = new List<ActiveRange>();
                    for (int j = 0; j < node["ActiveRangeList"].ChildNodes.Count; j++)
                    {
                        XmlNode nodeTask = node["ActiveRangeList"].ChildNodes[j];
                        if (!nodeTask.Name.Equals("Range"))
                        {
                            continue;
                        }

                        ActiveRange activeRange = new ActiveRange();
                        if (nodeTask.Attributes["start"].InnerText != null)
                        {
                            // Convert.ToUInt32 throws FormatException on non-numeric text and
                            // OverflowException on negative values.
                            activeRange.StartTaskID = System.Convert.ToUInt32(nodeTask.Attributes["start"].InnerText);
                        }
                        if (nodeTask.Attributes["end"].InnerText != null)
                        {
                            activeRange.EndTaskID = System.Convert.ToUInt32(nodeTask.Attributes["end"].InnerText);
                        }
                        info.ActiveRangeList.Add(activeRange);
                    }
                }
                // Names must be unique; a duplicate throws ArgumentException.
                m_npcDict.Add(info.Name, info);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name.
        /// </summary>
        public NPCInfo GetNPC(string name)
        {
            return m_npcDict[name];
        }
    }
}
