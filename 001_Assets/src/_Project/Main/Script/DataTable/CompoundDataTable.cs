/*
 * Loads the formula table for compound attributes, where each attribute name maps to dependency
 * names with a float factor. Init requires the root to be "Attributes" and reads every element
 * child of the root as one definition. Each definition must carry a name and may hold a
 * DependAttributeList whose DependAttribute entries fill the CompoundAttribute.
 * AddCompoundAttribute registers the definition and keeps the first one for a repeated name.
 * GetCompoundAttribute returns the stored definition, or null for an unknown name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AssemblyCSharp
{
    /**
	 * 合成属性合成公式配置表解析定义
	 */
    public sealed class CompoundDataTableDefine
    {
        /// <summary>
        /// These strings are compared exactly, and case-sensitively, against element and attribute
        /// names in the XML, so editing one changes what the parser accepts.
        /// </summary>
        public const string ROOTELEMENT = "Attributes";
        public const string ELEMENT = "Attribute";
        public const string DEPENDATTRIBUTE = "DependAttribute";
        public const string DEPENDATTRIBUTELIST = "DependAttributeList";
        public const string NAME = "name";
        public const string VALUE = "value";

        public CompoundDataTableDefine() { }
    }


    /**
	 * 合成属性类
	 */
    public class CompoundAttribute
    {
        private string m_attributeName;//合成属性名称
        /// <summary>
        /// Keys are dependency names, and Add throws on a repeat, so a list naming the same
        /// dependency twice makes parsing fail.
        /// </summary>
        private Dictionary<string, float> m_dependParamDict = new Dictionary<string, float>();//依赖属性列表

        public CompoundAttribute(string attributeName)
        {
            m_attributeName = attributeName;
        }

        /**
		 * 增加依赖属性
		 */
        public void AddDependParam(string attributeName, float factor)
        {
            m_dependParamDict.Add(attributeName, factor);
        }


        #region 属性
        public string AttributeName
        {
            get { return m_attributeName; }
            set { m_attributeName = value; }
        }

        /// <summary>
        /// The getter hands out the live dictionary, so callers that change it change the stored
        /// definition.
        /// </summary>
        public Dictionary<string, float> DependParamDict
        {
            get { return m_dependParamDict; }
            set { m_dependParamDict = value; }
        }
        #endregion
    }


    /**
	 * 合成属性数据表类
	 */
    public class CompoundDataTable : DataTableBase
    {
        private Dictionary<string, CompoundAttribute> m_compoundAttributeDict = new Dictionary<string, CompoundAttribute>();

        public CompoundDataTable() { }

        /**
		 * 解析合成属性配置表
		 */
        public override void Init(string content)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlNode root = xmlDoc.DocumentElement;

            if (root.Name != CompoundDataTableDefine.ROOTELEMENT)
            {
                throw new System.Exception("合成属性合成公式配置表根节点配置错误");
            }

            // Any element child of the root is read as a definition, whatever its name.
            var xmlNodeList = root.ChildNodes;

            for (int i = 0; i < xmlNodeList.Count; ++i)
            {
                var node = xmlNodeList[i];

                if (node.NodeType != XmlNodeType.Element)
                    continue;

                if (null == node.Attributes[CompoundDataTableDefine.NAME])
                {
                    throw new System.Exception("合成属性属性名称未配置，解析合成公式配置表异常");
                }

                string attributeName = node.Attributes[CompoundDataTableDefine.NAME].Value;
                CompoundAttribute compoundAttribute = new CompoundAttribute(attributeName);

                // The indexer returns the first child element with this name, and an attribute
                // without a list keeps an empty dependency map.
                if (node[CompoundDataTableDefine.DEPENDATTRIBUTELIST] != null)
                {
                    XmlNode nodeDependAttributeList = node[CompoundDataTableDefine.DEPENDATTRIBUTELIST];

                    for (int j = 0; j < nodeDependAttributeList.ChildNodes.Count; j++)
                    {
                        XmlNode nodeDependAttribute = nodeDependAttributeList.ChildNodes[j];

                        // Children are filtered by name only, so whitespace and comment nodes are
                        // skipped, while a DependAttribute lacking name or value throws.
                        if (nodeDependAttribute.Name == CompoundDataTableDefine.DEPENDATTRIBUTE)
                        {
                            string dependAttributeName = nodeDependAttribute.Attributes[CompoundDataTableDefine.NAME].Value;
                            // float.Parse(string) reads the text with the current culture's number
                            // format.
                            float dependAttributeValue = float.Parse(nodeDependAttribute.Attributes[CompoundDataTableDefine.VALUE].Value);

                            compoundAttribute.AddDependParam(dependAttributeName, dependAttributeValue);
                        }
                    }
                }

                AddCompoundAttribute(compoundAttribute);
            }
        }

        /**
		 * 增加合成属性属性
		 * @param compoundAttribute 合成属性
		 */
        public void AddCompoundAttribute(CompoundAttribute compoundAttribute)
        {
            // The first definition with a given name wins, and later ones with the same name are
            // dropped silently.
            if (!m_compoundAttributeDict.Keys.Contains<string>(compoundAttribute.AttributeName)) {
                m_compoundAttributeDict.Add(compoundAttribute.AttributeName, compoundAttribute);
            }
        }

        /**
		 * 根据属性名称获取合成属性属性定义
		 * @param attributeName 属性名称
		 */
        public CompoundAttribute GetCompoundAttribute(string attributeName)
        {
            if (m_compoundAttributeDict.Keys.Contains<string>(attributeName))
            {
                return m_compoundAttributeDict[attributeName];
            }

            return null;
        }
    }
}
