/*
 * Parses the secret-space scene generation table into groups keyed by an integer Value.
 * AnalysisTable takes the first SceneGeneration element anywhere below the given element and turns
 * each of its element children into a list. Each grandchild becomes one SecretSpaceActivityGroup
 * with a TimeLength and the EntityTemplate of each of its own element children, in document order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class SecretSpaceActivityTable
    {
        public Dictionary<int, List<SecretSpaceActivityGroup>> m_kSecretSpaceActivityGroupTable = new Dictionary<int, List<SecretSpaceActivityGroup>>();
        public SecretSpaceActivityTable()
        {
        }

        public void AnalysisTable(System.Xml.XmlElement kXmlElement)
        {
            // GetElementsByTagName searches all descendants, not only direct children, and just
            // the first match is read.
            System.Xml.XmlNode kXmlNode = kXmlElement.GetElementsByTagName("SceneGeneration")[0];
            System.Xml.XmlElement kXmlNodeElement = kXmlNode as System.Xml.XmlElement;
            for (int i = 0; i < kXmlNodeElement.ChildNodes.Count; ++i)
            {
                System.Xml.XmlElement kXmlChileElement = kXmlNodeElement.ChildNodes[i] as System.Xml.XmlElement;
                if (null != kXmlChileElement)
                {
                    string value = kXmlChileElement.GetAttribute("Value");
                    int nValue = int.Parse(value);

                    List<SecretSpaceActivityGroup> pSecretSpaceActivityGroup = new List<SecretSpaceActivityGroup>();
                    // Indexer assignment, so a repeated Value replaces the earlier list instead of
                    // throwing.
                    m_kSecretSpaceActivityGroupTable[nValue] = pSecretSpaceActivityGroup;

                    for (int k = 0; k < kXmlChileElement.ChildNodes.Count; ++k)
                    {
                        System.Xml.XmlElement kXmlNodeElement2 = kXmlChileElement.ChildNodes[k] as System.Xml.XmlElement;
                        if (null == kXmlNodeElement2)
                            continue;

                        SecretSpaceActivityGroup _SecretSpaceActivityGroup = new SecretSpaceActivityGroup();
                        // The group joins the list before TimeLength is parsed, so a non-numeric
                        // TimeLength throws with a partly filled group already stored.
                        pSecretSpaceActivityGroup.Add(_SecretSpaceActivityGroup);

                        string _TimeLength = kXmlNodeElement2.GetAttribute("TimeLength");
                        _SecretSpaceActivityGroup.m_fTimeLength = float.Parse(_TimeLength);

                        for (int j = 0; j < kXmlNodeElement2.ChildNodes.Count; ++j)
                        {
                            System.Xml.XmlElement kXmlChileElement2 = kXmlNodeElement2.ChildNodes[j] as System.Xml.XmlElement;
                            if (null == kXmlChileElement2)
                                continue;

                            string _EntityTemplate = kXmlChileElement2.GetAttribute("EntityTemplate");
                           _SecretSpaceActivityGroup.m_aEntityTemplate.Add(_EntityTemplate);
                        }
                    }
                }
            }

        }
    }
    public class SecretSpaceActivityGroup
    {
        public float m_fTimeLength = 0f;
        public List<string> m_aEntityTemplate = new List<string>();
    }
}
