namespace AssemblyCSharp
{
    /// <summary>
    /// 切到后台的方式
    /// </summary>
    public enum HomeKeyType
    {
        None = 0,
        Pause,
    }
}
