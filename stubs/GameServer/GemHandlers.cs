// The game server's plain stand-in: gems (open a socket, inlay, remove, craft, resonance; selling is C2S_SellItem).
using System;
using System.Collections.Generic;
using System.Globalization;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// An item's sockets are itemhole1-3 (absent: closed; 0: open and empty; else the inlaid gem's guid). An inlaid gem
    /// is its own item on the worn page (ItemBagType.ROLE_EQUIP, which the client adds up); removed, it goes back onto
    /// the gem page's stack. Three gems of a kind craft one of the next level (the item id after theirs, when the item
    /// table has it).
    /// </summary>
    internal partial class ChannelServer
    {
        private const uint PAGE_INLAID = PAGE_WORN;         // worn with its item: KitBag.GetCompoundAttribute adds up that page
        private const uint CRAFT_COUNT = 3;
        private const uint SOCKET_TWO_MONEY = 50000;        // GemMgr.GemResonMoney's prices of the closed sockets
        private const uint SOCKET_THREE_GOLD = 20;
        private const uint RESONANCE_LEVEL = 6;             // GemMgr.GemResonMoney: every gem to level 6 at least
        private const uint ITEM_GEM = 9;                    // ItemSort.ITEM_GEM

        private void C2S_Open_Enchase_Station_Request(Session s, C2S_Open_Enchase_Station_Request msg)
        {
            BagItem kItem = FindItem(s, msg.uEquipmentId);
            Role kRole = s.m_kRole;
            if (kItem == null || msg.uPosition < 1 || msg.uPosition > 3 || Socket(kItem, msg.uPosition) != null
                || (msg.uPosition == 2 && kRole.m_uMoney < SOCKET_TWO_MONEY) || (msg.uPosition == 3 && RoleGold(kRole) + kRole.m_uSilver < SOCKET_THREE_GOLD))
            {
                Console.Error.WriteLine("GameServer game: socket " + msg.uPosition + " not opened");
                return;
            }
            if (msg.uPosition == 2)
            {
                kRole.m_uMoney -= SOCKET_TWO_MONEY;
            }
            if (msg.uPosition == 3)
            {
                PayGold(kRole, SOCKET_THREE_GOLD);
            }
            kItem.m_kAttributes["itemhole" + msg.uPosition] = 0UL;
            s.Send("vallerel.S2C_Open_Enchase_Station_Respond", new byte[0]);
            SendEquipmentSync(s, kItem, "money", "silver", "gold");
        }

        /// <summary>One gem of the stack into the first empty socket; no two gems of a kind on one item.</summary>
        private void C2S_Stone_Enchase_Request(Session s, C2S_Stone_Enchase_Request msg)
        {
            BagItem kItem = FindItem(s, msg.uEquipmentId);
            BagItem kGem = FindItem(s, msg.uStoneId);
            uint uHole = 0;
            for (uint i = 1; kItem != null && kGem != null && kGem.m_uPage == PAGE_GEM && i <= 3; i++)
            {
                object kSocket = Socket(kItem, i);
                BagItem kInlaid = kSocket == null ? null : FindItem(s, Convert.ToUInt64(kSocket, CultureInfo.InvariantCulture));
                if (kInlaid != null && ItemValue(kInlaid.m_uItemId, "itemsubtype") == ItemValue(kGem.m_uItemId, "itemsubtype"))
                {
                    uHole = 0;
                    break;
                }
                if (uHole == 0 && kSocket != null && kInlaid == null)
                {
                    uHole = i;
                }
            }
            if (uHole == 0)
            {
                Console.Error.WriteLine("GameServer game: gem not inlaid");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(s.m_kRole, kGem));
            BagItem kInlay = NewItem(s.m_kRole, kGem.m_uItemId, 1, PAGE_INLAID);
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kInlay));
            kItem.m_kAttributes["itemhole" + uHole] = kInlay.m_uGuid;
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kItem));
            S2C_Stone_Enchase_Respond kResult = new S2C_Stone_Enchase_Respond();
            kResult.uEnchasePosition = uHole;
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
            s.Send(kResult);
        }

        /// <summary>The socket's gem (or every gem of the item) back onto the gem page.</summary>
        private void C2S_Stone_Teardown_Request(Session s, C2S_Stone_Teardown_Request msg)
        {
            BagItem kItem = FindItem(s, msg.uEquipmentId);
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            for (uint i = 1; kItem != null && i <= 3; i++)
            {
                object kSocket = Socket(kItem, i);
                BagItem kInlaid = kSocket == null ? null : FindItem(s, Convert.ToUInt64(kSocket, CultureInfo.InvariantCulture));
                if (kInlaid == null || (!msg.bAllTeardown && msg.uPosition != i))
                {
                    continue;
                }
                aItems.Add(TakeOne(s.m_kRole, kInlaid));
                aItems.Add(AddToStack(s.m_kRole, kInlaid.m_uItemId, 1, PAGE_GEM));
                kItem.m_kAttributes["itemhole" + i] = 0UL;
            }
            if (aItems.Count == 0)
            {
                Console.Error.WriteLine("GameServer game: no gem to remove");
                return;
            }
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kItem));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
            s.Send("vallerel.S2C_Stone_Teardown_Respond", new byte[0]);
        }

        private void C2S_Build_Stone_Request(Session s, C2S_Build_Stone_Request msg)
        {
            Role kRole = s.m_kRole;
            BagItem kGems = kRole == null ? null : kRole.m_aBag.Find(kItem => kItem.m_uItemId == msg.uStoneItemId && kItem.m_uPage == PAGE_GEM);
            uint uNext = msg.uStoneItemId + 1;
            if (kGems == null || kGems.m_uCount < CRAFT_COUNT || ItemValue(uNext, "level") != ItemValue(msg.uStoneItemId, "level") + 1
                || ItemValue(uNext, "itemsubtype") != ItemValue(msg.uStoneItemId, "itemsubtype"))
            {
                Console.Error.WriteLine("GameServer game: gem " + msg.uStoneItemId + " not crafted");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            for (uint i = 1; i < CRAFT_COUNT; i++)
            {
                kGems.m_uCount--;
            }
            aItems.Add(TakeOne(kRole, kGems));
            aItems.Add(AddToStack(kRole, uNext, 1, PAGE_GEM));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
            s.Send("vallerel.S2C_Build_Stone_Respond", new byte[0]);
        }

        /// <summary>
        /// Every socket of the worn equipment up to a level-6 gem, at GemMgr.GemResonMoney's price: the second socket
        /// opened for money, the rest in gold (3 * 2^(level - 1) a socket). Without the price it is refused. Paid, the
        /// closed sockets open, each inlaid gem's level (GemMgr.GetGemLvl reads it) rises to 6, an empty socket gets a
        /// level-6 gem of a kind the item lacks (the item table's first; none left: it stays empty), and the resonance
        /// level is GemMgr.GetGemLowLvl's: six worn items' lowest gem level, 0 under 6 or with fewer items.
        /// </summary>
        private void C2S_Stone_Resonance_Request(Session s, C2S_Stone_Resonance_Request msg)
        {
            Role kRole = s.m_kRole;
            uint uMoney = 0;
            uint uGold = 0;
            List<BagItem> aEquipment = kRole.m_aBag.FindAll(kItem => kItem.m_uPage == PAGE_WORN && ItemValue(kItem.m_uItemId, "itemtype") == 1);
            foreach (BagItem kItem in aEquipment)
            {
                for (uint i = 1; i <= 3; i++)
                {
                    BagItem kInlaid = InlaidGem(s, kItem, i);
                    uint uLevel = kInlaid == null ? 0 : GemLevel(kInlaid);
                    uMoney += Socket(kItem, i) == null && i == 2 ? SOCKET_TWO_MONEY : 0;
                    uGold += Socket(kItem, i) == null && i == 3 ? SOCKET_THREE_GOLD : 0;
                    uGold += uLevel >= RESONANCE_LEVEL ? 0 : 3 * (1u << (int)(RESONANCE_LEVEL - 1)) - (uLevel == 0 ? 0 : 3 * (1u << (int)(uLevel - 1)));
                }
            }
            if (msg.ResonanceType != 1 || aEquipment.Count == 0 || kRole.m_uMoney < uMoney || RoleGold(kRole) < uGold)
            {
                Console.Error.WriteLine("GameServer game: resonance refused (" + aEquipment.Count + " worn items, needs " + uMoney + " money and " + uGold + " gold)");
                return;
            }
            kRole.m_uMoney -= uMoney;
            kRole.m_kValues["gold"] = RoleGold(kRole) - uGold;
            uint uLowest = uint.MaxValue;
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (BagItem kItem in aEquipment)
            {
                for (uint i = 1; i <= 3; i++)
                {
                    BagItem kInlaid = InlaidGem(s, kItem, i);
                    uint uKind = kInlaid == null ? NewGemKind(s, kItem) : 0;
                    if (kInlaid == null && uKind != 0)
                    {
                        kInlaid = NewItem(kRole, uKind, 1, PAGE_INLAID);
                        aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kInlaid));
                    }
                    else if (kInlaid != null)
                    {
                        aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kInlaid));
                    }
                    kItem.m_kAttributes["itemhole" + i] = kInlaid == null ? 0UL : kInlaid.m_uGuid;
                    if (kInlaid != null && GemLevel(kInlaid) < RESONANCE_LEVEL)
                    {
                        kInlaid.m_kAttributes["level"] = RESONANCE_LEVEL;
                    }
                    uLowest = kInlaid == null ? 0 : Math.Min(uLowest, GemLevel(kInlaid));
                }
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kItem));
            }
            kRole.m_kValues["roleresonancelevel"] = aEquipment.Count == 6 && uLowest >= RESONANCE_LEVEL ? uLowest : 0u;
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            aAttributes.Add(new KeyValuePair<string, object>("gold", RoleGold(kRole)));
            aAttributes.Add(new KeyValuePair<string, object>("roleresonancelevel", kRole.m_kValues["roleresonancelevel"]));
            SendSync(s, aAttributes, aItems);
            s.Send("vallerel.S2C_Stone_Resonance_Respond", new byte[0]);
            S2C_Stone_AutoResonance_Respond kLevel = new S2C_Stone_AutoResonance_Respond();
            kLevel.ResonanceType = msg.ResonanceType;
            kLevel.ResonanceLevel = (uint)kRole.m_kValues["roleresonancelevel"];
            s.Send(kLevel);
        }

        private BagItem InlaidGem(Session s, BagItem kItem, uint uHole)
        {
            object kSocket = Socket(kItem, uHole);
            return kSocket == null ? null : FindItem(s, Convert.ToUInt64(kSocket, CultureInfo.InvariantCulture));
        }

        /// <summary>The gem's level as the client reads it: its own, else its template's.</summary>
        private uint GemLevel(BagItem kGem)
        {
            object kLevel;
            return kGem.m_kAttributes.TryGetValue("level", out kLevel) ? Convert.ToUInt32(kLevel, CultureInfo.InvariantCulture) : ItemValue(kGem.m_uItemId, "level");
        }

        /// <summary>The item table's first gem of a kind (itemsubtype) the item holds none of; 0 when there is none.</summary>
        private uint NewGemKind(Session s, BagItem kItem)
        {
            ItemTable(0);                                   // the table read
            foreach (KeyValuePair<uint, Dictionary<string, string>> kPair in m_kItemTable)
            {
                uint uKind = ItemValue(kPair.Key, "itemsubtype");
                bool bHeld = false;
                for (uint i = 1; i <= 3; i++)
                {
                    BagItem kInlaid = InlaidGem(s, kItem, i);
                    bHeld |= kInlaid != null && ItemValue(kInlaid.m_uItemId, "itemsubtype") == uKind;
                }
                if (ItemValue(kPair.Key, "itemtype") == ITEM_GEM && !bHeld)
                {
                    return kPair.Key;
                }
            }
            return 0;
        }

        /// <summary>The socket's value: the item's own, else its template's; null when it is closed.</summary>
        private object Socket(BagItem kItem, uint uHole)
        {
            object kValue;
            string sValue;
            if (kItem.m_kAttributes.TryGetValue("itemhole" + uHole, out kValue))
            {
                return kValue;
            }
            return ItemTable(kItem.m_uItemId).TryGetValue("itemhole" + uHole, out sValue) ? (object)ulong.Parse(sValue, CultureInfo.InvariantCulture) : null;
        }

        private BagItem NewItem(Role kRole, uint uItemId, uint uCount, uint uPage)
        {
            BagItem kItem = new BagItem();
            kItem.m_uItemId = uItemId;
            kItem.m_uGuid = m_kServer.NewGuid();
            kItem.m_uCount = uCount;
            kItem.m_uPage = uPage;
            kRole.m_aBag.Add(kItem);
            return kItem;
        }

        /// <summary>More on the page's stack of the item, or a new stack.</summary>
        private KeyValuePair<byte, BagItem> AddToStack(Role kRole, uint uItemId, uint uCount, uint uPage)
        {
            BagItem kStack = kRole.m_aBag.Find(kItem => kItem.m_uItemId == uItemId && kItem.m_uPage == uPage);
            if (kStack == null)
            {
                return new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, NewItem(kRole, uItemId, uCount, uPage));
            }
            kStack.m_uCount += uCount;
            return new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kStack);
        }
    }
}
