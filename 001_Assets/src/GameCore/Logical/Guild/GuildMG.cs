/*
 * Holds the data for a guild's MG: its level, the monster data and entity template it was built
 * from, and its skill IDs. Guild fills these fields when it creates or rebuilds the MG.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class GuildMG
    {
        private int _Level;

        private MonsterData _MGData;
        private string _EntityTempateName;
        private EntityTemplate _MGTemplate;
        /// <summary>
        /// Starts as an empty list so Guild can add skill IDs right after construction.
        /// </summary>
        private List<UInt32> _MGSkillList = new List<UInt32>();

        /// <summary>
        /// 元灵属性长数据
        /// </summary>
        public MonsterData MGData
        {
            get { return this._MGData; }
            set { _MGData = value; }
        }

        public EntityTemplate MGTemplate
        {
            get { return this._MGTemplate; }
            set { _MGTemplate = value; }
        }

        public string EntityTempateName
        {
            get { return this._EntityTempateName; }
            set { _EntityTempateName = value; }
        }

        /// <summary>
        /// 元灵技能列表
        /// </summary>
        public List<UInt32> MGSkillList
        {
            get { return this._MGSkillList; }
            set { this._MGSkillList = value; }
        }

        /// <summary>
        /// 元灵当前等级
        /// </summary>
        public int Level
        {
            // No bounds are enforced here; Guild raises a stored level of 0 to 1 at construction.
            get { return this._Level; }
            set { this._Level = value; }
        }


    }
}
