/*
 * Implements the inherit action between two magic ghost items. Inherit requires both items and
 * checks gold plus silver against GetMGInheritConsume for their two mgquality values. It then
 * stores both items and asks for confirmation with their names and the cost. The confirm callback,
 * OnConfirmInherit, does nothing if an MG_INHERIT wait is registered; otherwise it registers one
 * awaiting bag item changes, sends both item GUIDs and raises a combat-power change event.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 魔魂传承
    /// </summary>
    public class MagicGhostInherit
    {
        //管理者
        private MagicGhostMgr m_mgMgr;

        private StringTable m_StringTable;

        //被传承的魔魂
        private Item m_BeInheritMG;
        //传承魔魂
        private Item m_InheritMG;


        public MagicGhostInherit(MagicGhostMgr mgMgr)
        {
            m_mgMgr = mgMgr;
        }
        public void Init()
        {
            m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
        }

        public void Update()
        {
        }

        public void Release()
        {
        }

        public void Inherit(Item inherit, Item beInherit)
        {
            if (beInherit == null || inherit == null)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_INHERIT_BEEMPTY_NOT));
                return;
            }

            MagicGhostTables mgTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            int iHaveTotal = m_mgMgr.OwnPlayer.Data.GetAttribute("gold").AttributeValue.AsInt();
            iHaveTotal += m_mgMgr.OwnPlayer.Data.GetAttribute("silver").AttributeValue.AsInt();

            uint uOwnMGQuality = inherit.GetAttribute("mgquality").AttributeValue.AsUInt();
            uint uBeinheritMGQuality = beInherit.GetAttribute("mgquality").AttributeValue.AsUInt();

            // The cost depends on both qualities; the first argument is the inheriting item's
            // quality.
            uint iConsume = mgTable.GetMGInheritConsume(uOwnMGQuality, uBeinheritMGQuality);
            if (iHaveTotal < iConsume)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_INHERIT_MONEY_NOT));
                return;
            }

            // Stored only after the checks pass, and read by OnConfirmInherit; a new Inherit call
            // before confirming replaces them.
            m_InheritMG = inherit;
            m_BeInheritMG = beInherit;

            string szOwnMGName = m_InheritMG.GetAttribute("name").AttributeValue.AsString();
            string szBeInheritMGName = m_BeInheritMG.GetAttribute("name").AttributeValue.AsString();
            string szNotice = m_StringTable.GetString(LocalStringIndex.MG_INHERIT_NOTICE1);
            // Format slots receive the inheriting name, the other item's name, then the cost.
            szNotice = string.Format(szNotice, szOwnMGName, szBeInheritMGName, iConsume);

            UIMgr.instance.CallAlertWindow(szNotice, OnConfirmInherit);
        }

        public void OnConfirmInherit()
        {
            if (m_mgMgr.CareEventExist(MGNetEventID.MG_INHERIT))
            {
                return;
            }

            //设置要关心的事件
            ToggleNetworkEventData toggleEvent = new ToggleNetworkEventData();
            toggleEvent.m_netEventID = MGNetEventID.MG_INHERIT;
            toggleEvent.m_flyTime = 0.0f;
            //关心背包物品的修改
            CareEventData careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Changed;
            toggleEvent.m_careEvent.Add(careEvent);
            careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Changed;
            toggleEvent.m_careEvent.Add(careEvent);

            m_mgMgr.AddCareEvent(toggleEvent.m_netEventID, toggleEvent);

            //发送请求
            vallerel.C2S_Inherit_Magic_Request msg = new vallerel.C2S_Inherit_Magic_Request();
            // The first GUID is the inherit argument and the second the beInherit argument, in the
            // same order Inherit received them.
            msg.uFirstMagicGuid = m_InheritMG.ItemGuid;
            msg.uSecondMagicGuid = m_BeInheritMG.ItemGuid;

            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Inherit_Magic_Request>(msg);

            // Raised right after the request is sent, without waiting for a reply, with type
            // MoHunChuanCheng.
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunChuanCheng);
        }
    }
}
