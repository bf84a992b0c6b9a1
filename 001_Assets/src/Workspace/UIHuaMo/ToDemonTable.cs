/*
 * Parses an XML table of effect descriptions into a map keyed by numeric id and answers lookups by
 * that id. Init must run before GetToDemonEffect; until it does, every lookup misses.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 化魔特效描述表：&lt;Effect id="" name="" describe="" /&gt;
    /// </summary>
    public class ToDemonTable : DataTableBase
    {
        /// <summary>
        /// 化魔特效的名字与说明
        /// </summary>
        public class ToDemonEffectDescribe
        {
            public string Name = string.Empty;
            public string Describe = string.Empty;
        }

        private Dictionary<uint, ToDemonEffectDescribe> m_kEffectMap = new Dictionary<uint, ToDemonEffectDescribe>();

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            // Setting XmlResolver to null keeps LoadXml from fetching any external DTD or entity
            // that the content refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlElement element = root.ChildNodes[i] as XmlElement;
                // Comments, text nodes and any element not named Effect are skipped.
                if (element == null || element.Name != "Effect")
                {
                    continue;
                }
                ToDemonEffectDescribe effect = new ToDemonEffectDescribe();
                effect.Name = element.GetAttribute("name");
                effect.Describe = element.GetAttribute("describe");
                // uint.Parse throws on a missing or non-numeric id, which stops the rest of the
                // load; when an id repeats, the last element wins.
                m_kEffectMap[uint.Parse(element.GetAttribute("id"))] = effect;
            }
        }

        public ToDemonEffectDescribe GetToDemonEffect(uint uID)
        {
            ToDemonEffectDescribe effect = null;
            if (!m_kEffectMap.TryGetValue(uID, out effect))
            {
                // A missing id returns a new object with an empty name and description, never
                // null, and that object is not stored in the map.
                effect = new ToDemonEffectDescribe();
            }
            return effect;
        }
    }
}
