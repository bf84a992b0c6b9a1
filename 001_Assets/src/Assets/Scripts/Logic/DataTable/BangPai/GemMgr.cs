/*
 * Client-side manager for equipment gems. It sends gem requests to the server: build, inlay,
 * teardown, hole opening, resonance, bag tidy and expansion, and selling. It answers success
 * replies with toasts, sounds and UIGem effects. It also computes resonance from the gems socketed
 * in equipped items. Resonance uses two equipment pages, picked by a type argument where 2 means
 * MAHUN_EQUIP and any other value means ROLE_EQUIP. GemResonMoney fills the cost fields read by
 * the getters. GetGemLowLvl updates the resonance levels that InitResonInfo turns into player
 * attributes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using TorteVia_Mobile_NETLIB;
namespace AssemblyCSharp
{
    public class GemMgr
    {
        //总金钱
        public uint m_totalMoney = 0;
        //金币消耗
        public uint m_gamemoney = 0;
        //最低等级
        public uint m_lowlvl = 0;
        //人物共鸣等级
        private uint m_RoleResonanceLevel;
        //化魔共鸣等级
        private uint m_HuamoResonanceLevel;
        //共鸣表
        private GemResonTable m_GemResonTable;
        /// <summary>
        /// Its values match the type argument used below: 1 for the role page, 2 for the
        /// MAHUN_EQUIP page.
        /// </summary>
        enum GongMingType
        {
            /// <summary>
            /// 人物共鸣
            /// </summary>
            Role = 1,
            /// <summary>
            /// 化魔共鸣
            /// </summary>
            MagicGhost = 2
        }
        public GemMgr()
        {
            // The resonance table is fetched once here; InitResonInfo reads it for the damage
            // bonuses.
            m_GemResonTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);
        }

        public uint RoleResonanceLevel
        {
            get { return m_RoleResonanceLevel; }
        }

        public uint HuamoResonanceLevel
        {
            get { return m_HuamoResonanceLevel; }
        }

        #region 打造消息
        /// <summary>
        /// 发宝石拆卸消息
        /// </summary>
        public void SendStoneTeardDownMsg1(ulong UpEquipmentGuid, bool key)
        {
            // The inlay, resonance and tidy requests also set this flag before sending. This
            // variant sends bAllTeardown and leaves uPosition unset.
            GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
            vallerel.C2S_Stone_Teardown_Request stoneteardown = new vallerel.C2S_Stone_Teardown_Request();
            stoneteardown.uEquipmentId = UpEquipmentGuid;
            stoneteardown.bAllTeardown = key;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Stone_Teardown_Request>(stoneteardown);
            // The combat power event fires right after the send, without waiting for the server's
            // reply.
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.BaoShi);
        }
        public void SendStoneTeardDownMsg2(ulong UpEquipmentGuid, uint selectnum)
        {
            GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
            vallerel.C2S_Stone_Teardown_Request stoneteardown = new vallerel.C2S_Stone_Teardown_Request();
            stoneteardown.uEquipmentId = UpEquipmentGuid;
            // Removes one stone: uPosition carries the chosen hole, and bAllTeardown is left
            // unset.
            stoneteardown.uPosition = selectnum;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Stone_Teardown_Request>(stoneteardown);
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.BaoShi);
        }
        public void SendBuildStoneMsg(uint OnMadeGemID)
        {
            vallerel.C2S_Build_Stone_Request buildStone = new vallerel.C2S_Build_Stone_Request();
            buildStone.uStoneItemId = OnMadeGemID;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Build_Stone_Request>(buildStone);
        }
        /// <summary>
        /// 发送扩展宝石包裹消息
        /// </summary>
        public void SendExpandKitbagMsg(uint pos)
        {
            vallerel.C2S_ExpandKitbag msg = new vallerel.C2S_ExpandKitbag();
            // The gem bag id comes from the GEM_KITBAG enum value; pos is passed through
            // unchanged.
            uint id = Convert.ToUInt32(KitBagePageDefine.GEM_KITBAG);
            msg.KitbagID = id;
            msg.Position = pos;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_ExpandKitbag>(msg);
        }
        /// <summary>
        /// 发镶嵌消息
        /// </summary>
        public void SendOpenEnchaseMsg(ulong UpEquipmentGuid, uint position)
        {
            vallerel.C2S_Open_Enchase_Station_Request openEnchase = new vallerel.C2S_Open_Enchase_Station_Request();
            openEnchase.uEquipmentId = UpEquipmentGuid;
            openEnchase.uPosition = position;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Open_Enchase_Station_Request>(openEnchase);
        }
        public void SendStoneEnchaseMsg(ulong UpEquipmentGuid, ulong ToEnchaseGemNum)
        {
            GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
            vallerel.C2S_Stone_Enchase_Request stoneenchase = new vallerel.C2S_Stone_Enchase_Request();
            stoneenchase.uEquipmentId = UpEquipmentGuid;
            stoneenchase.uStoneId = ToEnchaseGemNum;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Stone_Enchase_Request>(stoneenchase);
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.BaoShi);
        }
        /// <summary>
        /// 发送共鸣消息
        /// </summary>
        public void SendResonMsg(uint type)
        {
            GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
            vallerel.C2S_Stone_Resonance_Request stoneReson = new vallerel.C2S_Stone_Resonance_Request();
            // type follows the page convention: 1 for role, 2 for MAHUN_EQUIP.
            stoneReson.ResonanceType = type;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Stone_Resonance_Request>(stoneReson);
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.BaoShi);
        }

        public void SendTidyGemBagMsg()
        {
            GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
            vallerel.C2S_Tidy_StoneKitbag_Request msg = new vallerel.C2S_Tidy_StoneKitbag_Request();
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Tidy_StoneKitbag_Request>(msg);
        }
        #endregion

        #region 收消息做相应处理
        //制作宝石成功
        public void GemMadeSc()
        {
            // Unlike the teardown, inlay and resonance replies, a build success does not
            // recalculate resonance.
            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.BUILD_SUCCESS));
            UIMgr.instance.SendMessage<UIGem>("PlayHeChengEffect");
            SoundManager.instance.PlaySoundEffect("GemSynthSound");
        }

        //拆卸宝石成功
        public void GemXiexiaSc()
        {
            // Teardown changes socketed gems, so resonance is recalculated one frame later through
            // RefreshResonInfo.
            RefreshResonInfo();
            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.XIEXIA_SUCCESS));
            SoundManager.instance.PlaySoundEffect("GemstoneSound");
        }

        //镶嵌宝石成功
        public void GemInlaySc(CNetRecvMsg msg)
        {
            RefreshResonInfo();
            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.XIANGQIAN_SUCCESS));
            SoundManager.instance.PlaySoundEffect("GemInlaySound");
            if (UIMgr.instance.IsOpen<UIGem>())
            {
                // The reply is deserialized only while UIGem is open, since its only use here is
                // the inlay effect.
                vallerel.S2C_Stone_Enchase_Respond gemInlay = msg.DeSerializeProtocol<vallerel.S2C_Stone_Enchase_Respond>();
                // The server position is one-based and the UI hole index is zero-based, so
                // position 2 plays the effect on hole 1.
                uint SelectHole = gemInlay.uEnchasePosition - 1;
                UIMgr.instance.SendMessage<UIGem, uint>("PlayXiangQianEffect", SelectHole);
            }
        }

        //开孔成功
        public void GemOpenSc()
        {
            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.OPEN_SUCCESS));
        }

        //共鸣成功
        public void GemResonSc()
        {
            RefreshResonInfo();
            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.GONGMING_SUCCESS));
            UIMgr.instance.SendMessage<UIGem>("PlayGongMingEffect");
            // The sprite refresh runs as a coroutine on GameClient, 0.1 seconds after the
            // resonance effect is sent.
            GameClient.Instance.StartCoroutine(RefreshSpr());
            SoundManager.instance.PlaySoundEffect("MagicSpiritRefreshSound");
        }
        //刷新精灵
        IEnumerator RefreshSpr()
        {
            yield return new WaitForSeconds(0.1f);
            UIMgr.instance.SendMessage<UIGem>("ShowGongMingPanelSprite");
        }
        #endregion
        #region 宝石相关
        //出售宝石
        public void SendSellGemMsg(ulong gemguid)
        {
            vallerel.C2S_SellItem sell = new vallerel.C2S_SellItem();
            sell.uGuid = gemguid;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_SellItem>(sell);
            SoundManager.instance.PlaySoundEffect("CoinDropSound");
        }

        /// <summary>
        /// 宝石共鸣等级及消耗金币计算
        /// </summary>
        /// <param name="type"></param>
        public void GemResonMoney(uint type)
        {
            // Both totals restart from zero, so the getters reflect only the latest page computed.
            m_totalMoney = 0;
            m_gamemoney = 0;
            // The target level is at least 6, otherwise one above the current lowest. Example:
            // lowest 3 gives 6, and lowest 7 gives 8.
            m_lowlvl = SelectGemLowLvl(type);
            uint toplvl;
            if (m_lowlvl < 6)
            {
                toplvl = 6;
            }
            else
            {
                toplvl = m_lowlvl + 1;
            }

            KitBagPage rolePage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)ItemBagType.ROLE_EQUIP);
            if (type == 2)
            {
                rolePage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)ItemBagType.MAHUN_EQUIP);
            }
            List<Item> itemList = rolePage.GetPageItems();
            // Every hole of every equipment item on the page is costed against the target, adding
            // to a premium total and a gold total.
            for (int poscount = 0; poscount < itemList.Count; poscount++)
            {
                Item item = itemList[poscount];
                ItemSort itemsort = (ItemSort)item.GetAttribute("itemtype").AttributeValue.AsUInt();
                if (itemsort != ItemSort.ITEM_EQUIP)
                {
                    continue;
                }
                if (item != null)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // An absent hole attribute adds 96 (3 × 2^5) to the total. If it is the
                        // second hole it also adds 50000 gold, and if it is the third it adds
                        // another 20.
                        if (item.GetAttribute("itemhole" + (i + 1)) == null)
                        {
                            if (i == 1)
                            {
                                m_gamemoney = m_gamemoney + 50000;
                            }
                            if (i == 2)
                            {
                                m_totalMoney = m_totalMoney + 20;
                            }
                            m_totalMoney = m_totalMoney + 3 * (uint)(System.Math.Pow(2, 5));
                        }
                        else if (item.GetAttribute("itemhole" + (i + 1)).AttributeValue.AsULong() == 0)
                        {
                            m_totalMoney = m_totalMoney + 3 * (uint)(System.Math.Pow(2, 5));
                        }
                        else
                        {
                            uint lvl = GetGemLvl(item.GetAttribute("itemhole" + (i + 1)).AttributeValue.AsULong());
                            if (lvl < toplvl)
                            {
                                // A gem below target adds the difference of 3 × 2^(level − 1)
                                // values. Example: target 6 and a level-4 gem add 3 × 32 − 3 × 8 =
                                // 72. Gems at or above target add nothing.
                                m_totalMoney = m_totalMoney + 3 * (uint)(System.Math.Pow(2, (toplvl - 1))) - 3 * (uint)(System.Math.Pow(2, (lvl - 1)));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 选择最小的等级
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public uint SelectGemLowLvl(uint type)
        {
            // The starting value is the level of the gem in hole 1 of the first equipment item, or
            // 0 if that hole holds 0; the loop breaks after that item.
            uint lvl = 0;
            KitBagPage rolePage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)ItemBagType.ROLE_EQUIP);
            if (type == 2)
            {
                rolePage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)ItemBagType.MAHUN_EQUIP);
            }
            List<Item> itemList = rolePage.GetPageItems();
            for (int poscount = 0; poscount < itemList.Count; poscount++)
            {
                Item item = itemList[poscount];
                if (item != null)
                {
                    ItemSort itemsort = (ItemSort)item.GetAttribute("itemtype").AttributeValue.AsUInt();
                    if (itemsort == ItemSort.ITEM_EQUIP)
                    {
                        ulong gemguid = item.GetAttribute("itemhole1").AttributeValue.AsULong();
                        if (gemguid == 0)
                        {
                            lvl = 0;
                        }
                        else
                        {
                            Item gem = GameClient.Instance.SelfPlayer.Data.KitBagSys.ItemSet.GetItem(gemguid);
                            lvl = gem.GetAttribute("level").AttributeValue.AsUInt();
                        }
                        break;
                    }
                }
            }
            // Walks the equipment items and lowers the running minimum over their three holes,
            // where an empty or absent hole drops it to 0. It returns at the first item after
            // which the minimum is below 6. Example: starting at 7, an item with gems 7, 8 and 6
            // leaves 6 and the walk goes on; a next item holding a level-5 gem returns 5.
            for (int poscount = 0; poscount < itemList.Count; poscount++)
            {
                Item item = itemList[poscount];
                if (item != null)
                {
                    ItemSort itemsort = (ItemSort)item.GetAttribute("itemtype").AttributeValue.AsUInt();
                    if (itemsort != ItemSort.ITEM_EQUIP)
                    {
                        continue;
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        if (item.GetAttribute("itemhole" + (i + 1)) == null || item.GetAttribute("itemhole" + (i + 1)).AttributeValue.AsULong() == 0)
                        {
                            lvl = 0;
                        }
                        else
                        {
                            Item gem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(item.GetAttribute("itemhole" + (i + 1)).AttributeValue.AsULong());
                            uint templvl = gem.GetAttribute("level").AttributeValue.AsUInt();
                            if (templvl < lvl)
                            {
                                lvl = templvl;
                            }
                        }
                    }
                    if (lvl < 6)
                    {
                        return lvl;
                    }
                }
            }
            return lvl;
        }
        /// <summary>
        /// 宝石等级
        /// </summary>
        /// <param name="GemGuid"></param>
        /// <returns></returns>
        public uint GetGemLvl(ulong GemGuid)
        {
            uint lvl = 0;
            // Looks the gem up by guid in the bag's item set and reads its level attribute.
            Item gem = GameClient.Instance.SelfPlayer.Data.KitBagSys.ItemSet.GetItem(GemGuid);
            lvl = gem.GetAttribute("level").AttributeValue.AsUInt();
            return lvl;
        }
        /// <summary>
        /// 获取共鸣花费元宝   
        /// </summary>
        /// <returns></returns>
        public uint GetCostInGot()
        {
            // Meaningful after GemResonMoney, for the page it last computed.
            return m_totalMoney;
        }
        /// <summary>
        /// 获取共鸣花费金币
        /// </summary>
        /// <returns></returns>
        public uint GetCostMoney()
        {
            // The gold part of the same computation, 50000 for each absent second hole.
            return m_gamemoney;
        }
        /// <summary>
        /// 获取当前人的最低等级
        /// </summary>
        /// <returns></returns>
        public uint GetGemLowLvl()
        {
            // Lowest level recorded by the last GemResonMoney call.
            return m_lowlvl;
        }
        /// <summary>
        /// 获取低级宝石等级
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public uint GetGemLowLvl(uint type)
        {
            uint lv = 0;
            KitBagPage rolepage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)ItemBagType.ROLE_EQUIP);
            if (type == 2)
            {
                rolepage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)ItemBagType.MAHUN_EQUIP);
            }
            // Resonance needs exactly six equipment items on the page; with any other count the
            // resonance level is set to 0 and the method returns 0 without reading gems.
            int count = 0;
            List<Item> itemList = rolepage.GetPageItems();
            for (int poscount = 0; poscount < itemList.Count; poscount++)
            {
                Item item = itemList[poscount];
                ItemSort itemsort = (ItemSort)item.GetAttribute("itemtype").AttributeValue.AsUInt();
                if (itemsort == ItemSort.ITEM_EQUIP)
                {
                    count++;
                }
            }
            if (count == 6)
            {
                lv = SelectGemLowLvl(type);
                if (type == 2)
                {
                    // The resonance level is the lowest gem level when it is 6 or more, and 0
                    // otherwise. Example: lowest 7 gives 7; lowest 4 gives 0 while the method
                    // still returns 4.
                    m_HuamoResonanceLevel = lv < 6 ? 0 : lv;
                }
                else
                {

                    m_RoleResonanceLevel = lv < 6 ? 0 : lv;
                }
            }
            else if (type == 2)
            {
                m_HuamoResonanceLevel = 0;
            }
            else
            {
                m_RoleResonanceLevel = 0;
            }
            return lv;
        }

        #endregion

        #region 共鸣数据

        public void RefreshResonInfo()
        {
            GameClient.Instance.StartCoroutine(DelayRefreshInfo());
        }

        IEnumerator DelayRefreshInfo()
        {
            // Yielding a plain value makes Unity resume on the next frame, so the recount and the
            // event run one frame after the reply was handled.
            yield return 1;
            InitResonInfo();
            EventCenter.Instance.OnGemResonChangedEvent();
        }

        //初始化共鸣加成
        public void InitResonInfo()
        {
            //人物共鸣等级
            uint WorldLevel = GetGemLowLvl(1);
            //化魔共鸣等级
            uint Huam = GetGemLowLvl(2);
            // The two GetGemLowLvl calls above refresh m_RoleResonanceLevel and
            // m_HuamoResonanceLevel, which are read here. The bonuses for both pages are summed
            // from the resonance table.
            float hurtadd = m_GemResonTable.GetAddHarmValue(m_RoleResonanceLevel) + m_GemResonTable.GetAddHarmValue(m_HuamoResonanceLevel);
            float hurtreduce = m_GemResonTable.GetReduceHarmValue(m_RoleResonanceLevel) + m_GemResonTable.GetReduceHarmValue(m_HuamoResonanceLevel);

            // Each attribute is created through AttributeFactory on first use and updated in place
            // afterwards.
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("resoaddhm_per") == null)
            {
                DynamicAttribute attr;
                attr = Singleton<AttributeFactory>.Instance.CreateAttribute("resoaddhm_per");
                attr.AttributeValue.Value = hurtadd;
                GameClient.Instance.SelfPlayer.Data.AddAttribute(attr);
            }
            else
            {
                DynamicAttribute attr1;
                attr1 = GameClient.Instance.SelfPlayer.Data.GetAttribute("resoaddhm_per");
                attr1.AttributeValue.Value = hurtadd;
            }
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("resoducehm_per") == null)
            {
                DynamicAttribute attr;
                attr = Singleton<AttributeFactory>.Instance.CreateAttribute("resoducehm_per");
                attr.AttributeValue.Value = hurtreduce;
                GameClient.Instance.SelfPlayer.Data.AddAttribute(attr);
            }
            else
            {
                DynamicAttribute attr1;
                attr1 = GameClient.Instance.SelfPlayer.Data.GetAttribute("resoducehm_per");
                attr1.AttributeValue.Value = hurtreduce;
            }


        }
        #endregion
    }
}
