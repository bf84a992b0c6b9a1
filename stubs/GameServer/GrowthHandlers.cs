// The game server's plain stand-in: character growth (the bag's items: use, sell; experience and level).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// A new role's first items, using and selling an item (a pill, a drawing, a skill book or its fragments); every
    /// change goes back as S2C_SyncPlayerInfo.
    /// Items are read from the client's item table (items.zwres), levels from levelUpConfig.zwres.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string ITEM_TABLE = "DataTable/DynamicProperties/items.zwres";
        private const string LEVEL_TABLE = "DataTable/GameLogic/Global/levelUpConfig.zwres";
        private const uint PAGE_BAG = 1;                    // KitBagePageDefine.COMMON_KITBAG
        private const uint PAGE_GEM = 2;                    // KitBagePageDefine.GEM_KITBAG
        private const uint PAGE_WORN = 5;                   // ItemBagType.ROLE_EQUIP

        // a new role's first items: item id, count, page
        private static readonly uint[,] FIRST_ITEMS =
        {
            { 110100101, 1, PAGE_WORN },                    // a sword, worn
            { 110200101, 5, PAGE_BAG },                     // experience pills
            { 110200102, 1, PAGE_BAG },                     // a big experience pill (level 10)
            { 110300101, 3, PAGE_GEM },                     // gems (three craft the next level)
        };


        private Dictionary<uint, Dictionary<string, string>> m_kItemTable;
        private List<uint> m_aLevelExperience;              // [level - 1]: the experience from the level before

        private void GiveFirstItems(Role kRole)
        {
            kRole.m_uMoney = m_kServer.p_uNewRoleMoney;
            for (int i = 0; i < FIRST_ITEMS.GetLength(0); i++)
            {
                BagItem kItem = new BagItem();
                kItem.m_uItemId = FIRST_ITEMS[i, 0];
                kItem.m_uGuid = m_kServer.NewGuid();
                kItem.m_uCount = FIRST_ITEMS[i, 1];
                kItem.m_uPage = FIRST_ITEMS[i, 2];
                kRole.m_aBag.Add(kItem);
            }
            if (m_kServer.p_bNewRoleDrawings)
            {
                GiveDrawings(kRole);
            }
            if (m_kServer.p_bNewRoleSkillBooks)
            {
                NewItem(kRole, 190100001, 1, PAGE_BAG);         // 锐意秘籍: raises 锐意 (19003) a level
                NewItem(kRole, 190200001, 5, PAGE_BAG);         // 锐意残卷: three make the book
            }
        }

        /// <summary>An experience pill: one fewer, its experience gained and the levels it reaches.</summary>
        private void C2S_UseItem_Request(Session s, C2S_UseItem_Request msg)
        {
            BagItem kItem = FindItem(s, msg.uItemGuid);
            if (kItem == null)
            {
                return;
            }
            if (ItemValue(kItem.m_uItemId, "itemtype") == ITEM_DRAWING)
            {
                BuildFromDrawing(s, kItem);
                return;
            }
            if (ItemValue(kItem.m_uItemId, "skillID") != 0)
            {
                UseSkillBook(s, kItem, ItemValue(kItem.m_uItemId, "skillID"));
                return;
            }
            if (SkillCanjuanRow(kItem.m_uItemId) != null)
            {
                CombineSkillCanjuan(s, kItem, SkillCanjuanRow(kItem.m_uItemId));
                return;
            }
            uint uExp = ItemValue(kItem.m_uItemId, "itemexp");
            if (uExp == 0 || s.m_kRole.m_uLevel < ItemValue(kItem.m_uItemId, "itemuselv"))
            {
                Console.Error.WriteLine("GameServer game: item " + kItem.m_uItemId + " is not used here");
                return;
            }
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(s.m_kRole, kItem));
            List<KeyValuePair<byte, RoleSkill>> aSkills = new List<KeyValuePair<byte, RoleSkill>>();
            SendSync(s, GainExperience(s.m_kRole, uExp, aSkills), aItems, aSkills);
        }

        /// <summary>Sells one of the item for its price; a magic ghost is decomposed.</summary>
        private void C2S_SellItem(Session s, C2S_SellItem msg)
        {
            BagItem kItem = FindItem(s, msg.uGuid);
            if (kItem != null && ItemValue(kItem.m_uItemId, "itemtype") == ITEM_TYPE_MAGIC_GHOST)
            {
                DecomposeMagicGhost(s, kItem);
                return;
            }
            if (kItem == null || !ItemTable(kItem.m_uItemId).ContainsKey("itemprice"))
            {
                return;
            }
            s.m_kRole.m_uMoney += ItemValue(kItem.m_uItemId, "itemprice");
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(new KeyValuePair<string, object>("money", s.m_kRole.m_uMoney));
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(s.m_kRole, kItem));
            SendSync(s, aAttributes, aItems);
            if (kItem.m_uPage == PAGE_GEM)
            {
                s.Send("vallerel.S2C_Sell_Stone_Respond", new byte[0]);
            }
        }

        private BagItem FindItem(Session s, ulong uGuid)
        {
            return s.m_kRole == null ? null : s.m_kRole.m_aBag.Find(kItem => kItem.m_uGuid == uGuid);
        }

        /// <summary>One fewer of the item: changed, or deleted when it was the last.</summary>
        private static KeyValuePair<byte, BagItem> TakeOne(Role kRole, BagItem kItem)
        {
            kItem.m_uCount--;
            if (kItem.m_uCount > 0)
            {
                return new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_CHANGED, kItem);
            }
            kRole.m_aBag.Remove(kItem);
            return new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_DELETE, kItem);
        }

        /// <summary>The experience, and each level whose whole experience it reaches, with the skills those levels open (added
        /// to aSkills, as at login); the changed attributes.</summary>
        private List<KeyValuePair<string, object>> GainExperience(Role kRole, uint uExp, List<KeyValuePair<byte, RoleSkill>> aSkills)
        {
            List<uint> aLevels = LevelExperience();
            kRole.m_uExp += uExp;
            uint uLevelBefore = kRole.m_uLevel;
            while (kRole.m_uLevel < aLevels.Count && kRole.m_uExp >= WholeExperience(aLevels, kRole.m_uLevel + 1))
            {
                kRole.m_uLevel++;
            }
            List<KeyValuePair<string, object>> aAttributes = new List<KeyValuePair<string, object>>();
            aAttributes.Add(new KeyValuePair<string, object>("exp", kRole.m_uExp));
            if (kRole.m_uLevel != uLevelBefore)
            {
                aAttributes.Add(new KeyValuePair<string, object>("level", kRole.m_uLevel));
                aSkills.AddRange(GiveOpenSkills(kRole, false).ConvertAll(kSkill => new KeyValuePair<byte, RoleSkill>(PlayerValue.ITEM_ADD, kSkill)));
            }
            return aAttributes;
        }

        /// <summary>LevelUpExperienceTable.GetLvlExperience: the experience of the levels 1 to this one.</summary>
        private static uint WholeExperience(List<uint> aLevels, uint uLevel)
        {
            uint uSum = 0;
            for (int i = 0; i < uLevel && i < aLevels.Count; i++)
            {
                uSum += aLevels[i];
            }
            return uSum;
        }

        private void SendSync(Session s, List<KeyValuePair<string, object>> aAttributes, List<KeyValuePair<byte, BagItem>> aItems,
            List<KeyValuePair<byte, RoleSkill>> aSkills = null)
        {
            S2C_SyncPlayerInfo kSync = new S2C_SyncPlayerInfo();
            kSync.playerinfo = PlayerValue.WriteSync(m_kServer.m_kData, aAttributes, aItems, aSkills, kArchive => WriteDailyTasks(kArchive, s.m_kRole));
            s.Send(kSync);
        }

        /// <summary>An item template's value as a number (0 when the table has none).</summary>
        private uint ItemValue(uint uItemId, string sName)
        {
            string sValue;
            uint uValue;
            return ItemTable(uItemId).TryGetValue(sName, out sValue) && uint.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out uValue) ? uValue : 0;
        }

        /// <summary>An item template's values by name (empty for an unknown item).</summary>
        private Dictionary<string, string> ItemTable(uint uItemId)
        {
            if (m_kItemTable == null)
            {
                m_kItemTable = new Dictionary<uint, Dictionary<string, string>>();
                XmlDocument kItems = LoadData(ITEM_TABLE);
                foreach (XmlNode kNode in kItems == null ? new List<XmlNode>() : ElementsOf(kItems.DocumentElement))
                {
                    XmlElement kItem = (XmlElement)kNode;
                    Dictionary<string, string> kValues = new Dictionary<string, string>();
                    foreach (XmlAttribute kAttribute in kItem.Attributes)
                    {
                        kValues[kAttribute.Name] = kAttribute.Value;    // itemID, and a skill book's skillID
                    }
                    foreach (XmlNode kProperty in ElementsOf(kItem))
                    {
                        kValues[((XmlElement)kProperty).GetAttribute("name")] = ((XmlElement)kProperty).GetAttribute("value");
                    }
                    m_kItemTable[uint.Parse(kItem.GetAttribute("itemID"), CultureInfo.InvariantCulture)] = kValues;
                }
            }
            Dictionary<string, string> kFound;
            return m_kItemTable.TryGetValue(uItemId, out kFound) ? kFound : new Dictionary<string, string>();
        }

        private List<uint> LevelExperience()
        {
            if (m_aLevelExperience == null)
            {
                m_aLevelExperience = new List<uint>();
                XmlDocument kLevels = LoadData(LEVEL_TABLE);
                if (kLevels != null)
                {
                    foreach (XmlNode kNode in ElementsOf(kLevels.DocumentElement))
                    {
                        m_aLevelExperience.Add(uint.Parse(((XmlElement)kNode).GetAttribute("experience"), CultureInfo.InvariantCulture));
                    }
                }
            }
            return m_aLevelExperience;
        }

        private static List<XmlNode> ElementsOf(XmlElement kParent)
        {
            List<XmlNode> aElements = new List<XmlNode>();
            foreach (XmlNode kNode in kParent.ChildNodes)
            {
                if (kNode is XmlElement)
                {
                    aElements.Add(kNode);
                }
            }
            return aElements;
        }

        private XmlDocument LoadData(string sRelativePath)
        {
            string sFile = Path.Combine(m_kServer.m_kData.p_sPath, sRelativePath);
            if (!File.Exists(sFile))
            {
                Console.Error.WriteLine("GameServer: no data file " + sFile);
                return null;
            }
            XmlDocument kDocument = new XmlDocument();
            kDocument.XmlResolver = null;
            kDocument.Load(sFile);
            return kDocument;
        }
    }
}
