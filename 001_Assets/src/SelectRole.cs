/*
 * SelectRole drives one role model in the role scene as a state machine over RoleShowState. Each
 * state change applies that state's rotation, scale and animation from the show config and queues
 * the state's event times. Update then fires each event once its time has passed. A turn moves the
 * model toward a target position. A selected role enters Selecting when it arrives, and Selecting
 * and Unselecting end in Selected or Unselect once their animation and events are done. Without a
 * show config, states still change but nothing is shown. Release drops the pick handlers and
 * destroys spawned effects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 创建角色场景中的一个职业角色：点选、转到前面、按角色表演表（RoleShowTable）播放各状态的动画与事件
    /// </summary>
    public class SelectRole : MonoBehaviour
    {
        #region 表演事件
        /// <summary>
        /// 角色状态表演中某一时刻的事件
        /// </summary>
        public abstract class RoleShowEvent
        {
            /// <summary>
            /// Reads the event's own settings from its XML element.
            /// </summary>
            public abstract void ReadData(XmlElement element);

            //需要预先加载的资源
            public virtual void GetResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
            {
            }

            //资源加载完成后的准备
            public virtual void InitResource()
            {
            }

            /// <summary>
            /// Runs once when the state's elapsed time reaches this event's key; kRole is the role
            /// playing the state.
            /// </summary>
            public abstract void Execute(SelectRole kRole);

            /// <summary>
            /// SelectRole.Release calls this for every event of every state.
            /// </summary>
            public virtual void Release()
            {
            }
        }

        /// <summary>
        /// 播放声音 &lt;Wave Name="..."/&gt;
        /// </summary>
        public class RoleShowEventPalySound : RoleShowEvent
        {
            private string m_sSoundName;

            public override void ReadData(XmlElement element)
            {
                m_sSoundName = element.GetAttribute("Name");
            }

            public override void Execute(SelectRole kRole)
            {
                SoundManager.instance.PlaySoundEffect(m_sSoundName);
            }
        }

        /// <summary>
        /// 播放特效 &lt;Effect Path="..." Node="挂点" LifeTime="秒"/&gt;
        /// </summary>
        public class RoleShowEventPalyEffect : RoleShowEvent
        {
            private string m_sEffectPath;
            private string m_sNodeName;
            private float m_fLifeTime;
            private UnityEngine.Object m_kEffectPrefab;
            private List<GameObject> m_kEffectList = new List<GameObject>();

            public override void ReadData(XmlElement element)
            {
                m_sEffectPath = element.GetAttribute("Path");
                m_sNodeName = element.GetAttribute("Node");
                string sLifeTime = element.GetAttribute("LifeTime");
                // An empty LifeTime means 0, so spawned effects live until Release; a non-numeric
                // value makes float.Parse throw.
                m_fLifeTime = string.IsNullOrEmpty(sLifeTime) ? 0f : float.Parse(sLifeTime);
            }

            public override void GetResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
            {
                // Registers the path for the precache step; when several events use the same path,
                // only one entry is kept.
                kPrecacheResourceTable[m_sEffectPath] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
            }

            public override void InitResource()
            {
                // Runs after precaching; the result is the template that Execute clones.
                m_kEffectPrefab = EffectManager.instance.InstantiateEffect(m_sEffectPath, false);
            }

            public override void Execute(SelectRole kRole)
            {
                // Does nothing when InitResource never ran or produced no template.
                if (m_kEffectPrefab == null)
                {
                    return;
                }
                // The as cast gives null when the template is not a GameObject, and that case is
                // skipped.
                GameObject kEffect = UnityEngine.Object.Instantiate(m_kEffectPrefab) as GameObject;
                if (kEffect == null)
                {
                    return;
                }
                // An empty or unfound node name attaches the effect to the role's own transform.
                Transform kNode = string.IsNullOrEmpty(m_sNodeName) ? null : TransformHelper.GetNode(kRole.transform, m_sNodeName);
                kEffect.transform.parent = kNode != null ? kNode : kRole.transform;
                kEffect.transform.localPosition = Vector3.zero;
                kEffect.transform.localRotation = Quaternion.identity;
                // NGUITools.SetLayer gives the effect and all its children the role's layer.
                NGUITools.SetLayer(kEffect, kRole.gameObject.layer);
                kEffect.SetActive(true);
                if (m_fLifeTime > 0f)
                {
                    // Timed effects destroy themselves but stay in the list; Release skips entries
                    // that Unity reports as destroyed.
                    UnityEngine.Object.Destroy(kEffect, m_fLifeTime);
                }
                m_kEffectList.Add(kEffect);
            }

            public override void Release()
            {
                for (int i = 0; i < m_kEffectList.Count; i++)
                {
                    if (m_kEffectList[i] != null)
                    {
                        UnityEngine.Object.Destroy(m_kEffectList[i]);
                    }
                }
                m_kEffectList.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Lerp factor per second: each frame covers deltaTime times 4 of the remaining distance,
        /// about 6.7% at 60 fps, so the approach slows near the target.
        /// </summary>
        private const float TURN_SPEED = 4f;

        private EntityTemplate m_kEntityTemplate;
        private PlayerType m_ePlayerType;
        private RoleShowConfig m_kShowConfig;
        private RoleShowState m_eState = RoleShowState.Unselect;
        private bool m_bSelected = false;
        private bool m_bTurning = false;
        private Vector3 m_vTurnTarget;
        private float m_fStateTime = 0f;
        /// <summary>
        /// Event times of the current state not yet fired. UpdateStateShow checks only the front
        /// entry, so times fire in the order MapEvent lists its keys.
        /// </summary>
        private List<float> m_kPendingEventTime = new List<float>();

        //点选该角色
        public event Action<SelectRole> OnPickRole;

        public void SetEntityTemplate(EntityTemplate kEntityTemplate)
        {
            m_kEntityTemplate = kEntityTemplate;
        }

        public void SetPlayerType(PlayerType ePlayerType)
        {
            m_ePlayerType = ePlayerType;
        }

        public void SetShowConfig(RoleShowConfig kShowConfig)
        {
            m_kShowConfig = kShowConfig;
        }

        /// <summary>
        /// 场景显示时：回到未选中状态
        /// </summary>
        public void InitRoleData()
        {
            // Selection and turning are cleared before the state change, so a turn in progress
            // cannot start a Selecting show afterwards.
            m_bSelected = false;
            m_bTurning = false;
            ChangeState(RoleShowState.Unselect);
        }

        public void Select()
        {
            // Only sets the flag; Selecting starts when a turn ends in Update, or when OnTurnEnd
            // is called directly.
            m_bSelected = true;
        }

        public void Unselect()
        {
            m_bSelected = false;
            // Starts the Unselecting show at once, without waiting for a turn.
            ChangeState(RoleShowState.Unselecting);
        }

        /// <summary>
        /// 转到位置后进入的状态（选中的角色转到前面后开始选中表演）
        /// </summary>
        public void OnTurnEnd(RoleShowState eState)
        {
            ChangeState(eState);
        }

        /// <summary>
        /// 切换角色时转到的位置
        /// </summary>
        public void SetTurnData(Vector3 vTarget)
        {
            m_vTurnTarget = vTarget;
            // Update moves the role toward vTarget each frame until it is within 0.01, then snaps
            // it there.
            m_bTurning = true;
        }

        /// <summary>
        /// 转动和状态表演结束后才能再选
        /// </summary>
        public bool IsSelectable()
        {
            // For example, a role that is mid-turn, or is in Selecting or Unselecting, returns
            // false.
            return !m_bTurning && (m_eState == RoleShowState.Unselect || m_eState == RoleShowState.Selected);
        }

        public void Release()
        {
            // Clearing the handlers means later clicks on this role notify no one.
            OnPickRole = null;
            if (m_kShowConfig == null)
            {
                return;
            }
            // Releases every event of every state, not only the current one, so all effects
            // spawned by those events are destroyed.
            foreach (KeyValuePair<RoleShowState, ShowStateConfig> state in m_kShowConfig.MapRoleConfig)
            {
                foreach (KeyValuePair<float, List<RoleShowEvent>> events in state.Value.MapEvent)
                {
                    for (int i = 0; i < events.Value.Count; ++i)
                    {
                        events.Value[i].Release();
                    }
                }
            }
        }

        /// <summary>
        /// On a click, notifies the pick handlers with this role.
        /// </summary>
        void OnClick()
        {
            if (OnPickRole != null)
            {
                OnPickRole(this);
            }
        }

        void Update()
        {
            if (m_bTurning)
            {
                // Moves a fraction of the remaining distance each frame, so the role never lands
                // exactly on the target by itself.
                transform.localPosition = Vector3.Lerp(transform.localPosition, m_vTurnTarget, Time.deltaTime * TURN_SPEED);
                if (Vector3.Distance(transform.localPosition, m_vTurnTarget) < 0.01f)
                {
                    // The snap ends the approach, which would otherwise continue forever.
                    transform.localPosition = m_vTurnTarget;
                    m_bTurning = false;
                    // A role that is not selected just stops; only a selected role starts its
                    // Selecting show.
                    if (m_bSelected)
                    {
                        OnTurnEnd(RoleShowState.Selecting);
                    }
                }
            }

            // Runs every frame, turning or not, so the current state's events keep firing.
            UpdateStateShow();
        }

        private ShowStateConfig GetStateConfig(RoleShowState eState)
        {
            ShowStateConfig kConfig = null;
            if (m_kShowConfig != null)
            {
                m_kShowConfig.MapRoleConfig.TryGetValue(eState, out kConfig);
            }
            return kConfig;
        }

        private void ChangeState(RoleShowState eState)
        {
            m_eState = eState;
            m_fStateTime = 0f;
            // Events from the previous state that have not fired yet are dropped.
            m_kPendingEventTime.Clear();

            ShowStateConfig kConfig = GetStateConfig(eState);
            if (kConfig == null)
            {
                return;
            }
            // Each state sets an absolute rotation; a zero Zoom keeps the current scale.
            transform.localEulerAngles = kConfig.Rotation;
            if (kConfig.Zoom != Vector3.zero)
            {
                transform.localScale = kConfig.Zoom;
            }
            if (kConfig.MapEvent != null)
            {
                // The event keys are copied in the order the dictionary lists them.
                m_kPendingEventTime.AddRange(kConfig.MapEvent.Keys);
            }

            Animation kAnimation = GetComponentInChildren<Animation>();
            if (kAnimation != null && !string.IsNullOrEmpty(kConfig.AnimName))
            {
                // When the Animation has no clip with this name, the indexer returns null and this
                // line throws.
                kAnimation[kConfig.AnimName].wrapMode = kConfig.AnimMode;
                kAnimation.Play(kConfig.AnimName);
            }
        }

        private void UpdateStateShow()
        {
            ShowStateConfig kConfig = GetStateConfig(m_eState);
            if (kConfig == null)
            {
                return;
            }

            //到时间的表演事件
            m_fStateTime += Time.deltaTime;
            // m_fStateTime counts seconds since the state began; for example, keys 0.5 and 1.2 at
            // time 0.6 fire only 0.5 this frame.
            while (m_kPendingEventTime.Count > 0 && m_kPendingEventTime[0] <= m_fStateTime)
            {
                // All events sharing one time run together, in list order.
                List<RoleShowEvent> aEvent = kConfig.MapEvent[m_kPendingEventTime[0]];
                m_kPendingEventTime.RemoveAt(0);
                for (int i = 0; i < aEvent.Count; ++i)
                {
                    aEvent[i].Execute(this);
                }
            }

            //过渡状态的动画播完后进入稳定状态
            if (m_eState == RoleShowState.Selecting || m_eState == RoleShowState.Unselecting)
            {
                Animation kAnimation = GetComponentInChildren<Animation>();
                // With no Animation or no AnimName, the state counts as not playing, so it ends as
                // soon as its events have fired.
                bool bPlaying = kAnimation != null && !string.IsNullOrEmpty(kConfig.AnimName) && kAnimation.IsPlaying(kConfig.AnimName);
                if (!bPlaying && m_kPendingEventTime.Count == 0)
                {
                    // Selecting leads to Selected and Unselecting to Unselect, and each starts
                    // that state's own show.
                    ChangeState(m_eState == RoleShowState.Selecting ? RoleShowState.Selected : RoleShowState.Unselect);
                }
            }
        }
    }
}
