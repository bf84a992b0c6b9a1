/*
 * Runs the cargo-escort dungeon on the client. Init loads the escort table and subscribes to
 * scene-entry and world-state events. Entering the escort world with a valid m_nLevel spawns the
 * cargo and installs a side rule. Once the UI countdown finishes, the cargo is sent toward its
 * target and the wave times are queued. Update spawns each wave when its time offset passes and
 * tracks cargo progress along x. The run ends in OnEntityDie when the cargo dies or in OnEscortEin
 * when it wins, each clearing the wave queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using vallerel;
using TorteVia_Mobile_NETLIB;

using UnityEngine;

namespace AssemblyCSharp
{
	public class EscortActivity:Activity
	{
		/// <summary>
		/// Set false when the cargo dies and true on a win.
		/// </summary>
		public bool m_bSuccess = true;
		private EscortTable m_kEscortTable;
		// 关卡等级
		public int m_nLevel;
		// 货物实体
		public Entity m_kCargoEntity = null;
		// 货物进度
		public float m_fProgress;
		
		/// <summary>
		/// Time.time at the end of the countdown. Queued wave times are offsets from this value.
		/// </summary>
		private float m_fBeginTime;
		/// <summary>
		/// The cargo's start and target x-coordinates, taken from the level table on scene entry
		/// and used only for m_fProgress.
		/// </summary>
		private float m_fCargoBeginX;
		private float m_fCargoTargetX;
		// 当前刷出来的怪物批次剩余
		private List<float> m_aTime = new List<float>();
		/// <summary>
		/// The same object as m_kCargoEntity, cast to ActivityMonster. The win path uses it to
		/// drive the cargo's AI into its dead state.
		/// </summary>
		private ActivityMonster m_kEscort;
		
		public EscortActivity():base(ActivityID.Escort)
		{
		}
		
		private void Start() {
		}
		
		/// <summary>
		/// Only m_aTime[0] is tested each frame, so at most one wave spawns per frame. A later
		/// entry with a smaller time waits until the entries ahead of it fire.
		/// </summary>
		public override void Update()
		{
			if(m_aTime.Count > 0)
			{
				if(GameClient.Instance.p_kWorld == null)
				{
					m_aTime.Clear();
					return;
				}
				
				if(WorldType.WORLD_TYPE_NONE == GameClient.Instance.p_eWorldType)
				{//如果世界类型已经被初始化为none了，说明场景实例因为断线之类的原因被销毁了，则直接清空怪物刷新数组。
					m_aTime.Clear();
					return;
				}
				
				float nTime = m_aTime[0];//取得时间点
				float fCounter = Time.time - m_fBeginTime;
				// For example, with m_fBeginTime 100 and a head value of 15, the wave spawns on
				// the first frame where Time.time is at least 115.
				if(fCounter>=nTime)
				{
					EscortLevel kEscortLevel = m_kEscortTable.m_kEscortLevelTable[m_nLevel];
					
					// The float is used as a lookup key again. Exact matching works because it was
					// copied from this table's own keys.
					EscortGroup kEscortGroup = kEscortLevel.m_kEscortGroupTable[nTime];
					
					for(int i=0; i<kEscortGroup.m_aEntityTemplate.Count; ++i)
					{
						// Every template in the group is cloned, and each is moved to the group's
						// single place once it is generated.
						GameClient.Instance.p_kWorld.GenerateClientEntity(kEscortGroup.m_aEntityTemplate[i], string.Empty, GenerateGameObjectMode.CLONE, null, null, (kEntity) =>{
							kEntity.p_kEntityObject.p_kPlace = kEscortGroup.m_kPlace;
						});
					}
					// List.Remove drops the first equal value, which is the head just handled.
					m_aTime.Remove(nTime);
				}
			}

			if (m_kCargoEntity != null && m_kCargoEntity.p_kEntityObject != null) {
				// For example, begin x 10, target x 60 and cargo at x 35 give 0.5. The value is
				// not clamped, so it falls below 0 or rises above 1 if the cargo moves past either
				// end.
				m_fProgress = (m_kCargoEntity.p_kEntityObject.p_kPlace.x - m_fCargoBeginX) / (m_fCargoTargetX - m_fCargoBeginX);
			}
		}
		
		public override void Init()
		{
			ActivityTables kActivityTables = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
			m_kEscortTable = kActivityTables.m_kEscortTable;
			// Subscriptions added here are not removed anywhere in this class.
			EventCenter.Instance.m_dEnterScene += OnEnterScene;
			EventCenter.Instance.m_dGameWorldStateChange += OnGameWorldStateChange;
		}
		
		private void OnGameWorldStateChange(GameStateType eBeforeGameStateType, GameStateType eAfterGameStateType)
		{
			// Only a switch to offline clears pending waves. Every world-state change drops the
			// cargo reference, which stops progress updates.
			if(GameStateType.GS_OFFLINE == eAfterGameStateType)
			{
				m_aTime.Clear();
			}
			
			m_kCargoEntity = null;
		}
		
		public override void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, List<string> aEntityTemplateNameInTheWorld)
		{
			// Adds resources only in the escort dungeon: the cargo template first, then every wave
			// template. Names are added to the list once each.
			if(GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID)
			{
				if(!m_kEscortTable.m_kEscortLevelTable.ContainsKey(m_nLevel))
				{
					Debug.LogError("副本等级异常");
					return;
				}
				
				EscortLevel kEscortLevel = m_kEscortTable.m_kEscortLevelTable[m_nLevel];
				EscortCargo kCargo = kEscortLevel.m_kEscortCargo;
				EntityTemplateTable kTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
				EntityTemplate kEntityTemplate = kTable.GetEntityTemplate(kCargo.m_sEntityTemplate);
				kEntityTemplate.GetPrecacheResource(kPrecacheResourceTable);
				if(!aEntityTemplateNameInTheWorld.Contains(kCargo.m_sEntityTemplate)){
					aEntityTemplateNameInTheWorld.Add(kCargo.m_sEntityTemplate);
				}
				
				foreach(EscortGroup kEscortGroup in kEscortLevel.m_kEscortGroupTable.Values)
				{
					for(int i=0; i<kEscortGroup.m_aEntityTemplate.Count; ++i)
					{
						kEntityTemplate = kTable.GetEntityTemplate(kEscortGroup.m_aEntityTemplate[i]);
						// A missing wave template is logged and skipped, so the remaining
						// templates are still precached.
						if(kEntityTemplate == null){
							Debug.LogError(string.Format("实体模板{0}不存在", kEscortGroup.m_aEntityTemplate[i]));
							continue;
						}
						kEntityTemplate.GetPrecacheResource(kPrecacheResourceTable);
						if(!aEntityTemplateNameInTheWorld.Contains(kEscortGroup.m_aEntityTemplate[i])){
							aEntityTemplateNameInTheWorld.Add(kEscortGroup.m_aEntityTemplate[i]);
						}
					}// End of for
				}// End of foreach
			}
		}
		
		/// <summary>
		/// Installed as the world's side judge while in this dungeon. With the cargo as the second
		/// argument, the result is false for the self player and true for anyone else. With the
		/// self player as the second argument, it is false. Otherwise it is true only when the
		/// first argument is the self player.
		/// </summary>
		private bool SideJudge(Entity kEntity, Entity kEntity2)
		{
			if(kEntity2 == m_kCargoEntity)
			{
				if(kEntity == GameClient.Instance.SelfPlayer)
				{
					return false;   //玩家和货物不是同一边的，返回false
				}
				return true;	//货物和怪物不是同一边的，返回true
			}
			else if(kEntity2 == GameClient.Instance.SelfPlayer)
			{
				return false;
			}
			
			if(kEntity == GameClient.Instance.SelfPlayer)
			{
				return true;
			}
			
			return false;
		}
		
		public void OnEnterScene(int nSceneID)
		{
			// 不是押镖副本
			if(GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.ESCORT_DUNGEON_ID) {
				return;
			}
			
			// An m_nLevel missing from the table stops setup here. No cargo spawns, no side judge
			// is installed and no waves are queued.
			if(!m_kEscortTable.m_kEscortLevelTable.ContainsKey(m_nLevel))
			{
				Debug.LogError("副本等级异常");
				return;
			}
			
			EscortLevel kEscortLevel = m_kEscortTable.m_kEscortLevelTable[m_nLevel];
			
			// Progress and the x range are reset before the cargo spawns, so Update never divides
			// using the previous run's values.
			m_fProgress = 0;
			m_fCargoBeginX = kEscortLevel.m_kEscortCargo.m_kBeginPlace.x;
			m_fCargoTargetX = kEscortLevel.m_kEscortCargo.m_kTargetPlace.x;
			
			//添加阵营判定，在其他副本的阵营判定之前用
			GameClient.Instance.p_kWorld.p_kEntityFinder.m_dSideJudge = SideJudge;
			
			UIMgr.instance.SendMessage<UIDungeonCombat>("HideAutoAI");
			
			//生成货物
			EscortCargo kCargo = kEscortLevel.m_kEscortCargo;
			GameClient.Instance.p_kWorld.GenerateClientEntity(kCargo.m_sEntityTemplate
				, "ActivityMonster", GenerateGameObjectMode.CLONE
			    , null, null, (kEntity) =>{
					kEntity.p_kEntityObject.p_kPlace = kCargo.m_kBeginPlace;
					// The callback dereferences kMonster without a null check, so the cargo
					// template must produce an ActivityMonster.
					ActivityMonster kMonster = kEntity as ActivityMonster;
					m_kEscort = kMonster;
					kMonster.p_eMonsterType = MonsterType.CARGO;
					// Keeping the target at the start place holds the cargo still until the
					// countdown sets the real target.
					kMonster.p_kTargetPos = kCargo.m_kBeginPlace;
					UIMgr.instance.SendMessage<UIDungeonCombat, Beatener>("RegisterHPEntity", kMonster);
					m_kCargoEntity = kEntity;
					UIMgr.instance.SendMessage<UIDungeonCombat, Action>("ShowEscortActivity", () => {
						// Waves and cargo movement wait until both the escort UI callback and the
						// countdown callback have run. Only then are the event handlers attached
						// and the timer started.
						UIMgr.instance.SendMessage<UIDungeonCombat, Action>("BeginCountDown", () => {
							kMonster.p_kTargetPos = kCargo.m_kTargetPlace;
							kMonster.m_bMoveToTarget = false;
							kMonster.m_bIsWin = false;
							kMonster.m_bBeatenMove = false;
							
							kMonster.p_kEventCenter.m_dMoveToTarget += OnMoveToTarget;
							kMonster.p_kEventCenter.m_dEscortWin += OnEscortEin;
							kMonster.p_kEventCenter.m_dOnDie += OnEntityDie;
							kMonster.p_kEntityObject.p_bIgnoreSceneRegion = true;
							
							m_fBeginTime = Time.time;
							// Queues every wave time key at once. The queue keeps the table's key
							// enumeration order, which Update follows.
							m_aTime.AddRange(kEscortLevel.m_kEscortGroupTable.Keys);
						});
					});
				});
		}
		
		//货物死亡
		public void OnEntityDie(Entity kEntity)
		{
			// Attached to the cargo's own die event. It sends the result UI a one-element array
			// whose element is null, turns off damage on every monster and clears pending waves.
			m_bSuccess = false;
			object[] param = new object[1];
			UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("EscortResult", param);
			InputMgr.Instance.DisableCombatButtons();
			
			GameClient.Instance.p_kWorld.p_kEntityFinder.TraverseEntity<Monster>((kMonster2) =>{
				kMonster2.m_bAbleDamage = false;
			});
			// The partial UI hide waits a frame in a coroutine, so it runs after the result dialog
			// has been created.
			GameClient.Instance.StartCoroutine(HideUINextFrame());
			m_aTime.Clear();
			
			ActivityMonster kMonster = m_kCargoEntity as ActivityMonster;
			// Setting the target to the current place freezes the cargo where it stands.
			kMonster.p_kTargetPos = kMonster.p_kEntityObject.p_kPlace;
			GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
			
			HintUpgradeCombatMgr.Instance.SetDungoneState(DungoneState.Fail);
			
			OnActivityDungeonOver();
		}
		
		private IEnumerator HideUINextFrame()
		{
			yield return 1; 
			
			UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
		}
		
		//押镖成功，暂停AI并上报剩余血量
		public void OnEscortEin()
		{
			m_bSuccess = true;
			
			// Pauses the whole world's AI but re-activates the cargo's controller, so that only
			// the cargo moves into its dead state.
			GameClient.Instance.p_kWorld.PauseAI();
			m_kEscort.AICONTROLLER.OnActive = true;
			m_kEscort.AICONTROLLER.FSM.GotoState(FSMState.DEAD);
			
			C2S_Yabiao_Clearance_Request msg = new C2S_Yabiao_Clearance_Request();
			
			ActivityMonster kMonster = m_kCargoEntity as ActivityMonster;
			kMonster.m_bAbleDamage = false;
			
			msg.uLevel  = (uint)m_nLevel;
			// For example, HP 37.5 of 150 gives 25. The cast truncates, so 0.9 percent becomes 0,
			// which the next line raises to 1.
			msg.uRemainHp  = (uint)(kMonster.m_fHP / kMonster.p_fMaxHP * 100f);
			if(msg.uRemainHp == 0) msg.uRemainHp = 1;  //防一手0的情况发生，
			
			NetWorkMgr.NetWork.SendNetMessage<C2S_Yabiao_Clearance_Request>(msg);
			InputMgr.Instance.DisableCombatButtons();
			GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
			// The concatenation gives "AwardStarSound1".
			SoundManager.instance.PlaySoundEffect("AwardStarSound" + 1);
			UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
			m_aTime.Clear();
			
			HintUpgradeCombatMgr.Instance.SetDungoneState(DungoneState.Success);
			OnActivityDungeonOver();
		}
		
		//镖车到达终点 消失
		public void OnMoveToTarget(uint uID)
		{
			// Destroys the entity a frame later rather than at once, while its own move event is
			// still being handled.
			GameClient.Instance.p_kWorld.DestroyEntityNextFrame(uID);
		}
		
		public bool IsShowRedPoint()
		{
			if(ActivityState.Closed != State
			   && ActivityState.Opening != State) {
				return false;
			}

			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.BiaoXingTianXia.SystemOpenLvl)
			{
				return false;
			}

			// For example, a maximum of 2 with 2 runs used gives 0, so the dot stays hidden.
			bool bIsShowRedPoint = m_kEscortTable.m_nMaxTimes - GameClient.Instance.SelfPlayer.Data.GetAttribute("yabiaodungeontimes").AttributeValue.AsInt() > 0;
			return bIsShowRedPoint;
		}
	}
}
