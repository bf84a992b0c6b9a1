/*
 * Answers VIP questions for the local player. The level is read from the player's viplevel
 * attribute on each call, and the per-level limits and gift lists come from the VIP table loaded
 * in the constructor. RedeemVipGift works out how many bag cells the gift for a level needs, stops
 * with a toast if any of four bags is short, and otherwise sends the reward request. HasMessage
 * reads the vipgift bit mask to tell whether any level up to the current one has a clear bit.
 */
using vallerel;
using AssemblyCSharp;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
public class VipMgr : Singleton<VipMgr>
{
    VipTable mVipTable;
    public VipMgr()
    {
        mVipTable = Singleton<DataTableMgr>.Instance.GetDataTable<VipTable>(DataTableName.VIP_TABLE);
    }

    //获得VIP等级
    public uint GetVipLevel()
    {
        return GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt();
    }

    public void RedeemVipGift(uint level)
    {
        List<VipGift> gifts = mVipTable.GetVipGift(level);
        // Holds one slot per package type up to LingBao, so every gift item's itempgid must fall
        // in that range or the indexing throws.
        int[] packCounts = new int[(int)PackageType.LingBao + 1];
        for (int i = 0; i < gifts.Count; i++)
        {
            Item item = ItemFactory.Instance.GetItemTemplet((uint)gifts[i].id);
            int packageType = item.GetAttribute("itempgid").AttributeValue.AsInt();
            // Cells needed are the count divided by the stack size, rounded up: 25 items with
            // itemmaxcount 10 take ceil(2.5) = 3 cells.
            packCounts[packageType] += Mathf.CeilToInt((float)gifts[i].count / (float)item.GetAttribute("itemmaxcount").AttributeValue.AsFloat());
        }

        StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
        int freeSize = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.COMMON_KITBAG);
        // The bags are checked in a fixed order, and the first shortage ends the redeem before any
        // message is sent; package types other than these four are counted but never checked.
        if (freeSize < packCounts[(int)(PackageType.ZhuangBei)]) //装备背包
        {
            UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.AWARD_FAILD_KITBAG_FULL));
            return;
        }
        freeSize = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.GEM_KITBAG);
        if (freeSize < packCounts[(int)(PackageType.BaoShi)])//宝石背包
        {
            UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.AWARD_FAILD_GEM_KITBAG_FULL));
            return;
        }
        freeSize = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.YUANLING_KITBAG);
        if (freeSize < packCounts[(int)(PackageType.YuanLing)])//原灵背包
        {
            UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.AWARD_FAILD_SPIRIT_KITBAG_FULL));
            return;
        }
        freeSize = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.HUAMO_PART_KITBAG);
        if (freeSize < packCounts[(int)(PackageType.HuaMo)]) //幻魔碎片背包
        {
            UIMgr.instance.ShowToast(stringTable.GetString(LocalStringIndex.AWARD_FAILD_HUAMO_PART_KITBAG_FULL));
            return;
        }


        // Sent only after all four checks pass; the server gets the level, not the gift list.
        C2S_GetReward vipMsg = new C2S_GetReward();
        vipMsg.reward_option = REWARD_OPTION.OPTION_VIP;
        vipMsg.param = level;
        NetWorkMgr.NetWork.SendNetMessage(vipMsg);
        SoundManager.instance.PlaySoundEffect("jiangli");
    }

    //获得血次数购买上限
    public uint GetBuyTireLimit()
    {
        return mVipTable.GetBuyHpLimit(GetVipLevel());
    }
    //获得修行塔重置上限
    public uint GetBuyITreeLimit()
    {
        return mVipTable.GetBuyITreeLimit(GetVipLevel());
    }

    //获取幻魔殿重置上限
    public uint GetBuyIHuaMoLimit()
    {
        return mVipTable.GetBuyIHuaMoLimit(GetVipLevel());
    }

    //获得副本获得经验加倍比例
    public float GetDungeonExp()
    {
        return mVipTable.GetDungeonExp(GetVipLevel());
    }

    //是否存在奖励
    public bool HasMessage()
    {
        uint vipLevel = GetVipLevel();
        if (vipLevel < 1)
        {
            return false;
        }
        int vipGift = GameClient.Instance.SelfPlayer.Data.GetAttribute("vipgift").AttributeValue.AsInt();
        // Scans bits 0 through vipLevel - 1. With vipLevel 3 and vipGift 3 (binary 011), bit 2 is
        // clear, so the method returns true.
        for (int i = 0; i < vipLevel; i++)
        {
            int ret = vipGift >> i;
            if (ret % 2 == 0)  //位值为0,可以领取
            {
                return true;
            }

        }
        return false;
    }
}
