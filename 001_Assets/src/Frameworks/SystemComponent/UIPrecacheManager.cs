/*
 * Maps each world type number to the list of UI paths to load ahead of time, read from XML. Init
 * requires a PrecacheUITable root and turns every WorldType element into a list of the value
 * attributes of its Path children. GetPrecacheUIList returns that list. The static instance
 * property fetches this table from DataTableMgr on first use.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class PrecacheUITable : DataTableBase
    {
        private static PrecacheUITable _singleton = null;

        private List<string> m_PrecacheUIList = new List<string>();
        private Dictionary<uint, List<string>> m_PrecacheUIDic = new Dictionary<uint, List<string>>();

        public static PrecacheUITable instance
        {
            get
            {
                // The result is cached only once it is non-null; until then each access asks
                // DataTableMgr again.
                if (_singleton == null)
                {
                    _singleton = Singleton<DataTableMgr>.Instance.GetDataTable<PrecacheUITable>(DataTableName.PRECACHE_UI_TABLE);
                }
                return _singleton;
            }
        }

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);

            XmlElement root = doc.DocumentElement;
            //节点名称校验判断
            if (root.Name != "PrecacheUITable")
            {
                throw new System.Exception("根元素配置错误");
            }

            XmlNodeList nodeList = root.ChildNodes;
            for (int i = 0; i < nodeList.Count; ++i)
            {
                XmlElement element = nodeList[i] as XmlElement;
                // The as-cast already gives null for non-element nodes, so text and comments are
                // skipped here.
                if (element == null || element.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (element.Name != "WorldType")
                {
                    continue;
                }

                if(element.Name == "WorldType")
                {
                    uint type = uint.Parse(element.GetAttribute("value"));

                    // A repeated WorldType value makes Add throw; a WorldType with no Path
                    // children still gets an empty list.
                    m_PrecacheUIDic.Add(type,new List<string>());

                    XmlNodeList listWorldType = element.ChildNodes;

                    for (int k = 0; k < listWorldType.Count; ++k)
                    {
                        XmlElement elements = listWorldType[k] as XmlElement;
                        if (elements == null || elements.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (elements.Name != "Path")
                        {
                            continue;
                        }

                        if (elements.Name == "Path")
                        {
                            // For example, WorldType value="3" with Path values "a" and "b" gives
                            // key 3 → ["a", "b"].
                            string UIPath = elements.GetAttribute("value");

                            m_PrecacheUIDic[type].Add(UIPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, so callers share it and can change it; an unknown type
        /// gives null.
        /// </summary>
        public List<string> GetPrecacheUIList(uint type)
        {
            if (m_PrecacheUIDic.ContainsKey(type))
            {
                return m_PrecacheUIDic[type];
            }
            return null;
        }
    }
}
