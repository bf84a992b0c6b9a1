/*
 * Keeps every registered AttributeTemplet in one name-keyed table and builds DynamicAttribute
 * instances from it. Creation works either by template name, through a direct lookup, or by
 * numeric id, through a scan of all templates. Every miss throws instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace AssemblyCSharp {
    public class AttributeFactory : Singleton<AttributeFactory> {

        private Dictionary<string, AttributeTemplet> m_attributeTempletDict = new Dictionary<string, AttributeTemplet>();

        public AttributeFactory() {
        }

        //新增属性模板
        public void AddAttributeTemplet(AttributeTemplet templet) {
            // Names must be unique, but ids are not checked here, so two templates can share an
            // id.
            string name = templet.Name;
            if (m_attributeTempletDict.Keys.Contains(name)) {
                throw new Exception("属性模板已存在：" + name);
            }
            m_attributeTempletDict.Add(name, templet);
        }

        //创建动态属性
        public DynamicAttribute CreateAttribute(uint id) {
            AttributeTemplet templet = null;
            // The scan does not stop at a match, so when ids repeat, the last template enumerated
            // is the one used.
            foreach (var item in m_attributeTempletDict)
            {
                if (item.Value.Id==id)
                {
                    templet = item.Value;
                }
            }
            DynamicAttribute attribute = null;
            if (templet != null) {
                attribute = new DynamicAttribute(templet);
            } else {
                throw new Exception("属性模板不存在 ：" + id);
            }
            return attribute;
        }

        /// <summary>
        /// 根据属性模板名称创建属性
        /// </summary>
        public DynamicAttribute CreateAttribute(string attributeName) {
            // GetAttributeTemplet itself throws for an unknown name, so templet is non-null
            // whenever it returns.
            AttributeTemplet templet = GetAttributeTemplet(attributeName);
            DynamicAttribute attribute = null;
            if (templet != null) {
                attribute = new DynamicAttribute(templet);
            } else {
                throw new Exception("创建属性失败,属性模板：" + attributeName + "不存在");
            }
            return attribute;
        }

        public AttributeTemplet GetAttributeTemplet(string attributeName) {
            AttributeTemplet templet = null;
            if (m_attributeTempletDict.Keys.Contains(attributeName)) {
                templet = m_attributeTempletDict[attributeName];
            } else {
                throw new Exception("属性模板：" + attributeName + "不存在");
            }
            return templet;
        }
    }
}
