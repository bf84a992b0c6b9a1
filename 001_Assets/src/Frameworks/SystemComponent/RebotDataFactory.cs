/*
 * Parses robot definitions from XML and pushes each result into the RebotDataFactory singleton
 * instead of keeping it in this table. Init requires a RebotsTable root and handles three
 * sections. RebotsAttributeTable builds one RebotData for each type and level, with its attributes
 * and skills. RebotsSkillTable and RebotsEquipmentTable register, for each type, level ranges with
 * a pool of skill or equipment IDs and how many to draw at random. Skills are created through the
 * SkillFactory singleton during parsing, so that factory must be ready before this table loads.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	//数据表
	public class RebotsDataTable : DataTableBase
	{
        public RebotsDataTable() : base()
		{
		}

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            //节点名称校验判断
            XmlElement root = doc.DocumentElement;

            // Any other root name stops loading before anything reaches the factory.
            if(root.Name != "RebotsTable")
            {
                throw new System.Exception("数据表根节点配置错误");
            }

            XmlNodeList nodeList = root.ChildNodes;
            for (int i = 0; i < nodeList.Count; ++i)
            {
                XmlNode node = nodeList[i];
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement element = (XmlElement)nodeList[i];
                // The three sections are tested separately, so they may appear in any order and
                // any number of times; other element names are ignored.
                if (element.Name == "RebotsAttributeTable")
                {
                    XmlNodeList elementList = element.ChildNodes;
                    for(int j=0;j<elementList.Count;++j)
                    {
                        if (elementList[j].NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        // Each element child of a section is one robot type, identified by its
                        // numeric type attribute; the child's own tag name is not checked.
                        uint type = uint.Parse(elementList[j].Attributes["type"].Value);
                        XmlNodeList ocptypeList = elementList[j].ChildNodes;
                        for (int t = 0; t < ocptypeList.Count; ++t)
                        {
                            // Only children named Level are read; text and comment nodes carry
                            // other names and fall through.
                            if (ocptypeList[t].Name == "Level")
                            {
                                uint uLevel = uint.Parse(ocptypeList[t].Attributes["value"].Value);
                                RebotData data = null;
                                // One RebotData is built for each type and level pair and filled
                                // by the loop below before it is handed over.
                                data = new RebotData(type, uLevel);
                                XmlNodeList propertyList = ocptypeList[t].ChildNodes;

                                for (int h = 0; h < propertyList.Count; ++h)
                                {
                                    if (propertyList[h].NodeType != XmlNodeType.Element)
                                        continue;

                                    // property and skill are matched case-sensitively in lower
                                    // case, unlike the capitalised Level tag.
                                    if (propertyList[h].Name == RebotsDataTable.RebotDataDefine.PROPERTY)
                                    {
                                        data.AttriSet.AddAttribute(DynamicAttributeHelper.ParseDynamicAttribtue(propertyList[h]));
                                    }

                                    if (propertyList[h].Name == RebotsDataTable.RebotDataDefine.SKILL)
                                    {
                                        uint uSkillId = uint.Parse(propertyList[h].Attributes[RebotsDataTable.RebotDataDefine.ID].Value);
                                        // The skill object is created while parsing and stored in
                                        // EquipSkills under its id; the same id is also registered
                                        // in SkSet.
                                        Skill skill = Singleton<SkillFactory>.Instance.CreateSkill(uSkillId);
                                        data.EquipSkills.Add(uint.Parse(propertyList[h].Attributes[RebotsDataTable.RebotDataDefine.ID].Value), skill);
                                        data.SkSet.AddSkill(uSkillId);
                                    }
                                }

                                // The robot is handed to the factory only after all its properties
                                // and skills are read.
                                Singleton<RebotDataFactory>.Instance.AddRebotData(data);
                            }
                        }
                    }
                }

                if (element.Name == "RebotsSkillTable")
                {
                    XmlNodeList elementList = element.ChildNodes;
                    for (int j = 0; j < elementList.Count; ++j)
                    {
                        if (elementList[j].NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        uint type = uint.Parse(elementList[j].Attributes[RebotDataDefine.TYPE].Value);
                    
                        XmlNodeList levelList = elementList[j].ChildNodes;
                        for (int t = 0; t < levelList.Count; ++t)
                        {
                            if (levelList[t].Name == "Level")
                            {
                                // low and high give the robot level range this entry covers and
                                // are passed on unchanged to LevelSkillsInfo.
                                uint uLevelLow = uint.Parse(levelList[t].Attributes[RebotDataDefine.LOW].Value);
                                uint uLevelHigh = uint.Parse(levelList[t].Attributes[RebotDataDefine.HIGH].Value);
                                //水平排列id
                                string horiSkillIds = levelList[t].Attributes[RebotDataDefine.SKILLID].Value;
                                // SkillID is a comma list, so SkillID="5,6,7" gives cellList [5,
                                // 6, 7].
                                string[] horiSkillIdss = horiSkillIds.Split(',');
                                List<uint> cellList = new List<uint>();
                                for (int p= 0; p < horiSkillIdss.Length; ++p)
                                {
                                    uint uSkillId = uint.Parse(horiSkillIdss[p]);
                                    cellList.Add(uSkillId);
                                }

                                //随机个数
                                uint uiRandCount = uint.Parse(levelList[t].Attributes[RebotDataDefine.RANDOMCOUNT].Value);

                                LevelSkillsInfo info = new LevelSkillsInfo(uLevelLow, uLevelHigh, cellList, uiRandCount);

                                // Pools are added per type, and one type may receive several level
                                // ranges.
                                Singleton<RebotDataFactory>.Instance.AddRebotSkillData(type, info);
                            }
                        }
                    }
                }

                if (element.Name == "RebotsEquipmentTable")
                {
                    XmlNodeList elementList = element.ChildNodes;
                    for (int j = 0; j < elementList.Count; ++j)
                    {
                        if (elementList[j].NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        // This section has the same layout as the skill section, with the
                        // EquipmentID attribute in place of SkillID.
                        uint type = uint.Parse(elementList[j].Attributes[RebotDataDefine.TYPE].Value);
                     
                    
                        XmlNodeList ocptypeList = elementList[j].ChildNodes;
                        for (int t = 0; t < ocptypeList.Count; ++t)
                        {
                            if (ocptypeList[t].Name == "Level")
                            {
                                uint uLevelLow = uint.Parse(ocptypeList[t].Attributes[RebotDataDefine.LOW].Value);
                                uint uLevelHigh = uint.Parse(ocptypeList[t].Attributes[RebotDataDefine.HIGH].Value);
                                //水平排列id
                                string horiEquipIds = ocptypeList[t].Attributes[RebotDataDefine.EQUIPMENTID].Value;
                                // For example, EquipmentID="30,31" gives cellList [30, 31].
                                string[] horiEquipIdss = horiEquipIds.Split(',');
                                List<uint> cellList = new List<uint>();
                                for (int p = 0; p < horiEquipIdss.Length; ++p)
                                {
                                    uint uEquipmentId = uint.Parse(horiEquipIdss[p]);
                                    cellList.Add(uEquipmentId);
                                }

                                //随机个数
                                uint uiRandCount = uint.Parse(ocptypeList[t].Attributes[RebotDataDefine.RANDOMCOUNT].Value);

                                LevelEquipmentsInfo info = new LevelEquipmentsInfo(uLevelLow, uLevelHigh, cellList, uiRandCount);

                                Singleton<RebotDataFactory>.Instance.AddRebotEquipmentData(type, info);
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        ///数据节点定义 
        /// </summary>
        public sealed class RebotDataDefine
        {
            /// <summary>
            /// Init reads the root, section and Level tags, and the first type and value
            /// attributes, as string literals, so renaming those constants alone does not change
            /// what is parsed.
            /// </summary>
            public const string ROOT_ELEMENT = "RebotsTable";

            public const string REBOTS_ATTRIBUTE_TABLE = "RebotsAttributeTable";
            public const string REBOT = "Rebot";
            public const string NAME = "name";

            public const string REBOTS_EQUIPMENT_TABLE = "RebotsEquipmentTable";
            public const string LEVEL = "Level";
            /// <summary>
            /// skill, id, property, low, high, SkillID, EquipmentID, type and RandCount are read
            /// through these constants in parts of Init.
            /// </summary>
            public const string SKILL = "skill";
            public const string ID = "id";
            public const string VALUE = "value";
            public const string LOW = "low";
            public const string HIGH = "high";
            public const string EQUIPMENTID = "EquipmentID";

            public const string REBOTS_SKILL_TABLE = "RebotsSkillTable";

            public const string PROPERTY = "property";

            public const string SKILLID = "SkillID";
            public const string TYPE = "type";

            public const string RANDOMCOUNT = "RandCount";

        }
    }
}
