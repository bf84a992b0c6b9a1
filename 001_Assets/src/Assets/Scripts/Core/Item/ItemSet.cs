/*
 * Container of item instances keyed by guid, which sets each added item's Parent to itself. Items
 * come in through AddItem or through DeSerialize, which reads a count followed by item records and
 * builds each item from an ItemFactory template. Lookup by guid is direct, while lookup by
 * template id scans every item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AssemblyCSharp
{

public class ItemSet
{
    private Dictionary<ulong, Item> m_itemDict = new Dictionary<ulong, Item>();
    public ItemSet()
    {

    }

    /**
     * 添加物品
     */
    public void AddItem(Item item)
    {
        // Null items and guids already present are logged and ignored, so an existing item is
        // never replaced.
        if (item == null)
        {
            Debug.LogError("添加物品为空");
            return;
        }
        ulong guid = item.ItemGuid;
        if (m_itemDict.Keys.Contains(guid))
        {
            Debug.LogError("物品：" + guid + "已存在");
            return;
        }

        this.m_itemDict.Add(guid, item);
        item.Parent = this;
    }

    /**
     * 移除物品
     */
    public Item RemoveItem(ulong itemGuid)
    {
        // A missing guid is logged and gives null; otherwise the removed item is returned to the
        // caller.
        Item item = null;
        this.m_itemDict.TryGetValue(itemGuid, out item);
        if (item == null)
        {
            Debug.LogError("移除物品：" + itemGuid + "不存在");
            return null;
        }

        this.m_itemDict.Remove(itemGuid);

        return item;
    }

    /**
     * 销毁物品
     */
    public void DestoryItem(ulong itemGuid)
    {
        // Unlike RemoveItem, a missing guid is ignored without logging, and nothing is returned.
        Item item = null;
        this.m_itemDict.TryGetValue(itemGuid, out item);
        if (item != null)
        {
            this.m_itemDict.Remove(item.ItemGuid);
        }
    }

    public void DestoryAllItems()
    {
        this.m_itemDict.Clear();
    }

    /**
     * 根据物品guid获得物品
     */
    public Item GetItem(ulong itemGuid)
    {
        return this.m_itemDict.ContainsKey(itemGuid) ? m_itemDict[itemGuid] : null;
    }

    /**
     * 根据物品id获得物品（暂用）
     */
    public Item GetItem(uint itemId)
    {
        // Returns whichever matching item the dictionary enumeration reaches first, and that order
        // is not guaranteed when several items share an id.
        foreach (KeyValuePair<ulong, Item> pair in m_itemDict)
        {
            if (pair.Value.ID == itemId)
            {
                return pair.Value;
            }
        }
        return null;
    }

    public void DeSerialize(MemoryArchive memoryArchive)
    {
        // Each record is read in a fixed order: change-type byte, template id, guid, then the
        // item's own data. The writer must use exactly this order, or every later field is
        // misread. Items already in the set are kept, and a record whose guid is already present
        // is dropped by AddItem.
        uint count = memoryArchive.GetUInt();
        for (int i = 0; i < (long)count; ++i)
        {
            EChangedType eCType = (EChangedType)memoryArchive.GetByte();
            Item pItem = null;
            uint uItemId = memoryArchive.GetUInt();
            // Throws if the template id is not registered.
            pItem = ItemFactory.Instance.CreateItem(uItemId);
            pItem.ItemGuid = memoryArchive.GetULong();
            pItem.DeSerialize(memoryArchive);

            this.AddItem(pItem);
        }
    }

    /**
     * 根据物品id获得物品（暂用）
     */
    public List<Item> GetItems(uint itemId)
    {
        // Returns a new list, which is empty when nothing matches.
        List<Item> itemList = new List<Item>();
        foreach (KeyValuePair<ulong, Item> pair in m_itemDict)
        {
            if (pair.Value.ID == itemId)
            {
                itemList.Add(pair.Value);
            }
        }
        return itemList;
    }


    public Dictionary<ulong, Item> ItemDict
    {
        get { return m_itemDict; }
    }

    public void ComputeFomulaAttributeResult()
    {
        foreach (KeyValuePair<ulong, Item> item in m_itemDict)
        {
            item.Value.ComputeFomulaAttributeResult();
        }
    }
}

}
