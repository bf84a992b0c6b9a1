/*
 * Reads the spirit configuration XML and answers cost and experience queries from it. Init
 * dispatches the root's sections by name. Arrival costs and fragment exchange costs are copied
 * into dictionaries, while the upgrade and devour-experience sections are kept as live XML node
 * lists that each query scans. The level and experience queries therefore need Init to have seen
 * SpiritUpgradeTable and DevourAddExpTable, and they read values by attribute name and child
 * position at call time. GetMaxUpgradeNeedExp reuses GetUpgradeNeedExp by passing level 0.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// Exchange cost for one fragment item: the item ID and how many fragments it consumes.
    /// </summary>
    public class FragmentTableInfo
    {
        public uint ft_itemID;
        public uint ft_consumeFragment;

    }

    public class SpiritMapTable : DataTableBase
    {
        /// <summary>
        /// Temporary holder for one Messager row before it is copied into m_SpiritMapConsume.
        /// </summary>
        public struct SpiritMapConsume
        {
            public uint smc_MessagerType;
            public uint smc_ConsumeMoney;
        }

        /// <summary>
        /// Set only by Init; it is null until then, or if the section is absent, and the queries
        /// that scan it then throw.
        /// </summary>
        private XmlNodeList m_SpiritUpgradeNodes;

        private XmlNodeList m_DevourAddExpNodes;

        private Dictionary<uint, FragmentTableInfo> m_FragmentTable = new Dictionary<uint, FragmentTableInfo>();

        /// <summary>
        /// Maps messager type to money cost, filled from ArriveSpiritConsumeTable.
        /// </summary>
        private Dictionary<uint, uint > m_SpiritMapConsume = new Dictionary<uint,uint>();

        public SpiritMapTable()
		{
        }

		public override void Init(string content)
		{
			base.Init(content);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(content);
			XmlElement xmlRoot = doc.DocumentElement;
			// The root must be named "Spirit"; any other root aborts the load.
			if ( xmlRoot.Name != "Spirit" )
			{
				throw new Exception("元灵信息配置表根元素配置错误");
			}

			XmlNodeList xmlChildren = xmlRoot.ChildNodes;
			for ( int i = 0; i < xmlChildren.Count; ++i )
			{
                if (null == xmlChildren[i] as XmlElement || xmlChildren[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

				// Unrecognised section names are ignored; a repeated upgrade or devour section
				// replaces the node list kept from the earlier one.
				switch (xmlChildren[i].Name)
                {
                    case "ArriveSpiritConsumeTable":
                        {
                            XmlNodeList smchildren = xmlChildren[i].ChildNodes;
                            for (int k = 0; k < smchildren.Count; ++k)
                            {
                                if (null == smchildren[k] as XmlElement || smchildren[k].NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }
                                if (smchildren[k].Name == "Messager")
                                {
                                    SpiritMapTable.SpiritMapConsume spiritmap;
                                    spiritmap = new SpiritMapConsume();
                                    spiritmap.smc_MessagerType = Convert.ToUInt32((smchildren[k] as XmlElement).GetAttribute("Type"));
                                    spiritmap.smc_ConsumeMoney = Convert.ToUInt32((smchildren[k] as XmlElement).GetAttribute("ConsumeMoney"));
                                    // A repeated Type throws ArgumentException; a missing Type or
                                    // ConsumeMoney throws FormatException.
                                    m_SpiritMapConsume.Add(spiritmap.smc_MessagerType, spiritmap.smc_ConsumeMoney);
                                }
                            }
                        }
                        break;
                    // 升级信息
                    case "SpiritUpgradeTable":
                        m_SpiritUpgradeNodes = xmlChildren[i].ChildNodes;
                        break;

                    //兑换元灵用的碎片ID，及需要消耗的碎片数量
                    case "FragmentTable":
                        ReadFragmentTable(xmlChildren[i].ChildNodes);
                        break;

                    // 有噬元兽时得到的元灵经验
                    case "DevourAddExpTable":
                        m_DevourAddExpNodes = xmlChildren[i].ChildNodes;
                        break;
                    default:
                        break;
                }
			}			
		}

        private void ReadFragmentTable(XmlNodeList xmlNodes)
        {
            for (int k = 0; k < xmlNodes.Count; k++)
            {
                if (null == xmlNodes[k] as XmlElement || xmlNodes[k].NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (xmlNodes[k].Name == "Spirit")
                { 
                    FragmentTableInfo tmp_spirit = new FragmentTableInfo();
                    tmp_spirit.ft_itemID = Convert.ToUInt32((xmlNodes[k] as XmlElement).GetAttribute("ItemID"));
                    tmp_spirit.ft_consumeFragment = Convert.ToUInt32((xmlNodes[k] as XmlElement).GetAttribute("ConsumeFragment"));
                    // ItemID is the key, so each item may appear only once; a duplicate throws.
                    m_FragmentTable.Add(tmp_spirit.ft_itemID, tmp_spirit);
                }
            }
        }

        public Dictionary<uint,FragmentTableInfo> FragmentDict
        {
            get
            {
                // Returns the table's own dictionary, so changes made through it affect later
                // lookups.
                return m_FragmentTable;
            }
        }

        public uint GetExchangeSpiritConsume(uint itemID)
        {
            if (m_FragmentTable.ContainsKey(itemID))
            {
                return m_FragmentTable[itemID].ft_consumeFragment;
            }
            // Unknown items report a cost of 0.
            return 0;
        }

		public uint GetArriveSpiritConsume(uint messagerType)
		{
            // Unknown messager types throw KeyNotFoundException rather than returning a default.
            return m_SpiritMapConsume[messagerType];
		}

        /// <summary>
        /// 获取有噬元兽时得到的元灵经验
        /// </summary>
        /// <param name="spiritColor">品质</param>
        /// <returns>元灵经验</returns>
        public int GetDevourAddExp(int spiritColor)
        {
            // The first Spirit row whose Color matches wins; every row checked before it must
            // carry a numeric Color, because an empty one throws.
            for (int i = 0; i < m_DevourAddExpNodes.Count; ++i)
            {
                if (null == m_DevourAddExpNodes[i] as XmlElement || m_DevourAddExpNodes[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (m_DevourAddExpNodes[i].Name == "Spirit")
                {
                    int color = Convert.ToInt32((m_DevourAddExpNodes[i] as XmlElement).GetAttribute("Color"));
                    if (color == spiritColor)
                    {
                        return Convert.ToInt32((m_DevourAddExpNodes[i] as XmlElement).GetAttribute("AddExp"));
                    }
                }
            }
            
            return 0;
        }

        /// <summary>
        /// 获取从 创建到满级时 需要多少经验
        /// </summary>
        /// <param name="spiritColor">品质</param>
        /// <returns>元灵经验</returns>
        public uint GetMaxUpgradeNeedExp(int spiritColor)
        {
            // Level 0 makes GetUpgradeNeedExp read the last row for the color, which is taken here
            // as the total needed to reach full level.
            return GetUpgradeNeedExp(spiritColor, 0);
        }

        public uint GetMaxLevel(int nSpiritColor)
        {
            for (int i = 0; i < m_SpiritUpgradeNodes.Count; ++i)
            {
                if (null == m_SpiritUpgradeNodes[i] as XmlElement || m_SpiritUpgradeNodes[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (m_SpiritUpgradeNodes[i].Name == "Spirit")
                {
                    int color = Convert.ToInt32((m_SpiritUpgradeNodes[i] as XmlElement).GetAttribute("Color"));

                    if (color == nSpiritColor)
                    {
                        XmlNodeList childlst = m_SpiritUpgradeNodes[i].ChildNodes;

                        // The last child node must be an element, so a trailing comment inside the
                        // Spirit entry makes this null and the read throws.
                        XmlElement lastElement = childlst[childlst.Count - 1] as XmlElement;

                        return Convert.ToUInt32(lastElement.GetAttribute("Value"));
                    }
                }
            }

            // A color with no match returns UInt32.MaxValue, not 0.
            return UInt32.MaxValue;
        }

        /// <summary>
        /// 获取下一级所需经验
        /// </summary>
        /// <param name="spiritColor">品质</param>
        /// <param name="spiritLevel">当前等级</param>
        /// <returns>下一级所需经验</returns>
        public uint GetUpgradeNeedExp(int spiritColor, int spiritLevel)
        {
            for (int i = 0; i < m_SpiritUpgradeNodes.Count; ++i)
            {
                if (null == m_SpiritUpgradeNodes[i] as XmlElement || m_SpiritUpgradeNodes[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (m_SpiritUpgradeNodes[i].Name == "Spirit")
                {
                    int color = Convert.ToInt32((m_SpiritUpgradeNodes[i] as XmlElement).GetAttribute("Color"));

                    if (color == spiritColor)
                    {
                        // Level 0 is a special case meaning the last row; levels from 1 up address
                        // rows directly.
                        if (spiritLevel == 0)
                        {
                            XmlNodeList childlst = m_SpiritUpgradeNodes[i].ChildNodes;

                            XmlElement lastElement = childlst[childlst.Count - 1] as XmlElement;

                            return Convert.ToUInt32(lastElement.GetAttribute("UpgradeNeedExp"));
                        }
                        else
                        {
                            XmlNodeList childlst = m_SpiritUpgradeNodes[i].ChildNodes;

                            // Level n reads child node n - 1, so level 3 reads the third child.
                            // The count includes non-element nodes, so comments shift the mapping,
                            // and a level outside 1 to the child count yields null and throws.
                            XmlElement lastElement = childlst[spiritLevel - 1] as XmlElement;

                            return Convert.ToUInt32(lastElement.GetAttribute("UpgradeNeedExp"));
                        }
                    }
                }
            }

            // As in GetMaxLevel, an unknown color returns UInt32.MaxValue.
            return UInt32.MaxValue;
        }
	}
}
