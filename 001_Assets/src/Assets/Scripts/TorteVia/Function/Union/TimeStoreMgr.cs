/*
 * Each GetItems call reloads the time-store item list from the TIME_STORE_TABLE data table into
 * m_itemList and returns it.
 */
using vallerel;
using System.Collections.Generic;
using AssemblyCSharp;

namespace AssemblyCSharp
{
/// <summary>
/// 限时商店管理类
/// </summary>
class TimeStoreMgr : Singleton<TimeStoreMgr>
{
    private List<TimeStoreItem> m_itemList =
        new List<TimeStoreItem>();

    public List<TimeStoreItem> GetItems()
    {
        m_itemList = Singleton<DataTableMgr>.Instance.GetDataTable<TimeStoreItemTable>(DataTableName.TIME_STORE_TABLE).TimeStoreItemList;
        return m_itemList;
    }
}
}
