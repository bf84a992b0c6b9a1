/*
 * Builds skill templates from XML and registers them with the SkillFactory singleton. The root
 * must be skills or presistence. Each persistence child registers an attribute ID. Each skill
 * child becomes a Skill, filled with its depend list, properties, segments and buffs, then handed
 * to AddTemplet. A wrong root is logged and the content ignored instead of throwing.
 */
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class SkillDataTableDefine
    {
        public const string ROOT_ELEMELT = "skills";
        public const string SKILL_ELEMENT = "skill";
        public const string PROPERTY_ELEMENT = "property";
        public const string BUFF_ELEMENT = "buff";
        public const string SEGMENT_ELEMENT = "segment";
        /// <summary>
        /// Used as spelled, both as an accepted root name and as the name of the child element that
        /// registers persistence IDs.
        /// </summary>
        public const string PERSISTENCE = "presistence";

        public const string ID = "id";
        public const string DEPEND = "depend";
        public const string LEVEL = "level";
    }

    public class SkillDataTable : DataTableBase
    {
        public SkillDataTable()
        {
        }

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            // Rejecting the root returns before any skill is created, so the factory receives
            // nothing from this content.
            if (xmlRoot.Name != SkillDataTableDefine.ROOT_ELEMELT && xmlRoot.Name != SkillDataTableDefine.PERSISTENCE)
            {
                Debug.LogError("技能属性配置表节点配置错误");
                return;
            }
            XmlNodeList nodeList = xmlRoot.ChildNodes;
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlElement xmlItem = nodeList[i] as XmlElement;
                if (xmlItem == null)
                {
                    continue;
                }

                if (xmlItem.Name == SkillDataTableDefine.PERSISTENCE)
                {
                    uint id = uint.Parse(xmlItem.GetAttribute(SkillDataTableDefine.ID));
                    Singleton<SkillFactory>.Instance.RegisterPersistenceAttribute(id);
                }

                if (xmlItem.Name == SkillDataTableDefine.SKILL_ELEMENT)
                {
                    uint id = uint.Parse(xmlItem.GetAttribute(SkillDataTableDefine.ID));
                    Skill skill = null;
                    // When the factory has a Creator, the Creator builds the Skill for this ID.
                    // Otherwise a plain Skill is constructed.
                    if (Singleton<SkillFactory>.Instance.Creator != null)
                    {
                        skill = Singleton<SkillFactory>.Instance.Creator.CreateObject(id);
                    }
                    else
                    {
                        skill = new Skill(id);
                    }
                    // depend is optional. When present, its raw attribute text is passed whole to
                    // ParseDependSkills.
                    if (xmlItem.Attributes[SkillDataTableDefine.DEPEND] != null)
                    {
                        skill.ParseDependSkills(xmlItem.Attributes[SkillDataTableDefine.DEPEND].Value);
                    }
                    XmlNodeList skillNodeList = xmlItem.ChildNodes;
                    for (int j = 0; j < skillNodeList.Count; j++)
                    {
                        XmlNode xmlSkillNode = skillNodeList[j];
                        if (xmlSkillNode.Name == SkillDataTableDefine.PROPERTY_ELEMENT)
                        {
                            // A property without a name attribute aborts the whole Init with an
                            // exception. Skills registered earlier in the same content stay
                            // registered.
                            XmlAttribute attName = xmlSkillNode.Attributes["name"];
                            if (attName == null)
                            {
                                throw new System.Exception("技能动态属性名称不存在");
                            }
                            DynamicAttribute dynamicAttribute = DynamicAttributeHelper.ParseDynamicAttribtue(xmlSkillNode);
                            skill.AddAttribute(dynamicAttribute);
                        }

                        // Each segment collects its own property and buff children, separate from
                        // the skill-level ones, and is appended in file order.
                        if (xmlSkillNode.Name == SkillDataTableDefine.SEGMENT_ELEMENT)
                        {
                            Segment segment = new Segment();
                            XmlNodeList segmentNodeList = xmlSkillNode.ChildNodes;
                            for (int k = 0; k < segmentNodeList.Count; k++)
                            {
                                if (segmentNodeList[k].Name == SkillDataTableDefine.PROPERTY_ELEMENT)
                                {
                                    DynamicAttribute dynamicAttribute = DynamicAttributeHelper.ParseDynamicAttribtue(segmentNodeList[k]);
                                    segment.AddAttribute(dynamicAttribute);
                                }
                                if (segmentNodeList[k].Name == SkillDataTableDefine.BUFF_ELEMENT)
                                {
                                    // Buffs need both id and level attributes. A missing one makes
                                    // the .Value read fail, and a non-numeric one makes uint.Parse
                                    // throw.
                                    string id1 = segmentNodeList[k].Attributes[SkillDataTableDefine.ID].Value;
                                    string level1 = segmentNodeList[k].Attributes[SkillDataTableDefine.LEVEL].Value;
                                    segment.AddBuff(uint.Parse(id1), uint.Parse(level1));
                                }
                            }
                            skill.AddSegment(segment);
                        }

                        if (xmlSkillNode.Name == SkillDataTableDefine.BUFF_ELEMENT)
                        {
                            string id2 = xmlSkillNode.Attributes[SkillDataTableDefine.ID].Value;
                            string level2 = xmlSkillNode.Attributes[SkillDataTableDefine.LEVEL].Value;
                            skill.AddBuff(uint.Parse(id2), uint.Parse(level2));
                        }
                    }
                    // Registered only after all children are read, so the factory receives the
                    // finished template.
                    Singleton<SkillFactory>.Instance.AddTemplet(skill);
                }
            }
        }

        /// <summary>
        /// Adds no checks of its own and returns the base result.
        /// </summary>
        public override bool CheckError()
        {
            return base.CheckError();
        }
    }
}
