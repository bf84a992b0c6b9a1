// The game server's plain stand-in: the economy (shop, rewards, VIP gifts, serial codes). Recharge is not here:
// nothing is ever paid, so gold and VIP only come from what an account already holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Shop purchases priced by ShopItems.zwres, the 7-day sign-in and its rewards from DailyRewardTable.zwres, VIP
    /// gifts from VIPconfig.zwres (only up to the role's VIP level, each once), level gifts from GiftTable.zwres and
    /// serial codes (SERIAL_CODES, each once per role).
    /// Changes reach the client as S2C_SyncPlayerInfo (PlayerData.SyncData: attributes, bag, skills, daily tasks).
    /// </summary>
    internal partial class ChannelServer
    {
        private const string SHOP_TABLE = "DataTable/GameLogic/Global/ShopItems.zwres";
        private const string DAILY_REWARD_TABLE = "DataTable/GameLogic/Global/DailyRewardTable.zwres";
        private const string VIP_TABLE = "DataTable/GameLogic/Global/VIPconfig.zwres";
        private const uint MONEY_GOLD = 1;                  // ShopItems moneytype: gold only
        private const uint MONEY_SILVER = 2;                // silver, then gold for the rest
        private const byte ITEM_CHANGED = 1;                // EChangedType.ECT_CHANGED
        private const byte ITEM_ADD = 3;                    // EChangedType.ECT_ADD
        private const uint SERIAL_CODE_FAIL = 1;            // UIJiangLi: KEY_EXCHANGE_FAIL
        private const uint SERIAL_CODE_USED = 2;            // KEY_SAME_REGCODE
        private static readonly string[] SERIAL_CODES = { "WELCOME2015", "VALLEREL888" };   // the codes the server knows
        private static readonly uint[] SERIAL_CODE_SILVER = { 100, 50 };
        private static readonly uint[] SERIAL_CODE_ITEM = { 20002, 20001 };
        private const string GIFT_TABLE = "DataTable/GameLogic/Global/GiftTable.zwres";
        private const uint GIFT_MONEY = 1;                  // PacketAwardType: MONEY, SILVER, SKILLPOINT, TIRE, else an item id
        private const uint GIFT_SILVER = 2;
        private const uint GIFT_SKILLPOINT = 3;
        private const uint GIFT_TIRE = 4;
        private const uint TIRE_REWARD = 50;                // UIJiangLiMeirijiangli.SetTiLiJiangLi shows 50
        private const uint QUICK_BUY_MONEY = 1;             // QuickBuyType: MONEY, SKILLPOINT, ZHENYUAN
        private const uint QUICK_BUY_SKILLPOINT = 2;
        private const uint QUICK_BUY_ZHENYUAN = 7;         // UIXinFa's points (修为): PlayerAttributeNames.CurMp, skillpoint

        private void C2S_Buy_ShopItem_Request(Session s, C2S_Buy_ShopItem_Request msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            S2C_Buy_ShopItem_Respond kResult = new S2C_Buy_ShopItem_Respond();
            kResult.uRetCode = RESULT_FAILURE;
            XmlElement kRow = ShopRow(msg.uItemID);
            uint uCount = Math.Max(msg.uCount, 1u);
            if (kRow != null && Value(kRole, "viplevel") >= UInt(kRow, "viplevellimit") && kRole.m_uLevel >= UInt(kRow, "rolelevellimit"))
            {
                uint uPrice = (uint)Math.Floor(float.Parse(kRow.GetAttribute("presentprice"), CultureInfo.InvariantCulture) * uCount);
                uint uGold = Value(kRole, "gold");
                uint uSilver = UInt(kRow, "moneytype") == MONEY_SILVER ? Value(kRole, "silver") : 0;
                if (uPrice <= uGold + uSilver)
                {
                    uint uFromSilver = Math.Min(uSilver, uPrice);
                    List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
                    if (uFromSilver > 0)
                    {
                        aChanged.Add(SetValue(kRole, "silver", uSilver - uFromSilver));
                    }
                    if (uPrice > uFromSilver)
                    {
                        aChanged.Add(SetValue(kRole, "gold", uGold - (uPrice - uFromSilver)));
                    }
                    List<BagItem> aItems = new List<BagItem>();
                    List<byte> aChanges = new List<byte>();
                    GiveItem(kRole, msg.uItemID, uCount, aItems, aChanges);
                    kResult.uRetCode = RESULT_SUCCESS;
                    s.Send(kResult);
                    SyncPlayer(s, aChanged, aItems, aChanges);
                    return;
                }
            }
            s.Send(kResult);
        }

        /// <summary>The reward page: the 7 days of the sign-in and the VIP daily rewards, from the reward table.</summary>
        private void C2S_RequestRewardUIData(Session s, C2S_RequestRewardUIData msg)
        {
            S2C_RequestRewardUIDataResult kResult = new S2C_RequestRewardUIDataResult();
            kResult.reward_page_type = msg.reward_page_type;
            if (msg.reward_page_type == REWARD_PAGE_TYPE.REWARD_PAGE_DAILY_LOGINREWARD)
            {
                kResult.daily_reward.AddRange(RewardLists("DailyReward", "ConsecutiveDayCount", "count"));
                kResult.vip_daily_reward.AddRange(RewardLists("VIPDailyReward", "VipLevel", "level"));
            }
            s.Send(kResult);
        }

        /// <summary>The 7-day sign-in (once a day, the next day's rewards) and VIP gifts (up to the role's VIP level, once each).</summary>
        private void C2S_GetReward(Session s, C2S_GetReward msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            List<BagItem> aItems = new List<BagItem>();
            List<byte> aChanges = new List<byte>();
            if (msg.reward_option == REWARD_OPTION.REWARD_OPTION_WEEK)
            {
                ulong uLast = kRole.m_kValues.ContainsKey("weeksignlasttime") ? (ulong)kRole.m_kValues["weeksignlasttime"] : 0;
                int nTimes = kRole.m_kValues.ContainsKey("weeksigntimes") ? (int)kRole.m_kValues["weeksigntimes"] : 0;
                DateTime kLast = DateTimeOffset.FromUnixTimeSeconds((long)uLast).LocalDateTime;
                Reward_List kDay = RewardLists("DailyReward", "ConsecutiveDayCount", "count").Find(kList => kList.index == nTimes + 1);
                if ((uLast != 0 && kLast.Date == DateTime.Now.Date) || kDay == null)
                {
                    Console.Error.WriteLine("GameServer game: sign-in refused (signed today or no day " + (nTimes + 1) + ")");
                    return;
                }
                GiveRewards(kRole, kDay.reward_item, aChanged, aItems, aChanges);
                aChanged.Add(SetValue(kRole, "weeksigntimes", nTimes + 1));
                aChanged.Add(SetValue(kRole, "weeksignlasttime", (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
            }
            else if (msg.reward_option == REWARD_OPTION.OPTION_VIP)
            {
                int nGifts = kRole.m_kValues.ContainsKey("vipgift") ? (int)kRole.m_kValues["vipgift"] : 0;
                XmlElement kVip = VipRow(msg.param);
                if (msg.param < 1 || msg.param > Value(kRole, "viplevel") || (nGifts >> ((int)msg.param - 1)) % 2 == 1 || kVip == null)
                {
                    Console.Error.WriteLine("GameServer game: VIP gift " + msg.param + " refused (VIP level " + Value(kRole, "viplevel") + ")");
                    return;
                }
                foreach (XmlNode kNode in kVip.ChildNodes)
                {
                    XmlElement kGift = kNode as XmlElement;
                    if (kGift != null && kGift.Name == "Gift")
                    {
                        GiveItem(kRole, UInt(kGift, "id"), UInt(kGift, "count"), aItems, aChanges);
                    }
                }
                aChanged.Add(SetValue(kRole, "vipgift", nGifts | (1 << ((int)msg.param - 1))));
            }
            else if (msg.reward_option == REWARD_OPTION.REWARD_OPTION_DAILY_LOGIN || msg.reward_option == REWARD_OPTION.REWARD_OPTION_NOBILITY_REWARD
                || (msg.reward_option == REWARD_OPTION.REWARD_OPTION_VIP_LOGIN && msg.param == 0))
            {
                // once a day: the everyday rewards, the title level's rewards, the VIP level's daily rewards (VIP 1 and up)
                string sState = msg.reward_option == REWARD_OPTION.REWARD_OPTION_DAILY_LOGIN ? "dailyrewardstate"
                    : msg.reward_option == REWARD_OPTION.REWARD_OPTION_NOBILITY_REWARD ? "titlerewardstate" : "viprewardstate";
                List<Reward_List> aLists = msg.reward_option == REWARD_OPTION.REWARD_OPTION_DAILY_LOGIN ? RewardLists(".", "EveryDayReward", "count")
                    : msg.reward_option == REWARD_OPTION.REWARD_OPTION_NOBILITY_REWARD ? RewardLists("TitleReward", "TitleLevel", "level")
                    : RewardLists("VIPDailyReward", "VipLevel", "level");
                uint uLevel = msg.reward_option == REWARD_OPTION.REWARD_OPTION_NOBILITY_REWARD ? Value(kRole, "titlelv") : Value(kRole, "viplevel");
                Reward_List kRewards = aLists.Find(kList => kList.index == (msg.reward_option == REWARD_OPTION.REWARD_OPTION_DAILY_LOGIN ? 0 : uLevel));
                bool bVipLevelOk = msg.reward_option != REWARD_OPTION.REWARD_OPTION_VIP_LOGIN || uLevel > 0;
                if (Value(kRole, sState) == 1 || kRewards == null || !bVipLevelOk)
                {
                    Console.Error.WriteLine("GameServer game: " + sState + " reward refused (taken today or none for this level)");
                    return;
                }
                GiveRewards(kRole, kRewards.reward_item, aChanged, aItems, aChanges);
                aChanged.Add(SetValue(kRole, sState, 1u));
            }
            else
            {
                Console.Error.WriteLine("GameServer game: reward option " + msg.reward_option + " is not given here");
                return;
            }
            SyncPlayer(s, aChanged, aItems, aChanges);
        }

        /// <summary>The stamina reward at noon (12-14h) and in the evening (18-20h), each once: tirerewardrecord "noon:evening".</summary>
        private void C2S_Receive_TireReward_Request(Session s, C2S_Receive_TireReward_Request msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            int nHour = DateTime.Now.Hour;
            int nSlot = nHour >= 12 && nHour < 14 ? 0 : nHour >= 18 && nHour < 20 ? 1 : -1;
            object kRecord;
            string[] aRecord = (kRole.m_kValues.TryGetValue("tirerewardrecord", out kRecord) ? (string)kRecord : "0:0").Split(':');
            if (nSlot < 0 || aRecord.Length < 2 || aRecord[nSlot] != "0")
            {
                Console.Error.WriteLine("GameServer game: stamina reward refused (not its hour or taken)");
                return;
            }
            aRecord[nSlot] = "1";
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            kRole.m_uTire += TIRE_REWARD;
            aChanged.Add(new KeyValuePair<string, object>("tire", kRole.m_uTire));
            aChanged.Add(SetValue(kRole, "tirerewardrecord", string.Join(":", aRecord)));
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
        }

        /// <summary>The shop's exchange pages (NPCStore.zwres ExchangeTable): the target item for its material from the bag.</summary>
        private void C2S_Exchange_Request(Session s, C2S_Exchange_Request msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            S2C_Exchange_Respond kResult = new S2C_Exchange_Respond();
            kResult.uRetCode = RESULT_FAILURE;
            XmlElement kMaterial = StoreRow("ExchangeTable/Page/Target[@TargetItemID='" + msg.uItemID + "']/Material");
            BagItem kOwned = kMaterial == null ? null : kRole.m_aBag.Find(kItem => kItem.m_uItemId == UInt(kMaterial, "MaterialItemID") && kItem.m_uPage == 1);
            if (kOwned == null || kOwned.m_uCount < UInt(kMaterial, "Count"))
            {
                s.Send(kResult);
                return;
            }
            List<BagItem> aItems = new List<BagItem>();
            List<byte> aChanges = new List<byte>();
            kOwned.m_uCount -= UInt(kMaterial, "Count");
            aItems.Add(kOwned);
            aChanges.Add(kOwned.m_uCount > 0 ? ITEM_CHANGED : PlayerValue.ITEM_DELETE);
            if (kOwned.m_uCount == 0)
            {
                kRole.m_aBag.Remove(kOwned);
            }
            GiveItem(kRole, msg.uItemID, 1, aItems, aChanges);
            kResult.uRetCode = RESULT_SUCCESS;
            s.Send(kResult);
            SyncPlayer(s, new List<KeyValuePair<string, object>>(), aItems, aChanges);
        }

        /// <summary>Quick buy (NPCStore.zwres QuickBuyTable): money or skill points (the skill window's and the mental arts'), else BuyType's item, for gold or silver.</summary>
        private void C2S_QuickBuy_Request(Session s, C2S_QuickBuy_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kRow = StoreRow("QuickBuyTable/SubType[@Type='" + msg.uType + "']/ItemInfo[@Order='" + msg.uOrder + "']");
            if (kRole == null || kRow == null)
            {
                return;
            }
            uint uPrice = UInt(kRow, "Price");
            uint uGold = Value(kRole, "gold");
            uint uSilver = UInt(kRow, "MoneyType") == MONEY_SILVER ? Value(kRole, "silver") : 0;
            if (uPrice > uGold + uSilver)
            {
                Console.Error.WriteLine("GameServer game: quick buy " + msg.uType + "/" + msg.uOrder + " refused (price " + uPrice + ")");
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            uint uFromSilver = Math.Min(uSilver, uPrice);
            if (uFromSilver > 0)
            {
                aChanged.Add(SetValue(kRole, "silver", uSilver - uFromSilver));
            }
            if (uPrice > uFromSilver)
            {
                aChanged.Add(SetValue(kRole, "gold", uGold - (uPrice - uFromSilver)));
            }
            List<BagItem> aItems = new List<BagItem>();
            List<byte> aChanges = new List<byte>();
            string sName = msg.uType == QUICK_BUY_MONEY ? "money" : msg.uType == QUICK_BUY_SKILLPOINT || msg.uType == QUICK_BUY_ZHENYUAN ? "skillpoint" : null;
            if (sName != null)
            {
                aChanged.Add(SetValue(kRole, sName, Value(kRole, sName) + UInt(kRow, "Count")));
            }
            else
            {
                GiveItem(kRole, UInt(kRow, "BuyType"), UInt(kRow, "Count"), aItems, aChanges);
            }
            SyncPlayer(s, aChanged, aItems, aChanges);
        }

        /// <summary>Serial codes: one of SERIAL_CODES gives its silver and item, once per role; any other is refused.</summary>
        private void C2S_Use_Serialcode_Request(Session s, C2S_Use_Serialcode_Request msg)
        {
            Role kRole = s.m_kRole;
            S2C_Use_Serialcode_Respond kResult = new S2C_Use_Serialcode_Respond();
            string sCode = (msg.sSerialCodeValue ?? "").ToUpperInvariant();
            int nCode = Array.IndexOf(SERIAL_CODES, sCode);
            kResult.uRetCode = kRole == null || nCode < 0 ? SERIAL_CODE_FAIL : kRole.m_aSerialCodes.Contains(sCode) ? SERIAL_CODE_USED : RESULT_SUCCESS;
            s.Send(kResult);
            if (kResult.uRetCode != RESULT_SUCCESS)
            {
                return;
            }
            kRole.m_aSerialCodes.Add(sCode);
            List<BagItem> aItems = new List<BagItem>();
            List<byte> aChanges = new List<byte>();
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(SetValue(kRole, "silver", kRole.m_uSilver + SERIAL_CODE_SILVER[nCode]));
            GiveItem(kRole, SERIAL_CODE_ITEM[nCode], 1, aItems, aChanges);
            SyncPlayer(s, aChanged, aItems, aChanges);
        }

        /// <summary>Level gifts (GiftTable.zwres Gift Level=): each once, only at or above its level; giftrewardrecord "1,5,..".</summary>
        private void C2S_OpenGift_Request(Session s, C2S_OpenGift_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlDocument kTable = m_kServer.m_kData.Load(GIFT_TABLE);
            XmlElement kGift = kTable == null ? null : kTable.DocumentElement.SelectSingleNode("Gift[@Level='" + msg.uLevel + "']") as XmlElement;
            object kRecord;
            string sRecord = kRole != null && kRole.m_kValues.TryGetValue("giftrewardrecord", out kRecord) ? (string)kRecord : "";
            List<string> aTaken = new List<string>(sRecord.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            if (kRole == null || kGift == null || msg.uLevel > kRole.m_uLevel || aTaken.Contains(msg.uLevel.ToString(CultureInfo.InvariantCulture)))
            {
                Console.Error.WriteLine("GameServer game: level gift " + msg.uLevel + " refused (no such gift, above the role's level or taken)");
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            List<BagItem> aItems = new List<BagItem>();
            List<byte> aChanges = new List<byte>();
            foreach (XmlNode kNode in kGift.SelectNodes("Award"))
            {
                uint uType = UInt((XmlElement)kNode, "Type");
                uint uCount = UInt((XmlElement)kNode, "Count");
                string sName = uType == GIFT_MONEY ? "money" : uType == GIFT_SILVER ? "silver" : uType == GIFT_SKILLPOINT ? "skillpoint" : null;
                if (uType == GIFT_TIRE)
                {
                    kRole.m_uTire += uCount;
                    aChanged.Add(new KeyValuePair<string, object>("tire", kRole.m_uTire));
                }
                else if (sName != null)
                {
                    aChanged.Add(SetValue(kRole, sName, Value(kRole, sName) + uCount));
                }
                else
                {
                    GiveItem(kRole, uType, uCount, aItems, aChanges);
                }
            }
            aTaken.Add(msg.uLevel.ToString(CultureInfo.InvariantCulture));
            aChanged.Add(SetValue(kRole, "giftrewardrecord", string.Join(",", aTaken)));
            SyncPlayer(s, aChanged, aItems, aChanges);
        }

        private void GiveRewards(Role kRole, List<Reward_Item> aRewards, List<KeyValuePair<string, object>> aChanged, List<BagItem> aItems, List<byte> aChanges)
        {
            foreach (Reward_Item kReward in aRewards)
            {
                string sName = kReward.reward_type == REWARD_TYPE.REWARD_SILVER ? "silver"
                    : kReward.reward_type == REWARD_TYPE.REWARD_SKILLPOINT ? "skillpoint" : null;
                if (kReward.reward_type == REWARD_TYPE.REWARD_ITEM)
                {
                    GiveItem(kRole, kReward.value, Math.Max(kReward.count, 1u), aItems, aChanges);
                }
                else if (kReward.reward_type == REWARD_TYPE.REWARD_MONEY)
                {
                    aChanged.Add(SetValue(kRole, "money", kRole.m_uMoney + kReward.value));
                }
                else if (sName != null)
                {
                    aChanged.Add(SetValue(kRole, sName, Value(kRole, sName) + kReward.value));
                }
            }
        }

        /// <summary>Adds to the item's stack in the bag, or a new stack.</summary>
        private void GiveItem(Role kRole, uint uItemId, uint uCount, List<BagItem> aItems, List<byte> aChanges)
        {
            BagItem kItem = kRole.m_aBag.Find(kBagItem => kBagItem.m_uItemId == uItemId);
            if (kItem != null)
            {
                kItem.m_uCount += uCount;
                if (!aItems.Contains(kItem))
                {
                    aItems.Add(kItem);
                    aChanges.Add(ITEM_CHANGED);
                }
                return;
            }
            kItem = new BagItem();
            kItem.m_uItemId = uItemId;
            kItem.m_uGuid = m_kServer.NewGuid();
            kItem.m_uCount = uCount;
            kRole.m_aBag.Add(kItem);
            aItems.Add(kItem);
            aChanges.Add(ITEM_ADD);
        }

        /// <summary>S2C_SyncPlayerInfo: the changed attributes and the changed, added or deleted items (PlayerValue.WriteSync).</summary>
        private void SyncPlayer(Session s, List<KeyValuePair<string, object>> aChanged, List<BagItem> aItems, List<byte> aChanges)
        {
            List<KeyValuePair<byte, BagItem>> aPairs = new List<KeyValuePair<byte, BagItem>>();
            for (int i = 0; i < aItems.Count; i++)
            {
                aPairs.Add(new KeyValuePair<byte, BagItem>(aChanges[i], aItems[i]));
            }
            SendSync(s, aChanged, aPairs);
        }

        internal static uint Value(Role kRole, string sName)
        {
            if (sName == "silver" || sName == "money")
            {
                return sName == "silver" ? kRole.m_uSilver : kRole.m_uMoney;   // the role's own fields
            }
            object kValue;
            return kRole.m_kValues.TryGetValue(sName, out kValue) ? Convert.ToUInt32(kValue, CultureInfo.InvariantCulture) : 0;
        }

        internal static KeyValuePair<string, object> SetValue(Role kRole, string sName, object kValue)
        {
            if (sName == "silver" || sName == "money")
            {
                uint uValue = Convert.ToUInt32(kValue, CultureInfo.InvariantCulture);
                kRole.m_uSilver = sName == "silver" ? uValue : kRole.m_uSilver;
                kRole.m_uMoney = sName == "money" ? uValue : kRole.m_uMoney;
                return new KeyValuePair<string, object>(sName, uValue);
            }
            kRole.m_kValues[sName] = kValue;
            return new KeyValuePair<string, object>(sName, kValue);
        }

        private static uint UInt(XmlElement kElement, string sAttribute)
        {
            string sValue = kElement.GetAttribute(sAttribute);
            return sValue.Length == 0 ? 0 : uint.Parse(sValue, CultureInfo.InvariantCulture);
        }

        /// <summary>The shop table's row of an item (ShopItemsTable: Item type=... / ItemInfo itemID=...).</summary>
        private XmlElement ShopRow(uint uItemId)
        {
            XmlDocument kTable = m_kServer.m_kData.Load(SHOP_TABLE);
            if (kTable == null)
            {
                return null;
            }
            foreach (XmlNode kNode in kTable.DocumentElement.SelectNodes("Item/ItemInfo"))
            {
                XmlElement kRow = (XmlElement)kNode;
                if (UInt(kRow, "itemID") == uItemId)
                {
                    return kRow;
                }
            }
            return null;
        }

        /// <summary>The first element of NPCStore.zwres at this path under its root, or null.</summary>
        private XmlElement StoreRow(string sPath)
        {
            XmlDocument kTable = m_kServer.m_kData.Load(NPC_STORE_TABLE);
            return kTable == null ? null : kTable.DocumentElement.SelectSingleNode(sPath) as XmlElement;
        }

        private XmlElement VipRow(uint uLevel)
        {
            XmlDocument kTable = m_kServer.m_kData.Load(VIP_TABLE);
            if (kTable == null)
            {
                return null;
            }
            foreach (XmlNode kNode in kTable.DocumentElement.SelectNodes("Vip"))
            {
                if (UInt((XmlElement)kNode, "level") == uLevel)
                {
                    return (XmlElement)kNode;
                }
            }
            return null;
        }

        /// <summary>DailyRewardTable's lists of a section, e.g. DailyReward/ConsecutiveDayCount count=n, each Award awardtype= value=.</summary>
        private List<Reward_List> RewardLists(string sSection, string sEntry, string sKey)
        {
            List<Reward_List> aLists = new List<Reward_List>();
            XmlDocument kTable = m_kServer.m_kData.Load(DAILY_REWARD_TABLE);
            if (kTable == null)
            {
                return aLists;
            }
            foreach (XmlNode kNode in kTable.DocumentElement.SelectNodes(sSection + "/" + sEntry))
            {
                Reward_List kList = new Reward_List();
                kList.index = UInt((XmlElement)kNode, sKey);
                foreach (XmlNode kAwardNode in kNode.SelectNodes("Award"))
                {
                    Reward_Item kItem = new Reward_Item();
                    kItem.reward_type = (REWARD_TYPE)UInt((XmlElement)kAwardNode, "awardtype");
                    kItem.value = UInt((XmlElement)kAwardNode, "value");
                    kItem.count = 1;
                    kList.reward_item.Add(kItem);
                }
                aLists.Add(kList);
            }
            return aLists;
        }
    }
}
