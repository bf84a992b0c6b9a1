namespace AssemblyCSharp
{
    /// <summary>
    /// AI 策略（AI 表的一项）
    /// </summary>
    public class AIData
    {
        /// <summary>
        /// 跟随时与目标保持的最小距离，超出后在该半径内随机取点靠近
        /// </summary>
        public float MinAroundRange = 3f;
        /// <summary>
        /// 站立状态的时长，超时后重新决策
        /// </summary>
        public float StandTime = 1f;
    }
}
