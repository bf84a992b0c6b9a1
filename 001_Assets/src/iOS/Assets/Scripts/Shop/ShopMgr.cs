/*
 * Sends the shop's refresh, buy and quick-buy requests to the server and handles the refresh and
 * buy replies. A successful refresh reply stores the on-sale item, rest time and start time in the
 * properties. It then pushes the item to four shop windows through UIMgr's "LoadOnSaleItem"
 * message. IsShowRedPoint decides the shop's red point from the player's level, VIP level and the
 * system IDs returned by RecordDungeonInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using vallerel;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using TorteVia_Mobile_NETLIB;
using AssemblyCSharp;

namespace AssemblyCSharp
{
    public class ShopMgr
    {
        /// <summary>
        /// Copied unchanged from the reply's uRestTime. Nothing in this class counts it down.
        /// </summary>
        uint m_RefreshTimeCD;   
        uint m_StartTime;
        ShopItem m_OnSaleItem;
        public ShopMgr()
        {
        }
   
        //请求刷新道具信息
        public void SendRefreshOnSaleItemRequest()
        {
            C2S_Refresh_ShopItem_Request request = new C2S_Refresh_ShopItem_Request();
            NetWorkMgr.NetWork.SendNetMessage<C2S_Refresh_ShopItem_Request>(request);
        }
        //请求购买道具
        public void SendBuyItemRequest(uint itemID,uint itemType,uint count)
        {
            C2S_Buy_ShopItem_Request request = new C2S_Buy_ShopItem_Request();
            request.uItemID = itemID;
            // The raw number is cast to ShopItemType without a range check.
            request.uType = (ShopItemType)itemType;
            request.uCount = count;
            NetWorkMgr.NetWork.SendNetMessage<C2S_Buy_ShopItem_Request>(request);
        }

        public void RefreshOnSaleItemSc(CNetRecvMsg msg)
        {

            S2C_Refresh_ShopItem_Respond respond = msg.DeSerializeProtocol<S2C_Refresh_ShopItem_Respond>();
            // Any non-zero return code leaves the stored values and the windows unchanged.
            if (respond.uRetCode == 0)
            {
                OnSaleItem = respond.shopItem;
                RefreshTimeCD = respond.uRestTime;
                StartTime = respond.uStartTime;
                UIMgr.instance.SendMessage<UIShop, ShopItem>("LoadOnSaleItem", respond.shopItem);
                UIMgr.instance.SendMessage<UIExchange, ShopItem>("LoadOnSaleItem", respond.shopItem);
                UIMgr.instance.SendMessage<UIQuickBuy, ShopItem>("LoadOnSaleItem", respond.shopItem);
                UIMgr.instance.SendMessage<UIGemShop, ShopItem>("LoadOnSaleItem", respond.shopItem);
            }
        }
        public void BuyShopItemSc(CNetRecvMsg msg)
        {
            S2C_Buy_ShopItem_Respond respond = msg.DeSerializeProtocol<S2C_Buy_ShopItem_Respond>();
            // Code 0 plays the "Gold" sound and code 1 shows the BUY_FAIL toast. Any other code
            // does nothing.
            if (respond.uRetCode == 0)
			{
				SoundManager.instance.PlaySoundEffect("Gold");
			}

			if (respond.uRetCode == 1)
			{
				UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.BUY_FAIL));
			}
        }

        public uint RefreshTimeCD
        {
            get { return m_RefreshTimeCD; }
            set { m_RefreshTimeCD = value; }
        }

        public uint StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        public ShopItem OnSaleItem
        {
            get { return m_OnSaleItem; }
            set { m_OnSaleItem = value; }
        }

        public void SendQuickBuyRequest(uint type, uint order)
        {
            C2S_QuickBuy_Request request = new C2S_QuickBuy_Request();
            request.uType = type;
            request.uOrder = order;
            NetWorkMgr.NetWork.SendNetMessage<C2S_QuickBuy_Request>(request);
        }

        /// <summary>
        /// Returns true when a shop's opening level has been reached but that shop's system ID is
        /// missing from the list. The YuanLing shop also needs a VIP level above 0. For example,
        /// level 20 against an opening level of 18, with the ID absent, returns true.
        /// </summary>
        public bool IsShowRedPoint()
        {
            uint level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            uint vipLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt();

            // The list is fetched once and used for both shop checks.
            List<uint> sysIDList = RecordDungeonInfo.instance.GetSysOpenInfo();
            // 宝石商店
            if (level >= SystemOpenLevelTable.instance.BaoShiOpenInfo.SystemOpenLvl)
            {
                // The level gate comes from BaoShiOpenInfo, while the ID searched for comes from
                // Shop_BaoShiOpenInfo.
                uint sysID = SystemOpenLevelTable.instance.Shop_BaoShiOpenInfo.SystemID;
                if (sysIDList.Contains(sysID) == false)
                {
                    return true;
                }
            }

            // 远征商店
            if ((level >= SystemOpenLevelTable.instance.YuanLingOpenInfo.SystemOpenLvl) && (vipLevel >0))
            {
                uint sysID = SystemOpenLevelTable.instance.Shop_YuanLingOpenInfo.SystemID;
                if (sysIDList.Contains(sysID) == false)
                {
                    return true;
                }
            }

            return false;
          
        }
    }
    
}
