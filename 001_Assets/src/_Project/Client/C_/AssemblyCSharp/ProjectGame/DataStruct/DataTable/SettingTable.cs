/*
 * Reads key/value pairs from the Key and Value attributes of the root's child elements and returns
 * them as floats on request.
 */
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class SettingTable : DataTableBase
    {
        private Dictionary<string, string> m_kSettingTable = new Dictionary<string, string>();

        public SettingTable()
        {

        }

        public override void Init(string sFileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sFileName);

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            for (int i = 0; i < xmlRoot.ChildNodes.Count; i++)
            {
                SequenceSenderValue s = new SequenceSenderValue();
                XmlElement element = xmlRoot.ChildNodes[i] as XmlElement;
                if (element == null )
                {
                    continue;
                }
                string Key = element.GetAttribute("Key");
                string Value = element.GetAttribute("Value");
                // Assigning through the indexer means a repeated Key keeps its last value instead
                // of throwing.
                m_kSettingTable[Key] = Value;
            }
            InitializeSetting();
        }
        private void InitializeSetting()
        {
        }

        public float GetSettingFloatValue(string sKey)
        {
            if(m_kSettingTable.ContainsKey(sKey))
            {
                string strValue = m_kSettingTable[sKey];
                // Invariant culture parses "0.5" the same way on any locale. Text that is not a
                // number throws FormatException, while an unknown key returns 0.
                return float.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
            }
            return 0;
        }
    }
}
