/*
 * Reads an XML table and keeps, in document order, the inner text of each root child whose name
 * contains "AccordWord". The list is null until Init runs and is replaced on each call.
 */
using System;
using System.Xml;
using System.Collections.Generic;
/// <summary>
/// 契合大世界表
/// </summary>
namespace AssemblyCSharp
{
    class AccordWorldTable : DataTableBase
    {
        private List<string> m_rccordWord;

        public AccordWorldTable()
        {
        }

        public List<string> RccordWord
        {
            get { return m_rccordWord; }
        }

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.LoadXml(content);

            XmlElement root = XmlDoc.DocumentElement;
            m_rccordWord = new List<string>();
            for (int i = 0; i < root.ChildNodes.Count; ++i)
            {
                // This is a substring match, so names such as AccordWord1 also count. Text and
                // comment nodes have names starting with '#' and never match.
                if (root.ChildNodes[i].Name.Contains("AccordWord"))
                {
                    m_rccordWord.Add(root.ChildNodes[i].InnerText);
                }
            }
        }
    }
}
