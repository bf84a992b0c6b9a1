/*
 * Reads an XML table whose root must be MaterialPositionTable and maps each MaterialPosition row's
 * MaterialID to its PositionID, for GetMaterialPosition to answer lookups. Non-element children
 * and elements with other names are skipped.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class MaterialPositionTable : DataTableBase
    {
        private Dictionary<uint, uint> m_MaterialPosition = new Dictionary<uint,uint>();

        public MaterialPositionTable()
        {
        }

        public override void Init(string content)
        {
            base.Init(content);

            ////用Xmldocument进行读取配置文件
            XmlDocument m_xmlFile = new XmlDocument();
            m_xmlFile.XmlResolver = null;
            m_xmlFile.LoadXml(content);
            ////访问根节点
            XmlElement root = m_xmlFile.DocumentElement;
            ////访问第一级子节点
            if (root.Name != "MaterialPositionTable")
            {
                // Any other root name stops Init before a single row is read.
                throw new Exception("材料副本表根元素配置错误");
            }

            XmlNodeList nodeList = root.ChildNodes;

            //逐个遍历子节点
            for (int i = 0; i < nodeList.Count; i++)
            {
                //从第一级子节点中读取first对象
                XmlElement first = nodeList[i] as XmlElement;
                //保证节点类型是元素类型
                if (first == null || first.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (first.Name != "MaterialPosition")
                    continue;

                if (first.Name == "MaterialPosition")
                {
                    // GetAttribute returns an empty string for a missing attribute, and
                    // Convert.ToUInt32 rejects that with FormatException.
                    uint materialID = Convert.ToUInt32(first.GetAttribute("MaterialID"));
                    uint positionID = Convert.ToUInt32(first.GetAttribute("PositionID"));
                    // A repeated MaterialID throws from Dictionary.Add.
                    m_MaterialPosition.Add(materialID, positionID);
                }

            }
        }

        public uint GetMaterialPosition(uint materialID)
        {
            // An unknown materialID throws KeyNotFoundException.
            uint positionid = (uint)m_MaterialPosition[materialID];
            return positionid;
        }


    }
}
