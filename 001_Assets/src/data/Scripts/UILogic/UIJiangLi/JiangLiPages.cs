namespace AssemblyCSharp
{
    /// <summary>
    /// 奖励界面的分页（名字即面板名 Panel_X 与分页类 UIJiangLiX，页签 ToggleN 对应第 N-1 页）
    /// </summary>
    public enum JiangLiPages
    {
        Qiandaojiangli = 0,
        Meirijiangli,
        Dengji,
        Touxianjiangli,
        Libao,
        Max,
    }
}
