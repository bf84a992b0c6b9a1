/*
 * Registry of item templates keyed by template id. CreateItem hands out clones, while
 * GetItemTemplet returns the stored template itself. Creator is the hook that Item.Clone uses to
 * pick the concrete type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AssemblyCSharp
{

public sealed class ItemFactory : Singleton<ItemFactory>
{
    private Dictionary<uint, Item> m_itemTempletDict = new Dictionary<uint, Item>();
    private IItemCreator m_creator;

    public Item GetItemTemplet(uint itemId)
    {
        if (m_itemTempletDict.Keys.Contains(itemId))
        {
            return m_itemTempletDict[itemId];
        }
        return null;
    }

    public Item CreateItem(uint itemId)
    {
        Item item = GetItemTemplet(itemId);
        // An unknown id throws instead of returning null.
        if (item == null)
            throw new System.Exception("物品：" + itemId + "不存在");
        return item.Clone();
    }

    public void ClearAllItemTemplet()
    {
        m_itemTempletDict.Clear();
    }

    public void AddItemTemplet(Item item)
    {
        // The first template added for an id is kept; any later one with the same id is logged and
        // dropped.
        if (m_itemTempletDict.ContainsKey(item.ID))
        {
            Debug.LogError("物品模板已存在：" + item.ID);
            return;
        }
        m_itemTempletDict.Add(item.ID, item);
    }

    public IItemCreator Creator
    {
        get { return m_creator; }
        set { m_creator = value; }
    }
}

}
