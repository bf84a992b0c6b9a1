/*
 * Activity wrapper for the element tower. Construction builds a per-sub-activity limit map from
 * the activity data table, giving every sub-activity the same table-wide maximum. The red-dot
 * check needs a Closed or Opening state and the player's level at or above the open level. It then
 * defers to the dialog's count of remaining entries.
 */
using System.Collections.Generic;
using TorteVia_Mobile_NETLIB;
using TorteVia_Client;
using vallerel;
using TorteVia_Mobile_RawMessage;
using Data;

using UnityEngine;


namespace AssemblyCSharp
{
	public class ActivityGuChenNiXi : Activity
	{
		public	bool bBossSkillGiven  = false;	//this is for Sleepy Dudu

		public ActivityGuChenNiXi() : base(ActivityID.GuChenNiXi)
		{
			SetActive(true);
			SubActivityMaxTimesMap = new Dictionary<ushort, uint>();

			Data.ActivityTables kActivityTable = Singleton<DataTableMgr>.Instance.GetDataTable<Data.ActivityTables>(DataTableName.ACTIVITY_TABLES);
			// Dictionary.Add throws if two sub-activities share an ID, so the data table must keep
			// those IDs unique.
			foreach(ActivityPinJiSheng.SubActivity kSubActivity in kActivityTable.m_kYuanSuTa.m_kSubActivityMap.Values)
			{
				SubActivityMaxTimesMap.Add(kSubActivity.m_nSubActivityID, kActivityTable.m_kYuanSuTa.m_nMaxTimes);
			}
		}
		
		private void Update()
		{
			
		}

		public bool IsShowRedPoint()
		{
			if(ActivityState.Closed != State
			   && ActivityState.Opening != State) {
				return false;
			}
			
			if(GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.YuanSuTa.SystemOpenLvl)
			{
				return false;
			}
			
			// Reads a UI dialog singleton, so the result depends on that dialog's count having
			// been filled.
			bool bIsShowRedPoint = YuanSuListDialog.instance.CanEnterNums > 0;
			return bIsShowRedPoint;
		}
	}
}
