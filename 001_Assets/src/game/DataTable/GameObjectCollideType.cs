namespace AssemblyCSharp
{
    /// <summary>
    /// 特效的碰撞方式
    /// </summary>
    public enum GameObjectCollideType
    {
        ONCE = 0,
        PERIOD,
    }
}
