namespace AssemblyCSharp
{
    /// <summary>
    /// 魔宠管理器关心的事件来源
    /// </summary>
    public enum CareEventType
    {
        PACKET = 0,
        PLAYER,
    }
}
