// The game server's plain stand-in: magic ghosts (MoHun) and demon cards (HuaMo).
using System;
using System.Collections.Generic;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Magic ghosts live on the magic ghost page (3); the worn one on the equipment page (8). Every change goes back
    /// as S2C_SyncPlayerInfo, as the client's care events wait for it.
    /// </summary>
    internal partial class ChannelServer
    {
        private const uint PAGE_MAGIC_GHOST = 3;            // KitBagePageDefine.MOHUN_KITBAG
        private const uint PAGE_EQUIP = 8;                  // KitBagePageDefine.EQUIP_KITBAG
        private const uint ITEM_TYPE_MAGIC_GHOST = 17;      // ItemSort.ITEM_MAGICGHOST

        private static readonly uint[] FIRST_MAGIC_GHOSTS = { 170100001, 170100002 };

        /// <summary>A new role's start values: two magic ghosts on their page (after its welcome mails).</summary>
        private void GiveFirstMagicGhosts(Role kRole)
        {
            foreach (uint uItemId in FIRST_MAGIC_GHOSTS)
            {
                BagItem kItem = new BagItem();
                kItem.m_uItemId = uItemId;
                kItem.m_uGuid = m_kServer.NewGuid();
                kItem.m_uPage = PAGE_MAGIC_GHOST;
                kRole.m_aBag.Add(kItem);
            }
        }

        /// <summary>Wears the magic ghost; the one worn before goes back to the magic ghost page.</summary>
        private void C2S_Equipment_Magic_Request(Session s, C2S_Equipment_Magic_Request msg)
        {
            BagItem kItem = FindItem(s, msg.uMagicGuid);
            if (kItem == null || ItemValue(kItem.m_uItemId, "itemtype") != ITEM_TYPE_MAGIC_GHOST || kItem.m_uPage != PAGE_MAGIC_GHOST)
            {
                Console.Error.WriteLine("GameServer game: no magic ghost " + msg.uMagicGuid + " to wear");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            BagItem kWorn = WornMagicGhost(s.m_kRole);
            if (kWorn != null)
            {
                kWorn.m_uPage = PAGE_MAGIC_GHOST;
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kWorn));
            }
            kItem.m_uPage = PAGE_EQUIP;
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kItem));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        /// <summary>Takes off the worn magic ghost.</summary>
        private void C2S_TearDown_Magic_Request(Session s, C2S_TearDown_Magic_Request msg)
        {
            BagItem kWorn = s.m_kRole == null ? null : WornMagicGhost(s.m_kRole);
            if (kWorn == null)
            {
                return;
            }
            kWorn.m_uPage = PAGE_MAGIC_GHOST;
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kWorn));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        private const uint MAGIC_GHOST_COWRY = 170200001;   // the soul stone (MagicGhostTables' quality decomposeItem)
        private const float MAGIC_GHOST_QUALITY_ADD = 1f;   // MagicGhostTables' quality addValue
        private const float MAGIC_GHOST_QUALITY_EXP = 10f;  // quality 1's expValue: reaching it is quality 2

        /// <summary>Raises a magic ghost's quality value by one soul stone.</summary>
        private void C2S_Promote_Magic_Request(Session s, C2S_Promote_Magic_Request msg)
        {
            BagItem kGhost = FindItem(s, msg.uMagicGuid);
            BagItem kStone = s.m_kRole == null ? null : s.m_kRole.m_aBag.Find(kItem => kItem.m_uItemId == MAGIC_GHOST_COWRY);
            if (kGhost == null || ItemValue(kGhost.m_uItemId, "itemtype") != ITEM_TYPE_MAGIC_GHOST || kStone == null)
            {
                Console.Error.WriteLine("GameServer game: no magic ghost " + msg.uMagicGuid + " or no soul stone to raise its quality");
                return;
            }
            object oExp;
            float fExp = (kGhost.m_kAttributes.TryGetValue("mgqualityexp", out oExp) ? Convert.ToSingle(oExp) : ItemValue(kGhost.m_uItemId, "mgqualityexp")) + MAGIC_GHOST_QUALITY_ADD;
            kGhost.m_kAttributes["mgqualityexp"] = fExp;
            kGhost.m_kAttributes["mgquality"] = fExp >= MAGIC_GHOST_QUALITY_EXP ? 2u : 1u;
            S2C_Promote_Magic_Respond kRespond = new S2C_Promote_Magic_Respond();
            kRespond.bSuccess = true;
            s.Send(kRespond);
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(s.m_kRole, kStone));
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kGhost));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        private const string MAGIC_GHOST_TABLE = "DataTable/GameLogic/Global/MagicGhostTables.zwres";
        private const uint PAGE_MAGIC_GHOST_FRAGMENT = 12;  // KitBagePageDefine.MOCHONG_PART_KITBAG
        private const uint MAGIC_GHOST_OPEN_LEVEL = 12;     // SystemOpenLevelTable: FengMo
        private const uint MAGIC_GHOST_FRAGMENTS_PER_WIN = 2;

        /// <summary>
        /// A won dungeon that MagicGhostTables' MagicFragmentTable names as a fragment's DungeonID (where the craft page's
        /// "not enough fragments" alert sends the player) gives two of each such fragment, once the role has the magic ghosts open.
        /// </summary>
        private void MagicGhostFragmentsWon(Session s, S2C_DungeonFinsh kFinish)
        {
            Role kRole = s.m_kRole;
            if (kRole == null || s.m_kWorld == null || kRole.m_uLevel < MAGIC_GHOST_OPEN_LEVEL)
            {
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (XmlElement kRow in m_kServer.m_kData.Load(MAGIC_GHOST_TABLE).SelectNodes("//MagicFragmentTable/Magic[@DungeonID='" + s.m_kWorld.m_uId + "']"))
            {
                ItemInfo kFragments = new ItemInfo();
                kFragments.ID = UInt(kRow, "FragmentID");
                kFragments.Count = MAGIC_GHOST_FRAGMENTS_PER_WIN;
                kFinish.itemlist.Add(kFragments);
                aItems.Add(AddToStack(kRole, kFragments.ID, kFragments.Count, PAGE_MAGIC_GHOST_FRAGMENT));
            }
            if (aItems.Count > 0)
            {
                SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
            }
        }

        /// <summary>A magic ghost built from its fragments (MagicFragmentTable's ConsumeCount of its FragmentID) onto the magic ghost page.</summary>
        private void C2S_BuildMagic_Request(Session s, C2S_BuildMagic_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kRow = m_kServer.m_kData.Load(MAGIC_GHOST_TABLE).SelectSingleNode("//MagicFragmentTable/Magic[@Id='" + msg.MagicItemID + "']") as XmlElement;
            uint uFragment = kRow == null ? 0 : UInt(kRow, "FragmentID");
            BagItem kFragments = kRole == null ? null : kRole.m_aBag.Find(kItem => kItem.m_uItemId == uFragment && kItem.m_uPage == PAGE_MAGIC_GHOST_FRAGMENT);
            if (kFragments == null || kFragments.m_uCount < UInt(kRow, "ConsumeCount"))
            {
                Console.Error.WriteLine("GameServer game: magic ghost " + msg.MagicItemID + " is not built");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            kFragments.m_uCount -= UInt(kRow, "ConsumeCount") - 1;
            aItems.Add(TakeOne(kRole, kFragments));
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, NewItem(kRole, msg.MagicItemID, 1, PAGE_MAGIC_GHOST)));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        /// <summary>
        /// A magic ghost fed with fragments (one per guid listed): each gives its colour's DropExp (MagicFragmentDropExpTable)
        /// for its ConsumeMoney; the ghost rises each level whose mgLevels exp the experience reaches.
        /// </summary>
        private void C2S_Upgrade_Magic_Request(Session s, C2S_Upgrade_Magic_Request msg)
        {
            Role kRole = s.m_kRole;
            BagItem kGhost = FindItem(s, msg.uTargetMagicGuid);
            XmlDocument kTable = m_kServer.m_kData.Load(MAGIC_GHOST_TABLE);
            uint uExp = 0;
            uint uMoney = 0;
            Dictionary<BagItem, uint> kEaten = new Dictionary<BagItem, uint>();
            foreach (ulong uGuid in msg.uMagicGuid)
            {
                BagItem kFragment = FindItem(s, uGuid);
                XmlElement kDrop = kFragment == null ? null : kTable.SelectSingleNode("//MagicFragmentDropExpTable/MagicFragment[@Color='" + ItemValue(kFragment.m_uItemId, "itemcolor") + "']") as XmlElement;
                uint uEaten = 0;
                if (kDrop == null || kFragment.m_uPage != PAGE_MAGIC_GHOST_FRAGMENT || (kEaten.TryGetValue(kFragment, out uEaten) && uEaten >= kFragment.m_uCount))
                {
                    kGhost = null;
                    break;
                }
                kEaten[kFragment] = uEaten + 1;
                uExp += UInt(kDrop, "DropExp");
                uMoney += UInt(kDrop, "ConsumeMoney");
            }
            if (kGhost == null || ItemValue(kGhost.m_uItemId, "itemtype") != ITEM_TYPE_MAGIC_GHOST || kEaten.Count == 0 || kRole.m_uMoney < uMoney)
            {
                Console.Error.WriteLine("GameServer game: magic ghost " + msg.uTargetMagicGuid + " is not levelled up");
                return;
            }
            object oValue;
            uint uLevel = kGhost.m_kAttributes.TryGetValue("level", out oValue) ? Convert.ToUInt32(oValue) : ItemValue(kGhost.m_uItemId, "level");
            uExp += kGhost.m_kAttributes.TryGetValue("itemexp", out oValue) ? Convert.ToUInt32(oValue) : ItemValue(kGhost.m_uItemId, "itemexp");
            XmlElement kLevel;
            while ((kLevel = kTable.SelectSingleNode("//mgLevels/property[@level='" + uLevel + "']") as XmlElement) != null
                && kTable.SelectSingleNode("//mgLevels/property[@level='" + (uLevel + 1) + "']") != null && uExp >= UInt(kLevel, "exp"))
            {
                uExp -= UInt(kLevel, "exp");
                uLevel++;
            }
            kGhost.m_kAttributes["level"] = uLevel;
            kGhost.m_kAttributes["itemexp"] = uExp;
            kRole.m_uMoney -= uMoney;
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (KeyValuePair<BagItem, uint> kPair in kEaten)
            {
                kPair.Key.m_uCount -= kPair.Value - 1;
                aItems.Add(TakeOne(kRole, kPair.Key));
            }
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kGhost));
            SendSync(s, new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("money", kRole.m_uMoney) }, aItems);
        }

        /// <summary>
        /// A magic ghost decomposed (MagicGhostDecompose sells it): its level's dropmoney and a soul stone of its quality
        /// (MagicGhostTables, as UIMoHunBeiBao's tip reads them) into the common bag.
        /// </summary>
        private void DecomposeMagicGhost(Session s, BagItem kGhost)
        {
            Role kRole = s.m_kRole;
            XmlDocument kTable = m_kServer.m_kData.Load(MAGIC_GHOST_TABLE);
            object oValue;
            uint uLevel = kGhost.m_kAttributes.TryGetValue("level", out oValue) ? Convert.ToUInt32(oValue) : ItemValue(kGhost.m_uItemId, "level");
            XmlElement kLevel = kTable == null ? null : kTable.SelectSingleNode("//mgLevels/property[@level='" + uLevel + "']") as XmlElement;
            // MagicGhostTables.GetQualityID: the first quality whose expValue is above the ghost's (6, the top: not below)
            int nExp = (int)Math.Floor(ItemFloat(kGhost, "mgqualityexp") + 0.05f);
            XmlElement kQuality = null;
            if (kTable != null)
            {
                foreach (XmlElement kRow in kTable.SelectNodes("//mgqualitys/quality"))
                {
                    int nTop = (int)UInt(kRow, "expValue");
                    if (kQuality == null && (UInt(kRow, "id") == 6 ? nExp <= nTop : nExp < nTop))
                    {
                        kQuality = kRow;
                    }
                }
                kQuality = kQuality ?? kTable.SelectSingleNode("//mgqualitys/quality[@id='1']") as XmlElement;
            }
            if (kLevel == null || kQuality == null)
            {
                Console.Error.WriteLine("GameServer game: magic ghost " + kGhost.m_uGuid + " of level " + uLevel + " is not decomposed");
                return;
            }
            kRole.m_uMoney += UInt(kLevel, "dropmoney");
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(kRole, kGhost));
            aItems.Add(AddToStack(kRole, UInt(kQuality, "decomposeItem"), 1, PAGE_BAG));
            SendSync(s, new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("money", kRole.m_uMoney) }, aItems);
        }

        private const uint DEMON_CARD = 150100001;          // the demon card a draw gives (GodTable's HuamoArrayTable)
        private const uint DEMON_FREE_DRAWS = 1;            // VIPconfig's buyIHuaMo at VIP level 0
        private const uint DEMON_DRAW_SILVER = 20;          // GodTable's HuamoRefreshConsumeSilver

        /// <summary>Draws a demon card to challenge: free while draws are left, then for silver.</summary>
        private void C2S_RefreshHuamo_Request(Session s, C2S_RefreshHuamo_Request msg)
        {
            Role kRole = s.m_kRole;
            uint uDraws = RoleValue(kRole, "mgfragmenttimes");
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            if (uDraws >= DEMON_FREE_DRAWS)
            {
                if (kRole.m_uSilver < DEMON_DRAW_SILVER)
                {
                    Console.Error.WriteLine("GameServer game: not enough silver to draw a demon card");
                    return;
                }
                kRole.m_uSilver -= DEMON_DRAW_SILVER;
                aAttributes.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
            }
            kRole.m_kValues["mgfragmenttimes"] = uDraws + 1;
            kRole.m_kValues["huamochallenge"] = DEMON_CARD;
            aAttributes.Add(new KeyValuePair<string, object>("mgfragmenttimes", uDraws + 1));
            aAttributes.Add(new KeyValuePair<string, object>("huamochallenge", DEMON_CARD));
            SendSync(s, aAttributes, new List<KeyValuePair<byte, BagItem>>());
        }

        private const uint DEMON_FRAGMENT_MAX = 5;          // GodTable's HuamoFragmentMaxCount
        private const uint DEMON_REFRESH_SILVER = 10;       // GodTable's RefreshHuamoConsumeTable

        /// <summary>One more fragment for winning the drawn demon card's challenge, for silver (or gold for the rest).</summary>
        private void C2S_RefreshHuamoFragmentCount_Request(Session s, C2S_RefreshHuamoFragmentCount_Request msg)
        {
            Role kRole = s.m_kRole;
            uint uCount = RoleValue(kRole, "huamofragmentcount");
            uint uGold = RoleValue(kRole, "gold");
            if (RoleValue(kRole, "huamochallenge") == 0 || uCount >= DEMON_FRAGMENT_MAX || kRole.m_uSilver + uGold < DEMON_REFRESH_SILVER)
            {
                Console.Error.WriteLine("GameServer game: the demon card's fragment count is not refreshed");
                return;
            }
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            uint uFromSilver = Math.Min(kRole.m_uSilver, DEMON_REFRESH_SILVER);
            kRole.m_uSilver -= uFromSilver;
            aAttributes.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
            if (uFromSilver < DEMON_REFRESH_SILVER)
            {
                kRole.m_kValues["gold"] = uGold - (DEMON_REFRESH_SILVER - uFromSilver);
                aAttributes.Add(new KeyValuePair<string, object>("gold", kRole.m_kValues["gold"]));
            }
            kRole.m_kValues["huamofragmentcount"] = uCount + 1;
            aAttributes.Add(new KeyValuePair<string, object>("huamofragmentcount", uCount + 1));
            SendSync(s, aAttributes, new List<KeyValuePair<byte, BagItem>>());
        }

        private const uint DEMON_DUNGEON = 29001;           // GodTable's HuamoDungeonID
        private const uint DEMON_FRAGMENT = 160100001;      // GodTable's HuamoFragmentTable: the card's fragment
        private const uint DEMON_FRAGMENTS_TO_BUILD = 5;    // and the count a card is built from
        private const uint DEMON_SWEEP_SILVER = 10;         // GodTable's SweepConsumeSilverTable
        private const uint DEMON_DECOMPOSE_MONEY = 100;     // GodTable's HuamoDecomposeTable
        private const uint DEMON_DECOMPOSE_FRAGMENTS = 2;
        private const uint PAGE_DEMON = 6;                  // kitPageType.demonPage
        private const uint PAGE_DEMON_WORN = 7;             // the page DemonMgr finds the worn card on
        private const uint PAGE_DEMON_FRAGMENT = 10;        // KitBagePageDefine.HUAMO_PART_KITBAG

        /// <summary>
        /// The HuaMo challenge dungeon won (to be called by the dungeon's end before S2C_DungeonFinsh goes): the drawn card's
        /// fragments, as many as its fragment count (one at least), go to the fragment page and the finish's item list;
        /// the card is recorded as beaten (so it can be swept) and the draw is used up.
        /// </summary>
        private void DemonChallengeWon(Session s, S2C_DungeonFinsh kFinish)
        {
            MagicGhostFragmentsWon(s, kFinish);
            Role kRole = s.m_kRole;
            uint uCard = RoleValue(kRole, "huamochallenge");
            if (s.m_kWorld == null || s.m_kWorld.m_uId != DEMON_DUNGEON || uCard == 0)
            {
                return;
            }
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(DemonValue(kRole, "challengehuamorecord", uCard.ToString()));
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            uint uCount = GiveDemonFragments(kRole, aAttributes, aItems);
            ItemInfo kFragments = new ItemInfo();
            kFragments.ID = DEMON_FRAGMENT;
            kFragments.Count = uCount;
            kFinish.itemlist.Add(kFragments);
            SendSync(s, aAttributes, aItems);
        }

        /// <summary>A beaten card's fragments again without a fight, for silver.</summary>
        private void C2S_HuamoSweep_Request(Session s, C2S_HuamoSweep_Request msg)
        {
            Role kRole = s.m_kRole;
            uint uCard = RoleValue(kRole, "huamochallenge");
            object oRecord;
            if (uCard == 0 || !kRole.m_kValues.TryGetValue("challengehuamorecord", out oRecord) || Array.IndexOf(((string)oRecord).Split(','), uCard.ToString()) < 0
                || kRole.m_uSilver < DEMON_SWEEP_SILVER)
            {
                Console.Error.WriteLine("GameServer game: demon card " + uCard + " is not swept");
                return;
            }
            kRole.m_uSilver -= DEMON_SWEEP_SILVER;
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            GiveDemonFragments(kRole, aAttributes, aItems);
            SendSync(s, aAttributes, aItems);
        }

        /// <summary>A demon card built from its fragments.</summary>
        private void C2S_BuildHuamo_Request(Session s, C2S_BuildHuamo_Request msg)
        {
            Role kRole = s.m_kRole;
            BagItem kFragments = kRole == null ? null : kRole.m_aBag.Find(kItem => kItem.m_uItemId == DEMON_FRAGMENT && kItem.m_uPage == PAGE_DEMON_FRAGMENT);
            if (msg.HuamoItemID != DEMON_CARD || kFragments == null || kFragments.m_uCount < DEMON_FRAGMENTS_TO_BUILD)
            {
                Console.Error.WriteLine("GameServer game: demon card " + msg.HuamoItemID + " is not built");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            kFragments.m_uCount -= DEMON_FRAGMENTS_TO_BUILD - 1;
            aItems.Add(TakeOne(kRole, kFragments));
            BagItem kCard = new BagItem();
            kCard.m_uItemId = DEMON_CARD;
            kCard.m_uGuid = m_kServer.NewGuid();
            kCard.m_uPage = PAGE_DEMON;
            kRole.m_aBag.Add(kCard);
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kCard));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        /// <summary>Wears the demon card; the one worn before goes back to the card page.</summary>
        private void C2S_EquipmentHuamo_Request(Session s, C2S_EquipmentHuamo_Request msg)
        {
            BagItem kCard = FindItem(s, msg.HuamoGuid);
            if (kCard == null || kCard.m_uPage != PAGE_DEMON)
            {
                Console.Error.WriteLine("GameServer game: no demon card " + msg.HuamoGuid + " to wear");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            BagItem kWorn = s.m_kRole.m_aBag.Find(kItem => kItem.m_uPage == PAGE_DEMON_WORN);
            if (kWorn != null)
            {
                kWorn.m_uPage = PAGE_DEMON;
                aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kWorn));
            }
            kCard.m_uPage = PAGE_DEMON_WORN;
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kCard));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        private const uint GOD_OPEN_LEVEL = 26;             // SystemOpenLevelTable: YuanShenOpenInfo

        /// <summary>
        /// From the god system's level on the game reads the worn demon card (the strengthening window's god info, the
        /// spirits' demon form, the dungeons' demon form): a role at that level that wears none wears the card the data
        /// gives first (the first draw's, DEMON_CARD), put on the worn page as the novice dungeon puts its card there
        /// (DemonStateMgr.GetPrecacheResource).
        /// </summary>
        private void WearFirstDemonCard(Role kRole)
        {
            if (kRole.m_uLevel < GOD_OPEN_LEVEL || kRole.m_aBag.Exists(kItem => kItem.m_uPage == PAGE_DEMON_WORN))
            {
                return;
            }
            BagItem kCard = new BagItem();
            kCard.m_uItemId = DEMON_CARD;
            kCard.m_uGuid = m_kServer.NewGuid();
            kCard.m_uPage = PAGE_DEMON_WORN;
            kRole.m_aBag.Add(kCard);
        }

        /// <summary>A demon card not worn, broken into money and fragments.</summary>
        private void C2S_DecomposeHuamo_Request(Session s, C2S_DecomposeHuamo_Request msg)
        {
            BagItem kCard = FindItem(s, msg.HuamoGuid);
            if (kCard == null || kCard.m_uPage != PAGE_DEMON)
            {
                Console.Error.WriteLine("GameServer game: no demon card " + msg.HuamoGuid + " to decompose");
                return;
            }
            Role kRole = s.m_kRole;
            kRole.m_uMoney += DEMON_DECOMPOSE_MONEY;
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(kRole, kCard));
            aItems.Add(AddDemonFragments(kRole, DEMON_DECOMPOSE_FRAGMENTS));
            SendSync(s, aAttributes, aItems);
        }

        private const string HUAMO_TABLE = "DataTable/GameLogic/Global/GodTable.zwres";

        /// <summary>GodTable's HuamoFragmentExchangeNeedCount fragments of one demon card for one of another card's (both in its HuamoFragmentTable).</summary>
        private void C2S_HuamoFragmentExchange_Request(Session s, C2S_HuamoFragmentExchange_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlDocument kTable = m_kServer.m_kData.Load(HUAMO_TABLE);
            uint uNeed = uint.Parse(kTable.SelectSingleNode("//HuamoFragmentExchangeNeedCount").InnerText.Trim());
            BagItem kFragments = kRole == null ? null : kRole.m_aBag.Find(kItem => kItem.m_uItemId == msg.uConsumeFragmentItemID && kItem.m_uPage == PAGE_DEMON_FRAGMENT);
            if (kFragments == null || kFragments.m_uCount < uNeed || msg.uConsumeFragmentItemID == msg.uNeedFragmentItemID
                || kTable.SelectSingleNode("//HuamoFragmentTable/Huamo[@FragmentID='" + msg.uNeedFragmentItemID + "']") == null)
            {
                Console.Error.WriteLine("GameServer game: demon fragment " + msg.uConsumeFragmentItemID + " is not exchanged");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            kFragments.m_uCount -= uNeed - 1;
            aItems.Add(TakeOne(kRole, kFragments));
            aItems.Add(AddToStack(kRole, msg.uNeedFragmentItemID, 1, PAGE_DEMON_FRAGMENT));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
        }

        /// <summary>The drawn card's fragments (its fragment count, one at least); the draw is used up. Returns the count.</summary>
        private uint GiveDemonFragments(Role kRole, List<KeyValuePair<string, object>> aAttributes, List<KeyValuePair<byte, BagItem>> aItems)
        {
            uint uCount = Math.Max(1, RoleValue(kRole, "huamofragmentcount"));
            aItems.Add(AddDemonFragments(kRole, uCount));
            aAttributes.Add(DemonValue(kRole, "huamochallenge", 0u));
            aAttributes.Add(DemonValue(kRole, "huamofragmentcount", 0u));
            return uCount;
        }

        private KeyValuePair<byte, BagItem> AddDemonFragments(Role kRole, uint uCount)
        {
            BagItem kFragments = kRole.m_aBag.Find(kItem => kItem.m_uItemId == DEMON_FRAGMENT && kItem.m_uPage == PAGE_DEMON_FRAGMENT);
            if (kFragments != null)
            {
                kFragments.m_uCount += uCount;
                return new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kFragments);
            }
            kFragments = new BagItem();
            kFragments.m_uItemId = DEMON_FRAGMENT;
            kFragments.m_uGuid = m_kServer.NewGuid();
            kFragments.m_uCount = uCount;
            kFragments.m_uPage = PAGE_DEMON_FRAGMENT;
            kRole.m_aBag.Add(kFragments);
            return new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kFragments);
        }

        private static KeyValuePair<string, object> DemonValue(Role kRole, string sName, object kValue)
        {
            kRole.m_kValues[sName] = kValue;
            return new KeyValuePair<string, object>(sName, kValue);
        }

        private static uint RoleValue(Role kRole, string sName)
        {
            object oValue;
            return kRole.m_kValues.TryGetValue(sName, out oValue) ? Convert.ToUInt32(oValue) : 0;
        }

        private BagItem WornMagicGhost(Role kRole)
        {
            return kRole.m_aBag.Find(kItem => kItem.m_uPage == PAGE_EQUIP && ItemValue(kItem.m_uItemId, "itemtype") == ITEM_TYPE_MAGIC_GHOST);
        }
    }
}
