/*
 * Plain enum with no behavior; None marks no source.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 战斗力变化的来源系统（配置表中的名字）
    /// </summary>
    public enum CombatPowerType
    {
        None = 0,
        /// <summary>
        /// Members after None count up from 1, so inserting one mid-list renumbers every member
        /// after it.
        /// </summary>
        QiangHua,
        OneKeyQiangHua,
        JingLian,
        XiLian,
        XiLianJiHuo,
        XiLianSuo,
        BaoShi,
        ShengJi,
        SkillZhuangBei,
        ZhuDongSkillUp,
        XinFa,
        HuaMoPeiYu,
        MoHunZhuangBei,
        MoHunShengJi,
        MoHunQualityUp,
        MoHunSkillUp,
        MoHunChuanCheng,
        YuanLing,
        YuanLingRongHe,
        YuanLingShengJi,
        YuanLingShuaXin,
        YuanLingSuo,
    }
}
