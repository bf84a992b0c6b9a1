/*
 * Drives the client side of getting magic ghosts: refreshing the offered list, removing an entry,
 * extracting, challenging, gathering, and building from fragments. Refresh, Remove, Challenge,
 * GatherMG and BuildMGPartCheck first check player attributes (money, gold, silver,
 * mgchallengetimes) or free MOHUN_KITBAG cells. On failure they show an alert or toast and stop.
 * When confirmation is needed, they store their argument in a field and pass a confirm method to
 * CallAlertWindow, and that method later reads the field. The sending step registers a
 * ToggleNetworkEventData with the manager, naming the attribute or bag changes it awaits. It then
 * sends the request message; ConfirmChallenge instead enters a dungeon.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 获取魔魂
    /// </summary>
    public class MagicGhostGet
    {
        /// <summary>
        /// Loaded in Init and used for every alert and toast except in OnQianWangButtonClicked and
        /// GotoMaterialDungeon, which use StringTable.instance. Init must therefore run before any
        /// action method.
        /// </summary>
        private StringTable m_StringTable;

        //管理者
        private MagicGhostMgr m_mgMgr;

        /// <summary>
        /// Set by Refresh just before it asks for confirmation, then read by OnConfirmRefresh for
        /// the request flag. A direct OnConfirmRefresh call sends whatever Refresh last stored,
        /// which is false at first.
        /// </summary>
        private bool m_bCommonRefresh;
        /// <summary>
        /// Zero-based list index chosen in Remove and read later by OnConfirmRemove.
        /// </summary>
        private int m_RemoveIndex;

        /// <summary>
        /// Dungeon id found by OnQianWangButtonClicked and read by GotoMaterialDungeon, which
        /// treats 0 as no choice.
        /// </summary>
        private uint m_ChooseDungeonID;

        /// <summary>
        /// The uMGItemID from the config that failed the fragment count in BuildMGPartCheck.
        /// OnQianWangButtonClicked looks it up as a key of MGFragmentConfigDic.
        /// </summary>
        private uint m_BuildItemID;

        /// <summary>
        /// Keeps the owning manager only; Init must still be called to load the string table.
        /// </summary>
        public MagicGhostGet(MagicGhostMgr mgMgr)
        {
            m_mgMgr = mgMgr;
        }

        public void Init()
        {
            m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
        }

        public void Update()
        {
        }

        public void Release()
        {
        }


        /// <summary>
        /// The high-level refresh always asks for confirmation. The common refresh asks only when
        /// CurChallengeMG is set; otherwise it goes straight to OnConfirmRefresh.
        /// </summary>
        public void Refresh(bool bCommonRefresh)
        {
            if (bCommonRefresh)
            {
                int level = m_mgMgr.OwnPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
                int iMoney = m_mgMgr.OwnPlayer.Data.GetAttribute("money").AttributeValue.AsInt();
                // Common refresh costs 3000 money per full 10 levels, using integer division.
                // Level 25 gives 2 * 3000 = 6000, and any level below 10 costs 0, so non-negative
                // money always passes.
                int refreshCost = ((level / 10) * 3000);
                if (iMoney < refreshCost)
                {
                    // A money shortfall opens the quick-buy window instead of a toast, and no
                    // refresh is sent.
                    QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                    return;
                }
            }
            else
            {
                int iGold = m_mgMgr.OwnPlayer.Data.GetAttribute("gold").AttributeValue.AsInt();
                int iSilver = m_mgMgr.OwnPlayer.Data.GetAttribute("silver").AttributeValue.AsInt();
                // Gold and silver are pooled against ConstGaoJiRefresh: 300 gold plus 200 silver
                // covers a cost of 450.
                if (iGold + iSilver < m_mgMgr.ConstGaoJiRefresh)
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                    return;
                }
            }

            // Stored only after the cost check passes, so a rejected call keeps the previous kind.
            m_bCommonRefresh = bCommonRefresh;

            if (!m_bCommonRefresh)
            {
                // The notice string receives ConstGaoJiRefresh through its format placeholder.
                string szHint = string.Format(m_StringTable.GetString("MG_HIGH_LEVEL_REFRESH_NOTICE"), m_mgMgr.ConstGaoJiRefresh);
                UIMgr.instance.CallAlertWindow(szHint, OnConfirmRefresh);
                return;
            }

            if (m_mgMgr.CurChallengeMG != null)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_REFRESH_NOTICE), OnConfirmRefresh);
                return;
            }

         
            // Reached only for a common refresh with no CurChallengeMG, so the request is sent
            // without a prompt.
            OnConfirmRefresh();
        }


        /// <summary>
        /// Registers the MG_REFRESH wait, puts UIMoHun into its refreshing state and sends the
        /// request with the stored refresh kind.
        /// </summary>
        public void OnConfirmRefresh()
        {
            // While an MG_REFRESH wait is still registered, any further confirm is dropped
            // silently.
            if (m_mgMgr.CareEventExist(MGNetEventID.MG_REFRESH))
            {
                return;
            }

            //设置要关心的事件
            ToggleNetworkEventData toggleEvent = new ToggleNetworkEventData();
            toggleEvent.m_netEventID = MGNetEventID.MG_REFRESH;
            toggleEvent.m_flyTime = 0.0f;
            //关心魔魂列表属性的修改
            CareEventData careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PLAYER;
            careEvent.m_OperateType = OPERATYPE.Changed;
            careEvent.m_AttriName = "mglist";
            toggleEvent.m_careEvent.Add(careEvent);

            // When a ghost is in the challenge slot, a change to mgchallenge is awaited as well as
            // mglist.
            if (m_mgMgr.CurChallengeMG != null)
            {
                careEvent = new CareEventData();
                careEvent.m_Type = CareEventType.PLAYER;
                careEvent.m_OperateType = OPERATYPE.Changed;
                careEvent.m_AttriName = "mgchallenge";
                toggleEvent.m_careEvent.Add(careEvent);
            }

            // Registration comes before sending; from here on the guard above rejects refreshes
            // until the manager removes this entry.
            m_mgMgr.AddCareEvent(MGNetEventID.MG_REFRESH, toggleEvent);
            //通知魔魂界面正在刷新
            UIMgr.instance.SendMessage<UIMoHun, bool>("SetHuoQuRefreshing", true);
            //发送请求
            vallerel.C2S_Refresh_Magic_Request msg = new vallerel.C2S_Refresh_Magic_Request();
            msg.bCommonRefresh = m_bCommonRefresh;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Refresh_Magic_Request>(msg);
        }

        /// <summary>
        /// Checks the removal limit and the cost, stores the index, then asks for confirmation. The
        /// request is sent only from OnConfirmRemove.
        /// </summary>
        public void Remove(int nIndex)
        {
            // Once GetRemoveCount reaches ConstRemoveCount no more removals are allowed, and the
            // alert shows the limit.
            if (m_mgMgr.GetRemoveCount() >= m_mgMgr.ConstRemoveCount)
            {
                string szText = m_StringTable.GetString(LocalStringIndex.MG_REMOVE_TIMES_NOT);
                szText = string.Format(szText, m_mgMgr.ConstRemoveCount);
                UIMgr.instance.CallAlertWindow(szText);
                return;
            }

            int nRemoveCost = m_mgMgr.GetRemoveCost();
            //银币
            int iSilver = m_mgMgr.OwnPlayer.Data.GetAttribute("silver").AttributeValue.AsInt();
            //金币
            int iGold = m_mgMgr.OwnPlayer.Data.GetAttribute("gold").AttributeValue.AsInt();

            string szNotice = string.Empty;
            // The first removal and later ones use different shortfall alerts. Both compare gold
            // plus silver with GetRemoveCost.
            if (m_mgMgr.GetRemoveCount() == 0)
            {
                if (iSilver + iGold < nRemoveCost)
                {
                    UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_REMOVE_SILVER_NOT));
                    return;
                }

                szNotice = m_StringTable.GetString(LocalStringIndex.MG_REMOVE_NOTICE_SILVER);
            }
            else
            {
                if (iSilver + iGold < nRemoveCost)
                {
                    UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_REMOVE_GOLD_NOT));
                    return;
                }

                szNotice = m_StringTable.GetString(LocalStringIndex.MG_REMOVE_NOTICE_SILVER);
            }

            // Stored only after every check passes, so a rejected attempt leaves the earlier index
            // in place.
            m_RemoveIndex = nIndex;

            UIMgr.instance.CallAlertWindow(string.Format(szNotice, nRemoveCost), OnConfirmRemove);
        }

        public void OnConfirmRemove()
        {
            if (m_mgMgr.CareEventExist(MGNetEventID.MG_REMOVE))
                return;

            //设置要关心的事件
            ToggleNetworkEventData toggleEvent = new ToggleNetworkEventData();
            toggleEvent.m_netEventID = MGNetEventID.MG_REMOVE;
            toggleEvent.m_flyTime = 0.0f;
            //关心属性的修改
            CareEventData careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PLAYER;
            careEvent.m_OperateType = OPERATYPE.Changed;
            careEvent.m_AttriName = "mglist";
            toggleEvent.m_careEvent.Add(careEvent);

            // The same wait-and-guard pattern as refresh, but only mglist changes are awaited.
            m_mgMgr.AddCareEvent(toggleEvent.m_netEventID, toggleEvent);

            //发送请求
            vallerel.C2S_Expel_Magic_Request msg = new vallerel.C2S_Expel_Magic_Request();
            //服务器那边是从1开始的
            msg.uIndex = (uint)(m_RemoveIndex + 1);
            // The request carries the stored index plus one; for example, m_RemoveIndex 2 is sent
            // as uIndex 3.
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Expel_Magic_Request>(msg);
        }

        /// <summary>
        /// Sends only when the refresh list has at least one non-null slot. An empty or all-null
        /// list, or an MG_EXTRACT wait already registered, returns silently.
        /// </summary>
        public void Extract()
        {
            List<Item> refreshMGList = m_mgMgr.GetRefreshMGList();
            bool bHasMG = false;
            for (int i = 0; i < refreshMGList.Count; i++)
            {
                if (refreshMGList[i] != null)
                {
                    bHasMG = true;
                    break;
                }
            }

            if (!bHasMG)
                return;

            if (m_mgMgr.CareEventExist(MGNetEventID.MG_EXTRACT))
            {
                return;
            }

            //设置要关心的事件
            ToggleNetworkEventData toggleEvent = new ToggleNetworkEventData();
            toggleEvent.m_netEventID = MGNetEventID.MG_EXTRACT;
            toggleEvent.m_flyTime = 0.0f;
            //关心属性的修改
            CareEventData careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PLAYER;
            careEvent.m_OperateType = OPERATYPE.Changed;
            careEvent.m_AttriName = "mglist";
            toggleEvent.m_careEvent.Add(careEvent);

            //捡宝要关注魔魂封印属性
            careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PLAYER;
            // Uses OPERATYPE.Any rather than the Changed used for mglist, so any operation on
            // mgchallenge satisfies this condition.
            careEvent.m_OperateType = OPERATYPE.Any;
            careEvent.m_AttriName = "mgchallenge";
            toggleEvent.m_careEvent.Add(careEvent);

            m_mgMgr.AddCareEvent(toggleEvent.m_netEventID, toggleEvent);
            //发送请求
            vallerel.C2S_Extract_Magic_Request msg = new vallerel.C2S_Extract_Magic_Request();
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Extract_Magic_Request>(msg);
        }

        /// <summary>
        /// Requires a free MOHUN_KITBAG cell and a set CurChallengeMG. Once free attempts are used
        /// up, the prompt shows ConstGetMGExtraCost, and confirming calls ConfirmChallenge.
        /// </summary>
        public void Challenge()
        {
            if (m_mgMgr.OwnPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.MOHUN_KITBAG) <= 0)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_CHALLENGE_BAGFULL_NOT));
                return;
            }

            //点击挑战按钮直接挑战当前封印的魔魂，没有则提示玩家
            if (m_mgMgr.CurChallengeMG == null)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_CHALLENGE_NOTICE1));
                return;
            }

            DynamicAttribute times = m_mgMgr.OwnPlayer.Data.GetAttribute("mgchallengetimes");
            // A missing mgchallengetimes attribute counts as no attempts used, so no extra-cost
            // prompt appears.
            if (times != null)
            {
                int getMGTimes = times.AttributeValue.AsInt();
                // Free attempts run out when the used count reaches ConstDailyGetMGCount. With a
                // limit of 3, counts 0 to 2 go straight through and count 3 prompts.
                if (m_mgMgr.ConstDailyGetMGCount <= getMGTimes)
                {
                    string szText = string.Format(m_StringTable.GetString(LocalStringIndex.MG_CHALLENGE_NOTICE2), m_mgMgr.ConstGetMGExtraCost);
                    UIMgr.instance.CallAlertWindow(szText, ConfirmChallenge);
                    return;
                }
            }

            ConfirmChallenge();
        }

        /// <summary>
        /// Recomputes the used count itself, treating a null attribute as 0. Only when the count is
        /// at or over the free limit does it require silver plus gold to reach ConstGetMGExtraCost.
        /// It registers no awaited event.
        /// </summary>
        public void ConfirmChallenge()
        {
            //获得挑战的已用次数
            DynamicAttribute times = m_mgMgr.OwnPlayer.Data.GetAttribute("mgchallengetimes");
            int getMGTimes = times != null ? times.AttributeValue.AsInt() : 0;
            //如果超过了免费次数
            if (m_mgMgr.ConstDailyGetMGCount <= getMGTimes)
            {
                int haveTotal = m_mgMgr.OwnPlayer.Data.GetAttribute("silver").AttributeValue.AsInt();
                haveTotal += m_mgMgr.OwnPlayer.Data.GetAttribute("gold").AttributeValue.AsInt();
                if (haveTotal < m_mgMgr.ConstGetMGExtraCost)
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                    return;
                }
            }

            // The window closes and ChallengeMagicGhost is posted before entry to
            // MG_CHALLENGE_DUNGEON_ID is requested.
            m_mgMgr.CloseMoHunWindow();
            Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.ChallengeMagicGhost);
            GameClient.Instance.RequestEnterDungeon(GlobalVars.MG_CHALLENGE_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
        }

        /// <summary>
        /// Follows Challenge's pattern with an extra IsUnlockMG check on CurChallengeMG. Its
        /// confirm step, ConfirmGatherMG, sends a receive request instead of entering a dungeon.
        /// </summary>
        public void GatherMG()
        {
            if (m_mgMgr.CurChallengeMG == null)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_GATHER_NOTEQUIPED_NOT));
                return;
            }

            if (!m_mgMgr.IsUnlockMG(m_mgMgr.CurChallengeMG.ID))
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_GATHER_UNLOCK_NOT));
                return;
            }

            if (m_mgMgr.OwnPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.MOHUN_KITBAG) <= 0)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_GATHER_BAGFULL_NOT));
                return;
            }

            DynamicAttribute times = m_mgMgr.OwnPlayer.Data.GetAttribute("mgchallengetimes");
            if (times != null)
            {
                int getMGTimes = times.AttributeValue.AsInt();
                if (m_mgMgr.ConstDailyGetMGCount <= getMGTimes)
                {                                                           
                    string szText = string.Format(m_StringTable.GetString(LocalStringIndex.MG_GATHER_NOTICE1), m_mgMgr.ConstGetMGExtraCost);
                    UIMgr.instance.CallAlertWindow(szText, ConfirmGatherMG);
                    return;
                }
            }

            ConfirmGatherMG();
        }

        public void ConfirmGatherMG()
        {
            //获得挑战的已用次数
            DynamicAttribute times = m_mgMgr.OwnPlayer.Data.GetAttribute("mgchallengetimes");
            int getMGTimes = times != null ? times.AttributeValue.AsInt() : 0;
            //如果超过了免费次数
            if (m_mgMgr.ConstDailyGetMGCount <= getMGTimes)
            {
                int haveTotal = m_mgMgr.OwnPlayer.Data.GetAttribute("silver").AttributeValue.AsInt();
                haveTotal += m_mgMgr.OwnPlayer.Data.GetAttribute("gold").AttributeValue.AsInt();
                if (haveTotal < m_mgMgr.ConstGetMGExtraCost)
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                    return;
                }
            }

            // The duplicate guard runs after the money check, so a repeated confirm while waiting
            // re-checks funds before being dropped.
            if (m_mgMgr.CareEventExist(MGNetEventID.MG_GATHER))
            {
                return;
            }

            //设置要关心的事件
            ToggleNetworkEventData toggleEvent = new ToggleNetworkEventData();
            toggleEvent.m_netEventID = MGNetEventID.MG_GATHER;
            toggleEvent.m_flyTime = 0.0f;
            //关心魔魂封印属性的修改
            CareEventData careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PLAYER;
            careEvent.m_OperateType = OPERATYPE.Any;
            careEvent.m_AttriName = "mgchallenge";
            toggleEvent.m_careEvent.Add(careEvent);

            // Second condition: an item added to the bag, with no attribute name and m_ItemID left
            // at -1.
            careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Add;
            toggleEvent.m_careEvent.Add(careEvent);

            m_mgMgr.AddCareEvent(toggleEvent.m_netEventID, toggleEvent);

            //发送请求
            vallerel.C2S_Receive_Magic_Request msg = new vallerel.C2S_Receive_Magic_Request();
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Receive_Magic_Request>(msg);
        }

        /// <summary>
        /// Returns true only when the bag has a free cell, owned fragments reach uConsumeCount and
        /// no MG_BUILD wait is registered. BuildMGPart repeats none of these checks.
        /// </summary>
        public bool BuildMGPartCheck(uint mgItemID)
        {
            if (m_mgMgr.OwnPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.MOHUN_KITBAG) <= 0)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_CHALLENGE_BAGFULL_NOT));
                return false;
            }

            MagicGhostTables mgTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            MGFragmentConfig mgPartConfig = mgTable.GetMGFragmentFromItemID(mgItemID);

            Dictionary<uint, int> OwnMGPartNumDic = m_mgMgr.GetMGPartNumDic();
            // When mgItemID is itself a key of the owned-part dictionary, the config comes from
            // GetMGFragmentTable instead of GetMGFragmentFromItemID.
            if (OwnMGPartNumDic.ContainsKey(mgItemID))
            {
                mgPartConfig = mgTable.GetMGFragmentTable(mgItemID);
            }

            int iOwn = 0;
            int iNeed = 0;

            // The owned count is read by the config's uFragmentID, and an absent entry counts as
            // 0.
            if (OwnMGPartNumDic.ContainsKey(mgPartConfig.uFragmentID))
            {
                iOwn = OwnMGPartNumDic[mgPartConfig.uFragmentID];
            }

            // Example: owning 7 with uConsumeCount 10 fails and offers the dungeon route, while
            // owning 10 or more passes.
            iNeed = (int)mgPartConfig.uConsumeCount;

            if (iOwn < iNeed)
            {
                // Kept for the alert callback, which finds the fragment's source dungeon from this
                // id.
                m_BuildItemID = mgPartConfig.uMGItemID;
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_FRAMENT_NOT_ENOUGH), () =>
                {
                    OnQianWangButtonClicked(null);
                });

                return false;
            }


            if (m_mgMgr.CareEventExist(MGNetEventID.MG_BUILD))
            {
                // A pending build shows a toast here, where the other actions return without a
                // message.
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.MG_OPER_TOO_MUCH));
                return false;
            }

            return true;
        }


        /// <summary>
        /// Resolves the config the same way as BuildMGPartCheck and awaits any bag operation. It
        /// sends the config's uMGItemID and plays the sound right after sending, before any reply.
        /// </summary>
        public void BuildMGPart(uint mgItemID)
        {
            MagicGhostTables mgTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            MGFragmentConfig mgPartConfig = mgTable.GetMGFragmentFromItemID(mgItemID);

            Dictionary<uint, int> OwnMGPartNumDic = m_mgMgr.GetMGPartNumDic();
            if (OwnMGPartNumDic.ContainsKey(mgItemID))
            {
                mgPartConfig = mgTable.GetMGFragmentTable(mgItemID);
            }

            //设置要关心的事件
            ToggleNetworkEventData toggleEvent = new ToggleNetworkEventData();
            toggleEvent.m_netEventID = MGNetEventID.MG_BUILD;
            toggleEvent.m_flyTime = 0.0f;
            CareEventData careEvent = new CareEventData();
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Any;
            toggleEvent.m_careEvent.Add(careEvent);

            m_mgMgr.AddCareEvent(toggleEvent.m_netEventID, toggleEvent);

            //发送请求
            vallerel.C2S_BuildMagic_Request msg = new vallerel.C2S_BuildMagic_Request();
            msg.MagicItemID = mgPartConfig.uMGItemID;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_BuildMagic_Request>(msg);
            SoundManager.instance.PlaySoundEffect("BangPaiQiFu"); 
        }

        /// <summary>
        /// Alert callback for missing fragments: it scans MGFragmentConfigDic for the key
        /// m_BuildItemID. A uDungeonID of 0 shows a not-open toast, otherwise the id is stored and
        /// GotoMaterialDungeon runs. If no key matches, nothing happens.
        /// </summary>
        void OnQianWangButtonClicked(UnityEngine.GameObject go)
        {
            MagicGhostTables mgTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

            //获取副本ID
            var it = mgTable.MGFragmentConfigDic.GetEnumerator();
            while (it.MoveNext())
            {
                if (it.Current.Key == m_BuildItemID)
                {
                    if (it.Current.Value.uDungeonID == 0)
                    {
                        UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.DUNGEON_NOT_OPEN));
                    }
                    else
                    {
                        m_ChooseDungeonID = it.Current.Value.uDungeonID;
                        GotoMaterialDungeon();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// 获取副本数据，来返回其他副本ID对应的简单副本ID
        /// </summary>
        /// <param name="uDungeonID"></param>
        /// <returns></returns>
        private uint GetEasyDungeonID(uint uDungeonID)
        {
            // An id with no world value, or with a type other than EASY or ELITE, is returned
            // unchanged. For EASY or ELITE, m_uRelateDungeonID is returned.
            GlobalTable gt = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            WorldValue wv = gt.GetWorldValue(uDungeonID);
            if (wv == null)
            {
                return uDungeonID;
            }

            if (wv.m_eDungeonLevelType == DungeonLevelType.EASY || wv.m_eDungeonLevelType == DungeonLevelType.ELITE)
            {
                return wv.m_uRelateDungeonID;
            }

            return uDungeonID;
        }

        /// <summary>
        /// Opens UISelectDungeonPanel for m_ChooseDungeonID, closing UIMoHun, when that id is the
        /// current task's dungeon or appears in the dungeonevaluate record. Otherwise it shows a
        /// not-open toast.
        /// </summary>
        private void GotoMaterialDungeon()
        {
            //如果有当前任务，且副本为当前任务的副本，那么直接选择难度进入，不需要关心根据副本ID能否找到对应的副本id
            Task currentTask = GameClient.Instance.SelfPlayer.Data.TaskSystem.GetCurrentTask();
            if (currentTask != null)
            {
                uint uCurrentTaskDungeonID = currentTask.TaskTemplet.p_uDungeonID;
                if (m_ChooseDungeonID != 0 && m_ChooseDungeonID == uCurrentTaskDungeonID)
                {
                    UIMgr.instance.CloseUi<UIMoHun>();
                    UIMgr.instance.CreateAndSendMessage<UISelectDungeonPanel, uint>("DungeonHint", m_ChooseDungeonID);
                    return;
                }
            }
            DynamicAttribute dunAttr = GameClient.Instance.SelfPlayer.Data.GetAttribute("dungeonevaluate");
            if (dunAttr != null)
            {
                Dictionary<int, int> playerClearRecord = new Dictionary<int, int>();
                string evaluateString = dunAttr.AttributeValue.AsString();
                // Only the keys of the parsed table are used, and each is compared as a dungeon
                // id.
                playerClearRecord = ValueParser.ConvertStringToIntTable(evaluateString);

                foreach (int key in playerClearRecord.Keys)
                {
                    if (m_ChooseDungeonID != 0)
                    {
                        // Example: if the record holds key 2005 and GetEasyDungeonID(2005) returns
                        // 2001, choosing 2001 still opens the panel.
                        if (key == m_ChooseDungeonID || GetEasyDungeonID((uint)key) == m_ChooseDungeonID)
                        {
                            UIMgr.instance.CloseUi<UIMoHun>();
                            UIMgr.instance.CreateAndSendMessage<UISelectDungeonPanel, uint>("DungeonHint", m_ChooseDungeonID);
                            return;
                        }
                    }
                }
            }

            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.DUNGEON_NOT_OPEN));
        }
    }
}
