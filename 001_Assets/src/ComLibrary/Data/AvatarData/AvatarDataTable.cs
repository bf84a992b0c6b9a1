/*
 * Parses avatar gear definitions from XML into AvatarGearInfo records keyed by Id and lists the
 * asset files a gear uses. Each Gear element carries an Id and a GearType, plus optional meshes
 * bound to bone nodes, hidden and deleted mesh names, materials with a colour and textures, and
 * effects attached to bones. GetGearAssets flattens one gear's mesh, material, texture and effect
 * files into a single list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
public class AvatarDataTable : DataTableBase
{
    Dictionary<uint, AvatarGearInfo> m_avatarGears;

    public override void Init(string content)
    {
        base.Init(content);
        m_avatarGears = new Dictionary<uint, AvatarGearInfo>();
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
            AvatarGearInfo info = new AvatarGearInfo();
            // Id and GearType elements are required; a missing one throws when InnerText is read
            // on null.
            info.Id = Convert.ToUInt32(node["Id"].InnerText);
            info.GearType = (GearType)Convert.ToInt32(node["GearType"].InnerText);

            if (node["Mesh"] != null)
            {
                info.MeshList = new List<AvatarMeshInfo>();
                // Mesh and BoneNode are paired by position: "a,b" with "hips,head" puts a on hips
                // and b on head. BoneNode must be present and hold at least as many items as Mesh,
                // or the indexing throws; extra bone names are ignored.
                string[] meshList = node["Mesh"].InnerText.Split(',');
                string[] boneNodeList = node["BoneNode"].InnerText.Split(',');
                for (int j = 0, len = meshList.Length; j < len; j++)
                {
                    AvatarMeshInfo meginfo = new AvatarMeshInfo();
                    meginfo.File = meshList[j];
                    meginfo.BoneNode = boneNodeList[j];
                    info.MeshList.Add(meginfo);
                }
            }

            if (node["HiddenMesh"] != null)
            {
                info.HiddenMesh = node["HiddenMesh"].InnerText;
            }
            if (node["DeleteMesh"] != null)
            {
                info.DeletenMesh = node["DeleteMesh"].InnerText;
            }
            if (node["Materials"] != null)
            {
                info.MaterialList = new List<AvatarMaterialInfo>();
                // Every child of Materials is read as a material whatever its name, and each of
                // its MeshNode, File, Color and Textures parts is optional.
                for (int j = 0, countJ = node["Materials"].ChildNodes.Count; j < countJ; j++)
                {
                    AvatarMaterialInfo matInfo = new AvatarMaterialInfo();
                    XmlNode nodeJ = node["Materials"].ChildNodes[j];
                    if (nodeJ["MeshNode"]!=null)
                    {
                        matInfo.MeshNode = nodeJ["MeshNode"].InnerText;
                    }
                    if (nodeJ["File"] != null)
                    {
                        matInfo.File = nodeJ["File"].InnerText;
                    }
                    if (nodeJ["Color"] != null)
                    {
                        matInfo.Color = XmlHelper.ReadColor(nodeJ["Color"]);
                    }
                    if (nodeJ["Textures"] != null)
                    {
                        matInfo.TextureList = new List<AvatarTextureInfo>();
                        for (int k = 0, countK = nodeJ["Textures"].ChildNodes.Count; k < countK; k++)
                        {
                            AvatarTextureInfo texInfo = new AvatarTextureInfo();
                            XmlNode nodeK = nodeJ["Textures"].ChildNodes[k];
                            // Each texture child needs both Name and File, or the load throws.
                            texInfo.ChannelName = nodeK["Name"].InnerText;
                            texInfo.File = nodeK["File"].InnerText;
                            matInfo.TextureList.Add(texInfo);
                        }
                    }
                    info.MaterialList.Add(matInfo);
                }
            }

            if (node["Effects"] != null)
            {
                info.EffectList = new List<AvatarEffectInfo>();
                for (int j = 0, count2 = node["Effects"].ChildNodes.Count; j < count2; j++)
                {
                    AvatarEffectInfo effectInfo = new AvatarEffectInfo();
                    // Each child of Effects needs both BoneNode and File.
                    effectInfo.BoneNode = node["Effects"].ChildNodes[j]["BoneNode"].InnerText;
                    effectInfo.File = node["Effects"].ChildNodes[j]["File"].InnerText;
                    info.EffectList.Add(effectInfo);
                }
            }

            // Dictionary.Add throws on a repeated gear Id.
            m_avatarGears.Add(info.Id, info);
        }
    }

    public AvatarGearInfo GetGearInfo(uint id)
    {
        // Throws KeyNotFoundException for an unknown id; GetGearAssets checks the key first and
        // returns null instead.
        return m_avatarGears[id];
    }

    public List<string> GetGearAssets(uint id)
    {
        if (!m_avatarGears.ContainsKey(id))
        {
            return null;
        }
        AvatarGearInfo info = GetGearInfo(id);
        // Order is mesh files, then for each material its own file followed by its texture files,
        // then effect files. A material without a File adds only its textures, and repeated file
        // names are not removed.
        List<string> assetList = new List<string>();
        if (info.MeshList != null)
        {
            for (int j = 0, count = info.MeshList.Count; j < count; j++)
            {
                assetList.Add(info.MeshList[j].File);
            }
        }
        if (info.MaterialList != null)
        {
            for (int j = 0, count = info.MaterialList.Count; j < count; j++)
            {
                if (info.MaterialList[j].File != null)
                {
                    assetList.Add(info.MaterialList[j].File);
                }
                if (info.MaterialList[j].TextureList != null)
                {
                    for (int k = 0, countK = info.MaterialList[j].TextureList.Count; k < countK; k++)
                    {
                        assetList.Add(info.MaterialList[j].TextureList[k].File);
                    }
                }
            }
        }
        if (info.EffectList != null)
        {
            for (int j = 0, count = info.EffectList.Count; j < count; j++)
            {
                assetList.Add(info.EffectList[j].File);
            }
        }
        return assetList;
    }
}
}
