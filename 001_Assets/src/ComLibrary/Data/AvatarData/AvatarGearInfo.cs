/*
 * Plain data holders for one avatar gear piece: its meshes with attach bones, its materials with
 * colour and texture channels, and its effects with attach bones. They also record which mesh
 * nodes to hide or delete while the piece is worn. The classes hold no logic, and their list
 * fields are null until something assigns them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 外观部件（AvatarGear 表的 Gear 节点）
    /// </summary>
    public class AvatarGearInfo
    {
        public uint Id;
        public GearType GearType;
        public List<AvatarMeshInfo> MeshList;
        /// <summary>
        /// 装备后隐藏的网格节点
        /// </summary>
        public string HiddenMesh;
        /// <summary>
        /// 装备后删除的网格节点
        /// </summary>
        public string DeletenMesh;
        public List<AvatarMaterialInfo> MaterialList;
        public List<AvatarEffectInfo> EffectList;
    }

    /// <summary>
    /// 部件的网格文件与挂接骨骼
    /// </summary>
    public class AvatarMeshInfo
    {
        public string File;
        public string BoneNode;
    }

    /// <summary>
    /// 部件的材质：作用的网格节点、材质文件、发光色与贴图
    /// </summary>
    public class AvatarMaterialInfo
    {
        public string MeshNode;
        public string File;
        /// <summary>
        /// Color is a struct, so it is never null; when unset, all four components are 0.
        /// </summary>
        public Color Color;
        public List<AvatarTextureInfo> TextureList;
    }

    /// <summary>
    /// 材质贴图：通道名与贴图文件
    /// </summary>
    public class AvatarTextureInfo
    {
        public string ChannelName;
        public string File;
    }

    /// <summary>
    /// 部件特效：特效文件与挂接骨骼
    /// </summary>
    public class AvatarEffectInfo
    {
        public string File;
        public string BoneNode;
    }
}
