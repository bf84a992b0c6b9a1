namespace AssemblyCSharp
{
    /// <summary>
    /// 玩家行为记录类型
    /// </summary>
    public enum BehaviourRecordType
    {
        BR_DUNGEON = 0,
    }
}
