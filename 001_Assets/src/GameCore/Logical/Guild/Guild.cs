/*
 * Holds a client-side snapshot of one guild, built from a GroupInfo record and its member records,
 * plus two objects derived from data tables: a GuildMG and a GuildBoss. The constructor copies the
 * scalar fields and converts each member record through SetMemberList. It then builds the MG from
 * the guild-level and MG-level configs and, for guild level 2 and above, fills the boss from the
 * boss table. Member queries and edits all go through the MemberList property, whose getter
 * re-sorts the shared list by Post on every read. RebuildMG replaces the MG object wholesale, and
 * MGUpgrade uses it to move one MG level up.
 */
using System;
using System.Collections.Generic;
using vallerel;

namespace AssemblyCSharp
{
    public class Guild
    {
        private UInt64 _Guid;
        private string _Name;
        private Int32 _Level;
        private Int32 _Treasure;
        /// <summary>
        /// Copied from the server's member count and kept apart from _MemberList, so AddMember and
        /// KickMember leave it unchanged.
        /// </summary>
        private Int32 _MemberCount;
        private string _LeaderName;
        private string _Notice;
        private UInt64 _LeaderID;
        /// <summary>
        /// Stays null unless the guild's level config has MGMaxLevel above 0 or RebuildMG has been
        /// called.
        /// </summary>
        private GuildMG _MagicGhost;
        private List<GuildMember> _MemberList;
        private Int32 _SortNum;
        /// <summary>
        /// Created eagerly so GuildBossData is never null, but its fields keep their defaults when
        /// the guild level is below 2.
        /// </summary>
        private GuildBoss _GuildBoss = new GuildBoss();

        public Guild(GroupInfo guildInfo, List<GropuMember> memberList)
        {
            _Name = guildInfo.sName;
            _Level = (int) guildInfo.uLevel;
            _Treasure = (int) guildInfo.uFortune;
            _Notice = guildInfo.sDeclare;
            _LeaderName = guildInfo.sLeaderName;
            _LeaderID = guildInfo.uLeaderId;
            _Guid = guildInfo.uGuid;
            _MemberCount = (int)guildInfo.uCurMemberCount;
            _SortNum = (int)guildInfo.uRank;
            // The list must exist before SetMemberList runs, because that method clears and fills
            // it through the MemberList getter.
            _MemberList = new List<GuildMember>();

            //设置成员数据
            SetMemberList(memberList);

            //构建元灵数据
            GuildTables tables = Singleton<DataTableMgr>.Instance.GetDataTable<GuildTables>(DataTableName.GUILD_TABLE);
            GuildLevelConfig levelConfig = tables.GetGuildLevelConfig(_Level);
            // A guild level whose config sets MGMaxLevel to 0 or less gets no MG, leaving
            // _MagicGhost null.
            if (levelConfig.MGMaxLevel > 0)
            {
                _MagicGhost = new GuildMG();
                _MagicGhost.Level = (int)guildInfo.uMonsterLevel;
                // A stored MG level of 0 is raised to 1, so the MG-level lookup below always uses
                // level 1 or higher; for example, uMonsterLevel 0 builds level-1 MG data.
                if(_MagicGhost.Level <= 0)
                {
                    _MagicGhost.Level = 1;
                }

                GuildMGLevelConfig MGLevelConfig = tables.GetGuildMGLevelConfig(_MagicGhost.Level);
                EntityTemplateTable entityTable =
                    Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                EntityTemplate mgTemplate = entityTable.GetEntityTemplate(MGLevelConfig.MGEntityTemplate);

                // The monster attributes come from the property set named by the entity template
                // that the MG-level config selects.
                _MagicGhost.MGData
                    = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)mgTemplate.m_nPropertySetID);
                _MagicGhost.MGTemplate = mgTemplate;
                _MagicGhost.EntityTempateName = MGLevelConfig.MGEntityTemplate;

                // Only the skill IDs are kept, in config order.
                for (int i = 0; i < MGLevelConfig.MGSkillList.Count; i++)
                {
                    _MagicGhost.MGSkillList.Add(MGLevelConfig.MGSkillList[i].ID);
                }
            }

