/*
 * Parses the DungeonTable XML into a two-level lookup of standard combat stats: dungeon ID, then
 * difficulty Value, leading to a DungeonData record. Init fills the map once from Dungeon and
 * Difficulty elements, and GetDungeonData reads it afterward. A missing dungeon is logged and
 * answered with a fresh record whose fields all keep their 9999 defaults.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
namespace AssemblyCSharp
{
    public class DungeonTable : DataTableBase
    {
        public class DungeonData
        {
            /// <summary>
            /// 9999 is what every field holds when GetDungeonData falls back for an unknown
            /// dungeon.
            /// </summary>
            public uint DungeonID = 9999;
            public uint DefPower = 9999;
            public uint AtkPower = 9999;
            public uint HpPower = 9999;
            public uint Value = 9999;
        }

        /// <summary>
        /// The outer key is the Dungeon ID attribute and the inner key is the Difficulty Value
        /// attribute.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, DungeonData>> m_DungeonTableList = new Dictionary<uint, Dictionary<uint, DungeonData>>();

        public DungeonTable()
        {
        }

        public override void Init(String content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement root = xmlDoc.DocumentElement;
            XmlNodeList nodelist = root.ChildNodes;
            if (root.Name != "DungeonTable")
            {
                throw new Exception("根元素配置错误");
            }

            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement national = nodelist[i] as XmlElement;
                if (national == null || national.NodeType != XmlNodeType.Element)
                    continue;

                if (national.Name == "Dungeon")
                {
                    uint DungeonID = Convert.ToUInt32(national.GetAttribute("ID"));
                    // Dictionary.Add throws on a repeated Dungeon ID, and the inner Add below
                    // throws on a repeated Value within one dungeon, so both must be unique.
                    m_DungeonTableList.Add(DungeonID, new Dictionary<uint, DungeonData>());
                    XmlNodeList Difficultylist = national.ChildNodes;
                    for (int j = 0; j < Difficultylist.Count; ++j)
                    {
                        // Children are filtered by name before the cast, so text or comment nodes
                        // are skipped here; each of the four attributes must be an unsigned number
                        // or Convert throws.
                        if (Difficultylist[j].Name == "Difficulty")
                        {
                            DungeonData kInfo = new DungeonData();
                            XmlElement DifficultyInfo = (XmlElement)Difficultylist[j];
                            kInfo.DungeonID = DungeonID;
                            kInfo.DefPower = Convert.ToUInt32(DifficultyInfo.GetAttribute("StandardDefencePower"));
                            kInfo.AtkPower = Convert.ToUInt32(DifficultyInfo.GetAttribute("StandardAttackPower"));
                            kInfo.HpPower = Convert.ToUInt32(DifficultyInfo.GetAttribute("StandardHP"));
                            kInfo.Value = Convert.ToUInt32(DifficultyInfo.GetAttribute("Value"));
                            m_DungeonTableList[DungeonID].Add(kInfo.Value, kInfo);
                        }
                    }
                }
            }
        }


        public DungeonData GetDungeonData(uint uDungeonID, uint uValue)
        {
            if (m_DungeonTableList.ContainsKey(uDungeonID))
            {
                Dictionary<uint, DungeonData> temp = m_DungeonTableList[uDungeonID];
                // Only the dungeon's presence is checked, not the difficulty: an unknown uValue
                // makes this indexer throw KeyNotFoundException.
                DungeonData kInfo = temp[uValue];

                return kInfo;
            }
            else
            {
                UnityEngine.Debug.LogError("副本标准属性表DungeonTable没有更新");
                DungeonData kInfo = new DungeonData();
                return kInfo;
            }
        }
    }

}
