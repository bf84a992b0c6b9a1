namespace AssemblyCSharp
{
    /// <summary>
    /// 仙盟常量配置
    /// </summary>
    public class GuildConstVarConfig
    {
        // 开通
        public int OpenLevel;           		// 开通的人物等级
        public int OpenCost;					// 开通面板需要支付的金额
        // 参拜
        public int PrayTimes;           		// 参拜次数
        public int PrayStamina;					// 消耗体力
        public int PrayTreasure;				// 消耗仙盟资金
        public int PrayContribute;  			// 参拜所承载的贡献

        // 阵法
        public int TreeHPRate;
        public int MGExistTime;					// 阵法存在时间(h)

        // 仙盟创建条件
        public int CreateLevel;					// 创建仙盟最低等级
        public int CreateCost;					// 创建仙盟的金钱cost
        // 申请
        public int JionLevel;					// 申请加入的人物等级
        /// <summary>
        /// In minutes, while ProtectedTime and MGExistTime are in hours. Convert before comparing:
        /// 2 hours is 120 minutes.
        /// </summary>
        public int ApplyValidTime;				// 邀请和申请的有效时间: 分钟
        public int ApplyMaxCount;				// 申请列表最多容纳的申请数量
        public int ProtectedTime;				// 新人加入工会后，受到保护的时间:小时

        public int AssistantMaxCount;			// 仙盟最多容纳几个副盟
        public int GuildMaxLevel;				// 仙盟最高等级
    }
}
