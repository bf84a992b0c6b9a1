namespace AssemblyCSharp
{
    /// <summary>
    /// 朝向：右为1，左为-1
    /// </summary>
    public enum Direction
    {
        LEFT = -1,
        RIGHT = 1,
    }
}
