/*
 * Loads per-gear colour settings split by level and picks the one that applies to a given level.
 * Each Gear element with an id holds Level elements, and each level lists Material entries (object
 * node, colour channel name, colour) and Particle entries (object node, colour). GetColor returns
 * the level entry with the highest threshold that does not exceed the requested level.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
public class AvatarEffectColorInfo
{
    public uint Level;
    public List<MaterialColorInfo> MaterialList;
    public List<ParticleColorInfo> ParticleList;
}


public class AvatarEffectColorTable : DataTableBase
{
    /// <summary>
    /// Keyed by gear id; each list keeps Level entries in file order, unsorted.
    /// </summary>
    private Dictionary<uint, List<AvatarEffectColorInfo>> mColorDict;

    public override void Init(string content)
    {
        base.Init(content);
        mColorDict = new Dictionary<uint, List<AvatarEffectColorInfo>>();
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(content);
        XmlElement root = xmlDoc.DocumentElement;
        for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
        {
            XmlNode node = root.ChildNodes[i];
            if (!node.Name.Equals("Gear"))
            {
                continue;
            }
            uint gearid = uint.Parse(node.Attributes["id"].Value);
            List<AvatarEffectColorInfo> golbalList = new List<AvatarEffectColorInfo>();
            // Dictionary.Add throws on a repeated gear id. A gear with no Level children still
            // gets an empty list, which GetColor treats the same as a missing gear.
            mColorDict.Add(gearid, golbalList);
            for (int j = 0; j < node.ChildNodes.Count; j++)
            {
                XmlNode child = node.ChildNodes[j];
                if (!child.Name.Equals("Level"))
                {
                    continue;
                }
                AvatarEffectColorInfo subInfo = new AvatarEffectColorInfo();
                subInfo.MaterialList = new List<MaterialColorInfo>();
                subInfo.ParticleList = new List<ParticleColorInfo>();
                // Each Level element needs a numeric value attribute, or the load throws.
                subInfo.Level = uint.Parse(child.Attributes["value"].Value);
                golbalList.Add(subInfo);
                for (int k = 0; k < child.ChildNodes.Count; k++)
                {
                    if (child.ChildNodes[k].Name.Equals("Material"))
                    {
                        XmlNode target = child.ChildNodes[k];
                        MaterialColorInfo mci = new MaterialColorInfo();
                        mci.ObjectName = target["ObjectNode"].InnerText;
                        // A Material entry needs an ObjectNode element and a Color element
                        // carrying a name attribute.
                        mci.ColorChannel = target["Color"].Attributes["name"].Value;
                        mci.Color = XmlHelper.ReadColor(target["Color"]);
                        subInfo.MaterialList.Add(mci);
                    }
                    else if (child.ChildNodes[k].Name.Equals("Particle"))
                    {
                        XmlNode target = child.ChildNodes[k];
                        ParticleColorInfo pci = new ParticleColorInfo();
                        pci.ObjectName = target["ObjectNode"].InnerText;
                        pci.Color = XmlHelper.ReadColor(target["Color"]);
                        subInfo.ParticleList.Add(pci);
                    }
                }
            }
        }
    }

    public AvatarEffectColorInfo GetColor(uint gearId, uint level)
    {
        if (!mColorDict.ContainsKey(gearId) || mColorDict[gearId].Count == 0)
        {
            return null;
        }
        AvatarEffectColorInfo color = null;
        // Scans every level because the list is unsorted. With levels 1, 5 and 10, a request for 7
        // returns level 5, 12 returns 10, and 0 returns null since no threshold is at or below it.
        // On equal thresholds the first one in file order is kept, because the comparison is
        // strictly greater.
        for (int i = 0; i < mColorDict[gearId].Count; i++)
        {
            if (mColorDict[gearId][i].Level <= level)
            {
                if (color == null || mColorDict[gearId][i].Level > color.Level)
                {
                    color = mColorDict[gearId][i];
                }
            }
        }
        return color;
    }
}
}
