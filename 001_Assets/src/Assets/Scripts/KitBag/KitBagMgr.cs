/*
 * Sends use-item and exchange requests to the server and turns the server's replies for equipment
 * building, gift packs, skill books, skill fragments and exchanges into toasts, sounds or a result
 * window. The send methods only fill a request and hand it to the network layer. Each handler
 * takes a received message and deserializes its own reply type. It then branches on the reply's
 * return code, where zero means success. The IsBuild flag is the only state: callers set it
 * through the property, and a failed build reply clears it.
 */
using System;
using System.Collections.Generic;
using TorteVia_Mobile_NETLIB;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// 背包管理类：使用物品（图纸打造、开礼包、技能书、技能残卷）和兑换物品的请求与回应
    /// </summary>
    public class KitBagMgr
    {
        // 是否正在打造装备（打造出的装备由打造界面展示，城镇界面不再弹获得界面）
        private bool m_bIsBuild;

        public KitBagMgr()
        {
        }

        /// <summary>
        /// Read and written by callers. BuildEquipmentSc clears it only when the reply fails and
        /// leaves it unchanged on success.
        /// </summary>
        public bool IsBuild
        {
            get { return m_bIsBuild; }
            set { m_bIsBuild = value; }
        }

        #region 发送请求
        //使用物品
        public void SendUseItemRequest(ulong uItemGuid)
        {
            // Only the GUID of the item instance is sent. The outcome comes back later as a
            // separate received message.
            C2S_UseItem_Request request = new C2S_UseItem_Request();
            request.uItemGuid = uItemGuid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_UseItem_Request>(request);
        }

        //兑换物品
        public void SendExchangeItemMsg(uint uItemID)
        {
            // Exchange is requested by item ID (uint), not by instance GUID as in the use-item
            // request.
            C2S_Exchange_Request request = new C2S_Exchange_Request();
            request.uItemID = uItemID;
            NetWorkMgr.NetWork.SendNetMessage<C2S_Exchange_Request>(request);
        }
        #endregion

        #region 收消息做相应处理
        //打造装备
        public void BuildEquipmentSc(CNetRecvMsg msg)
        {
            S2C_BuildEquipment_Respond respond = msg.DeSerializeProtocol<S2C_BuildEquipment_Respond>();
            // Any nonzero return code counts as a failure, and the build flag is cleared before
            // the failure toast.
            if (respond.uRetCode != 0)
            {
                m_bIsBuild = false;
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_OPERATE_FAILURE));
                return;
            }

            SoundManager.instance.PlaySoundEffect("GetReward");
            // The built item is looked up by the GUID returned in the reply. If that lookup yields
            // null, the window is skipped, but the reward sound has already played.
            Item equip = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(respond.uItemGuid);
            if (equip != null)
            {
                // Hands the Item itself to the get-item window's "ShowBuildEquip" handler.
                UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, Item>("ShowBuildEquip", equip);
            }
        }

        //打开礼包
        public void OpenPacketResult(CNetRecvMsg msg)
        {
            S2C_OpenPacket_Respond respond = msg.DeSerializeProtocol<S2C_OpenPacket_Respond>();
            // Every nonzero code shows the bag-full toast, whatever the code's value.
            if (respond.uRetCode == 0)
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.AWARD_SUCCESS));
                SoundManager.instance.PlaySoundEffect("GetReward");
            }
            else
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.AWARD_FAILD_KITBAG_FULL));
            }
        }

        //使用技能书学会技能
        public void UseSkillBookResult(CNetRecvMsg msg)
        {
            S2C_UseSkillBook_Respond respond = msg.DeSerializeProtocol<S2C_UseSkillBook_Respond>();
            if (respond.uRetCode == 0)
            {
                // Only the skill ID from the reply is passed on, to the window's "ShowUnlockSkill"
                // handler.
                UIMgr.instance.CreateAndSendMessage<UIGetItemWindow, uint>("ShowUnlockSkill", respond.uSkillID);
            }
            else
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_OPERATE_FAILURE));
            }
        }

        //技能残卷合成技能书
        public void BuildSkillBookResult(CNetRecvMsg msg)
        {
            S2C_UseSkillCanjuan_Respond respond = msg.DeSerializeProtocol<S2C_UseSkillCanjuan_Respond>();
            // Every nonzero code shows the not-enough-materials toast.
            if (respond.uRetCode == 0)
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.BUILD_SUCCESS));
            }
            else
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.MATERIAL_NOT_ENOUGH));
            }
        }

        //兑换结果
        public void OnExchangeResult(CNetRecvMsg msg)
        {
            S2C_Exchange_Respond respond = msg.DeSerializeProtocol<S2C_Exchange_Respond>();
            // Success plays the "Gold" sound and shows a purchase-success toast. Any nonzero code
            // shows the purchase-failure toast.
            if (respond.uRetCode == 0)
            {
                SoundManager.instance.PlaySoundEffect("Gold");
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.BUY_SUCCESS));
            }
            else
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.BUY_FAIL));
            }
        }
        #endregion
    }
}
