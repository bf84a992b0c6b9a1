/*
 * Singleton registry that keeps the five activity objects in a dictionary keyed by their
 * ActivityID as uint. Init must run first: it creates each activity, calls its Init and marks it
 * Opening. Until then Update does nothing, and the keyed lookups in GetPrecacheResource and
 * IsShowRedPoint throw. Frame ticks, release, player-initialised and exit-game notifications are
 * passed to every registered activity. Server switch messages overwrite each known activity's
 * state. Combat enter and start toggle the same UI and input pieces in opposite directions.
 */
using System.Collections.Generic;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
	public class ActivityMgr : Singleton<ActivityMgr> {
		/// <summary>
		/// Keyed by uint so the raw activity IDs in S2C_SyncActivitySwitch index it without
		/// conversion.
		/// </summary>
		private Dictionary<uint, Activity>	m_kActivityMap;
		/// <summary>
		/// Set only after every activity is added and initialised, so Update never ticks a
		/// half-built map. Release does not reset it.
		/// </summary>
		private bool						m_bInited;

		public ActivityMgr()
		{
			m_kActivityMap = new Dictionary<uint, Activity>();
		}

		public void Init()
		{
			// Dictionary.Add throws on an existing key, so calling Init again without Release in
			// between throws on this first line.
			m_kActivityMap.Add((uint)ActivityID.GuChenNiXi, new ActivityGuChenNiXi());
			m_kActivityMap.Add((uint)ActivityID.SleepyDudu, new ActivitySleepyDudu());
			m_kActivityMap.Add((uint)ActivityID.FourPhaseTurnCard, new ActivityFourPhaseTurnCard());
			m_kActivityMap.Add((uint)ActivityID.Escort, new EscortActivity());
			m_kActivityMap.Add((uint)ActivityID.SecretSpace, new SecretSpaceActivity());

			// Each Init runs only after all five entries exist, so an activity's setup can look up
			// any of the others through the manager.
			m_kActivityMap[(uint)ActivityID.GuChenNiXi].Init();
			m_kActivityMap[(uint)ActivityID.SleepyDudu].Init();
			m_kActivityMap[(uint)ActivityID.FourPhaseTurnCard].Init();
			m_kActivityMap[(uint)ActivityID.Escort].Init ();
			m_kActivityMap[(uint)ActivityID.SecretSpace].Init ();

			// Opening is a client default until the first server sync replaces it. BeActivityOpen
			// still reports false in this state because it tests for Open only.
			m_kActivityMap[(uint)ActivityID.SleepyDudu].State = Activity.ActivityState.Opening;
			m_kActivityMap[(uint)ActivityID.GuChenNiXi].State = Activity.ActivityState.Opening;
			m_kActivityMap[(uint)ActivityID.FourPhaseTurnCard].State = Activity.ActivityState.Opening;
			m_kActivityMap[(uint)ActivityID.Escort].State = Activity.ActivityState.Opening ;
			m_kActivityMap[(uint)ActivityID.SecretSpace].State = Activity.ActivityState.Opening;

			m_bInited = true;
		}

		/// <summary>
		/// GetActivity returns null for an unregistered ID, so this dereference throws for any ID
		/// not added by Init.
		/// </summary>
		public bool BeActivityOpen(ActivityID eActivityID) {
			Activity kActivity = GetActivity(eActivityID);
			return kActivity.State == Activity.ActivityState.Open;
		}

		public void Update()
		{
			if (!m_bInited) {
				return;
			}

			// Dispatches to every activity in the dictionary's enumeration order. No ordering
			// between activities should be relied on.
			Dictionary<uint, Activity>.Enumerator ator = m_kActivityMap.GetEnumerator();
			while (ator.MoveNext()) {
				ator.Current.Value.Update();
			}
		}
		
		public void Release()
		{
			Dictionary<uint, Activity>.Enumerator ator = m_kActivityMap.GetEnumerator();
			while (ator.MoveNext()) {
				ator.Current.Value.Release();
			}

			// After clearing, GetPrecacheResource and IsShowRedPoint throw KeyNotFoundException
			// until Init repopulates the map.
			m_kActivityMap.Clear();
		}

		public void HandleEnterChallenge()
		{
			UISkillButton.p_bSkillButtonVisible = false;
			UIMgr.instance.SendMessage<UIDungeonCombat, bool>("EnableHuaMoButton", false);
			UIMgr.instance.SendMessage<UIDungeonCombat>("HideAutoComatAndHuamo");
			InputMgr.Instance.Disable();
		}
		
		public void HandleChallengeStart()
		{
			UISkillButton.p_bSkillButtonVisible = true;
			UIMgr.instance.SendMessage<UIDungeonCombat, bool>("EnableHuaMoButton", true);
			UIMgr.instance.SendMessage<UIDungeonCombat>("ShowAutoComatAndHuamo");
			InputMgr.Instance.Enable();
		}

		public Activity GetActivity(ActivityID kActivityID)
		{
			if (m_kActivityMap.ContainsKey((uint)kActivityID)) {
				return m_kActivityMap[(uint)kActivityID];
			}

			return null;
		}

		public void OnSelfPlayerInitialized()
		{
			Dictionary<uint, Activity>.Enumerator ator = m_kActivityMap.GetEnumerator();
			while (ator.MoveNext()) {
				ator.Current.Value.OnSelfPlayerInitialized();
			}
		}

		public void OnExitGameState()
		{
			Dictionary<uint, Activity>.Enumerator ator = m_kActivityMap.GetEnumerator();
			while (ator.MoveNext()) {
				ator.Current.Value.OnExitGameState();
			}
		}

		/// <summary>
		/// Only three of the five activities contribute resources. Each of them decides inside its
		/// own method whether the current world needs anything.
		/// </summary>
		public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, List<string> aEntityTemplateNameInTheWorld)
		{
			m_kActivityMap[(uint)ActivityID.GuChenNiXi].GetPrecacheResource(kPrecacheResourceTable, aEntityTemplateNameInTheWorld);
			m_kActivityMap[(uint)ActivityID.Escort].GetPrecacheResource(kPrecacheResourceTable, aEntityTemplateNameInTheWorld);
			m_kActivityMap[(uint)ActivityID.SecretSpace].GetPrecacheResource(kPrecacheResourceTable, aEntityTemplateNameInTheWorld);
		}

		/// <summary>
		/// For each listed activity, OnStateChanged fires before the new State is written, so the
		/// handler still sees the old state. For example, a local Opening and a server value equal
		/// to Open fire the handler first, then State becomes Open. Unchanged entries only rewrite
		/// the same value, and unknown IDs are logged and skipped.
		/// </summary>
		public void OnSyncActivitySwitch(TorteVia_Mobile_NETLIB.CNetRecvMsg msg)
		{
			S2C_SyncActivitySwitch kMessage = msg.DeSerializeProtocol<S2C_SyncActivitySwitch>();

			for (int i = 0; i < kMessage.ActivityList.Count; i++) {
				if (m_kActivityMap.ContainsKey(kMessage.ActivityList[i].ActivityID)) {
					if ((uint)m_kActivityMap[kMessage.ActivityList[i].ActivityID].State != kMessage.ActivityList[i].ActivityState) {
						m_kActivityMap[kMessage.ActivityList[i].ActivityID].OnStateChanged();
					}

					m_kActivityMap[kMessage.ActivityList[i].ActivityID].State = (Activity.ActivityState)kMessage.ActivityList[i].ActivityState;
				} else {
					Debug.Log ("活动缺失！");
				}
			}
		}

		/// <summary>
		/// Uses short-circuit OR, so once one activity reports true the later checks are not
		/// evaluated.
		/// </summary>
		public bool IsShowRedPoint()
		{
			ActivityGuChenNiXi kActivityGuChenNiXi = (ActivityGuChenNiXi)m_kActivityMap[(uint)ActivityID.GuChenNiXi];
			ActivityFourPhaseTurnCard kActivityFourPhaseTurnCard = (ActivityFourPhaseTurnCard)m_kActivityMap[(uint)ActivityID.FourPhaseTurnCard];
			EscortActivity kEscortActivity = (EscortActivity)m_kActivityMap [(uint)ActivityID.Escort];
			SecretSpaceActivity kSecretSpaceActivity = (SecretSpaceActivity)m_kActivityMap [(uint)ActivityID.SecretSpace];

			bool bIsShowRedPoint = kActivityGuChenNiXi.IsShowRedPoint() || kEscortActivity.IsShowRedPoint() || kSecretSpaceActivity.IsShowRedPoint();
			return bIsShowRedPoint;
		}
	}
}
