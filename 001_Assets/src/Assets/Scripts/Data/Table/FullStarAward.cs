/*
 * A plain reward record whose ItemID is a separate unsigned field beside the signed Type.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 章节满星奖励中的一项：类型（大于4时为物品ID）、数量、说明
    /// </summary>
    public class FullStarAward
    {
        public int Type;
        public int Count;
        public string Describe;
        public uint ItemID;
    }
}
