/*
 * Collects the SkillCanjuanID attributes of the root's SkillCanjuan elements into a list and
 * answers whether a given item ID is in it.
 */
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    //技能残卷配置表
    public class SkillCanJuanTable : DataTableBase
    {

    private List<uint> m_CanBuildItemList = new List<uint>();

    public SkillCanJuanTable()
        {
         
        }
        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            if (xmlRoot.Name != "SkillCanjuanTable")
            {
                throw new System.Exception("根元素配置错误");
            }
            XmlNodeList rootNodeList = xmlRoot.ChildNodes;
            for (int i = 0; i < rootNodeList.Count; i++)
            {
                XmlElement xmlItem = rootNodeList[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (xmlItem.Name != "SkillCanjuan")
                {
                    continue;
                }

                if (xmlItem.Name=="SkillCanjuan")
                {
                    // A missing or non-numeric ID makes the conversion throw and stops Init.
                    // Duplicate IDs are kept in the list.
                    uint SkillCanjuanID = System.Convert.ToUInt32(xmlItem.GetAttribute("SkillCanjuanID"));
                    m_CanBuildItemList.Add(SkillCanjuanID);
                }
            }
        }
        /// <summary>
        /// Searches the list linearly and returns false for any ID absent from the file.
        /// </summary>
        public bool IsCanBuild(uint itemid)
        {
            if (m_CanBuildItemList.Contains(itemid))
            {
                return true;
            }
            return false;
        }
    }
}
