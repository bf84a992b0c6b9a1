/*
 * Display kinds for floating damage text; both BaoJi kinds make DamageNumScript pop larger.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 伤害数字的显示类型
    /// </summary>
    public enum DamageInfoType
    {
        Damage_None = 0,
        Damage_Hp,
        Damage_BaoJi,
        Damage_WenZiBaoJi,
        Damage_WenZiPoJia,
        Damage_Gold,
    }
}
