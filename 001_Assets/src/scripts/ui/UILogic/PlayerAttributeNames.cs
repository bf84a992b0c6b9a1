namespace AssemblyCSharp
{
    /// <summary>
    /// 心法界面用到的玩家属性名
    /// </summary>
    public static class PlayerAttributeNames
    {
        public const string Level = "level";
        /// <summary>
        /// 修为
        /// </summary>
        public const string CurMp = "skillpoint";
        /// <summary>
        /// 心法修炼记录
        /// </summary>
        public const string MenPracticeRecord = "menpracticerecord";
    }
}
