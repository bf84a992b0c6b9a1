/*
 * Loads group boss settings from XML: a CD-clear cost from a Config element and, for each boss
 * level, its HP, damage ranking rewards, participation rewards and killer rewards. Init walks the
 * GroupBossLevelTable entries and stores each entry's level in m_uBossLevel before reading its
 * children, so every nested section is filed under that level in the public dictionaries. The Get
 * methods scan those dictionaries by level and return 0 or null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// One item reward: an item ID and how many of that item are given.
    /// </summary>
    public class GroupBossRewardInfo
    {
        public uint m_uItemID;
        public uint m_uItemCount;
    }

    /// <summary>
    /// Rewards for one damage ranking position of a boss level; m_kListRewardInfo stays null if the
    /// Rank element had no child elements.
    /// </summary>
    public class RankingReward
    {
        public uint m_uRanking;
        public List<GroupBossRewardInfo> m_kListRewardInfo;
    }

    /// <summary>
    /// The public dictionaries are keyed by boss level and are filled only by Init.
    /// </summary>
    public class GroupBossTable : DataTableBase
    {
        //BOSS血量
        public Dictionary<uint, uint> m_kBossHp = new Dictionary<uint, uint>();
        //各级别Boss伤害排名奖励
        public Dictionary<uint, List<RankingReward>> m_kRankingReward = new Dictionary<uint, List<RankingReward>>();
        //击杀奖励
        public Dictionary<uint, List<GroupBossRewardInfo>> m_kHitReward = new Dictionary<uint, List<GroupBossRewardInfo>>();
        //参与奖励
        public Dictionary<uint, List<GroupBossRewardInfo>> m_kTakePartInReward = new Dictionary<uint, List<GroupBossRewardInfo>>();

        //解除CD消耗
        private uint m_uClearCDCost;

        /// <summary>
        /// Level of the GroupBossLevelTable entry being parsed; it is set before that entry's
        /// children are read, and every section in the entry is stored under it.
        /// </summary>
        private uint m_uBossLevel;
        /// <summary>
        /// Holds only the most recently parsed BossHp value; lookups go through m_kBossHp.
        /// </summary>
        private uint m_uBossHp;

        public uint ClearCDCost
        {
            get
            {
                return m_uClearCDCost;
            }
        }

        /// <summary>
        /// Scans every entry for the level instead of indexing, and returns 0 when it is absent;
        /// for example, with only levels 1 and 2 configured, GetBossHp(3) gives 0, so a result of 0
        /// cannot tell a missing level from a zero HP.
        /// </summary>
        public uint GetBossHp(uint uBossLevel)
        {
            foreach (var boss in m_kBossHp)
            {
                if (boss.Key == uBossLevel)
                {
                    return boss.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Finds the level, then the first entry in file order whose m_uRanking matches; for
        /// example, level 2 and ranking 1 return the reward list of that Rank. Returns null when
        /// either the level or the ranking is absent, or when that Rank had no child elements.
        /// </summary>
        public List<GroupBossRewardInfo> GetRankingReward(uint uBossLevel, uint uRanking)
        {
            foreach (var reward in m_kRankingReward)
            {
                if (reward.Key == uBossLevel)
                {
                    for (int i = 0; i < reward.Value.Count; i++)
                    {
                        if (reward.Value[i].m_uRanking == uRanking)
                        {
                            return reward.Value[i].m_kListRewardInfo;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stored participation list for the level, not a copy, or null when the level
        /// is absent.
        /// </summary>
        public List<GroupBossRewardInfo> GetTakePartInReward(uint uBossLevel)
        {
            foreach (var reward in m_kTakePartInReward)
            {
                if (reward.Key == uBossLevel)
                {
                    return reward.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetTakePartInReward, over the killer rewards in m_kHitReward.
        /// </summary>
        public List<GroupBossRewardInfo> GetHitReward(uint uBossLevel)
        {
            foreach (var reward in m_kHitReward)
            {
                if (reward.Key == uBossLevel)
                {
                    return reward.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// The root element's name is not checked; only Config and GroupBossLevelTable children are
        /// read, and any other child is skipped.
        /// </summary>
        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement rootElement = xmlDoc.DocumentElement;

            XmlNodeList nodeList = rootElement.ChildNodes;
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode eachNode = nodeList[i];
                if (eachNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                XmlElement subEle = (XmlElement)nodeList[i];
                if (subEle.Name == "Config")
                {
                    // The CD-clear cost is read from a ClearCDCost child of Config by
                    // AnalysisClearCDCost.
                    AnalysisClearCDCost(subEle);
                }
                else if (subEle.Name == "GroupBossLevelTable")
                {
                    XmlNodeList subNodeList = subEle.ChildNodes;
                    for (int j = 0; j < subNodeList.Count; j++)
                    {
                        if (subNodeList[j].NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        XmlElement subEleInSub = subNodeList[j] as XmlElement;
                        // An absent or non-numeric Level makes the parse throw; a level that
                        // appears in two entries throws when its sections are added to the
                        // dictionaries a second time.
                        m_uBossLevel = uint.Parse(subEleInSub.GetAttribute("Level"));

                        XmlNodeList subSubNodeList = subEleInSub.ChildNodes;
                        for (int k = 0; k < subSubNodeList.Count; k++)
                        {
                            if (subSubNodeList[k].NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }

                            XmlElement subSubEle = (XmlElement)subSubNodeList[k];
                            // BossHp is tested by its own if, so the else-if chain below is still
                            // evaluated for this element but matches nothing.
                            if (subSubEle.Name == "BossHp")
                            {
                                m_uBossHp = uint.Parse(subSubEle.InnerText);
                                m_kBossHp.Add(m_uBossLevel, m_uBossHp);
                            }
                            if (subSubEle.Name == "HarmReward")
                            {
                                XmlNodeList subSubSubNodeList = subSubEle.ChildNodes;
                                List<RankingReward> _RankingReward = new List<RankingReward>();

                                for (int t = 0; t < subSubSubNodeList.Count; t++)
                                {
                                    if (subSubSubNodeList[t].NodeType != XmlNodeType.Element)
                                    {
                                        continue;
                                    }

                                    XmlElement subSubSubEle = (XmlElement)subSubSubNodeList[t];
                                    // An entry is created and added for every element child of
                                    // HarmReward; only children named Rank get a ranking and a
                                    // reward list, and any other child keeps ranking 0 and a null
                                    // list.
                                    RankingReward _tem = new RankingReward();
                                    if (subSubSubEle.Name == "Rank")
                                    {
                                        // Attributes returns null for a missing attribute, so
                                        // reading Value then throws a NullReferenceException.
                                        _tem.m_uRanking = uint.Parse(subSubSubEle.Attributes["Level"].Value);

                                        XmlNodeList subSubSubSubNodeList = subSubSubEle.ChildNodes;
                                        List<GroupBossRewardInfo> _Reward = new List<GroupBossRewardInfo>();
                                        for (int s = 0; s < subSubSubSubNodeList.Count; s++)
                                        {
                                            if (subSubSubSubNodeList[s].NodeType != XmlNodeType.Element)
                                            {
                                                continue;
                                            }

                                            if (subSubSubSubNodeList[s] is XmlElement)
                                            {
                                                XmlElement subSubSubSubEle = (XmlElement)subSubSubSubNodeList[s];

                                                if (subSubSubSubEle.Name == "Reward")
                                                {
                                                    GroupBossRewardInfo reward = new GroupBossRewardInfo();
                                                    reward.m_uItemID = uint.Parse(subSubSubSubEle.Attributes["ItemID"].Value);
                                                    reward.m_uItemCount = uint.Parse(subSubSubSubEle.Attributes["Count"].Value);

                                                    _Reward.Add(reward);
                                                }

                                                // The same list instance is assigned again for each
                                                // element child, so the entry holds the list as soon
                                                // as any element child exists.
                                                _tem.m_kListRewardInfo = _Reward;
                                            }
                                        }
                                    }

                                    _RankingReward.Add(_tem);
                                }

                                // Each boss level gets one ranking list; a second HarmReward under
                                // the same level throws on Add.
                                m_kRankingReward.Add(m_uBossLevel, _RankingReward);
                            }
                            //这段是设置奖励信息啊
                            else if (subSubEle.Name == "TakePartInReward")
                            {
                                XmlNodeList subSubSubNodeList = subSubEle.ChildNodes;
                                List<GroupBossRewardInfo> _Reward = new List<GroupBossRewardInfo>();
                                //循环列表
                                for (int t = 0; t < subSubSubNodeList.Count; t++)
                                {
                                    if (subSubSubNodeList[t].NodeType != XmlNodeType.Element)
                                    {
                                        continue;
                                    }

                                    XmlElement subSubSubEle = (XmlElement)subSubSubNodeList[t];
                                    // Element children not named Reward are still added, with the
                                    // item ID and count left at 0.
                                    GroupBossRewardInfo _tem = new GroupBossRewardInfo();
                                    if (subSubSubEle.Name == "Reward")
                                    {
                                        _tem.m_uItemID = uint.Parse(subSubSubEle.Attributes["ItemID"].Value);
                                        _tem.m_uItemCount = uint.Parse(subSubSubEle.Attributes["Count"].Value);
                                    }

                                    _Reward.Add(_tem);
                                }

                                // Stored under the level currently held in m_uBossLevel; a
                                // repeated level throws on Add.
                                m_kTakePartInReward.Add(m_uBossLevel, _Reward);
                            }
                            else if (subSubEle.Name == "KillerReward")
                            {
                                XmlNodeList subSubSubNodeList = subSubEle.ChildNodes;
                                List<GroupBossRewardInfo> _Reward = new List<GroupBossRewardInfo>();
                                for (int t = 0; t < subSubSubNodeList.Count; t++)
                                {
                                    if (subSubSubNodeList[t].NodeType != XmlNodeType.Element)
                                    {
                                        continue;
                                    }

                                    XmlElement subSubSubEle = (XmlElement)subSubSubNodeList[t];
                                    // Same shape as the participation rewards, stored as killer
                                    // rewards in m_kHitReward.
                                    GroupBossRewardInfo _tem = new GroupBossRewardInfo();
                                    if (subSubSubEle.Name == "Reward")
                                    {
                                        _tem.m_uItemID = uint.Parse(subSubSubEle.Attributes["ItemID"].Value);
                                        _tem.m_uItemCount = uint.Parse(subSubSubEle.Attributes["Count"].Value);
                                    }

                                    _Reward.Add(_tem);
                                }

                                m_kHitReward.Add(m_uBossLevel, _Reward);
                            }
                        }

                    }
                }
            }

        }

        public void AnalysisClearCDCost(XmlElement ele)
        {
            // Reads the text of the first ClearCDCost child element; if there is none, the indexer
            // gives null and the read throws, and text that is not an unsigned number makes
            // uint.Parse throw.
            m_uClearCDCost = uint.Parse(ele["ClearCDCost"].InnerText);
        }
    }

}
