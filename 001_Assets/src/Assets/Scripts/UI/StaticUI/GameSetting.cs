/*
 * A singleton wrapper over PlayerPrefs. Every getter reads the stored value afresh and every
 * setter writes straight through, so nothing is cached and the values persist wherever PlayerPrefs
 * does. The volumes default to 1, the light setting to off and vibration to on, and the booleans
 * are stored as the ints 1 and 0.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 玩家的系统设置，保存在 PlayerPrefs 中
    /// </summary>
    public class GameSetting : Singleton<GameSetting>
    {
        private const string SOUND_VALUE = "SoundValue";
        private const string MUSIC_VALUE = "MusicValue";
        private const string SYS_LIGHT = "SysLight";
        private const string VIBRATE = "Vibrate";
        private const string IGNORE_ANNOUNCEMENT = "IgnoreAnnouncement";

        /// <summary>
        /// 音效音量
        /// </summary>
        public float SoundValue
        {
            get { return PlayerPrefs.GetFloat(SOUND_VALUE, 1f); }
            set { PlayerPrefs.SetFloat(SOUND_VALUE, value); }
        }

        /// <summary>
        /// 背景音乐音量
        /// </summary>
        public float MusicValue
        {
            get { return PlayerPrefs.GetFloat(MUSIC_VALUE, 1f); }
            set { PlayerPrefs.SetFloat(MUSIC_VALUE, value); }
        }

        /// <summary>
        /// 系统灯光（阴影）
        /// </summary>
        public bool SysLight
        {
            // Any nonzero stored int reads as true, so a value of 2 written elsewhere still counts
            // as on.
            get { return PlayerPrefs.GetInt(SYS_LIGHT, 0) != 0; }
            set { PlayerPrefs.SetInt(SYS_LIGHT, value ? 1 : 0); }
        }

        /// <summary>
        /// 震动
        /// </summary>
        public bool Vibrate
        {
            // Defaults to on when the key has never been written.
            get { return PlayerPrefs.GetInt(VIBRATE, 1) != 0; }
        }

        /// <summary>
        /// 不再显示公告的日期
        /// </summary>
        public string IgnoreAnnouncement
        {
            // Returns an empty string when the key has never been written.
            get { return PlayerPrefs.GetString(IGNORE_ANNOUNCEMENT, string.Empty); }
            set { PlayerPrefs.SetString(IGNORE_ANNOUNCEMENT, value); }
        }
    }
}
