/*
 * Model mirroring modes, where NONE is 0 and SCALE is 1.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 实体模型的镜像方式（配置表中的名字）
    /// </summary>
    public enum GameObjectReflectType
    {
        NONE = 0,
        SCALE,
    }
}