            //构建元灵首领数据
            if (guildInfo.uLevel >= 2u)
            {
                _GuildBoss.BoosLevel = guildInfo.uGroupBossLevel;
                _GuildBoss.BossRemainHp = guildInfo.uGroupBossRemainHp;
                // Assigning this property also sends a Refresh message to the UIBangPai window.
                _GuildBoss.GroupBossState = guildInfo.uGroupBossState;
                if(_GuildBoss.GroupBossState == GroupInfo.GroupBossState.OPENED)
                {
                    UInt64 uiStartTime = guildInfo.tOpenGroupBossTime; ;
                    UInt64 uiCurrentTime = (UInt64)BtDateTime.GetNowTime_t();
                    // The subtraction is unsigned, so a start time later than now wraps to a huge
                    // value that becomes negative when cast to Int64 and lands in the zero branch.
                    Int64 uiDiffTime = (Int64)(uiCurrentTime - uiStartTime);
                    // The run is capped at a window of 1800. Start 1000 and now 1300 give a
                    // difference of 300 and leave 1500. A difference of 2000, or of 0, gives 0.
                    if(uiDiffTime > 1800 || uiDiffTime <=0)
                    {
                        _GuildBoss.RemainRunTime = 0f;
                    }
                    else
                    {
                        _GuildBoss.RemainRunTime = (Int64)1800 - uiDiffTime;
                    }
                }
                
                GroupBossTable bossTable
                    = Singleton<DataTableMgr>.Instance.GetDataTable<GroupBossTable>(DataTableName.GROUP_BOSS_TABLE);
                // The boss always reuses the entity template of MG level 1, whatever the guild's
                // current MG level is.
                GuildMGLevelConfig MGLevelConfig = tables.GetGuildMGLevelConfig(1);
                EntityTemplateTable entityTable =
                    Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                EntityTemplate mgTemplate = entityTable.GetEntityTemplate(MGLevelConfig.MGEntityTemplate);
                _GuildBoss.BossData
                    = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)mgTemplate.m_nPropertySetID);
                // The template's hpmax is overwritten with the boss-table HP for the boss level.
                // It is then read back as a uint, so BossMaxHp matches the value now set on the
                // monster data.
                _GuildBoss.BossData.GetAttribute("hpmax").AttributeValue.Value = bossTable.GetBossHp(guildInfo.uGroupBossLevel);
                _GuildBoss.BossMaxHp = _GuildBoss.BossData.GetAttribute("hpmax").AttributeValue.AsUInt();
                _GuildBoss.BossTemplate = mgTemplate;
                _GuildBoss.BossEntityTempateName = MGLevelConfig.MGEntityTemplate;
            }
        }

        public UInt64 GuildGuid
        {
            get { return this._Guid; }
        }

        public string Name
        {
            get { return this._Name; }
        }

        public Int32 Level
        {
            get { return this._Level; }
            set { this._Level = value; }
        }

        public Int32 Treasure
        {
            get { return this._Treasure; }
            set { this._Treasure = value; }
        }

        public GuildBoss GuildBossData
        {
            get { return this._GuildBoss; }
        }

        public GuildMG GuildMagicGhost
        {
            get { return this._MagicGhost; }
        }

        public string Notice
        {
            get { return this._Notice; }
            set { this._Notice = value; }
        }

        /// <summary>
        /// 当前成员数量
        /// </summary>
        public Int32 MemberCount
        {
            get { return this._MemberCount; }
            set { this._MemberCount = value; }
        }

        /// <summary>
        /// 组长名字
        /// </summary>
        public string LeaderName
        {
            get { return this._LeaderName; }
            set { this._LeaderName = value; }
        }

        /// <summary>
        /// 组长ID
        /// </summary>
        public UInt64 LeaderID
        {
            get { return this._LeaderID; }
            set { this._LeaderID = value; }
        }

        /// <summary>
        /// 帮派排行
        /// </summary>
        public Int32 SortNum
        {
            get { return this._SortNum; }
            set { this._SortNum = value; }
        }

        /// <summary>
        /// 成员列表
        /// </summary>
        public List<GuildMember> MemberList
        {
            // Each read sorts the stored list in place by ascending Post with a bubble sort and
            // returns the same list object, so callers see and modify the internal list. Swapping
            // only on strictly greater keeps members with equal Post in their existing order.
            get
            {
                //目前为简化代码，采用冒泡法排列
                int len = this._MemberList.Count;
                for (int i = len; i > 0; i--)
                {
                    for (int j = 0; j < i - 1; j++)
                    {
                        if (this._MemberList[j].Post > this._MemberList[j + 1].Post)
                        {
                            GuildMember temp = _MemberList[j];
                            this._MemberList[j] = this._MemberList[j + 1];
                            this._MemberList[j + 1] = temp;
                        }
                    }
                }

                return this._MemberList;
            }
        }

        /// <summary>
        /// 修改成员职位
        /// </summary>
        /// <param name="uGuid">成员ID</param>
        /// <param name="post">职位Post</param>
        /// <returns></returns>
        public bool ChangeMemberPost(UInt64 uGuid,GuildPost post)
        {
            // Changes only the first member with the matching ID and returns false when no member
            // matches. The member's new position in the order appears at the next MemberList read.
            for (int i = 0; i < MemberList.Count; i++)
            {
                if (MemberList[i].MemGuid == uGuid)
                {
                    MemberList[i].Post = post;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 踢出成员
        /// </summary>
        /// <param name="uGuid">成员ID</param>
        public void KickMember(UInt64 uGuid)
        {
            // Removes only the first match; an unknown ID does nothing.
            for (int i = 0; i < MemberList.Count; i++)
            {
                if (MemberList[i].MemGuid == uGuid)
                {
                    MemberList.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// 获取副帮主个数
        /// </summary>
        /// <returns>副帮主个数</returns>
        public Int32 GetAssistantCount()
        {
            Int32 nAssistant = 0;
            for (int i = 0; i < MemberList.Count; i++)
            {
                if (MemberList[i].Post == GuildPost.AssistantLeader)
                {
                    nAssistant++;
                }
            }
            return nAssistant;
        }

        /// <summary>
        /// 增加成员
        /// </summary>
        /// <param name="guildMember">成员对象</param>
        public void AddMember(GuildMember guildMember)
        {
            // Appends without checking for an existing member with the same ID; the next
            // MemberList read sorts it into place by Post.
            MemberList.Add(guildMember);
        }

        /// <summary>
        /// 通过ID得到指定成员
        /// </summary>
        /// <param name="uGuid">成员ID</param>
        /// <returns>成员对象</returns>
        public GuildMember GetMember(UInt64 uGuid)
        {
            // Linear search that returns null when no member has the ID.
            for (int i = 0; i < MemberList.Count; i++)
            {
                if (MemberList[i].MemGuid == uGuid)
                {
                    return MemberList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 升级
        /// </summary>
        public void Upgrade()
        {
            // Only the level number changes; the MG and boss built from the old level stay as they
            // were.
            Level += 1;
        }

        public void MGUpgrade()
        {
            // Requires an existing MG, since it reads the current MG level and rebuilds at that
            // level plus one.
            int nextMG = GuildMagicGhost.Level + 1;

            RebuildMG(nextMG);
        }

        /// <summary>
        /// 设置成员列表
        /// </summary>
        /// <param name="memberList">成员列表数据</param>
        public void SetMemberList(List<GropuMember> memberList)
        {
            // A null list leaves the current members untouched, while an empty list clears them.
            if(null == memberList)
            {
                return;
            }
            MemberList.Clear();
            for (int i = 0; i < memberList.Count; i++)
            {
                GuildMember gm = new GuildMember(memberList[i]);
                this._MemberList.Add(gm);
            }
        }

        public void RebuildMG(int nMGLevel)
        {
            // A fresh GuildMG replaces the old one, so its skills and data are dropped rather than
            // merged. Unlike the constructor, this path neither checks MGMaxLevel nor raises a
            // level below 1.
            _MagicGhost = new GuildMG();
            _MagicGhost.Level = nMGLevel;

            GuildTables tables = Singleton<DataTableMgr>.Instance.GetDataTable<GuildTables>(DataTableName.GUILD_TABLE);
            GuildLevelConfig levelConfig = tables.GetGuildLevelConfig(_Level);
            GuildMGLevelConfig MGLevelConfig = tables.GetGuildMGLevelConfig(_MagicGhost.Level);
            EntityTemplateTable entityTable =
                Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            EntityTemplate mgTemplate = entityTable.GetEntityTemplate(MGLevelConfig.MGEntityTemplate);

            _MagicGhost.MGData
                = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)mgTemplate.m_nPropertySetID);
            _MagicGhost.MGTemplate = mgTemplate;
            _MagicGhost.EntityTempateName = MGLevelConfig.MGEntityTemplate;

            for (int i = 0; i < MGLevelConfig.MGSkillList.Count; i++)
            {
                _MagicGhost.MGSkillList.Add(MGLevelConfig.MGSkillList[i].ID);
            }
        }

    }
}
