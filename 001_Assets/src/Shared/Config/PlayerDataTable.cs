/*
 * Parses the player configuration XML and fills PlayerDataFactory. The root must be a players
 * element. Each persistence child registers an attribute id as persistent, and each player child
 * becomes a PlayerData template keyed by its id, holding one dynamic attribute per property child.
 * Non-element nodes such as comments and whitespace are skipped at both levels, and unknown
 * element names are ignored.
 */
using System;
using System.Xml;

namespace AssemblyCSharp
{
    public class PlayerDataTable : DataTableBase
    {
        /// <summary>
        /// 玩家数据表元素定义
        /// </summary>
        public sealed class PlayerDataTableDefine
        {
            public const string ROOT_ELEMENT = "players";
            public const string PLAYER_ELEMENT = "player";
            public const string PERSISTENCE = "persistence";
            public const string PROPERTY = "property";
            public const string ID = "id";
        }

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument doc = new XmlDocument();
            // With a null resolver, the document does not fetch external DTDs or entities while
            // loading.
            doc.XmlResolver = null;
            doc.LoadXml(content);
            XmlElement playerSetElement = doc.DocumentElement;
            // The name comparison is case-sensitive.
            if (playerSetElement.Name != PlayerDataTableDefine.ROOT_ELEMENT)
            {
                throw new Exception("玩家数据表根节点配置错误");
            }
            XmlNodeList nodeList = playerSetElement.ChildNodes;
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = nodeList[i];
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement element = (XmlElement)nodeList[i];
                if (element.Name == PlayerDataTableDefine.PERSISTENCE)
                {
                    XmlAttribute attrId = element.Attributes[PlayerDataTableDefine.ID];
                    if (attrId == null)
                    {
                        throw new Exception("序列化属性id为空，配置错误");
                    }
                    // uint.Parse throws FormatException or OverflowException for non-numeric,
                    // negative or too-large ids. That aborts the load part way, and entries
                    // registered before the failure stay registered.
                    uint id = uint.Parse(attrId.Value);
                    PlayerDataFactory.Instance.RegisterPersistenceAttribute(id);
                }

                if (element.Name == PlayerDataTableDefine.PLAYER_ELEMENT)
                {
                    XmlNodeList childPropertyList = element.ChildNodes;
                    if (element.Attributes[PlayerDataTableDefine.ID] == null)
                    {
                        // A player element without an id throws before any of its properties are
                        // read.
                        throw new Exception("模板id未配置");
                    }
                    uint playerTempId = uint.Parse(element.Attributes[PlayerDataTableDefine.ID].Value);
                    PlayerData playerData = new PlayerData(playerTempId);
                    
                    for (int j = 0; j < childPropertyList.Count;j++)
                    {
                        if (childPropertyList[j].NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (childPropertyList[j].Name == PlayerDataTableDefine.PROPERTY)
                        {
                            playerData.AddAttribute(DynamicAttributeHelper.ParseDynamicAttribtue(childPropertyList[j]));
                        }
                    }
                    // For a duplicate player id, AddTemplet keeps the first template and drops
                    // later ones without error.
                    PlayerDataFactory.Instance.AddTemplet(playerData);
                }
            }

        }
    }
}
