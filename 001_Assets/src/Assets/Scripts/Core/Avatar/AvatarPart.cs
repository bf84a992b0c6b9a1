/*
 * Builds avatars as a tree of parts. Attaching a part first removes it from any earlier parent,
 * links it both ways and then runs its AfterAttachParent hook. Detaching runs BeforeDetachParent,
 * which by default detaches the part's own children, and only then unlinks the part. The skeleton
 * part instantiates a GameObject from a bundle and strips the behaviours from named camera
 * children. The texture part, once attached, puts a material, colour and textures onto a renderer
 * found under a given root.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class AvatarPart
    {
        protected AvatarPart m_parent = null;
        protected string m_resFile;
        protected List<AvatarPart> m_children = new List<AvatarPart>();

        public AvatarPart()
        {
        }

        public AvatarPart Parent
        {
            get
            {
                return m_parent;
            }
            set
            {
                m_parent = value;
            }
        }

        public List<AvatarPart> Children
        {
            get { return m_children; }
            set { m_children = value; }
        }

        /// <summary>
        /// Re-attaching a part that already has a parent, even this same one, goes through
        /// DetachPart. Its children are therefore detached, and the part moves to the end of this
        /// list.
        /// </summary>
        public virtual void AttachPart(AvatarPart part)
        {
            if (null == part)
            {
                return;
            }

            if (null != part.Parent)
            {
                part.Parent.DetachPart(part);
            }

            m_children.Add(part);
            part.Parent = this;
            part.AfterAttachParent();
        }

        public virtual void DetachPart(AvatarPart part)
        {
            if (null == part) return;
            if (!m_children.Contains(part)) return;

            // The hook runs while the part is still linked, so an override can still reach its
            // parent.
            part.BeforeDetachParent();
            part.Parent = null;

            m_children.Remove(part);
        }


        public virtual void Detach()
        {
            if (null == Parent)
            {
                return;
            }
            Parent.DetachPart(this);
        }

        public virtual void AfterAttachParent()
        {
        }

        public virtual void BeforeDetachParent()
        {
            // Each DetachPart removes children[0], so the loop ends. Each child's own hook
            // detaches its children first, so a whole subtree is taken apart depth first.
            while (m_children.Count > 0)
            {
                DetachPart(m_children[0]);
            }
            m_children.Clear();
        }

        public virtual void SetColor(AvatarEffectColorInfo info)
        { }

        public virtual void Show()
        { }

        public virtual void Hide()
        { }
    }

    public class AvatarSkeletonPart : AvatarPart
    {
        private GameObject m_root;

        /// <summary>
        /// If the resource is missing, the error is logged and Root stays null. Otherwise the
        /// instance must have a first child, because GetChild(0) is called on it.
        /// </summary>
        public AvatarSkeletonPart(string resFile)
        {
            Object resource = ResMgr.instance.LoadResourceFromBundle(resFile, GetAssetName(resFile), false, typeof(GameObject));
            if (resource == null)
            {
                Debug.LogError(string.Format("创建Avatar时资源文件{0}不存在", resFile));
                return;
            }
            m_root = Object.Instantiate(resource) as GameObject;
            //摄像机脚本中会改变物体的初始位置，导致角色的子物体的位置偏移，临时在这里将摄像机脚本删除。
            Transform camera = m_root.transform.GetChild(0).FindChild("Camera");
            DeleteCamera(camera);
            camera = m_root.transform.GetChild(0).FindChild("Body_Camera");
            DeleteCamera(camera);
            camera = m_root.transform.GetChild(0).FindChild("Follow Camera");
            DeleteCamera(camera);
        }

        /// <summary>
        /// Takes the text after the last '/' minus its last six characters, e.g. "res/knight.bytes"
        /// gives "knight". With no '/', the whole string minus six characters is used, and fewer
        /// than six characters there throws.
        /// </summary>
        string GetAssetName(string ResName)
        {
            int last = ResName.LastIndexOf('/');
            return ResName.Substring(last + 1, ResName.Length - last - 7);
        }

        public GameObject Root
        {
            get
            {
                return m_root;
            }
        }

        /// <summary>
        /// Detaches the children before destroying the instance, then clears the reference so Root
        /// returns null afterwards.
        /// </summary>
        public void Destroy()
        {
            BeforeDetachParent();
            Object.Destroy(m_root);
            m_root = null;
        }

        private void DeleteCamera(Transform camera)
        {
            if (camera != null)
            {
                var comps = camera.GetComponents<Behaviour>();
                // Destroys from back to front with DestroyImmediate, so the behaviours are gone at
                // once rather than at the end of the frame.
                for (int i = comps.Length - 1; i >= 0; --i)
                {
                    Object.DestroyImmediate(comps[i]);
                }
            }
        }
    }

    public class AvatarTexturePart : AvatarPart
    {
        private AvatarMaterialInfo m_info;
        private Material m_material;
        private GameObject m_root;

        public AvatarTexturePart(AvatarMaterialInfo ami, GameObject root)
        {
            m_info = ami;
            m_root = root;
        }

        string GetAssetName(string ResName)
        {
            int last = ResName.LastIndexOf('/');
            return ResName.Substring(last + 1, ResName.Length - last - 7);
        }

        public override void AfterAttachParent()
        {
            base.AfterAttachParent();

            // If the mesh node is missing, nothing is applied. If the node has no renderer, it is
            // still left active.
            Transform T = TransformHelper.GetChild(m_root.transform, m_info.MeshNode);
            if (T == null)
            {
                return;
            }

            T.gameObject.SetActive(true);

            Renderer rd = T.GetComponent<Renderer>();
            if (rd == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(m_info.File))
            {
                Material mTemp = ResMgr.instance.LoadResourceFromBundle(m_info.File, GetAssetName(m_info.File), false, typeof(Material)) as Material;
                rd.material = mTemp;
            }
            // Reading rd.material gives the renderer its own material instance, so the colour and
            // textures below affect only this renderer.
            m_material = rd.material;


            // A default Color is all zeros, so an entry left at transparent black means no
            // illumination colour is set.
            if (m_info.Color != new Color())
            {
                rd.material.SetColor("_IlluminColor", m_info.Color);
            }

            // Each texture entry is loaded by its file and set on the shader property named by its
            // channel.
            if (m_info.TextureList != null)
            {
                for (int i = 0; i < m_info.TextureList.Count; ++i)
                {
                    Texture T2 = ResMgr.instance.LoadResourceFromBundle(
                        m_info.TextureList[i].File,
                        GetAssetName(m_info.TextureList[i].File),
                        false,
                        typeof(Texture)) as Texture;
                    rd.material.SetTexture(m_info.TextureList[i].ChannelName, T2);
                }
            }
        }

        public override void BeforeDetachParent()
        {
            base.BeforeDetachParent();
        }
    }

}
