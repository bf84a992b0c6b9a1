/*
 * Keeps the leaderboard standings that decide players' ranking titles and writes them onto player
 * head boards. Initialize hooks the scene-ready event, which schedules one request for each
 * ranking list from 1 to 6 that has not been received yet. GetRankingInfoResult stores each reply
 * by ranking type and role name. In the home world it then reapplies titles to every qualifying
 * player. m_AlreadySendNum records the lists already answered, so later scene loads ask only for
 * the missing ones. Titles and the VIP mark go into each player's TempHeadBoardData, and
 * UpdateTopMenu then redraws them.
 */
using TorteVia_Mobile_NETLIB;
using vallerel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp
{

	class RankingTitle
	{
		/// <summary>
		/// Ranking ids whose reply has arrived; once all six are present, no more requests are
		/// scheduled.
		/// </summary>
		private List<int> m_AlreadySendNum = new List<int>();
		/// <summary>
		/// For each ranking type, maps a role name to that role's number in the list; a new reply
		/// replaces the whole inner map for its type.
		/// </summary>
		private Dictionary<RankingType, Dictionary<string, uint>> m_AllRankingInfoDic = new Dictionary<RankingType, Dictionary<string, uint>>();
		public RankingTitle()
		{

		}
		static RankingTitle _singleton = null;
		public static RankingTitle instance
		{
			get
			{
				if (_singleton == null)
				{
					_singleton = new RankingTitle();
				}
				return _singleton;
			}
		}
		/// <summary>
		/// Must run after SelfPlayer exists, since it subscribes to that player's attribute
		/// changes; each call adds another pair of handlers.
		/// </summary>
		public void Initialize()
		{
			EventCenter.Instance.m_dSceneReadyEvent += GetAllRankingInfo;
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
		}
		public void GetAllRankingInfo(bool flag)
		{
			if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.PaiHangBangOpenInfo.SystemOpenLvl)
			{
				if (flag
					&& GameClient.Instance.p_kWorld.p_eWorldType == WorldType.HomeLand
					&& m_AlreadySendNum.Count < 6)
				{
					// tempNum counts only the ids actually scheduled, so delays stay contiguous:
					// with 1 and 3 already received, ids 2, 4, 5 and 6 go out at 0, 5, 10 and 15
					// seconds.
					int tempNum = 0;
					for (int i = 1; i <= 6; i++)
					{
						if (!m_AlreadySendNum.Contains(i))
						{
							GameClient.Instance.StartCoroutine(SendMsg(i, tempNum));
							tempNum++;
						}
					}
				}
			}
		}
		IEnumerator SendMsg(int rangkingid, int num)
		{
			yield return new WaitForSeconds(num * 5f);
			// Checked again after the wait because the world may have changed or the reply may
			// have arrived in the meantime.
			if (GameClient.Instance.p_kWorld != null
				&& GameClient.Instance.p_kWorld.p_eWorldType == WorldType.HomeLand
				&& !m_AlreadySendNum.Contains(rangkingid))
			{
				SendGetRankingInfoMsg(rangkingid);
			}
		}
		private void SendGetRankingInfoMsg(int uRankingID)
		{
			C2S_Refresh_RankingList_Request SendTruckMessage = new C2S_Refresh_RankingList_Request();
			SendTruckMessage.uRankingID = (RankingType)uRankingID;
			SendTruckMessage.uRequesterID = 2;
			NetWorkMgr.NetWork.SendNetMessage<C2S_Refresh_RankingList_Request>(SendTruckMessage);
		}
		public void GetRankingInfoResult(CNetRecvMsg msg)
		{
			S2C_Refresh_RankingList_Respond RevTruckMessage = msg.DeSerializeProtocol<S2C_Refresh_RankingList_Respond>();
			if (RevTruckMessage.uRetCode == 0)
			{
				RankingType uID = RevTruckMessage.uRankingID;
				uint uNumber = RevTruckMessage.uNumber;
				// An id is marked here, when its reply arrives, not when it is sent, so a request
				// left unanswered is retried on the next scene-ready event; a nonzero return code
				// leaves everything untouched.
				if (!m_AlreadySendNum.Contains((int)uID))
				{
					m_AlreadySendNum.Add((int)uID);
				}
				if (m_AllRankingInfoDic.ContainsKey(uID))
				{
					m_AllRankingInfoDic[uID].Clear();
				}
				else
				{
					m_AllRankingInfoDic.Add(uID, new Dictionary<string, uint>());
				}
				List<RankingRole> RolesNameAndLv = RevTruckMessage.RankingRoles;

				for (int i = 0; i < RolesNameAndLv.Count; i++)
				{
					uint uRankingNumber = RolesNameAndLv[i].uNumber;
					string sRoleName = RolesNameAndLv[i].sRoleName;
					m_AllRankingInfoDic[uID].Add(sRoleName, uRankingNumber);
				}
				if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.HomeLand)
				{
					SetAllPlayerTitle();
				}
			}
		}
		private void SetAllPlayerTitle()
		{
			if (GameClient.Instance.p_kWorld.p_kEntityFinder != null)
			{
				List<Entity> PlayerList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(Player));
				for (int i = 0; i < PlayerList.Count; i++)
				{
					Player tempPlayer = PlayerList[i] as Player;
					string sRoleName = tempPlayer.Data.GetAttribute("name").AttributeValue.AsString();
					// Players under the leaderboard's opening level keep their head board as it
					// is.
					if (tempPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.PaiHangBangOpenInfo.SystemOpenLvl)
					{
						SetPlayerRankingTitle(tempPlayer, sRoleName);
						tempPlayer.UpdateTopMenu();
					}
				}
			}
		}
		public void SetVipTitle(Player oneplayer)
		{
			if (GameClient.Instance.p_kWorld != null
				&& GameClient.Instance.p_kWorld.p_kEntityFinder != null)
			{
				// This only raises the VIP entry to 1; a level of 0 or a missing attribute leaves
				// any existing entry as it was.
				if (oneplayer.Data.GetAttribute("viplevel") != null
					&& oneplayer.Data.GetAttribute("viplevel").AttributeValue.AsInt() > 0)
				{
					if (!oneplayer.TempHeadBoardData.ContainsKey((uint)HeadBoradType.VIP))
					{
						oneplayer.TempHeadBoardData.Add((uint)HeadBoradType.VIP, 1);
					}
					else
					{
						oneplayer.TempHeadBoardData[(uint)HeadBoradType.VIP] = 1;
					}
				}
			}
		}
		/// <summary>
		/// Keys are the ranking type cast to uint. A listed number from 1 to 10 is stored as is,
		/// and a name missing from that list stores 11. A listed 0 or a number above 10 leaves the
		/// previous entry unchanged, so rank 4 stores 4 while being unlisted stores 11.
		/// </summary>
		public void SetPlayerRankingTitle(Player oneplayer, string playerName)
		{
			if (m_AllRankingInfoDic != null)
			{
				foreach (var item in m_AllRankingInfoDic)
				{
					if (item.Value.ContainsKey(playerName))
					{
						if (item.Value[playerName] != 0
							&& item.Value[playerName] <= 10)
						{
							if (!oneplayer.TempHeadBoardData.ContainsKey((uint)item.Key))
							{
								oneplayer.TempHeadBoardData.Add((uint)item.Key, item.Value[playerName]);
							}
							else
							{
								oneplayer.TempHeadBoardData[(uint)item.Key] = item.Value[playerName];
							}
						}
					}
					else
					{
						if (!oneplayer.TempHeadBoardData.ContainsKey((uint)item.Key))
						{
							oneplayer.TempHeadBoardData.Add((uint)item.Key, 11);
						}
						else
						{
							oneplayer.TempHeadBoardData[(uint)item.Key] = 11;
						}
					}
				}
			}
		}
		/// <summary>
		/// Reacts only to viplevel changes, and only for the local player while in the home world.
		/// </summary>
		void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{
			switch (attribute.GetAttributeName())
			{
				case "viplevel":
					{
						if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.HomeLand)
						{
							SetVipTitle(GameClient.Instance.SelfPlayer);
							GameClient.Instance.SelfPlayer.UpdateTopMenu();
						}
					}
					break;
			}

		}
	}
}
