/*
 * Drives the novice guide. Open loads the guide tables and this role's finished list. After that,
 * Tick either advances the running ZwGuideState or, every half second of accumulated time, scans
 * the open-condition table and begins the lowest unfinished guide whose condition holds. While
 * m_bIsNoviceGuide is set, UI code asks OnButtonCheck whether the guide concerns it and calls
 * OnTaskOver to step through subtasks. GoToNextState ends the guide and either records it as
 * finished and chains to the table's next ID, or jumps to its recover ID. Finished IDs persist as
 * a comma-separated PlayerPrefs string per player GUID, and Close ends a running guide without
 * recording it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 新手引导管理：角色登录后打开，按引导表的开启条件依次启动引导（ZwGuideState逐个执行子任务），
    /// 界面用OnButtonCheck判断当前引导是否关心自己，操作完成后用OnTaskOver推进引导。
    /// 完成的引导按角色记在本地（PlayerPrefs）。
    /// </summary>
    public class ZwNoviceGuideMng : Singleton<ZwNoviceGuideMng>
    {
        /// <summary>
        /// Prefix of the PlayerPrefs key; GetFinishedKey appends the player's GUID so each role
        /// keeps its own list.
        /// </summary>
        private const string FINISHED_GUIDE_KEY = "ZwNoviceGuideFinished_";
        /// <summary>
        /// Seconds of accumulated Tick time between scans of the open conditions while no guide
        /// runs.
        /// </summary>
        private const float CHECK_CONDITION_PERIOD = 0.5f;

        //是否正在进行新手引导
        public bool m_bIsNoviceGuide = false;
        //城镇的系统开启表现是否结束
        public bool m_bIsSystemOpenFinish = true;
        //城镇界面是否创建完成
        public bool m_bIsCreateUIFinish = false;

        //引导要指向的界面物体
        public GameObject m_kSkillButtom;
        public GameObject m_kFirstGemObject;
        public GameObject m_kFirstYuanLingObject;
        public GameObject m_kFirstBagYuanLingObject;
        public GameObject m_kFirstHuaMoObject;
        public GameObject m_kFirstMGGameObject;
        public GameObject m_kOneSkillButton;
        public GameObject m_kTwoSkillButton;
        public GameObject m_kCommonSkill;

        private NovicGuideTable m_kNoviceGuideTable;
        private NoviceGuideCheckTable m_kNoviceGuideCheckTable;
        /// <summary>
        /// Runs the current guide's subtasks; its m_MainTaskId is the only record here of which
        /// guide is current.
        /// </summary>
        private ZwGuideState m_kGuideState = new ZwGuideState();
        /// <summary>
        /// Finished guide IDs in completion order; FinishGuide skips IDs already present, and
        /// Contains is a linear search.
        /// </summary>
        private List<uint> m_kFinishedGuideList = new List<uint>();
        /// <summary>
        /// Set by Open and cleared by Close; while it is false, Tick does nothing and GoToNextState
        /// starts no further guide.
        /// </summary>
        private bool m_bOpen = false;
        private float m_fCheckTime = 0.0f;

        //当前引导ID（主任务ID）
        public uint CurGuideID
        {
            get { return (uint)m_kGuideState.m_MainTaskId; }
        }

        //当前正在执行的引导ID，没有引导时为0
        public uint ChaosCuiGuideID
        {
            // Zero when no guide runs, so callers can compare against a guide ID without also
            // checking m_bIsNoviceGuide.
            get { return m_bIsNoviceGuide ? CurGuideID : 0; }
        }

        /// <summary>
        /// 角色登录后打开新手引导系统
        /// </summary>
        public void Open()
        {
            // Tables and the finished list are loaded before m_bOpen is set, so the first scan
            // after Open already sees this role's records.
            m_kNoviceGuideTable = Singleton<DataTableMgr>.Instance.GetDataTable<NovicGuideTable>(DataTableName.NOVICE_GUIDE_TABLE);
            m_kNoviceGuideCheckTable = Singleton<DataTableMgr>.Instance.GetDataTable<NoviceGuideCheckTable>(DataTableName.NOVICE_GUIDE_CHECK_TABLE);
            // Needs SelfPlayer to build the key; with no player yet, the list stays empty until
            // the next Open.
            LoadFinishedGuide();
            // Reset so the first scan happens half a second after opening.
            m_fCheckTime = 0.0f;
            m_bOpen = true;
        }

        /// <summary>
        /// 关闭（切换角色、断线、被踢）：正在进行的引导中断，下次从头开始
        /// </summary>
        public void Close()
        {
            // The running guide is ended but not added to the finished list, so its conditions can
            // start it again after the next Open.
            if (m_bIsNoviceGuide)
            {
                m_kGuideState.End();
            }
            m_bIsNoviceGuide = false;
            m_bOpen = false;
        }

        public void Tick(float fElaps)
        {
            if (!m_bOpen)
            {
                return;
            }

            // A running guide blocks condition scans, so a scan never starts a second guide
            // alongside it.
            if (m_bIsNoviceGuide)
            {
                m_kGuideState.Tick(fElaps);
                return;
            }

            // Example: with 0.2-second frames the timer reads 0.2, 0.4, then 0.6, so the scan runs
            // on the third frame and the timer restarts at zero, dropping the 0.1 overshoot.
            m_fCheckTime += fElaps;
            if (m_fCheckTime < CHECK_CONDITION_PERIOD)
            {
                return;
            }
            m_fCheckTime = 0.0f;
            CheckOpenGuide();
        }

        /// <summary>
        /// 当前引导是否针对该界面（引导检查表：界面名 → 引导ID）
        /// </summary>
        public bool OnButtonCheck(string sUIName)
        {
            if (!m_bIsNoviceGuide || m_kNoviceGuideCheckTable == null)
            {
                return false;
            }
            string sMainID = m_kNoviceGuideCheckTable.GetMainIDofUI(sUIName);
            if (string.IsNullOrEmpty(sMainID))
            {
                return false;
            }
            // The check table maps a UI name to a comma-separated list of guide IDs; for example
            // "12, 15" matches guide 15 after trimming.
            string[] aMainID = sMainID.Split(',');
            for (int i = 0; i < aMainID.Length; i++)
            {
                if (aMainID[i].Trim() == CurGuideID.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 当前子任务完成，执行下一个子任务；sUIPath为子任务所在界面，界面不在时不推进
        /// </summary>
        public void OnTaskOver(string sUIPath = "")
        {
            if (!m_bIsNoviceGuide)
            {
                return;
            }
            // A nonempty path that no longer resolves under GameClient.Transform means that window
            // is gone, so the current step is kept instead of advancing.
            if (!string.IsNullOrEmpty(sUIPath) && GameClient.Transform.Find(sUIPath) == null)
            {
                return;
            }
            m_kGuideState.OnTaskOver();
        }

        /// <summary>
        /// 当前引导的子任务全部执行完：记为完成并进入下一引导；bRecover为真时回到恢复引导重新开始
        /// </summary>
        public void GoToNextState(bool bRecover)
        {
            // Captured before End because the next or recover ID is looked up from it.
            uint uCurGuideID = CurGuideID;
            m_kGuideState.End();

            uint uNextID;
            if (bRecover)
            {
                // Recover path: the table's recover ID is started without marking the current
                // guide finished.
                uNextID = m_kNoviceGuideTable.GetRecoverIDWithCurID(uCurGuideID);
            }
            else
            {
                // Recorded and saved before the lookup, so the finished check below also refuses a
                // next ID that points back at this guide.
                FinishGuide(uCurGuideID);
                uNextID = m_kNoviceGuideTable.GetNextIDWithCurID(uCurGuideID);
            }

            // MAX_TASK_ID and NEXT_ID are treated as no next guide, and an already finished next
            // ID is skipped; the periodic scan then picks whatever opens next.
            if (m_bOpen && uNextID != ZwNoviceGuidCommonDataDefine.MAX_TASK_ID
                && uNextID != ZwNoviceGuidCommonDataDefine.NEXT_ID && !m_kFinishedGuideList.Contains(uNextID))
            {
                BeginGuide(uNextID);
            }
        }

        private void BeginGuide(uint uGuideID)
        {
            m_kGuideState.m_MainTaskId = (int)uGuideID;
            m_kGuideState.Begin();
        }

        #region 开启条件
        private void CheckOpenGuide()
        {
            // No guide can start until the player and world exist.
            if (m_kNoviceGuideTable == null || GameClient.Instance.SelfPlayer == null || GameClient.Instance.p_kWorld == null)
            {
                return;
            }

            // uint.MaxValue means none found; each candidate must be below the best so far, so the
            // lowest met ID wins whatever the dictionary order is. Example: conditions met for 30
            // and 12 start 12.
            uint uGuideID = uint.MaxValue;
            foreach (KeyValuePair<NoviceGuideInfo, OpenCondition> info in m_kNoviceGuideTable.m_kOpenCondition)
            {
                uint uID = info.Key.m_uMainTaskID;
                // Testing the ID first skips condition checks for entries that could not win
                // anyway.
                if (uID >= uGuideID || m_kFinishedGuideList.Contains(uID))
                {
                    continue;
                }
                if (IsConditionMet(info.Value))
                {
                    uGuideID = uID;
                }
            }

            if (uGuideID != uint.MaxValue)
            {
                BeginGuide(uGuideID);
            }
        }

        private bool IsConditionMet(OpenCondition kCondition)
        {
            World kWorld = GameClient.Instance.p_kWorld;
            // A nonzero world ID ties the guide to that level, and it waits there until the
            // client-ready message has been sent; zero ties it to towns.
            if (kCondition.m_uWorldID != 0)
            {
                //指定关卡中的引导：场景准备好后开始
                if (kWorld.p_uWorldID != kCondition.m_uWorldID || !kWorld.p_bSentClientReadyMessage)
                {
                    return false;
                }
            }
            else if (kWorld.p_eWorldType != WorldType.TOWN || !m_bIsCreateUIFinish || !m_bIsSystemOpenFinish)
            {
                //城镇中的引导：城镇界面创建完成、系统开启表现结束后开始
                return false;
            }

            PlayerData kPlayerData = GameClient.Instance.SelfPlayer.Data;
            // The level gate applies to every condition type, so LevelType and SkillType need
            // nothing more once this passes.
            uint uLevel = kPlayerData.GetAttribute("level").AttributeValue.AsUInt();
            if (uLevel < kCondition.m_uPlayerLevel)
            {
                return false;
            }

            TaskSystem kTaskSystem = kPlayerData.TaskSystem;
            uint uTaskID = kCondition.m_uTakeOrCompleteTaskSysID;
            switch (kCondition.m_eOpenConditionType)
            {
                case OpenConditionType.LevelType:
                case OpenConditionType.SkillType:
                    return true;
                case OpenConditionType.ItemSortType:
                    return HasItemOfSort(kPlayerData, kCondition.m_eItemType);
                // Met when the task ID appears in the takable task list; HandedTaskType instead
                // checks tasks in progress, and FinishTaskType checks completed ones.
                case OpenConditionType.CanHandTaskType:
                    if (kTaskSystem == null)
                    {
                        return false;
                    }
                    List<Task> aTakableTask = kTaskSystem.TakableTaskList();
                    for (int i = 0; i < aTakableTask.Count; i++)
                    {
                        if (aTakableTask[i].TaskId == uTaskID)
                        {
                            return true;
                        }
                    }
                    return false;
                case OpenConditionType.HandedTaskType:
                    return kTaskSystem != null && kTaskSystem.TaskSet.ProcessTaskList.ContainsKey(uTaskID);
                case OpenConditionType.FinishTaskType:
                    return kTaskSystem != null && kTaskSystem.TaskSet.IsTaskCompleted(uTaskID);
                // Met once the prerequisite guide is in this role's finished list.
                case OpenConditionType.BeforeNovideGuideFinish:
                    return m_kFinishedGuideList.Contains(kCondition.m_uBeforeNoviceGuideID);
                // Unknown condition types never open a guide.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Scans every item and returns true on the first whose itemtype attribute casts to the
        /// wanted ItemSort; items without that attribute are skipped.
        /// </summary>
        private bool HasItemOfSort(PlayerData kPlayerData, ItemSort eItemSort)
        {
            if (kPlayerData.KitBagSys == null)
            {
                return false;
            }
            foreach (KeyValuePair<ulong, Item> pair in kPlayerData.KitBagSys.ItemSet.ItemDict)
            {
                DynamicAttribute kSort = pair.Value.GetAttribute("itemtype");
                if (kSort != null && (ItemSort)(int)kSort.AttributeValue.AsUInt() == eItemSort)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 完成记录
        private string GetFinishedKey()
        {
            // Dereferences SelfPlayer, so it throws when there is no player; both callers check
            // for one first.
            return FINISHED_GUIDE_KEY + GameClient.Instance.SelfPlayer.p_kGUID;
        }

        private void LoadFinishedGuide()
        {
            m_kFinishedGuideList.Clear();
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            // GetString returns an empty string for a missing key, so a new role starts with no
            // finished guides.
            string sFinished = PlayerPrefs.GetString(GetFinishedKey());
            if (string.IsNullOrEmpty(sFinished))
            {
                return;
            }
            string[] aID = sFinished.Split(',');
            for (int i = 0; i < aID.Length; i++)
            {
                uint uID;
                // Entries that fail to parse are skipped rather than failing the whole load.
                if (uint.TryParse(aID[i], out uID))
                {
                    m_kFinishedGuideList.Add(uID);
                }
            }
        }

        private void FinishGuide(uint uGuideID)
        {
            // A repeated finish does nothing, which also avoids rewriting PlayerPrefs.
            if (m_kFinishedGuideList.Contains(uGuideID))
            {
                return;
            }
            // Added in memory even with no player, so the guide won't restart this session,
            // although nothing is saved.
            m_kFinishedGuideList.Add(uGuideID);
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            List<string> aID = new List<string>();
            for (int i = 0; i < m_kFinishedGuideList.Count; i++)
            {
                aID.Add(m_kFinishedGuideList[i].ToString());
            }
            // Rewrites the whole list each time; for example, finishing 3 and then 7 stores "3,7".
            PlayerPrefs.SetString(GetFinishedKey(), string.Join(",", aID.ToArray()));
        }
        #endregion
    }
}
