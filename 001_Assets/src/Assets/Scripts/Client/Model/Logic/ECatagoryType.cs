namespace AssemblyCSharp
{
    /// <summary>
    /// 物品适用的职业（物品的 itemprf）
    /// </summary>
    public enum ECatagoryType
    {
        /// <summary>
        /// ECT_All is 0 and the rest follow as 1, 2 and 3, so inserting a member in between shifts
        /// them.
        /// </summary>
        ECT_All = 0,
        ECT_Fencer,
        ECT_Alchemist,
        ECT_Assasin,
    }
}
