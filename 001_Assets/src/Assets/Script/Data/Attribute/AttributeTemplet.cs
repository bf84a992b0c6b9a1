/*
 * Reads an XML properties file and registers one AttributeTemplet per property element with the
 * AttributeFactory singleton, using the constants below for the element and attribute names. The
 * id, name, type and help attributes go to the templet's constructor; every other attribute on the
 * element is stored on the templet as custom data under its own name. Nothing is kept in this
 * table itself.
 */
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
     /// <summary>
/// 属性模板定义
/// </summary>
public sealed class AttributeTempletDefine
{
    /// <summary>
    /// 属性根元素
    /// </summary>
    public const string ROOT = "properties";
    /// <summary>
    /// 属性节点
    /// </summary>
    public const string NODE = "property";
    /// <summary>
    /// 属性ID
    /// </summary>
    public const string ID = "id";
    /// <summary>
    /// 属性说明文本
    /// </summary>
    public const string HELP = "help";
    /// <summary>
    /// 属性名称（英文）
    /// </summary>
    public const string NAME = "name";
    /// <summary>
    /// 属性类型
    /// </summary>
    public const string TYPE = "type";
    }


/// <summary>
/// 属性数据表
/// </summary>
public class AttributeDataTable : DataTableBase
{
    /// <summary>
    /// 解析属性配置文件
    /// </summary>
    public override void Init(string content)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(content);
        // SelectSingleNode only finds the root when the document element is named properties;
        // otherwise root is null and reading ChildNodes throws.
        XmlNode root = xmlDoc.SelectSingleNode(AttributeTempletDefine.ROOT);

        XmlNodeList nodeList = root.ChildNodes;
        for (int i = 0; i < nodeList.Count; i++)
        {
            XmlNode node = nodeList[i];
            // Comments and any other non-property children are skipped.
            if (node.Name != AttributeTempletDefine.NODE)
            {
                continue;
            }

            // The id, name, type and help attributes are all required; a missing one throws when
            // Value is read, and a non-numeric id makes uint.Parse throw.
            uint id = uint.Parse(node.Attributes[AttributeTempletDefine.ID].Value);
            string name = node.Attributes[AttributeTempletDefine.NAME].Value;
            string type = node.Attributes[AttributeTempletDefine.TYPE].Value;
            string help = node.Attributes[AttributeTempletDefine.HELP].Value;
            AttributeTemplet template = new AttributeTemplet(id, name, type, help);
            //解析配置文件中的自定义属性数据
            for (int j = 0; j < node.Attributes.Count; j++)
            {
                XmlAttribute attribute = node.Attributes[j];
                // For example, a property with id, name, type, help and max="100" stores only max
                // with value 100 as custom data.
                if (attribute.Name != AttributeTempletDefine.ID && attribute.Name != AttributeTempletDefine.NAME
                            && attribute.Name != AttributeTempletDefine.HELP && attribute.Name != AttributeTempletDefine.TYPE)
                {
                    template.SetCustomData(attribute.Name, attribute.Value);
                }
            }

            Singleton<AttributeFactory>.Instance.AddAttributeTemplet(template);
        }
    }
}
}
