/*
 * Loads name parts and forbidden entries from XML, then uses them to build and check character
 * names. Init fills four lists from the root's LastNames, FirstFirstNames, IllegalNames and
 * IllegalSymbols sections, taking the trimmed inner text of each element child. GetRandomName
 * joins one random entry from each of the first two lists, and IsNameLegal checks a candidate
 * against the last two. Both methods depend on Init having run.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 角色随机姓名表
    /// </summary>
    public class RandomNameTable : DataTableBase
    {
        /// <summary>
        /// Pools of name parts; GetRandomName puts the last-name entry first, with no separator.
        /// </summary>
        private List<string> m_lastNameList = new List<string>();
        private List<string> m_firstNameList = new List<string>();


        /// <summary>
        /// m_illegalNameList holds whole names refused on an exact, case-sensitive match;
        /// m_illegalSymbolList holds substrings refused anywhere inside a name.
        /// </summary>
        private List<string> m_illegalNameList = new List<string>();
        private List<string> m_illegalSymbolList = new List<string>();

        public RandomNameTable() : base()
        {
        }

        public override void Init(string content)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);

            XmlElement root = doc.DocumentElement;
            XmlNodeList childNodeList = root.ChildNodes;
            for (int i = 0; i < childNodeList.Count; ++i )
            {
                XmlNode node = childNodeList[i];
                // Only element nodes carry entries; the tag names of the elements inside each
                // section are not checked, so any tag works.
                if (node.NodeType != XmlNodeType.Element) continue;

                if("LastNames" == node.Name)
                {
                    XmlNodeList lastNameNodeList = node.ChildNodes;
                    for (int j = 0; j < lastNameNodeList.Count; ++j)
                    {
                        XmlNode lastNameNode = lastNameNodeList[j];
                        if (lastNameNode.NodeType != XmlNodeType.Element) continue;
                        m_lastNameList.Add(lastNameNode.InnerText.Trim());
                    }
                }

                // Sections may appear in any order and more than once; a repeated section appends
                // to the same list.
                if ("FirstFirstNames" == node.Name)
                {
                    XmlNodeList firstNameNodeList = node.ChildNodes;
                    for (int j = 0; j < firstNameNodeList.Count; ++j)
                    {
                        XmlNode firstNameNode = firstNameNodeList[j];
                        if (firstNameNode.NodeType != XmlNodeType.Element) continue;
                        m_firstNameList.Add(firstNameNode.InnerText.Trim());
                    }
                }

                //违规名字字符串 {IllegalNames}
                if (node.Name == "IllegalNames")
                {
                    XmlNodeList illegalNameNodeList = node.ChildNodes;
                    for (int j = 0; j < illegalNameNodeList.Count; ++j)
                    {
                        XmlNode illegalNameNode = illegalNameNodeList[j];
                        if (illegalNameNode == null) continue;
                        if (illegalNameNode.NodeType != XmlNodeType.Element) continue;
                        m_illegalNameList.Add(illegalNameNode.InnerText.Trim());
                    }
                }


                //违规字符 {IllegalSymbols}
                if (node.Name == "IllegalSymbols")
                {
                    XmlNodeList illegalSymbolNodeList = node.ChildNodes;
                    for (int j = 0; j < illegalSymbolNodeList.Count; ++j)
                    {
                        XmlNode illegalSymbolNode = illegalSymbolNodeList[j];
                        if (illegalSymbolNode == null) continue;
                        if (illegalSymbolNode.NodeType != XmlNodeType.Element) continue;
                        m_illegalSymbolList.Add(illegalSymbolNode.InnerText.Trim());
                    }
                }
            }
        }

        public string GetRandomName()
        {
            // Random.Range with int arguments excludes the upper bound, so the index stays within
            // 0..Count-1; with an empty list it returns 0 and the indexing throws
            // ArgumentOutOfRangeException.
            int randomLastNameIndex = UnityEngine.Random.Range(0, m_lastNameList.Count);
            string lastName = m_lastNameList[randomLastNameIndex];
            int randomFirstNameIndex = UnityEngine.Random.Range(0, m_firstNameList.Count);
            string firstName = m_firstNameList[randomFirstNameIndex];


            // For example, last name "Ab" and first name "Cd" give "AbCd".
            return lastName + firstName;
        }

        /// <summary>
        /// 判断姓名是否合法
        /// </summary>
        public bool IsNameLegal(string name)
        {
            // Find returns the first matching string, or null when none matches, so null here
            // means no forbidden symbol occurs anywhere in the name.
            bool legalSymbol = m_illegalSymbolList.Find(illegalSymbol => name.Contains(illegalSymbol)) == null;

            // Names are compared whole with ==, so a forbidden name embedded in a longer name is
            // not caught by this check.
            bool legalName = m_illegalNameList.Find(illegalName => illegalName == name) == null;

            return legalSymbol && legalName;
        }
    }
}
