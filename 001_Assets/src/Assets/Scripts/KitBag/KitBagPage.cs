/*
 * Holds the items of one bag page in ItemSet's ItemDict, keyed by GUID, and answers stacking
 * questions about them. It reports how many of an item ID the page holds, each cell's stack size
 * and stack limit, and how many new cells a batch of items would need. Stack sizes come from the
 * items' "itemcurcount" and "itemmaxcount" attributes, and a missing attribute counts as 1.
 * CellCount is only stored here and is never compared with UsedCellCount. Clone copies the page
 * ID, the cell count and a clone of every item.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{

/// <summary>
/// 包裹页：一页格子里的物品（物品的"itempgid"属性即页索引）
/// </summary>
public class KitBagPage : ItemSet
{
    private uint m_uPageID;         // 包裹页索引
    private int m_nCellCount;       // 格子数

    /// <summary>
    /// Only the page ID is set here, so CellCount stays 0 until a caller assigns it.
    /// </summary>
    public KitBagPage(uint uPageID)
    {
        m_uPageID = uPageID;
    }

    public uint PageID
    {
        get { return m_uPageID; }
    }

    public int CellCount
    {
        get { return m_nCellCount; }
        set { m_nCellCount = value; }
    }

    /**
     * 本页所有物品
     */
    public List<Item> GetPageItems()
    {
        // Returns a new list, so callers can change it without changing the page. The order
        // follows the dictionary's enumeration and is not guaranteed.
        return new List<Item>(ItemDict.Values);
    }

    /**
     * 移除物品
     */
    public void RemoveItem(Item item)
    {
        if (item == null)
        {
            return;
        }
        // Delegates to ItemSet's removal by GUID. A null item is ignored.
        RemoveItem(item.ItemGuid);
    }

    /**
     * 本页某种物品的总数（叠加数之和）
     */
    public uint GetItemCountByItemId(uint itemId)
    {
        uint count = 0;
        foreach (KeyValuePair<ulong, Item> pair in ItemDict)
        {
            if (pair.Value.ID == itemId)
            {
                // Adds up stack counts, not cells: two cells of the same ID holding 5 and 3 give
                // 8.
                count += GetStackCount(pair.Value);
            }
        }
        return count;
    }

    /**
     * 一格物品的叠加数
     */
    public static uint GetStackCount(Item item)
    {
        DynamicAttribute attribute = item.GetAttribute("itemcurcount");
        if (attribute == null)
        {
            // An item with no current-count attribute is an unstacked single and counts as 1.
            return 1;
        }
        return attribute.AttributeValue.AsUInt();
    }

    /**
     * 一格物品最多叠加数
     */
    public static uint GetStackMax(Item item)
    {
        DynamicAttribute attribute = item.GetAttribute("itemmaxcount");
        // A limit of zero is also treated as 1, which keeps the round-up division in
        // GetNeedCellCount from dividing by zero.
        if (attribute == null || attribute.AttributeValue.AsUInt() == 0)
        {
            return 1;
        }
        return attribute.AttributeValue.AsUInt();
    }

    /**
     * 已占用的格子数
     */
    public int UsedCellCount
    {
        // One cell per entry in ItemDict.
        get { return ItemDict.Count; }
    }

    /**
     * 放入这些物品（每个元素为一件）还需要的新格子数：先叠到未满的同种物品上
     */
    public int GetNeedCellCount(List<Item> items)
    {
        // First groups the incoming items by ID. Each list element counts as one, whatever its own
        // stack count, and null entries are skipped.
        Dictionary<uint, uint> countDict = new Dictionary<uint, uint>();
        Dictionary<uint, Item> templetDict = new Dictionary<uint, Item>();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == null)
            {
                continue;
            }
            uint itemId = items[i].ID;
            if (!countDict.ContainsKey(itemId))
            {
                countDict.Add(itemId, 0);
                templetDict.Add(itemId, items[i]);
            }
            countDict[itemId]++;
        }

        int needCells = 0;
        foreach (KeyValuePair<uint, uint> pair in countDict)
        {
            // The stack limit is taken from the first incoming item of that ID.
            uint stackMax = GetStackMax(templetDict[pair.Key]);
            uint left = pair.Value;
            // Uses up the free room in existing partial stacks of the same ID and stops once
            // nothing is left to place.
            foreach (KeyValuePair<ulong, Item> owned in ItemDict)
            {
                if (left == 0)
                {
                    break;
                }
                if (owned.Value.ID != pair.Key)
                {
                    continue;
                }
                uint cur = GetStackCount(owned.Value);
                if (cur < stackMax)
                {
                    uint room = stackMax - cur;
                    left = left > room ? left - room : 0;
                }
            }
            // Rounds the rest up to whole cells. With a limit of 5, an owned stack of 3 and 4
            // incoming, the room is 2, leaving 2, so (2+4)/5 = 1 cell. With 7 left the result is 2
            // cells, and with 0 left it is 0.
            needCells += (int)((left + stackMax - 1) / stackMax);
        }
        return needCells;
    }

    public KitBagPage Clone()
    {
        // The cell count is copied through the field. Each item goes into the copy as its own
        // Clone(), not as the same instance.
        KitBagPage page = new KitBagPage(m_uPageID);
        page.m_nCellCount = m_nCellCount;
        foreach (KeyValuePair<ulong, Item> pair in ItemDict)
        {
            page.AddItem(pair.Value.Clone());
        }
        return page;
    }
}

}
