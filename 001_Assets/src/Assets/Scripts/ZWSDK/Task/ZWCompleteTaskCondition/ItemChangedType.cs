/*
 * Values are cast from EChangedType: AddNewItem equals ECT_ADD (3) and ItemInfoChg equals
 * ECT_CHANGED (1).
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 物品变更事件的操作（与 EChangedType 同值）
    /// </summary>
    public enum ItemChangedType
    {
        ItemChangedType_AddNewItem = (int)EChangedType.ECT_ADD,
        ItemChangedType_ItemInfoChg = (int)EChangedType.ECT_CHANGED,
    }
}
