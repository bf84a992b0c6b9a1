namespace AssemblyCSharp
{
    /// <summary>
    /// 物品变更事件的操作（与 EChangedType 同值）
    /// </summary>
    public enum ItemOpType
    {
        ADD = (int)EChangedType.ECT_ADD,
    }
}
