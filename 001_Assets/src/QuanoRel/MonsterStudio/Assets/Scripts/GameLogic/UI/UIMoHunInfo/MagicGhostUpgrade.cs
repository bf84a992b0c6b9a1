/*
 * Sends requests to level up a magic ghost by feeding it other items. Both entry points sum the
 * money cost and experience of the fed items. They then check, in order, that the gained
 * experience does not cross a level the ghost may not reach, that the player has enough money, and
 * that no upgrade care event is pending. Only after that do they post a logic event, register a
 * care event, send the fed item IDs and play a sound. Init must run first so the alerts can read
 * the string table.
 */
using System;
using System.Collections.Generic;
namespace AssemblyCSharp
{
	public class MagicGhostUpgrade
	{
		private StringTable m_StringTable;

		private MagicGhostMgr m_mgMgr;
		public MagicGhostUpgrade(MagicGhostMgr mgMgr)
		{
			this.m_mgMgr = mgMgr;
		}
		public void Init()
		{
			this.m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
		}
		public void Update()
		{
		}
		public void Release()
		{
		}
		public void Upgrade(List<Item> nutrimentList)
		{
			// An empty list only shows an alert, and no request is sent.
			if (nutrimentList.Count <= 0)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_UPGRADE_COUNT_NOT));
				return;
			}
			MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			// Upgrade always feeds the equipped ghost.
			Item currentEquipMG = this.m_mgMgr.CurrentEquipMG;
			int i = currentEquipMG.GetAttribute("level").AttributeValue.AsInt();
			int num = 0;
			int num2 = 0;
			int j = 0;
			// Cost and experience come from the level-table row for each fed item's level. For
			// example, two level-3 items whose row gives costmoney 100 and dropexp 50 add up to
			// 200 money and 100 experience.
			while (j < nutrimentList.Count)
			{
				int num3 = nutrimentList[j].GetAttribute("level").AttributeValue.AsInt();
				MGLevel mGLevelData = dataTable.GetMGLevelData(num3);
				num += (int)mGLevelData.costmoney;
				num2 += (int)mGLevelData.dropexp;
				j++;
			}
			int num4 = currentEquipMG.GetAttribute("itemexp").AttributeValue.AsInt();
			MGLevel mGLevelData2 = dataTable.GetMGLevelData(i);
			// The level checks apply only when this feed would reach the next level's experience.
			if (num4 + num2 >= mGLevelData2.nextLevelExp)
			{
				if (i == this.m_mgMgr.ConstMGMaxLevel)
				{
					UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_UPGRADE_MAXLEVEL_NOT));
					return;
				}
				int num5 = this.m_mgMgr.OwnPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
				// At the owner's own level, a ghost exactly one point short is refused. With
				// nextLevelExp 500 and itemexp 499, the alert shows.
				if (i == num5 && num4 == mGLevelData2.nextLevelExp - 1)
				{
					UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_UPGRADE_EQUAL_NOT));
					return;
				}
			}
			int num6 = this.m_mgMgr.OwnPlayer.Data.GetAttribute("money").AttributeValue.AsInt();
			if (num6 < num)
			{
				QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
				return;
			}
			// A pending upgrade care event makes further calls return without sending.
			if (this.m_mgMgr.CareEventExist(MGNetEventID.MG_UPGRADE))
			{
				return;
			}
			Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.UpgradeMagicGhost);
			ToggleNetworkEventData toggleNetworkEventData = new ToggleNetworkEventData();
			toggleNetworkEventData.m_netEventID = MGNetEventID.MG_UPGRADE;
			toggleNetworkEventData.m_flyTime = 0f;
			CareEventData careEventData = new CareEventData();
			careEventData.m_Type = CareEventType.PACKET;
			// Unlike quality upgrades, this care event names no item and uses the Changed operate
			// type.
			careEventData.m_OperateType = OPERATYPE.Changed;
			toggleNetworkEventData.m_careEvent.Add(careEventData);
			this.m_mgMgr.AddCareEvent(toggleNetworkEventData.m_netEventID, toggleNetworkEventData);
			vallerel.C2S_Upgrade_Magic_Request c2S_Upgrade_Magic_Request = new vallerel.C2S_Upgrade_Magic_Request();
			for (int k = 0; k < nutrimentList.Count; k++)
			{
				c2S_Upgrade_Magic_Request.uMagicGuid.Add(nutrimentList[k].ItemGuid);
			}
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Upgrade_Magic_Request>(c2S_Upgrade_Magic_Request);
			EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunShengJi);
			SoundManager.instance.PlaySoundEffect("GL_Use");
		}
		public void UpgradeMG(List<Item> nutrimentList, ulong uTargetGuid)
		{
			if (nutrimentList.Count <= 0)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_UPGRADE_COUNT_NOT));
				return;
			}
			MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			// The target is searched for in bag page 8 first, then in page 3. If it is in neither,
			// only a warning is logged.
			KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(8u);
			KitBagPage page2 = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(3u);
			Item item = page.GetItem(uTargetGuid);
			if (item == null)
			{
				item = page2.GetItem(uTargetGuid);
			}
			if (item == null)
			{
				DebugConsole.LogWarning("魔宠升级失败，背包中未找到该魔宠ID:" + uTargetGuid);
				return;
			}
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < nutrimentList.Count; i++)
			{
				// Here cost and experience come from the fragment table, keyed by each fed item's
				// itemcolor rather than by its level.
				uint quality = nutrimentList[i].GetAttribute("itemcolor").AttributeValue.AsUInt();
				MGFragmentDropExpTable mGFragmentDtopExp = dataTable.GetMGFragmentDtopExp(quality);
				num += (int)mGFragmentDtopExp.uConsumeMoney;
				num2 += (int)mGFragmentDtopExp.uDropExp;
			}
			int num3 = item.GetAttribute("level").AttributeValue.AsInt();
			int num4 = item.GetAttribute("itemexp").AttributeValue.AsInt();
			MGLevel mGLevelData = dataTable.GetMGLevelData(num3);
			// Runs the same level checks as Upgrade, applied to the target ghost instead of the
			// equipped one.
			if (num4 + num2 >= mGLevelData.nextLevelExp)
			{
				if (num3 == this.m_mgMgr.ConstMGMaxLevel)
				{
					UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_UPGRADE_MAXLEVEL_NOT));
					return;
				}
				int num5 = this.m_mgMgr.OwnPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
				if (num3 == num5 && num4 == mGLevelData.nextLevelExp - 1)
				{
					UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_UPGRADE_EQUAL_NOT));
					return;
				}
			}
			int num6 = this.m_mgMgr.OwnPlayer.Data.GetAttribute("money").AttributeValue.AsInt();
			if (num6 < num)
			{
				QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
				return;
			}
			if (this.m_mgMgr.CareEventExist(MGNetEventID.MG_UPGRADE))
			{
				return;
			}
			Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.UpgradeMagicGhost);
			ToggleNetworkEventData toggleNetworkEventData = new ToggleNetworkEventData();
			toggleNetworkEventData.m_netEventID = MGNetEventID.MG_UPGRADE;
			toggleNetworkEventData.m_flyTime = 0f;
			CareEventData careEventData = new CareEventData();
			careEventData.m_Type = CareEventType.PACKET;
			careEventData.m_OperateType = OPERATYPE.Changed;
			toggleNetworkEventData.m_careEvent.Add(careEventData);
			this.m_mgMgr.AddCareEvent(toggleNetworkEventData.m_netEventID, toggleNetworkEventData);
			vallerel.C2S_Upgrade_Magic_Request c2S_Upgrade_Magic_Request = new vallerel.C2S_Upgrade_Magic_Request();
			// The target ID is sent along with the fed IDs, which Upgrade leaves unset.
			c2S_Upgrade_Magic_Request.uTargetMagicGuid = uTargetGuid;
			for (int j = 0; j < nutrimentList.Count; j++)
			{
				c2S_Upgrade_Magic_Request.uMagicGuid.Add(nutrimentList[j].ItemGuid);
			}
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Upgrade_Magic_Request>(c2S_Upgrade_Magic_Request);
			EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunShengJi);
			SoundManager.instance.PlaySoundEffect("Yijianshiqu");
		}
	}
}
