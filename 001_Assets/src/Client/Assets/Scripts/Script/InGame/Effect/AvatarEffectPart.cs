/*
 * An avatar part that, on attach, spawns one effect prefab from an asset bundle, parents it to a
 * named bone under the avatar root, and destroys it again on detach. After spawning, it hides or
 * deletes named children of the effect itself and moves every renderer's shared material to one
 * fixed render queue. SetColor recolors named materials and particle systems from a color entry,
 * and Show and Hide toggle the spawned object.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class AvatarEffectPart : AvatarPart
    {
        private GameObject m_effect;
        private string m_boneNode;
        private string m_hiddenMesh;
        private string m_deleteMesh;
        private GameObject m_root;

        public AvatarEffectPart(string resFile, string boneNode, string hiddenMesh, string deleteMesh, GameObject root)
        {
            m_resFile = resFile;
            m_boneNode = boneNode;
            m_hiddenMesh = hiddenMesh;
            m_deleteMesh = deleteMesh;
            m_root = root;
        }

        /// <summary>
        /// Keeps the text after the last '/' and drops the final six characters. For example,
        /// 'dir/nameXXXXXX' becomes 'name'. With no '/' it starts at index 0. Fewer than six
        /// characters after the slash make Substring throw.
        /// </summary>
        private string GetAssetName(string ResName)
        {
            int lastindex = ResName.LastIndexOf('/');
            return ResName.Substring(lastindex + 1, ResName.Length - lastindex - 7);
        }

        public override void AfterAttachParent()
        {
            base.AfterAttachParent();

            // With no resource file nothing is spawned, so m_effect stays null and SetColor, Show
            // and Hide do nothing.
            if(string.IsNullOrEmpty(m_resFile))
            {
                return;
            }

            m_effect = (GameObject)GameObject.Instantiate(
                ResMgr.instance.LoadResourceFromBundle(m_resFile, GetAssetName(m_resFile), false,
                                                       typeof(GameObject))) as GameObject;
            Transform socket = TransformHelper.GetChild(m_root.transform, m_boneNode);
            m_effect.transform.parent = socket;
            TransformHelper.ResetTransform(m_effect.transform);

            // Names are comma-separated and searched under the spawned effect, not the avatar root
            // as in AvatarMeshPart. Names that are not found are skipped.
            if (m_hiddenMesh != null)
            {
                string[] strs = m_hiddenMesh.Split(new [] {','});
                for (int i = 0; i < strs.Length; i++)
                {
                    Transform child = TransformHelper.GetChild(m_effect.transform, strs[i]);
                    if (child != null)
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
            if (m_deleteMesh != null)
            {
                string[] strs = m_deleteMesh.Split(new[] { ',' });
                for (int i = 0; i < strs.Length; i++)
                {
                    Transform child = TransformHelper.GetChild(m_effect.transform, strs[i]);
                    if (child != null)
                    {
                        // DestroyImmediate removes the child at once, so the
                        // GetComponentsInChildren call below no longer sees it. Destroy would only
                        // remove it at the end of the frame.
                        GameObject.DestroyImmediate(child.gameObject);
                    }
                }
            }

            Renderer[] renders = m_effect.GetComponentsInChildren<Renderer>() as Renderer[];
            for (int i = 0; i < renders.Length; i++)
            {
                // sharedMaterial is shared across renderers, so queue 4000 applies to every object
                // using that material, not only this effect.
                renders[i].sharedMaterial.renderQueue = 4000;
            }
        }

        public override void BeforeDetachParent()
        {
            base.BeforeDetachParent();
            UnityEngine.Object.Destroy(m_effect);
            m_effect = null;
        }

        /// <summary>
        /// A null info hides the effect, so a missing color entry turns it off. A non-null info
        /// shows it again before applying the colors.
        /// </summary>
        public override void SetColor(AvatarEffectColorInfo info)
        {
            if (m_effect == null)
            {
                return;
            }

            if (info == null)
            {
                m_effect.SetActive(false);
                return;
            }

            m_effect.SetActive(true);

            Transform socket = m_effect.transform;
            for (int i = 0; i < info.MaterialList.Count; i++)
            {
                Transform child = TransformHelper.GetChild(socket, info.MaterialList[i].ObjectName);
                if (child != null)
                {
                    // renderer.material gives this child its own material instance, so unlike the
                    // queue change above, the color affects only this child.
                    child.renderer.material.SetColor(info.MaterialList[i].ColorChannel, info.MaterialList[i].Color);
                }
            }

            for (int i = 0; i < info.ParticleList.Count; i++)
            {
                Transform child = TransformHelper.GetChild(socket, info.ParticleList[i].ObjectName);
                if (child != null && child.particleSystem != null)
                {
                    // Sets the start color, which applies to particles emitted from now on.
                    child.particleSystem.startColor = info.ParticleList[i].Color;
                }
            }
        }

        public override void Show()
        {
            if (m_effect != null)
                m_effect.SetActive(true);
        }

        public override void Hide()
        {
            if (m_effect != null)
                m_effect.SetActive(false);
        }
    }
}
