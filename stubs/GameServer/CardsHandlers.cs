// The game server's plain stand-in: magic ghosts (MoHun) and demon cards (HuaMo).
using System;
using System.Collections.Generic;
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
