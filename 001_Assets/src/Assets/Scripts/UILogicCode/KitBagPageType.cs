namespace AssemblyCSharp
{
    /// <summary>
    /// 背包页ID（与 KitBagePageDefine 同值）
    /// </summary>
    public enum KitBagPageType
    {
        KITBAG_PAGE_BACKBAG = (int)KitBagePageDefine.COMMON_KITBAG,
    }
}
