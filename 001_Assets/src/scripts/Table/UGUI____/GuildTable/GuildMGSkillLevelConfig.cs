/*
 * Holds one skill level's contribution and currency upgrade costs.
 */
namespace AssemblyCSharp
{
    public class GuildMGSkillLevelConfig
    {
        public int Level;              // 技能等级
        public int Contribute;         // 升级所需的贡献
        public int Money;				// 升级所需的游戏币
    }
}
