namespace AssemblyCSharp
{
    /// <summary>
    /// 背包页ID（与 KitBagePageDefine 同值）
    /// </summary>
    public enum BagPageType
    {
        /// <summary>
        /// The cast ties this value to KitBagePageDefine, so the two cannot drift apart.
        /// </summary>
        MainBag = (int)KitBagePageDefine.COMMON_KITBAG,
    }
}
