/*
 * Builds and maintains a layered character avatar: a skeleton part made from the actor's resource
 * file, with one gear part per GearType attached to it. Each gear part is a mesh part with texture
 * and effect parts hung under it, all described by the avatar data table. Init(data) builds at
 * once from bundles already in memory. Init(data, callback) and ChangeGear first load the needed
 * bundles in a coroutine, then build and call back with this manager. m_curAvatarSet records the
 * current part per gear type for swapping, showing, hiding and teardown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace AssemblyCSharp
{
    public class AvatarMgr
    {
        protected AvatarSkeletonPart m_skeleton;
        /// <summary>
        /// Holds one part per GearType, and a later gear of the same type overwrites the entry.
        /// DoChangeGear never records parts for GearType.None.
        /// </summary>
        private Dictionary<GearType, AvatarPart> m_curAvatarSet = new Dictionary<GearType, AvatarPart>();
        private ActorData m_data;

        public AvatarMgr()
        {
        }

        /// <summary>
        /// Only valid after an Init has created the skeleton; before that m_skeleton is null.
        /// </summary>
        public GameObject Root
        {
            get
            {
                return m_skeleton.Root;
            }
        }

        public ActorData Data
        {
            get
            {
                return m_data;
            }

            set
            {
                m_data = value;
            }
        }

        /// <summary>
        /// Loads nothing itself, so the skeleton and gear bundles must already be loaded. Gears are
        /// built with level -1, so no effect colors are applied.
        /// </summary>
        public GameObject Init(ActorData data)
        {
            m_data = data;
            m_skeleton = CreateSkeletonPart(data.ResFile);
            if (null!=data.EquitedGears)
            {
                for (int i = 0; i < data.EquitedGears.Count; ++i)
                {
                    DoChangeGear(m_data.EquitedGears[i]);
                }
            }
            return m_skeleton.Root;
        }

        public void Init(ActorData data, Action<AvatarMgr> onAvatarReady)
        {
            m_data = data;
            GameClient.Instance.StartCoroutine(YieldInit(onAvatarReady));
        }

        /// <summary>
        /// Collects the skeleton file and every equipped gear's assets into one list, so all
        /// bundles load in a single LoadBundleList call before anything is built.
        /// </summary>
        private IEnumerator YieldInit(Action<AvatarMgr> onAvatarReady)
        {
			List<string> assets = new List<string>();
            assets.Add(m_data.ResFile);

            AvatarDataTable data = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);

            if (null != m_data.EquitedGears)
            {
                for (int i = 0; i < m_data.EquitedGears.Count; ++i)
                {
                    assets.AddRange(data.GetGearAssets(m_data.EquitedGears[i]));
                }
            }

            yield return GameClient.Instance.StartCoroutine(ResMgr.instance.LoadBundleList(assets.ToArray(),null));

            DoInit();
            // One frame passes between building and the callback.
            yield return null;

            if (onAvatarReady != null)
            {
                onAvatarReady(this);
            }
        }

        private void DoInit()
        {
            m_skeleton = CreateSkeletonPart(m_data.ResFile);
            if (null != m_data.EquitedGears)
            {
                for (int i = 0; i < m_data.EquitedGears.Count; ++i)
                {
                    DoChangeGear(m_data.EquitedGears[i]);
                }
            }
        }

        /// <summary>
        /// Returns immediately. The new gear appears, and the callback runs, only after its bundles
        /// have loaded.
        /// </summary>
        public void ChangeGear(uint gearId, int level, Action<AvatarMgr> onAvatarReady)
        {
            GameClient.Instance.StartCoroutine(YieldChangeGear(gearId, level, onAvatarReady));
        }

        public void HideGear(GearType hideGearType, Action<AvatarMgr> hideGearcallback = null)
        {
            if (m_curAvatarSet.ContainsKey(hideGearType))
            {
                m_curAvatarSet[hideGearType].Hide();
            }
        }

        public void ShowGear(GearType showGearType, Action<AvatarMgr> callback = null)
        {
            if (m_curAvatarSet.ContainsKey(showGearType))
            {
                m_curAvatarSet[showGearType].Show();
            }
        }
        
        /// <summary>
        /// Compares the exact type, so an instance of a subclass of AvatarMeshPart is not hidden.
        /// Only the mesh object is deactivated, and the callback waits one frame.
        /// </summary>
        private IEnumerator YieldHideGear(GearType hideGearType, Action<AvatarMgr> hideGearcallback)
        {
            if (m_curAvatarSet.ContainsKey(hideGearType))
            {
                AvatarPart hidePart = m_curAvatarSet[hideGearType];
                if(hidePart.GetType() == typeof(AvatarMeshPart))
                {
                    ((AvatarMeshPart) (hidePart)).Mesh.gameObject.SetActive(false);
                }
            }
            yield return null;

            if (hideGearcallback != null)
            {
                hideGearcallback(this);
            }
        }

        private IEnumerator YieldChangeGear(uint gearId, int level, Action<AvatarMgr> onAvatarReady)
        {
            AvatarDataTable data = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);

            List<string> assets = data.GetGearAssets(gearId);

            // Only the new gear's assets are loaded; DoChangeGear then uses the existing
            // m_skeleton.
            yield return GameClient.Instance.StartCoroutine(ResMgr.instance.LoadBundleList(assets.ToArray(), null));

            AvatarGearInfo agi = GetGearInfo(gearId);
            // The old part of the same type is detached, and a frame passes before the new one is
            // built. Its entry is not removed here but overwritten in DoChangeGear.
            if (m_curAvatarSet.ContainsKey(agi.GearType))
            {
                m_curAvatarSet[agi.GearType].Detach();
                yield return null;
            }
            DoChangeGear(gearId, level);

            if (onAvatarReady != null)
            {
                onAvatarReady(this);
            }
        }

        /// <summary>
        /// Attaches the mesh part to the skeleton first, then hangs textures and effects under it.
        /// A level of 0 or more colors each effect from the color table for that gear and level.
        /// The default -1 skips coloring.
        /// </summary>
        protected void DoChangeGear(uint gearId, int level = -1)
        {
            AvatarGearInfo agi = GetGearInfo(gearId);

            AvatarPart mesh = CreateMeshPart(agi);
            m_skeleton.AttachPart(mesh);

            if (agi.MaterialList != null)
            {
                for (int i = 0; i < agi.MaterialList.Count; ++i)
                {
                    AvatarTexturePart texturePart = CreateTexturePart(agi.MaterialList[i]);
                    mesh.AttachPart(texturePart);
                }
            }

            if (agi.EffectList != null)
            {
                for (int i = 0; i < agi.EffectList.Count; ++i)
                {
                    AvatarEffectPart effectPart = CreateEffectPart(agi, agi.EffectList[i]);
                    mesh.AttachPart(effectPart);
                    if (level >= 0)
                    {
                        SetEffectColor(effectPart, gearId, (uint)level);
                    }
                }
            }
            if (agi.GearType != GearType.None)
            {
                m_curAvatarSet[agi.GearType] = mesh;
            }
        }

        protected void SetEffectColor(AvatarPart effect, uint gearId, uint level)
        {
            AvatarEffectColorTable table = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarEffectColorTable>(DataTableName.AVATAR_EFFECT_COLOR_TABLE);

            AvatarEffectColorInfo info = table.GetColor(gearId, level);

            effect.SetColor(info);
        }

        public AvatarGearInfo GetGearInfo(uint gearId)
        {
            AvatarDataTable table = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);

            AvatarGearInfo agi = table.GetGearInfo(gearId);

            return agi;
        }

        #region create
        protected AvatarSkeletonPart CreateSkeletonPart(string resFile)
        {
            AvatarSkeletonPart skeleton = new AvatarSkeletonPart(resFile);
            return skeleton;
        }
        
        /// <summary>
        /// Only the first mesh gets the gear's hidden and deleted lists. Later meshes get empty
        /// strings and are attached under the first. With no mesh list, a placeholder part with no
        /// resource file still carries the lists. A non-null but empty list returns null.
        /// </summary>
        private AvatarMeshPart CreateMeshPart(AvatarGearInfo agi)
        {
            AvatarMeshPart firstMesh = null;
            if (agi.MeshList != null)
            {
                for (int i = 0; i < agi.MeshList.Count; ++i)
                {
                    AvatarMeshInfo ami = agi.MeshList[i];
                    AvatarMeshPart mesh;
                    if (i == 0)
                    {
                        mesh = new AvatarMeshPart(ami.File, ami.BoneNode, agi.HiddenMesh, agi.DeletenMesh, m_skeleton.Root);
                        firstMesh = mesh;
                    }
                    else
                    {
                        mesh = new AvatarMeshPart(ami.File, ami.BoneNode, string.Empty, string.Empty, m_skeleton.Root);
                        firstMesh.AttachPart(mesh);
                    }
                }
            }
            else
            {
                firstMesh = new AvatarMeshPart(string.Empty, string.Empty, agi.HiddenMesh, agi.DeletenMesh, m_skeleton.Root);
            }
            return firstMesh;
        }

        private AvatarTexturePart CreateTexturePart(AvatarMaterialInfo ami)
        {
            AvatarTexturePart texture = new AvatarTexturePart(ami, m_skeleton.Root);
            return texture;
        }

        private AvatarEffectPart CreateEffectPart(AvatarGearInfo agi, AvatarEffectInfo aei)
        {
            // The effect gets the same hidden and deleted lists, but AvatarEffectPart applies them
            // under its own spawned object, not the avatar root.
            AvatarEffectPart effect = new AvatarEffectPart(aei.File, aei.BoneNode, agi.HiddenMesh, agi.DeletenMesh, m_skeleton.Root);
            return effect;
        }
        #endregion

        /// <summary>
        /// Looks both shaders up by name and stops if either is unsupported. Otherwise each
        /// renderer whose shader has one of those names gets the looked-up shader reassigned.
        /// Reading renderer.material gives each renderer its own material instance.
        /// </summary>
        public static void SetCharacterShader(Transform root)
        {
            Shader shader = Shader.Find("Character");
            Shader shaderEx = Shader.Find("CharacterEx");

            if (!shader.isSupported || !shaderEx.isSupported)
            {
                return;
            }

            Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
            for (int i = 0, ni = renderers.Length; i < ni; i++)
            {
                if (renderers[i].material.shader.name.Equals("Character"))
                {
                    renderers[i].material.shader = shader;
                }
                else if (renderers[i].material.shader.name.Equals("CharacterEx"))
                {
                    renderers[i].material.shader = shaderEx;
                }
            }
        }

        /// <summary>
        /// Checks every equipped gear id. If several share the type, the last one in the list wins,
        /// and 0 means none matched.
        /// </summary>
        public uint GetGearIdByGearType(GearType gearType)
        {
            uint id = 0;
            List<uint> avatarIDList = Data.EquitedGears;
            for(int i=0;i<avatarIDList.Count;i++ )
            {
                AvatarGearInfo avatarInfo = GetGearInfo(avatarIDList[i]);
                if (avatarInfo.GearType == gearType)
                {
                    id = avatarInfo.Id;
                }
            }

            return id;
        }

        /// <summary>
        /// Detaches every recorded part from the skeleton before destroying it. Parts that were
        /// never recorded, such as GearType.None ones, are not detached here.
        /// </summary>
        public void Destroy()
        {
            foreach (KeyValuePair<GearType, AvatarPart> kv in m_curAvatarSet)
            {
                m_skeleton.DetachPart(kv.Value);
            }

            m_curAvatarSet.Clear();

            if (m_skeleton != null)
            {
                m_skeleton.Destroy();
                m_skeleton = null;
            }
        }

    }
}
