/*
 * Starts a player-versus-player fight on the combat screen. Update waits until at least two Player
 * entities exist, then, once only, reports entry to either ITreeMgr or INineSwordMgr and starts
 * the countdown. The manager is picked by comparing the world ID with
 * GlobalVars.ITREE_CHALLENGE_DUNGEON_ID, and any other world goes to INineSwordMgr. CountDown
 * shows 3, 2 and 1 one second apart, starting a new coroutine per number. At zero it shows Go for
 * one second and reports the fight start to the same manager chosen for entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 挂在战斗界面（UIDungeonCombat）上，用于摇钱树掠夺和九剑寰天的玩家对战副本：
	/// 对手生成后进入对战准备（隐藏技能按钮、禁止操作），倒数3、2、1后开战（对手自动战斗）。
	/// </summary>
	public class UIImmortalTreeDungeon : UILogicBase
	{
		private const int COUNT_DOWN_NUMBER = 3;
		private const float COUNT_DOWN_INTERVAL = 1f;

		private UILabel m_kTimeCounterLabel;
		private Transform m_kGo;
		private bool m_bBegined = false;

		void Start()
		{
			m_kTimeCounterLabel = GetNodeInUniqueLeafNodeName("Label_Daojishi").GetComponent<UILabel>();
			m_kGo = GetNodeInUniqueLeafNodeName("Sprite_Go");
			m_kTimeCounterLabel.gameObject.SetActive(false);
			m_kGo.gameObject.SetActive(false);
		}

		void Update()
		{
			if (m_bBegined || GameClient.Instance.p_kWorld == null)
			{
				return;
			}
			//自己和对手都已生成
			List<Entity> kPlayers = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(Player));
			// Counts every Player entity, the own player included; fewer than two means the
			// opponent has not spawned yet, so polling continues next frame.
			if (kPlayers.Count < 2)
			{
				return;
			}
			m_bBegined = true;
			if (IsImmortalTreeDungeon())
			{
				GameClient.Instance.SelfPlayer.ITreeMgr.HandleEnterChallenge();
			}
			else
			{
				GameClient.Instance.SelfPlayer.INineSwordMgr.HandleEnterChallenge();
			}
			StartCoroutine(CountDown(COUNT_DOWN_NUMBER));
		}

		private bool IsImmortalTreeDungeon()
		{
			return GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ITREE_CHALLENGE_DUNGEON_ID;
		}

		private IEnumerator CountDown(int nNumber)
		{
			if (nNumber == 0)
			{
				SoundManager.instance.PlaySoundEffect("GOGuideSound");
				m_kTimeCounterLabel.gameObject.SetActive(false);
				m_kGo.gameObject.SetActive(true);
				if (IsImmortalTreeDungeon())
				{
					GameClient.Instance.SelfPlayer.ITreeMgr.HandleChallengeStart();
				}
				else
				{
					GameClient.Instance.SelfPlayer.INineSwordMgr.HandleChallengeStart();
				}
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
	}
}
