/*
 * Maps UI names to novice-guide main IDs read from an XML root named NoviceGuide. Init fills the
 * map, and GetMainIDofUI looks up a single name, returning null when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class NoviceGuideCheckTable:DataTableBase
    {
        public Dictionary<string,string> m_kThisUIofMainID = new Dictionary<string,string>();
        public NoviceGuideCheckTable()
            :base()
        {

        }

        /// <summary>
        /// The parameter holds the XML text itself, which LoadXml parses.
        /// </summary>
        public override void Init(string sFileName)
        {
            base.Init(sFileName);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(sFileName);
            XmlElement rootElement = xmlDoc.DocumentElement;
            if (rootElement.Name != "NoviceGuide")
            {
                throw new Exception("根元素配置错误");
            }

            for (int i = 0; i < rootElement.ChildNodes.Count; ++i)
            {
                XmlElement childElement = rootElement.ChildNodes[i] as XmlElement;
                if (childElement == null || childElement.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                string m_sUIName = childElement.GetAttribute("UIName");
                string m_sMainId = childElement.GetAttribute("MainID");
                // Each child element contributes one pair. A missing attribute reads as an empty
                // string, and a repeated UIName throws ArgumentException.
                m_kThisUIofMainID.Add(m_sUIName, m_sMainId); 
            }
        }

        /// <summary>
        /// Linear scan using exact, case-sensitive comparison; null means the UI has no entry.
        /// </summary>
        public string GetMainIDofUI(string sUIName)
        {
            foreach(var info in m_kThisUIofMainID)
            {
                if(info.Key == sUIName)
                {
                    return info.Value;
                }
            }
            return null;

        }
    }
}
