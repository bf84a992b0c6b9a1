/*
 * Parses the escort activity configuration from XML into per-level cargo and enemy waves,
 * per-level reward item lists and a single maximum-times count. AnalysisTable reads the first
 * Escort, YabiaoReward and yabiaodungeonmaxtimes elements found anywhere below the given element,
 * in that order, and all three must be present. Each EscortLevel holds a cargo with a template and
 * start and target positions, plus enemy groups keyed by spawn time. Positions are converted by
 * ValueParser.ConvertStringToVector.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class EscortTable
    {
        /// <summary>
        /// Taken from the inner text of the yabiaodungeonmaxtimes element; it stays 0 until the
        /// last step of AnalysisTable succeeds.
        /// </summary>
        public int m_nMaxTimes = 0;
        public Dictionary<int, EscortLevel> m_kEscortLevelTable = new Dictionary<int, EscortLevel>();

        /// <summary>
        /// Level value to distinct reward item IDs, in first-seen order.
        /// </summary>
        public Dictionary<int, List<uint>> m_kPrizeTable = new Dictionary<int, List<uint>>();
        public EscortTable()
        {
        }

        public void AnalysisTable(XmlElement kXmlElement)
        {
            XmlNode kXmlNode = kXmlElement.GetElementsByTagName("Escort")[0];
            XmlElement kXmlNodeElement = kXmlNode as XmlElement;
            for (int i = 0; i < kXmlNodeElement.ChildNodes.Count; ++i)
            {
                XmlElement kXmlChileElement = kXmlNodeElement.ChildNodes[i] as XmlElement;
                if (null != kXmlChileElement)
                {
                    string value = kXmlChileElement.GetAttribute("Value");
                    int nValue = int.Parse(value);

                    EscortLevel pEscortLevel = new EscortLevel();
                    // Indexer assignment, so a repeated level Value replaces the earlier entry.
                    m_kEscortLevelTable[nValue] = pEscortLevel;

                    // Searches all descendants of the level element and uses only the first Cargo
                    // found.
                    XmlElement kCargo = kXmlChileElement.GetElementsByTagName("Cargo")[0] as XmlElement;
                    pEscortLevel.m_kEscortCargo.m_sEntityTemplate = kCargo.GetAttribute("EntityTemplate");

                    string place = kCargo.GetAttribute("BeginPlace");
                    pEscortLevel.m_kEscortCargo.m_kBeginPlace = ValueParser.ConvertStringToVector(place);

                    place = kCargo.GetAttribute("TargetPlace");
                    pEscortLevel.m_kEscortCargo.m_kTargetPlace = ValueParser.ConvertStringToVector(place);

                    XmlElement kEnemyNodeSet = kXmlChileElement.GetElementsByTagName("EnemySet")[0] as XmlElement;
                    for (int k = 0; k < kEnemyNodeSet.ChildNodes.Count; ++k)
                    {
                        XmlElement kEnemyNodeChileEle = kEnemyNodeSet.ChildNodes[k] as XmlElement;
                        if (null == kEnemyNodeChileEle)
                            continue;
                        string time = kEnemyNodeChileEle.GetAttribute("Time");
                        // Time is parsed with the invariant culture, so '1.5' reads as 1.5 under
                        // every locale. It becomes the group's key, so of two groups with the same
                        // time only the later one stays.
                        float fTime = float.Parse(time, System.Globalization.CultureInfo.InvariantCulture);

                        EscortGroup kEscortGroup = new EscortGroup();
                        pEscortLevel.m_kEscortGroupTable[fTime] = kEscortGroup;

                        string location = kEnemyNodeChileEle.GetAttribute("Place");
                        kEscortGroup.m_kPlace = ValueParser.ConvertStringToVector(location);
                        // Each element child adds one EntityTemplate name; repeated names are
                        // kept.
                        for (int j = 0; j < kEnemyNodeChileEle.ChildNodes.Count; ++j)
                        {
                            XmlElement kEnemyNode = kEnemyNodeChileEle.ChildNodes[j] as XmlElement;
                            if (null == kEnemyNode)
                                continue;
                            string enemy = kEnemyNode.GetAttribute("EntityTemplate");
                            kEscortGroup.m_aEntityTemplate.Add(enemy);
                        }

                    }

                }
            }


            XmlNode rewardNode = kXmlElement.GetElementsByTagName("YabiaoReward")[0];
            XmlElement rewardNodeElement = rewardNode as XmlElement;
            for (int i = 0; i < rewardNodeElement.ChildNodes.Count; ++i)
            {
                XmlElement kXmlChileElement = rewardNodeElement.ChildNodes[i] as XmlElement;
                if (null != kXmlChileElement)
                {
                    string value = kXmlChileElement.GetAttribute("Value");
                    int nValue = int.Parse(value);
                    List<uint> _list = new List<uint>();
                    m_kPrizeTable[nValue] = _list;
                    // Rewards sit two levels below the level element: each element child is a
                    // list, and each of its element children carries an Itemid. Contains keeps the
                    // IDs unique across all lists of the level, e.g. 5, 7, 5 gives [5, 7].
                    for (int rewardlist = 0; rewardlist < kXmlChileElement.ChildNodes.Count; ++rewardlist)
                    {
                        XmlElement kXmlList= kXmlChileElement.ChildNodes[rewardlist] as XmlElement;
                        if (null == kXmlList)
                            continue;
                        for (int reward = 0; reward < kXmlList.ChildNodes.Count; ++reward)
                        {
                            XmlElement kXmlReward = kXmlList.ChildNodes[reward] as XmlElement;
                            if (null == kXmlReward)
                                continue;
                            string rewardID = kXmlReward.GetAttribute("Itemid");
                            uint rewardIDvalue = uint.Parse(rewardID);
                            if (!_list.Contains(rewardIDvalue))
                            {
                                _list.Add(rewardIDvalue);
                            }
                        }
                    }
                }
            }


            XmlNode MaxTimesNode = kXmlElement.GetElementsByTagName("yabiaodungeonmaxtimes")[0];
            XmlElement MaxTimesNodeElement = MaxTimesNode as XmlElement;
            // The count comes from the element's inner text, not from an attribute, and int.Parse
            // throws unless that text is an integer.
            string value1 = MaxTimesNodeElement.InnerText;
          
            m_nMaxTimes = int.Parse(value1);

        }
    }
    




    public class EscortLevel
    {
        /// <summary>
        /// Keyed by the float Time attribute; a Dictionary promises no enumeration order, so time
        /// order has to come from sorting the keys.
        /// </summary>
        public Dictionary<float, EscortGroup> m_kEscortGroupTable = new Dictionary<float, EscortGroup>();
        public EscortCargo m_kEscortCargo = new EscortCargo();
    }

    public class EscortGroup
    {
        /// <summary>
        /// Vector3 is a struct, so this is the zero vector until parsing assigns a position.
        /// </summary>
        public Vector3 m_kPlace = new Vector3();
        public List<string> m_aEntityTemplate = new List<string>();
    }

    public class EscortCargo
    {
        public string m_sEntityTemplate = string.Empty;
        public Vector3 m_kBeginPlace = new Vector3();
        public Vector3 m_kTargetPlace = new Vector3();
    }
}
