/*
 * Parses XML text and keeps its root element in a field; the Init parameter carries the markup
 * itself, since it is passed straight to LoadXml.
 */
using UnityEngine;
using System.Xml;


namespace AssemblyCSharp
{
    public class LoadingSceneEviromentSettingTable : DataTableBase
    {
        private XmlElement m_kEnvironmentEffectSettingXmlElement;       



        public LoadingSceneEviromentSettingTable()
        {
            
        }


        public override void Init(string sFileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sFileName);
            m_kEnvironmentEffectSettingXmlElement = doc.DocumentElement;
           
        }


        public void SetEnvironmentEffectSetting()
        {
        }
    }
}
