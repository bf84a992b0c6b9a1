/*
 * Reads each AI element of the XML into an AIData keyed by its name attribute. A missing
 * minAroundRange or standTime keeps the AIData defaults of 3 and 1. Only direct children of the
 * root are read; comments and elements with other names are skipped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// AI 表：&lt;AI name="策略名" minAroundRange="最小跟随距离" standTime="站立时长" /&gt;
    /// </summary>
    public class AIDataTable : DataTableBase
    {
        private Dictionary<string, AIData> m_kAIDataDict = new Dictionary<string, AIData>();

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlElement element = root.ChildNodes[i] as XmlElement;
                if (element == null || !element.Name.Equals("AI"))
                {
                    continue;
                }
                AIData data = new AIData();
                if (element.HasAttribute("minAroundRange"))
                {
                    data.MinAroundRange = float.Parse(element.GetAttribute("minAroundRange"), CultureInfo.InvariantCulture);
                }
                if (element.HasAttribute("standTime"))
                {
                    data.StandTime = float.Parse(element.GetAttribute("standTime"), CultureInfo.InvariantCulture);
                }
                // A repeated name overwrites the earlier entry.
                m_kAIDataDict[element.GetAttribute("name")] = data;
            }
        }

        /// <summary>
        /// Returns null for an unknown name, so callers must check the result.
        /// </summary>
        public AIData GetAIData(string sName)
        {
            AIData data = null;
            m_kAIDataDict.TryGetValue(sName, out data);
            return data;
        }
    }
}
