/*
 * Icon choices for an image alert window; None is zero, the others follow.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 带图提示框的资源图标
    /// </summary>
    public enum AlertWindowSprType
    {
        None = 0,
        Money,
        Gold,
        Silver,
        SkillPoint,
        Tire,
        BangPaiCaiFu,
    }
}
