// The game server's plain stand-in: the role's powers (skills: learn, upgrade, equip).
using System;
using System.Collections.Generic;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>A skill the role has: its level and its slot (skillpos: 0 not equipped, 1-4 the slots).</summary>
    internal class RoleSkill
    {
        public uint m_uId;
        public uint m_uLevel = 1;
        public uint m_uPos;
    }

    /// <summary>
    /// Skills are read from the client's skills.zwres (school, type, open level, the skill it depends on) and their
    /// upgrade costs from SkillConfigTable.zwres (a skill's formation, then per level the money and skill points).
    /// A role has each skill of its school (and each passive) whose open level it has reached; changes reach the
    /// client as S2C_SyncPlayerInfo (PlayerData.SyncData: attributes, bag, skills, daily tasks).
    /// </summary>
    internal partial class ChannelServer
    {
        private const string SKILL_TABLE = "DataTable/DynamicProperties/skills.zwres";
        private const string SKILL_CONFIG_TABLE = "DataTable/GameLogic/Global/SkillConfigTable.zwres";
        private const string SKILL_CANJUAN_TABLE = "DataTable/GameLogic/Global/SkillCanJuanTable.zwres";
        private const uint SKILL_PASSIVE = 2;               // SkillSortType.PASSIVE
        private const uint SKILL_SLOTS = 4;                 // UISkill's slots for active skills

        /// <summary>The skills the role's level and school open that it lacks, added at level 1 (at login an active one in the
        /// first free slot; one opened in play waits out of the slots, for the player to put it in one in UISkill, as the client
        /// counts a synced skill's slot only when UISkill places it); the added ones.</summary>
        private List<RoleSkill> GiveOpenSkills(Role kRole, bool bPlace)
        {
            List<RoleSkill> aAdded = new List<RoleSkill>();
            foreach (XmlElement kSkill in SkillRows())
            {
                uint uId = UInt(kSkill, "id");
                if (kRole.m_aSkills.Exists(kHas => kHas.m_uId == uId) || StudyRefusal(kRole, kSkill) != null)
                {
                    continue;
                }
                RoleSkill kNew = new RoleSkill();
                kNew.m_uId = uId;
                kNew.m_uPos = SkillValue(kSkill, "skillpos");   // the base skill's own position (past the slots)
                for (uint uPos = 1; bPlace && uPos <= SKILL_SLOTS && SkillValue(kSkill, "skilltype") != SKILL_PASSIVE && kNew.m_uPos == 0; uPos++)
                {
                    kNew.m_uPos = kRole.m_aSkills.Exists(kHas => kHas.m_uPos == uPos) ? 0 : uPos;
                }
                kRole.m_aSkills.Add(kNew);
                aAdded.Add(kNew);
            }
            return aAdded;
        }

        /// <summary>Why the role cannot learn the skill (SkillLogic.CheckStudySkillCondition), or null.</summary>
        private static string StudyRefusal(Role kRole, XmlElement kSkill)
        {
            uint uPrf = SkillValue(kSkill, "skillprf");
            if (SkillValue(kSkill, "skilltype") != SKILL_PASSIVE && uPrf != kRole.m_uSchool)
            {
                return "another school's skill";
            }
            if (kRole.m_uLevel < SkillValue(kSkill, "skillopenLv"))
            {
                return "level not enough";
            }
            foreach (string sDepend in kSkill.GetAttribute("depend").Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!kRole.m_aSkills.Exists(kHas => kHas.m_uId.ToString() == sDepend))
                {
                    return "depends on skill " + sDepend;
                }
            }
            return null;
        }

        /// <summary>Learns an open skill the role lacks, or raises a skill it has by one level for its cost.</summary>
        private void C2S_StudySkill(Session s, C2S_StudySkill msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kRow = kRole == null ? null : SkillRow(msg.SkillID);
            if (kRow == null)
            {
                Console.Error.WriteLine("GameServer game: no skill " + msg.SkillID);
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            RoleSkill kSkill = kRole.m_aSkills.Find(kHas => kHas.m_uId == msg.SkillID);
            byte uChange = PlayerValue.ITEM_CHANGED;
            if (kSkill == null)
            {
                string sRefusal = StudyRefusal(kRole, kRow);
                if (sRefusal != null)
                {
                    Console.Error.WriteLine("GameServer game: skill " + msg.SkillID + " not learned: " + sRefusal);
                    return;
                }
                kSkill = new RoleSkill();
                kSkill.m_uId = msg.SkillID;
                kRole.m_aSkills.Add(kSkill);
                uChange = PlayerValue.ITEM_ADD;
            }
            else
            {
                uint uMoney, uPoints;
                uint uPoint = Value(kRole, "skillpoint");
                if (!UpgradeCost(msg.SkillID, kSkill.m_uLevel, out uMoney, out uPoints) || kRole.m_uMoney < uMoney
                    || uPoint < uPoints || kRole.m_uLevel < kSkill.m_uLevel + 1)
                {
                    Console.Error.WriteLine("GameServer game: skill " + msg.SkillID + " not raised past level " + kSkill.m_uLevel);
                    return;
                }
                kRole.m_uMoney -= uMoney;
                kSkill.m_uLevel++;
                aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
                aChanged.Add(SetValue(kRole, "skillpoint", uPoint - uPoints));
            }
            List<KeyValuePair<byte, RoleSkill>> aSkills = new List<KeyValuePair<byte, RoleSkill>>();
            aSkills.Add(new KeyValuePair<byte, RoleSkill>(uChange, kSkill));
            SyncSkills(s, aChanged, aSkills);
        }

        /// <summary>A skill book (its item row names the skill): learns the skill as C2S_StudySkill would, or raises it a level
        /// for no money or points (to the role's level and the table's top); the book is spent.</summary>
        private void UseSkillBook(Session s, BagItem kBook, uint uSkillId)
        {
            Role kRole = s.m_kRole;
            XmlElement kRow = SkillRow(uSkillId);
            RoleSkill kSkill = kRole.m_aSkills.Find(kHas => kHas.m_uId == uSkillId);
            uint uMoney, uPoints;
            S2C_UseSkillBook_Respond kRespond = new S2C_UseSkillBook_Respond();
            kRespond.uSkillID = uSkillId;
            if (kRow == null || (kSkill == null ? StudyRefusal(kRole, kRow) != null
                : !UpgradeCost(uSkillId, kSkill.m_uLevel, out uMoney, out uPoints) || kRole.m_uLevel < kSkill.m_uLevel + 1))
            {
                kRespond.uRetCode = RESULT_FAILURE;
                s.Send(kRespond);
                return;
            }
            byte uChange = PlayerValue.ITEM_CHANGED;
            if (kSkill == null)
            {
                kSkill = new RoleSkill();
                kSkill.m_uId = uSkillId;
                kRole.m_aSkills.Add(kSkill);
                uChange = PlayerValue.ITEM_ADD;
            }
            else
            {
                kSkill.m_uLevel++;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(kRole, kBook));
            List<KeyValuePair<byte, RoleSkill>> aSkills = new List<KeyValuePair<byte, RoleSkill>>();
            aSkills.Add(new KeyValuePair<byte, RoleSkill>(uChange, kSkill));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems, aSkills);
            s.Send(kRespond);
        }

        /// <summary>Fragments of SkillCanJuanTable.zwres: Count of them make one of its book; fewer are refused.</summary>
        private void CombineSkillCanjuan(Session s, BagItem kFragments, XmlElement kRow)
        {
            uint uCount = UInt(kRow, "Count");
            S2C_UseSkillCanjuan_Respond kRespond = new S2C_UseSkillCanjuan_Respond();
            if (kFragments.m_uCount < uCount)
            {
                kRespond.uRetCode = RESULT_FAILURE;
                s.Send(kRespond);
                return;
            }
            kFragments.m_uCount -= uCount - 1;
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(s.m_kRole, kFragments));
            aItems.Add(AddToStack(s.m_kRole, UInt(kRow, "SkillBookID"), 1, PAGE_BAG));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
            s.Send(kRespond);
        }

        /// <summary>The fragments' row of SkillCanJuanTable.zwres (SkillCanjuanID, the SkillBookID they make, the Count it takes), or null.</summary>
        private XmlElement SkillCanjuanRow(uint uItemId)
        {
            XmlDocument kTable = m_kServer.m_kData.Load(SKILL_CANJUAN_TABLE);
            return kTable == null ? null : (XmlElement)kTable.DocumentElement.SelectSingleNode("SkillCanjuan[@SkillCanjuanID='" + uItemId + "']");
        }

        /// <summary>Puts an active skill the role has in a slot (the one there leaves it), or takes it out (0).</summary>
        private void C2S_EquipSkill(Session s, C2S_EquipSkill msg)
        {
            Role kRole = s.m_kRole;
            RoleSkill kSkill = kRole == null ? null : kRole.m_aSkills.Find(kHas => kHas.m_uId == msg.SkillID);
            if (kSkill == null || msg.position > SKILL_SLOTS || SkillValue(SkillRow(msg.SkillID), "skilltype") == SKILL_PASSIVE)
            {
                Console.Error.WriteLine("GameServer game: skill " + msg.SkillID + " not equipped at " + msg.position);
                return;
            }
            List<KeyValuePair<byte, RoleSkill>> aSkills = new List<KeyValuePair<byte, RoleSkill>>();
            foreach (RoleSkill kThere in kRole.m_aSkills)
            {
                if (kThere != kSkill && msg.position != 0 && kThere.m_uPos == msg.position)
                {
                    kThere.m_uPos = 0;
                    aSkills.Add(new KeyValuePair<byte, RoleSkill>(PlayerValue.ITEM_CHANGED, kThere));
                }
            }
            kSkill.m_uPos = msg.position;
            aSkills.Add(new KeyValuePair<byte, RoleSkill>(PlayerValue.ITEM_CHANGED, kSkill));
            SyncSkills(s, new List<KeyValuePair<string, object>>(), aSkills);
        }

        /// <summary>S2C_SyncPlayerInfo: the changed attributes, no page, no item, the changed skills, no daily task.</summary>
        private void SyncSkills(Session s, List<KeyValuePair<string, object>> aChanged, List<KeyValuePair<byte, RoleSkill>> aSkills)
        {
            MemoryArchive kArchive = new MemoryArchive();
            PlayerValue.WriteAttributes(kArchive, m_kServer.m_kData, aChanged);
            kArchive.SetUInt(0);
            kArchive.SetUInt(0);
            WriteSkills(kArchive, m_kServer.m_kData, aSkills);
            kArchive.SetUInt(0);
            S2C_SyncPlayerInfo kSync = new S2C_SyncPlayerInfo();
            kSync.playerinfo = kArchive.ToArray();
            s.Send(kSync);
        }

        /// <summary>SkillSet / SkillSystem.Deserialize: uint count, then per skill byte change, uint id, its AttributeSet.</summary>
        internal static void WriteSkills(MemoryArchive kArchive, GameData kData, List<KeyValuePair<byte, RoleSkill>> aSkills)
        {
            kArchive.SetUInt((uint)aSkills.Count);
            foreach (KeyValuePair<byte, RoleSkill> kPair in aSkills)
            {
                kArchive.SetByte(kPair.Key);
                kArchive.SetUInt(kPair.Value.m_uId);
                List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
                aAttributes.Add(new KeyValuePair<string, object>("level", kPair.Value.m_uLevel));
                aAttributes.Add(new KeyValuePair<string, object>("skillpos", kPair.Value.m_uPos));
                PlayerValue.WriteAttributes(kArchive, kData, aAttributes);
            }
        }

        /// <summary>The role's skills as they are written at login.</summary>
        internal static List<KeyValuePair<byte, RoleSkill>> AllSkills(Role kRole)
        {
            return kRole.m_aSkills.ConvertAll(kSkill => new KeyValuePair<byte, RoleSkill>(PlayerValue.ITEM_ADD, kSkill));
        }

        /// <summary>SkillConfigTable.GetSkillUpgardeNeed: the skill's formation's row for its level (false: none, the top level).</summary>
        private bool UpgradeCost(uint uSkillId, uint uLevel, out uint uMoney, out uint uPoints)
        {
            uMoney = 0;
            uPoints = 0;
            XmlDocument kConfig = m_kServer.m_kData.Load(SKILL_CONFIG_TABLE);
            XmlElement kSkill = kConfig == null ? null : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Skills/*[@skillid='" + uSkillId + "']");
            XmlElement kCost = kSkill == null ? null
                : (XmlElement)kConfig.DocumentElement.SelectSingleNode("Formation/Formation" + kSkill.GetAttribute("formation") + "/Skill[@level='" + uLevel + "']");
            if (kCost == null)
            {
                return false;
            }
            uMoney = UInt(kCost, "needmoney");
            uPoints = UInt(kCost, "needskillpoint");
            return uMoney != 0 || uPoints != 0;
        }

        private List<XmlElement> SkillRows()
        {
            List<XmlElement> aRows = new List<XmlElement>();
            XmlDocument kSkills = m_kServer.m_kData.Load(SKILL_TABLE);
            if (kSkills == null)
            {
                return aRows;
            }
            foreach (XmlNode kNode in kSkills.DocumentElement.SelectNodes("skill"))
            {
                aRows.Add((XmlElement)kNode);
            }
            return aRows;
        }

        private XmlElement SkillRow(uint uSkillId)
        {
            return SkillRows().Find(kRow => UInt(kRow, "id") == uSkillId);
        }

        /// <summary>A skill row's property as a number (0 when it has none).</summary>
        private static uint SkillValue(XmlElement kSkill, string sName)
        {
            XmlElement kProperty = kSkill == null ? null : (XmlElement)kSkill.SelectSingleNode("property[@name='" + sName + "']");
            return kProperty == null ? 0 : UInt(kProperty, "value");
        }
    }
}
