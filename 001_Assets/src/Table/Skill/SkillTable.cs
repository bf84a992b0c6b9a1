/*
 * Loads skill definitions from an XML string into a dictionary keyed by skill ID, then serves
 * lookups from it. Init must run before Find or GetAllSkillInfos return anything. It walks each
 * child of SkillInfoList, fills a SkillInfo from the child's attributes and nested SeqList
 * entries, sorts each skill's sequence lists with CompareSeq, and stores the result. Optional
 * attributes keep SkillInfo's defaults when absent or empty, while required ones throw on bad
 * input.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class SkillInfoTable : DataTableBase
    {
        private Dictionary<uint, SkillInfo> m_skills = new Dictionary<uint, SkillInfo>();

        public SkillInfoTable()
        {
            
        }

        public override void Init(string content)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);

            // The root must be named SkillInfoList; otherwise node is null and the next line
            // throws.
            XmlNode node = doc.SelectSingleNode("SkillInfoList");

            XmlNodeList skills = node.ChildNodes;

            for ( int i = 0; i < skills.Count; ++i )
            {
                SkillInfo skillInfo = new SkillInfo();

				// Comment nodes are skipped; any other non-element child would fail the cast
				// below.
				if (XmlNodeType.Comment == skills[i].NodeType)
					continue;

                XmlElement skill = (XmlElement)skills[i];

                // GetAttribute yields an empty string for a missing attribute, and
                // Convert.ToUInt32 throws on that, so ID is required.
                skillInfo.m_skillId = Convert.ToUInt32(skill.GetAttribute("ID"));
                
                // The stored type is offset by 10 from the XML value: SkillType="4" becomes 14,
                // which is the value that triggers the box parsing below.
                skillInfo.m_skillType = Convert.ToUInt32(skill.GetAttribute("SkillType")) + 10;
                
                skillInfo.m_skillName = skill.GetAttribute("SkillName");

                skillInfo.m_skillLevel = Convert.ToUInt32(skill.GetAttribute("SkillLevel"));

                skillInfo.m_skillIcon = skill.GetAttribute("Icon");

                if (!string.IsNullOrEmpty(skill.GetAttribute("Describe")))
                {
                    skillInfo.m_Describe = skill.GetAttribute("Describe");
                }

                if (skill.HasAttribute("OperateType"))
                {
                    string strOperatType = skill.GetAttribute("OperateType"); //BeatOperateType
                    // Enum.Parse matches the text to a BeatOperateType member name or number,
                    // case-sensitively, and throws for an unknown name.
                    skillInfo.m_eOperateType = (BeatOperateType)Enum.Parse(typeof(BeatOperateType), strOperatType);
                }

                if (!string.IsNullOrEmpty(skill.GetAttribute("CdTime")))
                {
                    // float.Parse uses the current culture's number format.
                    skillInfo.m_cdTime = float.Parse(skill.GetAttribute("CdTime"));
                }

                if (!string.IsNullOrEmpty(skill.GetAttribute("AbleContinue")))
                {
                    skillInfo.m_bAbleContinue = bool.Parse(skill.GetAttribute("AbleContinue"));
                }
                if (!string.IsNullOrEmpty(skill.GetAttribute("Range_X_Min")))
                {
                    skillInfo.Range_X_Min = float.Parse(skill.GetAttribute("Range_X_Min"));
                }
                if (!string.IsNullOrEmpty(skill.GetAttribute("Range_X_Max")))
                {
                    skillInfo.Range_X_Max = float.Parse(skill.GetAttribute("Range_X_Max"));
                }
                if (!string.IsNullOrEmpty(skill.GetAttribute("Range_Z")))
                {
                    skillInfo.Range_Z = float.Parse(skill.GetAttribute("Range_Z"));
                }
                if (!string.IsNullOrEmpty(skill.GetAttribute("Interrupt")))
                {
                    // Only the exact text "1" gives true; any other non-empty value sets false,
                    // and a missing attribute leaves the default.
                    skillInfo.m_interrupt = (skill.GetAttribute("Interrupt") == "1" ? true : false);
                }
                if (skillInfo.m_skillType == 14)
                {
                    // For this type all four box and offset attributes are required, since
                    // float.Parse throws on an empty string.
                    skillInfo.m_box_x = float.Parse(skill.GetAttribute("Box_Size_X"));
                    skillInfo.m_box_z = float.Parse(skill.GetAttribute("Box_Size_Z"));

                    skillInfo.m_offset_x = float.Parse(skill.GetAttribute("Offset_X"));
                    skillInfo.m_offset_z = float.Parse(skill.GetAttribute("Offset_Z"));
                }
                XmlNodeList childList = skills[i].ChildNodes;

                for (int c = 0; c < childList.Count; c++)
                {
                    if (childList[c].Name == "SeqList")
                    {
                        XmlNodeList seqList = childList[c].ChildNodes;

                        for (int j = 0; j < seqList.Count; ++j)
                        {
                            // Entries without a SkillLevel attribute are filed under level 1.
                            uint key = 1;

                            XmlElement seqElement = (XmlElement)seqList[j];
                            string str_LearnLv = seqElement.GetAttribute("SkillLevel");
                            if (!string.IsNullOrEmpty(str_LearnLv))
                            {
                                key = uint.Parse(str_LearnLv);
                            }

                            SeqInfo seqInfo = new SeqInfo();

                            seqInfo.m_seqName = seqElement.GetAttribute("Name");

                            // Order is required; it is the sort key used after all entries are
                            // read.
                            seqInfo.m_seqOrder = Convert.ToUInt32(seqElement.GetAttribute("Order"));
                            skillInfo.AddSequence(seqInfo, key);
                            skillInfo.AddSequenceName(seqInfo.m_seqName, key);
                        }
                    }
                }

                // Each list in the sequence map is sorted so that the sequences for a level run in
                // ascending m_seqOrder, whatever their order in the XML.
                var it = skillInfo.m_dicSequenceMap.GetEnumerator();
                while (it.MoveNext())
                {
                    it.Current.Value.Sort(CompareSeq);
                }
                // A repeated ID throws ArgumentException, aborting the rest of the load.
                m_skills.Add(skillInfo.m_skillId, skillInfo);
            }
        }

        /// <summary>
        /// Orders null entries before all others, then compares by m_seqOrder; equal orders return
        /// 0, and since List.Sort is unstable their relative order is not kept.
        /// </summary>
        public int CompareSeq(SeqInfo A, SeqInfo B)
        {
            if (A == null)
            {
                if (B == null)
                {
                    return 0;
                }

                return -1;
            }

            if (B == null)
            {
                return 1;
            }

            return A.m_seqOrder.CompareTo(B.m_seqOrder);
        }

        public override bool CheckError()
        {
            bool isError = true;
            return isError;
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown ID.
        /// </summary>
        public SkillInfo Find(uint id)
        {
            if (m_skills.ContainsKey(id))
            {
                return m_skills[id];
            }

            return null;
        }

        public List<SkillInfo> GetSkillInfosByPlayerType(uint playerType)
        {
            List<SkillInfo> allSkillInfos = new List<SkillInfo>();
            return allSkillInfos;
        }

        public List<SkillInfo> GetAllSkillInfos()
        {
            // The list is new on each call, but it holds the same SkillInfo objects the table
            // keeps.
            List<SkillInfo> allSkillInfos = new List<SkillInfo>(m_skills.Values);
            return allSkillInfos;
        }
    }
}
