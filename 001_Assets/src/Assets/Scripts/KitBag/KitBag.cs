/*
 * Keeps the player's items in two views: one ItemSet keyed by GUID, and pages keyed by each item's
 * itempgid attribute, which is zero when absent. Deserialize applies page sizes followed by add,
 * delete and change records, keeps both views in step, and raises OnObtainItem, OnRemovedItem or
 * OnUpdateItem. Capacity queries read page cell counts, and compound-attribute queries pass one
 * Variable over the items of chosen pages. Clone copies the pages and rebuilds the item set from
 * their contents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{

/// <summary>
/// 背包系统：玩家的全部物品（ItemSet）按包裹页（物品的"itempgid"属性）分页存放。
/// 存档格式（MemoryArchive）：
///   uint 包裹页数量，每页：uint 页索引，uint 格子数
///   uint 物品变更数量，每件：byte EChangedType，uint 物品ID，ulong 物品GUID，
///        ECT_DELETE 之外其后为物品属性（Item.DeSerialize）
/// </summary>
public class KitBag
{
    private PlayerData m_playerData;

    // 所有物品
    private ItemSet m_itemSet = new ItemSet();

    // 包裹页（页索引，页）
    private Dictionary<uint, KitBagPage> m_pageDict = new Dictionary<uint, KitBagPage>();

    public event Action<Item> OnObtainItem;             // 获得物品
    public event Action<Item> OnRemovedItem;            // 失去物品
    public event Action<Item, Item> OnUpdateItem;       // 物品改变（新物品，旧物品）

    #region 构造函数
    /// <summary>
    /// Used by Clone; the owner stays null until assigned.
    /// </summary>
    public KitBag()
    {
    }

    public KitBag(PlayerData playerData, MemoryArchive memoryArchive)
    {
        m_playerData = playerData;
        Deserialize(memoryArchive);
    }
    #endregion

    public ItemSet ItemSet
    {
        get { return m_itemSet; }
    }

    public PlayerData Owner
    {
        get { return m_playerData; }
    }

    /**
     * 同步背包存档：页的格子数及物品的增删改
     */
    public void Deserialize(MemoryArchive memoryArchive)
    {
        uint pageCount = memoryArchive.GetUInt();
        // Listed pages are created if absent and get their cell count overwritten; pages not
        // listed keep their old counts.
        for (int i = 0; i < pageCount; i++)
        {
            uint pageId = memoryArchive.GetUInt();
            uint cellCount = memoryArchive.GetUInt();
            CreatePage(pageId);
            m_pageDict[pageId].CellCount = (int)cellCount;
        }

        uint itemCount = memoryArchive.GetUInt();
        for (int i = 0; i < itemCount; i++)
        {
            // Each record starts with type, item ID and GUID; only add and change records are
            // followed by item properties.
            EChangedType changeType = (EChangedType)memoryArchive.GetByte();
            uint itemId = memoryArchive.GetUInt();
            ulong itemGuid = memoryArchive.GetULong();

            switch (changeType)
            {
                case EChangedType.ECT_ADD:
                    {
                        // ItemGuid is set and properties read before AddItem, because the page is
                        // chosen from the itempgid attribute those properties carry.
                        Item item = ItemFactory.Instance.CreateItem(itemId);
                        item.ItemGuid = itemGuid;
                        item.DeSerialize(memoryArchive);
                        AddItem(item);
                        if (OnObtainItem != null)
                        {
                            OnObtainItem(item);
                        }
                        break;
                    }
                case EChangedType.ECT_DELETE:
                    {
                        // Deleting an unknown GUID logs an error and raises no event.
                        Item item = RemoveItem(itemGuid);
                        if (item != null && OnRemovedItem != null)
                        {
                            OnRemovedItem(item);
                        }
                        break;
                    }
                case EChangedType.ECT_CHANGED:
                    {
                        // A change for an unknown item is logged and handled like an add, raising
                        // OnObtainItem rather than OnUpdateItem.
                        Item item = m_itemSet.GetItem(itemGuid);
                        if (item == null)
                        {
                            Debug.LogError("背包中不存在改变的物品：" + itemGuid);
                            item = ItemFactory.Instance.CreateItem(itemId);
                            item.ItemGuid = itemGuid;
                            item.DeSerialize(memoryArchive);
                            AddItem(item);
                            if (OnObtainItem != null)
                            {
                                OnObtainItem(item);
                            }
                            break;
                        }
                        // Cloned before the new properties are read, so the old page id and the
                        // old state for OnUpdateItem survive.
                        Item oldItem = item.Clone();
                        item.DeSerialize(memoryArchive);

                        // 页索引改变（穿上、卸下等）则换页
                        uint oldPageId = GetPageID(oldItem);
                        uint newPageId = GetPageID(item);
                        // Example: itempgid moving from 1 to 2 removes the item from page 1 and
                        // adds it to page 2, created if needed; the ItemSet entry is untouched.
                        if (oldPageId != newPageId)
                        {
                            // The old page may never have been created, so it is checked first.
                            if (m_pageDict.ContainsKey(oldPageId))
                            {
                                m_pageDict[oldPageId].RemoveItem(itemGuid);
                            }
                            CreatePage(newPageId);
                            m_pageDict[newPageId].AddItem(item);
                        }
                        if (OnUpdateItem != null)
                        {
                            OnUpdateItem(item, oldItem);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
    }

    private uint GetPageID(Item item)
    {
        DynamicAttribute attribute = item.GetAttribute("itempgid");
        if (attribute == null)
        {
            // Items without itempgid belong to page 0.
            return 0;
        }
        return attribute.AttributeValue.AsUInt();
    }

    private void AddItem(Item item)
    {
        m_itemSet.AddItem(item);
        uint pageId = GetPageID(item);
        // A page id never sent in the archive still gets a page created on demand.
        CreatePage(pageId);
        m_pageDict[pageId].AddItem(item);
    }

    private Item RemoveItem(ulong itemGuid)
    {
        Item item = m_itemSet.GetItem(itemGuid);
        if (item == null)
        {
            Debug.LogError("移除物品：" + itemGuid + "不存在");
            return null;
        }
        m_itemSet.RemoveItem(itemGuid);
        // Only the first page holding the GUID is cleared.
        foreach (KeyValuePair<uint, KitBagPage> pair in m_pageDict)
        {
            if (pair.Value.GetItem(itemGuid) != null)
            {
                pair.Value.RemoveItem(itemGuid);
                break;
            }
        }
        return item;
    }

    #region 包裹页
    public void CreatePage(uint pageId)
    {
        // Creating an existing page does nothing, so its items and cell count are kept.
        if (!m_pageDict.ContainsKey(pageId))
        {
            m_pageDict.Add(pageId, new KitBagPage(pageId));
        }
    }

    public KitBagPage GetPage(uint pageId)
    {
        KitBagPage page = null;
        // Returns null for an unknown page id.
        m_pageDict.TryGetValue(pageId, out page);
        return page;
    }

    public KitBagPage GetPage(KitBagePageDefine page)
    {
        return GetPage((uint)page);
    }
    #endregion

    #region 物品
    public Item GetItem(ulong itemGuid)
    {
        return m_itemSet.GetItem(itemGuid);
    }

    /**
     * 所有包裹页中某种物品的总数
     */
    public uint GetItemTotalCount(uint itemId)
    {
        // Counts across every page, equipped pages included.
        uint count = 0;
        foreach (KeyValuePair<uint, KitBagPage> pair in m_pageDict)
        {
            count += pair.Value.GetItemCountByItemId(itemId);
        }
        return count;
    }
    #endregion

    #region 格子
    /**
     * 包裹页的格子数
     */
    public int GetBagMaxCount(KitBagePageDefine page)
    {
        KitBagPage kitBagPage = GetPage(page);
        // An unknown page reports zero cells.
        return kitBagPage == null ? 0 : kitBagPage.CellCount;
    }

    /**
     * 包裹页的空格子数
     */
    public int GetFreeBagCellCount(KitBagePageDefine page)
    {
        KitBagPage kitBagPage = GetPage(page);
        if (kitBagPage == null)
        {
            return 0;
        }
        // Clamped at zero: 20 cells with 22 used gives 0, not -2.
        return Math.Max(0, kitBagPage.CellCount - kitBagPage.UsedCellCount);
    }

    /**
     * 再放一件物品的空间：空格子数，有未叠满的同种物品时再加一
     */
    public int GetBagCellFreeCount(KitBagePageDefine page, int itemId)
    {
        // Example: 3 free cells and one stack of this item at 5 of 10 gives 4; several partial
        // stacks still add only one.
        int freeCount = GetFreeBagCellCount(page);
        KitBagPage kitBagPage = GetPage(page);
        if (kitBagPage == null)
        {
            return freeCount;
        }
        List<Item> items = kitBagPage.GetItems((uint)itemId);
        for (int i = 0; i < items.Count; i++)
        {
            if (KitBagPage.GetStackCount(items[i]) < KitBagPage.GetStackMax(items[i]))
            {
                return freeCount + 1;
            }
        }
        return freeCount;
    }

    /**
     * 这些物品（每个元素为一件）能否都放入各自的包裹页
     */
    public KitBagPageInfo HaveFreeCountForItems(List<Item> items)
    {
        // Items are grouped by their own page id, and null entries are skipped.
        Dictionary<uint, List<Item>> pageItems = new Dictionary<uint, List<Item>>();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == null)
            {
                continue;
            }
            uint pageId = GetPageID(items[i]);
            if (!pageItems.ContainsKey(pageId))
            {
                pageItems.Add(pageId, new List<Item>());
            }
            pageItems[pageId].Add(items[i]);
        }

        foreach (KeyValuePair<uint, List<Item>> pair in pageItems)
        {
            // Returns the first page that cannot take its items; with several such pages, which
            // one is reported follows dictionary order.
            KitBagPageInfo info = HaveFreeCountForItems((KitBagePageDefine)pair.Key, pair.Value);
            if (!info.IsFree)
            {
                return info;
            }
        }

        // Reached when every group fits or the list is empty; Page then keeps its default.
        KitBagPageInfo freeInfo = new KitBagPageInfo();
        freeInfo.IsFree = true;
        return freeInfo;
    }

    /**
     * 这些物品（每个元素为一件）能否都放入指定包裹页
     */
    public KitBagPageInfo HaveFreeCountForItems(KitBagePageDefine page, List<Item> items)
    {
        KitBagPageInfo info = new KitBagPageInfo();
        info.Page = page;
        KitBagPage kitBagPage = GetPage(page);
        if (kitBagPage == null)
        {
            // A temporary empty page is used only to count needed cells; free cells for a missing
            // page are 0, so only a need of zero or less passes.
            kitBagPage = new KitBagPage((uint)page);
        }
        int needCells = kitBagPage.GetNeedCellCount(items);
        info.IsFree = needCells <= 0 || needCells <= GetFreeBagCellCount(page);
        return info;
    }
    #endregion

    #region 属性
    private void AddPageCompoundAttribute(uint pageId, string attributeName, Variable variable)
    {
        KitBagPage page = GetPage(pageId);
        if (page == null)
        {
            return;
        }
        // The same Variable is handed to every item on the page.
        foreach (KeyValuePair<ulong, Item> pair in page.ItemDict)
        {
            pair.Value.GetCompoundAttribute(attributeName, variable);
        }
    }

    /**
     * 角色穿戴的合成属性：身上的装备、角色护体元灵，最后加上出战魔魂的百分比加成
     */
    public void GetCompoundAttribute(string attributeName, Variable variable)
    {
        // The role-equip page and the equipment page are visited first; the magic-ghost pass below
        // runs only if EQUIP_KITBAG exists.
        AddPageCompoundAttribute((uint)ItemBagType.ROLE_EQUIP, attributeName, variable);
        AddPageCompoundAttribute((uint)KitBagePageDefine.EQUIPMENT_KITBAG, attributeName, variable);

        KitBagPage mgPage = GetPage(KitBagePageDefine.EQUIP_KITBAG);
        if (mgPage == null)
        {
            return;
        }
        foreach (KeyValuePair<ulong, Item> pair in mgPage.ItemDict)
        {
            DynamicAttribute sortAttribute = pair.Value.GetAttribute("itemtype");
            // Items without an itemtype attribute are skipped.
            if (sortAttribute != null && (ItemSort)(int)sortAttribute.AttributeValue.AsUInt() == ItemSort.ITEM_MAGICGHOST)
            {
                pair.Value.GetMonsterCompoundAttribute(attributeName, variable);
            }
        }
    }

    /**
     * 元神（化魔）穿戴的合成属性：元神装备、元神护体元灵
     */
    public void GetGodPageCompoundAttribute(string attributeName, Variable variable)
    {
        // Same per-page pass as GetCompoundAttribute, over the two god pages only, with no
        // magic-ghost step.
        AddPageCompoundAttribute((uint)ItemBagType.MAHUN_EQUIP, attributeName, variable);
        AddPageCompoundAttribute((uint)KitBagePageDefine.GODEQUIPMENT_KITBAG, attributeName, variable);
    }
    #endregion

    public KitBag Clone()
    {
        // Event subscribers are not carried over; the copy starts with none.
        KitBag kitBag = new KitBag();
        kitBag.m_playerData = m_playerData;
        foreach (KeyValuePair<uint, KitBagPage> pair in m_pageDict)
        {
            KitBagPage page = pair.Value.Clone();
            kitBag.m_pageDict.Add(pair.Key, page);
            foreach (KeyValuePair<ulong, Item> item in page.ItemDict)
            {
                // The item set is rebuilt from the cloned pages, so it holds exactly the items
                // those pages return.
                kitBag.m_itemSet.AddItem(item.Value);
            }
        }
        return kitBag;
    }
}

}
