/*
 * Holds the client's view of the player's guild and sends guild requests to the server. Init loads
 * the guild table and creates the apply and pray lists, so it must run before any reply handler
 * fills them. Each request method builds one message and sends it through NetWorkMgr, mostly
 * without touching local state. The On... handlers apply server replies to m_Guild,
 * m_uCurContribute, m_ApplyList and m_PrayList. Update runs every frame and counts down the guild
 * boss timers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AssemblyCSharp
{
public class GuildSystem
{
	#region attribute

	/// <summary>
	/// Guild table fetched from DataTableMgr in Init.
	/// </summary>
	GuildTables m_GuildTable;

	/// <summary>
	/// Current guild, or null when the player has none; it is set by a successful guild info reply
	/// and cleared by Disband and Leave.
	/// </summary>
	Guild m_Guild;
	/// <summary>
	/// Player's contribution value, taken from the honor field of the guild info reply.
	/// </summary>
	uint m_uCurContribute;
	/// <summary>
	/// Pending join applications, rebuilt in full on each successful apply list reply.
	/// </summary>
	List<GuildMember> m_ApplyList;

	/// <summary>
	/// Pray records from the last successful pray list reply.
	/// </summary>
	List<ParyRecord> m_PrayList;

	#endregion

	#region property
	public Guild IGuild
	{
		get { return m_Guild; }
		set
		{
			m_Guild = value;
		}
	}

	public uint CurContribute
	{
		get { return m_uCurContribute; }
		set { m_uCurContribute = value; }
	}

	public List<GuildMember> ApplyList
	{
		get { return m_ApplyList; }
	}

	public List<ParyRecord> PrayList
	{
		get { return m_PrayList; }
	}
	#endregion

	#region public function

	/// <summary>
	/// Resets all state: m_Guild becomes null and both lists start empty. The reply handlers depend
	/// on this because they call Clear on the lists.
	/// </summary>
	public void Init()
	{
		m_GuildTable = Singleton<DataTableMgr>.Instance.GetDataTable<GuildTables>( DataTableName.GUILD_TABLE );

		m_ApplyList = new List<GuildMember>();
		m_PrayList = new List<ParyRecord>();
		m_uCurContribute = 0;
		m_Guild = null;
	}


	/// <summary>
	/// Leaves early when there is no guild or no boss data, so it is safe to call every frame
	/// before any guild info has arrived.
	/// </summary>
	public void Update()
	{
		if (IGuild == null)
		{
			return;
		}

		if (IGuild.GuildBossData == null)
		{
			return;
		}

		// Timers only count down while the boss is open; in any other state they keep their last
		// values.
		if (IGuild.GuildBossData.GroupBossState == vallerel.GroupInfo.GroupBossState.GroupBossState_OPENING)
		{
			// The value is checked before the subtraction, so it can drop below zero for one
			// frame. For example, 0.01 minus a deltaTime of 0.016 gives -0.006, and the next call
			// clamps that to 0.
			if (IGuild.GuildBossData.RemainRunTime <= 0)
			{
				IGuild.GuildBossData.RemainRunTime = 0;
			}
			else
			{
				IGuild.GuildBossData.RemainRunTime -= (float)(Time.deltaTime);
			}

			if (IGuild.GuildBossData.CoolingTime <= 0)
			{
				IGuild.GuildBossData.CoolingTime = 0;
			}
			else
			{
				IGuild.GuildBossData.CoolingTime -= (float)(Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// One entry of the pray list: who prayed, and the time the server sent with it.
	/// </summary>
	public class ParyRecord
	{
		public string Name;
		public ulong PrayTime;
	}

	public void GroupBossRemainHp()
	{
		var info = new vallerel.C2S_Get_GroupBoss_RemainHp();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void OpenGuildBossDungeon()
	{
		var info = new vallerel.C2S_Open_GroupBoss_Request();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void EnterGuildBossDungeon()
	{
		var info = new vallerel.C2S_Enter_GroupBoss_Dungeon();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	/// <summary>
	/// Stores the damage on the player's guild manager before sending, so the value is kept locally
	/// as well as sent.
	/// </summary>
	public void SendChallengeResult(uint uHarm)
	{
		var info = new vallerel.C2S_Finish_GroupBoss_Dungeon();

		GameClient.Instance.SelfPlayer.IGuildMgr.PlayerDamageTemp = uHarm;

		info.uHarm = uHarm;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void ClearCD()
	{
		var info = new vallerel.C2S_Clear_GroupBossCD_Request();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void RequestGuildBossDamageList()
	{
		var info = new vallerel.C2S_GroupBoss_HarmInfo_Request();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}


	public void Release()
	{

	}

	/// <summary>
	/// Disband and Leave only drop the local guild; the server is asked through QueryDisband and
	/// QueryLeave.
	/// </summary>
	public void Disband()
	{
		IGuild = null;
	}

	public void Leave()
	{
		IGuild = null;
	}

	/// <summary>
	/// Changes only the local copy, and does nothing when there is no guild; ChangeGuildNotice is
	/// what sends a notice to the server.
	/// </summary>
	public void SetNotice(string strMessage)
	{
		if (IGuild != null)
		{
			IGuild.Notice = strMessage;
		}
	}

	/*////////////////////////////////////////////////////
	 * application interface
	 ///////////////////////////////////////////////////*/
	public void Create(string strName)
	{
		// Asks the server to create a guild with the given name.
		var info = new vallerel.C2S_Group_Create_Request();

		info.sGroupName = strName;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryApply(ulong uGuid)
	{
		var info = new vallerel.C2S_Group_Apply_Join_Request();

		info.uGuid = uGuid;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryDealApply(bool bPassed, ulong uGuid)
	{
		var info = new vallerel.C2S_Group_Deal_With_Apply_Request();

		info.uGuid = uGuid;
		info.bPassed = bPassed;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryChangeMemberPost(ulong uGuid, GuildPost post)
	{
		var info = new vallerel.C2S_Group_Change_Member_Position_Request();

		info.uGuid = uGuid;
		// The post enum is sent as its underlying numeric value.
		info.uPosition = (uint)post;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryKickMember(ulong uGuid)
	{

		var info = new vallerel.C2S_Group_Kick_Out_Member_Request();

		info.uGuid = uGuid;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryUpgrade()
	{
		var info = new vallerel.C2S_Group_Normal_Opt_Request();
		// Upgrade, magic upgrade, disband and leave all use one request type and differ only in
		// uTYPE.
		info.uTYPE = vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUP_UPGRADE;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}
	public void QueryMGUpgrade()
	{
		var info = new vallerel.C2S_Group_Normal_Opt_Request();
		info.uTYPE = vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUPMAGIC_UPGRADE;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryMGSkillUpgrade(uint skillID)
	{
		var info = new vallerel.C2S_Upgrade_GroupMagic_Skill_Request();
		info.uSkillID = skillID;
		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryDisband()
	{
		var info = new vallerel.C2S_Group_Normal_Opt_Request();
		info.uTYPE = vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUP_DISBAND;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryLeave()
	{
		var info = new vallerel.C2S_Group_Normal_Opt_Request();
		info.uTYPE = vallerel.C2S_Group_Normal_Opt_Request.OPTYPE.GROUP_LEAVE;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryPray()
	{
		var info = new vallerel.C2S_Group_Pray_Request();
		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryPrayList()
	{
		var info = new vallerel.C2S_Group_Pray_List_Request();
		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryGuildList(int nPageFrom, int nPageTo, int nPageSize)
	{
		var info = new vallerel.C2S_Group_Query_List_Request();
		// Casting int to uint wraps negative values, so a page index of -1 is sent as 4294967295.
		info.uPageFrom = (uint)nPageFrom;
		info.uPageTo = (uint)nPageTo;
		info.uPageSize = (uint)nPageSize;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryGuildInfo()
	{
		var info = new vallerel.C2S_Group_Query_Info_Request();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryApplyList()
	{
		var info = new vallerel.C2S_Group_Query_Apply_List_Request();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryGuildMemberList()
	{
		var info = new vallerel.C2S_Group_Query_Member_List_Request();
		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void ChangeGuildNotice(string strContent)
	{
		var info = new vallerel.C2S_Group_Change_Declare();

		info.sDeclare = strContent;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void SearchGuild(string strGuildName)
	{
		var info = new vallerel.C2S_Group_Search_Request();
		info.sGroupName = strGuildName;

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	public void QueryApplyedGuildList()
	{
		var info = new vallerel.C2S_Get_Apply_Group_List_Request();

		NetWorkMgr.NetWork.SendNetMessage(info);
	}

	#endregion


	#region network response

	public void OnCreateGuildRespond(GuildRetCode eRetCode, string strName, uint uGuid)
	{
	}

	public void OnGuildMemberOptRetNotice(string strNotice)
	{
	}

	public void OnGuildOptRet(vallerel.S2C_Group_Opt_Respond.OPTYPE eType, GuildRetCode eRetCode)
	{
	}

	public void OnGuildBroadcastNotice(string strNotice)
	{
		IGuild.Notice = strNotice;
	}


	public void OnQueryGuildListRet(GuildRetCode eRetCode, uint uPageCount, List<vallerel.GroupInfo> guildList)
	{
	}

	public void OnQueryGuildInfoRet(GuildRetCode eRetCode, vallerel.GroupInfo guildInfo, uint nCurHonor, ulong uBossCd, List<vallerel.GropuMember> memberList)
	{

		// Codes other than OK leave the previous guild, contribution and timers as they were.
		if (eRetCode == GuildRetCode.GroupRetCode_OK)
		{
			m_uCurContribute = nCurHonor;
			// A new Guild object replaces the old one, so references held to the previous instance
			// no longer follow later updates.
			IGuild = new Guild(guildInfo, memberList);
			// The boss cooldown is recomputed only for guilds at level 2 or above whose boss is
			// open.
			if (IGuild.Level >= 2)
			{
				if (IGuild.GuildBossData.GroupBossState == vallerel.GroupInfo.GroupBossState.GroupBossState_OPENING)
				{
                    // uBossCd is an absolute end time, and 0 means no cooldown. Otherwise the
                    // remaining time is end minus now, clamped at 0: an end of now+90 gives 90,
                    // and an end already past gives 0.
                    if (uBossCd == 0)
                    {
                        IGuild.GuildBossData.CoolingTime = 0;
                    }
                    else
                    {
                        long ret = (long)uBossCd - (long)BtDateTime.GetNowTime_t();

                        if (ret <= 0)
                        {
                            ret = 0;
                        }
                        IGuild.GuildBossData.CoolingTime = ret;
                    }
				}
			}
		}
	}

	public void OnQueryApplyListRet(GuildRetCode eRetCode, List<vallerel.GropuMember> memberList)
	{
		// On success the old list is cleared first, so a null member list leaves it empty rather
		// than holding old entries.
		if (eRetCode == GuildRetCode.GroupRetCode_OK)
		{
			m_ApplyList.Clear();

			if (memberList == null)
			{
				//获取审批成员为空
				return;
			}

			for (int i = 0; i < memberList.Count; ++i)
			{
				GuildMember member = new GuildMember(memberList[i]);
				// Duplicate filtering uses List.Contains, so it depends on how GuildMember defines
				// equality.
				if (!m_ApplyList.Contains(member))
				{
					m_ApplyList.Add(member);
				}
			}
		}
	}

	public void OnQueryMemberListRet(GuildRetCode eRetCode, List<vallerel.GropuMember> memberList)
	{
		IGuild.SetMemberList(memberList);
	}

	public void OnPrayListRet(GuildRetCode eRetCode, List<vallerel.S2C_Group_Pray_List_Respond.PrayInfo> paryList)
	{
		if (eRetCode == GuildRetCode.GroupRetCode_OK)
		{
			// Rebuilt from scratch each time, in the order the server sent.
			m_PrayList.Clear();

			for (int i = 0; i < paryList.Count; ++i)
			{
				ParyRecord record = new ParyRecord();
				record.Name = paryList[i].sName;
				record.PrayTime = paryList[i].uTime;
				m_PrayList.Add(record);
			}
		}
	}

	#endregion
}

}
