/*
 * Builds and drives an ornament that follows the player at a configured offset from a mount point.
 * Init picks a config row by school type and godrank and loads the model and effect bundles
 * asynchronously. The load callback assembles a hidden template, clones it through
 * LoadGameObjectEnd and destroys the template. LoadGameObjectEnd scales the clone, sets up an
 * optional point light and enters Idle, then notifies the player's OrnamentMgr one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class YuanShenOrnament : Ornament
    {
        float m_fVelocity;

        /// <summary>
        /// Null until LoadGameObjectEnd finds a light on the model; the three setters below do
        /// nothing while it is null.
        /// </summary>
        private Light m_kActorLight = null;                         /**< 角色自身点光源组件 */
        public Color ActorPointLightColor
        {
            set
            {
                if (m_kActorLight)
                {
                    m_kActorLight.color = value;
                }
            }
        }

        public int ActorPointLightRange
        {
            set
            {
                if (m_kActorLight)
                {
                    m_kActorLight.range = (float)value;
                }
            }
        }

        public float ActorPointLightIntensity
        {
            set
            {
                if (m_kActorLight)
                {
                    m_kActorLight.intensity = value;
                }
            }
        }

        OrnamentTables.OrnamentYuanShenConfig m_OrnamentConfig;

        public YuanShenOrnament ()
        {
        }

        public float Velocity
        {
            get
            {
                return m_fVelocity;
            }
            set
            {
                m_fVelocity = value;
            }
        }

        /// <summary>
        /// Mirrors the x offset by facing and adds y and z unchanged. Example: mount x 10 with
        /// Offset.x 0.5 gives 9.5 facing Left and 10.5 otherwise.
        /// </summary>
        public override Vector3 GetMountPointPosition ()
        {
            float x = MountPoint.position.x;

            if (Ornament.OrnamentDirections.Left == Directions)
                x -= m_OrnamentConfig.Offset.x;
            else
                x += m_OrnamentConfig.Offset.x;

            return new Vector3 (x, MountPoint.position.y + m_OrnamentConfig.Offset.y,
                                MountPoint.position.z + m_OrnamentConfig.Offset.z);
        }

        public bool CheckResExist (List<string> resList)
        {
            return true;
        }

        /// <summary>
        /// Keeps the text after the last '/' minus its final six characters, so "x/modelABCDEF"
        /// gives Substring(2, 5) = "model". Without a slash the whole name minus six characters is
        /// used. Fewer than six characters after the slash makes the length negative, and Substring
        /// throws.
        /// </summary>
        private string GetAssetName (string ResName)
        {
            int lastForwardPos = ResName.LastIndexOf ('/');
            return ResName.Substring (lastForwardPos + 1, ResName.Length - lastForwardPos - 7);
        }

        public override void Init (Player player)
        {
            base.Init (player);

            // States are registered now, but this class first enters one in LoadGameObjectEnd,
            // after the model exists.
            IOrnamentFSM.AddState ((int)OrnamentFSM.OrnamentState.Idle, new OrnamentIdleState (), this);
            IOrnamentFSM.AddState ((int)OrnamentFSM.OrnamentState.Move, new OrnamentMoveState (), this);

            // Set before loading because LoadGameObjectEnd places the model at the mount point.
            RefreshMountPoint ();

            if (null != gameObject)
            {
                MonoBehaviour.DestroyImmediate (gameObject);
            }
            gameObject = null;

            OrnamentTables ornamentTable = Singleton<DataTableMgr>.Instance.GetDataTable<OrnamentTables> (DataTableName.ORNAMENT_TABLE);
            uint godRank = player.Data.GetAttribute ("godrank").AttributeValue.AsUInt ();
            // godrank is unsigned, so this only catches 0, which is looked up as rank 1.
            if (godRank <= 0)
            {
                godRank = 1;
            }

            PlayerType type = (PlayerType)player.Data.GetAttribute ("schooltype").AttributeValue.AsUInt ();
            m_OrnamentConfig = ornamentTable.GetOrnamentYuanShen (type, godRank);

            // The model is always loaded. Effects with empty names are skipped here and again when
            // they are attached in the callback, so both loops cover the same effects.
            List<string> resList = new List<string> ();
            resList.Add (m_OrnamentConfig.ModelName);
            for (int i = 0; i < m_OrnamentConfig.EffectsList.Count; i++)
            {
                if (string.IsNullOrEmpty (m_OrnamentConfig.EffectsList [i].EffectName))
                    continue;

                resList.Add (m_OrnamentConfig.EffectsList [i].EffectName);
            }

            string[] tempArr = new string[resList.Count];
            resList.CopyTo (tempArr, 0);
            // Runs once the bundles are loaded and unloads them at its end, after the clone has
            // been made.
            ResMgr.instance.StartLoadBundleList (tempArr, delegate 
            {
                Transform effect = ((GameClient.Instance)).transform.Find ("Effect");

                GameObject template = null;
      
                template = UnityEngine.Object.Instantiate (ResMgr.instance.LoadResourceFromBundle (m_OrnamentConfig.ModelName,
               	        GetAssetName (m_OrnamentConfig.ModelName), false, typeof (UnityEngine.Object))) as GameObject;
                template.name = "YuanShenTemplate";
                template.SetActive (false);

                // The template stays inactive, parked at z -200 under "Effect", while effects are
                // attached to it.
                template.transform.position = new Vector3 (0, 0, -200);
                template.transform.parent = effect;

                for (int i = 0; i < m_OrnamentConfig.EffectsList.Count; i++)
                {
                    if (string.IsNullOrEmpty (m_OrnamentConfig.EffectsList [i].EffectName))
                        continue;

                    // Each effect hangs from its configured hook node, falling back to "Bip01"
                    // when that node is absent.
                    Transform hookNode = TransformHelper.GetNode (template.transform, m_OrnamentConfig.EffectsList [i].HookPointName);
                    if (null == hookNode)
                        hookNode = TransformHelper.GetNode(template.transform, "Bip01");

                    UnityEngine.Object res = null;
                    res = ResMgr.instance.LoadResourceFromBundle (m_OrnamentConfig.EffectsList [i].EffectName,
                              GetAssetName (m_OrnamentConfig.EffectsList [i].EffectName), false, typeof (UnityEngine.Object));
                    GameObject obj = (GameObject)GameObject.Instantiate (res);
                    obj.name = "OrnamentEffect";
                    obj.SetActive (true);
                    obj.transform.parent = hookNode;
                }

                // The clone carries the attached effects, so the template can be destroyed right
                // afterward.
                LoadGameObjectEnd (template);
                GameObject.DestroyObject (template);

                ResMgr.instance.UnLoadBundleList(tempArr, false);
            });
            
        }

        /// <summary>
        /// Multiplies each scale axis by the config Scale but particle start size and speed by
        /// Scale.x only. Example: localScale (1,1,1) with Scale (2,2,2) becomes (2,2,2), and a
        /// startSize of 0.5 becomes 1.
        /// </summary>
        void LoadGameObjectEnd (GameObject template)
        {
            Transform effect = ((GameClient.Instance)).transform.Find ("Effect");
            gameObject = UnityEngine.Object.Instantiate (template) as GameObject;
            gameObject.transform.parent = effect;
            gameObject.transform.position = new Vector3 (GetMountPointPosition ().x, GetMountPointPosition ().y,
                GetMountPointPosition ().z);
            float x = gameObject.transform.localScale.x * m_OrnamentConfig.Scale.x;
            float y = gameObject.transform.localScale.y * m_OrnamentConfig.Scale.y;
            float z = gameObject.transform.localScale.z * m_OrnamentConfig.Scale.z;
            gameObject.transform.localScale = new Vector3 (x, y, z);

            List<ParticleSystem> particleSystems = new List<ParticleSystem> ();

            TransformHelper.GetComponentsInChildren<ParticleSystem> (gameObject.transform, ref particleSystems);

            for (int i = 0; i < particleSystems.Count; i++)
            {
                particleSystems [i].startSize *= m_OrnamentConfig.Scale.x;
                particleSystems [i].startSpeed *= m_OrnamentConfig.Scale.x;
            }

            if (!string.IsNullOrEmpty (m_OrnamentConfig.LightName))
            {
                Transform lightNode = TransformHelper.GetNode (gameObject.transform, m_OrnamentConfig.LightName);
                if (null != lightNode)
                {
                    m_kActorLight = TransformHelper.GetNode (gameObject.transform, m_OrnamentConfig.LightName).gameObject.GetComponent<Light> ();
                    if (m_kActorLight)
                    {
                        m_kActorLight.type = LightType.Point;
                        m_kActorLight.color = Color.white;
                        m_kActorLight.renderMode = LightRenderMode.ForceVertex;
                        m_kActorLight.range = 16;
                        m_kActorLight.intensity = 1.2f;
                        m_kActorLight.cullingMask = 1024;
                        m_kActorLight.cullingMask |= 1;

                        ActorPointLightColor = (GameClient.Instance.SelfPlayer.p_kEntityObject as PlayerObject).ActorPointLightColor;
                        ActorPointLightRange = (GameClient.Instance.SelfPlayer.p_kEntityObject as PlayerObject).ActorPointLightRange;
                        ActorPointLightIntensity = (GameClient.Instance.SelfPlayer.p_kEntityObject as PlayerObject).ActorPointLightIntensity;
                        // When the system light setting is off, the light's object is deactivated
                        // rather than removed, so the setters can still change it.
                        if (!Singleton<GameSetting>.Instance.SysLight)
                            m_kActorLight.gameObject.SetActive (false);
                    }
                }
            }
            NGUITools.SetLayer (gameObject, 9);
            gameObject.SetActive (true);
            IOrnamentFSM.GotoState ((int)OrnamentFSM.OrnamentState.Idle);

            // The coroutine yields once, so the finish notice runs on the next frame instead of
            // inside the load callback.
            GameClient.Instance.StartCoroutine(PostYuanShenLoadFinished());
        }

        IEnumerator PostYuanShenLoadFinished()
        {
            yield return null;

            OwnPlayer.IOrnamentMgr.OnYuanShenLoadFinished();
        }

        /// <summary>
        /// Prefers the owner's p_kFengMoPing transform and falls back to the entity's root
        /// transform when that is null.
        /// </summary>
        public override void RefreshMountPoint()
        {
            Transform newNula = OwnPlayer.p_kEntityObject.p_kFengMoPing;
            if (null == newNula)
            {
                newNula = OwnPlayer.p_kEntityObject.gameObject().transform;
            }
            MountPoint = newNula;
        }

        public override void Update ()
        {
            base.Update ();

            if (IOrnamentFSM.CUR_STATE != null)
            {
                IOrnamentFSM.CUR_STATE.Tick (BtDateTime.DeltaTime);
            }
        }

        public override void Release ()
        {
            base.Release ();

            MonoBehaviour.DestroyImmediate (gameObject);
        }
    }
}
