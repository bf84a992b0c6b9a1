/*
 * Sends the spirit-related requests to the server and runs the client-side checks that decide
 * whether some of them may be sent. Each Send method builds one request and sends it, and several
 * then raise a combat-power-changed event at once, before any reply. OperationKoureiAction prices
 * a JiangLing request from the spirit map table against the player's money, then either opens the
 * quick-buy window or sends the request. OperationDevour, OperationOnekeyBlend and
 * OperationYuanLingEquip read item attributes from the kit bag and return a verdict, using
 * IsLingWu to set pink, golden and red items apart.
 */
using UnityEngine;
using AssemblyCSharp;
using vallerel;
using System;

public class YuanLingMgr
{
    public YuanLingMgr()
    { }

    /// <summary>
    /// 发送将灵消息
    /// </summary>
    /// <param name="msgType"></param>
    public void SendJiangLingMsg(uint msgType)
    {
        C2S_ArriveSririt_Request msg = new C2S_ArriveSririt_Request();
        msg.MessagerType = msgType;
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    /// <summary>
    /// 发送一键降灵
    /// </summary>
    public void SendOnekeyJiangLingMsg()
    {
        C2S_OneKey_ArriveSririt_Request msg = new C2S_OneKey_ArriveSririt_Request();
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    /// <summary>
    /// 发送一键出售
    /// </summary>
    public void SendOnekeySellMsg()
    {
        C2S_OneKey_SellSpirit_Request msg = new C2S_OneKey_SellSpirit_Request();
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    /// <summary>
    /// 发送一键收取
    /// </summary>
    public void SendOnekeyPickMsg()
    {
        C2S_OneKey_PickUpSpirit_Request msg = new C2S_OneKey_PickUpSpirit_Request();
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    /// <summary>
    /// 去兑换
    /// </summary>
    /// <param name="itemID"></param>
    public void SendExchangeMsg(uint itemID)
    {
        C2S_Fragment_Exchange_Request msg = new C2S_Fragment_Exchange_Request();
        msg.SpiritID = itemID;
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    public void SendIngotStarMsg()
    {
        C2S_IngotStar_Request msg = new C2S_IngotStar_Request();
        NetWorkMgr.NetWork.SendNetMessage(msg);
        SoundManager.instance.PlaySoundEffect("JinYuanDingXing");
    }

    /// <summary>
    /// 单击原灵
    /// </summary>
    /// <param name="itemGuid"></param>
    public void SendSingleClickSpiritMsg(ulong itemGuid)
    {
        C2S_SingleClick_Spirit_Request msg = new C2S_SingleClick_Spirit_Request();
        msg.uSpiritGuid = itemGuid;
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    /// <summary>
    /// 一键融合
    /// </summary>
    public void SendOnekeyFuseMsg()
    {
        C2S_OneKey_Fuse_Request msg = new C2S_OneKey_Fuse_Request();
        NetWorkMgr.NetWork.SendNetMessage(msg);

        // Raised right after sending, so listeners run before the server has answered.
        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.YuanLingRongHe);
    }

    /// <summary>
    /// 元灵吞噬
    /// </summary>
    /// <param name="activeDevour"></param>
    /// <param name="passiveDevour"></param>
    public void SendDevourMsg(ulong activeDevour, ulong passiveDevour)
    {
        C2S_Devour_Request msg = new C2S_Devour_Request();
        msg.uSpiritGuid1 = activeDevour;
        msg.uSpiritGuid2 = passiveDevour;
        NetWorkMgr.NetWork.SendNetMessage(msg);

        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.YuanLingShengJi);
    }

    /// <summary>
    /// 修改元灵加锁状态
    /// </summary>
    /// <param name="spiritGuid"></param>
    public void SendChangeLockStateMsg(ulong spiritGuid)
    {
        C2S_Change_LockState_Request msg = new C2S_Change_LockState_Request();
        msg.uSpiritGuid = spiritGuid;
        NetWorkMgr.NetWork.SendNetMessage(msg);

        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.YuanLingSuo);
    }

    /// <summary>
    /// 出售原灵
    /// </summary>
    /// <param name="spiritGuid"></param>
    public void SendSellSpiritMsg(ulong spiritGuid)
    {
        C2S_SellItem msg = new C2S_SellItem();
        msg.uGuid = spiritGuid;
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    /// <summary>
    /// 刷新背包
    /// </summary>
    public void SendTidySpiritKitbagMsg()
    {
        C2S_Tidy_SpiritKitbag_Request msg = new C2S_Tidy_SpiritKitbag_Request();
        NetWorkMgr.NetWork.SendNetMessage(msg);

        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.YuanLingShuaXin);
    }

    /// <summary>
    /// 装备原灵
    /// </summary>
    /// <param name="spiritGuid">原灵物品唯一ID</param>
    /// <param name="equipType">装备类型</param>
    /// <param name="spiritIndex">原灵碟开启槽位</param>
    public void SendEquipmentSpiritMsg(ulong spiritGuid, uint equipType, int spiritIndex)
    {
        C2S_Equipment_Spirit_Request msg = new C2S_Equipment_Spirit_Request();
        msg.uSpiritGuid = spiritGuid;
        msg.uEquipmentType = equipType;
        msg.uSpiritIndex = (uint)spiritIndex;
        NetWorkMgr.NetWork.SendNetMessage(msg);

        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.YuanLing);
    }

    /// <summary>
    /// 取下原灵
    /// </summary>
    /// <param name="spiritGuid"></param>
    public void SendTearDownSpiritMsg(ulong spiritGuid, uint spiritIndex)
    {
        C2S_TearDown_Spirit_Request msg = new C2S_TearDown_Spirit_Request();
        msg.uSpiritGuid = spiritGuid;
        msg.uSpiritIndex = spiritIndex;
        NetWorkMgr.NetWork.SendNetMessage(msg);

        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.YuanLing);
    }

	/// <summary>
	/// Takes down from slot index 0 by passing the call to the two-argument overload.
	/// </summary>
	public void SendTearDownSpiritMsg(ulong spiritGuid)
	{
		SendTearDownSpiritMsg(spiritGuid, 0);
		EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.YuanLing);
	}

