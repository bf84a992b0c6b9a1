/*
 * Drives the player's auto-fight. It owns an AutoFSM with six states, each registered with this
 * controller, and starts in the decision state. AutoAttackLogic picks the next action. In a
 * dungeon it walks to a gate or moves forward once the area is at peace; otherwise it keeps or
 * re-picks the nearest enemy, picks a random off-cooldown skill and sends a chase or skill command
 * to the current state. The typed command classes follow the controller, and Pause and Resume stop
 * ticking and notify the current state.
 */
using UnityEngine;
using System.Collections.Generic;
namespace AssemblyCSharp
{
	public class AutoController
    {
        //AutoFSM
        protected AutoFSM m_AutoFSM = new AutoFSM();

		//角色
		protected Player m_Actor;

        uint m_curAutomId = GlobalVars.INVALID_ID;

		//攻击目标
        protected MovableEntity m_target;

        protected uint m_skillID;
        /// <summary>
        /// Zero means no skill has been picked; SKILLRANGE then falls back to (0,2,1).
        /// </summary>
        protected Vector3 m_skillRange = Vector3.zero;
        protected AIData m_aiData;
        protected bool m_attacked;
        bool mPaused;

        //AutoAI控制类实例
        public AutoController(Player actor)
        {
            m_Actor = actor;
			// InitState is virtual and called from the constructor, so an override runs before a
			// subclass constructor's body.
			InitState ();
        }

        //初始化状态
        public virtual void InitState()
        {
            m_AutoFSM.AddState(AUTO_STATE_ID.AUTO_STATE_DECISION, new AutoDecisionState(), this);
            m_AutoFSM.AddState(AUTO_STATE_ID.AUTO_STATE_ATTACK, new AutoAttackState(), this);
            m_AutoFSM.AddState(AUTO_STATE_ID.AUTO_STATE_CHASE, new AutoChaseState(), this);
            m_AutoFSM.AddState(AUTO_STATE_ID.AUTO_STATE_PASSIVE, new AutoPassiveState(), this);
            m_AutoFSM.AddState(AUTO_STATE_ID.AUTO_STATE_WALK, new AutoWalkState(), this);
            m_AutoFSM.AddState(AUTO_STATE_ID.AUTO_STATE_STUN, new AutoStunState(), this);
            m_AutoFSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
        }

        public void Tick(float fElaps)
        {
            // Skipped while paused or before the actor has an entity object.
            if (m_Actor.p_kEntityObject == null || mPaused)
                return;
            m_AutoFSM.Tick(fElaps);
        }

		public void HandleAutoCommand(AutoCommand cmd)
		{
			// Commands go to whichever state is current; that state keeps, ignores or reroutes
			// them.
			m_AutoFSM.CUR_STATE.HandleAutoCommand (cmd);
		}

        public virtual void AutoAttackLogic()
        {
            //判断是否允许技能
            if ((ACTOR.p_uSkillID != uint.MaxValue) && (ACTOR.p_uSkillID != ACTOR.Data.CommonAttack))
            {
                if (!ACTOR.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
                    return;
            }
            //副本自动战斗
            if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.DUNGEON)
            {
                //是否已经当前波数怪AI清除
                if (SectorIsCleared())
                {
                    GotoNextStep();
                    return;
                }
                //获得一下个目标
                if (m_target == null || !m_target.p_bAlive || UnityEngine.Random.Range(0, 5) == 0)
                    m_target = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryNearestOtherSideEntity(ACTOR) as MovableEntity;
                if (m_target == null || !m_target.p_bAlive)
                    return;
            }
            //查询寻找技能
            SelectSkill();
            // When every skill is on cooldown, no command is sent this round.
            if (m_skillID == 0)
                return;
            if (AIHelp.IsNeedChase(ACTOR.p_kEntityObject.p_kPlace, TARGETMONSTER.p_kEntityObject.p_kPlace, SKILLRANGE))
            {
                HandleAutoCommand(new AutoChaseCommand());
            }
            else
            {
                HandleAutoCommand(new AutoSkillCommand(m_skillID));
            }
        }
        
