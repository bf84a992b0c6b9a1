/*
 * Reads the skill configuration XML and answers questions about open levels, cooldowns and upgrade
 * costs. Init parses two sections right away: per-class open levels into three skill-ID maps, and
 * skill-to-formation links together with the god skill list. The ClearCD, CDadd, Formation and
 * SpecialSkills elements are only kept as XML and scanned on each query. Those getters therefore
 * need Init to have seen the matching element. GetSkillUpgardeNeed chains the two kinds of data:
 * it maps a skill to its formation number, then looks up that formation's cost row for the
 * requested level.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class SkillConfigTable : DataTableBase
    {
        /// <summary>
        /// Maps skill ID to the player level that opens it, one map per class. FENCER reads the
        /// ZhanShi map, ALCHEMIST the FaShi map and ASSASSIN the CiKe map.
        /// </summary>
        private Dictionary<uint, uint> m_ZhanShiOpenLevel = new Dictionary<uint, uint>();
        private Dictionary<uint, uint> m_FaShiOpenLevel = new Dictionary<uint, uint>();
        private Dictionary<uint, uint> m_CiKeOpenLevel = new Dictionary<uint, uint>();
        /// <summary>
        /// IDs from GodSkill elements, in file order. These skills also get entries in the
        /// formation map.
        /// </summary>
        private List<uint> m_GodSkillList = new List<uint>();

        /// <summary>
        /// Maps skill ID to formation number. The first entry for an ID wins.
        /// </summary>
        private Dictionary<uint, int> m_SkillsFormationInfo = new Dictionary<uint, int>();

        /// <summary>
        /// Raw sections kept from Init and read on demand. Each stays null unless its element was
        /// present, so the matching getter needs that element in the file.
        /// </summary>
        XmlElement m_FormationXmlElement;
        XmlElement m_ClearCDXmlElement;
        XmlElement m_CDaddXmlElement;
        XmlElement m_SpecialSkillsXmlElement;

        public SkillConfigTable()
        {
        }

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            if (xmlRoot.Name != "skillconfig")
            {
                throw new System.Exception("技能配置表根元素配置错误");
            }
            XmlNodeList rootNodeList = xmlRoot.ChildNodes;
            for (int i = 0; i < rootNodeList.Count; i++)
            {
                XmlElement xmlItem = rootNodeList[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // Unknown top-level names are ignored. A repeated section element replaces the
                // stored one, while repeated OpenLevel or Skills blocks keep adding to the maps.
                switch (xmlItem.Name)
                {
                    case "OpenLevel":
                        ReadOpenLevelNodes(xmlItem.ChildNodes);
                        break;
                    case "ClearCD":
                        m_ClearCDXmlElement = xmlItem;
                        break;
                    case "CDadd":
                        m_CDaddXmlElement = xmlItem;
                        break;
                    case "Skills":
                        ReadSkillsFormationInfo(xmlItem.ChildNodes);
                        break;
                    case "Formation":
                        m_FormationXmlElement = xmlItem;
                        break;
                    case "SpecialSkills":
                        m_SpecialSkillsXmlElement = xmlItem;
                        break;
                    default:
                        break;
                }
            }
        }

        //到达一定等级后开放技能
        private void ReadOpenLevelNodes(XmlNodeList xmlNodes)
        {
            for (int i = 0; i < xmlNodes.Count; i++)
            {
                XmlElement xmlItem = xmlNodes[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // Only ZhanShi, FaShi and CiKe children are read. The class name is passed on so
                // the OpenSkill rows land in that class's map.
                switch (xmlItem.Name)
                {
                    case "ZhanShi":
                        ReadOpenLevelElement(xmlItem.ChildNodes, "ZhanShi");
                        break;
                    case "FaShi":
                        ReadOpenLevelElement(xmlItem.ChildNodes, "FaShi");
                        break;
                    case "CiKe":
                        ReadOpenLevelElement(xmlItem.ChildNodes, "CiKe");
                        break;
                    default:
                        break;
                }
        }
        }

        private void ReadOpenLevelElement(XmlNodeList xmlNodes, string typeName)
        {
            for (int i = 0; i < xmlNodes.Count; i++ )
            {
                XmlElement xmlItem = xmlNodes[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                
                if (xmlItem.Name == "OpenSkill")
                {
                    // Both attributes must be numbers. A skillid repeated within one class makes
                    // Dictionary.Add throw.
                    uint openLevel = System.Convert.ToUInt32(xmlItem.GetAttribute("playeropenlevel"));
                    uint skillID = System.Convert.ToUInt32(xmlItem.GetAttribute("skillid"));

                    switch (typeName)
                    {
                        case "ZhanShi":
                            m_ZhanShiOpenLevel.Add(skillID, openLevel);
                            break;
                        case "FaShi":
                            m_FaShiOpenLevel.Add(skillID, openLevel);
                            break;
                        case "CiKe":
                            m_CiKeOpenLevel.Add(skillID, openLevel);
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Reads Skill and GodSkill rows. Formation is parsed as a signed int and is later turned
        /// into an element name.
        /// </summary>
        private void ReadSkillsFormationInfo(XmlNodeList xmlNodes)
        {
            for (int i = 0; i < xmlNodes.Count; i++ )
            {
                XmlElement xmlItem = xmlNodes[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                
                if (xmlItem.Name == "Skill")
                {
                    //技能ID
                    uint skillID = System.Convert.ToUInt32(xmlItem.GetAttribute("skillid"));

                    //技能对应的阵型ID
                    int formation = System.Convert.ToInt32(xmlItem.GetAttribute("formation"));

                    // The check means a skill listed twice keeps its first formation instead of
                    // throwing.
                    if (!m_SkillsFormationInfo.ContainsKey(skillID))
                    {
                        m_SkillsFormationInfo.Add(skillID, formation);
                    } 
                }

                // GodSkill rows are added to the god list every time they appear, even when
                // repeated. They share the same formation map as Skill rows.
                if (xmlItem.Name == "GodSkill")
                {
                    uint skillID = System.Convert.ToUInt32(xmlItem.GetAttribute("skillid"));
                    int formation = System.Convert.ToInt32(xmlItem.GetAttribute("formation"));

                    m_GodSkillList.Add(skillID);
                    if (!m_SkillsFormationInfo.ContainsKey(skillID))
                    {
                        m_SkillsFormationInfo.Add(skillID, formation);
                    } 
                }
            }
        }
        
        /// <summary>
        /// Formation 3 selects the child named Formation3. The first Skill row whose level equals
        /// PlayerSkillLevel then supplies needmoney and needskillpoint. needPlayerLevel is left at
        /// 0 on every path here, and a missing formation or level returns all zeros.
        /// </summary>
        private SkillUpgardeNeed ReadSkillUpgardeNeedFormation(int formation, int PlayerSkillLevel)
        {
            XmlNodeList rootNodeList = m_FormationXmlElement.ChildNodes;

            SkillUpgardeNeed skillUpgardeNeed = new SkillUpgardeNeed();
            skillUpgardeNeed.needMoney = 0;
            skillUpgardeNeed.needSkillPoint = 0;
            skillUpgardeNeed.needPlayerLevel = 0;

            for (int i = 0; i < rootNodeList.Count; i++)
            {
                XmlElement xmlItem = rootNodeList[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                
                if (xmlItem.Name == "Formation" + formation)
                {
                    XmlNodeList formationNodes = xmlItem.ChildNodes;
                    for (int j = 0; j < formationNodes.Count; j++)                            
                    {
                        XmlElement formationItem = formationNodes[j] as XmlElement;
                        if (formationItem == null || formationItem.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        
                        if (formationItem.Name == "Skill")
                        {
                            int level = System.Convert.ToInt32(formationItem.GetAttribute("level"));

                            // Returns on the first level match, so later rows with the same level
                            // in this formation are never read.
                            if (level == PlayerSkillLevel)
                            {
                                uint needMoney = System.Convert.ToUInt32(formationItem.GetAttribute("needmoney"));
                                uint needSkillPoint = System.Convert.ToUInt32(formationItem.GetAttribute("needskillpoint"));
                                skillUpgardeNeed.needMoney = needMoney;
                                skillUpgardeNeed.needSkillPoint = needSkillPoint;

                                return skillUpgardeNeed;
                            }                    
                        }
                    }
                }
            }
            return skillUpgardeNeed;
        }
   

        /// <summary>
        /// Indexes the class map directly, so a skill ID missing from it throws
        /// KeyNotFoundException. A PlayerType other than the three handled ones returns 0.
        /// </summary>
        public uint GetPlayerOpenLevel(PlayerType PlayerSchoolType, uint skillID)
        {
            uint lv = 0;
            switch (PlayerSchoolType)
            {
                case PlayerType.FENCER:
                    lv= m_ZhanShiOpenLevel[skillID];
                    break;
                case PlayerType.ALCHEMIST:
                    lv = m_FaShiOpenLevel[skillID];
                    break;
                case PlayerType.ASSASSIN:
                    lv = m_CiKeOpenLevel[skillID];
                    break;
            }
            return lv;
        }
        public int GetClearCDSilverCost()
        {
            // Returns the Silver attribute of the first SilverCost child, or 0 when there is none.
            XmlNodeList clearCDNodes = m_ClearCDXmlElement.ChildNodes;
            for (int i = 0; i < clearCDNodes.Count; i++)
            {
                XmlElement xmlItem = clearCDNodes[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                
                if (xmlItem.Name == "SilverCost")
                {
                    return System.Convert.ToInt32(xmlItem.GetAttribute("Silver"));
                }
            }

            return 0;
        }
        /// <summary>
        /// Sections are inclusive ranges checked in file order, and the first match wins. With
        /// sections 1–10 (cdadd 5) and 11–20 (cdadd 8), level 10 gives 5 and level 15 gives 8. A
        /// level that falls in no section gives 0.
        /// </summary>
        public int GetCDaddMinute(int skillLevel)
        {
            XmlNodeList cddNodes = m_CDaddXmlElement.ChildNodes;
            for (int i = 0; i < cddNodes.Count; i++)
            {
                XmlElement xmlItem = cddNodes[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                
                if (xmlItem.Name == "section")
                {
                    int minLv = System.Convert.ToInt32(xmlItem.GetAttribute("minlv"));
                    int maxLv = System.Convert.ToInt32(xmlItem.GetAttribute("maxlv"));

                    if (skillLevel >= minLv && skillLevel <= maxLv)
                    { 
                        return System.Convert.ToInt32(xmlItem.GetAttribute("cdadd"));   
                    }                    
                }
            }

            return 0;
        }

        public SkillUpgardeNeed GetSkillUpgardeNeed(uint skillID, int skillLevel)
        {
            // A skill with no formation link gets a default SkillUpgardeNeed rather than an
            // exception.
            if (m_SkillsFormationInfo.ContainsKey(skillID))
            {
                int formationID = m_SkillsFormationInfo[skillID];
                return ReadSkillUpgardeNeedFormation(formationID, skillLevel);
            }
            return new SkillUpgardeNeed();
        }
        /// <summary>
        /// Scans SpecialSkills for a Skill with this skillid and returns its LevelupCost row for
        /// the level, including needplayerlevel, which the formation path leaves at 0. If a
        /// matching Skill has no row for the level, later Skill elements with the same ID are still
        /// searched. With no match, all three fields are 0.
        /// </summary>
        public SkillUpgardeNeed GetSpecialSkillUpgardeNeed(uint skillID, int skillLevel)
        {
            XmlNodeList rootNodeList = m_SpecialSkillsXmlElement.ChildNodes;

            SkillUpgardeNeed skillUpgardeNeed = new SkillUpgardeNeed();
            skillUpgardeNeed.needMoney = 0;
            skillUpgardeNeed.needSkillPoint = 0;
            skillUpgardeNeed.needPlayerLevel = 0;

            for (int i = 0; i < rootNodeList.Count; i++)
            {
                XmlElement xmlItem = rootNodeList[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                
                if (xmlItem.Name == "Skill")
                {
                    uint passiveSkillId = System.Convert.ToUInt32(xmlItem.GetAttribute("skillid"));

                    if (skillID == passiveSkillId)
                    {
                        XmlNodeList formationNodes = xmlItem.ChildNodes;
                        for (int j = 0; j < formationNodes.Count; j++)
                        {
                            XmlElement formationItem = formationNodes[j] as XmlElement;
                            if (formationItem == null || formationItem.NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }
                            
                            if (formationItem.Name == "LevelupCost")
                            {                         
                                int level = System.Convert.ToInt32(formationItem.GetAttribute("level"));

                                if (skillLevel == level)
                                {
                                    skillUpgardeNeed.needMoney = System.Convert.ToUInt32(formationItem.GetAttribute("needmoney"));
                                    skillUpgardeNeed.needSkillPoint = System.Convert.ToUInt32(formationItem.GetAttribute("needskillpoint"));
                                    skillUpgardeNeed.needPlayerLevel = System.Convert.ToUInt32(formationItem.GetAttribute("needplayerlevel"));
                                    return skillUpgardeNeed;
                                }
                            }
                        }

                    }
                }
            }
            return skillUpgardeNeed;
        }

        /// <summary>
        /// Finds a skill whose open level lies in (prelevel, nowlevel]. Going from level 9 to 10, a
        /// skill opening at 10 matches but one opening at 9 does not. The loop does not stop on a
        /// match, so when several skills qualify the one enumerated last is returned, and none
        /// gives 0.
        /// </summary>
        public uint GetUnlockSkillID(PlayerType playertype, uint prelevel, uint nowlevel)
        {
            uint skillid = 0;
            
            switch (playertype)
            {
                case PlayerType.ALCHEMIST:
                    var falist = m_FaShiOpenLevel.GetEnumerator();
                    while (falist.MoveNext())
                    {
                        if (prelevel < falist.Current.Value)
                        {
                            if (falist.Current.Value <= nowlevel)
                            {
                                skillid = falist.Current.Key;
                            }
                        }
                    }
                    break;
                case PlayerType.ASSASSIN:
                    var cklist = m_CiKeOpenLevel.GetEnumerator();
                    while (cklist.MoveNext())
                    {
                        if (prelevel < cklist.Current.Value)
                        {
                            if (cklist.Current.Value <= nowlevel)
                            {
                                skillid = cklist.Current.Key;
                            }
                        }
                    }
                    break;
                case PlayerType.FENCER:
                    var zslist = m_ZhanShiOpenLevel.GetEnumerator();
                    while (zslist.MoveNext())
                    {
                        if (prelevel < zslist.Current.Value)
                        {
                            if (zslist.Current.Value <= nowlevel)
                            {
                                skillid = zslist.Current.Key;
                            }
                        }
                    }
                    break;
            }

            return skillid;
        }
        
        /// <summary>
        /// Returns the stored list, not a copy, so edits the caller makes change the table.
        /// </summary>
        public List<uint> GetGodSkillID()
        {
            return m_GodSkillList;
        }
        
    }
}
