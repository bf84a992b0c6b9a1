/*
 * Drives the start of a guild boss fight on the combat screen. Update polls until the world holds
 * a Monster entity, then, once only, tells GuildMgr the challenge was entered and starts the
 * countdown coroutine. CountDown shows 3, 2 and 1 one second apart by starting a new coroutine for
 * each smaller number. At zero it shows Go, tells GuildMgr the fight started, and hands
 * UIDungeonCombat a time limit with OnTimeOver as the expiry callback. From the boss appearing, Go
 * shows at about 3 s and hides at 4 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 挂在战斗界面（UIDungeonCombat）上，用于仙盟BOSS副本：
	/// BOSS生成后倒数3、2、1开战；战斗限时（BOSS剩余开放时间），时间到时把伤害提交给服务器。
	/// </summary>
	public class UIBangPaiBossDungeon : UILogicBase
	{
		private const int COUNT_DOWN_NUMBER = 3;
		private const float COUNT_DOWN_INTERVAL = 1f;

		private GuildMgr m_kGuildMgr;
		private UILabel m_kTimeCounterLabel;
		private Transform m_kGo;
		private bool m_bBegined = false;

		void Start()
		{
			m_kGuildMgr = GameClient.Instance.SelfPlayer.IGuildMgr;
			m_kTimeCounterLabel = GetNodeInUniqueLeafNodeName("Label_Daojishi").GetComponent<UILabel>();
			m_kGo = GetNodeInUniqueLeafNodeName("Sprite_Go");
			m_kTimeCounterLabel.gameObject.SetActive(false);
			m_kGo.gameObject.SetActive(false);
		}

		void Update()
		{
			// m_bBegined latches after the first start, so entry and countdown happen once per
			// component. A null world means no scene is ready to query.
			if (m_bBegined || GameClient.Instance.p_kWorld == null)
			{
				return;
			}
			//BOSS已生成
			if (GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(Monster)).Count == 0)
			{
				return;
			}
			m_bBegined = true;
			m_kGuildMgr.HandleEnterChallenge();
			StartCoroutine(CountDown(COUNT_DOWN_NUMBER));
		}

		private IEnumerator CountDown(int nNumber)
		{
			if (nNumber == 0)
			{
				SoundManager.instance.PlaySoundEffect("GOGuideSound");
				m_kTimeCounterLabel.gameObject.SetActive(false);
				m_kGo.gameObject.SetActive(true);
				m_kGuildMgr.HandleChallengeStart();
				float fTime = 0f;
				// With IN_TIME the limit sent is 0. Any other end term uses the guild boss's
				// remaining run time.
				if (GameClient.Instance.p_kWorld.p_kWorldValue.m_eDungeonOverTerm != DungeonOverTerm.IN_TIME)
				{
					fTime = m_kGuildMgr.GuildSys.IGuild.GuildBossData.RemainRunTime;
				}
				UIMgr.instance.SendMessage<UIDungeonCombat, object[]>("SetTimeLeft", new object[] { fTime, new Action(OnTimeOver) });
				yield return new WaitForSeconds(COUNT_DOWN_INTERVAL);
				m_kGo.gameObject.SetActive(false);
			}
			else
			{
				SoundManager.instance.PlaySoundEffect("Daojishi");
				m_kTimeCounterLabel.gameObject.SetActive(true);
				m_kTimeCounterLabel.text = nNumber.ToString();
				yield return new WaitForSeconds(COUNT_DOWN_INTERVAL);
				StartCoroutine(CountDown(nNumber - 1));
			}
		}

		//时间到：提交本次对BOSS的伤害
		private void OnTimeOver()
		{
			// The result is submitted only if the dungeon has not already finished, so an expiry
			// after the end sends nothing.
			if (!m_kGuildMgr.IsDungeonFinish)
			{
				m_kGuildMgr.SendChallengeResult(true);
			}
		}

		/// <summary>
		/// 扣除剩余战斗时间（秒）
		/// </summary>
		public void CutDownTime(float fBackTime)
		{
			// Sends a negative amount through the same SetTimeLeft message; for example, a 5 s cut
			// passes -5 with the same expiry callback.
			UIMgr.instance.SendMessage<UIDungeonCombat, object[]>("SetTimeLeft", new object[] { -fBackTime, new Action(OnTimeOver) });
		}
	}
}
