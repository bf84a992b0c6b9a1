// The game server's plain stand-in: the login, game, chat and HTTP servers on 127.0.0.1 and their state.
using System.Collections.Generic;
using System.Security.Cryptography;

namespace GameServerStandIn
{
    /// <summary>
    /// Starts the servers and holds their shared in-memory state (accounts, roles).
    /// Tests: <c>GameServer kServer = GameServer.Start(settings);</c> read the ports, then <c>kServer.Stop()</c>.
    /// </summary>
    public class GameServer
    {
        public const string HOST = "127.0.0.1";

        /// <summary>One request at a time: every handler, connection and disconnection runs under this lock.</summary>
        internal readonly object m_kLock = new object();

        internal readonly GameData m_kData;
        internal readonly Dictionary<string, Account> m_kAccounts = new Dictionary<string, Account>();
        internal readonly Dictionary<string, string> m_kSdkCookies = new Dictionary<string, string>();   // SDK user id, cookie

        private ulong m_uNextGuid = 10000;
        private uint m_uNextEntityId = 100000;

        private readonly LoginServer m_kLoginServer;
        private readonly ChannelServer m_kChannelServer;
        private readonly ChatServer m_kChatServer;
        private readonly HttpServer m_kHttpServer;

        private GameServer(GameServerSettings kSettings)
        {
            m_kData = new GameData(kSettings.GetDataPath());
            m_kLoginServer = new LoginServer(this);
            m_kChannelServer = new ChannelServer(this);
            m_kChatServer = new ChatServer(this);
            m_kHttpServer = new HttpServer(this);
        }

        /// <summary>Listens on the settings' ports (0: a free one, then readable from the p_n*Port properties).</summary>
        public static GameServer Start(GameServerSettings kSettings)
        {
            GameServer kServer = new GameServer(kSettings);
            kServer.p_uNewRoleLevel = kSettings.p_uRoleLevel;
            kServer.p_uNewRoleMoney = kSettings.p_uRoleMoney;
            kServer.p_bNewRoleDrawings = kSettings.p_bRoleDrawings;
            kServer.p_bNewRoleSkillBooks = kSettings.p_bRoleSkillBooks;
            kServer.p_uNewRoleTitle = kSettings.p_uRoleTitle;
            kServer.p_uNewRolePlunders = kSettings.p_uRolePlunders;
            kServer.m_kLoginServer.Start(kSettings.p_nLoginPort);
            kServer.m_kChannelServer.Start(kSettings.p_nGamePort);
            kServer.m_kChatServer.Start(kSettings.p_nChatPort);
            kServer.m_kHttpServer.Start(kSettings.p_nHttpPort);
            return kServer;
        }

        public int p_nLoginPort
        {
            get { return m_kLoginServer.p_nPort; }
        }

        public int p_nGamePort
        {
            get { return m_kChannelServer.p_nPort; }
        }

        public int p_nChatPort
        {
            get { return m_kChatServer.p_nPort; }
        }

        public int p_nHttpPort
        {
            get { return m_kHttpServer.p_nPort; }
        }

        /// <summary>What the client's GameConfig addresses are built on (its GAME_SERVER_ADDRESS setting).</summary>
        public string p_sHttpAddress
        {
            get { return "http://" + HOST + ":" + p_nHttpPort; }
        }

        /// <summary>Players on the game server (the channel's load in the login reply).</summary>
        internal uint p_uPlayerCount
        {
            get { return m_kChannelServer.p_uPlayerCount; }
        }

        /// <summary>The level a new role starts at (the setting role_level; 1 by default).</summary>
        public uint p_uNewRoleLevel { get; set; } = 1;

        /// <summary>The money a new role starts with (the setting role_money; 0 by default).</summary>
        public uint p_uNewRoleMoney { get; set; }
        /// <summary>New roles also get a drawing and its materials (the setting role_drawings=1; the stand-in drops none).</summary>
        public bool p_bNewRoleDrawings { get; set; }
        /// <summary>New roles also get a skill book and five of its fragments (the setting role_skillbooks=1; the stand-in drops none).</summary>
        public bool p_bNewRoleSkillBooks { get; set; }
        /// <summary>The title level (titlelv) a new role starts at (the setting role_title; 0 by default).</summary>
        public uint p_uNewRoleTitle { get; set; }
        /// <summary>The free plunders a new role's gold-island tree has left today (the setting role_plunders; 3 by default).</summary>
        public uint p_uNewRolePlunders { get; set; } = 3;

        public void Stop()
        {
            m_kHttpServer.Stop();
            m_kChatServer.Stop();
            m_kChannelServer.Stop();
            m_kLoginServer.Stop();
        }

        /// <summary>For a test's own call only: gold for the account's roles (gold is paid currency; no setting or start gives it).</summary>
        public void GiveGold(string sAccountName, uint uGold)
        {
            foreach (Role kRole in GetAccount(sAccountName).m_aRoles)
            {
                ChannelServer.SetValue(kRole, "gold", ChannelServer.Value(kRole, "gold") + uGold);
            }
        }

        /// <summary>Chat in town: both roles are in the same scene of the same world.</summary>
        internal bool IsInSameScene(ulong uRoleId, ulong uOtherRoleId)
        {
            return m_kChannelServer.IsInSameScene(uRoleId, uOtherRoleId);
        }

        internal Account GetAccount(string sName)
        {
            Account kAccount;
            m_kAccounts.TryGetValue(sName == null ? string.Empty : sName, out kAccount);
            return kAccount;
        }

        internal Account CreateAccount(string sName, string sPassword)
        {
            Account kAccount = new Account();
            kAccount.m_sName = sName;
            kAccount.m_sPassword = sPassword;
            m_kAccounts[sName] = kAccount;
            return kAccount;
        }

        /// <summary>A new guid for an account, role or item.</summary>
        internal ulong NewGuid()
        {
            return ++m_uNextGuid;
        }

        internal uint NewEntityId()
        {
            return ++m_uNextEntityId;
        }

        /// <summary>A non-zero random number for a login cookie.</summary>
        internal static uint NewCookie()
        {
            uint uCookie;
            do
            {
                uCookie = (uint)RandomNumberGenerator.GetInt32(int.MaxValue);
            }
            while (uCookie == 0);
            return uCookie;
        }
    }
}
