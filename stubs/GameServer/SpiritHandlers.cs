// The game server's plain stand-in: spirits (YuanLing): summon at the altars, pick, lock, equip, tear down, devour, fuse, bag.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// A summoned spirit waits in the cache page (9, cells 1-12: the item's itemindex); picked it goes to the spirit
    /// bag (page 4, cells 1 to the role's spicellcount), equipped to the page of its equip bar (spiritindex: the slot).
    /// The altars lit are the bits of spibutton (altar 1 always); costs, levels and devour experience come from the
    /// client's SpiritMap.zwres. Changes reach the client as S2C_SyncPlayerInfo.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string SPIRIT_TABLE = "DataTable/GameLogic/Global/SpiritMap.zwres";
        private const uint PAGE_SPIRIT = 4;                 // KitBagePageDefine.YUANLING_KITBAG
        private const uint PAGE_SPIRIT_CACHE = 9;           // KitBagePageDefine.CACHE_KITBAG
        private const uint SPIRIT_CACHE_CELLS = 12;
        private const uint SPIRIT_BAG_CELLS = 36;
        private const uint SPIRIT_BAG_FREE_CELLS = 8;       // UIYuanLing: the cells past the 8th cost silver
        private const uint SPIRIT_ALTARS = 5;
        private const int SPIRIT_WHITE = 1;                 // ItemColor: white ones are only sold
        private const int SPIRIT_FRAGMENT = 9;              // ItemColor.SPIRIT_FRAGMENT
        private const uint INGOT_STAR_SILVER = 200;         // UIYuanLing's price on the fourth altar
        private const uint INGOT_STAR_ALTAR = 4;            // the spibutton bit it lights
        private static readonly int[] SPIRIT_THINGS = { 6, 7, 8 };  // ItemColor GOLDEN, PINK, RED: things to devour, not worn
        private const ulong SPIRIT_GUID_BASE = 1000000000;  // UIYuanLing takes a cell named by fewer than 6 characters for a cell, not a spirit
        private static readonly uint[] SPIRIT_EQUIP_PAGES = { 0, 11, 14, 13 };   // by UIYuanLing's EquipType 1-3
        // each summon takes the next of these (spirit items of the item table)
        private static readonly uint[] SPIRIT_DRAWS = { 140200001, 140100001, 140300001, 140200002, 140100001, 140400001, 140300002, 140700001, 140900001 };

        private uint m_uSpiritRolls;

        /// <summary>A summon at a lit altar for its money: a spirit in the first free cache cell; the next altar may light.</summary>
        private void C2S_ArriveSririt_Request(Session s, C2S_ArriveSririt_Request msg)
        {
            Role kRole = s.m_kRole;
            BagItem kSpirit = kRole == null ? null : Summon(kRole, msg.MessagerType);
            if (kSpirit == null)
            {
                Console.Error.WriteLine("GameServer game: no summon at altar " + msg.MessagerType);
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kSpirit));
            SendSync(s, SummonValues(kRole), aItems);
            s.Send("vallerel.S2C_ArriveSririt_Respond", new byte[0]);
        }

        /// <summary>Summons at the highest lit altar until the money or the cache runs out; each spirit with the altars lit after it.</summary>
        private void C2S_OneKey_ArriveSririt_Request(Session s, C2S_OneKey_ArriveSririt_Request msg)
        {
            Role kRole = s.m_kRole;
            if (kRole == null)
            {
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            List<SpiritInfo> aSpirits = new List<SpiritInfo>();
            BagItem kSpirit;
            while ((kSpirit = Summon(kRole, HighestAltar(Value(kRole, "spibutton")))) != null)
            {
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kSpirit));
                SpiritInfo kInfo = new SpiritInfo();
                kInfo.MessagerType = Value(kRole, "spibutton");   // UIYuanLing lights the altars by it
                kInfo.SpiritGuid = kSpirit.m_uGuid;
                aSpirits.Add(kInfo);
            }
            SendSync(s, SummonValues(kRole), aItems);
            if (FreeSpiritCell(kRole, PAGE_SPIRIT_CACHE, SPIRIT_CACHE_CELLS) == 0)
            {
                S2C_OneKey_ArriveSririt_Full_Respond kFull = new S2C_OneKey_ArriveSririt_Full_Respond();
                kFull.spiritlist.AddRange(aSpirits);
                s.Send(kFull);
                return;
            }
            S2C_OneKey_ArriveSririt_MoneyNotEnough_Respond kPoor = new S2C_OneKey_ArriveSririt_MoneyNotEnough_Respond();
            kPoor.spiritlist.AddRange(aSpirits);
            s.Send(kPoor);
        }

        /// <summary>The white spirits of the cache are sold; the others close up.</summary>
        private void C2S_OneKey_SellSpirit_Request(Session s, C2S_OneKey_SellSpirit_Request msg)
        {
            Role kRole = s.m_kRole;
            List<BagItem> aWhite = kRole == null ? new List<BagItem>()
                : kRole.m_aBag.FindAll(kHas => kHas.m_uPage == PAGE_SPIRIT_CACHE && (int)ItemValue(kHas.m_uItemId, "itemcolor") == SPIRIT_WHITE);
            if (aWhite.Count == 0)
            {
                Console.Error.WriteLine("GameServer game: no white spirit to sell");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (BagItem kSpirit in aWhite)
            {
                kRole.m_uMoney += ItemValue(kSpirit.m_uItemId, "itemprice");
                kRole.m_aBag.Remove(kSpirit);
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_DELETE, kSpirit));
            }
            CloseUpCache(kRole, aItems);
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            SendSync(s, aChanged, aItems);
        }

        /// <summary>The spirits of the cache that are not white go to the bag while it has room; the rest close up.</summary>
        private void C2S_OneKey_PickUpSpirit_Request(Session s, C2S_OneKey_PickUpSpirit_Request msg)
        {
            Role kRole = s.m_kRole;
            List<BagItem> aPicked = kRole == null ? new List<BagItem>()
                : kRole.m_aBag.FindAll(kHas => kHas.m_uPage == PAGE_SPIRIT_CACHE && (int)ItemValue(kHas.m_uItemId, "itemcolor") != SPIRIT_WHITE);
            aPicked.Sort((kA, kB) => SpiritCell(kA, "itemindex").CompareTo(SpiritCell(kB, "itemindex")));
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (BagItem kSpirit in aPicked)
            {
                uint uCell = FreeSpiritCell(kRole, PAGE_SPIRIT, SpiritBagCells(kRole));
                if (uCell == 0)
                {
                    break;
                }
                kSpirit.m_uPage = PAGE_SPIRIT;
                kSpirit.m_kAttributes["itemindex"] = uCell;
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kSpirit));
            }
            if (aItems.Count == 0)
            {
                Console.Error.WriteLine("GameServer game: no spirit picked");
                return;
            }
            CloseUpCache(kRole, aItems);
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        /// <summary>Lights the fourth altar for silver (gold first).</summary>
        private void C2S_IngotStar_Request(Session s, C2S_IngotStar_Request msg)
        {
            Role kRole = s.m_kRole;
            uint uLit = kRole == null ? 0 : Value(kRole, "spibutton");
            if (kRole == null || (uLit & INGOT_STAR_ALTAR) != 0 || RoleGold(kRole) + kRole.m_uSilver < INGOT_STAR_SILVER)
            {
                Console.Error.WriteLine("GameServer game: the fourth altar is not lit");
                return;
            }
            PayGold(kRole, INGOT_STAR_SILVER);
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
            aChanged.Add(new KeyValuePair<string, object>("gold", RoleGold(kRole)));
            aChanged.Add(SetValue(kRole, "spibutton", uLit | INGOT_STAR_ALTAR));
            SendSync(s, aChanged, new List<KeyValuePair<byte, BagItem>>());
        }

        /// <summary>A spirit of SpiritMap's FragmentTable for its fragments, into the spirit bag.</summary>
        private void C2S_Fragment_Exchange_Request(Session s, C2S_Fragment_Exchange_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kRow = kRole == null ? null : SpiritRow("FragmentTable/Spirit[@ItemID='" + msg.SpiritID + "']");
            uint uCell = kRole == null ? 0 : FreeSpiritCell(kRole, PAGE_SPIRIT, SpiritBagCells(kRole));
            if (kRow == null || uCell == 0 || Value(kRole, "fragment") < UInt(kRow, "ConsumeFragment"))
            {
                Console.Error.WriteLine("GameServer game: no spirit " + msg.SpiritID + " for fragments");
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(SetValue(kRole, "fragment", Value(kRole, "fragment") - UInt(kRow, "ConsumeFragment")));
            BagItem kSpirit = new BagItem();
            kSpirit.m_uItemId = msg.SpiritID;
            kSpirit.m_uGuid = SPIRIT_GUID_BASE + m_kServer.NewGuid();
            kSpirit.m_uPage = PAGE_SPIRIT;
            kSpirit.m_kAttributes["itemindex"] = uCell;
            kSpirit.m_kAttributes["level"] = 1u;
            kSpirit.m_kAttributes["itemexp"] = 0u;
            kSpirit.m_kAttributes["itemlockstate"] = false;
            kSpirit.m_kAttributes["spiritindex"] = 0u;
            kRole.m_aBag.Add(kSpirit);
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kSpirit));
            SendSync(s, aChanged, aItems);
        }

        /// <summary>A summon at altar uType (lit, the cache not full, the money there): the new spirit in the cache, or null.</summary>
        private BagItem Summon(Role kRole, uint uType)
        {
            XmlElement kAltar = SpiritRow("ArriveSpiritConsumeTable/Messager[@Type='" + uType + "']");
            uint uLit = Value(kRole, "spibutton");
            uint uCell = FreeSpiritCell(kRole, PAGE_SPIRIT_CACHE, SPIRIT_CACHE_CELLS);
            if (kAltar == null || (uType > 1 && (uLit & (1u << (int)(uType - 2))) == 0) || uCell == 0 || kRole.m_uMoney < UInt(kAltar, "ConsumeMoney"))
            {
                return null;
            }
            kRole.m_uMoney -= UInt(kAltar, "ConsumeMoney");
            uint uRoll = m_uSpiritRolls++;
            if (uType > 1)
            {
                uLit &= ~(1u << (int)(uType - 2));
            }
            if (uType < SPIRIT_ALTARS && uRoll % 2 == 0)
            {
                uLit |= 1u << (int)(uType - 1);
            }
            SetValue(kRole, "spibutton", uLit);
            BagItem kSpirit = new BagItem();
            kSpirit.m_uItemId = SPIRIT_DRAWS[(uRoll + uType - 1) % SPIRIT_DRAWS.Length];
            kSpirit.m_uGuid = SPIRIT_GUID_BASE + m_kServer.NewGuid();
            kSpirit.m_uPage = PAGE_SPIRIT_CACHE;
            kSpirit.m_kAttributes["itemindex"] = uCell;
            kSpirit.m_kAttributes["level"] = 1u;
            kSpirit.m_kAttributes["itemexp"] = 0u;
            kSpirit.m_kAttributes["itemlockstate"] = false;
            kSpirit.m_kAttributes["spiritindex"] = 0u;
            kRole.m_aBag.Add(kSpirit);
            return kSpirit;
        }

        /// <summary>The highest altar lit (1 when only the first is).</summary>
        private static uint HighestAltar(uint uLit)
        {
            uint uType = 1;
            for (uint i = 2; i <= SPIRIT_ALTARS; i++)
            {
                uType = (uLit & (1u << (int)(i - 2))) != 0 ? i : uType;
            }
            return uType;
        }

        private static List<KeyValuePair<string, object>> SummonValues(Role kRole)
        {
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            aChanged.Add(new KeyValuePair<string, object>("spibutton", Value(kRole, "spibutton")));
            return aChanged;
        }

        /// <summary>The cache's spirits take the cells 1, 2 ... in their order (UIYuanLing moves them up so).</summary>
        private static void CloseUpCache(Role kRole, List<KeyValuePair<byte, BagItem>> aItems)
        {
            List<BagItem> aLeft = kRole.m_aBag.FindAll(kHas => kHas.m_uPage == PAGE_SPIRIT_CACHE);
            aLeft.Sort((kA, kB) => SpiritCell(kA, "itemindex").CompareTo(SpiritCell(kB, "itemindex")));
            for (int i = 0; i < aLeft.Count; i++)
            {
                if (SpiritCell(aLeft[i], "itemindex") != (uint)(i + 1))
                {
                    aLeft[i].m_kAttributes["itemindex"] = (uint)(i + 1);
                    aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, aLeft[i]));
                }
            }
        }

        /// <summary>A spirit of the cache clicked: a white one is sold, a fragment counted, any other goes to the spirit bag.</summary>
        private void C2S_SingleClick_Spirit_Request(Session s, C2S_SingleClick_Spirit_Request msg)
        {
            Role kRole = s.m_kRole;
            BagItem kSpirit = FindItem(s, msg.uSpiritGuid);
            if (kSpirit == null || kSpirit.m_uPage != PAGE_SPIRIT_CACHE)
            {
                Console.Error.WriteLine("GameServer game: no spirit " + msg.uSpiritGuid + " to pick");
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            int nColor = (int)ItemValue(kSpirit.m_uItemId, "itemcolor");
            if (nColor == SPIRIT_WHITE || nColor == SPIRIT_FRAGMENT)
            {
                kRole.m_aBag.Remove(kSpirit);
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_DELETE, kSpirit));
                if (nColor == SPIRIT_WHITE)
                {
                    kRole.m_uMoney += ItemValue(kSpirit.m_uItemId, "itemprice");
                    aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
                }
                else
                {
                    aChanged.Add(SetValue(kRole, "fragment", Value(kRole, "fragment") + 1));
                }
            }
            else
            {
                uint uCell = FreeSpiritCell(kRole, PAGE_SPIRIT, SpiritBagCells(kRole));
                if (uCell == 0)
                {
                    Console.Error.WriteLine("GameServer game: the spirit bag is full");
                    return;
                }
                kSpirit.m_uPage = PAGE_SPIRIT;
                kSpirit.m_kAttributes["itemindex"] = uCell;
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kSpirit));
            }
            SendSync(s, aChanged, aItems);
        }

        /// <summary>Locks an unlocked spirit, unlocks a locked one.</summary>
        private void C2S_Change_LockState_Request(Session s, C2S_Change_LockState_Request msg)
        {
            BagItem kSpirit = FindItem(s, msg.uSpiritGuid);
            if (kSpirit == null || !kSpirit.m_kAttributes.ContainsKey("itemlockstate"))
            {
                Console.Error.WriteLine("GameServer game: no spirit " + msg.uSpiritGuid + " to lock");
                return;
            }
            kSpirit.m_kAttributes["itemlockstate"] = !SpiritLocked(kSpirit);
            SendSpiritSync(s, PlayerValue.ITEM_CHANGED, kSpirit);
        }

        /// <summary>A spirit of the bag to a free open slot of an equip bar where no spirit of its kind is.</summary>
        private void C2S_Equipment_Spirit_Request(Session s, C2S_Equipment_Spirit_Request msg)
        {
            Role kRole = s.m_kRole;
            BagItem kSpirit = FindItem(s, msg.uSpiritGuid);
            uint uPage = msg.uEquipmentType < SPIRIT_EQUIP_PAGES.Length ? SPIRIT_EQUIP_PAGES[msg.uEquipmentType] : 0;
            uint uSlots = kRole == null ? 0 : kRole.m_uLevel / 10;   // UIYuanLing: a slot each ten levels
            if (kSpirit == null || kSpirit.m_uPage != PAGE_SPIRIT || uPage == 0 || SpiritLocked(kSpirit)
                || Array.IndexOf(SPIRIT_THINGS, (int)ItemValue(kSpirit.m_uItemId, "itemcolor")) >= 0
                || msg.uSpiritIndex == 0 || msg.uSpiritIndex > uSlots
                || kRole.m_aBag.Exists(kWorn => kWorn.m_uPage == uPage && (SpiritCell(kWorn, "spiritindex") == msg.uSpiritIndex
                    || ItemValue(kWorn.m_uItemId, "itemsubtype") == ItemValue(kSpirit.m_uItemId, "itemsubtype"))))
            {
                Console.Error.WriteLine("GameServer game: spirit " + msg.uSpiritGuid + " not equipped at " + msg.uSpiritIndex);
                return;
            }
            kSpirit.m_uPage = uPage;
            kSpirit.m_kAttributes["itemindex"] = 0u;
            kSpirit.m_kAttributes["spiritindex"] = msg.uSpiritIndex;
            SendSpiritSync(s, PlayerValue.ITEM_CHANGED, kSpirit);
        }

        /// <summary>An equipped spirit back to the bag: to the cell asked for when it is free, else the first free one.</summary>
        private void C2S_TearDown_Spirit_Request(Session s, C2S_TearDown_Spirit_Request msg)
        {
            Role kRole = s.m_kRole;
            BagItem kSpirit = FindItem(s, msg.uSpiritGuid);
            if (kSpirit == null || Array.IndexOf(SPIRIT_EQUIP_PAGES, kSpirit.m_uPage) <= 0)
            {
                Console.Error.WriteLine("GameServer game: spirit " + msg.uSpiritGuid + " is not equipped");
                return;
            }
            uint uCell = msg.uSpiritIndex;
            if (uCell == 0 || uCell > SpiritBagCells(kRole) || kRole.m_aBag.Exists(kHas => kHas.m_uPage == PAGE_SPIRIT && SpiritCell(kHas, "itemindex") == uCell))
            {
                uCell = FreeSpiritCell(kRole, PAGE_SPIRIT, SpiritBagCells(kRole));
            }
            if (uCell == 0)
            {
                Console.Error.WriteLine("GameServer game: the spirit bag is full");
                return;
            }
            kSpirit.m_uPage = PAGE_SPIRIT;
            kSpirit.m_kAttributes["itemindex"] = uCell;
            kSpirit.m_kAttributes["spiritindex"] = 0u;
            SendSpiritSync(s, PlayerValue.ITEM_CHANGED, kSpirit);
        }

        /// <summary>The first spirit takes the second's experience and the devour bonus of its colour; the second is gone.</summary>
        private void C2S_Devour_Request(Session s, C2S_Devour_Request msg)
        {
            BagItem kKeeper = FindItem(s, msg.uSpiritGuid1);
            BagItem kEaten = FindItem(s, msg.uSpiritGuid2);
            if (kKeeper == null || kEaten == null || kKeeper == kEaten || SpiritLocked(kKeeper) || SpiritLocked(kEaten)
                || !kKeeper.m_kAttributes.ContainsKey("itemexp") || !kEaten.m_kAttributes.ContainsKey("itemexp"))
            {
                Console.Error.WriteLine("GameServer game: spirit " + msg.uSpiritGuid1 + " does not devour " + msg.uSpiritGuid2);
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            Devour(s.m_kRole, kKeeper, kEaten, aItems);
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        /// <summary>Each unlocked spirit of the bag is devoured by the best unlocked one that can be worn.</summary>
        private void C2S_OneKey_Fuse_Request(Session s, C2S_OneKey_Fuse_Request msg)
        {
            Role kRole = s.m_kRole;
            List<BagItem> aFree = kRole == null ? new List<BagItem>()
                : kRole.m_aBag.FindAll(kHas => kHas.m_uPage == PAGE_SPIRIT && !SpiritLocked(kHas));
            BagItem kKeeper = null;
            foreach (BagItem kSpirit in aFree)
            {
                if (Array.IndexOf(SPIRIT_THINGS, (int)ItemValue(kSpirit.m_uItemId, "itemcolor")) < 0
                    && (kKeeper == null || SpiritRank(kSpirit) > SpiritRank(kKeeper)))
                {
                    kKeeper = kSpirit;
                }
            }
            if (kKeeper == null || aFree.Count < 2)
            {
                Console.Error.WriteLine("GameServer game: nothing to fuse");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (BagItem kEaten in aFree)
            {
                if (kEaten != kKeeper)
                {
                    Devour(kRole, kKeeper, kEaten, aItems);
                }
            }
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        /// <summary>Opens the spirit bag up to a cell, for the silver of each cell past the free ones (gold first).</summary>
        private void C2S_ExpandKitbag(Session s, C2S_ExpandKitbag msg)
        {
            Role kRole = s.m_kRole;
            uint uOpen = kRole == null ? 0 : SpiritBagCells(kRole);
            uint uCost = 0;
            for (uint i = uOpen + 1; i <= msg.Position; i++)
            {
                uCost += (i - SPIRIT_BAG_FREE_CELLS) * 2;
            }
            if (kRole == null || msg.KitbagID != PAGE_SPIRIT || msg.Position <= uOpen || msg.Position > SPIRIT_BAG_CELLS
                || RoleGold(kRole) + kRole.m_uSilver < uCost)
            {
                Console.Error.WriteLine("GameServer game: bag " + msg.KitbagID + " not opened to " + msg.Position);
                return;
            }
            PayGold(kRole, uCost);
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
            aChanged.Add(new KeyValuePair<string, object>("gold", RoleGold(kRole)));
            aChanged.Add(SetValue(kRole, "spicellcount", msg.Position));
            SendSync(s, aChanged, new List<KeyValuePair<byte, BagItem>>());
        }

        /// <summary>The keeper's experience grows by the eaten one's and its colour's bonus; its level follows SpiritUpgradeTable.</summary>
        private void Devour(Role kRole, BagItem kKeeper, BagItem kEaten, List<KeyValuePair<byte, BagItem>> aItems)
        {
            XmlElement kBonus = SpiritRow("DevourAddExpTable/Spirit[@Color='" + ItemValue(kEaten.m_uItemId, "itemcolor") + "']");
            uint uExp = SpiritCell(kKeeper, "itemexp") + SpiritCell(kEaten, "itemexp") + (kBonus == null ? 0 : UInt(kBonus, "AddExp"));
            uint uLevel = 1;
            XmlNodeList aLevels = SpiritTable().DocumentElement.SelectNodes("SpiritUpgradeTable/Spirit[@Color='" + ItemValue(kKeeper.m_uItemId, "itemcolor") + "']/*");
            foreach (XmlNode kLevel in aLevels)
            {
                if (uExp >= UInt((XmlElement)kLevel, "UpgradeNeedExp"))
                {
                    uLevel = Math.Max(uLevel, Math.Min(UInt((XmlElement)kLevel, "Value") + 1, UInt((XmlElement)aLevels[aLevels.Count - 1], "Value")));
                }
            }
            kKeeper.m_kAttributes["itemexp"] = uExp;
            kKeeper.m_kAttributes["level"] = uLevel;
            kRole.m_aBag.Remove(kEaten);
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_DELETE, kEaten));
            aItems.RemoveAll(kPair => kPair.Value == kKeeper);
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kKeeper));
        }

        /// <summary>Colour, then level, then experience, as one number to compare.</summary>
        private ulong SpiritRank(BagItem kSpirit)
        {
            return ((ulong)ItemValue(kSpirit.m_uItemId, "itemcolor") << 48) + ((ulong)SpiritCell(kSpirit, "level") << 32) + SpiritCell(kSpirit, "itemexp");
        }

        /// <summary>The first cell 1..uCells of the page no item holds (0: none).</summary>
        private static uint FreeSpiritCell(Role kRole, uint uPage, uint uCells)
        {
            for (uint uCell = 1; uCell <= uCells; uCell++)
            {
                if (!kRole.m_aBag.Exists(kHas => kHas.m_uPage == uPage && SpiritCell(kHas, "itemindex") == uCell))
                {
                    return uCell;
                }
            }
            return 0;
        }

        private static uint SpiritBagCells(Role kRole)
        {
            return kRole.m_kValues.ContainsKey("spicellcount") ? Value(kRole, "spicellcount") : SPIRIT_BAG_FREE_CELLS;
        }

        private static uint SpiritCell(BagItem kItem, string sName)
        {
            object kValue;
            return kItem.m_kAttributes.TryGetValue(sName, out kValue) ? Convert.ToUInt32(kValue, CultureInfo.InvariantCulture) : 0;
        }

        private static bool SpiritLocked(BagItem kItem)
        {
            object kValue;
            return kItem.m_kAttributes.TryGetValue("itemlockstate", out kValue) && Convert.ToBoolean(kValue, CultureInfo.InvariantCulture);
        }

        private void SendSpiritSync(Session s, byte uChange, BagItem kSpirit)
        {
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(new KeyValuePair<byte, BagItem>(uChange, kSpirit));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        private XmlDocument SpiritTable()
        {
            return m_kServer.m_kData.Load(SPIRIT_TABLE);
        }

        private XmlElement SpiritRow(string sPath)
        {
            return SpiritTable().DocumentElement.SelectSingleNode(sPath) as XmlElement;
        }
    }
}
