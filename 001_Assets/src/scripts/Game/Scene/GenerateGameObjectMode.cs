/*
 * Entity model creation modes; CLONE is zero, so it is the default value.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 生成实体模型的方式
    /// </summary>
    public enum GenerateGameObjectMode
    {
        CLONE = 0,
        UNIQUE,
        POOL,
    }
}
