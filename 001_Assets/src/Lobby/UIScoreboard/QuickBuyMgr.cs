/*
 * Opens the quick-purchase window for an item type, either after a confirmation dialog or
 * directly. OpenQuickBuyWindow first checks that the NPC store table stocks the type and shows a
 * toast if it does not. Otherwise it stores the type in BuyType, picks the matching not-enough
 * message, and shows an alert whose confirm action is the parameterless OpenQuickBuyFunc, which
 * opens UIQuickBuy with the stored type. The two-argument OpenQuickBuyFunc skips the check and the
 * dialog, and sets m_bAloneOpen from its argument. Tables are fetched once in the constructor, and
 * the lazily created instance holds this state between the alert and the confirmation.
 */
using AssemblyCSharp;
using vallerel;
using System;
using UnityEngine;

namespace AssemblyCSharp
{
public class QuickBuyMgr
{
    static QuickBuyMgr _singleton = null;
    public static QuickBuyMgr instance
    {
        get
        {
            // The instance is created on first access, so the table lookups in the constructor run
            // then and not at startup.
            if (_singleton == null)
                _singleton = new QuickBuyMgr();
            return _singleton;
        }
    }

    /// <summary>
    /// Written by OpenQuickBuyWindow and read later by the parameterless OpenQuickBuyFunc when the
    /// alert is confirmed; a newer OpenQuickBuyWindow call before confirmation replaces it.
    /// </summary>
    private QuickBuyType BuyType = QuickBuyType.NONE;
    private NPCStoreTable m_StoreTable;
    private StringTable m_StringTable;
    /// <summary>
    /// False after the dialog path, and whatever the caller passed on the direct path.
    /// </summary>
    public bool m_bAloneOpen = false;

    public Action<bool> m_QuickBuyUIChanged;

    public QuickBuyMgr()
    {
        m_StoreTable = Singleton<DataTableMgr>.Instance.
            GetDataTable<NPCStoreTable>(DataTableName.NPC_STORE_TABLE);
        m_StringTable = Singleton<DataTableMgr>.Instance
            .GetDataTable<StringTable>(DataTableName.STRING_TABLE);
    }

    // <summary>
    // 外部调用进行快速购买
    // </summary>
    // <param name="type">快速购买的道具类型</param>
    public void OpenQuickBuyWindow(QuickBuyType type)
    {
        // Types the store table does not stock stop here with a toast, before BuyType or
        // m_bAloneOpen change.
        if (!m_StoreTable.IsContainItemType(type))
        {
            UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.QUICK_BUY_TYPE_NOT_ENOUGH));
            return;
        }

        // The state is set before the message is chosen, so a stocked type with no case below
        // still changes BuyType and m_bAloneOpen even though no alert is shown.
        m_bAloneOpen = false;
        BuyType = type;

        string msg = null;
        // 根据传来的type类型在结合表格来判断
        switch (type)
        {
            case QuickBuyType.BLUEXUANJING:
                msg = StringTable.instance.GetString(LocalStringIndex.BLUEXUANJING_NOTENOUGH);
                break;
            case QuickBuyType.GREENXUANJING:
                msg = StringTable.instance.GetString(LocalStringIndex.GREENXUANJING_NOTENOUGH);
                break;
            case QuickBuyType.PURPLEXUANJING:
                msg = StringTable.instance.GetString(LocalStringIndex.PURPLEXUANJING_NOTENOUGH);
                break;
            case QuickBuyType.WHITEXUANJING:
                msg = StringTable.instance.GetString(LocalStringIndex.WHITEXUANJING_NOTENOUGH);
                break;
            case QuickBuyType.WHITE_HUNSHI:
                msg = StringTable.instance.GetString(LocalStringIndex.WHITE_HUNSHI_NOTENOUGH);
                break;
            case QuickBuyType.GREEN_HUNSHI:
                msg = StringTable.instance.GetString(LocalStringIndex.GREEN_HUNSHI_NOTENOUGH);
                break;
            case QuickBuyType.BLUE_HUNSHI:
                msg = StringTable.instance.GetString(LocalStringIndex.BLUE_HUNSHI_NOTENOUGH);
                break;
            case QuickBuyType.PURPLE_HUNSHI:
                msg = StringTable.instance.GetString(LocalStringIndex.PURPLE_HUNSHI_NOTENOUGH);
                break;
            case QuickBuyType.ORANGE_HUNSHI:
                msg = StringTable.instance.GetString(LocalStringIndex.ORANGE_HUNSHI_NOTENOUGH);
                break;
            case QuickBuyType.MONEY:
                msg = StringTable.instance.GetString(LocalStringIndex.MONEY_NOTENOUGH_OPENQUICKSHOP);
                break;
            case QuickBuyType.SKILLPOINT:
                msg = StringTable.instance.GetString(LocalStringIndex.SKILLPOINT_NOTENOUGH_OPENQUICKSHOP);
                break;
            case QuickBuyType.ZHENYUAN:
                msg = StringTable.instance.GetString(LocalStringIndex.ZHENYUAN_NOTENOUGH_OPENQUICKSHOP);
                break; 
        }
        // A stocked type with no case in the switch leaves msg null, so no dialog appears and the
        // window does not open.
        if (msg == null)
        {
            return;
        }
        // The method group resolves to the parameterless overload to fit the callback, so
        // confirming opens the window with the BuyType stored above.
        UIMgr.instance.CallAlertWindow(msg, OpenQuickBuyFunc, null);
    }

    // <summary>
    // 打开快速购买（道具的类型可以根据场景不同而确定）
    // </summary>
    public void OpenQuickBuyFunc()
    {
        // UIQuickBuy is created if needed and receives the stored type through its "LoadItem"
        // message.
        UIMgr.instance.CreateAndSendMessage<UIQuickBuy, QuickBuyType>("LoadItem", BuyType);
    }

    /// <summary>
    /// 快速购买(2.0 由新手引导调用直接打开快速购买界面, 单独打开快速购买界面)
    /// </summary>
    public void OpenQuickBuyFunc(QuickBuyType BuyType, bool bAloneOpen = false)
    {
        // The parameter BuyType hides the field of the same name, so this path passes the type
        // straight to the window and does not change the stored BuyType.
        m_bAloneOpen = bAloneOpen;
        UIMgr.instance.CreateAndSendMessage<UIQuickBuy, QuickBuyType>("LoadItem", BuyType);
    }
	
}
}
