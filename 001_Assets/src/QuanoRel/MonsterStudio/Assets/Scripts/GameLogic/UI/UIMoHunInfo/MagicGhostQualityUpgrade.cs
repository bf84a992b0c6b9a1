/*
 * Sends requests to raise a magic ghost item's quality. Each of the three entry points reads the
 * item's quality experience and maps it through the magic ghost table to quality data. It then
 * checks, in order, that the bag holds the decompose item, that a max-quality ghost would not pass
 * its experience cap, and that no quality-up care event is pending. Only after that does it post a
 * logic event, register a care event watching the decompose item, send the request and report a
 * combat-power change. Init must run before any upgrade call, because the alerts read the string
 * table it loads.
 */
using System;
namespace AssemblyCSharp
{
	public class MagicGhostQualityUpgrade
	{
		/// <summary>
		/// Supplies the equipped ghost, the owner's bag, the max quality constant and the
		/// care-event registry.
		/// </summary>
		private MagicGhostMgr m_mgMgr;

		private StringTable m_StringTable;
		public MagicGhostQualityUpgrade(MagicGhostMgr mgMgr)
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
		public void Upgrade()
		{
			// Works on the currently equipped ghost, and does nothing when none is equipped.
			Item currentEquipMG = this.m_mgMgr.CurrentEquipMG;
			if (currentEquipMG == null)
			{
				return;
			}
			MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			float num = currentEquipMG.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
			// The quality level is derived from accumulated experience rather than read directly.
			// Its row supplies decomposeItem, addValue and expValue, which are used below.
			int qualityID = dataTable.GetQualityID(num);
			MGQualityData mGQualityData = dataTable.GetMGQualityData(qualityID);
			uint decomposeItem = mGQualityData.decomposeItem;
			uint itemTotalCount = this.m_mgMgr.OwnPlayer.Data.KitBagSys.GetItemTotalCount(decomposeItem);
			// When the bag holds none, an alert offers to open the shop, and its second callback
			// does nothing.
			if (itemTotalCount <= 0u)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_QUALITYUPGRADE_COUNT_NOT), new Action(delegate
				{
					UIMgr.instance.ShowUi<UIShop>();
				}), delegate
				{
				});
				return;
			}
			// This blocks only at max quality when one more addValue would pass the cap. For
			// example, exp 90 plus addValue 20 gives 110, which is over an expValue of 100, so the
			// alert shows. Below max quality it never blocks.
			if (qualityID >= this.m_mgMgr.ConstMaxQuality && num + mGQualityData.addValue > mGQualityData.expValue)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_QUALITYUPGRADE_EXPMAX_NOT));
				return;
			}
			// While a quality-up care event is registered, repeat calls return silently, so a
			// second click sends no duplicate request.
			if (this.m_mgMgr.CareEventExist(MGNetEventID.MG_QUALITYUP))
			{
				return;
			}
			Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.PromoteMagicGhost);
			ToggleNetworkEventData toggleNetworkEventData = new ToggleNetworkEventData();
			toggleNetworkEventData.m_netEventID = MGNetEventID.MG_QUALITYUP;
			toggleNetworkEventData.m_flyTime = 0f;
			CareEventData careEventData = new CareEventData();
			careEventData.m_Type = CareEventType.PACKET;
			careEventData.m_OperateType = OPERATYPE.Any;
			// The care event watches bag packets for the decompose item, with any operate type.
			careEventData.m_ItemID = (int)decomposeItem;
			toggleNetworkEventData.m_careEvent.Add(careEventData);
			// Registered before sending, so the guard above is already in place for any call that
			// follows.
			this.m_mgMgr.AddCareEvent(toggleNetworkEventData.m_netEventID, toggleNetworkEventData);
			// No ghost ID is set on this request, unlike in the other two methods.
			vallerel.C2S_Promote_Magic_Request netMessage = new vallerel.C2S_Promote_Magic_Request();
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Promote_Magic_Request>(netMessage);
			EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunQualityUp);
		}
		public void UpgradeMG(ulong uItemGuid)
		{
			// Looks the ghost up by ID in the local player's bag, so it need not be equipped. An
			// unknown ID only logs a warning.
			Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(uItemGuid);
			if (item == null)
			{
				DebugConsole.LogWarning("魔宠品质提升失败，ID:" + uItemGuid);
				return;
			}
			MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			float num = item.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
			int qualityID = dataTable.GetQualityID(num);
			MGQualityData mGQualityData = dataTable.GetMGQualityData(qualityID);
			uint decomposeItem = mGQualityData.decomposeItem;
			uint itemTotalCount = this.m_mgMgr.OwnPlayer.Data.KitBagSys.GetItemTotalCount(decomposeItem);
			int num2 = item.GetAttribute("mgquality").AttributeValue.AsInt();
			if (itemTotalCount <= 0u)
			{
				// Opens quick buy instead of the shop alert. The type is the ghost's mgquality
				// plus 7, so quality 2 opens quick-buy type 9.
				QuickBuyMgr.instance.OpenQuickBuyWindow((QuickBuyType)(num2 + 7));
				return;
			}
			if (qualityID >= this.m_mgMgr.ConstMaxQuality && num + mGQualityData.addValue > mGQualityData.expValue)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_QUALITYUPGRADE_EXPMAX_NOT));
				return;
			}
			if (this.m_mgMgr.CareEventExist(MGNetEventID.MG_QUALITYUP))
			{
				return;
			}
			Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.PromoteMagicGhost);
			ToggleNetworkEventData toggleNetworkEventData = new ToggleNetworkEventData();
			toggleNetworkEventData.m_netEventID = MGNetEventID.MG_QUALITYUP;
			toggleNetworkEventData.m_flyTime = 0f;
			CareEventData careEventData = new CareEventData();
			careEventData.m_Type = CareEventType.PACKET;
			careEventData.m_OperateType = OPERATYPE.Any;
			careEventData.m_ItemID = (int)decomposeItem;
			toggleNetworkEventData.m_careEvent.Add(careEventData);
			this.m_mgMgr.AddCareEvent(toggleNetworkEventData.m_netEventID, toggleNetworkEventData);
			vallerel.C2S_Promote_Magic_Request c2S_Promote_Magic_Request = new vallerel.C2S_Promote_Magic_Request();
			c2S_Promote_Magic_Request.uMagicGuid = uItemGuid;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Promote_Magic_Request>(c2S_Promote_Magic_Request);
			EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunQualityUp);
		}
		public void UpgradeOnekeyMG(ulong uItemGuid)
		{
			// Runs the same checks as UpgradeMG, but a missing decompose item shows the shop
			// alert, and the one-key request message is sent.
			Item item = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(uItemGuid);
			if (item == null)
			{
				DebugConsole.LogWarning("魔宠品质提升失败，ID:" + uItemGuid);
				return;
			}
			MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			float num = item.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
			int qualityID = dataTable.GetQualityID(num);
			MGQualityData mGQualityData = dataTable.GetMGQualityData(qualityID);
			uint decomposeItem = mGQualityData.decomposeItem;
			uint itemTotalCount = this.m_mgMgr.OwnPlayer.Data.KitBagSys.GetItemTotalCount(decomposeItem);
			if (itemTotalCount <= 0u)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_QUALITYUPGRADE_COUNT_NOT), new Action(delegate
				{
					UIMgr.instance.ShowUi<UIShop>();
				}), delegate
				{
				});
				return;
			}
			if (qualityID >= this.m_mgMgr.ConstMaxQuality && num + mGQualityData.addValue > mGQualityData.expValue)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_QUALITYUPGRADE_EXPMAX_NOT));
				return;
			}
			if (this.m_mgMgr.CareEventExist(MGNetEventID.MG_QUALITYUP))
			{
				return;
			}
			Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.PromoteMagicGhost);
			ToggleNetworkEventData toggleNetworkEventData = new ToggleNetworkEventData();
			toggleNetworkEventData.m_netEventID = MGNetEventID.MG_QUALITYUP;
			toggleNetworkEventData.m_flyTime = 0f;
			CareEventData careEventData = new CareEventData();
			careEventData.m_Type = CareEventType.PACKET;
			careEventData.m_OperateType = OPERATYPE.Any;
			careEventData.m_ItemID = (int)decomposeItem;
			toggleNetworkEventData.m_careEvent.Add(careEventData);
			this.m_mgMgr.AddCareEvent(toggleNetworkEventData.m_netEventID, toggleNetworkEventData);
			vallerel.C2S_OneKey_Promote_Magic_Request c2S_OneKey_Promote_Magic_Request = new vallerel.C2S_OneKey_Promote_Magic_Request();
			c2S_OneKey_Promote_Magic_Request.uMagicGuid = uItemGuid;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_OneKey_Promote_Magic_Request>(c2S_OneKey_Promote_Magic_Request);
			EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunQualityUp);
		}
	}
}