    /// <summary>
    /// 扩展原灵背包栏位
    /// </summary>
    /// <param name="position"></param>
    public void SendExpandKitbagMsg(uint position)
    {
        C2S_ExpandKitbag msg = new C2S_ExpandKitbag();
        // Always targets the YuanLing kit bag; the position is sent as given.
        msg.KitbagID = (uint)KitBagePageDefine.YUANLING_KITBAG;
        msg.Position = position;
        NetWorkMgr.NetWork.SendNetMessage(msg);
    }

    //返回true表示尝试进入到位置状态.返回false表示钱不够了
    public bool OperationKoureiAction(GameObject shiZheType, bool isOnekeyJiangLing)
    {
        uint jiangLingPriceCnt;
        // Defaults to 1; the loop below always reaches i = 0 and sets 1 there as well.
        uint jiangLingTimes = 1;

        uint curTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute("spibutton").AttributeValue.AsUInt();   //当前玩家降灵次数
        uint[] tValues = new uint[5] { 0, 1, 2, 4, 8 };
        // Picks the highest of the bits 1, 2, 4 and 8 set in spibutton and maps it to 2 through 5,
        // with 1 as the fallback. For curTimes 5 (bits 1 and 4), i = 1 sets 2, i = 3 sets 4, and
        // the result is 4. Only the one-key path uses this value.
        for (uint i = 0; i < 5; i++)
        {
            if (((curTimes & tValues[i]) != 0) || (i == 0))
            {
                jiangLingTimes = i + 1;
            }
        }
       
        uint curMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsUInt();  //当前玩家可用银两
        if (isOnekeyJiangLing)
        {
            jiangLingPriceCnt = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).GetArriveSpiritConsume(jiangLingTimes);
        }
        else
        {
            // The single path takes its value from the parent object's name. The text after the
            // first ten characters must parse as a number, or Convert.ToUInt32 throws; a suffix of
            // 2 gives 6 - 2 = 4.
            jiangLingTimes = Convert.ToUInt32(shiZheType.transform.parent.name.Substring(10));
            jiangLingTimes = 6 - jiangLingTimes;
            jiangLingPriceCnt = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).GetArriveSpiritConsume(jiangLingTimes);
        }
        // Money equal to the price is enough; only a strictly higher price opens the quick-buy
        // window.
        if (jiangLingPriceCnt > curMoney)
        {
            QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
            return false;
        }
        else
        {
            StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            // The success toast shows as soon as the request is sent, not on a server reply.
            if (isOnekeyJiangLing)
            {
                SendOnekeyJiangLingMsg();
                UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.ONEKEY_SPIRIT_SUCCESS));
            }
            else
            {
                SendJiangLingMsg(jiangLingTimes);
                UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.ARRIVE_SPIRIT_SUCCESS));
            }
            return true;
        }
    }

	/// <summary>
	/// 返回值为1:主动被吞噬
	/// 返回值为2:被动被吞噬
	/// 返回值3:不满足条件
	/// </summary>
	/// <param name="itemGuid_A"></param>
	/// <param name="itemGuid_B"></param>
	public int OperationDevour(ulong itemGuid_A, ulong itemGuid_B)
	{
		// Both guids must resolve to items in the kit bag. The checks run in order: if both are
		// LingWu or either is locked the result is 3, then A being LingWu gives 2, then B being
		// LingWu gives 1, and two unlocked ordinary items give 2. For example, an unlocked pink A
		// and an unlocked ordinary B return 2.
		Item item_A = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(itemGuid_A);
		Item item_B = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(itemGuid_B);

		bool item_A_lockState = item_A.GetAttribute("itemlockstate").AttributeValue.AsBool();
		bool item_B_lockState = item_B.GetAttribute("itemlockstate").AttributeValue.AsBool();

		int item_A_color = item_A.GetAttribute("itemcolor").AttributeValue.AsInt();
		int item_B_color = item_B.GetAttribute("itemcolor").AttributeValue.AsInt();

		if (IsLingWu(item_A_color) && IsLingWu(item_B_color))
		{
			return 3;
		}
			
		if (item_A_lockState || item_B_lockState)        //上锁不能吞噬
		{
			return 3;
		}

		if (IsLingWu(item_A_color))
		{
			return 2;
		}

		if (IsLingWu(item_B_color))
		{
			return 1;
		}

		return 2;
	}

	//返回true:无需消耗主动吞噬方的灵气
	//返回false:需要消耗主动吞噬方的灵气
	private bool DevourCondition(ulong ylGuid_1, ulong ylGuid_2)
	{
		// Compares A with B by color, then level, then experience. It returns true when A is
		// higher at the first value that differs, or when all three are equal; the same color with
		// A at level 5 and B at level 7 gives false.
		Item item_A = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(ylGuid_1);
		Item item_B = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(ylGuid_2);

		int item_A_level = item_A.GetAttribute("level").AttributeValue.AsInt();
        int item_B_level = item_B.GetAttribute("level").AttributeValue.AsInt();

        int item_A_color = item_A.GetAttribute("itemcolor").AttributeValue.AsInt();
        int item_B_color = item_B.GetAttribute("itemcolor").AttributeValue.AsInt();

        int item_A_exp = item_A.GetAttribute("itemexp").AttributeValue.AsInt();
        int item_B_exp = item_B.GetAttribute("itemexp").AttributeValue.AsInt();

        int item_A_pgid = item_A.GetAttribute("itempgid").AttributeValue.AsInt();
        int item_B_pgid = item_B.GetAttribute("itempgid").AttributeValue.AsInt();

        bool needNotConsume = true;

		if (item_A_color == item_B_color)
		{
			if (item_A_level == item_B_level)
			{
				if (item_A_exp == item_B_exp)
				{
					needNotConsume = true;
				}
				else if (item_A_exp >= item_B_exp)
				{
					needNotConsume = true;
				}
				else
				{
					needNotConsume = false;
				}
			}
			else if (item_A_level > item_B_level)
			{
				needNotConsume = true;
			}
			else
			{
				needNotConsume = false;
			}
		}
		else if (item_A_color > item_B_color)
		{
			needNotConsume = true;
		}
		else
		{
			needNotConsume = false;
		}
		
		return needNotConsume;
	}

    //成功一键合成返回true
    public bool OperationOnekeyBlend()
    {
        // Fewer than two items in the YuanLing page means false. lockStateItemCount counts only
        // locked items that are not LingWu, so Count - lingWuCount - lockStateItemCount is the
        // number of unlocked ordinary items.
        KitBagPage yuanLingPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)KitBagePageDefine.YUANLING_KITBAG);
        System.Collections.Generic.List<Item> itemList = yuanLingPage.GetPageItems();

		int lingWuCount = 0;				//灵物个数计数
		int lingWuLockCount = 0;			//状态为锁住的灵物个数计数
		int lockStateItemCount = 0;			//状态为锁住的个数计数

		if (itemList.Count >= 2)
		{
			foreach (Item item in itemList)
			{
				int curYLColor = item.GetAttribute("itemcolor").AttributeValue.AsInt();
				
				if (IsLingWu(curYLColor))
				{
					lingWuCount++;

					if (item.GetAttribute("itemlockstate").AttributeValue.AsBool())
					{
						lingWuLockCount++;
					}
				}
				else
				{
					if (item.GetAttribute("itemlockstate").AttributeValue.AsBool())
					{
						lockStateItemCount++;
					}
				}
			}

			// With any LingWu item present, at least one unlocked ordinary item is required; with
			// none, at least two are required.
			if (lingWuCount != 0)
			{
				if (itemList.Count-lingWuCount-lockStateItemCount < 1)//所有都是灵物或者被锁
				{
					return false;
				}

				if ((itemList.Count - lingWuCount < 1) && ((lingWuCount - lingWuLockCount) == 0))
				{
					return false;
				}
			}
			else
			{
				if ((itemList.Count - lockStateItemCount) < 2)//局部锁住或者局部被锁
				{
					return false;
				}
			}

			int count = 0;

			// Counts the unlocked ordinary items that are still below the max level the spirit map
			// table gives for their color; items at that level are not counted.
			foreach (Item item in itemList)
			{
				int curYLColor = item.GetAttribute("itemcolor").AttributeValue.AsInt();
				if (IsLingWu(curYLColor))
				{
					continue;
				}
				else
				{
					int itemColor = item.GetAttribute("itemcolor").AttributeValue.AsInt();

					uint maxLevel = Singleton<DataTableMgr>.Instance.GetDataTable<SpiritMapTable>(DataTableName.SPIRIT_MAP_TABLE).GetMaxLevel(itemColor);
					uint curYLlevel = item.GetAttribute("level").AttributeValue.AsUInt();
					bool currState = item.GetAttribute("itemlockstate").AttributeValue.AsBool();

					if ((curYLlevel < maxLevel) && (!currState))
					{
						count++;
					}
				}
			}

			// Succeeds with two such items, or with one of them plus an unlocked LingWu item. For
			// example, one unlocked pink item, one unlocked ordinary item at level 3 of max 10 and
			// one locked ordinary item give count 1 and return true.
			if (count >= 2)             
			{
				return true;
			}

			if (count == 1 && (lingWuCount - lingWuLockCount)>=1)      
			{
				return true;
			}
		}

		return false;
    }

	private bool IsLingWu(int ylColor)
	{
		// Pink, golden and red count as LingWu; every other color value, including values outside
		// the enum, does not.
		ItemColor color = (ItemColor)ylColor;
		if (color == ItemColor.PINK || color == ItemColor.GOLDEN || color == ItemColor.RED)
		{
			return true;
		}
		return false;
	}
	//{--------------原灵和吞噬相关------------------end

	public bool OperationYuanLingEquip(ulong willEquipGuid, Component[] willCellObj)
	{
		Item XHObj = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(willEquipGuid);
		int XHtype = XHObj.GetAttribute("itemsubtype").AttributeValue.AsInt();
		int XHcolor = XHObj.GetAttribute("itemcolor").AttributeValue.AsInt();

		string toastStr = string.Empty;

		// LingWu items are refused outright with a toast.
		if (IsLingWu(XHcolor))
		{
			toastStr = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(LocalStringIndex.SPIRIT_EQUIP_CANNOT);
			UIMgr.instance.ShowToast(toastStr);
			return false;
		}

		// Each component's name is either a Toggle, which is skipped, or an equipped item's guid.
		// Substring(0, 6) throws on names shorter than six characters and ulong.Parse throws on
		// non-numeric ones, so the cells must follow that naming.
		foreach (Component childObj in willCellObj)
		{
			if (childObj.name.Substring(0, 6) == "Toggle")
				continue;
			Item Curitem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(ulong.Parse(childObj.name));
			int Curtype = Curitem.GetAttribute("itemsubtype").AttributeValue.AsInt();
			// Only one spirit per itemsubtype may be equipped, so a match refuses with a toast.
			if (XHtype == Curtype)
			{
				toastStr = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(LocalStringIndex.EQUIP_SPIRIT_FAILURE);
				UIMgr.instance.ShowToast(toastStr);
				return false;
			}
		}

		// True only means the checks passed; no equip request is sent here.
		return true;
	}
}
