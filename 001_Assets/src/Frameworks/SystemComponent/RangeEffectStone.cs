/*
 * Loads range-effect groups, each a main buff with an icon and a list of sub buffs, and indexes
 * them in both directions. Init passes each RangeEffects element to AnalysisRangeEffects, which
 * stores every group under its MainBuffID. Through AddRelationshop it also records which main
 * buffs each sub buff belongs to. IsRangeEffectBuff and GetRangeEffectIconName answer from that
 * reverse index.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    class RangeEffectTable : DataTableBase
    {
        public class RangeEffectInfo
        {
            public uint ID;
            public string IconName;
            public List<uint> SubBuffList = new List<uint>();
        }

        //召唤序列效果表 key:ID Value:RangeEffectInfo
        private Dictionary<uint, RangeEffectInfo> m_RangeEffectTable;

        //Key:ChildBuffID Value:RangeEffectBuffID List
        private Dictionary<uint, List<uint>> m_BuffRelationshop;

        public RangeEffectTable()
            :base()
        {
            m_RangeEffectTable = new Dictionary<uint, RangeEffectInfo>();
            m_BuffRelationshop = new Dictionary<uint, List<uint>>();
        }

        /// <summary>
        /// Returns the live dictionary itself, so any change a caller makes through it alters the
        /// table.
        /// </summary>
        public Dictionary<uint, RangeEffectInfo> RangeEffectInfoTable
        {
            get { return m_RangeEffectTable; }
        }

        public RangeEffectInfo GetRangeEffect(uint uID)
        {
            if (m_RangeEffectTable.ContainsKey(uID))
            {
                return m_RangeEffectTable[uID];
            }
            return null;
        }

        public override void Init(string content)
        {
            base.Init(content);
             XmlDocument doc = new XmlDocument();
            
            doc.LoadXml(content);
            XmlElement root = doc.DocumentElement;
            XmlNodeList nodeList = root.ChildNodes;
            for (int i = 0; i < nodeList.Count; ++i)
            {
                XmlNode node = nodeList[i];
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement element = (XmlElement)nodeList[i];
                if (element.Name == "RangeEffects")
                {
                    AnalysisRangeEffects(element);
                }
            }
        }
         
        public void AnalysisRangeEffects(XmlElement element)
        {
            XmlNodeList childNodeList = element.ChildNodes;
            for(int i=0;i<childNodeList.Count;i++)
            {
                XmlElement childElement = (XmlElement)childNodeList[i];
                RangeEffectInfo info = new RangeEffectInfo();
                // MainBuffID is both the group's ID and its dictionary key, so a repeated
                // MainBuffID makes Add throw.
                uint uMainBuff=uint.Parse(childElement.Attributes["MainBuffID"].Value);
                info.ID = uMainBuff;
                // BuffID is a comma list: MainBuffID="100" with BuffID="11,12" gives SubBuffList
                // [11, 12] and reverse entries 11→[100] and 12→[100].
                string[] buffIDStr=childElement.Attributes["BuffID"].Value.Split(',');
                for(int j=0;j<buffIDStr.Length;++j)
                {
                    uint uBuffID = uint.Parse(buffIDStr[j]);
                    info.SubBuffList.Add(uBuffID);
                    AddRelationshop(uBuffID, uMainBuff);
                }
                info.IconName = childElement.Attributes["Icon"].Value;
                m_RangeEffectTable.Add(uMainBuff, info);
            }
        }

        /// <summary>
        /// A sub buff listed under several groups collects all their main IDs in document order;
        /// duplicates are kept.
        /// </summary>
        void AddRelationshop(uint uSubBuffID,uint uParentBuffID)
        {
            if(m_BuffRelationshop.ContainsKey(uSubBuffID))
            {
                m_BuffRelationshop[uSubBuffID].Add(uParentBuffID);
            }
            else
            {
                List<uint> temp = new List<uint>();
                temp.Add(uParentBuffID);
                m_BuffRelationshop.Add(uSubBuffID, temp);
            }
        }

        /// <summary>
        /// True only for IDs that appear in some group's BuffID list; a MainBuffID counts only if
        /// it is also listed as a sub buff.
        /// </summary>
        public bool IsRangeEffectBuff(uint uBuffID)
        {
            return m_BuffRelationshop.ContainsKey(uBuffID);
        }

        public string GetRangeEffectIconName(uint uBuffID)
        {
            if (m_BuffRelationshop.ContainsKey(uBuffID))
            {
                // When a sub buff belongs to several groups, the icon of the first group read is
                // used.
                uint uRangeStoneID=m_BuffRelationshop[uBuffID][0];
                RangeEffectInfo info = GetRangeEffect(uRangeStoneID);
                return info.IconName;
            }
            // Unknown buffs give string.Empty, not null.
            return string.Empty;
        }
    }
}
