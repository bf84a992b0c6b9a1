namespace AssemblyCSharp
{
    /// <summary>
    /// 外观部件类型（配置表中的数字）
    /// </summary>
    public enum GearType
    {
        /// <summary>
        /// The members are the table's numbers: None is 0 and Wing is 1. Keep this order.
        /// </summary>
        None = 0,
        Wing,
    }
}
