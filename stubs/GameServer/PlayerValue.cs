// The game server's plain stand-in: the self player's data blob (S2C_PlayerValue.player_value).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServerStandIn
{
    /// <summary>
    /// Written in the order and format the client reads it: PlayerData.DeSerialize (AttributeSet), KitBag,
    /// SkillSystem (SkillSet: the role's skills), TaskSystem (TaskSet).
    /// </summary>
    internal static class PlayerValue
    {
        private const byte ATTRIBUTE_SET = 1;   // AttributeSet.DeSerialize: any change but 2 (delete) sets the value
        public const byte ITEM_CHANGED = 1;     // EChangedType.ECT_CHANGED: the item's values change
        public const byte ITEM_DELETE = 2;      // EChangedType.ECT_DELETE
        public const byte ITEM_ADD = 3;         // EChangedType.ECT_ADD: KitBag creates the item from its template

        public static byte[] Write(GameData kData, Role kRole, Action<MemoryArchive> dWriteTasks)
        {
            MemoryArchive kArchive = new MemoryArchive();
            WriteAttributes(kArchive, kData, RoleAttributes(kRole));
            WriteBag(kArchive, kData, kRole.m_aBag);
            ChannelServer.WriteSkills(kArchive, kData, ChannelServer.AllSkills(kRole));   // skills (SkillSet)
            dWriteTasks(kArchive);              // TaskSet: completed tasks, tasks in progress, daily tasks
            return kArchive.ToArray();
        }

        internal static List<KeyValuePair<string, object>> RoleAttributes(Role kRole)
        {
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(new KeyValuePair<string, object>("name", kRole.m_sName));
            aAttributes.Add(new KeyValuePair<string, object>("schooltype", kRole.m_uSchool));
            aAttributes.Add(new KeyValuePair<string, object>("level", kRole.m_uLevel));
            aAttributes.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
            aAttributes.Add(new KeyValuePair<string, object>("exp", kRole.m_uExp));
            aAttributes.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
            aAttributes.Add(new KeyValuePair<string, object>("tire", kRole.m_uTire));
            aAttributes.Add(new KeyValuePair<string, object>("buytiretimes", kRole.m_uBuyTireTimes));
            aAttributes.AddRange(kRole.m_kValues);
            return aAttributes;
        }

        // the bag's pages (KitBagePageDefine 1-15: the bags, the equipment and the demon pages) and their cells
        private static readonly uint[] BAG_PAGES = { 1, 2, 3, 4, 9, 10, 12 };
        private const uint BAG_CELLS = 60;
        private const uint EQUIP_CELLS = 12;

        /// <summary>
        /// KitBag.Deserialize: uint page count, then per page uint id and uint cell count; uint item count, then per
        /// item byte ECT_ADD, uint item id, ulong guid and the item's AttributeSet.
        /// </summary>
        private static void WriteBag(MemoryArchive kArchive, GameData kData, List<BagItem> aBag)
        {
            kArchive.SetUInt(15);
            for (uint uPage = 1; uPage <= 15; uPage++)
            {
                kArchive.SetUInt(uPage);
                kArchive.SetUInt(Array.IndexOf(BAG_PAGES, uPage) >= 0 ? BAG_CELLS : EQUIP_CELLS);
            }
            kArchive.SetUInt((uint)aBag.Count);
            foreach (BagItem kItem in aBag)
            {
                WriteItem(kArchive, kData, ITEM_ADD, kItem);
            }
        }

        /// <summary>An item's change: byte change, uint item id, ulong guid, then (but for a delete) its AttributeSet.</summary>
        private static void WriteItem(MemoryArchive kArchive, GameData kData, byte uChange, BagItem kItem)
        {
            kArchive.SetByte(uChange);
            kArchive.SetUInt(kItem.m_uItemId);
            kArchive.SetULong(kItem.m_uGuid);
            if (uChange == ITEM_DELETE)
            {
                return;
            }
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(new KeyValuePair<string, object>("itemcurcount", kItem.m_uCount));
            aAttributes.Add(new KeyValuePair<string, object>("itempgid", kItem.m_uPage));
            foreach (KeyValuePair<string, object> kPair in kItem.m_kAttributes)
            {
                aAttributes.Add(kPair);
            }
            WriteAttributes(kArchive, kData, aAttributes);
        }

        /// <summary>
        /// S2C_SyncPlayerInfo.playerinfo (PlayerData.SyncData): the changed attributes, no page, the changed items
        /// (ITEM_CHANGED, ITEM_DELETE or ITEM_ADD with the item), the changed skills (none when null) and the daily tasks.
        /// </summary>
        public static byte[] WriteSync(GameData kData, List<KeyValuePair<string, object>> aAttributes, List<KeyValuePair<byte, BagItem>> aItems,
            List<KeyValuePair<byte, RoleSkill>> aSkills, Action<MemoryArchive> dWriteDailyTasks)
        {
            MemoryArchive kArchive = new MemoryArchive();
            WriteAttributes(kArchive, kData, aAttributes);
            kArchive.SetUInt(0);
            kArchive.SetUInt((uint)aItems.Count);
            foreach (KeyValuePair<byte, BagItem> kPair in aItems)
            {
                WriteItem(kArchive, kData, kPair.Key, kPair.Value);
            }
            ChannelServer.WriteSkills(kArchive, kData, aSkills ?? new List<KeyValuePair<byte, RoleSkill>>());
            dWriteDailyTasks(kArchive);         // TaskSet.DeserializeDailyTask
            return kArchive.ToArray();
        }

        /// <summary>
        /// AttributeSet.DeSerialize: uint count, then per attribute byte change, uint id and the value in the type the
        /// attribute table gives (an attribute the table lacks is left out).
        /// </summary>
        internal static void WriteAttributes(MemoryArchive kArchive, GameData kData, List<KeyValuePair<string, object>> aAttributes)
        {
            int nCountPosition = kArchive.p_nPosition;
            uint uCount = 0;
            kArchive.SetUInt(uCount);
            foreach (KeyValuePair<string, object> kPair in aAttributes)
            {
                uint uId;
                string sType;
                if (!kData.GetAttribute(kPair.Key, out uId, out sType))
                {
                    Console.Error.WriteLine("GameServer: the attribute table has no " + kPair.Key + "; not sent");
                    continue;
                }
                kArchive.SetByte(ATTRIBUTE_SET);
                kArchive.SetUInt(uId);
                WriteValue(kArchive, sType, kPair.Value);
                uCount++;
            }
            int nEndPosition = kArchive.p_nPosition;
            kArchive.p_nPosition = nCountPosition;
            kArchive.SetUInt(uCount);
            kArchive.p_nPosition = nEndPosition;
        }

        /// <summary>A value as Variable.DeSerialize reads the type named in the attribute table.</summary>
        private static void WriteValue(MemoryArchive kArchive, string sType, object kValue)
        {
            CultureInfo kCulture = CultureInfo.InvariantCulture;
            switch (sType.Trim().ToLowerInvariant())
            {
                case "bool":
                case "boolean":
                    kArchive.SetBool(Convert.ToBoolean(kValue, kCulture));
                    break;
                case "int":
                case "int32":
                    kArchive.SetInt(Convert.ToInt32(kValue, kCulture));
                    break;
                case "uint":
                case "uint32":
                    kArchive.SetUInt(Convert.ToUInt32(kValue, kCulture));
                    break;
                case "ulong":
                case "uint64":
                    kArchive.SetULong(Convert.ToUInt64(kValue, kCulture));
                    break;
                case "float":
                case "single":
                    kArchive.SetFloat(Convert.ToSingle(kValue, kCulture));
                    break;
                case "double":
                    kArchive.SetDouble(Convert.ToDouble(kValue, kCulture));
                    break;
                case "string":
                    kArchive.SetString(Convert.ToString(kValue, kCulture));
                    break;
                default:
                    throw new FormatException("attribute type " + sType);
            }
        }
    }
}
