/*
 * Loads the four-phase card activity settings from XML and answers lookups against them.
 * AnalysisTable walks the element's children and fills four stores: a flip-count-to-silver-cost
 * map, the four-phase cards with their type and color, the single-copy other cards with a reward
 * type and count, and a reward-type-to-color list from the exchange table. The lookup methods scan
 * these stores linearly, so they only find data after AnalysisTable has run. For an unknown key
 * they fall back to 0, a zeroed struct or color 1, and the card-info and color lookups also log an
 * error.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class FourPhaseTurnCard
    {
        //翻牌花费
        private Dictionary<uint, uint> m_ConsumeSilver = new Dictionary<uint, uint>();
        //四相牌类信息
        public struct TypeAndColor
        {
            public int nType;
            public int nColor;
        }
        /// <summary>
        /// Reward type and count for one other card; OtherCardInfo hands back a zeroed copy for an
        /// unknown item ID.
        /// </summary>
        public struct ItemInfo
        {
            public uint uRewardType;
            public uint uRewardCount;
        }

        /// <summary>
        /// One Reward row from the exchange table; every Exchange group feeds the same flat list,
        /// so group boundaries are not kept.
        /// </summary>
        public struct RewardInfo
        {
            public uint uRewardType;
            public int nColor;
        }

        /// <summary>
        /// One parsed FourPhaseCard row; nothing stops several rows sharing a type and color, and
        /// they are told apart only by item ID.
        /// </summary>
        public class FourPhaseCard
        {
            public uint uItemID;
            public TypeAndColor kTypeAndColor;
        }

        public class OtherCard
        {
            public uint uItemID;
            public ItemInfo kItemInfo;
        }
        /// <summary>
        /// Full four-phase card rows in document order; FourPhaseCardInfo returns the first row
        /// whose item ID matches.
        /// </summary>
        private List<FourPhaseCard> m_kFourPhaseCardList = new List<FourPhaseCard>();
        //四相
        private List<uint> m_kFourCardList = new List<uint>();
        //其他牌(只有一张的那种)
        private List<OtherCard> m_kOtherCard = new List<OtherCard>();
        //兑换奖励颜色
        private List<RewardInfo> m_kRewardInfo = new List<RewardInfo>();

        public FourPhaseTurnCard()
        {
        }

        /// <summary>
        /// Reads one FourPhaseTreasureTable element; only element nodes are considered, and unknown
        /// section or row names are ignored. Numeric attributes go through uint.Parse or int.Parse,
        /// so a missing or non-numeric attribute throws and leaves the stores partly filled. A
        /// second call appends to the lists and throws on any Count already in the cost map.
        /// </summary>
        public void AnalysisTable(System.Xml.XmlElement element)
        {
            System.Xml.XmlNodeList childNodes = element.ChildNodes;
            for (int i = 0; i < childNodes.Count; ++i)
            {
                System.Xml.XmlNode curNode = childNodes[i];
                if (curNode.NodeType != System.Xml.XmlNodeType.Element)
                {
                    continue;
                }

                System.Xml.XmlElement xmlElement2 = (System.Xml.XmlElement)childNodes[i];
                if (xmlElement2.Name == "TurnUpCardConsumeTable")
                {
                    System.Xml.XmlNodeList subChildNodes = xmlElement2.ChildNodes;
                    for (int j = 0; j < subChildNodes.Count; ++j)
                    {
                        System.Xml.XmlNode subCurNode = subChildNodes[j];
                        if (subCurNode.NodeType != System.Xml.XmlNodeType.Element)
                        {
                            continue;
                        }

                        System.Xml.XmlElement xmlElement3 = (System.Xml.XmlElement)subChildNodes[j];
                        if (xmlElement3.Name == "TurnUpCardTimes")
                        {
                            // Example: a row with Count=3 and ConsumeSilver=50 makes
                            // TurnCardCost(3) return 50.
                            uint _AppearTimes = uint.Parse(xmlElement3.GetAttribute("Count"));
                            uint _Probability = uint.Parse(xmlElement3.GetAttribute("ConsumeSilver"));
                            m_ConsumeSilver.Add(_AppearTimes, _Probability);

                        }
                        else
                            continue;
                    }
                }
                // The section checks are separate ifs, but the names differ, so at most one block
                // runs for each child.
                if (xmlElement2.Name == "FourPhaseCardTable")
                {
                    System.Xml.XmlNodeList subChildNodes = xmlElement2.ChildNodes;
                    for (int j = 0; j < subChildNodes.Count; ++j)
                    {
                        System.Xml.XmlNode subCurNode = subChildNodes[j];
                        if (subCurNode.NodeType != System.Xml.XmlNodeType.Element)
                        {
                            continue;
                        }

                        System.Xml.XmlElement xmlElement3 = (System.Xml.XmlElement)subChildNodes[j];
                        if (xmlElement3.Name == "FourPhaseCard")
                        {
                            FourPhaseCard _FourPhaseCard = new FourPhaseCard();

                            uint _ItemID = uint.Parse(xmlElement3.GetAttribute("ItemID"));
                            _FourPhaseCard.uItemID = _ItemID;

                            TypeAndColor _TypeAndColor = new TypeAndColor();

                            int _CardColor = int.Parse(xmlElement3.GetAttribute("CardColor"));
                            _TypeAndColor.nColor = _CardColor;
                            int _CardType = int.Parse(xmlElement3.GetAttribute("CardType"));
                            _TypeAndColor.nType = _CardType;

                            _FourPhaseCard.kTypeAndColor = _TypeAndColor;

                            // The bare item ID is also kept in m_kFourCardList so
                            // FourPhaseCardFlag can test membership without reading the full rows.
                            m_kFourCardList.Add(_ItemID);
                            m_kFourPhaseCardList.Add(_FourPhaseCard);
                        }
                        else
                            continue;
                    }
                }
                if (xmlElement2.Name == "OtherCardTable")
                {
                    System.Xml.XmlNodeList subChildNodes = xmlElement2.ChildNodes;
                    for (int j = 0; j < subChildNodes.Count; ++j)
                    {
                        System.Xml.XmlNode subCurNode = subChildNodes[j];
                        if (subCurNode.NodeType != System.Xml.XmlNodeType.Element)
                        {
                            continue;
                        }

                        System.Xml.XmlElement xmlElement3 = (System.Xml.XmlElement)subChildNodes[j];
                        if (xmlElement3.Name == "OtherCard")
                        {
                            OtherCard _FourPhaseCard = new OtherCard();

                            uint _ItemID = uint.Parse(xmlElement3.GetAttribute("ItemID"));
                            _FourPhaseCard.uItemID = _ItemID;

                            ItemInfo _ItemInfo = new ItemInfo();

                            uint _RewardType = uint.Parse(xmlElement3.GetAttribute("RewardType"));
                            _ItemInfo.uRewardType = _RewardType;
                            uint _RewardCount = uint.Parse(xmlElement3.GetAttribute("RewardCount"));
                            _ItemInfo.uRewardCount = _RewardCount;

                            _FourPhaseCard.kItemInfo = _ItemInfo;

                            m_kOtherCard.Add(_FourPhaseCard);
                        }
                        else
                            continue;
                    }
                }
                if (xmlElement2.Name == "CardExchangeTable")
                {
                    System.Xml.XmlNodeList subChildNodes = xmlElement2.ChildNodes;
                    for (int j = 0; j < subChildNodes.Count; ++j)
                    {
                        System.Xml.XmlNode subCurNode = subChildNodes[j];
                        if (subCurNode.NodeType != System.Xml.XmlNodeType.Element)
                        {
                            continue;
                        }

                        System.Xml.XmlElement xmlElement3 = (System.Xml.XmlElement)subChildNodes[j];
                        if (xmlElement3.Name == "Exchange")
                        {
                            // An Exchange element carries no data of its own; only its Reward
                            // children are read, and other children are skipped.
                            System.Xml.XmlNodeList subSubChildNodes = xmlElement3.ChildNodes;
                            for (int h = 0; h < subSubChildNodes.Count; ++h)
                            {
                                System.Xml.XmlNode subSubCurNode = subSubChildNodes[h];
                                if (subSubCurNode.NodeType != System.Xml.XmlNodeType.Element)
                                {
                                    continue;
                                }
                                System.Xml.XmlElement xmlElement4 = (System.Xml.XmlElement)subSubChildNodes[h];
                                if (xmlElement4.Name == "Reward")
                                {
                                    RewardInfo _RewardInfo = new RewardInfo();

                                    uint _RewardType = uint.Parse(xmlElement4.GetAttribute("RewardType"));
                                    _RewardInfo.uRewardType = _RewardType;
                                    int _RewardColor = int.Parse(xmlElement4.GetAttribute("Color"));
                                    _RewardInfo.nColor = _RewardColor;

                                    m_kRewardInfo.Add(_RewardInfo);
                                }
                            }
                        }
                    }
                }
            }
        }
        //获取翻牌消耗
        public uint TurnCardCost(uint uCount)
        {
            // Scans every entry and returns the value whose key equals uCount; keys are unique, so
            // at most one can match. A count with no row yields 0, the same result as a row
            // configured with ConsumeSilver 0.
            Dictionary<uint, uint>.Enumerator temDic = m_ConsumeSilver.GetEnumerator();
            while (temDic.MoveNext())
            {
                if (temDic.Current.Key == uCount)
                {
                    return temDic.Current.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the type and color of the first four-phase card with this item ID. An unknown ID
        /// logs an error and returns a struct with type 0 and color 0.
        /// </summary>
        public TypeAndColor FourPhaseCardInfo(uint uItemID)
        {
            //循环比较
            for (int i = 0; i < m_kFourPhaseCardList.Count; ++i)
            {
                if (m_kFourPhaseCardList[i].uItemID == uItemID)
                {
                    return m_kFourPhaseCardList[i].kTypeAndColor;
                }
            }
            Debug.LogError("四相藏宝ActivityTables没有更新");
            TypeAndColor _TypeAndColor = new TypeAndColor();
            return _TypeAndColor;
        }

        /// <summary>
        /// Same scan over the other-card rows; an unknown ID logs an error and returns reward type
        /// 0 and count 0.
        /// </summary>
        public ItemInfo OtherCardInfo(uint uItemID)
        {
            for (int i = 0; i < m_kOtherCard.Count; ++i)
            {
                if (m_kOtherCard[i].uItemID == uItemID)
                {
                    return m_kOtherCard[i].kItemInfo;
                }
            }
            Debug.LogError("四相藏宝ActivityTables没有更新");
            ItemInfo _ItemInfo = new ItemInfo();
            return _ItemInfo;
        }

        /// <summary>
        /// True only if the ID appeared in a FourPhaseCard row. It logs nothing on a miss, so it
        /// can test an ID before FourPhaseCardInfo is called without producing an error log.
        /// </summary>
        public bool FourPhaseCardFlag(uint uItemID)
        {
            for (int i = 0; i < m_kFourCardList.Count; ++i)
            {
                if (m_kFourCardList[i] == uItemID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the color of the first Reward row with this type across all Exchange groups. A
        /// miss logs an error and returns 1, not 0, so an unconfigured type still gets color 1.
        /// </summary>
        public int GetRewardExchangeColor(uint uRewardType)
        {
            for (int i = 0; i < m_kRewardInfo.Count; ++i)
            {
                if (m_kRewardInfo[i].uRewardType == uRewardType)
                {
                    return m_kRewardInfo[i].nColor;
                }
            }
            Debug.LogError("四相藏宝ActivityTables没有更新");
            return 1;
        }
    }
}
