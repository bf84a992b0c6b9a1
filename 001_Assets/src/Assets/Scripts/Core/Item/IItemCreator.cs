using System;

namespace AssemblyCSharp
{
/// <summary>
/// 物品创建者(ItemFactory.Creator): 克隆物品模板时创建项目自己的物品类型
/// </summary>
public interface IItemCreator
{
    /// <summary>
    /// Gives the project's own Item object for itemId, into which the template is cloned.
    /// </summary>
    Item CreateItem(UInt32 itemId);
}
}
