/*
 * Loads one activity's hunt settings from XML and serves three lookups keyed by the hunt type's
 * Value attribute. These give the time the hunt costs, UI info made of a required reward type and
 * a place name, and description strings per reward type. AnalysisTable fills all three
 * dictionaries from the same HuntType row, so they share one key set. The getters return null or 0
 * for absent keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class TanShuiDuDu
    {
        public class HuntTypeUIInfo
        {
            public uint NecessaryRewardType = 0;
            public string PlaceName = string.Empty;
        }


        //1.key = 狩猎程度，key = 奖励类型, value = 奖励描述
        private Dictionary<uint, Dictionary<uint, string>> m_RewardDescribeStrDic = new Dictionary<uint, Dictionary<uint, string>>();
        //2.key = 狩猎程度, value = 花费的时间
        private Dictionary<uint, uint> m_HuntTimeDic = new Dictionary<uint, uint>();

        private Dictionary<uint, HuntTypeUIInfo> m_HuntTypeUIInfoDic = new Dictionary<uint, HuntTypeUIInfo>();

        public TanShuiDuDu()
        {
        }

        /// <summary>
        /// Only HuntType rows under HuntTable are read; Value, ConsumeTime and NecessaryRewardType
        /// must be numeric. Every insert uses Add, so a repeated Value throws at the first
        /// dictionary, and a repeated Number inside one HuntType throws when its description is
        /// added.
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
                if (xmlElement2.Name == "HuntTable")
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
                        if (xmlElement3.Name == "HuntType")
                        {
                            uint _QualityValue = uint.Parse(xmlElement3.GetAttribute("Value"));
                            uint _huntTime = uint.Parse(xmlElement3.GetAttribute("ConsumeTime"));
                            uint _NecessaryRewardType = uint.Parse(xmlElement3.GetAttribute("NecessaryRewardType"));
                            string _placeName = xmlElement3.GetAttribute("PlaceName");
                            HuntTypeUIInfo _huntTypeUIInfo = new HuntTypeUIInfo();
                            _huntTypeUIInfo.NecessaryRewardType = _NecessaryRewardType;
                            _huntTypeUIInfo.PlaceName = _placeName;
                            m_HuntTimeDic.Add(_QualityValue, _huntTime);
                            m_HuntTypeUIInfoDic.Add(_QualityValue, _huntTypeUIInfo);

                            // The inner dictionary is created before the RewardType rows are read,
                            // so a HuntType with no rewards still gets an empty entry, and lookups
                            // on it return null.
                            m_RewardDescribeStrDic.Add(_QualityValue, new Dictionary<uint, string>());  //初始化
                            System.Xml.XmlNodeList subSubChildNodes = xmlElement3.ChildNodes;
                            for (int h = 0; h < subSubChildNodes.Count; ++h)
                            {
                                System.Xml.XmlNode subSubCurNode = subSubChildNodes[h];
                                if (subSubCurNode.NodeType != System.Xml.XmlNodeType.Element)
                                {
                                    continue;
                                }
                                System.Xml.XmlElement xmlElement4 = (System.Xml.XmlElement) subSubChildNodes[h];
                                if (xmlElement4.Name == "RewardType")
                                {
                                    uint _rewardType = uint.Parse(xmlElement4.GetAttribute("Number"));
                                    string _rewardDescribeStr = xmlElement4.GetAttribute("Describe");

                                    m_RewardDescribeStrDic[_QualityValue].Add(_rewardType, _rewardDescribeStr); //添加
                                }
                                else
                                    continue;
                            }
                        }
                        else
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when either the hunt type or the reward type within it is missing. Example:
        /// with rows only for hunt type 2, (2, 5) returns the Describe of Number 5 and (3, 5)
        /// returns null.
        /// </summary>
        public string GetRewardDescribeStr(uint HuntType, uint RewardType)
        {
            if (m_RewardDescribeStrDic.ContainsKey(HuntType))
            {
                if (m_RewardDescribeStrDic[HuntType].ContainsKey(RewardType))
                {
                    return m_RewardDescribeStrDic[HuntType][RewardType];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns 0 both for an unknown type and for a type configured with ConsumeTime 0.
        /// </summary>
        public uint GetHuntTime(uint type)
        {
            if (m_HuntTimeDic.ContainsKey(type))
            {
                return m_HuntTimeDic[type];
            }

            return 0;
        }

        /// <summary>
        /// Returns the stored object itself, so a caller that changes its fields changes the
        /// configuration for every later caller.
        /// </summary>
        public HuntTypeUIInfo GetHuntTypeUiInfo(uint type)
        {
            if (m_HuntTypeUIInfoDic.ContainsKey(type))
            {
                return m_HuntTypeUIInfoDic[type];
            }

            return null;
        }
    }
}
