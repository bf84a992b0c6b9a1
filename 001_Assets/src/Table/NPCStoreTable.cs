/*
 * Loads NPC store configuration from an XML root named NPCStroe into three lookups. Quick-buy
 * items are grouped by QuickBuyType and keyed by Order. Exchange pages list target items together
 * with the material each target needs. Purchase-count tiers record their cost. Init fills all of
 * them in one pass over the root's children, and the getters read the dictionaries afterwards.
 * Every dictionary is filled with Add, so a duplicate key in the XML stops Init with
 * ArgumentException and leaves the entries already added in place.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    class NPCStoreTable : DataTableBase
    {
        /// <summary>
        /// 快速购买类型
        /// </summary>
        Dictionary<QuickBuyType, Dictionary<uint, QuickBuyItemInfo>> m_QuickBuyItemDic = new Dictionary<QuickBuyType, Dictionary<uint, QuickBuyItemInfo>>();
        /// <summary>
        /// 兑换页    目标物品
        /// </summary>
        Dictionary<uint, List<TargetItemInfo>> m_PageAndTargetItemDic = new Dictionary<uint, List<TargetItemInfo>>();
        /// <summary>
        /// 目标物品     材料
        /// </summary>
        Dictionary<uint, MaterialItemInfo> m_TargetItemAndMaterialItemDic = new Dictionary<uint, MaterialItemInfo>();

        /// <summary>
        /// Tier table keyed by each Tire element's BuyTimes; GetBuyTireConsume reads it.
        /// </summary>
        Dictionary<uint, BuyTireTableInfo> m_BuyTimesItemDic = new Dictionary<uint, BuyTireTableInfo>();
        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(content);
            XmlElement rootelement = xmldoc.DocumentElement;

            XmlNodeList allnode = rootelement.ChildNodes;
            // The child list is fetched first, but it is only walked after this name check passes.
            if (rootelement.Name != "NPCStroe")
            {
                throw new Exception("根元素配置错误");
            }
            for (int i = 0; i < allnode.Count; i++)
            {
                XmlElement element = allnode[i] as XmlElement;
                if (element == null || element.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                // The sections are tested with separate if statements, and any other child of the
                // root is ignored.
                if (element.Name == "QuickBuyTable")
                {
                    XmlNodeList subtablenodelist = element.ChildNodes;
                    for (int j = 0; j < subtablenodelist.Count; j++)
                    {
                        XmlElement subtableelement = subtablenodelist[j] as XmlElement;
                        if (subtableelement == null || subtableelement.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (subtableelement.Name == "SubType")
                        {
                            uint quickbuytype = uint.Parse(subtableelement.GetAttribute("Type"));
                            // The numeric Type is cast to QuickBuyType as is. A repeated Type
                            // throws, because Add refuses duplicate keys.
                            m_QuickBuyItemDic.Add((QuickBuyType)quickbuytype, new Dictionary<uint, QuickBuyItemInfo>());

                            XmlNodeList iteminfolist = subtableelement.ChildNodes;
                            for (int k = 0; k < iteminfolist.Count; k++)
                            {
                                XmlElement iteminfoelement = iteminfolist[k] as XmlElement;
                                if (iteminfoelement == null || iteminfoelement.NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }
                                if (iteminfoelement.Name == "ItemInfo")
                                {
                                    QuickBuyItemInfo info = new QuickBuyItemInfo();
                                    // All numeric attributes are required. A missing one reads as
                                    // an empty string, and uint.Parse then throws FormatException.
                                    info.Order = uint.Parse(iteminfoelement.GetAttribute("Order"));
                                    info.MoneyType = uint.Parse(iteminfoelement.GetAttribute("MoneyType"));
                                    info.Price = uint.Parse(iteminfoelement.GetAttribute("Price"));
                                    info.BuyType = uint.Parse(iteminfoelement.GetAttribute("BuyType"));
                                    info.Count = uint.Parse(iteminfoelement.GetAttribute("Count"));
                                    info.Describe = iteminfoelement.GetAttribute("Describe");

                                    // Items within one type are keyed by Order, so two ItemInfo
                                    // elements with the same Order throw.
                                    m_QuickBuyItemDic[(QuickBuyType)quickbuytype].Add(info.Order, info);
                                }
                            }
                        }
                    }
                }
                if (element.Name == "ExchangeTable")
                {
                    XmlNodeList pagelist = element.ChildNodes;
                    for (int l = 0; l < pagelist.Count; l++)
                    {
                        XmlElement pageelement = pagelist[l] as XmlElement;
                        if (pageelement == null || pageelement.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (pageelement.Name == "Page")
                        {
                            uint pageid = uint.Parse(pageelement.GetAttribute("PageID"));
                            // A repeated PageID throws on Add.
                            m_PageAndTargetItemDic.Add(pageid, new List<TargetItemInfo>());

                            XmlNodeList targetiteminfolist = pageelement.ChildNodes;
                            for (int m = 0; m < targetiteminfolist.Count; m++)
                            {
                                XmlElement targetiteminfoelement = targetiteminfolist[m] as XmlElement;
                                if (targetiteminfoelement == null || targetiteminfoelement.NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }
                                if (targetiteminfoelement.Name == "Target")
                                {
                                    TargetItemInfo target = new TargetItemInfo();
                                    target.TargetItemID = uint.Parse(targetiteminfoelement.GetAttribute("TargetItemID"));
                                    target.Occupation = uint.Parse(targetiteminfoelement.GetAttribute("Occupation"));
                                    
                                    // Targets keep their document order within the page.
                                    m_PageAndTargetItemDic[pageid].Add(target);

                                    XmlNodeList meterialiteminfolist = targetiteminfoelement.ChildNodes;
                                    for (int o = 0; o < meterialiteminfolist.Count;o++ )
                                    {
                                        XmlElement materialiteminfoelement = meterialiteminfolist[o] as XmlElement;
                                        if (materialiteminfoelement == null || materialiteminfoelement.NodeType != XmlNodeType.Element)
                                        {
                                            continue;
                                        }
                                        if (materialiteminfoelement.Name == "Material")
                                        {
                                            MaterialItemInfo material = new MaterialItemInfo();
                                            material.MaterialItemID = uint.Parse(materialiteminfoelement.GetAttribute("MaterialItemID"));
                                            material.Count = uint.Parse(materialiteminfoelement.GetAttribute("Count"));

                                            // Materials are keyed by target item ID across all
                                            // pages, so each target maps to exactly one material.
                                            // A second Material under a target throws on Add. So
                                            // does the same TargetItemID carrying a Material on
                                            // another page.
                                            m_TargetItemAndMaterialItemDic.Add(target.TargetItemID, material);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                if(element.Name == "BuyTireTable")
                {
                    XmlNodeList tirelist = element.ChildNodes;
                    for (int i1 = 0; i1 < tirelist.Count; i1++)
                    {
                        XmlElement tireelement = tirelist[i1] as XmlElement;
                        if (tireelement == null || tireelement.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if(tireelement.Name == "Tire")
                        {
                            BuyTireTableInfo info = new BuyTireTableInfo();
                            info.BuyTimes = uint.Parse(tireelement.GetAttribute("BuyTimes"));            
                            info.Consume = uint.Parse(tireelement.GetAttribute("Consume"));

                            // Tiers are keyed by BuyTimes, and a repeated value throws.
                            m_BuyTimesItemDic.Add(info.BuyTimes, info);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored inner dictionary itself, so any change a caller makes alters the
        /// table. An unknown type logs a warning and returns a new empty dictionary rather than
        /// null, so callers can enumerate the result without a check.
        /// </summary>
        public Dictionary<uint, QuickBuyItemInfo> GetQuickBuyItems(QuickBuyType type)
        {
            if (m_QuickBuyItemDic.ContainsKey(type))
            {
                return m_QuickBuyItemDic[type];
            }
            else
            {
                DebugConsole.LogWarning(string.Format("未配置快速购买类型:{0}", type.ToString()));
                return new Dictionary<uint, QuickBuyItemInfo>();
            }
        }

        /// <summary>
        /// Indexer lookup, so an unknown page ID throws KeyNotFoundException.
        /// </summary>
        public List<TargetItemInfo> GetTargetItemList(uint pageid)
        {
            return m_PageAndTargetItemDic[pageid];
        }

        /// <summary>
        /// Throws KeyNotFoundException when no material is configured for the item.
        /// </summary>
        public MaterialItemInfo GetMaterialItemInfo(uint itemid)
        {
            return m_TargetItemAndMaterialItemDic[itemid];
        }

        /// <summary>
        /// Returns the Consume of the first tier, in the dictionary's enumeration order, whose
        /// BuyTimes exceeds curBuyTimes. Example with tiers 5→10 and 10→20 enumerated in that
        /// order: 3 purchases give 10, 7 give 20, and 10 or more give uint.MaxValue. An empty table
        /// also gives uint.MaxValue.
        /// </summary>
        public uint GetBuyTireConsume(uint curBuyTimes)
        {
            foreach (var info in m_BuyTimesItemDic)
            {
                if(curBuyTimes < info.Key)
                {
                    return info.Value.Consume;
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// Lets callers test for a type before calling GetQuickBuyItems, which logs a warning for
        /// unknown types.
        /// </summary>
        public bool IsContainItemType(QuickBuyType type)
        {
            return m_QuickBuyItemDic.ContainsKey(type);
        }
    }
}
