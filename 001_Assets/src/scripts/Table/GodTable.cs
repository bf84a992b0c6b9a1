/*
 * Parses the god rank configuration XML into lookup tables and hands them out through getters.
 * Init must run before any getter: it checks that the root element is GodTable, then sends each
 * top-level section, chosen by its element name, into its own store. These stores are rank info
 * per rank, XuanJing item to added anima, breed cost lists per breed type, the Huamo fragment,
 * decompose, array, sweep and refresh tables, and the scalar settings held in GodConfig. Sections
 * may come in any order, and names that match no branch are ignored. The getters return the stored
 * objects and collections themselves, so every caller shares and can change the same data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace AssemblyCSharp
{
    //元神等级结构
    public class GodTable : DataTableBase
    {
        /// <summary>
        /// Highest rank, read from the MaxRank child of GodConfig; stays 0 until Init has parsed a
        /// GodConfig section.
        /// </summary>
        private uint m_MaxRank;

        /// <summary>
        /// These six scalar settings are read from GodConfig child elements of matching names
        /// (HuamoDungeonID, HuamoDungeonMaxTimes and so on); they all stay 0 if the content has no
        /// GodConfig section.
        /// </summary>
        private uint m_uChallengeDungeonID;
        private uint m_uChallengeDungeonMaxTimes;
        private uint m_uHuamoRefreshConsumeSilver;
        private uint m_uRefreshHuamoFragmentCountConsumeSilver;
        private uint m_uHuamoFragmentExchangeNeedCount;
        private uint m_uHuamoFragmentMaxCount;

        /// <summary>
        /// Huamo array entries keyed by their Id attribute, filled from HuamoArrayTable.
        /// </summary>
        private Dictionary<uint, HuamoArray> m_HuaMoArrayList = new Dictionary<uint, HuamoArray>();
        /// <summary>
        /// Fragment entries keyed by the Huamo Id attribute, filled from HuamoFragmentTable.
        /// </summary>
        private Dictionary<uint, HuaMoFragmentData> m_FragmentList = new Dictionary<uint, HuaMoFragmentData>();
        /// <summary>
        /// Decompose drop entries keyed by the Huamo Id attribute, filled from HuamoDecomposeTable.
        /// </summary>
        private Dictionary<uint, HuaMoDecomposeData> m_DecompseList = new Dictionary<uint, HuaMoDecomposeData>();

        /// <summary>
        /// Rank info keyed by the Rank attribute of each God element; a Rank that appears twice
        /// makes Init throw on the dictionary Add.
        /// </summary>
        private Dictionary<uint, GodRankInfo> m_GodRankDic = new Dictionary<uint, GodRankInfo>();
        //玄晶id=>增加的元神Cost
        private Dictionary<uint, uint> m_AddAnimaDic = new Dictionary<uint, uint>();
        /// <summary>
        /// Fragment count to silver cost, from SweepConsumeSilverTable; for example a Fragment
        /// element with Count 5 and ConsumeSilver 100 makes SweepConsume[5] equal 100, and a
        /// repeated Count throws during Init.
        /// </summary>
        private Dictionary<uint, uint> m_SweepConsume = new Dictionary<uint, uint>();
        /// <summary>
        /// Value of the Time attribute to silver cost, from RefreshHuamoConsumeTable; a repeated
        /// Time throws during Init.
        /// </summary>
        private Dictionary<uint, uint> m_RefreshHuaMoConsume = new Dictionary<uint, uint>();
        /// <summary>
        /// XuanJing item IDs in document order, kept beside m_AddAnimaDic because dictionary
        /// enumeration order is not guaranteed, so callers can list the items in the configured
        /// order.
        /// </summary>
        private List<uint> m_AddAnimaXuanJingIDList = new List<uint>();
        /// <summary>
        /// Breed type to its ordered list of costs, built from the BreedConsume elements inside
        /// GodConfig.
        /// </summary>
        private Dictionary<uint, List<PeiYuConsume>> m_BreedConsumeDic = new Dictionary<uint, List<PeiYuConsume>>();

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the content are not
            // fetched while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement rootElement = xmlDoc.DocumentElement;

            // A wrong root element stops loading with an exception instead of leaving every table
            // empty.
            if (rootElement.Name != "GodTable")
            {
                throw new Exception("根元素配置错误");
            }

            XmlNodeList childNodes = rootElement.ChildNodes;
            for (int i = 0; i < childNodes.Count; i++)
            {
                XmlElement rankNode = childNodes[i] as XmlElement;
                // The as cast already yields null for text, comments and other non-element nodes,
                // so they are skipped here.
                if (rankNode == null || rankNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (rankNode.Name == "GodRankTable")
                {
                    XmlNodeList rankTableChildNodeList = rankNode.ChildNodes;
                    for (int j = 0; j < rankTableChildNodeList.Count; j++)
                    {
                        XmlElement godNode = rankTableChildNodeList[j] as XmlElement;
                        if (godNode == null || godNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (godNode.Name == "God")
                        {
                            uint rank;
                            // Convert.ToUInt32 and uint.Parse throw on an absent or non-numeric
                            // attribute, so each numeric God attribute read below is required.
                            rank = Convert.ToUInt32(godNode.GetAttribute("Rank"));

                            GodRankInfo godRankInfo;
                            godRankInfo = new GodRankInfo();

                            godRankInfo.mRank = rank;
                            godRankInfo.mUpperSingleAttribute = Convert.ToUInt32(godNode.GetAttribute("UpperSingleAttribute"));
                            godRankInfo.mNeedAnima = Convert.ToUInt32(godNode.GetAttribute("NeedAnima"));
                            // Invariant culture makes a rate such as 0.75 parse the same whatever
                            // decimal separator the device locale uses.
                            godRankInfo.mSuccessRate = float.Parse(godNode.GetAttribute("SuccessRate"), CultureInfo.InvariantCulture);
                            godRankInfo.mFailLoseAnima = Convert.ToUInt32(godNode.GetAttribute("FailLoseAnima"));
                            godRankInfo.mBreedBasicValue = Convert.ToUInt32(godNode.GetAttribute("BreedBasicValue"));

                            godRankInfo.mColor = ValueParser.ConvertStringToColor(godNode.GetAttribute("Color"));
                            // Convert.ToBoolean accepts only true or false, in any letter case;
                            // any other text throws.
                            godRankInfo.mIsShowOut = Convert.ToBoolean(godNode.GetAttribute("IsShowOut"));
                            godRankInfo.mOutColor = ValueParser.ConvertStringToColor(godNode.GetAttribute("OutColor"));
                            godRankInfo.mOutZoom = float.Parse(godNode.GetAttribute("OutZoom"), CultureInfo.InvariantCulture);
                            godRankInfo.mGodEffectPath = godNode.GetAttribute("GodEffectPath");
                            godRankInfo.mPromoteSuccessRateConsume = uint.Parse(godNode.GetAttribute("PromoteSuccessRateConsume"));

                            godRankInfo.mRankName = godNode.GetAttribute("RankName");
                            godRankInfo.mRankNameColor = ValueParser.ConvertStringToColor(godNode.GetAttribute("RankNameColor"));

                            m_GodRankDic.Add(rank, godRankInfo);
                        }
                    }
                }
                else if (rankNode.Name == "AddAnimaTable")
                {
                    XmlNodeList rankTableChildNodeList = rankNode.ChildNodes;
                    for (int j = 0; j < rankTableChildNodeList.Count; j++)
                    {
                        XmlElement consumeNode = rankTableChildNodeList[j] as XmlElement;
                        if (consumeNode == null || consumeNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (consumeNode.Name == "Consume")
                        {
                            // The same ItemID goes into the ordered list and the lookup
                            // dictionary; a repeated ItemID makes the dictionary Add throw.
                            uint ItemID = Convert.ToUInt32(consumeNode.GetAttribute("ItemID"));
                            uint AddAnima = Convert.ToUInt32(consumeNode.GetAttribute("AddAnima"));
                            m_AddAnimaXuanJingIDList.Add(ItemID);
                            m_AddAnimaDic.Add(ItemID, AddAnima);
                        }
                    }
                }
                else if (rankNode.Name == "GodConfig")
                {
                    // The element indexer returns the first child element named MaxRank, or null
                    // if there is none, in which case reading InnerText throws a
                    // NullReferenceException.
                    m_MaxRank = Convert.ToUInt32(rankNode["MaxRank"].InnerText);

                    XmlNodeList nodeList = rankNode.ChildNodes;
                    for (int j = 0; j < nodeList.Count; j++)
                    {
                        XmlElement eachElement = nodeList[j] as XmlElement;
                        if (eachElement == null || eachElement.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        if (eachElement.Name == "BreedConsume")
                        {
                            uint type = uint.Parse(eachElement.GetAttribute("BreedType"));
                            // The empty list is registered before the Consume children are read,
                            // so each child can be appended through the dictionary; a repeated
                            // BreedType throws here.
                            m_BreedConsumeDic.Add(type, new List<PeiYuConsume>());
                            XmlNodeList subNodeList = eachElement.ChildNodes;
                            for (int k = 0; k < subNodeList.Count; k++)
                            {
                                XmlElement subEle = subNodeList[k] as XmlElement;
                                if (subEle == null || subEle.NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }

                                if (subEle.Name == "Consume")
                                {
                                    PeiYuConsume consume = new PeiYuConsume();
                                    // Each Consume child adds one Type and Count pair, kept in
                                    // document order.
                                    consume.m_Type = uint.Parse(subEle.GetAttribute("Type"));
                                    consume.m_Count = uint.Parse(subEle.GetAttribute("Count"));
                                    m_BreedConsumeDic[type].Add(consume);
                                }
                            }
                        }
                    }

                    // As with MaxRank, each of these six settings must exist as a child element of
                    // GodConfig, or the read throws.
                    m_uChallengeDungeonID = Convert.ToUInt32(rankNode["HuamoDungeonID"].InnerText);
                    m_uChallengeDungeonMaxTimes = Convert.ToUInt32(rankNode["HuamoDungeonMaxTimes"].InnerText);
                    m_uHuamoRefreshConsumeSilver = Convert.ToUInt32(rankNode["HuamoRefreshConsumeSilver"].InnerText);
                    m_uRefreshHuamoFragmentCountConsumeSilver = Convert.ToUInt32(rankNode["RefreshHuamoFragmentCountConsumeSilver"].InnerText);
                    m_uHuamoFragmentExchangeNeedCount = Convert.ToUInt32(rankNode["HuamoFragmentExchangeNeedCount"].InnerText);
                    m_uHuamoFragmentMaxCount = Convert.ToUInt32(rankNode["HuamoFragmentMaxCount"].InnerText);
                }
                else if (rankNode.Name == "HuamoFragmentTable")
                {
                    XmlNodeList rankTableChildNodeList = rankNode.ChildNodes;
                    for (int j = 0; j < rankTableChildNodeList.Count; j++)
                    {
                        XmlElement godNode = rankTableChildNodeList[j] as XmlElement;
                        if (godNode == null || godNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (godNode.Name == "Huamo")
                        {
                            HuaMoFragmentData data;
                            data = new HuaMoFragmentData();
                            data.mID = Convert.ToUInt32(godNode.GetAttribute("Id"));
                            data.mFragmentID = Convert.ToUInt32(godNode.GetAttribute("FragmentID"));
                            data.mCount = Convert.ToUInt32(godNode.GetAttribute("ConsumeCount"));
                            m_FragmentList.Add(data.mID, data);
                        }
                    }
                }
                else if (rankNode.Name == "HuamoDecomposeTable")
                {
                    XmlNodeList rankTableChildNodeList = rankNode.ChildNodes;
                    for (int j = 0; j < rankTableChildNodeList.Count; j++)
                    {
                        XmlElement godNode = rankTableChildNodeList[j] as XmlElement;
                        if (godNode == null || godNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (godNode.Name == "Huamo")
                        {
                            HuaMoDecomposeData data;
                            data = new HuaMoDecomposeData();
                            data.mID = Convert.ToUInt32(godNode.GetAttribute("Id"));
                            data.mDropMoney = Convert.ToUInt32(godNode.GetAttribute("DropMoney"));
                            data.mDropItemID = Convert.ToUInt32(godNode.GetAttribute("DropItemID"));
                            data.mDropItemCount = Convert.ToUInt32(godNode.GetAttribute("DropItemCount"));
                            m_DecompseList.Add(data.mID, data);
                        }
                    }
                }
                else if (rankNode.Name == "HuamoArrayTable")
                {
                    XmlNodeList rankTableChildNodeList = rankNode.ChildNodes;
                    for (int j = 0; j < rankTableChildNodeList.Count; j++)
                    {
                        XmlElement huamoArrayNode = rankTableChildNodeList[j] as XmlElement;
                        if (huamoArrayNode == null || huamoArrayNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        // Here every element child becomes an array entry, whatever its name,
                        // unlike the other sections, which filter on the element name.
                        HuamoArray huamoArray = new HuamoArray();
                        huamoArray.mID = Convert.ToUInt32(huamoArrayNode.GetAttribute("Id"));
                        // OpenLevel is read as a signed int, while Id is unsigned.
                        huamoArray.mOpenLevel = Convert.ToInt32(huamoArrayNode.GetAttribute("OpenLevel"));
                        // The text of each child node is parsed as one monster ID and appended in
                        // document order, so each child must hold only a number or the parse
                        // throws.
                        for (int nLoop = 0; nLoop < huamoArrayNode.ChildNodes.Count; ++nLoop)
                        {
                            string curID = huamoArrayNode.ChildNodes[nLoop].InnerText;
                            huamoArray.mMonsterArray.Add(uint.Parse(curID));
                        }
                        m_HuaMoArrayList.Add(huamoArray.mID, huamoArray);
                    }
                }
                else if (rankNode.Name == "SweepConsumeSilverTable")
                {
                    XmlNodeList rankTableChildNodeList = rankNode.ChildNodes;
                    for (int j = 0; j < rankTableChildNodeList.Count; j++)
                    {
                        XmlElement godNode = rankTableChildNodeList[j] as XmlElement;
                        if (godNode == null || godNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (godNode.Name == "Fragment")
                        {
                            uint count = Convert.ToUInt32(godNode.GetAttribute("Count"));
                            uint consume = Convert.ToUInt32(godNode.GetAttribute("ConsumeSilver"));
                            m_SweepConsume.Add(count, consume);
                        }
                    }
                }
                else if (rankNode.Name == "RefreshHuamoConsumeTable")
                {
                    XmlNodeList rankTableChildNodeList = rankNode.ChildNodes;
                    for (int j = 0; j < rankTableChildNodeList.Count; j++)
                    {
                        XmlElement godNode = rankTableChildNodeList[j] as XmlElement;
                        if (godNode == null || godNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (godNode.Name == "Refresh")
                        {
                            uint m_Count = Convert.ToUInt32(godNode.GetAttribute("Time"));
                            uint consume = Convert.ToUInt32(godNode.GetAttribute("ConsumeSilver"));
                            m_RefreshHuaMoConsume.Add(m_Count, consume);
                        }
                    }
                }
            }
        }

        public GodRankInfo GetGodRankInfo(uint rank)
        {
            // Uses the indexer, so a rank that is not configured throws KeyNotFoundException
            // instead of returning null.
            return m_GodRankDic[rank];
        }

        /// <summary>
        /// Returns the stored list itself, in configured order; a caller that changes it changes
        /// the table.
        /// </summary>
        public List<uint> GetAddAnimaXuanJingList()
        {
            return m_AddAnimaXuanJingIDList;
        }

        public uint GetAddAnima(uint itemID)
        {
            // Throws KeyNotFoundException for an item ID that is not listed in AddAnimaTable.
            return m_AddAnimaDic[itemID];
        }

        public uint MaxRank
        {
            get
            {
                return m_MaxRank;
            }
        }

        /// <summary>
        /// A missing breed type returns null rather than throwing, so callers must check the
        /// result.
        /// </summary>
        public List<PeiYuConsume> GetPeiYuConsume(uint type)
        {
            if (m_BreedConsumeDic.ContainsKey(type))
            {
                return m_BreedConsumeDic[type];
            }
            return null;
        }

        public uint ChallengeDungeonID
        {
            get
            {
                return m_uChallengeDungeonID;
            }
        }

        public uint ChallengeDungeonMaxTimes
        {
            get
            {
                return m_uChallengeDungeonMaxTimes;
            }
        }

        public uint HuamoRefreshConsumeSilver
        {
            get
            {
                return m_uHuamoRefreshConsumeSilver;
            }
        }

        public uint RefreshHuamoFragmentCountConsumeSilver
        {
            get
            {
                return m_uRefreshHuamoFragmentCountConsumeSilver;
            }
        }

        public uint HuamoFragmentExchangeNeedCount
        {
            get
            {
                return m_uHuamoFragmentExchangeNeedCount;
            }
        }

        public uint HuamoFragmentMaxCount
        {
            get
            {
                return m_uHuamoFragmentMaxCount;
            }
        }

        /// <summary>
        /// This property and the dictionary properties below return the live dictionaries, not
        /// copies, so changes made by callers are seen by everyone.
        /// </summary>
        public Dictionary<uint, HuamoArray> HuaMoArrayList
        {
            get
            {
                return m_HuaMoArrayList;
            }
        }

        public Dictionary<uint, HuaMoFragmentData> FragmentList
        {
            get
            {
                return m_FragmentList;
            }
        }

        public Dictionary<uint, HuaMoDecomposeData> DecompseList
        {
            get
            {
                return m_DecompseList;
            }
        }

        public Dictionary<uint, uint> SweepConsume
        {
            get
            {
                return m_SweepConsume;
            }

        }

        public Dictionary<uint, uint> RefreshHuaMoConsume
        {
            get
            {
                return m_RefreshHuaMoConsume;
            }
        }
    }
}
