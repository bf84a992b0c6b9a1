/*
 * Builds and runs a three-tab quest window: tasks in progress, tasks that can be taken, and daily
 * tasks. Each tab Transform maps in m_mapPage to a page builder. OnChangedPage records the tab in
 * m_CurToggle, picks the list-item template and calls that builder. The builder destroys the old
 * items, sorts the player's tasks, clones one item per task named with its task id, and selects
 * the first. Selecting an item stores it in m_CurShowTask and fills the right-hand detail panel;
 * every action handler later parses that item's name back into a task id. Init subscribes to
 * player attribute changes and OnDestroy unsubscribes; those changes keep the daily tab's
 * visibility and the currency labels current.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIQuest : UILogicBase
    {
        /// <summary>
        /// Scroll-view parent of the cloned list items; ClearList destroys them on every page
        /// rebuild.
        /// </summary>
        Transform m_tCurQuests;
        Transform m_ProcessToggle;
        Transform m_TakableToggle;
        Transform m_DailyToggle;
        Transform m_TaskDescribe;
        /// <summary>
        /// Star-effect panel, looked up only on the first visit to the daily tab; PlayStarEffect
        /// dereferences it, so star effects need that visit first.
        /// </summary>
        Transform m_PlayEffectPanel;
        /// <summary>
        /// Active tab, used as the key into m_mapPage and compared by the detail methods to decide
        /// which buttons to wire. It must be set before UpdateCurTaskPanel or ClearShowContent
        /// runs.
        /// </summary>
        Transform m_CurToggle;
        /// <summary>
        /// Single action button of the ordinary-task detail area, rewired each time an ordinary
        /// task is selected.
        /// </summary>
        GameObject btnTask;
        /// <summary>
        /// Invisible collider over part of the detail panel; SetTaskListDrag turns it on at the
        /// start of a page switch and off 0.5 s later.
        /// </summary>
        GameObject m_BackBoxCollider;
        /// <summary>
        /// Template cloned for list items: Toggle1 on the daily tab and Toggle2 on the others. Both
        /// templates stay hidden, and each clone is activated explicitly.
        /// </summary>
        GameObject m_gCurQuestTemplate;
        /// <summary>
        /// Currently selected list item. Its GameObject name is the task id, and the take, submit,
        /// give-up, complete and refresh handlers all parse it.
        /// </summary>
        GameObject m_CurShowTask;
        /// <summary>
        /// Clones created for the current page, so the next rebuild can destroy exactly these.
        /// </summary>
        List<Transform> m_CurTaskList = new List<Transform>();
        /// <summary>
        /// Three reward slots of the ordinary detail area; the award code only ever fills slot 0,
        /// so a later item award overwrites an earlier one.
        /// </summary>
        List<GameObject> m_RewardItemList;
        bool m_bInited;                     //界面是否初始化过了
        bool m_bIsGuideOnce;                //是否是这个任务期间第一次点击当前进行界面
        bool m_bIsOnce;                     //是否是第一次点击任务
        bool m_bIsNoviceGuide;              //是否在新手引导状态中

        /// <summary>
        /// Star effect asset path; {0} is filled with 1 to 5 when the daily tab first loads its
        /// effects.
        /// </summary>
        private readonly string EFFECT_STAR_PATH = "Effects/UI/UIRenwu/Effect_MeiRiRenWu_Star{0}.zwres";

        /// <summary>
        /// Asset path of this window, kept static so it can be read without an instance.
        /// </summary>
        public static string assetUrl = "UI/UIRenwu.zwres";

        /// <summary>
        /// Tab Transform to page builder. Its keys are also the objects whose clicks are routed to
        /// OnChangedPage.
        /// </summary>
        private Dictionary<Transform, Action> m_mapPage = new Dictionary<Transform, Action>();
        public enum UIQuestPage
        {
            Process = 0,
            Takable = 1,
            Daily = 2
        }

        void Awake()
        {
            // ChangeUi runs before Init, so whatever it sets up is in place before any lookups or
            // page builds.
            ChangeUi(typeof(UIQuest));
            // Init runs only while m_bInited is false, and the flag is set right after, so the
            // handlers, subscriptions and collider are created once per instance.
            if (!m_bInited)
            {
                Init();
            }
            m_bInited = true;
        }

        private void Init()
        {
            // Every later lookup is a path below Camera/Anchor; a renamed child in the prefab
            // makes FindChild return null and the chained call fail.
            Transform window = this.transform.FindChild("Camera/Anchor");
            m_tCurQuests = window.FindChild("Panel_Yijie1");
            m_TaskDescribe = window.FindChild("Panel_You");
            m_PlayEffectPanel = null;
            btnTask = m_TaskDescribe.FindChild("GameObject1/Image Button_Queding").gameObject;
            // The two templates get different UIToggle groups. In NGUI, toggles in the same
            // non-zero group are mutually exclusive, so clones of one template act as one radio
            // set, apart from clones of the other.
            m_tCurQuests.FindChild("Toggle1").GetComponent<UIToggle>().@group = 20;
            m_tCurQuests.FindChild("Toggle2").GetComponent<UIToggle>().@group = 21;
            // Templates are hidden, so only the activated clones show in the list.
            m_tCurQuests.FindChild("Toggle1").gameObject.SetActive(false);
            m_tCurQuests.FindChild("Toggle2").gameObject.SetActive(false);
            // Dragging is turned off when the items fit the view, and spring-back momentum applies
            // when they don't.
            m_tCurQuests.GetComponent<UIScrollView>().disableDragIfFits = true;
            m_tCurQuests.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
            // The sound component goes on the templates, so every clone made with Instantiate
            // carries it too.
            m_tCurQuests.FindChild("Toggle1").gameObject.AddComponent<PlaySoundEffect>();
            m_tCurQuests.FindChild("Toggle2").gameObject.AddComponent<PlaySoundEffect>();

            UIEventListener.Get(window.FindChild("Panel_Di/Image Button").gameObject).onClick += OnClose;

            // The help panel opens with its scroll view reset to the top, so it doesn't keep the
            // previous scroll offset.
            UIEventListener.Get(window.Find("Panel_Di/Sprite_Daizizuo/Sprite").gameObject).onClick = delegate (GameObject go)
            {
                window.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
                window.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
            };

            UIEventListener.Get(window.FindChild("Panel_Bangzhu/Button").gameObject).onClick = delegate (GameObject go)
            {
                window.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
            };

            m_ProcessToggle = window.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle1");
            m_TakableToggle = window.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle2");
            m_DailyToggle = window.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle3");

            // Order matters: OnClickQuestInfo writes awards only into index 0 and hides all three.
            m_RewardItemList = new List<GameObject>();
            m_RewardItemList.Add(m_TaskDescribe.FindChild("GameObject1/Image Button_1").gameObject);
            m_RewardItemList.Add(m_TaskDescribe.FindChild("GameObject1/Image Button_2").gameObject);
            m_RewardItemList.Add(m_TaskDescribe.FindChild("GameObject1/Image Button_3").gameObject);

            // One entry per tab. Adding a tab means adding a key here, or m_mapPage[m_CurToggle]
            // throws for it.
            m_mapPage.Add(m_ProcessToggle, UpdateProcessTaskPanel);
            m_mapPage.Add(m_TakableToggle, UpdateAvailableTaskPanel);
            m_mapPage.Add(m_DailyToggle, UpdateDailyTaskPanel);

            foreach (Transform toggle in m_mapPage.Keys)
            {
                UIEventListener.Get(toggle.gameObject).onClick += OnChangedPage;
            }

            // Builds the in-progress page first. This already starts the SetTaskListDrag
            // coroutines; they touch m_BackBoxCollider only after their first yield, after Init
            // has created it below, and they check it for null anyway.
            OnChangedPage(m_ProcessToggle.gameObject);

            // Unsubscribed in OnDestroy. Without that, the player data would keep calling into a
            // destroyed window.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += OnPlayerChanged;
            int nLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            // The daily tab shows only when the level reaches the system's open level. Example:
            // open level 20 and level 19 hides it; level 20 shows it. OnPlayerChanged repeats this
            // on level change.
            m_DailyToggle.gameObject.SetActive(nLevel >= SystemOpenLevelTable.instance.MeiRiRenWuOpenInfo.SystemOpenLvl ? true : false);
            // Runs the current builder again, reselects the item, and sets the red dots on the
            // tabs, which OnChangedPage does not do.
            UpdateCurTaskPanel();
            // isInit true also wires the currency buttons; later refreshes pass false, so handlers
            // are not assigned again.
            SetResCountPanel(window.FindChild("Panel_Di"), true);

            // Adds a child collider of 515 by 532 at local (-350, -70) under the detail panel. It
            // starts inactive and takes raycasts for that area only while SetTaskListDrag has it
            // switched on.
            GameObject Back = NGUITools.AddChild(m_TaskDescribe.gameObject);
            Back.name = "BoxCollider";
            Back.transform.localPosition = new Vector3(-350f, -70f, 0f);
            BoxCollider bx = Back.AddComponent<BoxCollider>();
            bx.size = new Vector3(515, 532, 1);
            m_BackBoxCollider = bx.gameObject;
            m_BackBoxCollider.AddComponent<UILabel>().text = null;
            m_BackBoxCollider.SetActive(false);
        }

        void Start()
        {
            // Runs in Start, after Awake has finished Init.
            BeginUi(this.gameObject);
        }

        void OnDestroy()
        {
            // The player may already be gone when the window is torn down; then there is nothing
            // to unsubscribe from.
            if (GameClient.Instance.SelfPlayer == null)
                return;
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= OnPlayerChanged;
        }

        protected override void OnShow()
        {
 
        }

        /// <summary>
        /// Opens the window straight on the daily tab. The page is built twice: once in
        /// OnChangedPage, and again in UpdateCurTaskPanel, which also refreshes the red dots. The
        /// toggle visual is set after a short delay.
        /// </summary>
        public void OpenQuickDailyTaskPanel()
        {
            OnChangedPage(m_DailyToggle.gameObject);
            UpdateCurTaskPanel();
            StartCoroutine(RefreshToggleStage(m_DailyToggle));
        }

        /// <summary>
        /// 刷新页签的选中状态
        /// 必须在显示完gameobject后调用 所以协程延迟调用
        /// </summary>
        IEnumerator RefreshToggleStage(Transform ToggleObject)
        {
            yield return new WaitForSeconds(0.05f);
            
            ToggleObject.GetComponent<UIToggle>().@value = true;
        }

        public void UpdateCurTaskPanel()
        {
            // Needs m_CurToggle to be a key of m_mapPage. The builder selects its first item when
            // the list is not empty, so m_CurShowTask usually already points at a fresh clone
            // below.
            m_mapPage[m_CurToggle]();
            if (m_CurShowTask != null)
            {
                // The selected item's name is parsed as a task id, and the template's type picks
                // the detail path: daily tasks use the daily panel, all others the ordinary one.
                TaskTemplet curTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(uint.Parse(m_CurShowTask.name));
                if (curTemplet.TaskType == TaskType.TT_DAILY)
                {
                    OnClickDailyTaskInfo(m_CurShowTask);
                }
                else
                {
                    OnClickQuestInfo(m_CurShowTask);
                }
            }

            ShowRedPoint();
        }

        //已接界面
        public void UpdateProcessTaskPanel()
        {
            //判断新手引导
             if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name) && !m_bIsNoviceGuide)
             {
                 // The flag lets this page report the guide step only the first time the guide
                 // check passes.
                 m_bIsNoviceGuide = true;
                 Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UIQuest/Camera/Anchor");
             }
            // Old clones are destroyed before the new ones are built; Unity only removes them at
            // the end of the frame.
            ClearList(m_CurTaskList);
            TaskSystem taskSystem = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            Dictionary<uint, Task> curTasks = taskSystem.TaskSet.ProcessTaskList;
            // The dictionary values are copied into an array so SortTasks can bucket them.
            Task[] temp = new Task[curTasks.Values.Count];
            curTasks.Values.CopyTo(temp, 0);
            // SortTasks keeps only main, challenge and branch tasks, so task types other than
            // these never reach the list.
            Task[] taskSorted = SortTasks(temp);
            int originalCurTasksPos = 145;
            GameObject gFirstObj = null;

            for (int i = 0; i < taskSorted.Length; i++)
            {
                if (taskSorted[i].TaskTemplet.TaskType == TaskType.TT_DAILY)
                    continue;
                GameObject goTask = GameObject.Instantiate(m_gCurQuestTemplate) as GameObject;
                goTask.transform.parent = m_tCurQuests;
                TransformHelper.ResetTransform(goTask.transform);
                // Items are stacked 100 units apart starting at 145: indices 0, 1 and 2 land at y
                // 145, 45 and -55.
                goTask.transform.localPosition = new Vector3(0, originalCurTasksPos - i * 100, 0);

                // The first clone is selected after the loop, which fills the detail panel and
                // wires the action button.
                if (i == 0)
                    gFirstObj = goTask;
                UIEventListener.Get(goTask).onClick = OnClickQuestInfo;
                // SetTaskItemUI renames the clone to the task id; every later click handler
                // depends on that name.
                SetTaskItemUI(goTask, taskSorted[i]);
                m_CurTaskList.Add(goTask.transform);
                goTask.SetActive(true);
            }

            // With an empty list, the detail panel is blanked instead of left showing the
            // previously selected task.
            if (taskSorted.Length > 0)
            {
                OnClickQuestInfo(gFirstObj);
            }
            else
            {
                ClearShowContent();
            }
        }

        //可接列表
        public void UpdateAvailableTaskPanel()
        {
            //判断新手引导
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name) && !m_bIsGuideOnce)
            {
                // On this page the guide check also turns off the takable tab's collider and
                // reports the guide step with an empty path.
                m_bIsNoviceGuide = true;
                m_TakableToggle.gameObject.GetComponent<BoxCollider>().enabled = false;//禁用碰撞
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
            ClearList(m_CurTaskList);

            // Takable tasks come from the task system, not the live task set. That is why
            // OnClickQuestInfo falls back to TaskFactory when the id is not among the player's
            // tasks.
            List<Task> takableTasks = GameClient.Instance.SelfPlayer.Data.TaskSystem.TakableTaskList();//获取可接任务
            Task[] temp = new Task[takableTasks.Count];
            takableTasks.CopyTo(temp);

            Task[] taskSorted = SortTasks(temp);//任务排序

            // Same layout as the in-progress page: y = 145 - i * 100.
            int originalCurTasksPos = 145;
            GameObject goFirstObj = null;               //第一个task的GameObject
            for (int i = 0; i < taskSorted.Length; i++)
            {
                if (taskSorted[i].TaskTemplet.TaskType == TaskType.TT_DAILY)
                    continue;
                GameObject goTask = GameObject.Instantiate(m_gCurQuestTemplate) as GameObject;
                goTask.transform.parent = m_tCurQuests;
                TransformHelper.ResetTransform(goTask.transform);
                goTask.transform.localPosition = new Vector3(0, originalCurTasksPos - i * 100, 0);

                if (i == 0)
                    goFirstObj = goTask;
                UIEventListener.Get(goTask).onClick = OnClickQuestInfo;
                SetTaskItemUI(goTask, taskSorted[i]);         //设置任务列表项的界面元素
                m_CurTaskList.Add(goTask.transform);
                goTask.SetActive(true);
            }

            if (taskSorted.Length > 0)
            {
                OnClickQuestInfo(goFirstObj);
            }
            else
            {
                ClearShowContent();
            }
        }

        public void UpdateDailyTaskPanel()
        {
            // The daily page lists TaskDaily records (state, star) rather than Task objects, and
            // builds a Task from the factory only for display.
            ClearList(m_CurTaskList);

            TaskSet taskSet = GameClient.Instance.SelfPlayer.Data.TaskSystem.TaskSet;

            int originalDailyTasksPos = 145;
            GameObject goFirstObj = null;
            // The daily records are refreshed before sorting, so the list reflects current states.
            GameClient.Instance.SelfPlayer.Data.TaskSystem.RefreshAllDailyTask();
            // Order: taken, then not taken, then completed, then given up. Records in any other
            // state are left out.
            List<TaskDaily> dailyTasks = SortDailyTask(taskSet.TaskDailyList);
            for (int i = 0; i < dailyTasks.Count; i++)
            {
                GameObject goTask = GameObject.Instantiate(m_gCurQuestTemplate) as GameObject;
                // Named before SetTaskItemUI, which writes the same id again.
                goTask.name = dailyTasks[i].TaskID.ToString();
                goTask.transform.parent = m_tCurQuests;
                TransformHelper.ResetTransform(goTask.transform);
                goTask.transform.localPosition = new Vector3(0, originalDailyTasksPos - i * 100, 0);

                if (i == 0)
                    goFirstObj = goTask;

                // A fresh task from the factory carries template data. SetTaskItemUI looks up the
                // player's own copy separately to decide the check mark.
                Task task = Singleton<TaskFactory>.Instance.CreateTask(dailyTasks[i].TaskID);
                SetTaskItemUI(goTask, task);
                // Daily items route clicks to the daily detail path, not OnClickQuestInfo.
                UIEventListener.Get(goTask).onClick = OnClickDailyTaskInfo;
                m_CurTaskList.Add(goTask.transform);
                goTask.SetActive(true);
            }

            if (dailyTasks.Count > 0)
            {
                OnClickDailyTaskInfo(goFirstObj);
            }
            else
            {
                ClearShowContent();
            }
        }

        /// <summary>
        /// Finds the first daily record in the TAKEN state, shows its detail panel and lights that
        /// many stars, then stops. With none taken, nothing changes. Star effects need
        /// m_PlayEffectPanel, which exists only after the daily tab has been opened.
        /// </summary>
        public void UpdateTakenDailyTask()
        {
            TaskSet set = GameClient.Instance.SelfPlayer.Data.TaskSystem.TaskSet;
            for (int i = 0; i < set.TaskDailyList.Count; i++)
            {
                if (set.TaskDailyList[i].State == (uint)DaliyTaskState.DALIYTASK_TAKEN)
                {
                    SetDailyTask(set.TaskDailyList[i]);
                    PlayStarEffect(set.TaskDailyList[i].Star);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike OnChangedPage, this leaves the list template, the GameObject1/GameObject2
        /// visibility and the drag blocker unchanged. It only moves the tab and rebuilds through
        /// UpdateCurTaskPanel.
        /// </summary>
        public void SwitchToCurProcessPanel()
        {
            m_CurToggle = m_ProcessToggle;
            m_ProcessToggle.GetComponent<UIToggle>().@value = true;
            UpdateCurTaskPanel();
        }

        public void SwitchToAvailablePanel()
        {
            m_CurToggle = m_TakableToggle;
            m_TakableToggle.GetComponent<UIToggle>().@value = true;
            UpdateCurTaskPanel();
        }

        /// <summary>
        /// Tween callback: hides the object the finished TweenScale belongs to.
        /// </summary>
        public void OnQuestDescRetract(TweenScale tw)
        {
            tw.gameObject.SetActive(false);
        }

        void OnClickSubmitQuest(GameObject button)
        {
            // The selected item's name is the task id. CurrentTaskID is set before moving so the
            // task system knows which task the NPC dialog is for.
            uint nId = Convert.ToUInt32(m_CurShowTask.name);

            GameClient.Instance.SelfPlayer.Data.TaskSystem.CurrentTaskID = nId;
            MoveToTaskNpcAndOpenDialog(nId);
            // MoveToTaskNpcAndOpenDialog has already closed the window; this call closes it again.
            OnClose(null);
        }

        /// <summary>
        /// Unlike submit, this path does not close the window itself; MoveToTaskNpcAndOpenDialog
        /// does.
        /// </summary>
        void OnClickTakeQuest(GameObject button)
        {
            //判断新手引导  特殊处理 如果点击的对象是新手指引对象开启新手指引

            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
            uint nId = Convert.ToUInt32(m_CurShowTask.name);
            GameClient.Instance.SelfPlayer.Data.TaskSystem.CurrentTaskID = nId;
            MoveToTaskNpcAndOpenDialog(nId);
        }

        void OnClickDoQuest(GameObject button)
        {
            uint idTask = uint.Parse(m_CurShowTask.name);
            GameClient.Instance.SelfPlayer.Data.TaskSystem.CurrentTaskID = idTask;
            TaskTemplet curTask = Singleton<TaskFactory>.Instance.GetTaskTemplet(idTask);
            // Challenge tasks only show a toast, telling the player to reach the challenge goal,
            // and do not move the player. Every other type heads for the dungeon entrance.
            if (curTask.TaskType == TaskType.TT_CHALLENGE)
            {
                UIMgr.instance.ShowToast("请达成挑战目标");
            }
            else
            {
                MoveToTaskDungeon(idTask);
            }
        }

        /// <summary>
        /// Fills the ordinary detail panel for a list item: task target text with progress, the
        /// description, rewards, and the action button that matches the tab. OnClickQuestInfo also
        /// runs for daily tasks when UpdateCurTaskPanel reselects, but then skips the rewards and
        /// button block.
        /// </summary>
        void OnClickQuestInfo(GameObject button)
        {
            button.GetComponent<UIToggle>().@value = true;
            m_CurShowTask = button;

            uint taskId = uint.Parse(button.name);
            TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;

            // Tasks the player holds come from the live set and carry progress. Takable ones fall
            // back to a new task from the factory.
            Task task = taskSys.TaskSet.GetTaskByTaskId(taskId);
            if (task == null)
            {
                task = Singleton<TaskFactory>.Instance.CreateTask(taskId);
            }

            string targetDesc = string.Empty;
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            DialogueTable ctable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
            TaskDialogue taskDialogue = ctable.GetDialogueByTaskID(task.TaskId);

            //发布人 交付人
            string strReleaser = string.Empty;
            // Names of the giving and receiving NPCs come from the task's Take and Complete
            // dialogue entries. The header line is added only when both names exist.
            if (taskDialogue.TaskDigMap.ContainsKey(TaskDialogueType.Take))
            {
                strReleaser = taskDialogue.TaskDigMap[TaskDialogueType.Take].Name;
            }
            string strConclusion = string.Empty;
            if (taskDialogue.TaskDigMap.ContainsKey(TaskDialogueType.Complete))
            {
                strConclusion = taskDialogue.TaskDigMap[TaskDialogueType.Complete].Name;
            }
            if (!string.IsNullOrEmpty(strReleaser) && !string.IsNullOrEmpty(strConclusion))
            {
                targetDesc += string.Format("发布人：{0}              交付人：{1} \n\n说明：", strReleaser, strConclusion);
            }
            // Condition briefs are appended in order. For a kill-monster condition, string.Format
            // runs over the whole accumulated text with only {0} supplied: the kill count capped
            // at the target. Example: 12 kills for a target of 10 shows 10.
            for (int i = 0; i < task.GetCompleteTaskConditionCount(); i++)
            {
                CompleteTaskCondition conditions = task.GetCompleteTaskConditionByIndex(i);
                targetDesc += conditions.CompleteConditionBrief;
                if (conditions.TaskCompleteConditionType == (uint)CompleteTaskType.KILLMONSTER)
                {
                    ZWCompleteTaskKillMonster killMonsterTask = conditions as ZWCompleteTaskKillMonster;
                    uint currentValue = killMonsterTask.GetCompleteConditionCurrentValue();
                    uint finalValue = killMonsterTask.GetCompleteConditionTargetValue();

                    currentValue = currentValue > finalValue ? finalValue : currentValue;
                    targetDesc = string.Format(targetDesc, currentValue);
                }
            }

            m_TaskDescribe.FindChild("Sprite_1/Label_2").GetComponent<UILabel>().text = targetDesc;
            m_TaskDescribe.FindChild("Sprite_2/Label_2").GetComponent<UILabel>().text = task.TaskTemplet.Describe;
            m_TaskDescribe.FindChild("Sprite_1/Label_1").gameObject.SetActive(true);
            m_TaskDescribe.FindChild("Sprite_2/Label_1").gameObject.SetActive(true);

            // Special case for the item named 40001. Its rewards are filled and the guide step
            // reported only on the first selection in this window instance, because m_bIsOnce
            // stays true afterwards.
            if (button.name == "40001")
            {
                if (!m_bIsOnce)
                {
                    for (int i = 0; i < task.TaskTemplet.GetTaskAwardCount(); i++)
                    {
                        TaskAward awd = task.TaskTemplet.GetTaskAwardByIndex(i);
                        switch ((TaskAwardType)awd.AwardType)
                        {
                            case TaskAwardType.AWARD_EXP:
                                {
                                    ZWTaskAwardExp award = awd as ZWTaskAwardExp;
                                    m_TaskDescribe.FindChild("GameObject1/Sprite_Jingyan/Label").GetComponent<UILabel>().text = award.AwardExp.ToString();
                                    m_TaskDescribe.FindChild("GameObject1/Sprite_Jingyan").gameObject.SetActive(true);
                                }
                                break;
                            case TaskAwardType.AWARD_MONEY:
                                {
                                    ZWTaskAwardMoney award = awd as ZWTaskAwardMoney;
                                    m_TaskDescribe.FindChild("GameObject1/Sprite_Jinbi/Label").GetComponent<UILabel>().text = award.AwardMoney.ToString();
                                    m_TaskDescribe.FindChild("GameObject1/Sprite_Jinbi").gameObject.SetActive(true);
                                }
                                break;
                            case TaskAwardType.AWARD_ITEM:
                                {
                                    ZWTaskAwardItem award = awd as ZWTaskAwardItem;
                                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(award.AwardItemId).Clone();
                                    int occ = GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsInt();
                                    // Item awards carry a class id: uint.MaxValue matches every
                                    // class, any other value only the player's schooltype. A
                                    // mismatch leaves the switch without filling the slot.
                                    if (award.OccID != uint.MaxValue && occ != (int)award.OccID)
                                    {
                                        break;
                                    }
                                    // Naming the slot with the item id is what OnRewardClick later
                                    // parses; until then the slot keeps its prefab name, which
                                    // begins with Image.
                                    m_RewardItemList[0].name = item.ID.ToString();
                                    UISprite icon = m_RewardItemList[0].transform.FindChild("Sprite_Zhuangbei").GetComponent<UISprite>();
                                    UISprite qualityBox = m_RewardItemList[0].transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                                    UILabel countLabel = m_RewardItemList[0].transform.FindChild("Label_Shuliang").GetComponent<UILabel>();
                                    UIEventListener.Get(m_RewardItemList[0]).onClick = OnRewardClick;
                                    icon.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(item.GetAttribute("atlas").AttributeValue.AsString());
                                    icon.transform.parent.gameObject.SetActive(true);
                                    icon.gameObject.SetActive(true);

                                    countLabel.text = award.AwardItemCount.ToString();
                                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(icon, qualityBox, item);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    //判断新手引导
                    if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(this.gameObject.name))
                    {
                        Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                    }
                }
                m_bIsOnce = true;
            }

            // Ordinary tasks always take this path, so the reward area is hidden and then refilled
            // from this task's awards. For 40001, on its first selection, that repeats the fill
            // above.
            if (task.TaskTemplet.TaskType != TaskType.TT_DAILY)
            {
                foreach (GameObject item in m_RewardItemList)
                {
                    item.SetActive(false);
                }
                m_TaskDescribe.FindChild("GameObject1/Sprite_Jingyan").gameObject.SetActive(false);
                m_TaskDescribe.FindChild("GameObject1/Sprite_Jinbi").gameObject.SetActive(false);
                // Experience and money each have one fixed label, so a second award of the same
                // type overwrites the first.
                for (int i = 0; i < task.TaskTemplet.GetTaskAwardCount(); i++)
                {
                    TaskAward awd = task.TaskTemplet.GetTaskAwardByIndex(i);
                    switch ((TaskAwardType)awd.AwardType)
                    {
                        case TaskAwardType.AWARD_EXP:
                            {
                                ZWTaskAwardExp award = awd as ZWTaskAwardExp;
                                m_TaskDescribe.FindChild("GameObject1/Sprite_Jingyan/Label").GetComponent<UILabel>().text = award.AwardExp.ToString();
                                m_TaskDescribe.FindChild("GameObject1/Sprite_Jingyan").gameObject.SetActive(true);
                            }
                            break;
                        case TaskAwardType.AWARD_MONEY:
                            {
                                ZWTaskAwardMoney award = awd as ZWTaskAwardMoney;
                                m_TaskDescribe.FindChild("GameObject1/Sprite_Jinbi/Label").GetComponent<UILabel>().text = award.AwardMoney.ToString();
                                m_TaskDescribe.FindChild("GameObject1/Sprite_Jinbi").gameObject.SetActive(true);
                            }
                            break;
                        case TaskAwardType.AWARD_ITEM:
                            {
                                ZWTaskAwardItem award = awd as ZWTaskAwardItem;
                                Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(award.AwardItemId).Clone();
                                int occ = GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsInt();
                                if (award.OccID != uint.MaxValue && occ != (int)award.OccID)
                                {
                                    break;
                                }
                                m_RewardItemList[0].name = item.ID.ToString();
                                UISprite icon = m_RewardItemList[0].transform.FindChild("Sprite_Zhuangbei").GetComponent<UISprite>();
                                UISprite qualityBox = m_RewardItemList[0].transform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
                                UILabel countLabel = m_RewardItemList[0].transform.FindChild("Label_Shuliang").GetComponent<UILabel>();
                                UIEventListener.Get(m_RewardItemList[0]).onClick = OnRewardClick;
                                icon.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(item.GetAttribute("atlas").AttributeValue.AsString());
                                // The icon is a direct child of slot 0, so activating the icon's
                                // parent reactivates the slot that the loop above hid.
                                icon.transform.parent.gameObject.SetActive(true);
                                icon.gameObject.SetActive(true);

                                countLabel.text = award.AwardItemCount.ToString();
                                // Here the icon and quality box are set one frame later through
                                // SetItemAndBox, not immediately as in the block above.
                                StartCoroutine(SetItemAndBox(icon, qualityBox, item));
                            }
                            break;
                        default:
                            break;
                    }
                }

                // The button is wired with '=', so each selection replaces the previous handler
                // instead of stacking handlers.
                btnTask.SetActive(true);
                if (m_CurToggle.Equals(m_TakableToggle))
                {
                    UIEventListener.Get(btnTask).onClick = OnClickTakeQuest;
                    btnTask.transform.FindChild("Label").GetComponent<UILabel>().text = "接受任务";
                }
                else if (m_CurToggle.Equals(m_ProcessToggle))
                {
                    // In progress: finishing is offered when the task can be completed; otherwise
                    // the button starts the task. For challenge tasks that start button stays
                    // hidden.
                    if (taskSys.IsCanComplete(task.TaskId))
                    {
                        UIEventListener.Get(btnTask).onClick = OnClickSubmitQuest;
                        btnTask.transform.FindChild("Label").GetComponent<UILabel>().text = "完成任务";
                    }
                    else
                    {
                        UIEventListener.Get(btnTask).onClick = OnClickDoQuest;
                        btnTask.transform.FindChild("Label").GetComponent<UILabel>().text = "立即动身";

                        bool bIsCanClickDoBtn = task.TaskTemplet.TaskType != TaskType.TT_CHALLENGE;
                        btnTask.transform.gameObject.SetActive(bIsCanClickDoBtn);
                    }
                }
            }
        }

        /// <summary>
        /// Daily counterpart of OnClickQuestInfo. Progress text comes from
        /// GetCompleteTaskConditionBrief, which adjusts values to the daily state, and the daily
        /// button panel is filled only when the daily tab is active.
        /// </summary>
        void OnClickDailyTaskInfo(GameObject button)
        {
            button.GetComponent<UIToggle>().@value = true;
            m_CurShowTask = button;

            uint taskId = uint.Parse(button.name);
            TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            Task task = taskSys.TaskSet.GetTaskByTaskId(taskId);
            if (task == null)
            {
                task = Singleton<TaskFactory>.Instance.CreateTask(taskId);
            }

            string targetDesc = string.Empty;
            for (int i = 0; i < task.GetCompleteTaskConditionCount(); i++)
            {
                targetDesc += GetCompleteTaskConditionBrief(task, i);
            }

            m_TaskDescribe.FindChild("Sprite_1/Label_2").GetComponent<UILabel>().text = targetDesc;
            m_TaskDescribe.FindChild("Sprite_2/Label_2").GetComponent<UILabel>().text = task.TaskTemplet.Describe;
            m_TaskDescribe.FindChild("Sprite_1/Label_1").gameObject.SetActive(true);
            m_TaskDescribe.FindChild("Sprite_2/Label_1").gameObject.SetActive(true);

            // The tab check keeps the daily panel from being filled while another tab is showing.
            if (m_CurToggle.Equals(m_DailyToggle) && task.TaskTemplet.TaskType == TaskType.TT_DAILY)
            {
                TaskDaily dailyTask = GetDailyTaskFromID(task.TaskId);
                SetDailyTask(dailyTask);
            }
        }

        /// <summary>
        /// Shows an item tooltip for a reward slot. Slots whose names still begin with Image have
        /// no item assigned, so only a warning is logged.
        /// </summary>
        void OnRewardClick(GameObject go)
        {
            string name = go.name;
            if (name.Substring(0, 5) != "Image")
            {
                uint id = uint.Parse(name);
                Item item = Singleton<ItemFactory>.Instance.CreateItem(id);
                if (item != null)
                {
                    Transform smp = go.transform.FindChild("Sprite_Zhuangbei");
                    UIWidget sw = smp.GetComponent<UIWidget>();
                    DynamicAttribute attri1 = item.GetAttribute("itemtips1");
                    DynamicAttribute attri2 = item.GetAttribute("itemtips2");

                    // Tooltip text: the item name, a blank line, then itemtips1 and itemtips2 on
                    // separate lines; either part is skipped when the attribute is missing.
                    string str = item.GetAttribute("name").AttributeValue.AsString() + "\n\n";
                    str += attri1 == null ? string.Empty : attri1.AttributeValue.AsString();
                    str += attri2 == null ? string.Empty : "\n" + attri2.AttributeValue.AsString();

                    // The tip is anchored to the icon's parent and sized from the icon widget.
                    TipsMgr.instance.ShowTips(str, smp.parent, sw);
                }
            }
            else
            {
                DebugConsole.LogWarning("获取奖励物品出错，物品名为：" + go.name);
            }
        }

        void MoveToTaskDungeon(uint taskId)
        {
            // The window closes before the move, whichever branch follows.
            OnClose(null);

            // In scene 2, with the player's x past 11.5, the dungeon select panel opens directly.
            // Anywhere else the player is sent to the UITeleGate entity, with 2 as the third
            // argument.
            if (GameClient.Instance.p_kWorld.p_nSceneID == 2 && GameClient.Instance.SelfPlayer.p_kEntityObject.gameObject().transform.position.x > 11.5f)
            {
                UIMgr.instance.ShowUi<UISelectDungeonPanel>();
                return;
            
            }
            GameClient.Instance.SelfPlayer.p_kPerformerController.MoveToEntity("UITeleGate", null, 2);

        }

        /// <summary>
        /// Walks to the NPC that gives the task, or, when BeAbleTakeTask reports the task can't be
        /// taken, to the NPC that receives it. On arrival it opens that NPC's dialog, then closes
        /// this window.
        /// </summary>
        void MoveToTaskNpcAndOpenDialog(uint taskId)
        {
            DialogueTable ctable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
            TaskDialogue taskDialogue = ctable.GetDialogueByTaskID(taskId);
            // Expects a Take dialogue entry, and a Complete entry when the task can't be taken;
            // unlike OnClickQuestInfo, this method does not check the keys.
            string strNpcHag = taskDialogue.TaskDigMap[TaskDialogueType.Take].Hag;
            if (!GameClient.Instance.SelfPlayer.Data.TaskSystem.BeAbleTakeTask(taskId, null))
            {
                strNpcHag = taskDialogue.TaskDigMap[TaskDialogueType.Complete].Hag;
            }
            // The callback runs when the move completes and passes the NPC template string to
            // UINpcDialogue. int.MaxValue is passed as the third argument.
            GameClient.Instance.SelfPlayer.p_kPerformerController.MoveToEntity(
                strNpcHag, new System.Action(() => {
                    UIMgr.instance.CreateAndSendMessage<UINpcDialogue, string>("SetNPCEntityTemplate", strNpcHag);
                }) , int.MaxValue);

            OnClose(null);
        }

        /// <summary>
        /// Scans every NPC entity and returns the place of the last one whose template matches;
        /// with no match it returns the zero vector.
        /// </summary>
        private Vector3 GetNPCPosition(string strHag)
        {
            List<Entity> kListEntity = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(NPC));
            Vector3 vec3Pos = new Vector3();

            for (int i = 0; i < kListEntity.Count; i++)
            {
                NPC npc = kListEntity[i] as NPC;

                if (npc.p_sEntityTemplate == strHag)
                {
                    vec3Pos = npc.p_kEntityObject.p_kPlace;
                }
            }
            return vec3Pos;
        }

        /// <summary>
        /// Sets up one list item: its name as the task id, the check mark, the type label for
        /// ordinary tasks, the title and the background color.
        /// </summary>
        void SetTaskItemUI(GameObject goTask, Task task)
        {
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;

            goTask.name = task.TaskId.ToString();
            if (task.TaskTemplet.TaskType == TaskType.TT_DAILY)
            {
                // isTaken here holds whether the daily state is COMPLETED. The check mark shows
                // for that, or when the player's own copy can complete while the record is still
                // TAKEN.
                TaskDaily dailyTask = GetDailyTaskFromID(task.TaskId);
                var dailycompletedTask = taskSys.TaskSet.GetTaskByTaskId(task.TaskId);
                bool isTaken = dailyTask.State == (uint)DaliyTaskState.DALIYTASK_COMPLETED;
                bool isCanComplete = dailycompletedTask != null && dailycompletedTask.IsCanComplete() && dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN;
                goTask.transform.FindChild("Background/Sprite_Gou").gameObject.SetActive(isTaken || isCanComplete);
            }
            else
            {
                // The type label is looked up in the string table under the enum name of the task
                // type.
                goTask.transform.FindChild("Background/Sprite/Label").GetComponent<UILabel>().text = strTable.GetString(task.TaskTemplet.TaskType.ToString());
                bool isCanComplete = taskSys.IsCanComplete(task.TaskId);
                // The ordinary template keeps its check mark at the root rather than under
                // Background, and the null check covers templates that lack it.
                Transform goky = goTask.transform.FindChild("Sprite_Gou");
                if (goky != null)
                {
                    goky.gameObject.SetActive(isCanComplete);
                }
            }
            goTask.transform.FindChild("Background/Label").GetComponent<UILabel>().text = task.TaskTemplet.Name;
            SetTaskColor(goTask, task);
        }

        /// <summary>
        /// Fills the daily detail panel. Rewards come from the player's level, multipliers from the
        /// task's star count, and the buttons shown depend on the record state and on whether the
        /// task can be completed.
        /// </summary>
        void SetDailyTask(TaskDaily dailyTask)
        {
            DaliyTaskRandomTable table = Singleton<DataTableMgr>.Instance.GetDataTable<DaliyTaskRandomTable>(DataTableName.DAILYTASKRANDOM_TABLE);
            AwradStarmultiple multiple = table.GetAwradStarmultiple(dailyTask.Star);

            GameObject btn_take = m_TaskDescribe.FindChild("GameObject2/Image Button_Jiequ").gameObject;
            GameObject btn_giveup = m_TaskDescribe.FindChild("GameObject2/Image Button_Fangqi").gameObject;
            GameObject btn_quickFinish = m_TaskDescribe.FindChild("GameObject2/Image Button_Kuaisu").gameObject;
            GameObject btn_Complete = m_TaskDescribe.FindChild("GameObject2/Image Button_Wancheng").gameObject;
            GameObject btn_refreshStar = m_TaskDescribe.FindChild("GameObject2/Image Button_Shuaxin").gameObject;
            GameObject btn_Go = m_TaskDescribe.FindChild("GameObject2/Image Button_Qianwang").gameObject;

            GameObject goExp = m_TaskDescribe.FindChild("GameObject2/Sprite_Jingyan/Label1").gameObject;
            GameObject goMoney = m_TaskDescribe.FindChild("GameObject2/Sprite_Jinbi/Label1").gameObject;
            GameObject goExpMul = m_TaskDescribe.FindChild("GameObject2/Sprite_Jingyan/Label2").gameObject;
            GameObject goMoneyMul = m_TaskDescribe.FindChild("GameObject2/Sprite_Jinbi/Label2").gameObject;
            GameObject goStarCostMoney = m_TaskDescribe.FindChild("GameObject2/Sprite_Shuaxin").gameObject;
            GameObject goFastCompleteCost = m_TaskDescribe.FindChild("GameObject2/Sprite_Kuaisu").gameObject; 

            // Assigned with '=', so repeated calls replace the handlers instead of stacking them.
            UIEventListener.Get(btn_take).onClick = OnClickTakeDailyTask;
            UIEventListener.Get(btn_giveup).onClick = OnGiveup;
            UIEventListener.Get(btn_quickFinish).onClick = OnQuickComplete;
            UIEventListener.Get(btn_Complete).onClick = OnComplete;
            UIEventListener.Get(btn_refreshStar).onClick = OnRefreshStar;
            UIEventListener.Get(btn_Go).onClick = OnGoToTask;

            goExp.GetComponent<UILabel>().text = GetDailyTaskAwardText(TaskAwardType.AWARD_EXP);
            goMoney.GetComponent<UILabel>().text = GetDailyTaskAwardText(TaskAwardType.AWARD_MONEY);
            // Multipliers are shown as 'x' plus the table value for this star count.
            goExpMul.GetComponent<UILabel>().text = "x" + multiple.expmultiple;
            goMoneyMul.GetComponent<UILabel>().text = "x" + multiple.moneymultiple;
            // Stars show only for taken or completed tasks. Example: Star = 3 lights Sprite_Xing1
            // to Sprite_Xing3 and hides 4 and 5.
            if (dailyTask.State == (uint)AssemblyCSharp.DaliyTaskState.DALIYTASK_COMPLETED || dailyTask.State == (uint)AssemblyCSharp.DaliyTaskState.DALIYTASK_TAKEN)
            {
                for (int i = 1; i <= 5; i++)
                {
                    m_TaskDescribe.FindChild("GameObject2/Sprite_Xing" + i).gameObject.SetActive((i <= dailyTask.Star));
                }
            }
            else
            {
                for (int i = 1; i <= 5; i++)
                {
                    m_TaskDescribe.FindChild("GameObject2/Sprite_Xing" + i).gameObject.SetActive(false);
                }
            }

            Task task = GameClient.Instance.SelfPlayer.Data.TaskSystem.TaskSet.GetTaskByTaskId(dailyTask.TaskID);
            // Completable means the player holds the task, its conditions are met, and the record
            // is still TAKEN.
            bool isCanComplete = task != null && (task.IsCanComplete() && dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN);
            // Taking is offered only while no other daily task is TAKEN, so at most one daily task
            // is in progress at a time.
            btn_take.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_NOTTAKE && !IsExistTakenDailyTask());
            // While TAKEN and not yet completable: go, give up, quick finish, refresh star and the
            // two cost labels show. Once completable, only the complete button remains.
            btn_Go.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN && !isCanComplete);
            btn_giveup.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN && !isCanComplete);
            btn_quickFinish.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN && !isCanComplete);
            btn_refreshStar.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN && !isCanComplete);
            goStarCostMoney.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN && !isCanComplete);
            goFastCompleteCost.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN && !isCanComplete);
            btn_Complete.SetActive(isCanComplete);
            goExpMul.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN);
            goMoneyMul.SetActive(dailyTask.State == (uint)DaliyTaskState.DALIYTASK_TAKEN);
        }

        /// <summary>
        /// Colors the list item background. Daily tasks are colored by record state; main, branch
        /// and challenge tasks by type. Any other type or state leaves the color unchanged.
        /// </summary>
        void SetTaskColor(GameObject goTask, Task task)
        {
            if (goTask == null || task == null)
            {
                return;
            }
            UISprite backImage = goTask.transform.FindChild("Background").GetComponent<UISprite>();
            if (task.TaskTemplet.TaskType == TaskType.TT_DAILY)
            {
                TaskDaily dailyTask = GetDailyTaskFromID(task.TaskId);
                switch ((DaliyTaskState)dailyTask.State)
                {
                    case DaliyTaskState.DALIYTASK_NOTTAKE:
                        backImage.color = ListItemBgSpriteName.Verdancy;
                        break;
                    case DaliyTaskState.DALIYTASK_TAKEN:
                    case DaliyTaskState.DALIYTASK_COMPLETED:
                        backImage.color = ListItemBgSpriteName.Green;
                        break;
                    case DaliyTaskState.DALIYTASK_GIVEUP:
                        backImage.color = ListItemBgSpriteName.Gray;
                        break;
                    default:
                        break;
                }
            }
            else if (task.TaskTemplet.TaskType == TaskType.TT_MAIN)
            {
                backImage.color = ListItemBgSpriteName.OrangeYellow;
            }
            else if (task.TaskTemplet.TaskType == TaskType.TT_BRANCH)
            {
                backImage.color = ListItemBgSpriteName.Verdancy;
            }
            else if (task.TaskTemplet.TaskType == TaskType.TT_CHALLENGE)
            {
                backImage.color = ListItemBgSpriteName.Orange;
            }
        }

        IEnumerator SetItemAndBox(UISprite itemSprite, UISprite boxSpriet, Item item)
        {
            // Waits one frame, then sets the icon and quality box.
            yield return null;
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(itemSprite, boxSpriet, item);
        }

        /// <summary>
        /// After fTime seconds, the blocker collider is active when bIsCanDrag is false and
        /// inactive when it is true. OnChangedPage calls it with (0, false) and then (0.5, true),
        /// so input over that area is blocked for about half a second.
        /// </summary>
        IEnumerator SetTaskListDrag(float fTime, bool bIsCanDrag)
        {
            yield return new WaitForSeconds(fTime);

            if (m_BackBoxCollider != null)
                m_BackBoxCollider.SetActive(!bIsCanDrag);
        }

        /// <summary>
        /// Formats one condition's brief with {0} = shown progress and {1} = target. An index past
        /// the condition count returns an empty string.
        /// </summary>
        string GetCompleteTaskConditionBrief(Task task, int nIndex)
        {
            string briefStr = string.Empty;
            if (nIndex < task.GetCompleteTaskConditionCount())
            {
                TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;
                CompleteTaskCondition condition = task.GetCompleteTaskConditionByIndex(nIndex);
                uint currentValue = condition.GetCompleteConditionCurrentValue();
                uint finalValue = condition.GetCompleteConditionTargetValue();
                // Progress is capped at the target: 7 of 5 shows 5.
                currentValue = currentValue > finalValue ? finalValue : currentValue;
                // Daily tasks override progress by record state: COMPLETED shows the full target,
                // NOT TAKEN or GIVE UP shows 0. Ordinary tasks show the full target once the task
                // set records them as completed.
                if (task.TaskTemplet.TaskType == TaskType.TT_DAILY)
                {
                    TaskDaily dailyTask = GetDailyTaskFromID(task.TaskId);
                    if (dailyTask.State == (uint)DaliyTaskState.DALIYTASK_COMPLETED)
                    {
                        currentValue = finalValue;
                    }
                    else if (dailyTask.State == (uint)DaliyTaskState.DALIYTASK_NOTTAKE || dailyTask.State == (uint)DaliyTaskState.DALIYTASK_GIVEUP)
                    {
                        currentValue = 0u;
                    }
                }
                else
                {
                    if (taskSys.TaskSet.IsTaskCompleted(task.TaskId))
                    {
                        currentValue = finalValue;
                    }
                }
                briefStr = string.Format(condition.CompleteConditionBrief, currentValue, finalValue);
            }
            return briefStr;
        }

        /// <summary>
        /// Returns the award text of one type. For experience or money it is the first matching
        /// award as an integer. Items are listed as 'id x count', one per line. Example: two item
        /// awards, 1001 x 2 and 1002 x 1, give two lines. No match gives an empty string.
        /// </summary>
        string GetTaskOneAwardText(Task task, TaskAwardType awardType)
        {
            string strAward = string.Empty;
            for (int i = 0; i < task.TaskTemplet.GetTaskAwardCount(); i++)
            {
                TaskAward awd = task.TaskTemplet.GetTaskAwardByIndex(i);
                if (awd.AwardType == (uint)awardType)
                {
                    switch ((TaskAwardType)awd.AwardType)
                    {
                        case TaskAwardType.AWARD_EXP:
                            ZWTaskAwardExp award_Exp = awd as ZWTaskAwardExp;
                            return ((int)award_Exp.AwardExp).ToString();
                        case TaskAwardType.AWARD_MONEY:
                            ZWTaskAwardMoney award_Money = awd as ZWTaskAwardMoney;
                            return ((int)award_Money.AwardMoney).ToString();
                        case TaskAwardType.AWARD_ITEM:
                            ZWTaskAwardItem award_Item = awd as ZWTaskAwardItem;
                            if (!string.IsNullOrEmpty(strAward))
                            {
                                strAward += "\n";
                            }
                            strAward += award_Item.AwardItemId + " x " + award_Item.AwardItemCount;
                            break;
                        default:
                            break;
                    }
                }
            }
            return strAward;
        }

        /// <summary>
        /// Daily rewards depend only on the player's level, looked up in the daily random table;
        /// any type other than money or experience gives an empty string.
        /// </summary>
        string GetDailyTaskAwardText(TaskAwardType awardType)
        {
            int nRoleLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            DaliyTaskRandomTable table = Singleton<DataTableMgr>.Instance.GetDataTable<DaliyTaskRandomTable>(DataTableName.DAILYTASKRANDOM_TABLE);
            DailyTaskAward award_money_Exp = table.GetDailyTaskAward(nRoleLevel);
            switch (awardType)
            {
                case TaskAwardType.AWARD_MONEY:
                    return award_money_Exp.Money.ToString();
                case TaskAwardType.AWARD_EXP:
                    return award_money_Exp.Exp.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Fills a row for a daily task that has not been taken. When it can be taken, the click
        /// handler is added with '+=', the button takes its hover sprite as normal and its collider
        /// is enabled. Otherwise the collider is disabled and the button shows its disabled sprite.
        /// </summary>
        void SetUnTakeDailyTask(Transform trans, TaskDaily dailyTask, bool isCantake)
        {
            GameObject btn_takeTask = trans.FindChild("Btn_TakeQuest").gameObject;
            if (isCantake)
            {
                UIEventListener.Get(btn_takeTask).onClick += OnClickTakeDailyTask;
                btn_takeTask.GetComponent<UIImageButton>().normalSprite = btn_takeTask.GetComponent<UIImageButton>().hoverSprite;
                btn_takeTask.GetComponent<UIImageButton>().GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                btn_takeTask.GetComponent<UIImageButton>().GetComponent<BoxCollider>().enabled = false;
                btn_takeTask.GetComponent<UIImageButton>().normalSprite = btn_takeTask.GetComponent<UIImageButton>().disabledSprite;
            }
            Task t = Singleton<TaskFactory>.Instance.CreateTask(dailyTask.TaskID);
            trans.FindChild("Lab_QuestTitle").GetComponent<UILabel>().text = t.TaskTemplet.Name;
            // Only the first condition's brief is shown, and rewards come from the level table,
            // not the task template.
            trans.FindChild("Lab_script_target").GetComponent<UILabel>().text = GetCompleteTaskConditionBrief(t, 0);
            trans.FindChild("Lab_script_target/Lab_AwardScript/Lab_EXP_result").GetComponent<UILabel>().text = GetDailyTaskAwardText(TaskAwardType.AWARD_EXP);
            trans.FindChild("Lab_script_target/Lab_AwardScript/Lab_Money_result").GetComponent<UILabel>().text = GetDailyTaskAwardText(TaskAwardType.AWARD_MONEY);
        }

        /// <summary>
        /// Destroy removes the objects at the end of the frame, so the list is cleared at once, but
        /// the old items stay in the hierarchy until then.
        /// </summary>
        void ClearList(List<Transform> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                UnityEngine.GameObject.Destroy(list[i].gameObject);
            }
            list.Clear();
        }

        /// <summary>
        /// Blanks both detail areas, hides their buttons, stars and reward slots, and finally hides
        /// GameObject1 and GameObject2 entirely.
        /// </summary>
        void ClearShowContent()
        {
            bool isDaily = false;
            if (m_CurToggle.Equals(m_DailyToggle))
            {
                isDaily = true;
            }
            m_TaskDescribe.FindChild("Sprite_1/Label_2").GetComponent<UILabel>().text = string.Empty;
            m_TaskDescribe.FindChild("Sprite_2/Label_2").GetComponent<UILabel>().text = string.Empty;
            m_TaskDescribe.FindChild("GameObject1/Sprite_Jinbi/Label").GetComponent<UILabel>().text = string.Empty;
            m_TaskDescribe.FindChild("GameObject1/Sprite_Jingyan/Label").GetComponent<UILabel>().text = string.Empty;
            m_TaskDescribe.FindChild("Sprite_1/Label_1").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("Sprite_2/Label_1").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject1/Image Button_Queding").gameObject.SetActive(false);

            foreach (GameObject item in m_RewardItemList)
            {
                item.SetActive(false);
            }

            m_TaskDescribe.FindChild("GameObject2/Sprite_Jinbi/Label1").GetComponent<UILabel>().text = string.Empty;
            m_TaskDescribe.FindChild("GameObject2/Sprite_Jingyan/Label1").GetComponent<UILabel>().text = string.Empty;
            m_TaskDescribe.FindChild("GameObject2/Sprite_Jinbi/Label2").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject2/Sprite_Jingyan/Label2").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject2/Image Button_Fangqi").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject2/Image Button_Jiequ").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject2/Image Button_Kuaisu").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject2/Image Button_Shuaxin").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject2/Image Button_Wancheng").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject1").gameObject.SetActive(false);
            m_TaskDescribe.FindChild("GameObject2").gameObject.SetActive(false);
            for (int i = 1; i <= 5; i++)
            {
                m_TaskDescribe.FindChild("GameObject2/Sprite_Xing" + i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns tasks in six groups, in this order: completable main, other main, completable
        /// challenge, other challenge, completable branch, other branch. Other types are dropped.
        /// Example: [branch A can complete, main B cannot, challenge C can] becomes [B, C, A].
        /// Input order is kept within a group. An empty array is returned as is.
        /// </summary>
        Task[] SortTasks(Task[] tasks)
        {
            if (tasks.Length <= 0)
            {
                return tasks;
            }

            List<Task> CompletedMainTasks = new List<Task>();
            List<Task> unCompletedMainTasks = new List<Task>();
            List<Task> CompletedBranchTasks = new List<Task>();
            List<Task> unCompletedBranchTasks = new List<Task>();
            List<Task> CompletedChallengeTasks = new List<Task>();
            List<Task> unCompletedChallengeTasks = new List<Task>();
            TaskSystem tasksSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            foreach (Task task in tasks)
            {
                if (task.TaskTemplet.TaskType == TaskType.TT_MAIN)
                {
                    if (tasksSys.IsCanComplete(task.TaskId))
                    {
                        CompletedMainTasks.Add(task);
                    }
                    else
                    {
                        unCompletedMainTasks.Add(task);
                    }
                }
                else if (task.TaskTemplet.TaskType == TaskType.TT_CHALLENGE)
                {
                    if (tasksSys.IsCanComplete(task.TaskId))
                    {
                        CompletedChallengeTasks.Add(task);
                    }
                    else
                    {
                        unCompletedChallengeTasks.Add(task);
                    }
                }
                else if (task.TaskTemplet.TaskType == TaskType.TT_BRANCH)
                {
                    if (tasksSys.IsCanComplete(task.TaskId))
                    {
                        CompletedBranchTasks.Add(task);
                    }
                    else
                    {
                        unCompletedBranchTasks.Add(task);
                    }
                }
            }

            // The first list serves as the result; the other groups are appended to it in order.
            CompletedMainTasks.AddRange(unCompletedMainTasks);
            CompletedMainTasks.AddRange(CompletedChallengeTasks);
            CompletedMainTasks.AddRange(unCompletedChallengeTasks);
            CompletedMainTasks.AddRange(CompletedBranchTasks);
            CompletedMainTasks.AddRange(unCompletedBranchTasks);
            return CompletedMainTasks.ToArray();
        }

        /// <summary>
        /// Groups daily records by state: taken, not taken, completed, given up. Records in any
        /// other state are left out.
        /// </summary>
        List<TaskDaily> SortDailyTask(List<TaskDaily> dailyTasks)
        {
            List<TaskDaily> sortTasks = new List<TaskDaily>();
            List<TaskDaily> takenTasks = new List<TaskDaily>();
            List<TaskDaily> notTakenTasks = new List<TaskDaily>();
            List<TaskDaily> completeTasks = new List<TaskDaily>();
            List<TaskDaily> giveupTasks = new List<TaskDaily>();
            foreach (TaskDaily task in dailyTasks)
            {
                if (task.State == (uint)DaliyTaskState.DALIYTASK_TAKEN)
                {
                    takenTasks.Add(task);
                }
                else if (task.State == (uint)DaliyTaskState.DALIYTASK_NOTTAKE)
                {
                    notTakenTasks.Add(task);
                }
                else if (task.State == (uint)DaliyTaskState.DALIYTASK_COMPLETED)
                {
                    completeTasks.Add(task);
                }
                else if (task.State == (uint)DaliyTaskState.DALIYTASK_GIVEUP)
                {
                    giveupTasks.Add(task);
                }
            }
            sortTasks.AddRange(takenTasks);
            sortTasks.AddRange(notTakenTasks);
            sortTasks.AddRange(completeTasks);
            sortTasks.AddRange(giveupTasks);
            return sortTasks;
        }

        void OnClose(GameObject button)
        {
            UIMgr.instance.CloseUi<UIQuest>();
        }

        /// <summary>
        /// Switches tabs. It blocks tab clicks and the detail area, sets m_CurToggle, shows the
        /// matching detail area and template, loads the star effects on the first daily visit,
        /// rebuilds the page from the top of the scroll, and then unblocks.
        /// </summary>
        void OnChangedPage(GameObject btn)
        {
            OnChangePageBefore();
            StartCoroutine(SetTaskListDrag(0f, false));
            m_CurToggle = btn.transform;
            bool isDaily = m_CurToggle.Equals(m_DailyToggle);
            m_TaskDescribe.FindChild("GameObject1").gameObject.SetActive(!isDaily);
            m_TaskDescribe.FindChild("GameObject2").gameObject.SetActive(isDaily);
            if(isDaily)
            {
                // Daily items use Toggle1 and the other tabs Toggle2; this has to be set before
                // the builder below clones it.
                m_gCurQuestTemplate = m_tCurQuests.FindChild("Toggle1").gameObject;              
                // Star effects load once. Each of the five roots starts hidden, and each load
                // callback activates the object it receives and resets its scale to 1.
                if(m_PlayEffectPanel == null)
                {
                    m_PlayEffectPanel = this.transform.FindChild("Camera/Anchor/Panel_Xingxing");
                    for (int i = 1; i <= 5; i++)
			        {
                        Transform starTrans = m_PlayEffectPanel.FindChild("Effect_UI_MeiRiRenWu_Root_Star_00" + i);
                        starTrans.gameObject.SetActive(false);
                        LoadEffect(string.Format(EFFECT_STAR_PATH, i), starTrans.gameObject, delegate(GameObject go){
                            go.gameObject.SetActive(true);
                            go.transform.localScale = new Vector3(1f, 1f, 1f);
                        });
			        }
                }
            }
            else
            {
                m_gCurQuestTemplate = m_tCurQuests.FindChild("Toggle2").gameObject;
            }
            // The scroll is reset before rebuilding, so the new list starts at its top.
            m_tCurQuests.GetComponent<UIScrollView>().ResetPosition();
            m_mapPage[m_CurToggle]();
            // Started after the rebuild; the blocker turns off half a second later.
            StartCoroutine(SetTaskListDrag(0.5f, true));
            OnChangePageAfter();
        }

        void OnChangePageBefore()
        {
            // Tab colliders are off only while this switch runs synchronously and come back in
            // OnChangePageAfter; the longer blocking comes from the collider coroutine.
            m_ProcessToggle.collider.enabled = false;
            m_TakableToggle.collider.enabled = false;
            m_DailyToggle.collider.enabled = false;
        }

        void OnChangePageAfter()
        {
            m_ProcessToggle.collider.enabled = true;
            m_TakableToggle.collider.enabled = true;
            m_DailyToggle.collider.enabled = true;
        }

        /// <summary>
        /// Only sends the take request for the selected daily task; this method does not update the
        /// panel.
        /// </summary>
        void OnClickTakeDailyTask(GameObject btn)
        {
            uint taskId = uint.Parse(m_CurShowTask.name);

            GameClient.Instance.SelfPlayer.Data.TaskSystem.TakeTaskReq(taskId);
        }

        /// <summary>
        /// Submits the selected daily task unless its record is already COMPLETED. A CompletedTask
        /// built with Change = true is the probe for CompletedTaskList, so the check depends on how
        /// CompletedTask defines equality. The template must also exist.
        /// </summary>
        void OnComplete(GameObject btn)
        {
            uint taskId = uint.Parse(m_CurShowTask.name);
            TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;

            TaskDaily dailyTask = GetDailyTaskFromID(taskId);
            if (dailyTask.State != (uint)DaliyTaskState.DALIYTASK_COMPLETED)
            {
                CompletedTask temp = new CompletedTask(taskId);
                temp.Change = true;
                if (!taskSys.TaskSet.CompletedTaskList.Contains(temp) && Singleton<TaskFactory>.Instance.GetTaskTemplet(taskId) != null)
                {
                    // false marks a normal submit; OnQuickComplete passes true.
                    GameClient.Instance.SelfPlayer.Data.TaskSystem.SubmitTaskReq(taskId, false);
                }
            }
        }

        void OnQuickComplete(GameObject btn)
        {
            DaliyTaskRandomTable table = Singleton<DataTableMgr>.Instance.GetDataTable<DaliyTaskRandomTable>(DataTableName.DAILYTASKRANDOM_TABLE);
            // Silver and gold are added together and compared with the quick-finish cost. Example:
            // 300 silver + 50 gold = 350 against a cost of 400 shows the not-enough alert and
            // stops.
            uint silverAll = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            silverAll += GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
            if (silverAll < table.TaskSpeedFinishCost)
            {
                string ErrorStr = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("SILVER_NOTENOUGH");
                UIMgr.instance.CallAlertWindow(ErrorStr);
                return;
            }
            uint taskId = uint.Parse(m_CurShowTask.name);
            TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            TaskDaily dailyTask = GetDailyTaskFromID(taskId);
            if (dailyTask.State != (uint)DaliyTaskState.DALIYTASK_COMPLETED)
            {
                CompletedTask temp = new CompletedTask(taskId);
                temp.Change = true;
                if (!taskSys.TaskSet.CompletedTaskList.Contains(temp) &&Singleton<TaskFactory>.Instance.GetTaskTemplet(taskId) != null)
                {
                    // Same checks as OnComplete, but the submit is flagged as a quick finish.
                    GameClient.Instance.SelfPlayer.Data.TaskSystem.SubmitTaskReq(taskId, true);
                }
            }
        }

        /// <summary>
        /// Same silver-plus-gold check against the refresh-star cost, then requests a new star roll
        /// for the selected daily task.
        /// </summary>
        void OnRefreshStar(GameObject btn)
        {
            DaliyTaskRandomTable table = Singleton<DataTableMgr>.Instance.GetDataTable<DaliyTaskRandomTable>(DataTableName.DAILYTASKRANDOM_TABLE);
            uint silverAll = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            silverAll += GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
            if (silverAll < table.TaskRefreshStarCost)
            {
                string ErrorStr = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("SILVER_NOTENOUGH");
                UIMgr.instance.CallAlertWindow(ErrorStr);
                return;
            }
            uint taskId = uint.Parse(m_CurShowTask.name);
            GameClient.Instance.SelfPlayer.Data.TaskSystem.RefreshDaliyTaskStar(taskId);
        }

        /// <summary>
        /// Sends the give-up request for the selected daily task.
        /// </summary>
        void OnGiveup(GameObject btn)
        {
            uint taskId = uint.Parse(m_CurShowTask.name);

            GameClient.Instance.SelfPlayer.Data.TaskSystem.GiveupTaskReq(taskId);
        }

        /// <summary>
        /// A level change re-applies the daily tab's open-level rule. A change to money, silver or
        /// gold refreshes the currency labels without rewiring their buttons. Other attributes are
        /// ignored.
        /// </summary>
        void OnPlayerChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "level":
                    int nLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
                    m_DailyToggle.gameObject.SetActive(nLevel >= SystemOpenLevelTable.instance.MeiRiRenWuOpenInfo.SystemOpenLvl ? true : false);
                    break;
                case "money":
                case "silver":
                case "gold":
                    SetResCountPanel(this.transform.FindChild("Camera/Anchor/Panel_Di"), false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the player where the selected daily task's first condition can be met. Dungeon and
        /// kill conditions travel toward a dungeon; the others open the matching window or tab.
        /// </summary>
        void OnGoToTask(GameObject btn)
        {
            if (m_CurShowTask == null)
            {
                DebugConsole.LogWarning("获取点击的任务对象出错");
            }
            uint taskId = uint.Parse(m_CurShowTask.name);

            // Uses the player's own copy of the task, not a factory template, and looks only at
            // the first condition.
            Task task = GameClient.Instance.SelfPlayer.Data.TaskSystem.TaskSet.GetTaskByTaskId(taskId);
            CompleteTaskCondition condition = task.GetCompleteTaskConditionByIndex(0);
            switch ((CompleteTaskType)condition.TaskCompleteConditionType)
            {
                case CompleteTaskType.PASSDUNGEON:
                case CompleteTaskType.KILLMONSTER:
                case CompleteTaskType.PASSRANDOMDUNGEON:
                    MoveToTaskDungeon(taskId);
                    break;

                case CompleteTaskType.UPGRADEPASSIVESKILL:
                    UIMgr.instance.CreateAndSendMessage<UISkill, SkillSortType>("OpenSkillTab", SkillSortType.PASSIVE);
                    break;
                case CompleteTaskType.UPGRADEACTIVESKILL:
                case CompleteTaskType.STRENGTHENSKILL:
                    UIMgr.instance.ShowUi<UISkill>();
                    break;
                case CompleteTaskType.STRENGTHENEQUIPMENT:
                    UIMgr.instance.ShowUi<UIQiangHua>();
                    break;
                case CompleteTaskType.UPGRADEMAGICGHOST:
                    {
                        UIMgr.instance.CreateAndSendMessage<UIMoHun, MoHunPages>("OpenMoHunTab", MoHunPages.ShengJi);          
                    }
                    break;
                case CompleteTaskType.PROMOTEMAGICGHOST:
                    {
                        UIMgr.instance.CreateAndSendMessage<UIMoHun, MoHunPages>("OpenMoHunTab", MoHunPages.PinZhi);          
                    }
                    break;
                case CompleteTaskType.CHALLENGEMAGICGHOST:
                case CompleteTaskType.OBTAINMAGICGHOST:
                    {
                        UIMgr.instance.CreateAndSendMessage<UIMoHun, MoHunPages>("OpenMoHunTab", MoHunPages.Hecheng);         
                    }
                    break;
                case CompleteTaskType.DECOMPOSEMAGICGHOST:
                    {
                        UIMgr.instance.CreateAndSendMessage<UIMoHun, MoHunPages>("OpenMoHunTab", MoHunPages.BeiBao);          
                    }
                    break;
                case CompleteTaskType.YUANSHENZHULING:
                    UIMgr.instance.CreateAndSendMessage<UIGod, UIGod.GodPageType>("OpenGodTab", UIGod.GodPageType.XiuLian);
                    break;
                case CompleteTaskType.YUANSHENPEIYU:
                    UIMgr.instance.ShowUi<UIGod>();
                    break;
                case CompleteTaskType.UPGRADEYUANSHENSKILL:
                    UIMgr.instance.CreateAndSendMessage<UISkill, SkillSortType>("OpenSkillTab", SkillSortType.PET);
                    break;
                case CompleteTaskType.OBTAINSPIRIT:
                    {
                        UIMgr.instance.ShowUi<UIYuanLing>();
                    }
                    break;
                // Item-gathering conditions have no destination, so this does nothing.
                case CompleteTaskType.GETITEM:
                    {
                        
                    }
                    break;
                case CompleteTaskType.CHALLENGEIMMORTALTREE:
                    {
                        UIMgr.instance.ShowUi<UIImmortalTree>();
                    }
                    break;
                case CompleteTaskType.OBTAINTIRE:
                    {
                        Debug.LogWarning("获取好友增的体力  目前无此功能");
                    }
                    break;
                case CompleteTaskType.GIVETIRE:
                    {
                        Debug.LogWarning("向好友赠送体力  目前无此功能");
                    }
                    break;
                case CompleteTaskType.XINFAXIULIAN:
                case CompleteTaskType.XINFAJINGXIU:
                    {
                        UIMgr.instance.ShowUi<UIXinFa>();
                    }
                    break;
                case CompleteTaskType.XILIANEQUIPMENT:
                    {
                        UIMgr.instance.CreateAndSendMessage<UIQiangHua, UIQiangHua.QiangHuaPageType>("OpenXiLianTab", UIQiangHua.QiangHuaPageType.XiLian);
                    }
                    break;
            }
        }

        /// <summary>
        /// 设置并注册货币回调
        /// </summary>
        private void SetResCountPanel(Transform panel, bool isInit)
        {
            // The three counters show money, silver and gold. The label objects named for YuanBao
            // show silver and those named for Giftcard show gold.
            Transform goMoney = panel.FindChild("GameObject_Jinbi/Sprite_Jinbi_Di");
            Transform goYuanBao = panel.FindChild("GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di");
            Transform goGiftcard = panel.FindChild("GameObject_Jinyuanbao/Sprite_Jinyuanbao_Di");

            UILabel number_Money = goMoney.FindChild("Label").GetComponent<UILabel>();
            UILabel number_YuanBao = goYuanBao.FindChild("Label").GetComponent<UILabel>();
            UILabel number_Giftcard = goGiftcard.FindChild("Label").GetComponent<UILabel>();
            // Buttons are wired only on the initial call: money opens quick buy, and gold opens
            // recharge if it is not already open.
            if (isInit)
            {
                UIEventListener.Get(goMoney.FindChild("Image Button").gameObject).onClick = (delegate(GameObject go)
                {
                    QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, false);
                });
                UIEventListener.Get(goGiftcard.FindChild("Image Button").gameObject).onClick = (delegate(GameObject go)
                {
                    if (!UIMgr.instance.IsOpen<UIRecharge>())
                        UIMgr.instance.ShowUi<UIRecharge>();
                });
            }

            ulong money = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsULong();
            // Large values are shortened by MiscUtils before display.
            number_Money.text = MiscUtils.ProduceLargeNumberString(money);
            ulong giftCard = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsULong();
            number_Giftcard.text = MiscUtils.ProduceLargeNumberString(giftCard);
            ulong YuanBao = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsULong();
            number_YuanBao.text = MiscUtils.ProduceLargeNumberString(YuanBao);
        }

        /// <summary>
        /// Hides all five star effects, then shows the first uStarNum. Example: 3 shows stars 001
        /// to 003.
        /// </summary>
        void PlayStarEffect(uint uStarNum)
        {
            for (int i = 0; i < 5; i++ )
			{
                Transform starTrans = m_PlayEffectPanel.FindChild("Effect_UI_MeiRiRenWu_Root_Star_00" + (i+1));
                starTrans.gameObject.SetActive(false);
			}
            for (int i = 0; i < uStarNum; i++)
            {
                Transform starTrans = m_PlayEffectPanel.FindChild("Effect_UI_MeiRiRenWu_Root_Star_00" + (i+1));
                starTrans.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// True as soon as any daily record is TAKEN. SetDailyTask uses it to hide the take button.
        /// </summary>
        bool IsExistTakenDailyTask()
        {
            TaskSet taskset = GameClient.Instance.SelfPlayer.Data.TaskSystem.TaskSet;
            for (int i = 0; i < taskset.TaskDailyList.Count; i++)
            {
                if (taskset.TaskDailyList[i].State == (uint)DaliyTaskState.DALIYTASK_TAKEN)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the daily record. On a miss it refreshes all daily tasks and tries again. If it
        /// is still missing, it logs a warning and returns null, which callers then dereference.
        /// </summary>
        TaskDaily GetDailyTaskFromID(uint uTaskID)
        {
            TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            TaskDaily daily = taskSys.TaskSet.GetTaskDaily(uTaskID);
            if (daily == null)
            {
                taskSys.RefreshAllDailyTask();
            }

            daily = taskSys.TaskSet.GetTaskDaily(uTaskID);

            if (daily == null)
            {
                DebugConsole.LogWarning("获取每日任务出错ID:" + uTaskID);
                return null;
            }
            return daily;
        }

        /// <summary>
        /// Opens the window on the takable tab, on the same pattern as OpenQuickDailyTaskPanel.
        /// </summary>
        public void OpenCanTake()
        {
            OnChangedPage(m_TakableToggle.gameObject);
            UpdateCurTaskPanel();
            StartCoroutine(RefreshToggleStage(m_TakableToggle));
        }

        /// <summary>
        /// Turns each tab's red dot on or off from the task system's three checks and returns true
        /// if any dot is on.
        /// </summary>
        bool ShowRedPoint()
        {
            TaskSystem taskSys = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            bool bIsTaskProcess = false;
            bool bIsAllowTaken = false;
            bool bIsDailyTask = false;
            bIsTaskProcess = taskSys.IsTakenTaskRedPoint();
            m_ProcessToggle.FindChild("Sprite").gameObject.SetActive(bIsTaskProcess);
            bIsAllowTaken = taskSys.IsCanTakeTaskRedPoint();
            m_TakableToggle.FindChild("Sprite").gameObject.SetActive(bIsAllowTaken);
            bIsDailyTask = taskSys.IsDailyTaskRedPoint();
            m_DailyToggle.FindChild("Sprite").gameObject.SetActive(bIsDailyTask);
            return bIsTaskProcess || bIsDailyTask || bIsAllowTaken;
        }
    }
}
