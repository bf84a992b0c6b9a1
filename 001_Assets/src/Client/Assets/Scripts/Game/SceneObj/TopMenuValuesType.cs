namespace AssemblyCSharp
{
    /// <summary>
    /// 玩家头顶菜单的值（头顶板的图标数，VIP 是最后一个）
    /// </summary>
    public enum TopMenuValuesType
    {
        ValueNum = (int)HeadBoradType.VIP,
    }
}
