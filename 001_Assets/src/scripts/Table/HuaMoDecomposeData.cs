/*
 * A plain record whose four unsigned fields stay zero until they are set.
 */
namespace AssemblyCSharp
{
    //化魔分解表的一行：化魔ID，分解得到的金币与物品
    public class HuaMoDecomposeData
    {
        public uint mID = 0;
        public uint mDropMoney = 0;
        public uint mDropItemID = 0;
        public uint mDropItemCount = 0;
    }
}
