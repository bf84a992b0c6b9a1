/*
 * Holds client-side state for the equipment forging screens and sends the item requests they
 * trigger. Each Send or Set method first updates flags such as m_bIsShowEffect, then raises
 * OnPlayerCombatPowerChangedEvent with the CombatPowerType of the action, then builds one C2S
 * message and sends it through NetWorkMgr. The two strengthen requests also fire a
 * HaveStrengthEquip logic event carrying the item guid.
 */
using vallerel;
using UnityEngine;

namespace AssemblyCSharp
{
    public class StrengthenMgr
    {
        // 装备打造分页面
        public RefiningTabs m_eRefiningTabs = RefiningTabs.RefiningTabs_PlayerEquipment;
        // 选中Item的guid
        public ulong m_uItemGuid;
        // 客户端特殊判断某个状态下该功能是否不可用
        public bool m_bIsNone;
        // 当前装备是否正在升级中
        public bool m_bIsShowEffect;

        /// <summary>
        /// Set true by SendActivateRequestMsg; this class never clears it.
        /// </summary>
        public bool m_bIsJiHuo;

        /// <summary>
        /// Set true by SendOneKeyStrenthenEquipmentMsg; this class never clears it.
        /// </summary>
        public bool m_bIsOneKeyQiangHua;

        // 精炼三种条的数据
        public uint[] m_kJingLianData;

        public RefiningState m_eRefiningState;
        public StrengthenMgr()
        {
            // Each of the three slots starts at zero.
            m_kJingLianData = new uint[3];
            for (int i = 0; i < m_kJingLianData.Length; ++i)
            {
                m_kJingLianData[i] = 0;
            }
        }
        public void SendActivateRequestMsg(ulong uItemGuid, uint uHoleNum)
        {
            // Activation and lock changes turn the effect flag off, while the baptize and refine
            // requests turn it on.
            m_bIsShowEffect = false; m_bIsJiHuo = true;
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.XiLianJiHuo);
            C2S_ActivedBaptizeHole kMsg = new C2S_ActivedBaptizeHole();
            kMsg.item_id = uItemGuid;
            kMsg.hole_num = uHoleNum;
            NetWorkMgr.NetWork.SendNetMessage<C2S_ActivedBaptizeHole>(kMsg);
        }

        public void SendRefiningRequestMsg(ulong uItemGuid)
        {
            m_bIsShowEffect = true;
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.XiLian);
            C2S_ItemBaptize kMsg = new C2S_ItemBaptize();
            kMsg.item_id = uItemGuid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_ItemBaptize>(kMsg);
        }

        public void SendJingLianRequestMsg(ulong uItemGuid, uint uHoleNum)
        {
            m_bIsShowEffect = true;
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.JingLian);
            C2S_ItemRefine kMsg = new C2S_ItemRefine();
            kMsg.item_id = uItemGuid;
            kMsg.refine_position = uHoleNum;
            NetWorkMgr.NetWork.SendNetMessage<C2S_ItemRefine>(kMsg);
        }

        /// <summary>
        /// Sends the same C2S_ItemRefine as SendJingLianRequestMsg but leaves refine_position
        /// unassigned.
        /// </summary>
        public void SendPreciseRefiningRequestMsg(ulong uItemGuid)
        {
            m_bIsShowEffect = true;
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.JingLian);
            C2S_ItemRefine kMsg = new C2S_ItemRefine();
            kMsg.item_id = uItemGuid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_ItemRefine>(kMsg);
        }

        public void SetBaptizeLockStateMsg(ulong uItemGuid, uint uHoleNum, int nLockState)
        {
            m_bIsShowEffect = false;
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.XiLianSuo);
            C2S_SetBaptizeLockState kMsg = new C2S_SetBaptizeLockState();
            kMsg.item_id = uItemGuid;
            kMsg.hole_num = uHoleNum;
            // The int is cast straight to LOCK_STATE without a range check, so callers must pass
            // one of its defined values.
            kMsg.lock_state = (C2S_SetBaptizeLockState.LOCK_STATE)nLockState;
            NetWorkMgr.NetWork.SendNetMessage<C2S_SetBaptizeLockState>(kMsg);
        }

        public void SendStrenthenEquipmentMsg(ulong itemGuid)
        {
            // Leaves m_bIsShowEffect unchanged, unlike the baptize and refine requests.
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.QiangHua);

            C2S_StrengthenEquipment kMsg = new C2S_StrengthenEquipment();
            kMsg.Guid = itemGuid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_StrengthenEquipment>(kMsg);

            // 情节事件--装备强化
            {
                LogicEvent kEvent = new LogicEvent();
                kEvent.Type = LogicEventType.HaveStrengthEquip;
                kEvent.PushArg(itemGuid);
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(kEvent);
            }

            //新手引导因为强化
            Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.StrengthenEquipment);
        }

        /// <summary>
        /// Differs from SendStrenthenEquipmentMsg by setting m_bIsOneKeyQiangHua and firing only
        /// the HaveStrengthEquip event, not the StrengthenEquipment one.
        /// </summary>
        public void SendOneKeyStrenthenEquipmentMsg(ulong itemGuid)
        {
            m_bIsOneKeyQiangHua = true;
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.OneKeyQiangHua);

            C2S_Onekey_StrengthenEquipment kMsg = new C2S_Onekey_StrengthenEquipment();
            kMsg.EquipmentGuid = itemGuid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_Onekey_StrengthenEquipment>(kMsg);
            
            // 情节事件--装备强化
            {
                LogicEvent kEvent = new LogicEvent();
                kEvent.Type = LogicEventType.HaveStrengthEquip;
                kEvent.PushArg(itemGuid);
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(kEvent);
            }
        }
    }
}
