/*
 * Base class for activities that holds an ID, a state set from outside, and an active flag whose
 * changes are broadcast through the event center. Start succeeds only in Open or Opening, and only
 * then activates, while Close and OnExitGameState deactivate. The other virtual methods are empty
 * hooks for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 活动基类：活动状态由服务器同步（ActivityMgr.OnSyncActivitySwitch），
	/// 是否激活（正在进行）由活动自己决定。
	/// </summary>
	public class Activity
	{
		public enum ActivityState
		{
			None	= 0,	//无效状态
			Begin	= 1,	//活动开始
			Open	= 2,	//活动进行中
			Opening	= 3,	//活动开放，可以参加
			Closed	= 4,	//活动关闭
		}

		private ActivityID		m_eActivityID;
		private ActivityState	m_eState = ActivityState.None;
		private bool			m_bActive;

		public Activity(ActivityID eActivityID)
		{
			m_eActivityID = eActivityID;
		}

		public ActivityID p_eActivityID
		{
			get { return m_eActivityID; }
		}

		public ActivityState State
		{
			get { return m_eState; }
			set { m_eState = value; }
		}

		public bool IsActive()
		{
			return m_bActive;
		}

		public void SetActive(bool bActive)
		{
			// A call with the current value returns early, so the event fires only on a real
			// change.
			if (m_bActive == bActive) {
				return;
			}
			m_bActive = bActive;
			EventCenter.Instance.OnActivityActiveEvent(m_eActivityID, bActive);
		}

		public virtual void Init()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void Release()
		{
		}

		public virtual bool Start()
		{
			// In None, Begin or Closed the call returns false and leaves the flag unchanged.
			if (m_eState != ActivityState.Opening && m_eState != ActivityState.Open) {
				return false;
			}
			SetActive(true);
			return true;
		}

		public virtual void Close()
		{
			SetActive(false);
		}

		public virtual void OnStateChanged()
		{
		}

		public virtual void OnSelfPlayerInitialized()
		{
		}

		public virtual void OnExitGameState()
		{
			SetActive(false);
		}

		public virtual void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, List<string> aEntityTemplateNameInTheWorld)
		{
		}

		/// <summary>
		/// 活动副本结束：停止自动战斗，副本进入结束状态（拾取掉落、结算）
		/// </summary>
		protected void OnActivityDungeonOver()
		{
			// Each step is skipped when the player or the world is missing, so the method can run
			// when either one is absent.
			if (GameClient.Instance.SelfPlayer != null) {
				GameClient.Instance.SelfPlayer.IsAutoCombat = false;
			}
			if (GameClient.Instance.p_kWorld != null) {
				GameClient.Instance.p_kWorld.m_bIsDungeonOver = true;
			}
		}
	}
}
