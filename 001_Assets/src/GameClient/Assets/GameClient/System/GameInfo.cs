/*
 * Keeps the logged-in player's session in one shared instance: the login type, the chosen server
 * and role, ids returned after login, and the server, channel and role lists. Some state lives
 * only in memory and is lost on restart. The account name, quick-login guid, last server name,
 * address and port, and last role id are kept in PlayerPrefs, so they outlive the process. Setting
 * RoleList reads the stored LastRoleId to move that role to the front, so LastRoleId must be
 * written before the list it should reorder. DelLoginInfo clears only part of the stored data.
 */
using System.Collections.Generic;
using vallerel;
using UnityEngine;
using System;

namespace AssemblyCSharp
{
    public class GameInfo : Singleton<GameInfo>
    {
        public enum LoginType
        {
            None = 0,
            AccountNameLogin = 1,
            QuickLogin = 2,
            SDKLogin = 3
        }

        /// <summary>
        /// A public field with no initializer, so it starts as None (0) until login code sets it.
        /// </summary>
        public LoginType m_LoginType;

        private List<BaseRoleInfo> m_roleList;
        private uint m_worldId;
        private uint m_sceneId;
        private uint m_serverId;
        /// <summary>
        /// Default occupation until PlayerOccupation is assigned.
        /// </summary>
        private uint m_occupation = 101u;
        private uint m_entityId;
        private string m_playerName;
        /// <summary>
        /// Both lists start empty rather than null; only their setters replace them, and they
        /// accept null as well.
        /// </summary>
        List<Server> m_serverList = new List<Server>();
        List<vallerel.ServerInfo> m_channelList = new List<vallerel.ServerInfo>();
        private uint m_cookieID;
        ServerInfo m_selectServer;
        ulong m_currentRoleId;

        long mLogonTime;

        private bool m_IsKicked;

        private string m_SdkMsg;

        /// <summary>
        /// Defaults to true until the ZiDongDengLu setter is called.
        /// </summary>
        private bool m_ZiDongDengLu = true;

        public bool ZiDongDengLu
        {
            get
            {
                return m_ZiDongDengLu;
            }
            set
            {
                m_ZiDongDengLu = value;
            }
        }

        /// <summary>
        /// Stored under the "account" key, with every set writing to PlayerPrefs; a read before any
        /// set returns PlayerPrefs' default, the empty string.
        /// </summary>
        public string Account
        {
            set
            {
                PlayerPrefs.SetString("account", value);
            }
            get
            {
                return PlayerPrefs.GetString("account");
            }
        }

        /// <summary>
        /// Held only in memory, unlike Account, so it is gone after a restart.
        /// </summary>
        private string m_Password;
        public string Password
        {
            set
            {
                m_Password = value;
            }
            get
            {
                return m_Password;
            }
        }
        private string m_UserID;
        public String UserID
        {
            get
            {
                return m_UserID;
            }
            set
            {
                m_UserID = value;
            }
        }
        /// <summary>
        /// Persisted like Account, but DelLoginInfo does not remove this key, so it survives that
        /// clear.
        /// </summary>
        public String QuickLoginGuid
        {
            set
            {
                PlayerPrefs.SetString("quickloginguid", value);
            }
            get
            {
                return PlayerPrefs.GetString("quickloginguid");
            }
        }
        public uint Cookie
        {
            set
            {
                m_cookieID = value;
            }
            get
            {
                return m_cookieID;
            }
        }

        private string m_GyCookie;
        public String GyCookie
        {
            get
            {
                return m_GyCookie;
            }
            set
            {
                m_GyCookie = value;
            }
        }

        /// <summary>
        /// 工作室防沉迷系统返回结果
        /// </summary>
        private Dictionary<string, string> m_sNorvarioFingerResult = new Dictionary<string, string>();

        /// <summary>
        /// 工作室防沉迷系统返回结果
        /// </summary>
        public Dictionary<string, string> NorvarioFingerResult
        {
            get
            {
                return m_sNorvarioFingerResult;
            }
            set
            {
                m_sNorvarioFingerResult = value;
            }
        }

        public List<Server> ServerList
        {
            get
            {
                return m_serverList;
            }
            set
            {
                m_serverList = value;
            }
        }
        /// <summary>
        /// 上次进入的服务器
        /// </summary>
        public string LastServerName
        {
            get
            {
                // The name is stored URL-escaped and unescaped on read, so the raw "ServerName"
                // pref holds escaped text, while this property round-trips the original name.
                return WWW.UnEscapeURL(PlayerPrefs.GetString("ServerName"));
            }
            set
            {
                PlayerPrefs.SetString("ServerName", WWW.EscapeURL(value));
            }
        }