        bool SectorIsCleared()
        {
            return GameClient.Instance.p_kWorld.p_eGameStateType == GameStateType.PEACE;
        }

        //是否有战利品
        bool HasTrophy()
        {
            //最近的一个物品实体
            ItemEntity item = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryNearestEntity<ItemEntity>(
                 GameClient.Instance.SelfPlayer.p_kEntityObject.p_kPlace);
            // An item counts only if it is the one nearest the player and lies inside the scene
            // region.
            if (item != null)
            {
                if (GameClient.Instance.p_kWorld.p_kScene.BeInRegion(
                    new Vector2(item.p_kEntityObject.p_kPlace.x, item.p_kEntityObject.p_kPlace.z)))
                    return true;
            }
            return false;
        }

        //进入下一步
        void GotoNextStep()
        {
            //获取传送门
            List<Entity> gates = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(TeleGate));
            // Only the first gate is used, because the loop breaks after sending one walk command.
            if (gates.Count > 0)
            {
                for (int i = 0; i < gates.Count; ++i)
                {
                    AutoWalkCommand walkCommand = new AutoWalkCommand();
                    walkCommand.TargetPoint = gates[i].p_kEntityObject.p_kPlace;
                    HandleAutoCommand(walkCommand);
                    break;
                }
            }
            else
            {
                //使向前移动
                //如果是最后一关则不移动，由完成副本UI通知串发请求离开副本
                GlobalTable gt = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
                WorldValue myWorld = gt.GetWorldValue(GameClient.Instance.p_kWorld.p_uWorldID);
                // Walks 30 units along +x only while the scene id is below the world's end scene
                // id; in the last scene nothing is sent.
                if (GameClient.Instance.p_kWorld.p_kScene.m_nID < myWorld.m_nEndSceneID)
                {
                    Vector3 target = ACTOR.p_kEntityObject.p_kPlace + new Vector3(30, 0, 0);
                    AutoWalkCommand walkCommand = new AutoWalkCommand();
                    walkCommand.TargetPoint = target;
                    HandleAutoCommand(walkCommand);
                }
            }
        }

