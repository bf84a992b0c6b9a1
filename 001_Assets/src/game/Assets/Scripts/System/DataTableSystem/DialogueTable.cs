/*
 * Parses dialogue XML into lookup tables for scene dialogue, back-to-town dialogue, per-NPC task
 * dialogue and per-task dialogue. Init first reads every NPC node into NPCDialogue objects keyed
 * by their hag attribute. RebuildDialogueForTaskID then turns those per-NPC task lists into one
 * TaskDialogue per task ID, so a task's lines can be found without knowing which NPC speaks them.
 * Scene nodes are read last, keyed by their id attribute, with BackTown sentences kept apart by
 * taskId. Each Init rebuilds all four dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 关于话的结构
	/// </summary>
	public class NpcSentence
	{
		/// <summary>
		/// 对话内容
		/// </summary>
		public string		Content;
		/// <summary>
		/// 进入下一部分对话的按钮文本
		/// </summary>
		public string		ButtonText;
	};



    /// <summary>
    /// One NPC's lines for one task, keyed by TaskDialogueType; only stages whose node was present
    /// in the XML get an entry.
    /// </summary>
    public class TaskDialogueForNPC
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public uint TaskID;

        /// <summary>
        /// 对话内容_npc
        /// </summary>
        public Dictionary<TaskDialogueType, List<NpcSentence>> DialogueMap = new Dictionary<TaskDialogueType, List<NpcSentence>>();
    }

    /// <summary>
    /// NPC任务对话内容
    /// </summary>
    public class NPCDialogue
    {
        /// <summary>
        /// npc编号
        /// </summary>
        public string Name;
        /// <summary>
        /// 锁链编号
        /// </summary>
        public string Hag;
        /// <summary>
        /// 素材名称
        /// </summary>
        public string Image;
        /// <summary>
        /// 说话方式
        /// </summary>
        public string Speaker;


        /// <summary>
        /// 与npc任务有关的数组
        /// </summary>
        public List<TaskDialogueForNPC> TaskList = new List<TaskDialogueForNPC>();


        /// <summary>
        /// 对话音效列表
        /// </summary>
        public List<Voice> m_aWaveList = new List<Voice>();
    }

    /// <summary>
    /// Lines for one task stage, stamped with the name and hag of the NPC that says them, as built
    /// by RebuildDialogueForTaskID.
    /// </summary>
    public class TaskDialogueWithNPC
    {
        /// <summary>
        /// 名字
        /// </summary>
        public string Name;
        /// <summary>
        /// hag
        /// </summary>
        public string Hag;
        /// <summary>
        /// 对白
        /// </summary>
        public List<NpcSentence> NpcSentence;
    }

    /// <summary>
    /// NPC任务对话内容
    /// </summary>
    public class TaskDialogue
    {
        /// <summary>
        /// 任务对话缓存dic
        /// </summary>
        public Dictionary<TaskDialogueType, TaskDialogueWithNPC> TaskDigMap = new Dictionary<TaskDialogueType, TaskDialogueWithNPC>();
    }


	/// <summary>
	/// 场景对话内容
	/// </summary>
	public class SceneDialogue
	{
		/// <summary>
		/// 在此场景发布的的ID
		/// </summary>
		public uint TaskId;

		/// <summary>
		/// 进入场景时的对话
		/// </summary>
		public SceneSentence[] EnterScene;
		/// <summary>
		/// boss出来之后
		/// </summary>
		public SceneSentence[] StartBoss;
		//boss死亡之后
		public SceneSentence[] EndBoss;

        /// <summary>
        /// Every child element of a Scene node is stored here: Section elements under their ID
        /// attribute, all others (EnterScene, StartBoss, EndBoss and BackTown included) under their
        /// element name; a later child with the same key replaces an earlier one.
        /// </summary>
        public Dictionary<string, SceneSentence[]> m_kSentenceTable = new Dictionary<string, SceneSentence[]>();

        /// <summary>
        /// Returns null for an unknown key. For example, GetSentence("EnterScene") yields the same
        /// sentences as EnterScene when that element exists, read again into a separate array.
        /// </summary>
        public SceneSentence[] GetSentence(string sSceneDialogueKey)
        {
            if (m_kSentenceTable.ContainsKey(sSceneDialogueKey))
            {
                SceneSentence[] kSentence = m_kSentenceTable[sSceneDialogueKey];
                return kSentence;
            }
            return null;
        }
	}


	public class DialogueTable : DataTableBase
	{
		private Dictionary<uint, SceneDialogue>			m_sceneDialDict;							//场景中的对话
        /// <summary>
        /// BackTown sentences keyed by the Scene node's taskId attribute, not by the scene id.
        /// </summary>
        private Dictionary<uint, SceneSentence[]> m_backTownDialDict;
        /// <summary>
        /// Built by RebuildDialogueForTaskID from m_npcDialogueDic, with one entry per task ID
        /// found in any NPC's Task list.
        /// </summary>
        private Dictionary<uint, TaskDialogue> m_taskDialogueDic;
        /// <summary>
        /// NPCDialogue keyed by the hag attribute, so two NPC nodes with the same hag make Add
        /// throw.
        /// </summary>
        private Dictionary<string, NPCDialogue> m_npcDialogueDic; 

        public DialogueTable()
        { }

        public override void Init(string content)
		{
            // Base Init runs first with the raw text; the dictionaries are then recreated so a
            // repeat Init keeps no entries from earlier content.
            base.Init(content);
			m_sceneDialDict			=	new Dictionary<uint, SceneDialogue>();
            m_backTownDialDict      = new Dictionary<uint, SceneSentence[]>();
            m_taskDialogueDic = new Dictionary<uint, TaskDialogue>();
            m_npcDialogueDic = new Dictionary<string, NPCDialogue>();
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(content);

			//解析出根节点
			XmlElement	xmlRoot				=	xmlDoc.DocumentElement;
            
            //解析NPC
            XmlNodeList nodeNPCList = xmlRoot.SelectNodes("NPC");
            // NPCs must be read before the rebuild, because RebuildDialogueForTaskID works only
            // from m_npcDialogueDic.
            ReadNPCTaskDialogueInfo(nodeNPCList);
            RebuildDialogueForTaskID(); 

			//解析场景
            XmlNodeList nodeSceneList = xmlRoot.SelectNodes("Scene");
            for (int i = 0, max = nodeSceneList.Count; i < max; i++)
            {
                //场景对话内容
                SceneDialogue sceneDialogue = new SceneDialogue();

				XmlNode			node		=	nodeSceneList[i];
                XmlElement element = node as XmlElement;
                if (element == null)
                    continue;
                
                // Both taskId and id are required; Convert.ToUInt32 throws on text that is not an
                // unsigned integer, which aborts the whole Init.
                sceneDialogue.TaskId = Convert.ToUInt32(node.Attributes["taskId"].InnerText);

                if (node["EnterScene"] != null)
                    sceneDialogue.EnterScene = ReadSceneSentences(node["EnterScene"]);

                if (node["StartBoss"] != null)
                    sceneDialogue.StartBoss = ReadSceneSentences(node["StartBoss"]);

                if (node["EndBoss"] != null)
                    sceneDialogue.EndBoss = ReadSceneSentences(node["EndBoss"]);

                // Add throws if two Scene nodes with BackTown sentences share a taskId.
                if (node["BackTown"] != null)
                    m_backTownDialDict.Add(sceneDialogue.TaskId, ReadSceneSentences(node["BackTown"]));

                for (int index = 0; index < element.ChildNodes.Count; index++)
                {
                    XmlElement e = element.ChildNodes[index] as XmlElement;
                    if(e == null)
                        continue ;
                    // Section children are keyed by their ID so one scene can hold several named
                    // sections; e.g. <Section ID="a"> is found with GetSentence("a").
                    if (e.Name == "Section")
                    {
                        string SectionID = e.GetAttribute("ID");
                        SceneSentence[] kSentence = ReadSceneSentences(e);
                        sceneDialogue.m_kSentenceTable[SectionID] = kSentence;
                    }
                    else
                    {
                        SceneSentence[] kSentence = ReadSceneSentences(e);
                        sceneDialogue.m_kSentenceTable[e.Name] = kSentence;
                    }
                    
                }

				// The id attribute is the scene lookup key; a duplicate id makes Add throw.
				m_sceneDialDict.Add(Convert.ToUInt32(node.Attributes["id"].InnerText), sceneDialogue);
			}
		}

        /// <summary>
        /// Turns each child of a stage node into an NpcSentence in document order; every child must
        /// carry text and button attributes, otherwise the attribute lookup gives null and reading
        /// InnerText throws.
        /// </summary>
        private List<NpcSentence> ReadNpcDialogue(XmlNode node)
        {
            List<NpcSentence> sentence = new List<NpcSentence>();

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode sentNode = node.ChildNodes[i];
                NpcSentence stSentence = new NpcSentence();
                stSentence.Content = sentNode.Attributes["text"].InnerText;
                stSentence.ButtonText = sentNode.Attributes["button"].InnerText;
                sentence.Add(stSentence);
            }
            return sentence;
        }

		/// <summary>
		/// Reads one sentence per child node in document order; speaker and text are required,
		/// while image, time and wave are optional and keep their default when absent.
		/// </summary>
		private SceneSentence[] ReadSceneSentences(XmlNode node)
		{
			//读一段对话
			SceneSentence[] sentence	=	new SceneSentence[node.ChildNodes.Count];
			for(int i = 0; i < sentence.Length; i++)
			{
				XmlNode sentNode	=	node.ChildNodes[i];
				sentence[i].Speaker	=	sentNode.Attributes["speaker"].InnerText;
                if (sentNode.Attributes["image"] != null)
                {
                    sentence[i].m_sImageName = sentNode.Attributes["image"].InnerText;
                }
				sentence[i].Content	=	sentNode.Attributes["text"].InnerText;
                if (sentNode.Attributes["time"] != null)
                {
                    // Invariant culture makes "1.5" parse as 1.5 whatever the device locale.
                    sentence[i].m_fTime = Single.Parse(sentNode.Attributes["time"].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                }
                if (sentNode.Attributes["wave"] != null)
				{
					sentence[i].m_sWave = sentNode.Attributes["wave"].InnerText;
				}
            }

			return sentence;
		}

        /// <summary>
        /// Returns null when no scene has that id.
        /// </summary>
        public SceneDialogue GetSceneDialogue(uint sceneId)
        {
			SceneDialogue	dialogue;
			m_sceneDialDict.TryGetValue(sceneId, out dialogue);
			return dialogue;
		}

        public SceneSentence[] GetBackTownDialogue(uint uTaskID)
        {
            SceneSentence[]	dialogue = null;
            m_backTownDialDict.TryGetValue(uTaskID, out dialogue);
			return dialogue;
		}

        /// <summary>
        /// Reads each NPC node's name, image, speak and hag attributes, its Task list and its
        /// WaveList, and adds the result to m_npcDialogueDic.
        /// </summary>
        public void ReadNPCTaskDialogueInfo(XmlNodeList nodeNPCList)
        {
            // The index into this array is cast to TaskDialogueType, so enum value 0 stands for
            // Take, 1 for Progress and 2 for Complete; RebuildDialogueForTaskID relies on these
            // same three values.
            string[] szTypeArray = new string[] { "Take", "Progress", "Complete" };
           
            for (int i = 0, max = nodeNPCList.Count; i < max; i++)
            {
                NPCDialogue npcDialogue = new NPCDialogue();

                

                XmlNode node = nodeNPCList[i];
                npcDialogue.Name = node.Attributes["name"].InnerText;
                npcDialogue.Image = node.Attributes["image"].InnerText;
                npcDialogue.Speaker = node.Attributes["speak"].InnerText;
                //NPC锁链识别
                npcDialogue.Hag = node.Attributes["hag"].InnerText;
                XmlNode taskList = node["Task"];
                if (taskList != null)
                {
                    for (int listIndex = 0; listIndex < taskList.ChildNodes.Count; ++listIndex)
                    {
                        XmlNode singleTaskNode = taskList.ChildNodes[listIndex];

                        // Only TaskNode children count; any other child of Task is ignored.
                        if(!singleTaskNode.Name.Equals("TaskNode"))
                            continue ;
                        TaskDialogueForNPC npc = new TaskDialogueForNPC();
                        uint uID = Convert.ToUInt32(singleTaskNode.Attributes["id"].InnerText);
                        npc.TaskID = uID;
                        //属于此任务的对话文字解析
                        for (int textIndex = 0; textIndex < szTypeArray.Length; textIndex++)
                        { 
                            XmlNode StateNode = singleTaskNode[szTypeArray[textIndex]];
                            if (StateNode != null)
                            {
                                npc.DialogueMap[(TaskDialogueType)textIndex] =  ReadNpcDialogue(StateNode);
                            }
                        }
                        npcDialogue.TaskList.Add(npc);
                    }
                }

                
                //属于此任务的对话声音
                XmlNode nodeWaveList = node["WaveList"];
                if (nodeWaveList != null)
                {
                    for (int waveIndex = 0; waveIndex < nodeWaveList.ChildNodes.Count; ++waveIndex)
                    {
                        XmlNode NodeWave = nodeWaveList.ChildNodes[waveIndex];
                        XmlElement element = NodeWave as XmlElement;
                        if (element == null)
                            continue;

                        // GetAttribute returns an empty string when File is missing, so such a
                        // Voice is still added.
                        string File = element.GetAttribute("File");
                        Voice csVoice = new Voice();
                        csVoice.m_sFile = File;
                        if (element.HasAttribute("TimeLength"))
                        {
                            string TimeLength = element.GetAttribute("TimeLength");
                            // The length keeps its default unless TimeLength is given.
                            csVoice.m_fLength = float.Parse(TimeLength, System.Globalization.CultureInfo.InvariantCulture);
                        }

                        npcDialogue.m_aWaveList.Add(csVoice);
                    }
                }

                m_npcDialogueDic.Add(npcDialogue.Hag, npcDialogue);
            }
        }

        /// <summary>
        /// Inverts the per-NPC data: for each NPC and each of its tasks, every non-empty stage list
        /// is copied into that task's TaskDialogue under the stage type, tagged with the NPC's name
        /// and hag. When two NPCs supply the same stage for one task, the NPC enumerated later
        /// wins. Example: NPC hag A has task 5 Take and NPC hag B has task 5 Complete, so task 5
        /// maps Take to A and Complete to B.
        /// </summary>
        public void RebuildDialogueForTaskID()
        {
            var taskEnuner = m_npcDialogueDic.GetEnumerator();
            while (taskEnuner.MoveNext())
            {
                if (taskEnuner.Current.Value.TaskList == null)
                {
                    continue;
                }
                int i = 0;
                while (i < taskEnuner.Current.Value.TaskList.Count)
                {
                    TaskDialogueForNPC npc = taskEnuner.Current.Value.TaskList[i];
                    uint uTaskID = npc.TaskID;

                    TaskDialogue dialogue = null;
                    if (m_taskDialogueDic.ContainsKey(uTaskID))
                    {
                        dialogue = m_taskDialogueDic[uTaskID];
                    }
                    else
                    {
                        dialogue = new TaskDialogue();
                        m_taskDialogueDic.Add(uTaskID, dialogue);
                    }

                    for (int j = 0; j < 3; j++)
                    {
                        // Stages that are missing, null or empty are skipped, so they never
                        // overwrite a stage supplied by another NPC.
                        if (!npc.DialogueMap.ContainsKey((TaskDialogueType)j) || npc.DialogueMap[(TaskDialogueType)j] == null || npc.DialogueMap[(TaskDialogueType)j].Count <= 0)
                        {
                            continue;
                        }
                        TaskDialogueWithNPC npcDialogue = new TaskDialogueWithNPC();
                        npcDialogue.Hag = taskEnuner.Current.Value.Hag;
                        npcDialogue.Name = taskEnuner.Current.Value.Name;
                        npcDialogue.NpcSentence = new List<NpcSentence>();
                        // The sentences go into a new list, but the NpcSentence objects themselves
                        // are shared with the NPC entry.
                        npcDialogue.NpcSentence.AddRange(npc.DialogueMap[(TaskDialogueType)j]);
                        if (dialogue.TaskDigMap.ContainsKey((TaskDialogueType)j))
                        {
                            dialogue.TaskDigMap[(TaskDialogueType)j] = npcDialogue;
                        }
                        else
                        {
                            dialogue.TaskDigMap.Add((TaskDialogueType)j, npcDialogue);
                        }
                    }
                    ++i;
                }
            }
        }

        /// <summary> 任务对话列表
        /// 
        /// </summary>
        /// <returns>The task dialogue dic.</returns>
        public Dictionary<uint , TaskDialogue> TaskDialogueDic
        {
            get { return m_taskDialogueDic; }
        }

        /// <summary>
        /// NPC列表。
        /// </summary>
        /// <returns>The NPC dialogue dic.</returns>
        public Dictionary<string, NPCDialogue> NPCDialogueDic
        {
            get { return m_npcDialogueDic; }
        }
        /// <summary>
        /// 任务的NPC对白------>通过任务ID查
        /// </summary>
        /// <param name="uTaskID"></param>
        /// <returns></returns>
        public TaskDialogue GetDialogueByTaskID(uint uTaskID)
        {
            // Logs and returns null for a task that no NPC has dialogue for.
            if (!m_taskDialogueDic.ContainsKey(uTaskID))
            {
                Debug.Log(string.Format("任务{0}无对应对话", uTaskID));
                return null;
            }
            return m_taskDialogueDic[uTaskID];
        }
	}
}
