/*
 * Table row: BuyTimes is the purchase ordinal, Consume its cost.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 购买体力：第几次购买与消耗
    /// </summary>
    public class BuyTireTableInfo
    {
        public uint BuyTimes;
        public uint Consume;
    }
}
