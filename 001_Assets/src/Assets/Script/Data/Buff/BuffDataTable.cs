/*
 * Builds a Buff template for each element in a buff XML file and registers it with the BuffFactory
 * singleton. An element's id and optional TimeLength set up the template, a ScenarioOperate value
 * of Remove sets its scenario removal flag, and each child property element is parsed into a
 * dynamic attribute and added to it.
 */
using System.Security;
using System.Xml;
using UnityEngine;


namespace AssemblyCSharp
{
//BUFF模块专用解析类，解析配置文件为动态属性
public class BuffDataTable : DataTableBase
{
    public BuffDataTable() : base()
	{
		
    }
    public override void Init(string sFile)
    {
        base.Init(sFile);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(sFile);
        XmlElement root = xmlDoc.DocumentElement;
        for (int i = 0; i < root.ChildNodes.Count; i++)
        {
            // The as-cast turns comments and other non-element nodes into null so they are
            // skipped.
            XmlElement node = root.ChildNodes[i] as XmlElement;
            if (node == null)
            {
                continue;
            }
            string id = node.GetAttribute("id");
            // Every element needs a numeric id attribute; GetAttribute returns an empty string
            // when it is missing, and uint.Parse then throws.
            uint nBuffId = uint.Parse(id);

            // Without a TimeLength attribute the duration is float.MaxValue.
            float fTimeLength = float.MaxValue;
            if (node.HasAttribute("TimeLength"))
            {
                string timeLength = node.GetAttribute("TimeLength");
                fTimeLength = float.Parse(timeLength);
            }

            Buff BuffTemplet = new Buff(nBuffId, fTimeLength);
            // Registration happens before the flag and attributes are set; the later steps change
            // this same template object.
            Singleton<BuffFactory>.Instance.AddTemplet(BuffTemplet);

            // buff是否受剧情模式操作
            if (node.HasAttribute("ScenarioOperate")) 
            {
                string sScenarioOperate = node.GetAttribute("ScenarioOperate");
                // Only the exact string Remove sets the flag; any other value leaves it unset.
                if (sScenarioOperate == "Remove") // 移除
                {
                    BuffTemplet.m_bScenarioRemoveSelf = true;
                }
            }
            

            for (int j = 0; j < node.ChildNodes.Count; j++)
            {
                XmlElement childNode = node.ChildNodes[j] as XmlElement;
                if (childNode == null)
                {
                    continue;
                }

                if (childNode.Name == "property")
                {
                    XmlAttribute attribute = childNode.Attributes["name"];
                    // A property node without a name attribute is logged as an error and skipped
                    // rather than failing the load.
                    if(attribute == null)
                    {
                        Debug.LogError("Buff属性节点异常");
                        continue;
                    }
                    DynamicAttribute attribute_DA = DynamicAttributeHelper.ParseDynamicAttribtue(childNode);
                    BuffTemplet.AddAttribute(attribute_DA);
                }
            }
        }
    }
}
}
