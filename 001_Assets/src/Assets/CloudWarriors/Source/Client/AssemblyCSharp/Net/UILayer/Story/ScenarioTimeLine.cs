/*
 * Runs one story timeline at run time. The constructor splits the shared ScenarioTimeLineValue
 * into two kinds of directive groups. Groups with fixed times go into a time-sorted table, and
 * groups that wait on named time keys are held aside. Keys become determined through UI-generation
 * and scene-entry events, by directives themselves, or by direct calls. Each Update first
 * schedules every waiting group whose keys are all determined, then advances the clock and runs
 * every due group. Begin subscribes to EventCenter and must be paired with End.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class ScenarioTimeLine
	{
		private ScenarioTimeLineValue m_kScenarioTimeLineValue;
		public ScenarioTimeLineEventProcessor m_kClearSceneEventProcessor;
		public ScenarioTimeLineEventProcessor m_kAfterClearDungeonEventProcessor;
		public Dictionary<string, string> m_kValueTable = new Dictionary<string, string>();
		/// <summary>
		/// Holds groups still waiting on time keys. A group leaves this table once all its keys are
		/// determined.
		/// </summary>
		private Dictionary<ScenarioTimeNode, List<ScenarioLineDirective>> m_kIndeterminateScenarioLineDirectiveTable = new Dictionary<ScenarioTimeNode, List<ScenarioLineDirective>>();
		/// <summary>
		/// DeterminateTimeKey sets this flag, and the start of the next Update consumes it, so key
		/// checks happen at most once per Update.
		/// </summary>
		private bool m_bTimeKeyChange;
		private List<string> m_aDeterminateTimeKey = new List<string>();
		private Dictionary<string, string> m_kGenerateUITimeKeyTable = new Dictionary<string, string>();
		private Dictionary<int, string> m_kEnterSceneTimeKeyTable = new Dictionary<int, string>();
		/// <summary>
		/// Maps a due time to its directives. The sort is ascending, so Update can stop at the
		/// first future entry.
		/// </summary>
		private SortedDictionary<float, List<ScenarioLineDirective>> m_kScenarioLineDirectiveTable = new SortedDictionary<float, List<ScenarioLineDirective>>();
		/// <summary>
		/// The timeline clock: the sum of all times passed to Update.
		/// </summary>
		private float m_fTime;

		public ScenarioTimeLine(ScenarioTimeLineValue kScenarioTimeLineValue)
		{
			m_kScenarioTimeLineValue = kScenarioTimeLineValue;

			var kAllPairs = m_kScenarioTimeLineValue.m_kScenarioLineDirectiveTable.GetEnumerator();
			while (kAllPairs.MoveNext()) {
				{
					ScenarioTimeNode kScenarioTimeNode = kAllPairs.Current.Key;

					if (kScenarioTimeNode.m_aTimeKey.Count == 0) {
						// This is an indexer assignment, so when two key-less nodes share a time,
						// only the list enumerated last is kept.
						m_kScenarioLineDirectiveTable[kScenarioTimeNode.m_fTime] = kAllPairs.Current.Value;
					}
					else {
						m_kIndeterminateScenarioLineDirectiveTable[kScenarioTimeNode] = kAllPairs.Current.Value;
					}
				}
			}
		}

		public void Begin()
		{
			// Register Other Event Manager
			EventCenter.Instance.m_dGenerateUI += new System.Action<string>(OnGenerateUI);
			EventCenter.Instance.m_dEnterScene += new System.Action<int>(OnEnterScene);
			m_kClearSceneEventProcessor = new ScenarioTimeLineEventProcessor(this);
			EventCenter.Instance.m_dClearScene += new System.Action<int>(m_kClearSceneEventProcessor.OnIntEventHappen);
			m_kAfterClearDungeonEventProcessor = new ScenarioTimeLineEventProcessor(this);
			EventCenter.Instance.m_dAfterClearDungeonEffect += new System.Action(m_kAfterClearDungeonEventProcessor.OnPureEventHappen);

			// Runs anything scheduled at time 0 or earlier right away.
			Update(0.0f);
		}

		public void End()
		{
			// Unregister Other Event Manager
			EventCenter.Instance.m_dGenerateUI -= new System.Action<string>(OnGenerateUI);
			// Delegates built from the same method and target compare equal, so these lines remove
			// the handlers added in Begin. End relies on Begin having created the two event
			// processors.
			EventCenter.Instance.m_dEnterScene -= new System.Action<int>(OnEnterScene);
			EventCenter.Instance.m_dClearScene -= new System.Action<int>(m_kClearSceneEventProcessor.OnIntEventHappen);
			EventCenter.Instance.m_dAfterClearDungeonEffect -= new System.Action(m_kAfterClearDungeonEventProcessor.OnPureEventHappen);
		}

		public void RegisterGenerateUITimeKey(string sUIName, string sTimeKey)
		{
			// If the UI object already exists under UI/, the key is determined now; otherwise it
			// waits for OnGenerateUI. Only one pending key is kept per UI name.
			Transform kTransform = GameClient.Transform.FindChild("UI/" + sUIName);
			if (kTransform != null) {
				DeterminateTimeKey(sTimeKey);
			}
			else {
				m_kGenerateUITimeKeyTable[sUIName] = sTimeKey;
			}
		}

		public void OnGenerateUI(string sUIName)
		{
			if (m_kGenerateUITimeKeyTable.ContainsKey(sUIName)) {
				string sTimeKey = m_kGenerateUITimeKeyTable[sUIName];
				DeterminateTimeKey(sTimeKey);
				// The entry is removed after it fires, so each registration determines its key
				// once.
				m_kGenerateUITimeKeyTable.Remove(sUIName);
			}
		}

		public void RegisterEnterSceneTimeKey(int nSceneID, string sTimeKey)
		{
			m_kEnterSceneTimeKeyTable[nSceneID] = sTimeKey;
		}

		public void OnEnterScene(int nSceneID)
		{
			if (m_kEnterSceneTimeKeyTable.ContainsKey(nSceneID)) {
				string sTimeKey = m_kEnterSceneTimeKeyTable[nSceneID];
				DeterminateTimeKey(sTimeKey);
				m_kEnterSceneTimeKeyTable.Remove(nSceneID);
			}
		}

		private void OnDeterminateTimeKeyChange()
		{
			List<ScenarioTimeNode> aRemoveTimeNode = new List<ScenarioTimeNode>();

			var kAllPairs = m_kIndeterminateScenarioLineDirectiveTable.GetEnumerator();
			while (kAllPairs.MoveNext()) {
				bool bConditionFull = true;
				ScenarioTimeNode kScenarioTimeNode = kAllPairs.Current.Key;
				for (int i = 0; i < kScenarioTimeNode.m_aTimeKey.Count; ++ i) {
					// Every key of the node must be determined; a single missing key keeps the
					// group waiting.
					if (!m_aDeterminateTimeKey.Contains(kScenarioTimeNode.m_aTimeKey[i])) {
						bConditionFull = false;
					}
				}

				if (bConditionFull) {
					// The node time is an offset from the current clock: clock 10 and node time 2
					// schedule the group at 12. Update calls this before advancing the clock, so
					// an offset of 0 runs in the same Update.
					float fTime = m_fTime + kScenarioTimeNode.m_fTime;
					InsertScenarioLineDirective(fTime, kAllPairs.Current.Value);
					aRemoveTimeNode.Add(kScenarioTimeNode);
				}
			}

			// Removal waits until enumeration ends, because a Dictionary cannot be changed while
			// it is being enumerated.
			for (int i = 0; i < aRemoveTimeNode.Count; ++i) {
				m_kIndeterminateScenarioLineDirectiveTable.Remove(aRemoveTimeNode[i]);
			}
		}

		public void DeterminateTimeKey(string sTimeKey)
		{
			m_bTimeKeyChange = true;

			m_aDeterminateTimeKey.Add(sTimeKey);
		}

		private void InsertScenarioLineDirective(float fTime, List<ScenarioLineDirective> aScenarioLineDirective)
		{
			if (!m_kScenarioLineDirectiveTable.ContainsKey(fTime)) {
				m_kScenarioLineDirectiveTable[fTime] = new List<ScenarioLineDirective>();
			}
			List<ScenarioLineDirective> aActionScenarioLineDirective = m_kScenarioLineDirectiveTable[fTime];
			// Groups that land on the same time are appended to one list.
			aActionScenarioLineDirective.AddRange(aScenarioLineDirective);
		}

		private void ProcessScenarioLineDirective(ScenarioLineDirective kScenarioLineDirective)
		{
			// The directive receives DeterminateTimeKey as a callback so it can determine keys.
			// Its result, converted to a string, selects follow-up directives from
			// m_kResultScenarioLineDirectiveTable, and those run recursively right away. A null
			// result ends the chain.
			object kValue = kScenarioLineDirective.Process(DeterminateTimeKey);
			if (kValue != null) {
				string sValue = kValue.ToString();
				
				if (kScenarioLineDirective.m_kResultScenarioLineDirectiveTable.ContainsKey(sValue)) {
					List<ScenarioLineDirective> aNextActionScenarioLineDirective = kScenarioLineDirective.m_kResultScenarioLineDirectiveTable[sValue];
					for (int i = 0; i < aNextActionScenarioLineDirective.Count; ++ i) {
						ProcessScenarioLineDirective(aNextActionScenarioLineDirective[i]);
					}
				}
			}
		}

		public void Update(float fTimeElapse)
		{
			if (m_bTimeKeyChange) {
				m_bTimeKeyChange = false;
				OnDeterminateTimeKeyChange();
			}

			m_fTime += fTimeElapse;

			List<float> aRemoveTime = new List<float>();
			List<ScenarioLineDirective> aAction = new List<ScenarioLineDirective>();
			var kCurrentPairs = m_kScenarioLineDirectiveTable.GetEnumerator();
			while (kCurrentPairs.MoveNext()) {
				float fTime = kCurrentPairs.Current.Key;
				if (fTime <= m_fTime) {
					List<ScenarioLineDirective> aActionScenarioLineDirective = kCurrentPairs.Current.Value;
					aAction.AddRange(aActionScenarioLineDirective);
					aRemoveTime.Add(fTime);
				}
				else {
					break;
				}
			}

			// Due entries are collected and removed before any of them runs, so the sorted table
			// is not changed during enumeration. Keys determined while they run are scheduled on
			// the next Update.
			for (int i = 0; i < aRemoveTime.Count; ++i) {
				if (m_kScenarioLineDirectiveTable.ContainsKey(aRemoveTime[i])) {
					m_kScenarioLineDirectiveTable.Remove(aRemoveTime[i]);
				}
			}

			for (int i = 0; i < aAction.Count; ++i) {
				ProcessScenarioLineDirective(aAction[i]);
			}
		}

	}
}
