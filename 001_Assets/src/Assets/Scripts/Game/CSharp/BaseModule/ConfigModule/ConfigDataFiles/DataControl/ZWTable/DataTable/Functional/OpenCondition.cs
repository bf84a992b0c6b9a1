
namespace AssemblyCSharp
{
    /// <summary>
    ///  开启条件
    /// </summary>
    public class OpenCondition
    {
        //条件类型
        public OpenConditionType m_eOpenConditionType;           

        //玩家等级   
        public uint m_uPlayerLevel = 0;

        //关卡 
        public uint m_uWorldID = 0;

        //~完成某个任务
        public uint m_uTakeOrCompleteTaskSysID = 0;

        // ~道具
        public ItemSort m_eItemType = ItemSort.NONE;

        // ~前一个新手引导 
        public uint m_uBeforeNoviceGuideID = 0;

		//新手引导类型
		public GuideType m_eGuideType = GuideType.GT_NONE;

        //魔影
        public MagicGhostType m_eMagicGhostType = MagicGhostType.MT_NONE;
    }
}
