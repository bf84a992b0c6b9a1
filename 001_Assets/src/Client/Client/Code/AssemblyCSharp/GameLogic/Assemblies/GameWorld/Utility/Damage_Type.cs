/*
 * Damage result kinds; EXPOSEARMORANDCRIT (4) marks armour exposure and a crit together.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 伤害类型（配置表中的名字）
    /// </summary>
    public enum Damage_Type
    {
        NORMAL = 0,
        MISS,
        CRIT,
        EXPOSEARMOR,
        EXPOSEARMORANDCRIT,
    }
}
