namespace AssemblyCSharp
{
    /// <summary>
    /// 实体的固定朝向（配置表中的名字）
    /// </summary>
    public enum FixedType
    {
        NONE = 0,
        FACE_LEFT,
    }
}
