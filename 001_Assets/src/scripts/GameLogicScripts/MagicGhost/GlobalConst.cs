namespace AssemblyCSharp
{
    /// <summary>
    /// 魔宠系统用到的属性名与物品类型
    /// </summary>
    public static class GlobalConst
    {
        public const string ATTRIBUTE_LEVEL = "level";
        public const string ATTRIBUTE_ITEM_TYPE = "itemtype";
        /// <summary>
        /// 当前挑战的魔魂
        /// </summary>
        public const string ATTRIBUTE_MG_CHALLENGE = "mgchallenge";
        /// <summary>
        /// 服务器刷新的魔魂列表（以;分隔的物品ID）
        /// </summary>
        public const string ATTRIBUTE_MG_LIST = "mglist";
        /// <summary>
        /// 已解锁的魔魂（以;分隔的物品ID）
        /// </summary>
        public const string ATTRIBUTE_MG_GET_RECORD = "mggetrecord";
        /// <summary>
        /// 是否是Boss魔宠
        /// </summary>
        public const string ATTRIBUTE_MG_BOSS = "bebossmagic";
        public const int ITEM_SORT_MAGICGHOST = (int)ItemSort.ITEM_MAGICGHOST;
        /// <summary>
        /// 魔宠碎片（entry way 类道具）
        /// </summary>
        public const int ITEM_SORT_ENTRYWAY = 18;
        /// <summary>
        /// 魔宠任务道具
        /// </summary>
        public const int ITEM_SORT_MG_TASK = 19;
    }
}
