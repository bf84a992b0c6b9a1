/*
 * IET_MONEY is 0 and IET_MG is 1, by declaration order.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 掉落物实体类型（与服务器的掉落类型同值）
    /// </summary>
    public enum ItemEnityType
    {
        IET_MONEY = 0,
        IET_MG,
    }
}
