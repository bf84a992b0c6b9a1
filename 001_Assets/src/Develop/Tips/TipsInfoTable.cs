/*
 * Init parses the tips XML once into two maps keyed by the numeric type attribute of each Tips
 * element. One map holds the attribute names a tip shows and the other its button names, both in
 * document order. Init must run before either getter. A getter returns the stored list for a known
 * type and a new empty list for an unknown one.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 物品提示框配置：每种提示显示的属性和按钮
    /// &lt;Tips type=""&gt;&lt;Attribute name="物品属性名" /&gt;&lt;Button name="按钮名" /&gt;&lt;/Tips&gt;
    /// </summary>
    public class TipsInfoTable : DataTableBase
    {
        private Dictionary<uint, List<string>> m_kAttributeMap = new Dictionary<uint, List<string>>();
        private Dictionary<uint, List<string>> m_kButtonMap = new Dictionary<uint, List<string>>();

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, a DTD or external entity named in the content is not fetched while
            // loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlElement element = root.ChildNodes[i] as XmlElement;
                // Comments, text nodes and elements other than Tips are skipped.
                if (element == null || element.Name != "Tips")
                {
                    continue;
                }
                // uint.Parse throws on a missing or non-numeric type, which stops Init for the
                // rest of the table.
                uint uType = uint.Parse(element.GetAttribute("type"));
                List<string> attributes = new List<string>();
                List<string> buttons = new List<string>();
                for (int j = 0; j < element.ChildNodes.Count; j++)
                {
                    XmlElement child = element.ChildNodes[j] as XmlElement;
                    if (child == null)
                    {
                        continue;
                    }
                    if (child.Name == "Attribute")
                    {
                        attributes.Add(child.GetAttribute("name"));
                    }
                    else if (child.Name == "Button")
                    {
                        buttons.Add(child.GetAttribute("name"));
                    }
                }
                // A repeated type replaces the lists stored for it earlier, so the last Tips
                // element for that type wins.
                m_kAttributeMap[uType] = attributes;
                m_kButtonMap[uType] = buttons;
            }
        }

        /// <summary>
        /// 提示框要显示的物品属性名
        /// </summary>
        public List<string> GetAttributeList(uint uType)
        {
            List<string> attributes = null;
            // A known type returns the stored list itself, so a caller that edits it changes what
            // later calls return.
            if (!m_kAttributeMap.TryGetValue(uType, out attributes))
            {
                attributes = new List<string>();
            }
            return attributes;
        }

        /// <summary>
        /// 提示框的按钮名
        /// </summary>
        public List<string> GetButtonNameList(uint uType)
        {
            List<string> buttons = null;
            if (!m_kButtonMap.TryGetValue(uType, out buttons))
            {
                buttons = new List<string>();
            }
            return buttons;
        }
    }
}
