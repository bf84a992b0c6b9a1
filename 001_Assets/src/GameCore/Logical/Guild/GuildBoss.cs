/*
 * Holds the guild boss values read by the guild UI. Guild's constructor sets the level, HP, state,
 * remaining run time, monster data and template. The cooldown, harm list, MyHarm, MyRank and
 * KillBossName change only through their setters.
 */
using System;
using System.Collections.Generic;
using vallerel;

namespace AssemblyCSharp
{
    public class GuildBoss
    {
        private UInt32 m_uBossMaxHp;
        private UInt32 m_uBossLevel;
        private UInt32 m_uBossRemainHp;
        private MonsterData m_mBossData;
        private string m_sBossEntityTempateName;
        private EntityTemplate m_eBossTemplate;
        private float m_fRemainRunTime;
        private float m_fCoolingTime; // 冷却时间
        /// <summary>
        /// Null until HarmInfo is assigned; the setter stores the caller's list reference.
        /// </summary>
        private List<GroupBossHarmInfo> m_kHarmList;
        private UInt32 m_uMyRank;
        private UInt32 m_uMyHarm;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string m_sKillBossName = string.Empty;
        private GroupInfo.GroupBossState m_eGroupBossState;

        public GuildBoss()
        {
            
        }

        public UInt32 BossMaxHp
        {
            get { return m_uBossMaxHp; }
            set { m_uBossMaxHp = value; }
        }

        public UInt32 BoosLevel
        {
            get { return m_uBossLevel; }
            set { m_uBossLevel = value; }
        }

        public UInt32 BossRemainHp
        {
            get { return m_uBossRemainHp; }
            set { m_uBossRemainHp = value; }
        }

        public MonsterData BossData
        {
            get { return m_mBossData; }
            set { m_mBossData = value; }
        }

        public string BossEntityTempateName
        {
            get { return m_sBossEntityTempateName; }
            set { m_sBossEntityTempateName = value; }
        }

        public EntityTemplate BossTemplate
        {
            get { return m_eBossTemplate; }
            set { m_eBossTemplate = value; }
        }

        /// <summary>
        /// Guild's constructor stores the remainder of the 1800 window here. It is 0 when the
        /// difference between now and the start time is above 1800 or not above 0.
        /// </summary>
        public float RemainRunTime
        {
            get { return m_fRemainRunTime; }
            set { m_fRemainRunTime = value; }
        }



        public float CoolingTime
        {
            get
            {
                return this.m_fCoolingTime;
            }
            set
            {
                this.m_fCoolingTime = value;
            }
        }

        public GroupInfo.GroupBossState GroupBossState
        {
            get
            {
                return m_eGroupBossState;
            }
            set
            {
                m_eGroupBossState = value;
                // Every assignment, even of the same state, sends Refresh to the UIBangPai window
                // through UIMgr, so Guild's constructor triggers it as well.
                UIMgr.instance.SendMessage<UIBangPai>("Refresh");
            }
        }


        public List<GroupBossHarmInfo> HarmInfo
        {
            get
            {
                return m_kHarmList;
            }
            set
            {
                m_kHarmList = value;
            }
        }


        public string KillBossName
        {
            get
            {
                return m_sKillBossName;
            }
            set
            {
                m_sKillBossName = value;
            }
        }

        public UInt32 MyHarm
        {

            get { return m_uMyHarm; }
            set { m_uMyHarm = value; }
        }

        public UInt32 MyRank
        {
            get { return m_uMyRank; }
            set { m_uMyRank = value; }
        }

    }
}