        //选择技能在技能队列随机选择技能
        protected void SelectSkill()
        {
            // Reset first, so an empty skill list leaves no skill chosen.
            m_skillID = 0;
            m_skillRange = Vector3.zero;
            List<uint> list = new List<uint>();
            Dictionary<uint, Skill>.Enumerator it;
            if(m_Actor.Data.Demon)
            {
                //获得怪物技能数据
                string  monsterhag = m_Actor.PlayerDemonMgr.CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                EntityTemplate template = entityTemplateTable.GetEntityTemplate(monsterhag);
                MonsterData monsterData = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)template.m_nPropertySetID);
                it = monsterData.SkillSet.SkillDict.GetEnumerator();
            }
            else
            {  
             it = ACTOR.Data.SkillSys.EquipSkillList.GetEnumerator();
            }
            while (it.MoveNext())
            {
                // Each off-cooldown skill is added once, and skills not at COMMON_SKILL_POSITION a
                // second time. For example, with common attack A and skill B both ready, the list
                // is [A, B, B], so B wins 2 times in 3.
                if (!ACTOR.CDManager.IsSkillOnCd(it.Current.Value.SkillId))
                {
                    list.Add(it.Current.Value.SkillId);
			        Skill skill = it.Current.Value;
			        if(skill.GetAttribute("skillpos").AttributeValue.AsInt() != GlobalVars.COMMON_SKILL_POSITION)
			        {
					        list.Add(it.Current.Value.SkillId);  // 增加随机使用非常规攻击技能的概率
			        }
                }
            }
            if (list.Count == 0)
                return;
            // The int overload excludes the maximum, so the index stays within the list.
            int index = UnityEngine.Random.Range(0, list.Count);
            m_skillID = list[index];
            SkillInfo skillInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(
                DataTableName.SKILLINFO_TABLE).Find(m_skillID);
            // The range is packed in the layout IsNeedChase expects: minimum x, maximum x, then z.
            m_skillRange = new Vector3(skillInfo.Range_X_Min, skillInfo.Range_X_Max, skillInfo.Range_Z);
        }

        public bool IsPaused
        {
            get
            {
                return mPaused;
            }
            set
            {
                // Unlike Pause, this setter also drops the chosen skill and does not notify the
                // current state.
                mPaused = value;
                m_skillID = 0;
                m_skillRange = Vector3.zero;
            }
        }

        public void Pause()
        {
            mPaused = true;
            m_AutoFSM.CUR_STATE.Pause();
        }
        public void Resume()
        {
            mPaused = false;
            m_AutoFSM.CUR_STATE.Resume();
        }
        public void Reset()
        {
            // Resume runs first, so the current state gets Resume before the FSM returns to
            // decision with no target.
            Resume();
            m_target = null;
            m_AutoFSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
        }
        /// 全局属性
        public Player ACTOR
        {
            get
            {
                return m_Actor;
            }
        }
        public AutoFSM FSM
        {
            get { return m_AutoFSM; }
        }
		
		public uint CUR_AutoM
		{
			get { return m_curAutomId; }
            set { m_curAutomId = value; }	
		}

        public Vector3 SKILLRANGE
        {
            // The (0,2,1) default matches the melee box in AIHelp.
            get{return m_skillRange == Vector3.zero ? new Vector3(0, 2, 1) : m_skillRange ;}
        }
        public uint SkillID
        {
            get{return m_skillID;}
            set{m_skillID = value;}
        }
        public MovableEntity TARGETMONSTER
        {
            get { return m_target; }
        }
        public AIData AI_TEMPLATE
        {
            get { return m_aiData; }
        }
        public bool Attacked
        {
            get { return m_attacked; }
            set { m_attacked = value; }
        }
	}

    //自动请求
    public class AutoCommand
    {
        /// <summary>
        /// Set by each subclass constructor, and it decides how the states treat the command.
        /// </summary>
        AutoCommandType m_eType;
        public AutoCommand() { }

        public AutoCommandType TYPE
        {
            get { return m_eType; }
            set { m_eType = value; }
        }
    }

    public class AutoBeatenCommand : AutoCommand
    {
        public uint m_skill_id;
        public AutoBeatenCommand()
        {
            TYPE = AutoCommandType.AUTOC_BEATEN;
        }
    }

    public class AutoChaseCommand : AutoCommand
    {
        public AutoChaseCommand()
        {
            TYPE = AutoCommandType.AUTOC_CHASE;
        }
    }

    public class AutoWalkCommand : AutoCommand
    {
        public Vector3 TargetPoint;
        public uint TargetScene;
        public string TargetName;
        public AutoWalkCommand()
        {
            TYPE = AutoCommandType.AUTOC_WALK;
        }
    }

    public class AutoSkillCommand : AutoCommand
    {
        public uint m_skill_id;
        public AutoSkillCommand(uint skill)
        {
            m_skill_id = skill;
            TYPE = AutoCommandType.AUTOC_SKILL;
        }
    }

    public class AutoPickCommand : AutoCommand
    {
        public AutoPickCommand()
        {
            TYPE = AutoCommandType.AUTOC_PICK;
        }
    }

    public class AutoStunCommand : AutoCommand
    {
        /// <summary>
        /// Read as the stun length, in seconds.
        /// </summary>
        public float duration;
        public AutoStunCommand()
        {
            TYPE = AutoCommandType.AUTOC_STUN;
        }
    }

    /**
	 * @brief 站立命令
	 */
    public class AutoStandCommand : AutoCommand
    {
        public AutoStandCommand()
        {
            TYPE = AutoCommandType.AUTOC_STAND;
        }
    }

    /**
	 * @brief 巡逻命令
	 */
    public class AutoPatrolCommand : AutoCommand
    {
        public AutoPatrolCommand()
        {
            TYPE = AutoCommandType.AUTOC_PATROL;
        }
    }
}
