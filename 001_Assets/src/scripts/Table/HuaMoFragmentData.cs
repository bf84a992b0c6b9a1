/*
 * A plain record whose three unsigned fields stay zero until they are set.
 */
namespace AssemblyCSharp
{
    //化魔碎片合成表的一行：化魔ID，所需碎片ID与数量
    public class HuaMoFragmentData
    {
        public uint mID = 0;
        public uint mFragmentID = 0;
        public uint mCount = 0;
    }
}
