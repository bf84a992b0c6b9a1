/*
 * Parses one activity XML document and routes each top-level element to the matching activity
 * parser by its name. The sub-parsers are created once, in the constructor or in field
 * initializers, and Init feeds those same instances. Callers then read them through the properties
 * and public fields. ActivityUISetting sections are parsed inline into a map from ActivityID to a
 * title image, a challenge limit and per-level battle power, item IDs and description. Top-level
 * elements with other names are skipped.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using AssemblyCSharp;

namespace AssemblyCSharp
{
    public class ActivityTables : DataTableBase
    {

        /// <summary>
        /// Set in the constructor and not replaced later, so the getter-only properties below keep
        /// returning the same object.
        /// </summary>
        private GuChenNiXiConfig    m_GuChenNiXiCfg;
        public GuChenNiXiConfig GuChenNiXiCfg
        {
            get { return m_GuChenNiXiCfg; }
        }

        private TanShuiDuDu m_TanShuiDuDu;
        public TanShuiDuDu TanShuiDuDuCfg
        {
            get { return m_TanShuiDuDu; }
        }

        public EscortTable m_kEscortTable = new EscortTable();
        public SecretSpaceActivityTable m_kSecretSpaceActivityTable = new SecretSpaceActivityTable();

        private FourPhaseTurnCard    m_TourPhaseTurnCard;
        public FourPhaseTurnCard FourPhaseTurnCardCfg
        {
            get { return m_TourPhaseTurnCard; }
        }

        /// <summary>
        /// Filled from ActivityUISetting children; empty until Init runs.
        /// </summary>
        public Dictionary<ActivityID, ActivityUISetting> m_kActivityUISettingTable = new  Dictionary<ActivityID, ActivityUISetting>();


        public ActivityTables()
        {
            m_GuChenNiXiCfg = new GuChenNiXiConfig();
            m_TanShuiDuDu = new TanShuiDuDu();
            m_TourPhaseTurnCard = new FourPhaseTurnCard();
        }

        /// <summary>
        /// base.Init receives the raw text first, then the text is loaded as XML, and malformed XML
        /// makes LoadXml throw before any table is filled. Only direct element children of the root
        /// are routed.
        /// </summary>
        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            System.Xml.XmlNodeList childNodes = root.ChildNodes;
            for (int i = 0; i < childNodes.Count; ++i)
            {
                System.Xml.XmlNode curNode = childNodes[i];
                if (curNode.NodeType != System.Xml.XmlNodeType.Element)
                {
                    continue;
                }

                System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)childNodes[i];

                // Names are matched exactly and case-sensitively; the continue in each branch just
                // moves on to the next root child.
                if (xmlElement.Name == "guchengnixi")
                {
                    GuChenNiXiCfg.AnalysisTable(xmlElement);
                    continue;
                }
                else if (xmlElement.Name == "FourPhaseTreasureTable")
                {
                    FourPhaseTurnCardCfg.AnalysisTable(xmlElement);
                    continue;
                }
                else if (xmlElement.Name == "SleepyDudu")
                {
                    TanShuiDuDuCfg.AnalysisTable(xmlElement);
                    continue;
                }
                else if (xmlElement.Name == "YabiaoActivity")
                {
                    m_kEscortTable.AnalysisTable(xmlElement);
                    continue;
                }
                else if (xmlElement.Name == "SecretSpaceActivity")
                {
                    m_kSecretSpaceActivityTable.AnalysisTable(xmlElement);
                    continue;
                }
                else if (xmlElement.Name == "ActivityUISetting")
                {
                    for (int j = 0; j < xmlElement.ChildNodes.Count; ++j)
                    {
                        XmlElement kXmlChildElement = xmlElement.ChildNodes[j] as XmlElement;
                        if (null == kXmlChildElement)
                        {
                            continue;
                        }


                        string Name = kXmlChildElement.GetAttribute("Name");
                        // Name must be the exact name of an ActivityID member, since Enum.Parse
                        // here is case-sensitive and throws for anything else. A repeated Name
                        // replaces the earlier setting.
                        ActivityID eID = (ActivityID)Enum.Parse(typeof(ActivityID), Name);
                        ActivityUISetting pActivityUISetting = new ActivityUISetting();
                        m_kActivityUISettingTable[eID] = pActivityUISetting;


                        string _MaxChallengeTimes = kXmlChildElement.GetAttribute("MaxChallengeTimes");
                        // MaxChallengeTimes must be numeric, while TitleImage is copied as text.
                        pActivityUISetting.m_nMaxChallengeTimes = int.Parse(_MaxChallengeTimes);

                        pActivityUISetting.m_sTitleImage = kXmlChildElement.GetAttribute("TitleImage");

                        for (int n = 0; n < kXmlChildElement.ChildNodes.Count; ++n)
                        {

                            XmlElement kXmlGroupElement = kXmlChildElement.ChildNodes[n] as XmlElement;
                            if (null == kXmlGroupElement)
                            {
                                continue;
                            }

                            // Each element child is one level entry, added in document order
                            // before its attributes are parsed.
                            ActivityUISettingLevel _ActivityUISettingLevel = new ActivityUISettingLevel();
                            pActivityUISetting.m_aActivityUISettingLevel.Add(_ActivityUISettingLevel);

                            string value = kXmlGroupElement.GetAttribute("Value");
                            _ActivityUISettingLevel.m_nLevel = int.Parse(value);

                            value = kXmlGroupElement.GetAttribute("BattlePower");
                            _ActivityUISettingLevel.m_nBattlePower = int.Parse(value);


                            // Describe is optional; without it the entry keeps its empty default.
                            if (kXmlGroupElement.HasAttribute("Describe"))
                            {
                                _ActivityUISettingLevel.m_sDescribe = kXmlGroupElement.GetAttribute("Describe");
                            }


                            // Every element child adds one ID, duplicates included; two rewards
                            // with ID 1001 add 1001 twice.
                            for (int k = 0; k < kXmlGroupElement.ChildNodes.Count; ++k)
                            {
                                XmlElement kXmlReward = kXmlGroupElement.ChildNodes[k] as XmlElement;
                                if (null == kXmlReward)
                                {
                                    continue;
                                }

                                value = kXmlReward.GetAttribute("ID");
                                UInt32 ItemID = UInt32.Parse(value);
                                _ActivityUISettingLevel.m_aItemID.Add(ItemID);
                                continue;
                            }

                        }
                    }
                }



            }
        }
    }
}