        public string LastServerIP
        {
            set
            {
                PlayerPrefs.SetString("ServerIP", value);
            }
            get
            {
                return PlayerPrefs.GetString("ServerIP");
            }
        }
        /// <summary>
        /// Stored as an int and cast back to ushort; a missing key reads as 0.
        /// </summary>
        public ushort LastServerPort
        {
            set
            {
                PlayerPrefs.SetInt("ServerPort", value);
            }
            get
            {
                return (ushort)PlayerPrefs.GetInt("ServerPort");
            }
        }

        /// <summary>
        /// Null until first set, since m_roleList has no initializer.
        /// </summary>
        public List<BaseRoleInfo> RoleList
        {
            get
            {
                return m_roleList;
            }
            set
            {
                // The setter always builds a fresh list, so the caller's list is not kept and
                // later changes to it are not seen here. Passing null throws at value.Count.
                m_roleList = new List<BaseRoleInfo>();
                ulong lastroleid = LastRoleId;
                for (int i = 0; i < value.Count; i++)
                {
                    // A role whose id equals LastRoleId goes to index 0 and the others keep their
                    // relative order. Example: [A(5), B(7), C(9)] with LastRoleId 7 becomes [B, A,
                    // C]. With no stored id, the sentinel ulong.MaxValue matches only a role that
                    // has that exact id.
                    if (value[i].uRoleID == lastroleid)
                    {
                        m_roleList.Insert(0, value[i]);
                    }
                    else
                    {
                        m_roleList.Add(value[i]);
                    }
                }
            }
        }

        public ulong LastRoleId
        {
            get
            {
                string str = PlayerPrefs.GetString("RoleId");
                if (string.IsNullOrEmpty(str))
                {
                    // ulong.MaxValue stands for "no stored role".
                    return ulong.MaxValue;
                };
                // ulong.Parse throws on text that is not a number. The setter writes only
                // value.ToString(), which parses back.
                return ulong.Parse(str);
            }
            set
            {
                PlayerPrefs.SetString("RoleId", value.ToString());
            }
        }
        public uint WorldId
        {
            get
            {
                return m_worldId;
            }
            set
            {
                m_worldId = value;
            }
        }
        public uint SceneId
        {
            get
            {
                return m_sceneId;
            }
            set
            {
                m_sceneId = value;
            }
        }
        public uint ServerId
        {
            get
            {
                return m_serverId;
            }
            set
            {
                m_serverId = value;
            }
        }
        public uint PlayerOccupation
        {
            get
            {
                return m_occupation;
            }
            set
            {
                m_occupation = value;
            }
        }

        public string PlayerName
        {
            get
            {
                return m_playerName;
            }
            set
            {
                m_playerName = value;
            }
        }

        public uint EntityId
        {
            get
            {
                return m_entityId;
            }
            set
            {
                m_entityId = value;
            }
        }

        public bool IsInTown
        {
            get
            {
                // Read live from GameClient's current world on each access, so
                // GameClient.Instance.p_kWorld must be non-null whenever this or IsInDungeon is
                // read.
                return GameClient.Instance.p_kWorld.p_eWorldType == WorldType.TOWN;
            }
        }

        public bool IsInDungeon
        {
            get
            {
                return GameClient.Instance.p_kWorld.p_eWorldType == WorldType.DUNGEON;
            }
        }

        /// <summary>
        /// Removes the stored login and last-server keys, but leaves "RoleId" and "quickloginguid"
        /// in place. In-memory fields such as Password, Cookie and the lists are untouched.
        /// </summary>
        public void DelLoginInfo()
        {
            PlayerPrefs.DeleteKey("account");
            PlayerPrefs.DeleteKey("password");
            PlayerPrefs.DeleteKey("ServerName");
            PlayerPrefs.DeleteKey("ServerIP");
            PlayerPrefs.DeleteKey("ServerPort");
        }

        public List<vallerel.ServerInfo> ChannelList
        {
            get { return m_channelList; }
            set { m_channelList = value; }
        }

        public ulong CurrentRoleId
        {
            get { return m_currentRoleId; }
            set { m_currentRoleId = value; }
        }

        public ServerInfo SelectServer
        {
            get
            {
                // Until a server is assigned, the getter falls back to the first server of the
                // first group in SelectServerState. It recomputes that fallback on every read
                // without storing it. Both the group list and that group's server list must be
                // non-empty, or the [0] index throws.
                if (m_selectServer == null)
                {
                    string initServerName = SelectServerState.m_servergroupList[0];
                    List<ServerInfo> groupServers = SelectServerState.GetGroupServers(initServerName);
                    return groupServers[0];
                }
                return m_selectServer;
            }
            set
            {
                m_selectServer = value;
            }
        }

        public long LogonTime
        {
            get { return mLogonTime; }
            set { mLogonTime = value; }
        }

        public bool IsKicked
        {
            get { return m_IsKicked; }
            set { m_IsKicked = value; }
        }

        public string SDKMsg
        {
            get { return m_SdkMsg; }
            set { m_SdkMsg = value; }
        }
    }
}
