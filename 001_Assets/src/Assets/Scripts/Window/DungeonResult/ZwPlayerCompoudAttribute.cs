/*
 * Seven string constants, each holding the same text as its own identifier, so code can name these
 * attributes without literal strings.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 玩家合成属性名
    /// </summary>
    public static class ZwPlayerCompoudAttribute
    {
        public const string hpmax = "hpmax";
        public const string phyatk = "phyatk";
        public const string magatk = "magatk";
        public const string peeratk = "peeratk";
        public const string phydef = "phydef";
        public const string magdef = "magdef";
        public const string peerdef = "peerdef";
    }
}
