/*
 * Parses the title level-up table from XML into PlayerTitle records keyed by title level. Init
 * checks that the root is TitleLevelUpTable and that each element child is a Title carrying level,
 * needexp, name, icon and step, throwing on the first violation. The constants in
 * PlayerTitleNameDefine supply those names. GetTitleByLevel and GetMaxLevel read the dictionary
 * Init fills, and PlayerTitle holds the parsed values behind read-only properties.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// Element and attribute names the parser matches; changing one here changes what the table
    /// file must contain.
    /// </summary>
    public sealed class PlayerTitleNameDefine
    {
        public const string ROOT = "TitleLevelUpTable";
        public const string ELEMENT = "Title";
        public const string LEVEL = "level";
        public const string NEEDEXP = "needexp";
        public const string NAME = "name";
        public const string ICON = "icon";
        public const string STEP = "step";
    }

    public class PlayerTitleTable : DataTableBase
    {
        //存储头衔信息
        private Dictionary<uint, PlayerTitle> m_playerHeadTitleDict = new Dictionary<uint, PlayerTitle>();

        public PlayerTitleTable()
            : base()
		{
		}

        public override void Init(string content)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);

            XmlNode rootNode = doc.SelectSingleNode(PlayerTitleNameDefine.ROOT);
            if (rootNode.Name != PlayerTitleNameDefine.ROOT)
            {
                throw new Exception("头衔表根元素配置错误");
            }
            XmlNodeList childList = rootNode.ChildNodes;
            for (int i = 0; i < childList.Count; ++i)
            {
                XmlNode node = childList[i];
                if (node == null) continue;
                // Text, whitespace and comment nodes are skipped, but any element with another
                // name counts as a configuration error instead of being ignored.
                if (node.NodeType != XmlNodeType.Element) continue;

                if (node.Name != PlayerTitleNameDefine.ELEMENT)
                {
                    throw new Exception("玩家头衔节点元素配置错误");
                }

                // Each required attribute is checked for presence before parsing; a present but
                // non-numeric level or needexp still fails in uint.Parse below with a
                // FormatException.
                if (node.Attributes[PlayerTitleNameDefine.LEVEL] == null)
                {
                    throw new Exception("头衔等级配置错误");
                }

                if (node.Attributes[PlayerTitleNameDefine.NEEDEXP] == null)
                {
                    throw new Exception("头衔需要声望属性空");
                }

                if (node.Attributes[PlayerTitleNameDefine.NAME] == null)
                {
                    throw new Exception("头衔名称为空");
                }

                if (node.Attributes[PlayerTitleNameDefine.ICON] == null)
                {
                    throw new Exception("头衔图标名称为空");
                }

                if (node.Attributes[PlayerTitleNameDefine.STEP] == null)
                {
                    throw new Exception("头衔阶级为空");
                }

                uint headLevel = uint.Parse(node.Attributes[PlayerTitleNameDefine.LEVEL].Value);
                uint reputationExp = uint.Parse(node.Attributes[PlayerTitleNameDefine.NEEDEXP].Value);
                string headName = node.Attributes[PlayerTitleNameDefine.NAME].Value;
                string icon = node.Attributes[PlayerTitleNameDefine.ICON].Value;
                string step = node.Attributes[PlayerTitleNameDefine.STEP].Value;
                
                PlayerTitle title = new PlayerTitle(headLevel, reputationExp, headName, icon, step);
                // A repeated level makes Dictionary.Add throw, so each level may appear only once.
                m_playerHeadTitleDict.Add(title.HeadLevel, title);
            }
        }

        /// <summary>
        /// Returns null for a level that is not in the table; there is no fallback to a nearby
        /// level.
        /// </summary>
        public PlayerTitle GetTitleByLevel(uint titleLevel)
        {
            if (m_playerHeadTitleDict.ContainsKey(titleLevel))
            {
                return m_playerHeadTitleDict[titleLevel];
            }
            return null;
        }

        /// <summary>
        /// 玩家最大头衔等级
        /// </summary>
        public int GetMaxLevel()
        {
            // This is the number of loaded titles, not the largest key: levels 1 to 10 give 10,
            // but levels 1, 2 and 5 give 3.
            return m_playerHeadTitleDict.Keys.Count;
        }
    }

    /// <summary>
    /// 玩家称号项
    /// </summary>
    public class PlayerTitle
    {
        /// <summary>
        /// 等级
        /// </summary>
        private uint m_level;
        /// <summary>
        /// 声望值
        /// </summary>
        private uint m_reputationExp;
        /// <summary>
        /// 头衔名称
        /// </summary>
        private string m_headName;
        /// <summary>
        /// 头衔图标
        /// </summary>
        private string m_icon;
        /// <summary>
        /// 头衔阶级
        /// </summary>
        private string m_step;

        /// <summary>
        /// Values are stored exactly as given with no range checks, so the table alone decides
        /// order and limits.
        /// </summary>
        public PlayerTitle(uint level, uint reputatiomExp,string headName,string icon,string step)
        {
            m_level = level;
            m_reputationExp = reputatiomExp;
            m_headName = headName;
            m_icon = icon;
            m_step = step;
        }
        
        public uint HeadLevel
        {
            get { return m_level; }
        }

        public uint ReputationExp
        {
            get { return m_reputationExp; }
        }

        public string HeadName
        {
            get { return m_headName; }
        }

        public string Icon
        {
            get { return m_icon; }
        }

        public string Step
        {
            get { return m_step; }
        }
    }
}
