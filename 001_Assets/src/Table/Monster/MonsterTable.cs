/*
 * Parses the monster data table, whose root must be named monsters, and registers one MonsterData
 * per monster element with the MonsterDataFactory singleton. The required monsterID attribute of
 * each monster becomes its key. The factory's Creator builds the object when one is set, and the
 * property and skill children are folded in before AddMonster stores it. Children with other names
 * are ignored.
 */
using System;
using System.Xml;

namespace AssemblyCSharp
{
    public class MonsterDataTable : DataTableBase
    {
        public MonsterDataTable()
            : base()
        {
        }
        /// <summary>
        /// Element and attribute names matched by Init; the comparisons are case-sensitive.
        /// </summary>
        public sealed class MonsterDataDefine
        {
            public const string ROOT_ELEMENT = "monsters";
            public const string MONSTER_ELEMENT = "monster";
            public const string PROPERTY = "property";
            public const string MONSTERID = "monsterID";
            public const string ID = "ID";
            public const string SKILL = "skill";
        }
        public override void Init(string content)
        {
            base.Init(content);

            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(content);

            System.Xml.XmlElement root = document.DocumentElement;

            if (root.Name != MonsterDataDefine.ROOT_ELEMENT)
            {
                throw new System.Exception("怪物数据表根节点配置错误");
            }

            System.Xml.XmlNodeList monsters = root.ChildNodes;
            for (int i = 0; i < monsters.Count; i++)
            {
                XmlNode node = monsters[i];
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                // The NodeType check above guarantees that this cast succeeds.
                XmlElement monster = (XmlElement)monsters[i];

                if (monster.Name == MonsterDataDefine.MONSTER_ELEMENT)
                {
                    //遍历子节点
                    XmlNodeList childNodes = monster.ChildNodes;

                    if (monster.Attributes[MonsterDataDefine.MONSTERID] == null)
                    {
                        throw new System.Exception("模板id未配置");
                    }

                    // uint.Parse throws FormatException for non-numeric text and OverflowException
                    // for negative or oversized values.
                    uint key = uint.Parse(monster.Attributes[MonsterDataDefine.MONSTERID].Value);
                    
                    MonsterData data = null;
                    // When a Creator is registered, it decides which MonsterData object is built
                    // for the key; otherwise a plain MonsterData is created.
                    if (Singleton<MonsterDataFactory>.Instance.Creator != null)
                    {
                        data = Singleton<MonsterDataFactory>.Instance.Creator.CreateMonster(key);
                    }
                    else
                    {
                        data = new MonsterData(key);
                    }
                    
                    for (int j = 0; j < childNodes.Count; j++)
                    {
                        if (childNodes[j].NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (childNodes[j].Name == MonsterDataDefine.PROPERTY)
                        {
                            
                            // DynamicAttributeHelper converts each property element into a dynamic
                            // attribute, which is then added to the monster.
                            data.AddAttribute(DynamicAttributeHelper.ParseDynamicAttribtue(childNodes[j]));
                        }

                        if (childNodes[j].Name == MonsterDataDefine.SKILL)
                        {
                            XmlAttribute id = childNodes[j].Attributes[MonsterDataDefine.ID];
                            if (id == null)
                            {
                                // The message includes the monster's Id so the offending entry can
                                // be located in the table.
                                throw new System.Exception("怪物技能数据表，怪物id:" + data.Id + "技能节点,技能id为空");
                            }
                            data.SkillSet.AddSkill(uint.Parse(id.Value));
                        }
                    }
                    // Registration happens only after all children are read. An exception partway
                    // through a monster leaves that monster unregistered, while monsters processed
                    // earlier stay registered.
                    Singleton<MonsterDataFactory>.Instance.AddMonster(data);
                }
            }
        }
    }
}
