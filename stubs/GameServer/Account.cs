// The game server's plain stand-in: the in-memory state of an account, its roles and their bags.
using System.Collections.Generic;
using vallerel;

namespace GameServerStandIn
{
    internal class Account
    {
        public string m_sName;                  // the account name; a quick login's is its guid, an SDK login's its user id
        public string m_sPassword;              // null: no password (quick and SDK logins)
        public uint m_uCookie;                  // given by the last login, checked by the game server
        public List<Role> m_aRoles = new List<Role>();

        public Role GetRole(ulong uRoleId)
        {
            return m_aRoles.Find(kRole => kRole.m_uGuid == uRoleId);
        }

        /// <summary>The role list of S2C_CtrlAccountLoginResult and S2C_ReturnSelectRoleStateResult.</summary>
        public List<BaseRoleInfo> GetRoleInfos()
        {
            List<BaseRoleInfo> aInfos = new List<BaseRoleInfo>();
            foreach (Role kRole in m_aRoles)
            {
                BaseRoleInfo kInfo = new BaseRoleInfo();
                kInfo.uRoleID = kRole.m_uGuid;
                kInfo.strRoleName = kRole.m_sName;
                kInfo.uLevel = kRole.m_uLevel;
                kInfo.uOccupation = kRole.m_uSchool;
                aInfos.Add(kInfo);
            }
            return aInfos;
        }
    }

    internal class Role
    {
        public ulong m_uGuid;
        public string m_sName;
        public uint m_uSchool;                  // the client's PlayerType: 0x65 fencer, 0x66 alchemist, 0x67 assassin
        public uint m_uLevel = 1;
        public uint m_uMoney;
        public uint m_uExp;                     // the whole experience gained (levelUpConfig sums it per level)
        public List<BagItem> m_aBag = new List<BagItem>();
        public uint m_uSilver = 200;            // the town's stamina purchase spends it
        public uint m_uTire = 100;
        public uint m_uBuyTireTimes;
        public List<uint> m_aTakenTasks = new List<uint>();
        public List<uint> m_aDoneTasks = new List<uint>();
        public List<uint> m_aDungeonClears = new List<uint>();     // each dungeon won or swept, in order (DungeonHandlers)
        public Dictionary<uint, int> m_kTaskTakenAt = new Dictionary<uint, int>();  // per taken quest, the clears before its taking
        public List<DailyTask> m_aDailyTasks = new List<DailyTask>();   // today's daily quests (TownHandlers)
        public List<ulong> m_aFriends = new List<ulong>();          // the roles it added as friends
        public List<Mail_Info> m_aMails = new List<Mail_Info>();
        public List<RoleSkill> m_aSkills = new List<RoleSkill>();   // the skills it has (PowersHandlers)
        public List<string> m_aSerialCodes = new List<string>();    // the serial codes it redeemed (EconomyHandlers)
        public Dictionary<string, object> m_kValues = new Dictionary<string, object>  // other attributes by name (gold, rewards ...)
        {
            { "tirerewardrecord", "0:0" },      // the stamina rewards of noon and evening, none taken (DailyRewardMgr splits it at ':')
            { "spicellcount", 8u },             // the spirit bag's open cells (UIYuanLing: the cells past the 8th cost silver)
            { "menpracticerecord", "1:1:1,0,100;2:1:1,0,100;3:1:1,0,100;4:1:1,0,100;5:1:1,0,100;6:1:1,0,100;7:1:1,0,100;8:1:1,0,100;9:1:1,0,100;10:1:1,0,100;11:1:1,0,100;12:1:1,0,100" },   // the 12 mental charts at their first point (MentalHandlers)
        };
    }

    internal class BagItem
    {
        public uint m_uItemId;                  // the item table's id
        public ulong m_uGuid;
        public uint m_uCount = 1;
        public uint m_uPage = 1;                // KitBagePageDefine / ItemBagType: 1 the bag, 2 the gem bag, 5 worn
        public Dictionary<string, object> m_kAttributes = new Dictionary<string, object>();   // the item's own values
    }
}
