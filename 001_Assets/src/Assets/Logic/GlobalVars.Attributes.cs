/*
 * Attribute key strings held as compile-time constants; ChatMgr's GetAttribute("name") uses the
 * same text as ATTR_NAME.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 常用的物品与玩家属性名
    /// </summary>
    public partial class GlobalVars
    {
        /// <summary>
        /// Because these are const, their values are copied into callers at compile time, so
        /// changing one needs dependent assemblies rebuilt.
        /// </summary>
        public const string ATTR_NAME = "name";
        public const string ATTR_LEVEL = "level";
        public const string ATTR_EXP = "exp";
        public const string ATTR_MONEY = "money";
        public const string ATTR_ICO = "ico";
        public const string ATTR_ATLAS = "atlas";
        public const string ATTR_ITEMCOLOR = "itemcolor";
        public const string ATTR_ITEMTIPS1 = "itemtips1";
        public const string ATTR_ITEMTIPS2 = "itemtips2";
        public const string AttributeNmae_item_type = "itemtype";
    }
}
