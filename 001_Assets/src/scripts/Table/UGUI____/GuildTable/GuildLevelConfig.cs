/*
 * Holds one guild level's funds, member cap, formation level cap and per-function open flags.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 仙盟等级配置
    /// </summary>
    public class GuildLevelConfig
    {
        public int Level;              // 仙盟等级编号
        public int Treasure;           // 仙盟等级所需资金
        public int MemberCount;        // 仙盟成员数量上限
        public int MGMaxLevel;     // 可拥有的最高阵法等级
        /// <summary>
        /// Indexed by GuildFunction values, so it needs at least two entries before either check
        /// runs, or the indexer throws.
        /// </summary>
        public List<bool> OpenedFuction = new List<bool>();

        public enum GuildFunction
        {
            Pray = 0,
            MG = 1,
        }

        public bool ParyOpened()
        {
            return OpenedFuction[(int)GuildFunction.Pray];
        }

        public bool MGOpened()
        {
            return OpenedFuction[(int)GuildFunction.MG];
        }
    }
}
