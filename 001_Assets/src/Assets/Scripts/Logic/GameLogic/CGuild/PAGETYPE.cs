namespace AssemblyCSharp
{
    /// <summary>
    /// 帮派界面的分页（与 BangPaiPages 同值）
    /// </summary>
    public enum PAGETYPE
    {
        TYPE_MEMBER = (int)BangPaiPages.XinXi,
        TYPE_GUILD_LIST = (int)BangPaiPages.LieBiao,
    }
}
