/*
 * Builds world records from a map XML and groups some of them into numbered chapters. Init creates
 * fresh maps and turns each World child of the root into a WorldInfo keyed by its ID, reading
 * required fields and copying optional ones only when present. Worlds whose IDs fall in 20000 to
 * 39999 are filed into chapters 1 to 10 by the digits of the ID. GetWorldInfo and ChapterMap read
 * those maps afterward and see null until Init runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace AssemblyCSharp
{
    public class GlobalMap : DataTableBase
    {
        /// <summary>
        /// World ID to its record, covering every World element.
        /// </summary>
        Dictionary<uint, WorldInfo> m_WorldInfoMap;

        /// <summary>
        /// Chapter number to its chapter; filled only once an ID in the 20000 to 39999 range is
        /// seen, and empty otherwise.
        /// </summary>
        Dictionary<uint, ChapterInfo> m_ChapInfoMap;

        public Dictionary<uint, ChapterInfo> ChapterMap
        {
            get
            {
                return m_ChapInfoMap;
            }
        }

        public GlobalMap()
        {
        }

        public override void Init(String content)
        {
            base.Init(content);

            // New maps are created on each call, so a repeated Init drops earlier data instead of
            // hitting duplicate keys.
            m_WorldInfoMap = new Dictionary<uint, WorldInfo>();
            m_ChapInfoMap = new Dictionary<uint, ChapterInfo>();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement root = xmlDoc.DocumentElement;
            XmlNodeList nodelist = root.ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlNode wNode = nodelist[i];

                // Names are compared case-sensitively, and the root's own name is not checked.
                if( !wNode.Name.Equals( "World" ) ) continue;

                WorldInfo worldInfo = new WorldInfo();
                // ID, Type, Name and ClientFile are required: the indexer returns null for a
                // missing child element, and reading InnerText then throws.
                worldInfo.WorldID = Convert.ToUInt32( wNode["ID"].InnerText );
                worldInfo.WorldType = Convert.ToUInt32( wNode["Type"].InnerText );
                worldInfo.WorldName = wNode["Name"].InnerText;
                worldInfo.WorldFile = wNode["ClientFile"].InnerText;
                // Optional children are read only when present; otherwise the matching WorldInfo
                // fields keep their defaults.
                if (wNode["ClientFatherFileList"] != null)
                {
                    XmlNode ffile = wNode["ClientFatherFileList"];
                    worldInfo.WorldFatherFile = new List<string>();
                    for (int fi = 0; fi < ffile.ChildNodes.Count; fi++)
                    {
                        XmlNode fNode = ffile.ChildNodes[fi];
                        // Only ClientFatherFile children count, and they are added in document
                        // order.
                        if (!fNode.Name.Equals("ClientFatherFile")) continue;
                        worldInfo.WorldFatherFile.Add(fNode.InnerText);
                    }
                }

                if (wNode["Reward"] != null)
                {
                    XmlNode rewardNode = wNode["Reward"];
                    worldInfo.RewardInfo = new Reward();
                    // Each reward part is optional, and an absent Reward element leaves RewardInfo
                    // at its default.
                    if (rewardNode["Money"] != null)
                    {
                        worldInfo.RewardInfo.Money = Convert.ToUInt32( rewardNode["Money"].InnerText );
                    }
                    if (rewardNode["Exp"] != null)
                    {
                        worldInfo.RewardInfo.Exp = Convert.ToUInt32( rewardNode["Exp"].InnerText );
                    }
                    if (rewardNode["skillpoint"] != null)
                    {
                        worldInfo.RewardInfo.SkillPoint = Convert.ToUInt32( rewardNode["skillpoint"].InnerText );
                    }
                    if (rewardNode["ItemIconList"] != null)
                    {
                        XmlNode itemNode = rewardNode["ItemIconList"];
                        worldInfo.RewardInfo.ItemList = new List<uint>();
                        for (int ii = 0; ii < itemNode.ChildNodes.Count; ii++)
                        {
                            XmlNode iNode = itemNode.ChildNodes[ii];
                            if (!iNode.Name.Equals("Icon")) continue;
                            worldInfo.RewardInfo.ItemList.Add(Convert.ToUInt32(iNode.InnerText));
                        }
                    }
                }

                if (wNode["WorldLevel"] != null)
                {
                    worldInfo.WorldLevel = Convert.ToInt32(wNode["WorldLevel"].InnerText);
                }

                if (wNode["Desc"] != null)
                {
                    worldInfo.DungeonDesc = wNode["Desc"].InnerText;
                }

                if(wNode["SubType"] != null)
                {
                    worldInfo.DungeonType = Convert.ToUInt32(wNode["SubType"].InnerText);
                }

                if(wNode["hard"] != null)
                {
                    // Convert.ToBoolean accepts true or false text in any letter case, with
                    // surrounding spaces; any other text throws.
                    worldInfo.IsHardMode = Convert.ToBoolean(wNode["hard"].InnerText);
                }

                if(wNode["OtherModeID"] != null)
                {
                    worldInfo.OtherModeID = Convert.ToUInt32(wNode["OtherModeID"].InnerText);
                }

                // A repeated World ID makes Add throw.
                m_WorldInfoMap.Add( worldInfo.WorldID , worldInfo );

                // Integer division by 20000 equals 1 only for IDs from 20000 to 39999.
                if (worldInfo.WorldID / 20000 == 1)
                {
                    if (m_ChapInfoMap.Count < 1)
                    {
                        // Chapters 1 to 10 are made once, on the first such world, and each is
                        // named from its number; for example, number 3 gives "第3章".
                        for (uint ci = 1; ci <= 10; ci++)
                        {
                            ChapterInfo chapInfo = new ChapterInfo();
                            chapInfo.Number = ci;
                            chapInfo.Name = "第" + chapInfo.Number + "章";
                            chapInfo.SectionMap = new List<WorldInfo>();
                            m_ChapInfoMap.Add(chapInfo.Number, chapInfo);
                        }
                    }
                    // Worked example: ID 20305 gives chapter 3 and section 5, so it joins chapter
                    // 3. ID 21105 gives chapter 11 and 20005 gives chapter 0, neither of which
                    // exists, and 20360 has section 60, which is above 50. Those worlds stay out
                    // of every chapter but remain in m_WorldInfoMap.
                    uint chapNum = ((worldInfo.WorldID % 20000) / 100);
                    uint secNum = worldInfo.WorldID % 100;
                    if (secNum <= 50 && m_ChapInfoMap.ContainsKey(chapNum))
                    {
                        // Sections are appended in the order the worlds appear, not sorted by
                        // section number.
                        m_ChapInfoMap[chapNum].SectionMap.Add(worldInfo);
                    }
                }
            }
        }

        public WorldInfo GetWorldInfo( uint worldID )
        {
            // An unknown ID makes the indexer throw KeyNotFoundException rather than return null.
            return m_WorldInfoMap[worldID];
        }
    }
}
