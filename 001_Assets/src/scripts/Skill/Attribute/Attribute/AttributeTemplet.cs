/*
 * Describes one kind of attribute: an id, a name, a value type name and a description, all fixed
 * in the constructor, plus a string-to-string table of custom data.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace AssemblyCSharp {
    //属性模板
    public class AttributeTemplet {
        private uint m_id;

        /// <summary>
        /// 名称
        /// </summary>
        string m_Name;

        /// <summary>
        /// 类型
        /// </summary>
        string m_type;

        /// <summary>
        /// 说明
        /// </summary>
        string m_desc;

        /// <summary>
        /// 用户自定义数据
        /// </summary>
        Dictionary<string, string> m_customData = new Dictionary<string, string>();

        public AttributeTemplet(uint id, string name, string type, string desc) {
            m_id = id;
            m_Name = name;
            m_type = type;
            m_desc = desc;
        }

        /// <summary>
        /// 设置用户数据
        /// </summary>
        public void SetCustomData(string key, string customValue) {
            // The first value stored for a key is kept; later calls with the same key are ignored.
            if (!m_customData.Keys.Contains(key)) {
                m_customData.Add(key, customValue);
            }
        }

        /// <summary>
        /// 获取用户自定义数据
        /// </summary>
        public string GetCustemData(string key) {
            if (m_customData.Keys.Contains(key)) {
                return m_customData[key];
            }
            // A missing key gives an empty string rather than null or an exception.
            return string.Empty;
        }

        public uint Id {
            get { return m_id; }
        }

        public string Name {
            get {
                return m_Name;
            }
        }

        /// <summary>
        /// DynamicAttribute passes this type name to Variable.GetTypeByTypeName to choose the type
        /// of the attribute's value.
        /// </summary>
        public string Type {
            get {
                return m_type;
            }
        }

        public string Desc {
            get {
                return m_desc;
            }
        }
    }
}
