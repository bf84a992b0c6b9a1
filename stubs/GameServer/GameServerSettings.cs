// The game server's plain stand-in: its settings (server.settings, plain key=value lines; a port of 0 = a free port).
using System;
using System.Globalization;
using System.IO;

namespace GameServerStandIn
{
    public class GameServerSettings
    {
        private const string STREAMING_ASSETS = "001_Assets/src/Assets/StreamingAssets";

        public int p_nLoginPort { get; set; }
        public int p_nGamePort { get; set; }
        public int p_nChatPort { get; set; }
        public int p_nHttpPort { get; set; }
        /// <summary>The level a new role starts at (role_level; 1 when not set).</summary>
        public uint p_uRoleLevel { get; set; } = 1;

        /// <summary>The money a new role starts with (role_money; 0 when not set).</summary>
        public uint p_uRoleMoney { get; set; }
        /// <summary>New roles also get a drawing and its materials (role_drawings=1).</summary>
        public bool p_bRoleDrawings { get; set; }
        /// <summary>New roles also get a skill book and five of its fragments (role_skillbooks=1).</summary>
        public bool p_bRoleSkillBooks { get; set; }
        /// <summary>The title level a new role starts at (role_title; 0 when not set).</summary>
        public uint p_uRoleTitle { get; set; }
        /// <summary>The free plunders a new role's gold-island tree has left today (role_plunders; 3 when not set).</summary>
        public uint p_uRolePlunders { get; set; } = 3;

        /// <summary>The game's streaming-assets folder; null or empty: the repo's, found above the program.</summary>
        public string p_sDataPath { get; set; }

        /// <summary>Reads login_port, game_port, chat_port, http_port, role_level and data; '#' starts a comment line.</summary>
        public static GameServerSettings Load(string sFile)
        {
            GameServerSettings kSettings = new GameServerSettings();
            string sFolder = Path.GetDirectoryName(Path.GetFullPath(sFile));
            foreach (string sRawLine in File.ReadAllLines(sFile))
            {
                string sLine = sRawLine.Trim();
                int nEqual = sLine.IndexOf('=');
                if (sLine.Length == 0 || sLine.StartsWith("#") || nEqual < 0)
                {
                    continue;
                }
                string sKey = sLine.Substring(0, nEqual).Trim();
                string sValue = sLine.Substring(nEqual + 1).Trim();
                switch (sKey)
                {
                    case "login_port":
                        kSettings.p_nLoginPort = int.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "game_port":
                        kSettings.p_nGamePort = int.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "chat_port":
                        kSettings.p_nChatPort = int.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "http_port":
                        kSettings.p_nHttpPort = int.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "role_money":
                        kSettings.p_uRoleMoney = uint.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "role_level":
                        kSettings.p_uRoleLevel = uint.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "role_title":
                        kSettings.p_uRoleTitle = uint.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "role_plunders":
                        kSettings.p_uRolePlunders = uint.Parse(sValue, CultureInfo.InvariantCulture);
                        break;
                    case "role_drawings":
                        kSettings.p_bRoleDrawings = sValue == "1";
                        break;
                    case "role_skillbooks":
                        kSettings.p_bRoleSkillBooks = sValue == "1";
                        break;
                    case "data":
                        kSettings.p_sDataPath = sValue.Length == 0 ? FindStreamingAssets(sFolder) : Path.GetFullPath(Path.Combine(sFolder, sValue));
                        break;
                    default:
                        throw new FormatException(sFile + ": unknown setting " + sKey);
                }
            }
            return kSettings;
        }

        /// <summary>The data folder to read: the one set, else the repo's found above the program.</summary>
        internal string GetDataPath()
        {
            if (!string.IsNullOrEmpty(p_sDataPath))
            {
                return p_sDataPath;
            }
            string sFound = FindStreamingAssets(AppContext.BaseDirectory);
            return sFound != null ? sFound : Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        }

        private static string FindStreamingAssets(string sFrom)
        {
            for (DirectoryInfo kDir = new DirectoryInfo(sFrom); kDir != null; kDir = kDir.Parent)
            {
                string sPath = Path.Combine(kDir.FullName, STREAMING_ASSETS);
                if (Directory.Exists(sPath))
                {
                    return sPath;
                }
            }
            return null;
        }
    }
}
