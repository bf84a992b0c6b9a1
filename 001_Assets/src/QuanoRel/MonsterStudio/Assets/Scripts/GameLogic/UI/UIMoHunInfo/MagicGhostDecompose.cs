/*
 * Handles a confirmed decomposition of one item. It rejects the currently equipped item. It uses
 * the item's quality experience to find which item the decomposition yields. It alerts and stops
 * when the common bag has no free cell for that item. Otherwise it registers a pending packet
 * event that removes the item, sends a sell request with the item's guid and plays a coin sound.
 * Init must run before OnConfirmDecompose, because the alerts read the string table that Init
 * loads.
 */
using System;
namespace AssemblyCSharp
{
	/// <summary>
	/// 魔魂分解（炼魔）：把背包里的魔魂卖给服务器，换回金币和魂石
	/// </summary>
	public class MagicGhostDecompose
	{
		private MagicGhostMgr m_mgMgr;

		private StringTable m_StringTable;
		public MagicGhostDecompose(MagicGhostMgr mgMgr)
		{
			this.m_mgMgr = mgMgr;
		}
		public void Init()
		{
			this.m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
		}
		public void Release()
		{
		}
		public void OnConfirmDecompose(Item item)
		{
			if (item == null)
			{
				return;
			}
			// Compared by reference with the manager's currently equipped item.
			if (item == this.m_mgMgr.CurrentEquipMG)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_DECOMPOSE_EQUIPED_NOT));
				return;
			}
			MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			float num = item.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
			// The quality experience maps to a quality id, and that id's data names the item given
			// back.
			int qualityID = dataTable.GetQualityID(num);
			uint decomposeItem = dataTable.GetMGQualityData(qualityID).decomposeItem;
			if (this.m_mgMgr.OwnPlayer.Data.KitBagSys.GetBagCellFreeCount(KitBagePageDefine.COMMON_KITBAG, (int)decomposeItem) <= 0)
			{
				UIMgr.instance.CallAlertWindow(this.m_StringTable.GetString(LocalStringIndex.MG_DECOMPOSE_BAGFULL_NOT));
				return;
			}
			// While an MG_DECOMPOSE event is still registered, the call returns without sending
			// anything.
			if (this.m_mgMgr.CareEventExist(MGNetEventID.MG_DECOMPOSE))
			{
				return;
			}
			ToggleNetworkEventData toggleNetworkEventData = new ToggleNetworkEventData();
			toggleNetworkEventData.m_netEventID = MGNetEventID.MG_DECOMPOSE;
			toggleNetworkEventData.m_flyTime = 0f;
			CareEventData careEventData = new CareEventData();
			careEventData.m_Type = CareEventType.PACKET;
			careEventData.m_OperateType = OPERATYPE.Remove;
			careEventData.m_ItemID = (int)item.ID;
			toggleNetworkEventData.m_careEvent.Add(careEventData);
			this.m_mgMgr.AddCareEvent(toggleNetworkEventData.m_netEventID, toggleNetworkEventData);
			vallerel.C2S_SellItem c2S_SellItem = new vallerel.C2S_SellItem();
			c2S_SellItem.uGuid = item.ItemGuid;
			NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_SellItem>(c2S_SellItem);
			SoundManager.instance.PlaySoundEffect("CoinDropSound");
		}
	}
}
