/*
 * Loads a mental-practice XML table whose root must be named MentalTable and answers queries
 * against that root. Init parses the text, checks the root name and keeps the root element.
 * GetMentalAtlasInfo and GetSkillPointConsume walk that stored tree again on every call, so Init
 * must run before either of them. GetMentalAtlasInfo reads the refinement success rates from
 * anywhere under the root. It then fills practice and refinement data from the Atlas element whose
 * Number matches, using GetChildElement for depth-first lookups and GetMentalAttribute to turn
 * attribute lists into MentalAttributeInfo objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class MentalTable : DataTableBase
    {

        public MentalTable()
        {
            
        }

        /// <summary>
        /// Root of the parsed document, set by Init and read by every query. It stays null until
        /// Init succeeds, so a query made earlier throws NullReferenceException.
        /// </summary>
        private XmlElement m_RootElement;

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(content);
            XmlElement rootelement = xmldoc.DocumentElement;
            // The check runs before the root is stored, so a wrong root leaves m_RootElement
            // unchanged and the exception reaches the caller.
            if (rootelement.Name != "MentalTable")
            {
                throw new Exception("心法修练表根元素配置错误");
            }
            this.m_RootElement = rootelement;
            XmlNodeList nodelist = rootelement.ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement element = nodelist[i] as XmlElement;
                if (element == null || element.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds a fresh MentalAtlasInfo on each call. If no Atlas element has the given Number,
        /// the result carries only the refinement success rates and defaults everywhere else.
        /// </summary>
        public MentalAtlasInfo GetMentalAtlasInfo(int AtlasNumber)
        {
            MentalAtlasInfo atlasinfo = new MentalAtlasInfo();

            // Each rate is found depth-first from the root, so the first element with that name
            // anywhere in the document wins. A missing name makes GetChildElement return null, and
            // InnerText then throws. The entries are keyed 0 to 5, and key 5 is fixed at "0".
            atlasinfo.refinementInfo.SuccessRate.Add(0, GetChildElement(m_RootElement, "RefinementOneSuccessRate").InnerText);
            atlasinfo.refinementInfo.SuccessRate.Add(1, GetChildElement(m_RootElement, "RefinementTwoSuccessRate").InnerText);
            atlasinfo.refinementInfo.SuccessRate.Add(2, GetChildElement(m_RootElement, "RefinementThreeSuccessRate").InnerText);
            atlasinfo.refinementInfo.SuccessRate.Add(3, GetChildElement(m_RootElement, "RefinementFourSuccessRate").InnerText);
            atlasinfo.refinementInfo.SuccessRate.Add(4, GetChildElement(m_RootElement, "RefinementFiveSuccessRate").InnerText);
            atlasinfo.refinementInfo.SuccessRate.Add(5, "0");

            XmlNodeList nodelist = m_RootElement.ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement element = nodelist[i] as XmlElement;
                if (element == null || element.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                // The Number of every Atlas element is parsed during the scan, so a missing or
                // non-numeric Number on any Atlas throws FormatException.
                if (element.Name == "Atlas" && AtlasNumber == int.Parse(element.GetAttribute("Number")))
                {                    
                    atlasinfo.AtlasNum = AtlasNumber;
                    atlasinfo.OpenLevel = int.Parse(element.GetAttribute("Openlevel"));
                    atlasinfo.AtlasName = element.GetAttribute("name");
                    // AcupointCount is searched depth-first under the Atlas element, so it may sit
                    // at any depth inside it.
                    atlasinfo.AcupointCount = int.Parse(GetChildElement(element, "AcupointCount").InnerText);
                    XmlNodeList childnodelist = element.ChildNodes;
                    for (int j = 0; j < childnodelist.Count; j++)
                    {
                        XmlElement childelement = childnodelist[j] as XmlElement;
                        if (childelement == null || childelement.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        switch (childelement.Name)
                        {
                            case "Practice":
                                {
                                    List<MentalAttributeInfo> award = GetMentalAttribute(childelement);

                                    // Only the first Attribute or PracticeAddAttribute child is
                                    // kept. A Practice element with no such child makes award[0]
                                    // throw ArgumentOutOfRangeException.
                                    atlasinfo.practiceInfo.Award = award[0];
                                    break;
                                }
                            case "Acupoint":
                                {
                                    int num = int.Parse(childelement.GetAttribute("Number"));
                                    List<MentalAttributeInfo> award = GetMentalAttribute(childelement);
                                    // Each Acupoint contributes its first attribute and its
                                    // PracticeSuccessRate text, both keyed by the Acupoint's
                                    // Number.
                                    atlasinfo.practiceInfo.AddAttribute.Add(num, award[0]);
                                    atlasinfo.practiceInfo.SuccessRate.Add(num, GetChildElement(childelement, "PracticeSuccessRate").InnerText);
                                    break;
                                }
                            case "Refinement":
                                {
                                    List<MentalAttributeInfo> award = GetMentalAttribute(childelement);
                                    // Refinement and RefinementAddAttribute keep the whole list in
                                    // document order. If either element appears twice, the later
                                    // one replaces the earlier list.
                                    atlasinfo.refinementInfo.Award = award;
                                }
                                break;
                            case "RefinementAddAttribute":
                                {
                                    List<MentalAttributeInfo> Attribute = GetMentalAttribute(childelement);
                                    atlasinfo.refinementInfo.AddAttribute = Attribute;
                                }
                                break;
                        }
                    }
                }
            }

            return atlasinfo;
        }

        /// <summary>
        /// A type of 1 reads PracticeConsume, and every other value reads RefinementConsume. Only
        /// direct children of the root are searched, and the first match in document order is
        /// parsed. uint.MaxValue comes back when no match exists.
        /// </summary>
        public uint GetSkillPointConsume(uint mentalType)
        {
            string str = null;
            if (mentalType == 1)
            {
                str = "PracticeConsume";
            }
            else
            {
                str = "RefinementConsume";
            }

            XmlNodeList nodelist = m_RootElement.ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement element = nodelist[i] as XmlElement;
                if (element == null || element.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (element.Name == str)
                {
                    return uint.Parse(element.InnerText);
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// Pre-order depth-first search. beginElement itself is returned when its name matches;
        /// otherwise each element child is searched in document order and the first hit wins. A
        /// null result means the subtree has no element of that name.
        /// </summary>
        private XmlElement GetChildElement(XmlElement beginElement, string childNodeName)
        {
            //已经找到
            if (beginElement.Name == childNodeName)
            {
                return beginElement;
            }

            for (int i = 0; i < beginElement.ChildNodes.Count; i++)
            {
                XmlElement element = beginElement.ChildNodes[i] as XmlElement;
                if (element == null || element.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement find = GetChildElement(element, childNodeName);
                if (find != null && find.Name == childNodeName)
                {
                    return find;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the direct children named Attribute or PracticeAddAttribute in document order
        /// and copies their Name and Value as strings. A missing attribute reads as an empty
        /// string, and an element with no such children gives an empty list.
        /// </summary>
        private List<MentalAttributeInfo> GetMentalAttribute(XmlElement xmlElement)
        {
            List<MentalAttributeInfo> list = new List<MentalAttributeInfo>();
            XmlNodeList childnodelist = xmlElement.ChildNodes;
            for (int j = 0; j < childnodelist.Count; j++)
            {
                XmlElement childelement = childnodelist[j] as XmlElement;
                if (childelement == null || childelement.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if ((childelement.Name == "Attribute") || (childelement.Name == "PracticeAddAttribute"))
                {
                    MentalAttributeInfo info = new MentalAttributeInfo();
                    info.Name = childelement.GetAttribute("Name");
                    info.Value = childelement.GetAttribute("Value");
                    list.Add(info);
                }
            }
            return list;
        }
    }  
}
