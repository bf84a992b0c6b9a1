/*
 * Monster AI built on an AIFSM. The constructor looks up the named AIData, falling back to an
 * empty one with an error log, and registers every state with this controller as owner, starting
 * in decision. Tick, gated by activation and a living actor with a scene object, drops a vanished
 * target and drives the current state. DecisionLogic chooses a target, skill and command and sends
 * commands through HandleAICommand to the current state, which handles or re-routes them; states
 * read the target, skill and range back through the properties. The AICommand subclasses are typed
 * messages, each fixing its TYPE in its constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class AIController
    {
        //离目标点多远时需要移动过去
        private const float TOPLACE_RANGE = 0.5f;

        //AI状态机
        protected AIFSM m_kFSM = new AIFSM();

        //角色
        protected MovableEntity m_kActor;

        //AI策略
        protected AIData m_kAIData;

        //是否激活(未激活时不行动)
        protected bool m_bActive = false;

        //监护者(召唤出自己的实体), 没有敌人时跟随它
        protected Entity m_kSupervisor = null;

        //攻击目标
        protected Entity m_kTargetPlayer = null;

        /// <summary>
        /// uint.MaxValue until SelectSkill first succeeds; a failed selection leaves the previous
        /// skill and range in place.
        /// </summary>
        protected uint m_uSkillID = uint.MaxValue;
        /// <summary>
        /// Zero means no range has been chosen yet, and SKILLRANGE then reports a default.
        /// </summary>
        protected Vector3 m_kSkillRange = Vector3.zero;

        //怪物AI控制类实例
        public AIController(MovableEntity kActor, string sAIName)
        {
            m_kActor = kActor;

            // A missing table or entry leaves m_kAIData null, which the fallback below replaces so
            // states can read AI_TEMPLATE without null checks.
            AIDataTable kAIDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<AIDataTable>(DataTableName.AI_DATA_TABLE);
            if (kAIDataTable != null)
            {
                m_kAIData = kAIDataTable.GetAIData(sAIName);
            }
            if (m_kAIData == null)
            {
                Debug.LogError(string.Format("AI{0}未定义", sAIName));
                m_kAIData = new AIData();
            }

            // Virtual call from the constructor: an override runs before any subclass constructor
            // body, so it can't rely on fields that body sets.
            InitState();
        }

        //初始化状态
        protected virtual void InitState()
        {
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_DECISION, new AIDecisionState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_STAND, new AIStandState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_AROUND, new AIAroundState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_FOLLOW, new AIFollowState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_BEATEN, new AIPassiveState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_CHASE, new AIChaseState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_SKILL, new AIAttackState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_TOPLACE, new AIToPlaceState(), this);
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_STUN, new AIStunState(), this);
            // A plain AIStateBase serves as the dead state, adding no behaviour of its own.
            m_kFSM.AddState(AI_STATE_ID.AI_STATE_DEAD, new AIStateBase(), this);
            // Entered after registration, since GotoState ignores unknown IDs.
            m_kFSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
        }

        public void Tick(float fElaps)
        {
            // Inactive, dead or object-less actors skip both the target check and the state tick.
            if (!m_bActive || !m_kActor.p_bAlive || m_kActor.p_kEntityObject == null)
            {
                return;
            }

            //目标已消失或死亡
            if (m_kTargetPlayer != null && (m_kTargetPlayer.p_kEntityObject == null || !m_kTargetPlayer.p_bAlive))
            {
                m_kTargetPlayer = null;
                // Chase checks its target itself each tick; only standing is pushed back to
                // decision here.
                if (m_kFSM.CUR_STATE != null && m_kFSM.CUR_STATE.STATE == AI_STATE_ID.AI_STATE_STAND)
                {
                    m_kFSM.GotoState(AI_STATE_ID.AI_STATE_DECISION);
                }
            }

            m_kFSM.Tick(fElaps);
        }

        //交给当前状态处理AI指令
        public void HandleAICommand(AICommand kAiCommand)
        {
            if (m_kFSM.CUR_STATE != null)
            {
                m_kFSM.CUR_STATE.HandleAICommand(kAiCommand);
            }
        }

        //决策: 选择目标与技能, 发出相应的指令
        public virtual void DecisionLogic()
        {
            if (!m_kActor.p_bAlive || m_kActor.p_kEntityObject == null)
            {
                return;
            }
            //还在动作中
            if (!m_kActor.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
            {
                // While the actor can't move, it returns without changing the target.
                return;
            }

            // The nearest opposing entity replaces the previous target on every decision, or null
            // if there is none.
            m_kTargetPlayer = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryNearestOtherSideEntity(m_kActor);

            //活动怪物: 货物或没有敌人时走向目标点
            ActivityMonster kActivityMonster = m_kActor as ActivityMonster;
            if (kActivityMonster != null)
            {
                // Cargo only ever heads to its target position and never fights; other activity
                // monsters return there only when no enemy is found. Example: at 0.6 units away
                // the monster moves, at 0.5 or less it stays.
                bool bFarFromTarget = Vector3.Distance(kActivityMonster.p_kTargetPos, kActivityMonster.p_kEntityObject.p_kPlace) > TOPLACE_RANGE;
                if (kActivityMonster.p_eMonsterType == MonsterType.CARGO)
                {
                    if (bFarFromTarget)
                    {
                        HandleAICommand(new AIToPlaceCommand());
                    }
                    return;
                }
                if (m_kTargetPlayer == null && bFarFromTarget)
                {
                    HandleAICommand(new AIToPlaceCommand());
                    return;
                }
            }

            //没有敌人时跟随监护者
            if (m_kTargetPlayer == null)
            {
                // With no enemy and no living supervisor, nothing is commanded and the current
                // state carries on.
                if (m_kSupervisor != null && m_kSupervisor.p_bAlive && m_kSupervisor.p_kEntityObject != null)
                {
                    HandleAICommand(new AIFollowCommand());
                }
                return;
            }

            //没有可用技能时游走或站立
            if (!SelectSkill(false))
            {
                // Half the time the monster wanders, half the time it stands.
                if (AIHelp.RandomF() < 0.5f)
                {
                    HandleAICommand(new AIAroundCommand());
                }
                else
                {
                    HandleAICommand(new AIStandCommand());
                }
                return;
            }

            // In range, the skill is used right away; out of range, the monster chases first, and
            // chase turns into the same skill command once in range.
            if (AIHelp.IsNeedChase(m_kActor.p_kEntityObject.p_kPlace, m_kTargetPlayer.p_kEntityObject.p_kPlace, SKILLRANGE))
            {
                HandleAICommand(new AIChaseCommand());
            }
            else
            {
                HandleAICommand(new AISkillCommand(m_uSkillID));
            }
        }

        //BOSS站立时, 目标在范围内则立即发动非普通攻击的技能
        public bool TickBossDefendSkill()
        {
            // Returns whether a skill command was issued, so the caller knows if the boss acted;
            // non-boss actors always get false.
            Monster kMonster = m_kActor as Monster;
            if (kMonster == null || kMonster.p_eMonsterType != MonsterType.BOSS)
            {
                return false;
            }
            if (m_kTargetPlayer == null || m_kTargetPlayer.p_kEntityObject == null)
            {
                return false;
            }
            // Passing true skips common-position skills; a successful selection overwrites the
            // stored skill and range even when the range check below then returns false.
            if (!SelectSkill(true))
            {
                return false;
            }
            if (AIHelp.IsNeedChase(m_kActor.p_kEntityObject.p_kPlace, m_kTargetPlayer.p_kEntityObject.p_kPlace, SKILLRANGE))
            {
                return false;
            }
            HandleAICommand(new AISkillCommand(m_uSkillID));
            return true;
        }

        //在不在冷却中的技能里随机选择技能
        protected bool SelectSkill(bool bExceptCommonSkill)
        {
            MonsterData kMonsterData = m_kActor.Data as MonsterData;
            if (kMonsterData == null || kMonsterData.SkillSet == null)
            {
                return false;
            }

            // Candidates are every off-cooldown skill in the monster's skill set, minus
            // common-position skills when those are excluded.
            List<uint> aSkillID = new List<uint>();
            foreach (KeyValuePair<uint, Skill> kPair in kMonsterData.SkillSet.SkillDict)
            {
                if (m_kActor.CDManager.IsSkillOnCd(kPair.Key))
                {
                    continue;
                }
                DynamicAttribute kSkillPos = kPair.Value.GetAttribute("skillpos");
                // A skill is common when its skillpos attribute equals
                // GlobalVars.COMMON_SKILL_POSITION; a skill without that attribute counts as
                // non-common.
                bool bCommonSkill = kSkillPos != null && kSkillPos.AttributeValue.AsInt() == GlobalVars.COMMON_SKILL_POSITION;
                if (bCommonSkill && bExceptCommonSkill)
                {
                    continue;
                }
                aSkillID.Add(kPair.Key);
            }
            if (aSkillID.Count == 0)
            {
                return false;
            }

            // Random.Range with ints excludes the upper bound, so each index from 0 to Count-1 is
            // possible; with three candidates, each has a one-in-three chance.
            uint uSkillID = aSkillID[Random.Range(0, aSkillID.Count)];
            SkillInfo kSkillInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(uSkillID);
            if (kSkillInfo == null)
            {
                // A skill missing from the info table fails the selection without changing the
                // stored skill.
                return false;
            }
            m_uSkillID = uSkillID;
            // Packed as (min X, max X, Z), the layout the chase state's padding math reads.
            m_kSkillRange = new Vector3(kSkillInfo.Range_X_Min, kSkillInfo.Range_X_Max, kSkillInfo.Range_Z);
            return true;
        }

        //技能等级
        public uint GetSkillLevel(uint uSkillID)
        {
            MonsterData kMonsterData = m_kActor.Data as MonsterData;
            if (kMonsterData != null && kMonsterData.SkillSet != null)
            {
                Skill kSkill = kMonsterData.SkillSet.GetSkill(uSkillID);
                if (kSkill != null)
                {
                    DynamicAttribute kLevel = kSkill.GetAttribute("level");
                    if (kLevel != null)
                    {
                        return kLevel.AttributeValue.AsUInt();
                    }
                }
            }
            // Defaults to level 1 when the skill or its level attribute is missing.
            return 1u;
        }

        /// 全局属性
        public MovableEntity ACTOR
        {
            get { return m_kActor; }
        }

        public AIFSM FSM
        {
            get { return m_kFSM; }
        }

        public AIData AI_TEMPLATE
        {
            get { return m_kAIData; }
        }

        public bool OnActive
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public Entity Supervisor
        {
            get { return m_kSupervisor; }
            set { m_kSupervisor = value; }
        }

        public Entity TargetPlayer
        {
            get { return m_kTargetPlayer; }
        }

        public uint SkillID
        {
            get { return m_uSkillID; }
        }

        public Vector3 SKILLRANGE
        {
            // Falls back to (0, 2, 1) before any skill is chosen, or when a skill's range is all
            // zeros.
            get { return m_kSkillRange == Vector3.zero ? new Vector3(0, 2, 1) : m_kSkillRange; }
        }
    }

    //AI指令
    public class AICommand
    {
        /// <summary>
        /// Set by each subclass constructor; a bare AICommand keeps the enum's zero value.
        /// </summary>
        AICommandType m_eType;
        public AICommand() { }

        public AICommandType TYPE
        {
            get { return m_eType; }
            set { m_eType = value; }
        }
    }

    /**
     * @brief 站立命令
     */
    public class AIStandCommand : AICommand
    {
        public AIStandCommand()
        {
            TYPE = AICommandType.AIC_STAND;
        }
    }

    /**
     * @brief 游走命令
     */
    public class AIAroundCommand : AICommand
    {
        public AIAroundCommand()
        {
            TYPE = AICommandType.AIC_AROUND;
        }
    }

    /**
     * @brief 跟随命令
     */
    public class AIFollowCommand : AICommand
    {
        public AIFollowCommand()
        {
            TYPE = AICommandType.AIC_FOLLOW;
        }
    }

    public class AIBeatenCommand : AICommand
    {
        public AIBeatenCommand()
        {
            TYPE = AICommandType.AIC_BEATEN;
        }
    }

    public class AIChaseCommand : AICommand
    {
        public AIChaseCommand()
        {
            TYPE = AICommandType.AIC_CHASE;
        }
    }

    public class AISkillCommand : AICommand
    {
        /// <summary>
        /// The skill to cast; the attack state passes it to Beat.
        /// </summary>
        public uint m_skill_id;
        public AISkillCommand(uint skill)
        {
            m_skill_id = skill;
            TYPE = AICommandType.AIC_SKILL;
        }
    }

    public class AIToPlaceCommand : AICommand
    {
        public AIToPlaceCommand()
        {
            TYPE = AICommandType.AIC_TOPLACE;
        }
    }

    public class AIStunCommand : AICommand
    {
        /// <summary>
        /// Public field left at zero unless the sender sets it.
        /// </summary>
        public float duration;
        public AIStunCommand()
        {
            TYPE = AICommandType.AIC_STUN;
        }
    }
}
