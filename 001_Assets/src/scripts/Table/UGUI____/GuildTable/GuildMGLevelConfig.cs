/*
 * Holds one formation level's funds, entity template and its skills, each with a level cap.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 仙盟阵法等级配置
    /// </summary>
    public class GuildMGLevelConfig
    {

        public int Level; // 等级编号
        public int Treasure; // 等级所需仙域资金
        public string MGEntityTemplate; // 阵法实体模板
        /// <summary>
        /// Null until the object that builds this config assigns it.
        /// </summary>
        public List<GuildMGSkillConfig> MGSkillList;

        public class GuildMGSkillConfig
        {
            public uint ID;
            public int MaxLevel;
        }
    }
}
