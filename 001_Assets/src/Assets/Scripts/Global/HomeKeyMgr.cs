/*
 * Handles return from background. SetHomeKeyType records how the app left and RecordPauseTime
 * stamps the synced time. On return, CheckHomeKeyType consumes that type, and for Pause with a
 * live world it raises IsRefreshWorld. Once server time is resynced, DelayRefreshWorld clears the
 * flag and, in a timed dungeon, recomputes the time left and sends it to the combat screen.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 切到后台（Home键）的处理：暂停期间本地计时停止，回到游戏后等服务器时间同步（S2C_SyncSrDataTime）
    /// 再按服务器时间刷新游戏世界中的计时（限时副本的剩余时间）。
    /// </summary>
    public class HomeKeyMgr : Singleton<HomeKeyMgr>
    {
        //进入限时副本的服务器时间
        public long m_EnterDungeonTime;

        private HomeKeyType m_eHomeKeyType = HomeKeyType.None;
        private long m_lPauseTime;
        private bool m_bIsRefreshWorld = false;

        //回到游戏后，等待服务器时间同步后刷新世界
        public bool IsRefreshWorld
        {
            get { return m_bIsRefreshWorld; }
        }

        public void RecordPauseTime()
        {
            m_lPauseTime = BtDateTime.GetNowTime_t();
        }

        public void SetHomeKeyType(HomeKeyType eHomeKeyType)
        {
            m_eHomeKeyType = eHomeKeyType;
        }

        /// <summary>
        /// 回到游戏
        /// </summary>
        public void CheckHomeKeyType()
        {
            HomeKeyType eHomeKeyType = m_eHomeKeyType;
            // Reset before testing, so one pause is handled only once.
            m_eHomeKeyType = HomeKeyType.None;
            if (eHomeKeyType == HomeKeyType.Pause && GameClient.Instance.p_kWorld != null)
            {
                m_bIsRefreshWorld = true;
                DebugConsole.Log("暂停时间：" + m_lPauseTime);
            }
        }

        /// <summary>
        /// 服务器时间已同步：限时副本按服务器时间重算剩余时间
        /// </summary>
        public void DelayRefreshWorld()
        {
            // Cleared first, so the flag drops even when no dungeon needs refreshing.
            m_bIsRefreshWorld = false;
            World kWorld = GameClient.Instance.p_kWorld;
            if (kWorld == null || kWorld.p_eWorldType != WorldType.DUNGEON)
            {
                return;
            }
            WorldValue kWorldValue = kWorld.p_kWorldValue;
            if (kWorldValue.m_eDungeonOverTerm != DungeonOverTerm.IN_TIME)
            {
                return;
            }
            // Example: entered at 1000, now 1030, limit 60 gives 30 seconds left; past the limit
            // the result clamps to 0.
            float fPassedTime = BtDateTime.GetNowTime_t() - m_EnterDungeonTime;
            float fLeftTime = Mathf.Max(0f, kWorldValue.m_fDungeonOverTermValue - fPassedTime);
            UIMgr.instance.SendMessage<UIDungeonCombat, float>("SetLimitTime", fLeftTime);
        }
    }
}
