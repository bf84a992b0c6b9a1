namespace AssemblyCSharp
{
    /// <summary>
    /// 帮派界面的分页（名字即面板名 Panel_X 与分页类 UIBangPaiX）
    /// </summary>
    public enum BangPaiPages
    {
        XinXi = 0,
        MoHun,
        LieBiao,
        Boss,
        Max,
    }
}
