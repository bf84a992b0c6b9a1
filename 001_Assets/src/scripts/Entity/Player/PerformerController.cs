/*
 * Drives a Performer's movement and animation sequences. Movement requests check buffs and the
 * object's behave state for MOVE or OFFSET, then start the "move" sequence and move the
 * MovableEntity; arrival falls back to "idle". The last move direction is remembered so
 * MoveInDirection is replayed when buffs lift or a non-move sequence ends. Buff add and remove
 * events feed OnAbleControlChange, which also stuns AI or auto controllers. Skill input goes
 * through TriggerBeat and ReleaseBeat by operate type, and MoveToEntity can walk to a teleport
 * gate and finish after the next scene-ready event.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    using System;
    using UnityEngine;
    public class PerformerController:IDisposable
    {
        private const float ENTITY_PLACE_INSIDE_SCENE_OFFSET = 0.2f; // 离场景边界的距离

        Performer m_kPerformer;
        /// <summary>
        /// Last direction given to MoveInDirection; zero means not moving. Idle, InitializeSequence
        /// and PerformWinningPose reset it, and a non-zero value makes control or sequence changes
        /// resume movement.
        /// </summary>
        Vector3 m_kDirection = Vector3.zero;
        /// <summary>
        /// Set only through p_bNeedInitializeSequence and never cleared here, so while true the
        /// idle setup reruns on every generation or begin-scene event.
        /// </summary>
        bool m_bNeedInitializeSequence; // 构造时考虑实体可能没有生成，或则尚未加到场景中。所以到那时候再做。

        public PerformerController(Performer kPerformer)
        {
            m_kPerformer = kPerformer;
            EventCenter.Instance.m_dSceneReadyEvent += OnSceneReady;
            // Adding or removing any buff re-evaluates controllability, whatever the buff is.
            m_kPerformer.p_kEventCenter.m_dAddBuff += OnAbleControlChange;
            m_kPerformer.p_kEventCenter.m_dRemoveBuff += OnAbleControlChange;
        }

        public bool p_bNeedInitializeSequence
        {
            set
            {
                m_bNeedInitializeSequence = value;
            }
        }
        
        /// <summary>
        /// Returns true when Data is not ActorData, so entities without a buff system count as
        /// controllable.
        /// </summary>
        public bool BeAbleControl()
        {
            var kActorData = m_kPerformer.Data as ActorData;
            if (kActorData != null)
            {
                bool b = kActorData.p_kBuffSystem.BeAbleControl();
                return b;
            }
            return true;
        }
        
        /// <summary>
        /// Runs on every buff add or remove, even when nothing changed. When control is lost, a
        /// pending continue request is cancelled; when control is held, a non-zero direction
        /// restarts movement.
        /// </summary>
        public void OnAbleControlChange()
        {
            bool bAble = BeAbleControl();
            if (!bAble)
            {
                p_bRequestingTriggerAfterSequence = false;
            }
            else
            {
                // 从不能控制变为可以控制。
                if (m_kDirection != Vector3.zero)
                {// 说明玩家是在移动
                    MoveInDirection(m_kDirection);
                }
            }
            // The stun flag mirrors controllability on every call, whether set or cleared.
            m_kPerformer.m_bInStunState = !bAble;
            if (!bAble)
            {
                // The AI controller takes priority; a Player's AutoCtrl is stunned only when no AI
                // controller exists.
                MovableEntity kMovableEntity = m_kPerformer as MovableEntity;
                if (kMovableEntity != null)
                {
                    if (kMovableEntity.AICONTROLLER != null)
                    {
                        AIStunCommand cmd = new AIStunCommand();
                        cmd.duration = 1024f;
                        kMovableEntity.AICONTROLLER.HandleAICommand(cmd);
                    }
                    else
                    {
                        if (kMovableEntity is Player && ((Player)kMovableEntity).AutoCtrl != null)
                        {
                            AutoStunCommand cmd = new AutoStunCommand();
                            cmd.duration = 1024f;
                            ((Player)kMovableEntity).AutoCtrl.HandleAutoCommand(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called from Performer.OnAfterGenerateEntityObject; with OnSceneReady this covers both
        /// orders of object creation and scene entry.
        /// </summary>
        public void OnAfterGenerateEntityObject()
        {
            if (m_bNeedInitializeSequence)
            {
                InitializeSequence();
            }
        }

        void OnSceneReady(bool bBeginScene)
        {// 比如出生点
            // Only begin-scene notifications count; other scene-ready events are ignored.
            if (bBeginScene && m_bNeedInitializeSequence)
            {
                InitializeSequence();
            }
        }

        /// <summary>
        /// Clears the remembered direction so a later sequence change does not restart movement,
        /// then stops the entity and plays "idle" without the IDLE check that Idle() makes.
        /// </summary>
        void InitializeSequence()
        {
            m_kDirection = Vector3.zero;
            MovableEntity kMovableEntity = m_kPerformer as MovableEntity;
            if (kMovableEntity != null)
            {
                kMovableEntity.Idle();
            }
            PerformSequence("idle");
        }

        public virtual void Dispose()
        {
            EventCenter.Instance.m_dSceneReadyEvent -= OnSceneReady;
        }

        /// <summary>
        /// Chains through the object with no null check. Callers read it only after BeAbleBehave
        /// returned true, which needs a non-null object.
        /// </summary>
        string p_sCurrentSequenceName
        {
            get
            {
                return m_kPerformer.p_kPerformerObject.p_sCurrentSequenceName;
            }
        }

        /// <summary>
        /// Buff control is checked first; with control, the object's own state decides, and a
        /// missing object gives false.
        /// </summary>
        public bool BeAbleBehave(BehaveStateType eAbleBehaveStateType)
        {
            bool bAbleControl = BeAbleControl();
            if (!bAbleControl)
            {
                return false;
            }
            if (m_kPerformer.p_kPerformerObject != null)
            {
                bool b = m_kPerformer.p_kPerformerObject.BeAbleBehave(eAbleBehaveStateType);
                return b;
            }
            return false;
        }
        
        /// <summary>
        /// Does nothing without an object and always starts the sequence at time rate 0.
        /// </summary>
        public void PerformSequence(string sSequence)
        {
            if (m_kPerformer.p_kPerformerObject != null)
            {
                m_kPerformer.p_kPerformerObject.PerformSequence(sSequence, 0);
            }
        }

        /// <summary>
        /// Stops movement and any playing voice before the win sequence, without checking buffs or
        /// behave state.
        /// </summary>
        public void PerformWinningPose()
        {
            m_kDirection = Vector3.zero;
            MovableEntity kMovableEntity = m_kPerformer as MovableEntity;
            if (kMovableEntity!= null)
            {
                kMovableEntity.Idle();
            }
            SoundManager.instance.StopLastVoice();
			PerformSequence("sq_win");
		}

        // 新增参数，目前用于保存角色方向。
        public void MoveInDirection(Vector3 kDirection)
        {
            // Only the sequence switch needs MOVE. The direction is stored either way, so a
            // blocked request is remembered and replayed when control returns.
            if (BeAbleBehave(BehaveStateType.MOVE))
            {
                if (p_sCurrentSequenceName != "move")
                {
                    PerformSequence("move");
                }
            }
            m_kDirection = kDirection;
            MovableEntity kMovableEntity = m_kPerformer as MovableEntity;
            if (kMovableEntity != null)
            {
                // The entity also moves when only OFFSET is allowed, in which case the current
                // sequence keeps playing; if neither is allowed the entity is stopped.
                if (BeAbleBehave(BehaveStateType.MOVE)|| BeAbleBehave(BehaveStateType.OFFSET))
                {
                    kMovableEntity.MoveToDirection(kDirection);
                    // OnMove is raised only when a move is actually issued.
                    m_kPerformer.p_kEventCenter.OnMove();
                }
                else
                {
                    kMovableEntity.Idle();
                }
            }
        }

        /// <summary>
        /// Unlike MoveInDirection, this leaves m_kDirection unchanged, so sequence changes do not
        /// replay this move.
        /// </summary>
        public void MoveToPlace(Vector3 kPlace, Action dAfterMoveToTargetDelegate = null)
        {
            if (BeAbleBehave(BehaveStateType.MOVE))
            {
                if (p_sCurrentSequenceName != "move")
                {
                    PerformSequence("move");
                }
            }
            MovableEntity kMovableEntity = m_kPerformer as MovableEntity;
            if (kMovableEntity != null)
            {
                if (BeAbleBehave(BehaveStateType.MOVE)|| BeAbleBehave(BehaveStateType.OFFSET))
                {
                    kMovableEntity.MoveToPlace(kPlace, delegate()
                    {
                        // On arrival "idle" plays only if IDLE is allowed at that moment; the
                        // caller's callback runs either way.
                        if (BeAbleBehave(BehaveStateType.IDLE))
                        {
                            PerformSequence("idle");
                        }
                        if (dAfterMoveToTargetDelegate != null)
                        {
                            dAfterMoveToTargetDelegate();
                        }
                    });
                }
                else
                {
                    kMovableEntity.Idle();
                }
            }
        }

        /// <summary>
        /// Skips every buff and behave check: it plays "move", moves, and plays "idle" on arrival
        /// regardless of state.
        /// </summary>
        public void MoveToPlaceTermless(Vector3 kPlace, Action dAfterMoveToTargetDelegate = null)
        {
            PerformSequence("move");
            MovableEntity kMovableEntity = m_kPerformer as MovableEntity;
            if (kMovableEntity != null)
            {
                kMovableEntity.MoveToPlace(kPlace, delegate()
                {
                    PerformSequence("idle");
                    if (dAfterMoveToTargetDelegate != null)
                    {
                        dAfterMoveToTargetDelegate();
                    }
                });
            }
        }

        /// <summary>
        /// The direction is cleared first so no later sequence change resumes movement; "idle" is
        /// replayed only if allowed and not already playing.
        /// </summary>
        public void Idle()
        {
            m_kDirection = Vector3.zero;
            MovableEntity kMovableEntity = m_kPerformer as MovableEntity;
            if (kMovableEntity != null)
            {
                kMovableEntity.Idle();
            }
            if (BeAbleBehave(BehaveStateType.IDLE)&& p_sCurrentSequenceName != "idle")
            {
                PerformSequence("idle");
            }
        }

        /// <summary>
        /// Reads and writes go straight to the performer's object, which must exist.
        /// </summary>
        public bool p_bRequestingTriggerAfterSequence
        {
            get
            {
                return m_kPerformer.p_kPerformerObject.p_bRequestingTriggerAfterSequence;
            }
            set
            {
                m_kPerformer.p_kPerformerObject.p_bRequestingTriggerAfterSequence = value;
            }
        }

		/// <summary>
		/// Beats only when both the behave state and the object allow the skill's operate type. A
		/// CONTINUE skill that cannot beat now asks the object to trigger after the current
		/// sequence. Any CONTINUE skill then sets the request flag, whether or not it beat. Returns
		/// false when the skill or the Attacker is missing or no beat happened, otherwise Beat's
		/// result.
		/// </summary>
		public bool TriggerBeat(uint uSkillID, uint uLevel)
        {
            bool b = false;
            SkillInfo kSkillInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(uSkillID);
            if (kSkillInfo == null)
            {
                return b;
            }
            BeatOperateType eOperateType = kSkillInfo.m_eOperateType;
            Attacker kAttacker = m_kPerformer as Attacker;
            if (kAttacker == null)
            {
                return b;
            }

            bool bAbleBehave = BeAbleBehave(BehaveStateType.BEAT);
            bool bAbleBeat = m_kPerformer.p_kPerformerObject.BeAbleBeat(eOperateType);
            if (bAbleBehave && bAbleBeat)
            {
                b = kAttacker.Beat(uSkillID, uLevel);
            }
            else if (eOperateType == BeatOperateType.CONTINUE)
            {
                m_kPerformer.p_kPerformerObject.RequestTriggerAfterSequence();
            }

            if (eOperateType == BeatOperateType.CONTINUE)
            {
                p_bRequestingTriggerAfterSequence = true;
            }
            return b;
        }

        /// <summary>
        /// Releasing a CONTINUE skill drops the pending trigger request. Releasing a PERSIST skill
        /// returns to "idle" only if it is the attacker's current skill, so releasing another key
        /// leaves the running skill alone.
        /// </summary>
        public bool ReleaseBeat(uint uSkillID)
        {
            bool b = false;
            SkillInfo kSkillInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(uSkillID);
            if (kSkillInfo == null)
            {
                return b;
            }
            BeatOperateType eOperateType = kSkillInfo.m_eOperateType;
            if (eOperateType == BeatOperateType.CONTINUE)
            {
                p_bRequestingTriggerAfterSequence = false;
            }
            else if (eOperateType == BeatOperateType.PERSIST)
            {
                Attacker kAttacker = m_kPerformer as Attacker;
                if (kAttacker == null)
                {
                    return b;
                }
                if (kAttacker.p_uSkillID == uSkillID)
                {
                    PerformSequence("idle");
                }
            }
            return b;
        }

        /// <summary>
        /// Silently does nothing when the target or its object is missing.
        /// </summary>
        public void MoveToEntity(Entity kEntity, Action dAfterMoveToTargetDelegate)
        {
            if (kEntity == null)
            {
                return;
            }
            if (kEntity.p_kEntityObject == null)
            {
                return;
            }
            Vector3 kPlace = kEntity.p_kEntityObject.p_kPlace;
            // The target place is pulled inside the scene by the edge margin before moving.
            kPlace = GameClient.Instance.p_kWorld.p_kScene.GetNearestPlaceInsideScene(kPlace, ENTITY_PLACE_INSIDE_SCENE_OFFSET);
            this.MoveToPlace(kPlace, dAfterMoveToTargetDelegate);
        }

        /// <summary>
        /// Holds the pending cross-scene continuation so it can be unsubscribed, either by itself
        /// after it runs or by ClearSceneReadyEvent.
        /// </summary>
        Action<bool> m_dSceneReady;
        public void ClearSceneReadyEvent() 
        {
            if (m_dSceneReady != null)
            {
                EventCenter.Instance.m_dSceneReadyEvent -= m_dSceneReady;
                m_dSceneReady = null;
            }
        }

        public void MoveToEntity(string sEntityTemplate, Action dAfterMoveToTargetDelegate, int nSceneID = int.MaxValue)
        {
            IdentityType kIdentityType = new IdentityType();
            kIdentityType.m_sEntityTemplate = sEntityTemplate;
            MoveToEntity(kIdentityType, dAfterMoveToTargetDelegate, nSceneID);
        }

        public void MoveToEntity(Type kEntityType, Action dAfterMoveToTargetDelegate, int nSceneID = int.MaxValue)
        {
            IdentityType kIdentityType = new IdentityType();
            kIdentityType.m_kEntityType = kEntityType;
            MoveToEntity(kIdentityType, dAfterMoveToTargetDelegate, nSceneID);
        }

        /// <summary>
        /// With the default nSceneID of int.MaxValue, the target counts as local when anything
        /// matches here. With an explicit ID, local means the world's scene ID equals it; for
        /// example, ID 5 while in scene 5 with no match does nothing. Otherwise the performer walks
        /// to the first teleport gate and the move finishes after the next scene-ready event.
        /// </summary>
        public void MoveToEntity(IdentityType kIdentityType, Action dAfterMoveToTargetDelegate, int nSceneID = int.MaxValue)
        {
            bool bQuerySceneEntity = false;
            List<Entity> kQueryEntityResultList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(kIdentityType);
            if (nSceneID == int.MaxValue)
            {
                bQuerySceneEntity = kQueryEntityResultList.Count > 0;
            }
            else
            {
                bQuerySceneEntity = GameClient.Instance.p_kWorld.p_nSceneID == nSceneID;
            }
            if (bQuerySceneEntity)
            {
                // Takes only the first match, in whatever order the finder returns.
                if (kQueryEntityResultList.Count > 0)
                {
                    Entity kEntity = kQueryEntityResultList[0];
                    this.MoveToEntity(kEntity, dAfterMoveToTargetDelegate);
                }
            }
            else
            {
                // With no gate in the scene the call does nothing.
                List<TeleGate> kGateList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntityExact<TeleGate>();
                if (kGateList.Count > 0)
                {
                    TeleGate kTeleGate = kGateList[0];
                    this.MoveToEntity(kTeleGate, null);
                    // Runs on any scene-ready event, ignoring its flag. It re-queries, and on a
                    // match moves the SelfPlayer's controller there and unsubscribes. With no
                    // match it stays subscribed and retries on the next event.
                    m_dSceneReady = delegate(bool b)
                    {
                        List<Entity> kQueryEntityResultList2 = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(kIdentityType);
                        if (kQueryEntityResultList2.Count == 0)
                        {
                            return;
                        }
                        Entity kEntity = kQueryEntityResultList2[0];
                        GameClient.Instance.SelfPlayer.p_kPerformerController.MoveToEntity(kEntity, dAfterMoveToTargetDelegate);
                        EventCenter.Instance.m_dSceneReadyEvent -= m_dSceneReady;
                        m_dSceneReady = null;
                    };
                    EventCenter.Instance.m_dSceneReadyEvent += m_dSceneReady;
                }
            }
        }

        /// <summary>
        /// Called by Performer with each new sequence; restarting movement here also stores the
        /// direction again.
        /// </summary>
        public void OnAbleBehaveStateChange(string sSequenceName)
        {
            if (m_kDirection != Vector3.zero)
            {// 说明玩家是在移动
                if (sSequenceName != "move")
                {// 插入了其他序列（如待机，受击），中断后停止移动。
                    MoveInDirection(m_kDirection);
                }
            }
        }
    }
}
