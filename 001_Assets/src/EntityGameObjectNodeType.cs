namespace AssemblyCSharp
{
    /// <summary>
    /// 实体模型的节点
    /// </summary>
    public enum EntityGameObjectNodeType
    {
        ENTITY = 0,
        ANIMATE_SET,
        ANIMATE_TARGET,
        COLLIDER,
    }
}
