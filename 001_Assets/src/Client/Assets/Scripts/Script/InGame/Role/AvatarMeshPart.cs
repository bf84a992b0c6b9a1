/*
 * An avatar part for one gear mesh. On attach it may spawn a mesh prefab from a bundle onto a
 * named bone, and it hides or deletes named objects anywhere under the avatar root. AvatarMgr
 * builds these and attaches a gear's extra meshes as children of the first. Show and Hide fall
 * back to those children only when this part spawned nothing.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class AvatarMeshPart : AvatarPart
    {
        private GameObject m_mesh;
        private string m_boneNode;
        private string m_hiddenMesh;
        private string m_deleteMesh;
        private GameObject m_root;

        public AvatarMeshPart(string resFile, string boneNode, string hiddenMesh, string deleteMesh, GameObject root)
        {
            m_resFile = resFile;
            m_boneNode = boneNode;
            m_hiddenMesh = hiddenMesh;
            m_deleteMesh = deleteMesh;
            m_root = root;
        }

        public GameObject Mesh
        {
            get { return m_mesh; }
        }

        /// <summary>
        /// Same extraction as in AvatarEffectPart: the text after the last '/', minus its final six
        /// characters.
        /// </summary>
        private string GetAssetName(string ResName)
        {
            int lastindex = ResName.LastIndexOf('/');
            return ResName.Substring(lastindex + 1, ResName.Length - lastindex - 7);
        }

        /// <summary>
        /// Returns before base.AfterAttachParent when there is no root, so neither the base step
        /// nor anything below runs.
        /// </summary>
        public override void AfterAttachParent()
        {
            if(m_root == null)
            {
                return;
            }

            base.AfterAttachParent();

            // An empty resFile skips spawning. AvatarMgr builds such a part for gears without a
            // mesh list, so the part only hides or deletes objects.
            if (!string.IsNullOrEmpty(m_resFile))
            {
                m_mesh = (GameObject)GameObject.Instantiate(
                    ResMgr.instance.LoadResourceFromBundle(m_resFile, GetAssetName(m_resFile), false, typeof (GameObject)))
                         as GameObject;
                Transform socket = TransformHelper.GetChild(m_root.transform, m_boneNode);
                m_mesh.transform.parent = socket;
                TransformHelper.ResetTransform(m_mesh.transform);
            }

            if (m_hiddenMesh != null)
            {
                string[] strs = m_hiddenMesh.Split(new [] {','});
                for (int i = 0; i < strs.Length; i++)
                {
                    // Searched under m_root, the whole avatar, so a gear can hide objects
                    // belonging to the skeleton or to other gears.
                    Transform child = TransformHelper.GetChild(m_root.transform, strs[i]);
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
                    Transform child = TransformHelper.GetChild(m_root.transform, strs[i]);
                    if (child != null)
                    {
                        // Neither list is undone in BeforeDetachParent. Hidden objects stay
                        // inactive and deleted ones are gone after this part is removed.
                        GameObject.DestroyImmediate(child.gameObject);
                    }
                }
            }
        }

        public override void BeforeDetachParent()
        {
            base.BeforeDetachParent();
            UnityEngine.Object.Destroy(m_mesh);
            m_mesh = null;
        }

        /// <summary>
        /// When a mesh was spawned, only it is toggled and child parts are left as they are.
        /// Without one, the call is forwarded to each child part.
        /// </summary>
        public override void Show()
        {
            if (m_mesh != null)
            {
                m_mesh.SetActive(true);
            }
            else
            {
                for (int i = 0; i < m_children.Count; i++)
                {
                    m_children[i].Show();
                }
            }
        }

        public override void Hide()
        {
            if (m_mesh != null)
            {
                m_mesh.SetActive(false);
            }
            else
            {
                for (int i = 0; i < m_children.Count; i++)
                {
                    m_children[i].Hide();
                }
            }
        }
    }
}
