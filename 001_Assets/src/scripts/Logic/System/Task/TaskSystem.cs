/*
 * Tracks one player's tasks on the client through a TaskSet of in-progress, completed and daily
 * tasks. It works out which templates the player can take and chooses which task to show or
 * navigate to. Take, submit, give-up and re-star requests go to the server and turn on the centre
 * loading indicator, and the matching On...Ret handlers turn it off and update the TaskSet and UI.
 * As a logic-event listener, it turns player attribute, item and skill changes into logic events
 * and offers every logic event to the complete conditions of in-progress tasks. A list of task ids
 * marks tasks the server reported as completable until they are submitted.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
	public class TaskSystem : ILogicEventListener
	{
		//----------------------------------------基础数据----------------------------------------
		//和该任务系统关联的玩家数据
		PlayerData m_playerData;

		public PlayerData PlayerData
		{
			get
			{
				return m_playerData;
			}
			set
			{
				m_playerData = value;
			}
		}

		// 当前界面显示的任务
		uint m_CurrentTaskID = 0;
		TaskSet m_taskSet;

		public TaskSet TaskSet
		{
			get
			{
				return m_taskSet;
			}
			set
			{
				m_taskSet = value;
			}
		}

		public uint CurrentTaskID
		{
			get
			{
				return m_CurrentTaskID;
			}
			set
			{
				m_CurrentTaskID = value;
			}
		}

		//在提交任务时，如果该任务已达到提交条件，那么自动完成也会调用提交任务协议，
		//这时将需要完成的任务放进该List，等接受到自动提交任务返回消息后再将该任务移除
		List<uint> m_completableTaskList;
		/// <summary>
		/// Remembers the id sent by RefreshDaliyTaskStar, because OnRefreshDaliyTaskStarRet
		/// receives only the new star count.
		/// </summary>
		uint m_uRefreshTaskID;
		bool m_CenterFlowerActive = false;
		float m_Duration;
		//全部满足条件的可领取任务列表，用在 gettask界面，显示 可领取 列表
		public List<Task> TakableTaskList()
		{
			// Walks every template in the factory and keeps a non-daily one only if all its take
			// conditions pass and it is neither completed nor in progress. Each kept template
			// becomes a new Task from CreateTask, so every call rescans all templates and creates
			// new objects.
			List<Task> aTakableTask = new List<Task>();
			Dictionary<uint, TaskTemplet>.Enumerator iter =
			Singleton<TaskFactory>.Instance.TaskTempletDict.GetEnumerator();
			while (iter.MoveNext())
			{
				//是否日常任务
				if (iter.Current.Value.TaskType == TaskType.TT_DAILY)
				{
					continue;
				}
				
				int nNeedCheckCount = iter.Current.Value.GetTakeConditionCount();
				int nCheckCount = 0;
				int errorCode = 0;
				for (nCheckCount = 0; nCheckCount < nNeedCheckCount; ++nCheckCount)
				{
					TakeTaskCondition takeCondition = iter.Current.Value.GetTaskConditionByIndex(nCheckCount);
					if (!takeCondition.IsCanTake(m_playerData, ref errorCode))
					{
						break;
					}
				}
				// The loop breaks at the first failing condition, so a counter short of the total
				// means a condition failed. With zero conditions both values are 0 and the
				// template passes.
				if (nCheckCount != nNeedCheckCount)
				{
					continue;
				}
				
				//如果任务已经完成，从可接任务中移除
				for (nCheckCount = 0; nCheckCount < m_taskSet.CompletedTaskList.Count; ++nCheckCount)
				{
					if (m_taskSet.CompletedTaskList[nCheckCount].TaskId == iter.Current.Key)
						break;
				}
				// The same check as above: reaching the end of CompletedTaskList means no
				// completed entry has this template's id.
				if(nCheckCount != m_taskSet.CompletedTaskList.Count)
				{ 
					continue;
				}
				
				if (m_taskSet.ProcessTaskList.ContainsKey(iter.Current.Key))
				{
					continue;
				}
				aTakableTask.Add(Singleton<TaskFactory>.Instance.CreateTask(iter.Current.Key));
			}
			return aTakableTask;
		}

		/// <summary>
		/// Removes only the first matching id. AddCanCompleteTask does not check for duplicates, so
		/// an id added twice needs two removals.
		/// </summary>
		public void RemoveCanCompleteTask(uint uTaskID)
		{
			//移除该任务的可提交标记
			for (int i = 0; i < m_completableTaskList.Count; ++i)
			{
				if (uTaskID == m_completableTaskList[i])
				{
					m_completableTaskList.RemoveAt(i);
					break;
				}
			}
		}

		public void AddCanCompleteTask(uint uTaskID)
		{
			m_completableTaskList.Add(uTaskID);
		}

		public bool IsCanComplete(uint uTaskID)
		{
			// A server mark counts first. Otherwise the in-progress task's own IsCanComplete
			// decides, and an id not in the TaskSet gives false.
			for (int i = 0; i < m_completableTaskList.Count; ++i)
			{
				if (uTaskID == m_completableTaskList[i])
				{
					return true;
				}
			}
			Task CurrentTask = m_taskSet.GetTaskByTaskId(uTaskID);
			if (CurrentTask != null)
			{ 
				return CurrentTask.IsCanComplete();
			}
			return false;
		}

		//关联玩家数据
		public TaskSystem(PlayerData playerData)
		{
			// This constructor neither loads tasks nor subscribes to events; DeSerialize and
			// RegistEvent must be called separately when needed.
			m_playerData = playerData;
			m_taskSet = new TaskSet();
			m_completableTaskList = new List<uint>();
		}

		//关联玩家数据，并且初妈化任务数据
		public TaskSystem(PlayerData playerData, MemoryArchive memoryArchive)
		{
			m_playerData = playerData;
			m_taskSet = new TaskSet();
			//自动完成可提交任务集合
			m_completableTaskList = new List<uint>();

			// PlayerData must already be set here, because RegistEvent subscribes to its KitBagSys
			// and SkillSys events.
			m_taskSet.DeSerialize(memoryArchive);
			RegistEvent();
		}

		~TaskSystem()
		{
			// Runs when the garbage collector finalizes this object and removes only the
			// LogicEventSystem registration.
			Singleton<LogicEventSystem>.Instance.UnRegistEventProcess(this);
		}

		public TaskDialogueType GetTaskDialogueType( uint uTaskID, List<Task> aAbleTakeTask)
		{
			// Checks in priority order: completable, then in progress, then takeable; Max means
			// none of these apply. Passing a prebuilt takeable list saves BeAbleTakeTask from
			// rebuilding it.
			if (IsCanComplete(uTaskID))
			{
				return TaskDialogueType.Complete;
			}

			if (TaskSet.ProcessTaskList.ContainsKey(uTaskID))
			{
				return TaskDialogueType.Progress;
			}

			if (BeAbleTakeTask(uTaskID, aAbleTakeTask))
			{
				return TaskDialogueType.Take;
			}

			return TaskDialogueType.Max;
		}

		public bool BeAbleTakeTask(uint uTaskID, List<Task> aAbleTakeTask = null)
		{
			// A null list makes it call TakableTaskList, which scans every template.
			if (aAbleTakeTask == null)
			{
				aAbleTakeTask = TakableTaskList();
			}
			for (int i = 0; i < aAbleTakeTask.Count; i ++ )
			{
				if (aAbleTakeTask[i].TaskTemplet.TaskId == uTaskID)
				{
					return true;
				}
			}
			return false;
		}

		public Task GetCurrentTask()
		{
			// Prefers the task with id m_CurrentTaskID. Otherwise it returns the first in-progress
			// main task in dictionary enumeration order, or null if there is none.
			Task aTask = m_taskSet.GetTaskByTaskId(m_CurrentTaskID);
			if (aTask != null)
			{
				return aTask;
			}

			Dictionary<uint, Task>.Enumerator iter1 = TaskSet.ProcessTaskList.GetEnumerator();
			while (iter1.MoveNext())
			{
				if (iter1.Current.Value.TaskTemplet.TaskType == TaskType.TT_MAIN)
				{
					return iter1.Current.Value;
				}
			}
			return null;

		}

		public uint GetCurrentMainTask()
		{
			// Tries three sources in order: an in-progress main task, a takeable main task, then
			// the first uncompleted main template; it returns 0 when all three fail. The takeable
			// list is built here even when the first loop returns early.
			List<Task> aAbleTask = TakableTaskList();
			//当前任务
			Dictionary<uint, Task>.Enumerator iter1 = TaskSet.ProcessTaskList.GetEnumerator();
			while (iter1.MoveNext())
			{
				if (iter1.Current.Value.TaskTemplet.TaskType == TaskType.TT_MAIN)
				{
					return iter1.Current.Value.TaskId;
				}
			}

			// 可领取的主线
			for (int i = 0; i < aAbleTask.Count; i++)
			{
				if (aAbleTask[i].TaskTemplet.TaskType == TaskType.TT_MAIN)
				{
					return aAbleTask[i].TaskId;
				}
			}

			//没激活的主线
			TaskTemplet taskempletMain = GetNextInactiveMainTask();
			if (taskempletMain != null)
			{
				return taskempletMain.TaskId;
			}
			return 0;
		}

		//反序列化
		public void DeSerialize(MemoryArchive memoryArchive)
		{
			m_taskSet.DeSerialize(memoryArchive);
		}

		//注册事件用来处理
		public void RegistEvent()
		{
			// Each += adds another handler, so calling this twice makes each change raise its
			// events twice.
			this.PlayerData.OnAttributeChanged += OnPlayerAttributeChanged;
			this.PlayerData.KitBagSys.OnObtainItem += OnObtainItem;
			this.PlayerData.KitBagSys.OnRemovedItem += OnRemovedItem;
			this.PlayerData.KitBagSys.OnUpdateItem += OnUpdateItem;
			this.PlayerData.SkillSys.OnSkillChanged += OnSkillChanged;
			Singleton<LogicEventSystem>.Instance.RegistEventProcess(this);
		}

		public void OnSkillChanged(uint skillID,Skill preSkill,Skill curSkill)
		{
			// A level change fires StrengthenSkill plus an upgrade event chosen by skilltype: 2
			// gives UpgradePassiveSkill, 1 gives UpgradeActiveSkill, and other types give none.
			// EquipSkillCount fires on every call, whether or not the level changed.
			if(preSkill.GetAttribute("level").AttributeValue.AsInt() != curSkill.GetAttribute("level").AttributeValue.AsInt())
			{
				Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.StrengthenSkill,0,0);
				int skill_type = preSkill.GetAttribute("skilltype").AttributeValue.AsInt();
				if(skill_type == 2)
				{
					Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.UpgradePassiveSkill,0,0);
				}
				else if(skill_type == 1)
				{
					Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.UpgradeActiveSkill,0,0);
				}
			}
			Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.EquipSkillCount,null,null);
		}
		
		public void OnObtainItem(Item item)
		{
			// The remove and update handlers push the same three arguments in the same order
			// (item, change kind, player data) and differ only in the change kind.
			LogicEvent obtainEvent = new LogicEvent();
			obtainEvent.Type = LogicEventType.ItemChganged;
			obtainEvent.PushArg(item);
			obtainEvent.PushArg(EChangedType.ECT_ADD);
			obtainEvent.PushArg(this.PlayerData);
			Singleton<LogicEventSystem>.Instance.FireLogicEvent( obtainEvent );
		}
		
		public void OnRemovedItem(Item item)
		{
			LogicEvent obtainEvent = new LogicEvent();
			obtainEvent.Type = LogicEventType.ItemChganged;
			obtainEvent.PushArg(item);
			obtainEvent.PushArg(EChangedType.ECT_DELETE);
			obtainEvent.PushArg(this.PlayerData);
			Singleton<LogicEventSystem>.Instance.FireLogicEvent(obtainEvent);
		}
		
		public void OnUpdateItem(Item item ,Item oldItem)
		{
			LogicEvent obtainEvent = new LogicEvent();
			obtainEvent.Type = LogicEventType.ItemChganged;
			obtainEvent.PushArg(item);
			obtainEvent.PushArg(EChangedType.ECT_CHANGED);
			obtainEvent.PushArg(this.PlayerData);
			Singleton<LogicEventSystem>.Instance.FireLogicEvent(obtainEvent);

			ItemSort itemSort = (ItemSort)( item.GetAttribute("itemtype").AttributeValue.AsInt() );
		}

		public void OnPlayerAttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{
			// Level changes post TaskListChanged with no arguments. A change to any of the three
			// god attributes posts DemonAttributeTotal carrying the player data. Both are posted
			// with SameTickDel set, while the item and skill events are fired.
			if(attribute.GetAttributeName() == "level")
			{
				LogicEvent playerAttributeEvent = new LogicEvent();
				playerAttributeEvent.Type = LogicEventType.TaskListChanged;
				playerAttributeEvent.SameTickDel = true;
				Singleton<LogicEventSystem>.Instance.PostLogicEvent(playerAttributeEvent);
			}

            if (attribute.GetAttributeName() == "godstrength" || attribute.GetAttributeName() == "godintellect" || attribute.GetAttributeName() == "godpeerless")
            {
                LogicEvent playerAttributeEvent = new LogicEvent();
                playerAttributeEvent.Type = LogicEventType.DemonAttributeTotal;
                playerAttributeEvent.SameTickDel = true;
                playerAttributeEvent.PushArg(m_playerData);
                Singleton<LogicEventSystem>.Instance.PostLogicEvent(playerAttributeEvent);
            }
		}
		
		public void RefreshNpcTaskDialog()
		{
			// Touches the city UI only when a world exists.
			if(GameClient.Instance.p_kWorld != null)
			{
				UIMgr.instance.SendMessage<UICity>("RefreshNPCOverHeadLabel");
			}
		}

		//逻辑事件处理
		public void OnLogicEvent(LogicEvent logicEvent)
		{
			//首先处理任务数量变化消息
			if (logicEvent.Type == LogicEventType.TaskListChanged)
			{
				if (UIMgr.instance.IsOpen<UINpcDialogue>())
				{
					UIMgr.instance.SendMessage<UINpcDialogue>("UpdateQuestList");
				}
				RefreshNpcTaskDialog();
			}
			
			// 检查当前任务是否有进度更新
			bool bNeedFresh = false;
			Dictionary<uint, Task>.Enumerator iter = TaskSet.ProcessTaskList.GetEnumerator();
			while (iter.MoveNext())
			{
				// Every condition of every in-progress task sees the event, even after one has
				// reported progress. The quest panel is then refreshed at most once.
				for (int i = 0; i < iter.Current.Value.GetCompleteTaskConditionCount(); i++)
				{
					CompleteTaskCondition condition = iter.Current.Value.GetCompleteTaskConditionByIndex(i);
					if (condition.OnLogicEvent(logicEvent))
					{
						bNeedFresh = true;
					}
				}
			}
			//如果进度有更新则刷新进度条
			if (bNeedFresh)
			{
				UIMgr.instance.SendMessage<UIQuest>("UpdateCurTaskPanel");
			}
		}

		//发送接受任务请求
		public void TakeTaskReq(uint uTaskID)
		{
			// Only sends the request; the task joins the TaskSet when OnTakeTaskRet reports
			// success, and the indicator stays on until a reply handler turns it off.
			vallerel.C2S_TakeTask req = new vallerel.C2S_TakeTask();
			req.uTaskID = uTaskID;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_TakeTask>(req);
			UIMgr.instance.SetCenterFlower(true);
		}

		public void SubmitTaskReq(uint uTaskID, bool bQuick = false)
		{
			vallerel.C2S_SubmitTask req = new vallerel.C2S_SubmitTask();
			req.uTaskID = uTaskID;
			req.bSpeedFinsh = bQuick;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_SubmitTask>(req);
			UIMgr.instance.SetCenterFlower(true);
		}

		public void GiveupTaskReq(uint uTaskID)
		{
			vallerel.C2S_GiveupTask req = new vallerel.C2S_GiveupTask();
			req.uTaskID = uTaskID;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_GiveupTask>(req);
			UIMgr.instance.SetCenterFlower(true);
		}

		public void RefreshDaliyTaskStar(uint uTaskID)
		{
			m_uRefreshTaskID = uTaskID;
			vallerel.C2S_RefreshDaliyTaskStar req = new vallerel.C2S_RefreshDaliyTaskStar();
			req.uTaskID = uTaskID;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_RefreshDaliyTaskStar>(req);
			UIMgr.instance.SetCenterFlower(true);
		}
		
		public void CheckTaskState(uint uTaskID)
		{
			// Unlike the other requests, this does not show the loading indicator;
			// OnCheckTaskState applies the answer.
			vallerel.C2S_CheckTaskState req = new vallerel.C2S_CheckTaskState();
			req.taskid = uTaskID;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_CheckTaskState>(req);
		}
		
		//接受服务器返回接受任务结果
		public void OnTakeTaskRet(uint uTaskID, bool bTook)
		{
			// The indicator is cleared and the navigation button refreshed whether or not the take
			// succeeded. Daily tasks set their TaskDaily state to 1 and refresh only the current
			// panel. Other tasks show a toast, switch the quest panel and post TaskListChanged.
			UIMgr.instance.SetCenterFlower(false);
			if (bTook)
			{
				Task aTask = Singleton<TaskFactory>.Instance.CreateTask(uTaskID);
				//添加任务
				TaskSet.AddTask(aTask);
				if (aTask.TaskTemplet.TaskType == TaskType.TT_DAILY)
				{
					TaskDaily taskDaily = TaskSet.GetTaskDaily(uTaskID);
					taskDaily.State = 1;
					UIMgr.instance.SendMessage<UIQuest>("UpdateCurTaskPanel");
				}
				else
				{
					StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
					UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.TASK_TAKE_SUCCESS));
					UIMgr.instance.SendMessage<UIQuest>("SwitchToCurProcessPanel");
					LogicEvent attributeRefreshEvent = new LogicEvent();
					attributeRefreshEvent.SameTickDel = true;
					attributeRefreshEvent.Type = LogicEventType.TaskListChanged;
					Singleton<LogicEventSystem>.Instance.PostLogicEvent(attributeRefreshEvent);
				}

			}
			UIMgr.instance.SendMessage<UICity>("UpdateNaviBtn");
		}

		//接受服务器返回完成任务结果
		public void OnCompleteTaskRet(uint uTaskID)
		{
			StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.TASK_COMPLETE_NOTICE));

			// No request in this class leads to this reply, and it does not touch the indicator.
			// It marks the task completable, so IsCanComplete returns true until a successful
			// submit removes the mark.
			AddCanCompleteTask(uTaskID);
			UIMgr.instance.SendMessage<UIQuest>("UpdateCurTaskPanel");

			LogicEvent AttributeRefreshEvent = new LogicEvent();
			AttributeRefreshEvent.Type = LogicEventType.TaskListChanged;
			AttributeRefreshEvent.SameTickDel = true;
			Singleton<LogicEventSystem>.Instance.PostLogicEvent(AttributeRefreshEvent);
		}

		//接受服务器返回提交任务结果
		public void OnSubmitTaskRet(uint uTaskID, bool bSubmited)
		{
			UIMgr.instance.SetCenterFlower(false);
			if (bSubmited)
			{
				// The completable mark is dropped before the lookup, so it is cleared even when
				// the task is missing. In that case the method returns early, and neither the
				// panel refresh nor UpdateNaviBtn runs.
				RemoveCanCompleteTask(uTaskID);
				Task task = TaskSet.GetTaskByTaskId(uTaskID);
				if (task == null)
				{
					return;
				}
				// The task moves from in progress to completed. Daily tasks also have their daily
				// entry set to completed. Other tasks post TaskListChanged, fire FinishTaskCount,
				// and switch to the available panel when nothing is left in progress.
				TaskSet.RemoveTask(uTaskID);
				TaskSet.AddCompletedTask(task);

				//日常任务
				if (task.TaskTemplet.TaskType == TaskType.TT_DAILY)
				{
					TaskSet.ChangeDailyTaskState(uTaskID, DaliyTaskState.DALIYTASK_COMPLETED);
				}
				else
				{
					StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
					//检查是否还有正在执行的任务
					if (TaskSet.ProcessTaskList.Count <= 0)
					{
						UIMgr.instance.SendMessage<UIQuest>("SwitchToAvailablePanel");
					}
					LogicEvent queryEvent = new LogicEvent();
					queryEvent.Type = LogicEventType.TaskListChanged;
					queryEvent.SameTickDel = true;
					Singleton<LogicEventSystem>.Instance.PostLogicEvent(queryEvent);

					Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.FinishTaskCount,null,null);
				}
				UIMgr.instance.SendMessage<UIQuest>("UpdateCurTaskPanel");

				SoundManager.instance.PlaySoundEffect("RW_Success");
			}
			UIMgr.instance.SendMessage<UICity>("UpdateNaviBtn");
		}

		//接受服务器返回放弃任务结果
		public void OnGiveupTaskRet(uint uTaskID, bool bGiveup)
		{
			UIMgr.instance.SetCenterFlower(false);
			if (bGiveup)
			{
				// After removal the task is neither in progress nor completed, so it can appear in
				// TakableTaskList again if its take conditions still pass.
				TaskSet.RemoveTask(uTaskID);
				//日常任务
				TaskSet.ChangeDailyTaskState(uTaskID, DaliyTaskState.DALIYTASK_GIVEUP);

				UIMgr.instance.SendMessage<UIQuest>("UpdateCurTaskPanel");
			}
			UIMgr.instance.SendMessage<UICity>("UpdateNaviBtn");
		}

		public void OnRefreshDaliyTaskStarRet(uint uStar)
		{
			UIMgr.instance.SetCenterFlower(false);
			// Applies the new star count to the daily entry for the id remembered by
			// RefreshDaliyTaskStar. If that entry is missing, only the indicator changes.
			TaskDaily taskDaily = TaskSet.GetTaskDaily(m_uRefreshTaskID);
			if (taskDaily != null)
			{
				taskDaily.Star = uStar;
				UIMgr.instance.SendMessage<UIQuest>("UpdateTakenDailyTask");
			}
		}

		public void OnCheckTaskState(uint uTaskID,uint uState)
		{
			var task = TaskSet.GetTaskByTaskId(uTaskID);
			for(int i = 0 ; i < task.GetCompleteTaskConditionCount() ; i++)
			{
				CompleteTaskCondition var = task.GetCompleteTaskConditionByIndex(i);
				// Only conditions of type 31, cast to ZWCompleteTaskCombatPower, take the answer:
				// a state of 1 marks them complete, and any other value marks them not complete.
				if( var.TaskCompleteConditionType == 31u)
				{
					ZWCompleteTaskCombatPower t = var as ZWCompleteTaskCombatPower;
					t.SetCompleteState(uState == 1);
				}
			}
		}
		
		public TaskTemplet GetNextInactiveTask()
		{
			// The first loop gathers the pretask ids named by completed main tasks. The second
			// loop picks the first completed main task in CompletedTaskList order that none of
			// those names, meaning a completed main task with no completed main task after it. For
			// example, with main tasks 10 and 11 done and 11 requiring 10, pretaskList is [10] and
			// uMaxcompletedID becomes 11. The last loop then returns an uncompleted non-daily
			// template whose completed pretask is 11, such as 12.
			List<uint> pretaskList = new List <uint>();
			uint uMaxcompletedID = 0;
            List<CompletedTask> taskCompletedList = TaskSet.CompletedTaskList;
            for (int i = 0; i < taskCompletedList.Count; i++)
			{
                TaskTemplet completedTaskTempleate = Singleton<TaskFactory>.Instance.GetTaskTemplet(taskCompletedList[i].TaskId);
				for (int j = 0; j < completedTaskTempleate.GetTakeConditionCount(); j++)
				{
					TakeTaskCondition condition = completedTaskTempleate.GetTaskConditionByIndex(j);
					if (condition.TakeTaskType == 1u)
					{
						ZWTakeTaskPretask pretask =  condition as ZWTakeTaskPretask;
						if (completedTaskTempleate.TaskType == TaskType.TT_MAIN)
						{
							pretaskList.Add (pretask.PretaskId);
						}
					}
				}
			}
			
			for (int i = 0; i < TaskSet.CompletedTaskList.Count; i++)
			{
				if (!pretaskList.Contains(TaskSet.CompletedTaskList[i].TaskId))
				{
					TaskTemplet completedTaskTempleate = Singleton<TaskFactory>.Instance.GetTaskTemplet(TaskSet.CompletedTaskList[i].TaskId);
					if (completedTaskTempleate.TaskType == TaskType.TT_MAIN)
					{
						uMaxcompletedID = TaskSet.CompletedTaskList[i].TaskId;
						break;
					}
				}
			}
			
			Dictionary<uint, TaskTemplet>.Enumerator iter = 
				Singleton<TaskFactory>.Instance.TaskTempletDict.GetEnumerator();
			while(iter.MoveNext())
			{
				//是否日常任务
				if (iter.Current.Value.TaskType == TaskType.TT_DAILY)
				{
					continue;
				}
				// If no completed main task was picked, uMaxcompletedID stays 0, and only a
				// completed pretask id of 0 could match.
				if (!m_playerData.TaskSystem.TaskSet.IsTaskCompleted(iter.Current.Key))
				{
					TaskTemplet taskTemplet = iter.Current.Value;
					int nNeedTakeCount = taskTemplet.GetTakeConditionCount();
					for (int i = 0; i < nNeedTakeCount; ++i)
					{
						TakeTaskCondition takeCondition = taskTemplet.GetTaskConditionByIndex(i);
						if (takeCondition.TakeTaskType == 1u)
						{
							ZWTakeTaskPretask pretask = takeCondition as ZWTakeTaskPretask;
							if(!m_playerData.TaskSystem.TaskSet.IsTaskCompleted(pretask.PretaskId))
							{
								// This continue moves to the template's next take condition, not
								// the next template.
								continue;
							}
							if (pretask.PretaskId == uMaxcompletedID)
							{
								return iter.Current.Value;
							}
						}
					}
				}
			}

			DebugConsole.LogWarning("未获取到下一条未激活的任务！");
			return null;
		}
		
		public TaskTemplet GetNextInactiveMainTask()
		{
			// Returns the first uncompleted main template in the factory dictionary's enumeration
			// order. It checks neither take conditions nor whether the task is already in
			// progress.
			Dictionary<uint, TaskTemplet>.Enumerator iter =
				Singleton<TaskFactory>.Instance.TaskTempletDict.GetEnumerator();
			while (iter.MoveNext())
			{
				if (iter.Current.Value.TaskType == TaskType.TT_MAIN)
				{
					if (!m_playerData.TaskSystem.TaskSet.IsTaskCompleted(iter.Current.Key))
					{
						return iter.Current.Value;
					}
				}
			}
			return null;
		}
		
		public Task GetNaviTask()
		{
			// Clears m_CurrentTaskID, so a later GetCurrentTask falls back to the first
			// in-progress main task. The search order is: a takeable main task not marked
			// completable, then a completable in-progress main task, then any in-progress main
			// task; the result is null if none is found.
			m_CurrentTaskID = 0;
			List<Task> aAbleTask = TakableTaskList();
			Dictionary<uint, Task> aTakestask = TaskSet.ProcessTaskList;
			
			Task navi = null;
			
			if (aAbleTask.Count > 0)
			{
				navi = GetSpecifiedTask(aAbleTask.ToArray(), TaskType.TT_MAIN, false);//可以接的主线任务
			}
			if (aTakestask.Count > 0)
			{
				if (navi == null)
				{
					navi = GetSpecifiedTask(aTakestask.Values.ToArray(), TaskType.TT_MAIN, true);//可提交的主线任务
				}
				if (navi == null)
				{
					navi = GetSpecifiedTask(aTakestask.Values.ToArray(), TaskType.TT_MAIN, false);//正在做的主线任务
				}
			}
			return navi;
		}
		
		private Task GetSpecifiedTask(Task[] tasks, TaskType taskType, bool isComplete)
		{
			// Returns the first task whose type matches and whose IsCanComplete result equals
			// isComplete.
			for (int i = 0; i < tasks.Length; i++)
			{
				if (tasks[i].TaskTemplet.TaskType == taskType && IsCanComplete(tasks[i].TaskId) == isComplete)
				{
					return tasks[i];
				}
			}
			return null;
		}

		//刷新日常任务状态
		public List<TaskDaily> RefreshAllDailyTask()
		{
			// Copies TaskDailyList, then adds each new entry both to the TaskSet through
			// AddTaskDaily and to this copy.
			List<TaskDaily> dailyList = new List<TaskDaily>(TaskSet.TaskDailyList);
			string record = GameClient.Instance.SelfPlayer.Data.GetAttribute("dailytaskrecord").AttributeValue.AsString();
			// The attribute holds task ids separated by ';' with empty parts dropped, so "3;5;"
			// gives 3 and 5. uint.Parse throws FormatException on a part that is not a number.
			string[] recordItem = record.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < recordItem.Length; i++)
			{
				uint uTaskID = uint.Parse(recordItem[i]);
				TaskDaily taskDaily = dailyList.Find((TaskDaily daily) =>
					{
						return daily.TaskID == uTaskID;
					});
				// Ids already in the list keep their entry unchanged. A new id gets star 1 and
				// state 0. Entries whose ids are not in the record stay in the list.
				if (taskDaily == null)
				{
					taskDaily = new TaskDaily();
					taskDaily.TaskID = uTaskID;
					taskDaily.Star = 1;
					taskDaily.State = 0u;
					TaskSet.AddTaskDaily(taskDaily);
					dailyList.Add(taskDaily);
				}
			}

			return dailyList;
		}

		//是否任务系统显示红点图标
		public bool IsShowRedPoint()
		{
			// Short-circuits left to right, so the TakableTaskList scan runs only when no taken
			// task is completable.
			return IsTakenTaskRedPoint() || IsCanTakeTaskRedPoint() || IsDailyTaskRedPoint();
		}

		//是否可提交红点
		public bool IsTakenTaskRedPoint()
		{
			// Skips daily tasks, which IsDailyTaskRedPoint covers separately.
			Dictionary<uint, Task>.Enumerator iter = TaskSet.ProcessTaskList.GetEnumerator();
			while (iter.MoveNext())
			{
				//是否日常任务
				if (iter.Current.Value.TaskTemplet.TaskType == TaskType.TT_DAILY)
				{
					continue;
				}
				if (IsCanComplete(iter.Current.Value.TaskId))
				{
					return true;
				}
			}
			return false;
		}


		//是否可接取红点
		public bool IsCanTakeTaskRedPoint()
		{
			// TakableTaskList already leaves out daily templates, so this returns true exactly
			// when that list is not empty.
			List<Task> aTakableTask = TakableTaskList();
			for (int i = 0; i < aTakableTask.Count; i++)
			{
				//是否日常任务
				if (aTakableTask[i].TaskTemplet.TaskType == TaskType.TT_DAILY)
				{
					continue;
				}
				return true;
			}
			return false;
		}
		//是否有新的日常任务
		public bool IsDailyTaskRedPoint()
		{
			uint uLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			// Never shows below the daily system's open level. At or above it, any daily entry in
			// state 0 (given to new entries by RefreshAllDailyTask) or state 1 (set on take by
			// OnTakeTaskRet) counts.
			if (uLevel >= SystemOpenLevelTable.instance.MeiRiRenWuOpenInfo.SystemOpenLvl)
			{
				for (int i = 0; i < TaskSet.TaskDailyList.Count; i++)
				{
					if (TaskSet.TaskDailyList[i].State == 0u 
					   || TaskSet.TaskDailyList[i].State == 1u)
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Update()
		{

		}

	}

}
