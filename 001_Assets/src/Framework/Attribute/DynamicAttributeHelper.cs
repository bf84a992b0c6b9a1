/*
 * Builds one dynamic attribute from a property node. The name attribute selects the attribute from
 * the attribute factory. A non-empty formula then takes priority over a value.
 */
using System;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 从数据表的 property 节点创建动态属性：
    /// &lt;property name="属性名" value="值" /&gt; 或 &lt;property name="属性名" formula="公式" /&gt;
    /// </summary>
    public static class DynamicAttributeHelper
    {
        public const string NAME = "name";
        public const string VALUE = "value";
        public const string FORMULA = "formula";

        public static DynamicAttribute ParseDynamicAttribtue(XmlNode node)
        {
            XmlAttribute kName = node.Attributes[NAME];
            if (kName == null)
            {
                // A node without a name attribute throws before anything is created.
                throw new Exception("动态属性名称未配置");
            }
            DynamicAttribute attribute = Singleton<AttributeFactory>.Instance.CreateAttribute(kName.Value);

            XmlAttribute kFormula = node.Attributes[FORMULA];
            // When a formula is set, any value attribute on the same node is ignored.
            if (kFormula != null && !string.IsNullOrEmpty(kFormula.Value))
            {
                attribute.Formula = new Formula(kFormula.Value);
                return attribute;
            }

            XmlAttribute kValue = node.Attributes[VALUE];
            if (kValue != null)
            {
                attribute.AttributeValue.Value = kValue.Value;
            }
            // With neither formula nor value, the attribute is returned as the factory created it.
            return attribute;
        }
    }
}
