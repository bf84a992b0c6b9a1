/*
 * Parses reward configuration into four reward maps keyed by an integer taken from each entry,
 * plus one flat login-reward list. Init dispatches each root child element by name to an Analysis
 * method. The keyed sections all share AnalysisRewardStruct(element, map, entryTag, keyAttribute),
 * and EveryDayReward uses the list overload. Both overloads read Award elements with awardtype and
 * value, merging ITEM rewards that share an id by counting repeats, while every other type takes
 * value as its amount. The collections are exposed directly through getter-only properties.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// For ITEM rewards ID is the item id and Count is how many Award lines named it. For other
    /// types ID stays 0 and Count holds value.
    /// </summary>
    public class RewardItemData
    {
        public RewardType DType;
        public uint Count;
        public uint ID;
    }

	public class DailyRewardTable : DataTableBase
	{
		//mapDailyReward以签到天数为Key
		Dictionary<int,List<RewardItemData>> m_mapDailyReward;
		/// <summary>
		/// These three maps are keyed by the "level" attribute of VipLevel, TitleLevel and VIPLevel
		/// entries respectively, as passed in the Analysis methods below.
		/// </summary>
		Dictionary<int,List<RewardItemData>> m_mapVIPDailyReward;
		Dictionary<int,List<RewardItemData>> m_mapTitleReward;
        Dictionary<int,List<RewardItemData>> m_mapVIPReward;
        /// <summary>
        /// Filled from the Award children of EveryDayReward, with no key.
        /// </summary>
        List<RewardItemData> m_LoginRewardList;


		public DailyRewardTable(){
			m_mapDailyReward = new Dictionary<int, List<RewardItemData>>();
            m_mapVIPDailyReward = new Dictionary<int, List<RewardItemData>>();
            m_mapTitleReward = new Dictionary<int, List<RewardItemData>>();
            m_mapVIPReward = new Dictionary<int, List<RewardItemData>>();
            m_LoginRewardList = new List<RewardItemData>();
		}

        /// <summary>
        /// Each property returns the live collection, so changes made by callers alter the table's
        /// data.
        /// </summary>
        public Dictionary<int, List<RewardItemData>> MapDailyReward
        {
            get{ return m_mapDailyReward; }
        }

        public Dictionary<int, List<RewardItemData>> MapVIPDailyReward
        {
            get{ return m_mapVIPDailyReward; }
        }

        public Dictionary<int, List<RewardItemData>> MapTitleReward
        {
            get{ return m_mapTitleReward; } 
        }

        public Dictionary<int, List<RewardItemData>> MapVIPReward
        {
            get { return m_mapVIPReward; }
        }

        public List<RewardItemData> LoginReward
        {
            get { return m_LoginRewardList; }
        }

        public override void Init(string content)
        {
            base.Init(content);
            
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml( content );
			XmlElement root = xmlDoc.DocumentElement;	//根节点
			XmlNodeList xmlNodeList = root.ChildNodes;

			for (int i = 0; i < xmlNodeList.Count; i++) {
				XmlNode node = xmlNodeList[i];

				if(node.NodeType != XmlNodeType.Element)
					continue;

				XmlElement nodeElement = (XmlElement)xmlNodeList[i];
				
				// Section names are matched exactly, and any root element not listed here is
				// ignored.
				if("DailyReward" == nodeElement.Name)
				{
                    AnalysisDailyReward(nodeElement);
				}
				else if("VIPDailyReward" == nodeElement.Name)
				{
                    AnalysisVIPDailyReward(nodeElement);
				}
				else if("TitleReward" == nodeElement.Name)
				{
                    AnalysisTitleReward(nodeElement);
				}
                else if ("VIPReward" == nodeElement.Name)
                {
                    AnalysisVIPReward(nodeElement);
                }
                else if ("RechargeReward" == nodeElement.Name)
                {
                    AnalysisRechargeReward(nodeElement);
                }
                else if ("CompensationOrGift" == nodeElement.Name)
                {
                    AnalysisCompensationOrGift(nodeElement);
                }
                else if ("NewGameReward" == nodeElement.Name)
                {
                    AnalysisNewGameReward(nodeElement);
                }
                else if ("EveryDayReward" == nodeElement.Name)
                {
                    AnalysisLoginReward(nodeElement);
                }
			}
        }


        public void AnalysisDailyReward(XmlElement element)
        {
            // For example, <ConsecutiveDayCount count="3"> becomes key 3 of the daily map.
            AnalysisRewardStruct(element, m_mapDailyReward, "ConsecutiveDayCount", "count");
        }

        public void AnalysisVIPDailyReward(XmlElement element)
        {
            AnalysisRewardStruct(element, m_mapVIPDailyReward, "VipLevel", "level");
        }

        public void AnalysisTitleReward(XmlElement element)
        {
            AnalysisRewardStruct(element, m_mapTitleReward, "TitleLevel", "level");
        }

        public void AnalysisVIPReward(XmlElement element)
        {
            // The entry tag here is "VIPLevel", while VIPDailyReward uses "VipLevel"; the match is
            // case-sensitive, so the two spellings are not interchangeable.
            AnalysisRewardStruct(element, m_mapVIPReward, "VIPLevel", "level");
        }

        public void AnalysisRechargeReward(XmlElement element)
        {
            
        }

        public void AnalysisCompensationOrGift(XmlElement element)
        {

        }

        public void AnalysisNewGameReward(XmlElement element)
        {

        }

        public void AnalysisLoginReward(XmlElement element)
        {
            AnalysisRewardStruct(element, m_LoginRewardList);
        }

        public void AnalysisRewardStruct(XmlElement element,Dictionary<int,List<RewardItemData>> rewardMap,string strItemFlag,string strFlag)
        {
            XmlNodeList xmlNodeList = element.ChildNodes;

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                XmlNode node = xmlNodeList[i];

                if (node.NodeType != XmlNodeType.Element)
                    continue;

                XmlElement nodeElement = (XmlElement)xmlNodeList[i];

                if (strItemFlag != nodeElement.Name)
                    continue;

                // A missing key attribute throws, and a repeated key makes rewardMap.Add throw.
                int key = int.Parse(nodeElement.Attributes[strFlag].Value);

                List<RewardItemData> itemRewardList = new List<RewardItemData>();

                for (int j = 0; j < nodeElement.ChildNodes.Count; j++)
                {
                    RewardItemData rewardItem = new RewardItemData();
                    XmlElement nodeItem = nodeElement.ChildNodes[j] as XmlElement;

                    if (nodeItem == null || "Award" != nodeItem.Name)
                        continue;

                    // The integer is cast without a range check, so a number outside RewardType
                    // still loads as an undefined enum value.
                    rewardItem.DType = (RewardType)(int.Parse(nodeItem.Attributes["awardtype"].Value));
                    uint value = uint.Parse(nodeItem.Attributes["value"].Value);

                    //如果类型相同那么就作为一个,针对物品合成类型
                    if (rewardItem.DType == RewardType.ITEM)
                    {
                        // A scan that runs to the end without a match leaves b equal to Count,
                        // which marks a new item. For example, Awards (ITEM,5), (ITEM,5), (ITEM,7)
                        // give [ID 5 Count 2, ID 7 Count 1].
                        int b = 0;
                        for (; b < itemRewardList.Count; b++)
                        {
                            if (itemRewardList[b].ID == value)
                            {
                                itemRewardList[b].Count += 1;
                                break;
                            }
                        }
                        if (b == itemRewardList.Count)
                        {
                            rewardItem.Count = 1;
                            rewardItem.ID = value;
                            itemRewardList.Add(rewardItem);
                        }
                    }
                    else
                    {
                        // Non-ITEM entries are never merged, so two Awards of the same type stay
                        // as two list entries.
                        rewardItem.Count = value;
                        itemRewardList.Add(rewardItem);
                    }
                }

                // An entry with no Award children is still stored, with an empty list.
                rewardMap.Add(key, itemRewardList);
            }
        }

        /// <summary>
        /// The Award elements are direct children of the section here, and they are appended to the
        /// list passed in, so a second EveryDayReward section adds to the same list.
        /// </summary>
        public void AnalysisRewardStruct(XmlElement element, List<RewardItemData> rewardMap)
        {
            XmlNodeList xmlNodeList = element.ChildNodes;

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                XmlNode node = xmlNodeList[i];

                if (node.NodeType != XmlNodeType.Element)
                    continue;

                XmlElement nodeElement = (XmlElement)xmlNodeList[i];

                if ("Award" != nodeElement.Name)
                    continue;

                RewardItemData rewardItem = new RewardItemData();

                rewardItem.DType = (RewardType)(int.Parse(nodeElement.Attributes["awardtype"].Value));
                uint value = uint.Parse(nodeElement.Attributes["value"].Value);

                //如果类型相同那么就作为一个,针对物品合成类型
                if (rewardItem.DType == RewardType.ITEM)
                {
                    int b = 0;
                    for (; b < rewardMap.Count; b++)
                    {
                        if (rewardMap[b].ID == value)
                        {
                            rewardMap[b].Count += 1;
                            break;
                        }
                    }
                    if (b == rewardMap.Count)
                    {
                        rewardItem.Count = 1;
                        rewardItem.ID = value;
                        rewardMap.Add(rewardItem);
                    }
                }
                else
                {
                    rewardItem.Count = value;
                    rewardMap.Add(rewardItem);
                }
            }
        }
	}
}
