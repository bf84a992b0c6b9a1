/*
 * Holds one reward as two unsigned numbers, its type and its count.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 等级礼包中的一项奖励
    /// </summary>
    public class LevelGiftInfo
    {
        public uint Type;
        public uint Count;
    }
}
