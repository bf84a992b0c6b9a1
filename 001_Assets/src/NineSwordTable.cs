/*
 * Parses a config XML whose root element must be named JiuTianLunJianConfig into scalar fields and
 * two dictionaries, then exposes them through read-only getters. Init walks the root's direct
 * child elements once, and each recognised element name fills its own field or dictionary.
 * Unrecognised children are ignored. Getters return whatever Init stored, so reading before Init
 * gives zeros, a zero vector and empty dictionaries.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    internal class NineSwordTable : DataTableBase
    {      
        /// <summary>
        /// Filled from the value attribute of an ArenaID child under DungeonID, and exposed as
        /// NineSwordDungeonID.
        /// </summary>
        private uint m_DungeonID;
        
        private uint m_BuyChallengeCountCost;
        private uint m_WinScore;           
        private uint m_LostScore;            
        /// <summary>
        /// Stored as a float but read from the config as a whole number.
        /// </summary>
        private float m_ChallengeTime;      
        private uint m_FreeChallengeCountMax;
        /// <summary>
        /// Keyed by each exchange reward's Location attribute, so every Location in the config must
        /// be distinct.
        /// </summary>
        private Dictionary<uint, NineSwordTargetItemInfo> m_NineSwordTargetItemInfoDic = new Dictionary<uint, NineSwordTargetItemInfo>();
        /// <summary>
        /// Keyed by the Level value attribute; each list keeps that level's Reward entries in
        /// document order.
        /// </summary>
        private Dictionary<uint, List<NineSwordAllKillRewardInfo>> m_AllKillRewardDic = new Dictionary<uint, List<NineSwordAllKillRewardInfo>>();
        /// <summary>
        /// Stays at (0,0,0) when the config has no OpponentPosition element.
        /// </summary>
        private Vector3 m_OpponentPosition = new Vector3();      
        public NineSwordTable()
        {
        }

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, LoadXml fetches no external DTDs or entities referenced by the
            // content.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement xmlRoot = xmlDoc.DocumentElement;
            XmlNodeList xmlNodeList = xmlRoot.ChildNodes;

            // The name check runs after LoadXml, so malformed XML fails earlier with an
            // XmlException from the parser.
            if (xmlRoot.Name != "JiuTianLunJianConfig")
            {
                throw new Exception("根元素配置错误");
            }

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                // ChildNodes also holds text, whitespace and comment nodes; the as-cast turns
                // those into null so they are skipped.
                XmlElement xmlSubNode = xmlNodeList[i] as XmlElement;
                if (xmlSubNode == null || xmlSubNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // These are independent ifs, but a node has one name, so at most one branch runs
                // per child. If a scalar element repeats, the last one wins.
                if (xmlSubNode.Name == "ExchangeItem")
                {
                    XmlNodeList xmlSubNodeList = xmlSubNode.ChildNodes;
                    for (int j = 0; j < xmlSubNodeList.Count; j++)
                    {
                        XmlElement xmlSubSubNode = xmlSubNodeList[j] as XmlElement;
                        if (xmlSubSubNode == null || xmlSubSubNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        if (xmlSubSubNode.Name == "Reward")
                        {
                            NineSwordTargetItemInfo info = new NineSwordTargetItemInfo();
                            // A missing or non-numeric attribute makes uint.Parse throw, which
                            // aborts Init with the fields read so far already set.
                            info.TargetItemID = uint.Parse(xmlSubSubNode.GetAttribute("RewardType"));
                            info.PointCount = uint.Parse(xmlSubSubNode.GetAttribute("NeedScore"));
                            info.Location = uint.Parse(xmlSubSubNode.GetAttribute("Location"));
                            info.ItemCount = uint.Parse(xmlSubSubNode.GetAttribute("RewardCount"));
                            // Add throws on a duplicate key. Two Reward entries with Location="3"
                            // fail on the second. The dictionaries are not cleared, so calling
                            // Init again with the same data throws here too.
                            m_NineSwordTargetItemInfoDic.Add(info.Location, info);
                        }
                    }
                }

                if (xmlSubNode.Name == "AllKillReward")
                {
                    XmlNodeList xmlSubNodeList = xmlSubNode.ChildNodes;
                    for (int j = 0; j < xmlSubNodeList.Count; j++)
                    {
                        XmlElement xmlSubSubNode = xmlSubNodeList[j] as XmlElement;
                        if (xmlSubSubNode == null || xmlSubSubNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        if (xmlSubSubNode.Name == "Level")
                        {
                            uint level = uint.Parse(xmlSubSubNode.GetAttribute("value"));
                            // Assignment replaces any earlier entry, so a repeated Level value
                            // discards the first list. A Level with no Reward children still gets
                            // an empty list, and GetAllKillRewardList then returns an empty list,
                            // not null.
                            m_AllKillRewardDic[level] = new List<NineSwordAllKillRewardInfo>();
                            XmlNodeList xmlGetNodeList = xmlSubSubNode.ChildNodes;
                            for (int j_Get = 0; j_Get < xmlGetNodeList.Count; j_Get++)
                            {
                                XmlElement xmlSubSubNodeGet = xmlGetNodeList[j_Get] as XmlElement;
                                if (xmlSubSubNodeGet == null || xmlSubSubNodeGet.NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }
                                if (xmlSubSubNodeGet.Name == "Reward")
                                {
                                    NineSwordAllKillRewardInfo info = new NineSwordAllKillRewardInfo();
                                    info.ItemID = uint.Parse(xmlSubSubNodeGet.GetAttribute("RewardType"));
                                    info.ItemCount = uint.Parse(xmlSubSubNodeGet.GetAttribute("RewardCount"));
                                    m_AllKillRewardDic[level].Add(info);
                                }
                            }
                        }
                    }
                }

                if (xmlSubNode.Name == "DungeonID")
                {
                    XmlNodeList xmlSubNodeList = xmlSubNode.ChildNodes;
                    for (int j = 0; j < xmlSubNodeList.Count; j++)
                    {
                        XmlElement xmlSubSubNode = xmlSubNodeList[j] as XmlElement;
                        if (xmlSubSubNode == null || xmlSubSubNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        if (xmlSubSubNode.Name == "ArenaID")
                        {
                            // When several ArenaID children exist, the last one sets the dungeon
                            // ID.
                            m_DungeonID = uint.Parse(xmlSubSubNode.GetAttribute("value"));
                        }
                    }
                }

                if (xmlSubNode.Name == "BuyChallengeCountCost")
                {
                    m_BuyChallengeCountCost = uint.Parse(xmlSubNode.GetAttribute("Silver"));
                }

                if (xmlSubNode.Name == "OpponentPosition")
                {
                    // InvariantCulture makes a value like "1.5" parse with a dot as the decimal
                    // separator whatever the device locale is.
                    m_OpponentPosition = new Vector3(float.Parse(xmlSubNode.GetAttribute("value_x"), CultureInfo.InvariantCulture),   
                                                                        float.Parse(xmlSubNode.GetAttribute("value_y"), CultureInfo.InvariantCulture),
                                                                        float.Parse(xmlSubNode.GetAttribute("value_z"), CultureInfo.InvariantCulture));
                }

                if (xmlSubNode.Name == "FreeChallengeCountMax")
                {
                    m_FreeChallengeCountMax = uint.Parse(xmlSubNode.GetAttribute("value"));
                }

                if (xmlSubNode.Name == "ChallengeTime")
                {
                    // The value is parsed as a uint and then widened, so "30" gives 30f while
                    // "30.5" throws a FormatException.
                    m_ChallengeTime = (float)uint.Parse(xmlSubNode.GetAttribute("value"));
                }

                if (xmlSubNode.Name == "Reward")
                {
                    XmlNodeList xmlSubNodeList = xmlSubNode.ChildNodes;
                    for (int j = 0; j < xmlSubNodeList.Count; j++)
                    {
                        XmlElement xmlSubSubNode = xmlSubNodeList[j] as XmlElement;
                        if (xmlSubSubNode == null || xmlSubSubNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        // Win and Lost each read a score attribute; if either child is absent, its
                        // score stays 0.
                        if (xmlSubSubNode.Name == "Win")
                        {
                            m_WinScore = uint.Parse(xmlSubSubNode.GetAttribute("score"));
                        }
                        if (xmlSubSubNode.Name == "Lost")
                        {
                            m_LostScore = uint.Parse(xmlSubSubNode.GetAttribute("score"));
                        }
                    }
                }     
            }          
        }

        /// <summary>
        /// Returns the stored dictionary itself, so changes a caller makes to it alter this table's
        /// data.
        /// </summary>
        public Dictionary<uint, NineSwordTargetItemInfo> GetNineSwordTargetItemDic()
        {
            return m_NineSwordTargetItemInfoDic;
        }

        /// <summary>
        /// Returns null for a level the config never listed. With levels 1 and 2 configured, level
        /// 3 gives null. Otherwise it returns the stored list itself.
        /// </summary>
        public List<NineSwordAllKillRewardInfo> GetAllKillRewardList(uint level)
        {
            if (m_AllKillRewardDic.ContainsKey(level))
            {
                return m_AllKillRewardDic[level];
            }
            return null;
        }

        public uint NineSwordDungeonID
        {
            get
            {
                return m_DungeonID;
            }
        }

        public uint BuyChallengeCountCost 
        {
            get
            {
                return m_BuyChallengeCountCost;
            }
        }

        public uint FreeChallengeCountMax
        {
            get
            {
                return m_FreeChallengeCountMax;
            }
        }

        public float ChallengeTime
        {
            get
            {
                return m_ChallengeTime;
            }
        }

        /// <summary>
        /// Vector3 is a struct, so callers get a copy and cannot change the stored position through
        /// it.
        /// </summary>
        public Vector3 OpponentPosition
        {
            get
            {
                return m_OpponentPosition;
            }
        }

        public uint WinScore
        {
            get
            {
                return m_WinScore;
            }
        }

        public uint LostScore
        {
            get
            {
                return m_LostScore;
            }
        }       
    }
}
