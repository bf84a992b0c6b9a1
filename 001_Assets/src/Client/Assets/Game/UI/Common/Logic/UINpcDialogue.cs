/*
 * Shows an NPC dialogue box and takes the player through task conversations. Start closes the box
 * outside the normal world type. Otherwise it looks up the NPC's dialogue by the template set
 * through SetNPCEntityTemplate, fills in the name, portrait and greeting, and lists up to two task
 * buttons through UpdateQuestList. Clicking a task loads the sentence list for that task's current
 * dialogue type. SlideQuestDialogueSentence then steps through the sentences on each next-page
 * click and, at the end, sends a submit or take request or refreshes the list. Static fields
 * shared by all instances space out the random NPC voice lines, and closing always happens a frame
 * later through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EWorldType = AssemblyCSharp.WorldType;


namespace AssemblyCSharp
{
	//NPC对话框
	public class UINpcDialogue : UILogicBase 
	{
		public static string assetUrl = "UI/UInpc.zwres";

        /// 对话声音播放间隔时间
		private const float SOUND_TIME_INTERVAL = 4.0f;

		/// <summary>
		/// Time.time at which the last NPC voice line started. Together with the static clip and
		/// voice below, it decides when another line may play, even in a later dialogue box.
		/// </summary>
		public static float m_fBeforePlaySoundMinTime = 0;
		private static AudioClip m_kBeforeAudioClip = null;
		private static Voice m_kBeforeVoice = null;
        //NPCID
		// NPC实体模板ID
		private string m_sNPCEntityTemplate;
        //NPC对话脚本
		private NPCDialogue m_kNPCDialogue;
        //对话语句
		private List<NpcSentence> m_aNpcSentence;
        //对话语句索引
		private int m_nSentenceIndex;
        //任务ID
		private uint m_uTaskID = 0;

        /// <summary>
        /// Root of the dialogue box. OnPressScreen treats presses on it or on its children as
        /// inside the box, and the gesture clone is parented under it.
        /// </summary>
        private Transform m_MainPanel;
        //对话内容
        private Transform m_kNPCSpeakContent;
		private Transform m_NpcName;
        //NPC立绘
		private Transform m_NpcSprite;

		/// <summary>
		/// Task buttons. UpdateQuestList renames each one to a task ID so that OnQuestClick can
		/// parse the ID back from the clicked object's name.
		/// </summary>
		private Transform m_TaskName_1;
		private Transform m_TaskName_2;
		
		/// <summary>
		/// Next-page labels paired with the two task buttons. OnQuestClick shows only the label
		/// matching the clicked button, and SlideQuestDialogueSentence gives both the same text.
		/// </summary>
		private Transform m_NextPage_1;
		private Transform m_NextPage_2;
        //查看更多任务的transform
		private Transform m_OpenQuestPanel;

		/// <summary>
		/// Template compared in BIsShowGesture. Only this NPC gets the hand effect for low-level
		/// players.
		/// </summary>
		private string m_sNoviceNpcName = "000201";

		private void Start()
		{
            // Outside the normal world type the box closes at once, before any transform lookup or
            // handler registration.
            if (GameClient.Instance.p_kWorld.p_kWorldValue.m_eWorldType != EWorldType.NORMAL)
            {
                UIMgr.instance.CloseUi<UINpcDialogue>();
                return;
            }

			ChangeUi(typeof(UINpcDialogue));

            m_MainPanel = transform.FindChild("Camera/Anchor/Panel");
			m_NpcName = m_MainPanel.FindChild("Label_Renwu");
			m_NpcSprite = m_MainPanel.FindChild("Sprite_Lihui");
			m_kNPCSpeakContent = m_MainPanel.FindChild("Label_Duibai");
			m_TaskName_1 = m_MainPanel.FindChild("Label_Renwumingcheng1");
			m_TaskName_2 = m_MainPanel.FindChild("Label_Renwumingcheng2");
			m_NextPage_1 = m_MainPanel.FindChild("Label_NextPage1");
			m_NextPage_2 = m_MainPanel.FindChild("Label_NextPage2");
			m_OpenQuestPanel = m_MainPanel.FindChild("Button_Qiangwang");
            
            // Runs before the dialogue-table check, so the gesture can appear even when this NPC
            // has no dialogue entry.
            BIsShowGesture();
			m_TaskName_1.gameObject.SetActive(false);
			m_TaskName_2.gameObject.SetActive(false);
			m_NextPage_1.gameObject.SetActive(false);
			m_NextPage_2.gameObject.SetActive(false);
			DialogueTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
            // With no entry for this template, the task buttons stay hidden, no click handlers are
            // bound, m_kNPCDialogue stays null, and the voice section is skipped.
            if (!dataTable.NPCDialogueDic.ContainsKey(m_sNPCEntityTemplate))
            {
                return;
            }
            m_kNPCDialogue = dataTable.NPCDialogueDic[m_sNPCEntityTemplate];

            // The greeting is shown first. SlideQuestDialogueSentence shows it again when a task
            // dialogue ends.
            m_kNPCSpeakContent.GetComponent<UILabel>().text = m_kNPCDialogue.Speaker;
			m_NpcName.GetComponent<UILabel>().text = m_kNPCDialogue.Name;
			m_NpcSprite.GetComponent<UISprite>().spriteName = m_kNPCDialogue.Image;

			// OnDestroy removes this subscription.
			EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

			// Assigned with = rather than +=, which replaces any earlier onClick handler on these
			// objects.
			UIEventListener.Get(m_TaskName_1.gameObject).onClick = OnQuestClick;
			UIEventListener.Get(m_TaskName_2.gameObject).onClick = OnQuestClick;
			UIEventListener.Get(m_NextPage_1.gameObject).onClick = OnNextPage;
			UIEventListener.Get(m_NextPage_2.gameObject).onClick = OnNextPage;
			UIEventListener.Get(m_OpenQuestPanel.gameObject).onClick = OnMoreQuest;
			UIEventListener.Get(m_MainPanel.FindChild("Button_Guanbi").gameObject).onClick = OnClose;
            
            //判断我接了当前显示NPC的任务，就弹出对话
            //完成的任务要置为我接取并完成的状态，第二次打开这个丢过去的时候要刷新UI，按钮，对话什么的
			UpdateClickedTaskState();

            //将接取和完成的任务筛选出来刷新界面 
            UpdateQuestList();
            
            // A non-zero CurrentTaskID that survives UpdateClickedTaskState belongs to this NPC
            // and is not in Progress. When the NPC has any listable task, UpdateQuestList puts
            // this task first on m_TaskName_1, so clicking that button opens its dialogue right
            // away.
            if (GameClient.Instance.SelfPlayer.Data.TaskSystem.CurrentTaskID != 0)
            {
                OnQuestClick(m_TaskName_1.gameObject);
                //点击提交或者接取以后界面会带一个按钮被选中高亮对话界面，如果此次打开需要它直接选中接取或提交，界面上那个按钮就不要显示了
                StartCoroutine(HideButton());
            }
            
			BeginUi(this.gameObject);

			#region 播放声音文件
			// The voice's stored length is used first. The clip length is the fallback when there
			// is no voice or its length is zero.
			float fAudioLength = 0;
			if (m_kBeforeVoice != null)
			{
				fAudioLength = m_kBeforeVoice.m_fLength;
			}
			if (fAudioLength == 0 && m_kBeforeAudioClip != null)
			{
				fAudioLength = m_kBeforeAudioClip.length;
			}
			// Example: a line that started at 10 s with length 3 s allows a new one from 14.6 s.
			// After that, a roll under 0.2, about one opening in five, plays a random entry from
			// this NPC's wave list.
			if (UINpcDialogue.m_fBeforePlaySoundMinTime + fAudioLength + 1.6f <= Time.time)
			{
				float fRate = UnityEngine.Random.Range(0, 1f);
				if (fRate < 0.2)
				{
					if (m_kNPCDialogue.m_aWaveList.Count > 0)
					{
						int index = UnityEngine.Random.Range(0, m_kNPCDialogue.m_aWaveList.Count);
						Voice kWaveVoice = m_kNPCDialogue.m_aWaveList[index];
						string sWaveFile = kWaveVoice.m_sFile;
						string sValidFile = SoundManager.ReplaceSoundNameOnPC(sWaveFile);
						// The handle is used to fetch the playing clip, so its length can hold
						// back the next voice line.
						uint nHandel = SoundManager.instance.PlaySoundEffect(sValidFile, false);
						m_kBeforeAudioClip = SoundManager.instance.GetAudioClip(nHandel);
						m_kBeforeVoice = kWaveVoice;
						UINpcDialogue.m_fBeforePlaySoundMinTime = Time.time;
					}
				}
			}
			#endregion
		}



		/// <summary>
		/// For players below level 3 who are talking to the novice NPC, clones the hand effect
		/// under the main panel and places it over m_NextPage_1. The copy stays inactive while it
		/// is positioned and its animation is set to loop, and it is enabled at the end.
		/// </summary>
		void BIsShowGesture()
        {
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt() < 3)
            {
                if (m_sNPCEntityTemplate == m_sNoviceNpcName)
                {
                    GameObject kGesture = GameClient.Transform.FindChild("Effect/Effect_Common_XinShou_001(Clone)").gameObject;

                    GameObject goChildMeshPanel = GameObject.Instantiate(kGesture) as GameObject;
                    goChildMeshPanel.SetActive(false);
                    goChildMeshPanel.name = "Effect_Common_XinShou_001";
                    goChildMeshPanel.transform.parent = m_MainPanel;
                    goChildMeshPanel.transform.localScale = new Vector3(130, 130, 1);
                    goChildMeshPanel.transform.localRotation = new Quaternion(0, 180, 0, 0);
                    NGUITools.SetLayer(goChildMeshPanel, 8);
                    Vector3 vTargetPlace = m_NextPage_1.position;
                    // Round-trips the label's world position through screen space on the UI camera
                    // with z 0. Local z is then forced to -200, so only x and y follow the label.
                    Vector3 vScreenPlace = CameraMgr.instance.uiCamera.WorldToScreenPoint(vTargetPlace);
                    Vector3 mousePos = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(vScreenPlace.x, vScreenPlace.y, 0));
                    goChildMeshPanel.transform.position = mousePos;
                    Vector3 vLocalPlace = goChildMeshPanel.transform.localPosition;
                    goChildMeshPanel.transform.localPosition = new Vector3(vLocalPlace.x, vLocalPlace.y, -200);

                    Animation anim = goChildMeshPanel.transform.FindChild("Effect_Common_XinShou_001").gameObject.animation;
                    string strAnim = "Effect_Common_XinShou_001";
                    // The clip is set to loop and played only when the child has an Animation
                    // component.
                    if (anim != null)
                    {
                        anim[strAnim].wrapMode = WrapMode.Loop;
                        anim.Play(strAnim);
                    }

                    goChildMeshPanel.SetActive(true);
                }
            }
        }
		private void OnDestroy()
		{
            // Resetting CurrentTaskID keeps a later dialogue from opening this task automatically.
            // The null check skips the reset when the player object is already gone.
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.TaskSystem.CurrentTaskID = 0;
            }
			// Pairs with the subscription made in Start.
			EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
		}

		IEnumerator HideButton()
		{
			// The SetTextLine coroutines started by UpdateQuestList re-activate the task buttons
			// after waiting one frame, so the hide here also waits a frame instead of acting at
			// once.
			yield return null;
			m_TaskName_1.gameObject.SetActive(false);
			m_TaskName_2.gameObject.SetActive(false);
		}

		//判断我接了当前显示NPC的任务，就弹出对话
		//完成的任务要置为我接取并完成的状态，第二次打开这个丢过去的时候要刷新UI，按钮，对话什么的
		private void UpdateClickedTaskState()
		{
			// Keeps CurrentTaskID only when it matches one of this NPC's tasks and that task is
			// not in the Progress state with a Progress dialogue. Otherwise it is reset to 0.
			// Example: task 105 in progress with a Progress dialogue becomes 0, and a task that is
			// not in this NPC's list also becomes 0.
			TaskSystem kTaskSystem = GameClient.Instance.SelfPlayer.Data.TaskSystem;
			List<Task> kTakableTaskList = kTaskSystem.TakableTaskList();
			
			bool bRight = false;
			if (kTaskSystem.CurrentTaskID == 0)
			{
				return;
			}
			foreach (TaskDialogueForNPC kTaskQuestDialogue in m_kNPCDialogue.TaskList)
			{
				if (kTaskSystem.CurrentTaskID == kTaskQuestDialogue.TaskID)
				{
					bRight = true;
					TaskDialogueType kType = kTaskSystem.GetTaskDialogueType(kTaskQuestDialogue.TaskID, kTakableTaskList);
					if (kTaskQuestDialogue.DialogueMap.ContainsKey(kType))
					{
						if (kType == TaskDialogueType.Progress)
						{
							kTaskSystem.CurrentTaskID = 0;
						}
					}
				}
			}

			if (bRight == false)
			{
				kTaskSystem.CurrentTaskID = 0;
			}
		}

		public void UpdateQuestList()
		{
			// Picks the IDs for the two task buttons. Tasks that have a dialogue for their current
			// type are ordered Complete, then Take, then Progress.
			TaskSystem kTaskSystem = GameClient.Instance.SelfPlayer.Data.TaskSystem;
			if(kTaskSystem == null)
				return;
            StringTable kTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

			List<Task> kTakableTaskList = kTaskSystem.TakableTaskList();

			List<TaskDialogueForNPC> CompleteList = new List<TaskDialogueForNPC>();
			List<TaskDialogueForNPC> ProgressList = new List<TaskDialogueForNPC>();
			List<TaskDialogueForNPC> TakeList = new List<TaskDialogueForNPC>();

            List<uint> IdList = new List<uint>();

			uint nCanTakeCount = 0;
			uint nCurrentTask = kTaskSystem.CurrentTaskID;

			foreach (TaskDialogueForNPC kTaskQuestDialogue in m_kNPCDialogue.TaskList)
			{
				TaskDialogueType kType = kTaskSystem.GetTaskDialogueType(kTaskQuestDialogue.TaskID, kTakableTaskList);
                if (kTaskQuestDialogue.DialogueMap.ContainsKey(kType))
                {
					switch (kType)
					{
						case TaskDialogueType.Complete:	CompleteList.Add(kTaskQuestDialogue);			break;
						case TaskDialogueType.Take:		TakeList.Add(kTaskQuestDialogue); nCanTakeCount++; break;
						case TaskDialogueType.Progress:	ProgressList.Add(kTaskQuestDialogue);			break;
					}
                }
			}
			CompleteList.AddRange(TakeList);
			CompleteList.AddRange(ProgressList);

			foreach (TaskDialogueForNPC kTaskQuestDialogue in CompleteList)
			{
                uint uTaskID = 0;
                TaskDialogueForNPC kCurrentTask = kTaskQuestDialogue;
				// Only the first pass uses the current task, because nCurrentTask is zeroed right
				// after. That pass takes the place of the first sorted entry. Example: with a
				// sorted list of A and B and current task C, the passes try C and then B, and A is
				// never tried.
				if (nCurrentTask != 0)
				{
					uTaskID = nCurrentTask;
					nCurrentTask = 0;
					foreach (TaskDialogueForNPC kTempTask in m_kNPCDialogue.TaskList)
					{
						if (kTempTask.TaskID == uTaskID)
						{
							kCurrentTask = kTempTask;
							break;
						}
					}
				}
				else
				{
					uTaskID = kCurrentTask.TaskID;
				}
                
                // Skips an ID that is already chosen, for example when the current task also
                // appears later in the sorted list.
                if (IdList.Contains(uTaskID))
                {
					continue;
                }
                TaskDialogueType kType = kTaskSystem.GetTaskDialogueType(uTaskID, kTakableTaskList);
                if (kCurrentTask.DialogueMap.ContainsKey(kType))
                {
                    TaskTemplet kTaskTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(uTaskID);
                    // Main tasks are added with no count limit. Complete and other tasks are added
                    // only while fewer than two IDs are held, so IdList can grow past two while
                    // only the first two are shown.
                    if (kTaskTemplet.TaskType == TaskType.TT_MAIN)
                    {
                        IdList.Add(uTaskID);
                    }
                    else if (kType == TaskDialogueType.Complete)
                    {
                        if (IdList.Count < 2)
                            IdList.Add(uTaskID);
                    }
                    else
                    {
                        if (IdList.Count < 2)
                            IdList.Add(uTaskID);
                    }
                }
			}
			// Everything is hidden first, so stale buttons from an earlier call don't stay visible
			// when fewer tasks remain.
			m_TaskName_1.gameObject.SetActive(false);
			m_TaskName_2.gameObject.SetActive(false);
			m_NextPage_1.gameObject.SetActive(false);
			m_NextPage_2.gameObject.SetActive(false);
			if (IdList.Count >= 1)
			{
				TaskDialogueType kType = kTaskSystem.GetTaskDialogueType(IdList[0], kTakableTaskList);
				TaskTemplet kTaskTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(IdList[0]);
                // The label reads as the localized task-type string, then the task name, then the
                // localized dialogue-type string. Both strings are looked up by enum name.
                string sTaskType = kTable.GetString(kTaskTemplet.TaskType.ToString());
				// Naming the button after the task ID is how OnQuestClick learns which task was
				// clicked.
				m_TaskName_1.name = IdList[0].ToString();
				m_TaskName_1.GetComponent<UILabel>().text = sTaskType + kTaskTemplet.Name + kTable.GetString(kType.ToString());
				m_TaskName_1.gameObject.SetActive(true);
                if (kTaskTemplet.TaskType == TaskType.TT_BRANCH)
                {
					// Only branch tasks pass the dialogue type, which picks their color. Other
					// tasks get SetTextLine's default.
					StartCoroutine(SetTextLine(m_TaskName_1, kTaskTemplet.TaskType, kType));
				}
				else
				{
					StartCoroutine(SetTextLine(m_TaskName_1, kTaskTemplet.TaskType));
				}
			}
				
			if (IdList.Count >= 2)
			{
				TaskDialogueType kType = kTaskSystem.GetTaskDialogueType(IdList[1], kTakableTaskList);
				TaskTemplet kTaskTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(IdList[1]);
                string sTaskType = kTable.GetString(kTaskTemplet.TaskType.ToString());
				m_TaskName_2.name = IdList[1].ToString();
                if (m_TaskName_1.name == m_TaskName_2.name)
                {
                    DebugConsole.LogWarning(string.Format("任务对话任务名出现相同名称 name_1:{0}  name_2:{1}", m_TaskName_1.name, m_TaskName_2.name));
                }
				m_TaskName_2.GetComponent<UILabel>().text = sTaskType + kTaskTemplet.Name + kTable.GetString(kType.ToString());
				m_TaskName_2.gameObject.SetActive(true);
				
				if (kTaskTemplet.TaskType == TaskType.TT_BRANCH)
				{
					StartCoroutine(SetTextLine(m_TaskName_2, kTaskTemplet.TaskType, kType));
				}
				else
				{
					StartCoroutine(SetTextLine(m_TaskName_2, kTaskTemplet.TaskType));
				}
			}

			// Example: three Take entries show the more-tasks button, but two do not. Complete and
			// Progress entries don't count.
			m_OpenQuestPanel.gameObject.SetActive(nCanTakeCount > 2);
		}

		private IEnumerator SetTextLine(Transform taskName, TaskType tt, TaskDialogueType dtype = TaskDialogueType.Complete)
		{
			// After one frame, activates the label and picks a background sprite and color prefix
			// by task type, and for branch tasks also by dialogue type. Any other type, such as
			// MAX for the next-page labels, keeps white and the default sprite.
			yield return null;
			UILabel taskLabel = taskName.GetComponent<UILabel>();
			string strLabelColor = LabelColorType.GetLabelColorValue(LabelColor.WHITE);
			taskName.gameObject.SetActive(true);
            string strColorName = "zw_zhixian2";
			switch (tt)
			{
				case TaskType.TT_MAIN:
					strColorName = "zw_zhuxian";
					strLabelColor = LabelColorType.GetLabelColorValue(LabelColor.ORANGE);
					break;
				case TaskType.TT_BRANCH:
					switch (dtype)
					{
						case TaskDialogueType.Complete: strLabelColor = LabelColorType.GREEN; strColorName = "zw_zhixian"; break;
						case TaskDialogueType.Take:		strLabelColor = LabelColorType.WHITE; strColorName = "zw_zhixian2"; break;
						case TaskDialogueType.Progress: strLabelColor = LabelColorType.BLUE; strColorName = "zw_zhuxian1"; break;
					}
					break;
				case TaskType.TT_CHALLENGE:
					strColorName = "zw_tiaozhan";
					strLabelColor = LabelColorType.GetLabelColorValue(LabelColor.LIGHTGREEN);
					break;
			}
			taskName.FindChild("Sprite").GetComponent<UISprite>().spriteName = strColorName;
			// Wraps the current text in the color prefix and NGUI's "[-]" closing tag. Each call
			// adds another wrap around the existing text.
			taskLabel.text = string.Format("{0}{1}[-]", strLabelColor, taskLabel.text);
		}

		private void OnQuestClick(GameObject kQuestGameObject)
		{
			TaskSystem kTaskSystem = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            // The ID comes from the button name set by UpdateQuestList.
            uint uTaskID = System.Convert.ToUInt32(kQuestGameObject.name);
			TaskDialogueType	kType  = kTaskSystem.GetTaskDialogueType(uTaskID, null);
			foreach (var v in m_kNPCDialogue.TaskList)
			{
				if (v.TaskID == uTaskID)
				{
					// Loads the sentences for the task's current dialogue type and shows only the
					// next-page label that belongs to the clicked button.
					m_aNpcSentence = v.DialogueMap[kType];
					// Starts at -1 so that the first increment in SlideQuestDialogueSentence lands
					// on sentence 0.
					m_nSentenceIndex = -1;

					bool isClickName1 = (m_TaskName_1.name == kQuestGameObject.name);
					bool isClickName2 = (m_TaskName_2.name == kQuestGameObject.name);
					if (isClickName1 && isClickName2)
					{
						DebugConsole.LogWarning(string.Format("两条任务相同 ID_1:{0}   ID_2:{1}    ButtonName = {2}  任务按钮1状态:  任务按钮2状态:", 
							m_TaskName_1.name, m_TaskName_2.name, kQuestGameObject.name, m_TaskName_1.gameObject.activeInHierarchy, m_TaskName_2.gameObject.activeInHierarchy));
					}
					m_TaskName_1.gameObject.SetActive(false);
					m_TaskName_2.gameObject.SetActive(false);
					// The names are reset only after the comparisons above. A later
					// UpdateQuestList renames the buttons to task IDs.
					m_TaskName_1.name = "TaskName_1";
					m_TaskName_2.name = "TaskName_2";
					m_NextPage_1.gameObject.SetActive(isClickName1);
					m_NextPage_2.gameObject.SetActive(isClickName2);
					if (isClickName1)
					{
						StartCoroutine(SetTextLine(m_NextPage_1, TaskType.MAX));
					}
					if (isClickName2)
					{
						StartCoroutine(SetTextLine(m_NextPage_2, TaskType.MAX));
					}
					m_uTaskID = uTaskID;
					SlideQuestDialogueSentence();
				}
			}
		}

		private void OnNextPage(GameObject kGameObject)
		{
			TaskSystem kTaskSystem = GameClient.Instance.SelfPlayer.Data.TaskSystem;
			TaskDialogueType kType = kTaskSystem.GetTaskDialogueType(m_uTaskID, null);
			// In the Progress state a next-page click only closes the box. Other states move on to
			// the next sentence.
			if (kType == TaskDialogueType.Progress)
			{
                OnClose(null);
				return;
			}
			SlideQuestDialogueSentence();
		}
		/// <summary>
		/// Slides the quest dialogue sentence.
		/// </summary>
		private void SlideQuestDialogueSentence()
		{
			// Example: with three sentences, the first three calls show indexes 0, 1 and 2, and
			// the fourth call runs the ending below.
			++m_nSentenceIndex;
			if (m_nSentenceIndex < m_aNpcSentence.Count)
			{
				NpcSentence kSentence = m_aNpcSentence[m_nSentenceIndex];
				m_kNPCSpeakContent.GetComponent<UILabel>().text = kSentence.Content;
				m_NextPage_1.GetComponent<UILabel>().text = kSentence.ButtonText;
				m_NextPage_2.GetComponent<UILabel>().text = kSentence.ButtonText;
            }
			else	//对话内容结束后，根据任务状态判断要执行什么
			{
                // The dialogue is looked up again by template. An unknown template ends here with
                // no request and no close.
                DialogueTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
                if (!dataTable.NPCDialogueDic.ContainsKey(m_sNPCEntityTemplate))
                {
                    return;
                }
                m_kNPCDialogue = dataTable.NPCDialogueDic[m_sNPCEntityTemplate];
                m_kNPCSpeakContent.GetComponent<UILabel>().text = m_kNPCDialogue.Speaker;
                
                //发送服务器请求
                TaskSystem kTaskSystem = GameClient.Instance.SelfPlayer.Data.TaskSystem;
                TaskDialogueType kType = kTaskSystem.GetTaskDialogueType(m_uTaskID, null);
                if (kType == TaskDialogueType.Complete)//提交任务
                {
                    CompletedTask task = new CompletedTask(m_uTaskID);

                    task.Change = true;

                    if (!kTaskSystem.TaskSet.CompletedTaskList.Contains(task))
                    {
                        if (Singleton<TaskFactory>.Instance.GetTaskTemplet(m_uTaskID) != null)
                        {
                            // A request is sent only when the completed list doesn't hold this ID
                            // and the task template exists. In the Complete case the box stays
                            // open.
                            kTaskSystem.SubmitTaskReq(m_uTaskID, false);
                        }
                    }
                    else
                    {
                        DebugConsole.LogWarning(string.Format("任务{0}已经是完成状态", m_uTaskID));
                    }
                }
                else if (kType == TaskDialogueType.Progress)
                {
                    //刷新任务列表
                    UpdateQuestList();
                }
                else if (kType == TaskDialogueType.Take)//接取任务
                {
                    if (!kTaskSystem.TaskSet.ProcessTaskList.ContainsKey(m_uTaskID))
                    {
                        if (Singleton<TaskFactory>.Instance.GetTaskTemplet(m_uTaskID) != null)
                        {
                            // A take request goes out only when the task isn't already in progress
                            // and its template exists.
                            kTaskSystem.TakeTaskReq(m_uTaskID);
                        }
                    }
                    else
                    {
                        DebugConsole.LogWarning(string.Format("任务{0}已经接取", m_uTaskID));
                    }
                }
                if (kType != TaskDialogueType.Complete)	//此处没有判断是否已经是完成状态，因为不会存在这种情况
                {
                    // Take and Progress endings close the box, and so does any other type.
                    OnClose(null);
                }
            }
        }
        /// <summary>
        /// Sets the NPC entity template.
        /// </summary>
        /// <param name="sNPCEntityTemplate">Template name of NPC entity.</param>
        private void SetNPCEntityTemplate(string sNPCEntityTemplate)
		{
			// Start reads this value for the gesture check and the dialogue lookup, so it must be
			// set by the time Start runs.
			m_sNPCEntityTemplate = sNPCEntityTemplate;
		}
		/// <summary>
		/// Raises the close event.
		/// </summary>
		/// <param name="btn">Button.</param>
		private void OnClose(GameObject btn)
		{
			// Every call starts its own coroutine, so repeated presses each request CloseUi.
			StartCoroutine(CloseUiLater());
		}
		private IEnumerator CloseUiLater()
		{
			// An int is not a wait instruction, so Unity resumes this coroutine on the next frame.
			yield return 5;
			UIMgr.instance.CloseUi<UINpcDialogue>();
		}
		private void OnMoreQuest(GameObject go)
		{
			OnClose(null);
			// The close happens a frame later, so UIQuest is opened while the dialogue still
			// exists. UIQuest is created only when it is not already open.
			if (!UIMgr.instance.IsOpen<UIQuest>())
			{
				UIMgr.instance.CreateAndSendMessage<UIQuest>("OpenCanTake");
			}
		}
		// 监听领域屏幕事件
		private void OnPressScreen(GameObject kGameObject)
		{
			// Closes only when the pressed object is neither the main panel nor a child of it. A
			// null press, or a press after this component's transform is gone, does nothing.
			if (kGameObject != null && kGameObject.transform != null && transform != null)
			{
				Transform kBackground = m_MainPanel;
				bool bIsDialogueButtonChild = kGameObject.transform.IsChildOf(kBackground);
				bool bIsSelfGameObject = (kGameObject == kBackground.gameObject);
				if (bIsDialogueButtonChild == false && bIsSelfGameObject == false)
				{
					OnClose(null);
				}
			}
		}
		private bool CanSubmitTask(uint uTaskID)
		{
			// Compares free common-bag cells with the item rewards that count here: type 1 awards
			// whose item has itempgid 1. A missing task or a task with no awards returns true.
			// Example: 2 free cells and 3 counted items return false.
			int nEmptyBagCount = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.COMMON_KITBAG);
			int nTaskItemCount = 0;

			Task kTask = GameClient.Instance.SelfPlayer.Data.TaskSystem.TaskSet.GetTaskByTaskId(uTaskID);
			if (kTask == null)
				return true;

			if (kTask.TaskTemplet.GetTaskAwardCount() <= 0)
				return true;

			for (int i = 0; i < kTask.TaskTemplet.GetTaskAwardCount(); ++i)
			{
				TaskAward ta = kTask.TaskTemplet.GetTaskAwardByIndex(i);
				if (ta.AwardType == 1u)
				{
					ZWTaskAwardItem tai = ta as ZWTaskAwardItem;
					Item kItem = Singleton<ItemFactory>.Instance.GetItemTemplet(tai.AwardItemId).Clone();

					int nCurrentOCCID = GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsInt();
					// An OccID of uint.MaxValue counts for every schooltype. Any other value
					// counts only when it matches the player's schooltype.
					if (tai.OccID != uint.MaxValue && nCurrentOCCID != (int)tai.OccID)
						continue;

					uint dwPGID = kItem.GetAttribute("itempgid").AttributeValue.AsUInt();
					if (dwPGID == 1u)
					{
						nTaskItemCount += 1;
					}
				}
			}
			if (nEmptyBagCount >= nTaskItemCount)
				return true;
			return false;
		}
	}
}
