/*
 * Reads the "version" text asset from Resources in Init and keeps it trimmed; if the asset is
 * missing or Init never ran, GetVersion returns an empty string.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 客户端资源版本：启动时从资源 version 读取
    /// </summary>
    public static class ClientVersion
    {
        private static string s_sVersion = string.Empty;

        public static void Init()
        {
            TextAsset kAsset = Resources.Load("version") as TextAsset;
            if (kAsset != null)
            {
                s_sVersion = kAsset.text.Trim();
            }
        }

        public static string GetVersion()
        {
            return s_sVersion;
        }
    }
}
