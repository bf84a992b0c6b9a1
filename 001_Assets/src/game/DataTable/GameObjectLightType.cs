namespace AssemblyCSharp
{
    /// <summary>
    /// 特效的灯光方式
    /// </summary>
    public enum GameObjectLightType
    {
        NONE = 0,
        NODE,
    }
}
