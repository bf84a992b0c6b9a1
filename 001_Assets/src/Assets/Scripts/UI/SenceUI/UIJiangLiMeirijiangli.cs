/*
 * Builds a reward page with rows for login, title and VIP rewards, an m_TiLi row with a fixed TIRE
 * reward, and a hidden m_YueKa row; each row has a claim button, reward slots and an effect. Start
 * finds the rows, wires the buttons and subscribes to player attribute changes. OnShow and Refresh
 * redraw every row from the reward manager and player attributes, record in m_Hint whether each
 * row is claimable, and scroll to the first claimable row. Claim handlers call the reward manager
 * and do not redraw; the redraw comes through AttributeChanged when one of four watched
 * reward-state attributes changes. Update polls the clock-dependent m_TiLi state every frame and
 * updates the tab red point when that state flips.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


namespace AssemblyCSharp
{
    public class UIJiangLiMeirijiangli : UIJiangLiPageBase
    {
        /// <summary>
        /// Row transforms found by child name in Start: GameObject1 to GameObject5 map to m_DengLu,
        /// m_TouXian, m_VIP, m_TiLi and m_YueKa in that order.
        /// </summary>
        private Transform m_DengLu;       
        private Transform m_TouXian;
        private Transform m_VIP;
        private Transform m_TiLi;
        private Transform m_YueKa;
        /// <summary>
        /// Claimable flag per row. Each Refresh rebuilds it in the order login, title, VIP, m_TiLi,
        /// and SetPosition reads it to choose the scroll target.
        /// </summary>
        private List<bool> m_Hint;
		/// <summary>
		/// Last result of CheckButtonState seen by Update. OnShow seeds it so the first frame after
		/// showing does not count as a change.
		/// </summary>
		private bool m_TiLiRewardState;
        /// <summary>
        /// Last claimable state for which PlayEffect was called on the m_TiLi row. It lets the
        /// effect restart only when that state flips, not on every per-frame check.
        /// </summary>
        private bool m_tiliCanTask;

        public UIJiangLiMeirijiangli()
        {

        }

        /// <summary>
        /// Looks up the five rows and wires the claim buttons. Refresh, CheckButtonState and the
        /// handlers all use these transforms, so Start has to run before them. Only the tab red
        /// point is set here; the rows are filled by OnShow.
        /// </summary>
        public override void Start()
        {
            m_DengLu = m_Panel.transform.FindChild("GameObject1");
            m_TouXian = m_Panel.transform.FindChild("GameObject2");
            m_VIP = m_Panel.transform.FindChild("GameObject3");
            m_TiLi = m_Panel.transform.FindChild("GameObject4");
            m_YueKa = m_Panel.transform.FindChild("GameObject5");

            m_Hint = new List<bool>();

			RefreshRedPoint();

			// Assigning onClick with = replaces any earlier handler on the button, so running
			// Start again does not stack calls.
			UIEventListener.Get(m_DengLu.FindChild("Image Button").gameObject).onClick = OnTakeDengLuReward;
			UIEventListener.Get(m_TouXian.FindChild("Image Button").gameObject).onClick = OnTakeTouXianClicked;
			UIEventListener.Get(m_VIP.FindChild("Image Button").gameObject).onClick = OnTakeVIPReward;
            UIEventListener.Get(m_TiLi.FindChild("Image Button").gameObject).onClick = OnTakeTiLiReward;

			// Subscribes so that reward-state attribute updates redraw the page; the matching
			// removal is in OnParentClose.
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;

            // The rows are stacked vertically by a UIGrid, which is added if the panel has none.
            UIGrid grid = m_Panel.GetComponent<UIGrid>();
            if (grid == null)
            {
                grid = m_Panel.AddComponent<UIGrid>();
            }
            grid.arrangement = UIGrid.Arrangement.Vertical;

            //task1634 美日奖励界面隐藏月卡奖励
            m_TiLi.gameObject.SetActive(true);
            m_YueKa.gameObject.SetActive(false);
        }

		public override void OnParentClose()
		{
			// Skips the unsubscribe when there is no player any more, since SelfPlayer.Data cannot
			// be reached then.
			if (GameClient.Instance.SelfPlayer==null)
			{
				return;
			}

			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
		}

        /// <summary>
        /// Seeds the polled m_TiLi state before Refresh, so Update compares against the current
        /// window and claim record.
        /// </summary>
        public override void OnShow()
        {
			m_TiLiRewardState = CheckButtonState();
            Refresh();
        }

        /// <summary>
        /// Each row method redraws its row and returns whether it is claimable. The order of the
        /// Add calls fixes each row's index in m_Hint, which SetPosition turns into a scroll
        /// fraction. The m_YueKa result is not added, so m_Hint holds four entries.
        /// </summary>
        public override void Refresh()
        {
            m_Hint.Clear();
            m_Hint.Add(RefreshDengLuJiangLi());
            m_Hint.Add(RefreshTouXianJiangLi());
            m_Hint.Add(RefreshVIPJiangli());
            m_Hint.Add(RefreshTiLiJiangli());
            RefreshYueKaJiangli();

            SetPosition();
        }

		/// <summary>
		/// CheckButtonState runs every frame because the m_TiLi row depends on the clock as well as
		/// on attributes. Entering or leaving 12:00–14:00 or 18:00–20:00 flips the result with no
		/// attribute change. Each call also rewrites that button's label and color.
		/// </summary>
		public override void Update()
		{
			base.Update();

			bool LCBState = CheckButtonState();
			if (m_TiLiRewardState != LCBState)
			{
				m_TiLiRewardState = LCBState;
				// Only the tab red point is updated here, not m_Hint or the scroll position.
				RefreshRedPoint();
			}
		}

        /// <summary>
        /// Scrolls to the first claimable row, using its 1-based index divided by the row count as
        /// the vertical drag amount. Example: m_Hint = false, false, true, false gives i = 3 and a
        /// drag of 3/4 = 0.75. If the first claimable row is row 1, or no row is claimable, the
        /// scroll position is left as it is.
        /// </summary>
        private void SetPosition()
        {
            for (int i=1; i<=m_Hint.Count; i++)
            {
                if(m_Hint[i-1])
                {
                    if(i <= 1)
                    {
                        break;
                    }

                    // Reads UIScrollView from the panel on each call, so the panel is expected to
                    // carry one.
                    m_Panel.GetComponent<UIScrollView>().SetDragAmount(0f, (float)i/(float)m_Hint.Count, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the title row's button from two checks. Below the open level in
        /// SystemOpenLevelTable, the button is disabled with the VIP_GIFT_UNDONE text. Otherwise it
        /// is enabled only while the reward manager reports the title reward as not taken. The
        /// method then fills up to five slots from the title reward map for the player's titlelv.
        /// </summary>
        private bool RefreshTouXianJiangLi()
        {
            bool isShow = false;

            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < SystemOpenLevelTable.instance.XianShuOpenInfo.SystemOpenLvl)
            {
                (m_TouXian.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_UNDONE);
                Transform btn = m_TouXian.FindChild("Image Button");
                SetJiangliBtnEnable(btn.gameObject, false);
            }
            else
            {
                if (m_PanelLogicObject.IRewardMgr.TakenForTitleReward())
                {
                    (m_TouXian.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                    Transform btn = m_TouXian.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, false);
                }
                else
                {
                    (m_TouXian.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                    Transform btn = m_TouXian.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, true);

                    isShow = true;
                }
            }

            // The effect follows the claimable state decided above, before the reward list is
            // checked.
            PlayEffect(m_TouXian.gameObject, isShow);

            List<RewardItemData> rewardItemList = null;
            // Title level 0 with no map entry falls back to the level 1 list; rewardMap[1] throws
            // KeyNotFoundException if that key is missing too. Any other level without an entry
            // leaves the list null.
            uint titleLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("titlelv").AttributeValue.AsUInt();
            Dictionary<int, List<RewardItemData>> rewardMap = m_PanelLogicObject.IRewardMgr.GetTitleRewardMap();
            if (rewardMap.ContainsKey((int)titleLevel))
            {
                rewardItemList = rewardMap[(int)titleLevel];
            }
            else if (titleLevel == 0)
            {
                rewardItemList = rewardMap[1];
            }
            
            if (rewardItemList == null)
            {
                DebugConsole.LogWarning("头衔奖励物品获取错误!");
                // Returning false marks the row as not claimable in m_Hint even if the button
                // above was enabled. The slots keep their previous state.
                return false;
            }

            // Five fixed slots, Sprite1 to Sprite5. Each slot is hidden first so that slots beyond
            // the list length stay hidden; for example, a three-item list shows only Sprite1 to
            // Sprite3.
            for (int i = 0; i < 5; i++)
            {
                UISprite sp = m_TouXian.FindChild(string.Format("Sprite_Di/Sprite{0}", 1 + i)).GetComponent<UISprite>();
                UILabel label = m_TouXian.FindChild(string.Format("Sprite_Di/Sprite{0}/Label", 1 + i)).GetComponent<UILabel>();

                sp.gameObject.SetActive(false);
                label.gameObject.SetActive(false);

                if (i >= rewardItemList.Count)
                {
                    continue;
                }

                // Adding the handler only when none is set keeps repeated refreshes from
                // subscribing OnRewardClick more than once.
                if (UIEventListener.Get(sp.gameObject).onClick == null)
                {
                    UIEventListener.Get(sp.gameObject).onClick += OnRewardClick;
                }
                     
                sp.gameObject.SetActive(true);
                label.gameObject.SetActive(true);
                m_PanelLogicObject.IRewardMgr.SetShowRewardInfo(sp, label, rewardItemList[i]);
            }
            return isShow;
        }

        /// <summary>
        /// Looks up the title reward list only to confirm it exists. There is no level 0 fallback
        /// here, so a titlelv with no map entry logs a warning and claims nothing. A background
        /// sprite named zw_bb_lanseanniuhui counts as already claimed and only shows a toast.
        /// </summary>
        private void OnTakeTouXianClicked(GameObject btn)
        {
            List<RewardItemData> rewardItemList = null;
            uint titleLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("titlelv").AttributeValue.AsUInt();
            Dictionary<int, List<RewardItemData>> rewardMap = m_PanelLogicObject.IRewardMgr.GetTitleRewardMap();
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            if (rewardMap.ContainsKey((int)titleLevel))
            {
                rewardItemList = rewardMap[(int)titleLevel];
            }
            if (rewardItemList == null)
            {
                DebugConsole.LogWarning("头衔奖励物品获取错误！");
                return;
            }
            string describeInfo = m_PanelLogicObject.IRewardMgr.GetRewardDescribeInfo(rewardItemList);

            if (btn.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zw_bb_lanseanniuhui")
            {
                UIMgr.instance.ShowToast(strTable.GetString(LocalStringIndex.AWARD_ALREADY));
                return;
            }

            m_PanelLogicObject.IRewardMgr.TakeTitleReward();
            // Disabling the collider blocks repeat taps until a later refresh calls
            // SetJiangliBtnEnable for this row again.
            btn.GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// Follows the same pattern as the title row. A viplevel of 0 disables the button with the
        /// VIP_GIFT_UNDONE text; otherwise the reward manager's taken flag chooses between disabled
        /// and claimable. The gate reads the viplevel attribute, while the slots use VipMgr's
        /// level.
        /// </summary>
        private bool RefreshVIPJiangli()
        {
            bool isShow = false;

            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt() <= 0)
            {
                (m_VIP.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_UNDONE);
                Transform btn = m_VIP.FindChild("Image Button");
                SetJiangliBtnEnable(btn.gameObject, false);
            }
            else
            {
                if (m_PanelLogicObject.IRewardMgr.TakenForDailyVIPReward())
                {
                    (m_VIP.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                    Transform btn = m_VIP.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, false);
                }
                else
                {
                    (m_VIP.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                    Transform btn = m_VIP.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, true);

                    isShow = true;
                }
            }

            PlayEffect(m_VIP.gameObject, isShow);

            List<RewardItemData> rewardItemList = null;
            // If VipMgr's level has no daily list, the level 1 list is shown instead. The row logs
            // and counts as not claimable only when both lists are missing.
            uint vipLevel = Singleton<VipMgr>.Instance.GetVipLevel();
            rewardItemList = m_PanelLogicObject.IRewardMgr.GetVipDailyRewardList((int)vipLevel);
            if (rewardItemList == null)
            {
                rewardItemList = m_PanelLogicObject.IRewardMgr.GetVipDailyRewardList(1);
            }

            if (rewardItemList == null)
            {
                DebugConsole.LogWarning("VIP奖励物品获取错误!");
                return false;
            }

            for (int i = 0; i < 5; i++)
            {
                UISprite sp = m_VIP.FindChild(string.Format("Sprite_Di/Sprite{0}", 1 + i)).GetComponent<UISprite>();
                UILabel label = m_VIP.FindChild(string.Format("Sprite_Di/Sprite{0}/Label", 1 + i)).GetComponent<UILabel>();

                sp.gameObject.SetActive(false);
                label.gameObject.SetActive(false);

                if (i >= rewardItemList.Count)
                {
                    continue;
                }

                if (UIEventListener.Get(sp.gameObject).onClick == null)
                {
                    UIEventListener.Get(sp.gameObject).onClick += OnRewardClick;
                }

                sp.gameObject.SetActive(true);
                label.gameObject.SetActive(true);
                m_PanelLogicObject.IRewardMgr.SetShowRewardInfo(sp, label, rewardItemList[i]);
            }
            return isShow;
        }

        /// <summary>
        /// Claims the VIP daily reward unless the background sprite marks it as taken. The button
        /// stays enabled here until a viprewardstate change triggers Refresh through
        /// AttributeChanged.
        /// </summary>
        private void OnTakeVIPReward(GameObject btn)
        {
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            List<RewardItemData> rewardItemList = null;
            uint vipLevel = Singleton<VipMgr>.Instance.GetVipLevel();
            rewardItemList = m_PanelLogicObject.IRewardMgr.GetVipDailyRewardList((int)vipLevel);
            if (rewardItemList == null)
            {
                rewardItemList = m_PanelLogicObject.IRewardMgr.GetVipDailyRewardList(1);
            }
            string describeInfo = m_PanelLogicObject.IRewardMgr.GetRewardDescribeInfo(rewardItemList);

            if (btn.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zw_bb_lanseanniuhui")
            {
                UIMgr.instance.ShowToast(strTable.GetString(LocalStringIndex.AWARD_ALREADY));
                return;
            }

            m_PanelLogicObject.IRewardMgr.TakeVIPDailyReward();
        }

        /// <summary>
        /// Draws the fixed slot, then lets CheckButtonState set the button and effect and report
        /// whether the row is claimable.
        /// </summary>
        private bool RefreshTiLiJiangli()
        {
            SetTiLiJiangLi();
            return CheckButtonState();
        }

        /// <summary>
        /// Reads tirerewardrecord as colon-separated integers. The first part covers the
        /// 12:00–14:00 window, the second covers 18:00–20:00, and 0 means not yet claimed. Example:
        /// at 18:30 with a record of 1:0, hour 18 selects the second part, which is 0, so the
        /// button is enabled and the method returns true. Outside both windows the button is
        /// disabled with the VIP_GIFT_UNDONE text. A missing or non-integer part makes the index or
        /// int.Parse throw once its window is reached.
        /// </summary>
        private bool CheckButtonState()
        {
            bool isShow = false;
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            string _tiLiRewardState = GameClient.Instance.SelfPlayer.Data.GetAttribute("tirerewardrecord").AttributeValue.AsString();
            string[] _state = _tiLiRewardState.Split(':');
            // Hours come from BtDateTime.GetNowDateTime, so the windows follow that clock. End
            // hours are exclusive: 13:59 is inside the first window and 14:00 is not.
            DateTime nowTime = BtDateTime.GetNowDateTime();
            int currentHour = nowTime.Hour;
            if (currentHour >= 12 && currentHour < 14)
            {
                if (int.Parse(_state[0]) == 0)
                {
                    (m_TiLi.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                    Transform btn = m_TiLi.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, true);
                    isShow = true;
                }
                else
                {
                    (m_TiLi.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                    Transform btn = m_TiLi.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, false);
                }
            }
            else if (currentHour >= 18 && currentHour < 20)
            {
                if (int.Parse(_state[1]) == 0)
                {
                    //變色
                    (m_TiLi.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                    Transform btn = m_TiLi.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, true);
                    isShow = true;
                }
                else
                {
                    (m_TiLi.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                    Transform btn = m_TiLi.FindChild("Image Button");
                    SetJiangliBtnEnable(btn.gameObject, false);
                }
            }
            else
            {
                (m_TiLi.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_UNDONE);
                Transform btn = m_TiLi.FindChild("Image Button");
                SetJiangliBtnEnable(btn.gameObject, false);
            }

			// PlayEffect is called only when the claimable state changes, because this method runs
			// every frame from Update. m_tiliCanTask starts false, so a first result of false
			// plays nothing.
			if (m_tiliCanTask!=isShow)
			{
				m_tiliCanTask = isShow;
				PlayEffect(m_TiLi.gameObject, isShow);
			}
            return isShow;
        }

        /// <summary>
        /// Shows one fixed reward, 50 of RewardType.TIRE, in slot Sprite1; the other slots of this
        /// row are not touched.
        /// </summary>
        private void SetTiLiJiangLi()
        {
            UISprite sp = m_TiLi.FindChild("Sprite_Di/Sprite1").GetComponent<UISprite>();
            UILabel label = m_TiLi.FindChild("Sprite_Di/Sprite1/Label").GetComponent<UILabel>();
            if (UIEventListener.Get(sp.gameObject).onClick == null)
            {
                UIEventListener.Get(sp.gameObject).onClick += OnRewardClick;
            }

            RewardItemData baoItem = new RewardItemData();
            baoItem.Count = 50;
            baoItem.DType = RewardType.TIRE;
            m_PanelLogicObject.IRewardMgr.SetShowRewardInfo(sp, label, baoItem);
            return;
        }

        /// <summary>
        /// Calls the reward manager with no local check. A click can only arrive while
        /// SetJiangliBtnEnable has left the collider on, which means CheckButtonState found an
        /// unclaimed window.
        /// </summary>
        private void OnTakeTiLiReward(GameObject btn)
        {
            m_PanelLogicObject.IRewardMgr.QueryTiLiReward();
        }

        private bool RefreshYueKaJiangli()
        {
            bool isShow = false;

            return isShow;
        }

        /// <summary>
        /// Unlike the title and VIP rows there is no level gate: the taken flag alone chooses
        /// between disabled and claimable. Up to five slots are then filled from the login reward
        /// list.
        /// </summary>
        private bool RefreshDengLuJiangLi()
        {
            bool isShow = false;

            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            if (m_PanelLogicObject.IRewardMgr.TakenForDailyReward())
            {
                (m_DengLu.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                Transform btn = m_DengLu.FindChild("Image Button");
                SetJiangliBtnEnable(btn.gameObject, false);
            }
            else
            {
                (m_DengLu.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                Transform btn = m_DengLu.FindChild("Image Button");
                SetJiangliBtnEnable(btn.gameObject, true);

                isShow = true;
            }

            PlayEffect(m_DengLu.gameObject, isShow);

            List<RewardItemData> rewardItemList = null;
            rewardItemList = m_PanelLogicObject.IRewardMgr.GetLoginRewardList();
            if (rewardItemList == null)
            {
                DebugConsole.LogWarning("登录奖励物品获取错误!");
                return false;
            }

            for (int i = 0; i < 5; i++)
            {
                UISprite sp = m_DengLu.FindChild(string.Format("Sprite_Di/Sprite{0}", 1 + i)).GetComponent<UISprite>();
                UILabel label = m_DengLu.FindChild(string.Format("Sprite_Di/Sprite{0}/Label", 1 + i)).GetComponent<UILabel>();

                sp.gameObject.SetActive(false);
                label.gameObject.SetActive(false);

                if (i >= rewardItemList.Count)
                {
                    continue;
                }

                if (UIEventListener.Get(sp.gameObject).onClick == null)
                {
                    UIEventListener.Get(sp.gameObject).onClick += OnRewardClick;
                }

                sp.gameObject.SetActive(true);
                label.gameObject.SetActive(true);
                m_PanelLogicObject.IRewardMgr.SetShowRewardInfo(sp, label, rewardItemList[i]);
            }
            return isShow;
        }

        /// <summary>
        /// Reads the dailyrewardstate attribute directly. A value of 1 means already claimed and
        /// only shows a toast; any other value goes on to TakeDailyReward.
        /// </summary>
        private void OnTakeDengLuReward(GameObject btn)
        {
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            List<RewardItemData> rewardItemList = m_PanelLogicObject.IRewardMgr.GetLoginRewardList();
            string describeInfo = m_PanelLogicObject.IRewardMgr.GetRewardDescribeInfo(rewardItemList);

            uint dailyRewardState = GameClient.Instance.SelfPlayer.Data.GetAttribute("dailyrewardstate").AttributeValue.AsUInt();
            if (dailyRewardState == (uint)1)
            {
                UIMgr.instance.ShowToast(strTable.GetString(LocalStringIndex.AWARD_ALREADY));
                return;
            }

            m_PanelLogicObject.IRewardMgr.TakeDailyReward();
        }

        /// <summary>
        /// The collider switch is what blocks clicks; the background is only tinted green or gray,
        /// and its sprite name is left unchanged.
        /// </summary>
        private void SetJiangliBtnEnable(GameObject btn, bool bIsEnable)
        {
            btn.collider.enabled = bIsEnable;
            btn.transform.FindChild("Background").GetComponent<UISprite>().color = bIsEnable ? ButtonBackgroundColor.Green : ButtonBackgroundColor.Gray;
        }

        /// <summary>
        /// Shows a tip only when the reward manager's DescribeDic has an entry keyed by the clicked
        /// slot's GameObject; otherwise the click does nothing.
        /// </summary>
        private void OnRewardClick(GameObject go)
        {
            UIWidget widget = go.GetComponent<UIWidget>();
            if (m_PanelLogicObject.IRewardMgr.DescribeDic.ContainsKey(go))
            {
                TipsMgr.instance.ShowTips(m_PanelLogicObject.IRewardMgr.DescribeDic[go], go.transform, widget);
            }
        }

        /// <summary>
        /// The tab red point is on if any of the four reward-manager checks reports something to
        /// claim. It is the Toggle2 tab's sprite under the parent panel.
        /// </summary>
        private void RefreshRedPoint()
        {
            bool bIsShow = false;
            if (m_PanelLogicObject.IRewardMgr.IsShowTouXianRedPoint())
            {
                bIsShow = true;
            }
            if (m_PanelLogicObject.IRewardMgr.IsShowVIPRedPoint())
            {
                bIsShow = true;
            }
            if (m_PanelLogicObject.IRewardMgr.IsShowLoginRedPoint())
            {
                bIsShow = true;
            }
            if (m_PanelLogicObject.IRewardMgr.IsShowTiLiRedPoint())
            {
                bIsShow = true;
            }

            m_PanelParent.transform.FindChild("Camera/Anchor/Panel_Yeqian/GameObject_Yeqian/Toggle2/Sprite").gameObject.SetActive(bIsShow);
        }

        /// <summary>
        /// Any of the four reward-state attributes triggers a full Refresh, which also re-scrolls
        /// through SetPosition, and then a red point update. Changes to other attributes are
        /// ignored.
        /// </summary>
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "titlerewardstate":
                case "viprewardstate":
                case "dailyrewardstate":
                case "tirerewardrecord":

                    Refresh();
                    RefreshRedPoint();
                    break;
            }
        }


    }
}
