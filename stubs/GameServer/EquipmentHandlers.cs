// The game server's plain stand-in: equipment (strengthen, one-key strengthen, baptize holes, baptize, refine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Strengthening a worn item costs the money StrengthenConsume.zwres names for its type and next level (at most the
    /// role's level) and adds a tenth of its template's value to each of its attributes; the baptize holes hold
    /// "attribute,value,quality,lock" (lock 0 locked, 1 open; EquipmentBaptizeTable.zwres gives the attributes, their
    /// maxima and the costs). Every change goes back as S2C_SyncPlayerInfo.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string STRENGTHEN_TABLE = "DataTable/GameLogic/Global/StrengthenConsume.zwres";
        private const string BAPTIZE_TABLE = "DataTable/GameLogic/Global/EquipmentBaptizeTable.zwres";
        private const uint HOLE_TWO_MONEY = 50000;          // UIQiangHua.ACTIVE_MONEY_COST
        private const uint HOLE_THREE_GOLD = 20;            // UIQiangHua.ACTIVE_GOLD_COST (gold, then silver)
        private static readonly string[] EQUIP_ATTRIBUTES = { "hpmax", "phyatk", "phydef", "magatk", "magdef", "peeratk", "peerdef" };

        private uint m_uBaptizeRolls;                       // each roll takes the next attribute and value

        private void C2S_StrengthenEquipment(Session s, C2S_StrengthenEquipment msg)
        {
            BagItem kItem = FindItem(s, msg.Guid);
            if (kItem == null || !Strengthen(s.m_kRole, kItem))
            {
                Console.Error.WriteLine("GameServer game: strengthening refused");
                return;
            }
            s.Send("vallerel.S2C_Streng_Equipment_Success", new byte[0]);
            SendEquipmentSync(s, kItem, "money");
        }

        /// <summary>Level after level while the money lasts and the role's level allows.</summary>
        private void C2S_Onekey_StrengthenEquipment(Session s, C2S_Onekey_StrengthenEquipment msg)
        {
            BagItem kItem = FindItem(s, msg.EquipmentGuid);
            if (kItem == null || !Strengthen(s.m_kRole, kItem))
            {
                Console.Error.WriteLine("GameServer game: one-key strengthening refused");
                return;
            }
            while (Strengthen(s.m_kRole, kItem))
            {
            }
            s.Send("vallerel.S2C_Onekey_StrengthenEquipment_Success", new byte[0]);
            SendEquipmentSync(s, kItem, "money");
        }

        private bool Strengthen(Role kRole, BagItem kItem)
        {
            int nLevel = ItemInt(kItem, "itemstrenlv") + 1;
            uint uCost = StrengthenCost(ItemValue(kItem.m_uItemId, "itemsubtype"), (uint)nLevel);
            if (kItem.m_uPage != PAGE_WORN || nLevel > kRole.m_uLevel || uCost == 0 || kRole.m_uMoney < uCost)
            {
                return false;
            }
            kRole.m_uMoney -= uCost;
            SetStrengthenLevel(kItem, nLevel);
            return true;
        }

        /// <summary>The strengthen level and the values it gives: a tenth of the template's value more for each level.</summary>
        private void SetStrengthenLevel(BagItem kItem, int nLevel)
        {
            kItem.m_kAttributes["itemstrenlv"] = nLevel;
            foreach (string sName in EQUIP_ATTRIBUTES)
            {
                uint uBase = ItemValue(kItem.m_uItemId, sName);
                if (uBase != 0)
                {
                    kItem.m_kAttributes[sName] = uBase + uBase * nLevel / 10f;
                }
            }
        }

        /// <summary>Hole 1 is free, hole 2 costs money, hole 3 gold (or silver); it opens with a rolled attribute.</summary>
        private void C2S_ActivedBaptizeHole(Session s, C2S_ActivedBaptizeHole msg)
        {
            BagItem kItem = FindItem(s, msg.item_id);
            Role kRole = s.m_kRole;
            string sHole = "baptizehole" + msg.hole_num;
            uint uGold = RoleGold(kRole);
            if (kItem == null || msg.hole_num < 1 || msg.hole_num > 3 || kItem.m_kAttributes.ContainsKey(sHole)
                || (msg.hole_num == 2 && kRole.m_uMoney < HOLE_TWO_MONEY) || (msg.hole_num == 3 && uGold + kRole.m_uSilver < HOLE_THREE_GOLD))
            {
                Console.Error.WriteLine("GameServer game: baptize hole " + msg.hole_num + " not opened");
                return;
            }
            if (msg.hole_num == 2)
            {
                kRole.m_uMoney -= HOLE_TWO_MONEY;
            }
            if (msg.hole_num == 3)
            {
                PayGold(kRole, HOLE_THREE_GOLD);
            }
            kItem.m_kAttributes[sHole] = RollHole(kItem, 1);
            SendEquipmentSync(s, kItem, "money", "silver", "gold");
        }

        /// <summary>The open holes roll again; the cost grows with the locked holes.</summary>
        private void C2S_ItemBaptize(Session s, C2S_ItemBaptize msg)
        {
            BagItem kItem = FindItem(s, msg.item_id);
            XmlElement kCosts = kItem == null ? null : BaptizeLevel(kItem);
            int nLocked = 0;
            int nOpen = 0;
            for (int i = 1; kCosts != null && i <= 3; i++)
            {
                string[] aHole = Hole(kItem, i);
                nLocked += aHole != null && aHole[3] == "0" ? 1 : 0;
                nOpen += aHole != null && aHole[3] == "1" ? 1 : 0;
            }
            string sCost = nLocked == 0 ? "BaptizeConsumeMoney" : nLocked == 1 ? "BaptizeOneLockHoleConsumeMoney" : "BaptizeTwoLockHoleConsumeMoney";
            uint uCost = kCosts == null ? 0 : ParseTableUInt(kCosts[sCost]);
            if (kCosts == null || nOpen == 0 || s.m_kRole.m_uMoney < uCost)
            {
                Console.Error.WriteLine("GameServer game: baptize refused");
                return;
            }
            s.m_kRole.m_uMoney -= uCost;
            for (int i = 1; i <= 3; i++)
            {
                string[] aHole = Hole(kItem, i);
                if (aHole != null && aHole[3] == "1")
                {
                    kItem.m_kAttributes["baptizehole" + i] = RollHole(kItem, 1);
                }
            }
            SendEquipmentSync(s, kItem, "money");
        }

        /// <summary>lock_state as the window sends it: 0 locks the hole, 1 opens it.</summary>
        private void C2S_SetBaptizeLockState(Session s, C2S_SetBaptizeLockState msg)
        {
            BagItem kItem = FindItem(s, msg.item_id);
            string[] aHole = kItem == null ? null : Hole(kItem, (int)msg.hole_num);
            if (aHole == null)
            {
                return;
            }
            aHole[3] = ((int)msg.lock_state).ToString(CultureInfo.InvariantCulture);
            kItem.m_kAttributes["baptizehole" + msg.hole_num] = string.Join(",", aHole);
            SendEquipmentSync(s, kItem);
        }

        /// <summary>A hole's value rises by a fifth of its maximum (at most to it), for silver (gold first).</summary>
        private void C2S_ItemRefine(Session s, C2S_ItemRefine msg)
        {
            BagItem kItem = FindItem(s, msg.item_id);
            XmlElement kLevel = kItem == null ? null : BaptizeLevel(kItem);
            string[] aHole = kLevel == null ? null : Hole(kItem, (int)msg.refine_position);
            uint uCost = kLevel == null ? 0 : ParseTableUInt(kLevel["RefineConsumeSilver"]);
            S2C_ItemRefine_Respond kResult = new S2C_ItemRefine_Respond();
            uint uMax = aHole == null ? 0 : BaptizeMax(kLevel, aHole[0]);
            uint uValue = aHole == null ? 0 : uint.Parse(aHole[1], CultureInfo.InvariantCulture);
            if (aHole == null || uValue >= uMax || RoleGold(s.m_kRole) + s.m_kRole.m_uSilver < uCost)
            {
                s.Send(kResult);
                return;
            }
            PayGold(s.m_kRole, uCost);
            aHole[1] = Math.Min(uMax, uValue + Math.Max(1, uMax / 5)).ToString(CultureInfo.InvariantCulture);
            kItem.m_kAttributes["baptizehole" + msg.refine_position] = string.Join(",", aHole);
            kResult.bSuccess = true;
            s.Send(kResult);
            SendEquipmentSync(s, kItem, "silver", "gold");
        }

        /// <summary>The next attribute of the table's list and a value of a quarter to all of its maximum.</summary>
        private string RollHole(BagItem kItem, int nLock)
        {
            XmlElement kLevel = BaptizeLevel(kItem);
            List<XmlElement> aAttributes = new List<XmlElement>();
            foreach (XmlNode kNode in ElementsOf(kLevel))
            {
                if (kNode.Name == "Attribute")
                {
                    aAttributes.Add((XmlElement)kNode);
                }
            }
            uint uRoll = m_uBaptizeRolls++;
            XmlElement kAttribute = aAttributes[(int)(uRoll % aAttributes.Count)];
            uint uMax = ParseTableUInt(kAttribute.GetAttribute("maxvalue"));
            uint uQuality = uRoll * 3 % 4;
            uint uValue = Math.Max(1, uMax * (uQuality + 1) / 4);
            return kAttribute.GetAttribute("name") + "," + uValue + "," + uQuality + "," + nLock;
        }

        private static string[] Hole(BagItem kItem, int nHole)
        {
            object kValue;
            return kItem.m_kAttributes.TryGetValue("baptizehole" + nHole, out kValue) ? ((string)kValue).Split(',') : null;
        }

        private static uint BaptizeMax(XmlElement kLevel, string sName)
        {
            foreach (XmlNode kNode in ElementsOf(kLevel))
            {
                if (kNode.Name == "Attribute" && ((XmlElement)kNode).GetAttribute("name") == sName)
                {
                    return ParseTableUInt(((XmlElement)kNode).GetAttribute("maxvalue"));
                }
            }
            return 0;
        }

        /// <summary>The baptize table's row for the item's use level (null when it has none).</summary>
        private XmlElement BaptizeLevel(BagItem kItem)
        {
            XmlDocument kTable = LoadData(BAPTIZE_TABLE);
            string sLevel = ItemValue(kItem.m_uItemId, "itemuselv").ToString(CultureInfo.InvariantCulture);
            foreach (XmlNode kRange in kTable == null ? new List<XmlNode>() : ElementsOf(kTable.DocumentElement))
            {
                foreach (XmlNode kNode in kRange.Name == "BaptizeAttrRangeTable" ? ElementsOf((XmlElement)kRange) : new List<XmlNode>())
                {
                    if (((XmlElement)kNode).GetAttribute("level") == sLevel)
                    {
                        return (XmlElement)kNode;
                    }
                }
            }
            return null;
        }

        /// <summary>The money StrengthenConsume.zwres names for the type and level (0 when it names none).</summary>
        private uint StrengthenCost(uint uType, uint uLevel)
        {
            XmlDocument kTable = LoadData(STRENGTHEN_TABLE);
            foreach (XmlNode kGroup in kTable == null ? new List<XmlNode>() : ElementsOf(kTable.DocumentElement))
            {
                foreach (XmlNode kEquipment in ElementsOf((XmlElement)kGroup))
                {
                    if (ParseTableUInt(((XmlElement)kEquipment).GetAttribute("type")) != uType)
                    {
                        continue;
                    }
                    foreach (XmlNode kCost in ElementsOf((XmlElement)kEquipment))
                    {
                        if (ParseTableUInt(((XmlElement)kCost).GetAttribute("level")) == uLevel)
                        {
                            return ParseTableUInt(((XmlElement)kCost).GetAttribute("money"));
                        }
                    }
                }
            }
            return 0;
        }

        private static uint ParseTableUInt(object kValue)
        {
            string sValue = kValue is XmlElement ? ((XmlElement)kValue).InnerText : kValue as string;
            uint uValue;
            return sValue != null && uint.TryParse(sValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uValue) ? uValue : 0;
        }

        private int ItemInt(BagItem kItem, string sName)
        {
            object kValue;
            return kItem.m_kAttributes.TryGetValue(sName, out kValue) ? Convert.ToInt32(kValue, CultureInfo.InvariantCulture) : (int)ItemValue(kItem.m_uItemId, sName);
        }

        private static uint RoleGold(Role kRole)
        {
            object kGold;
            return kRole.m_kValues.TryGetValue("gold", out kGold) ? Convert.ToUInt32(kGold, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>Gold first, the rest from silver (the caller checked that both together are enough).</summary>
        private static void PayGold(Role kRole, uint uCost)
        {
            uint uGold = RoleGold(kRole);
            uint uFromGold = Math.Min(uGold, uCost);
            kRole.m_kValues["gold"] = uGold - uFromGold;
            kRole.m_uSilver -= uCost - uFromGold;
        }

        /// <summary>The item's change and the role's named purse values.</summary>
        private void SendEquipmentSync(Session s, BagItem kItem, params string[] aPurse)
        {
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            foreach (string sName in aPurse)
            {
                object kValue = sName == "money" ? s.m_kRole.m_uMoney : sName == "silver" ? (object)s.m_kRole.m_uSilver : RoleGold(s.m_kRole);
                aAttributes.Add(new KeyValuePair<string, object>(sName, kValue));
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kItem));
            SendSync(s, aAttributes, aItems);
        }
    }
}
