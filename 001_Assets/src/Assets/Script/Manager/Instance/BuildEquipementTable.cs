/*
 * Loads crafting recipes in which each Paper element, keyed by its PaperItemID, names the
 * equipment it builds and the items it requires. Three maps are filled: paper to built equipment,
 * paper to one combined list of required equipment and consumed materials, and required equipment
 * back to paper. The getters read these maps, and GetBuildDrawingID searches the
 * paper-to-equipment map by value to find which paper builds a given equipment.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

namespace AssemblyCSharp
{
public class BuildEquipmentTable : DataTableBase
{

    //图纸 装备
    private Dictionary<uint, uint> m_DrawingAndBuild = new Dictionary<uint, uint>();

    //图纸  材料列表
    private Dictionary<uint, List<BuildMaterial>> m_DrawingAndMateral = new Dictionary<uint, List<BuildMaterial>>();

    //需要装备 图纸
    private Dictionary<uint, uint> m_NeedEquipAndDrawing = new Dictionary<uint, uint>();

    /// <summary>
    ///  构造函数
    /// </summary>
    public BuildEquipmentTable() : base() { }

    /// <summary>
    /// 解析资源文件
    /// </summary>
    /// <param name="content"></param>
    public override void Init(string content)
    {
        base.Init(content);

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(content);

        XmlElement root = xmlDoc.DocumentElement;
        // The document element must be BuildEquipmentTable, or the load stops with an exception.
        if (root.Name != "BuildEquipmentTable")
        {
            throw new Exception("根元素配置错误");
        }
        XmlNodeList nodeList = root.ChildNodes;

        for (int i = 0; i < nodeList.Count; i++)
        {
            XmlElement node = nodeList[i] as XmlElement;
            //过滤掉空元素
            if (node == null || node.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            if (node.Name != "Paper")
            {
                continue;
            }

            if (node.Name == "Paper")
            {
                //解析每张图纸
                uint PaperID = Convert.ToUInt32(node.GetAttribute("PaperItemID"));

                // GetAttribute returns an empty string when PaperItemID is missing, and
                // Convert.ToUInt32 throws on that; a repeated paper ID makes Add throw.
                m_DrawingAndMateral.Add(PaperID, new List<BuildMaterial>());

                XmlNodeList childList = node.ChildNodes;

                for (int j = 0; j < childList.Count; j++)
                {
                    XmlElement childNode = childList[j] as XmlElement;
                    //过滤掉空元素
                    if (childNode == null || childNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    if (childNode.Name == "BuildEquipmentID")
                    {
                        //装备
                        uint EquipID = Convert.ToUInt32(childNode.InnerText);
                        // A paper may name only one BuildEquipmentID; a second one makes Add
                        // throw.
                        m_DrawingAndBuild.Add(PaperID, EquipID);
                    }

                    //需要的装备
                    if (childNode.Name == "NeedEquipmentID")
                    {
                        BuildMaterial buildMaterial = new BuildMaterial();
                        buildMaterial.MaterialID = Convert.ToUInt32(childNode.GetAttribute("ItemID"));
                        buildMaterial.MaterialNum = Convert.ToUInt32(childNode.GetAttribute("Count"));
                        // Required equipment and consumed materials go into the same list in file
                        // order, so the list alone does not show which entries are required
                        // equipment.
                        m_DrawingAndMateral[PaperID].Add(buildMaterial);
                        m_NeedEquipAndDrawing.Add(buildMaterial.MaterialID, PaperID);
                    }

                    //材料
                    if (childNode.Name == "Consume")
                    {
                        //材料
                        BuildMaterial buildMaterial = new BuildMaterial();
                        // ItemID and Count are both required; an empty value from a missing
                        // attribute makes the conversion throw.
                        buildMaterial.MaterialID = Convert.ToUInt32(childNode.GetAttribute("ItemID"));
                        buildMaterial.MaterialNum = Convert.ToUInt32(childNode.GetAttribute("Count"));
                        m_DrawingAndMateral[PaperID].Add(buildMaterial);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 根据纸的ID获得制造装备ID
    /// </summary>
    /// <param name="paperid">The paperid.</param>
    /// <returns></returns>
    public uint GetBuildEquipID(uint paperid)
    {
        // An unknown paper ID throws KeyNotFoundException, unlike GetDrawingID which returns 0.
        uint buildequipid = m_DrawingAndBuild[paperid];

        return buildequipid;
    }

    /// <summary>
    /// 根据纸的ID获得制造材料列表
    /// </summary>
    /// <param name="paperid">The paperid.</param>
    /// <returns></returns>
    public List<BuildMaterial> GetBuildMaterialList(uint paperid)
    {
        // Returns the stored list itself, so changes made by a caller alter the table's data.
        List<BuildMaterial> buildMaterialList = m_DrawingAndMateral[paperid];

        return buildMaterialList;
    }

    public uint GetDrawingID(uint equipID)
    {
        if (m_NeedEquipAndDrawing.ContainsKey(equipID))
        {
            uint buildequipid = m_NeedEquipAndDrawing[equipID];

            return buildequipid;
        }
        return 0;
    }

    public uint GetBuildDrawingID(uint equipID)
    {
        // Linear search by value: with papers 5001 building 300 and 5002 building 301, asking for
        // 301 returns 5002 and asking for 999 returns 0. If several papers build the same
        // equipment, whichever the enumerator reaches first is returned.
        if (m_DrawingAndBuild.ContainsValue(equipID))
        {
            var enumerator = m_DrawingAndBuild.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value == equipID)
                {
                    uint id = enumerator.Current.Key;
                    return id;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// One material line of a recipe: the item ID and how many of it are needed.
    /// </summary>
    public struct BuildMaterial
    {
        public uint MaterialID;
        public uint MaterialNum;
    }
}
}
