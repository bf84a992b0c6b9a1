/*
 * The values 0 to 3 are explicit; ItemChangedType copies ECT_ADD and ECT_CHANGED by cast.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 属性、物品的变更类型（与同步数据中的变更字节同值）
    /// </summary>
    public enum EChangedType
    {
        ECT_NONE = 0,
        ECT_CHANGED = 1,
        ECT_DELETE = 2,
        ECT_ADD = 3,
    }
}
