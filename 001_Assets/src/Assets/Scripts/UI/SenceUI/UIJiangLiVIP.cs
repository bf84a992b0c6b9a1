/*
 * Builds the VIP reward page, which shows a claim button, the player's VIP level and up to two
 * daily reward slots. Start wires the button, sets the tab red point and subscribes to player
 * attribute changes. OnShow redraws the page through Refresh, and a viprewardstate change redraws
 * both the page and the red point. Claiming hides the red point at once, but the button state
 * waits for that attribute change. The subscription is removed in OnParentClose.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIJiangLiVIP : UIJiangLiPageBase
    {
        private List<Transform> m_VIPList;

        private int MaxVIPLevel = 11;

        public UIJiangLiVIP()
        {

        }

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
            m_VIPList = new List<Transform>();
        }

        /// <summary>
        /// The claim button's onClick is replaced rather than added to. The tab red point is set
        /// from the reward manager before any Refresh; page content is filled on OnShow.
        /// </summary>
        public override void Start()
        {

			UIEventListener.Get(m_Panel.transform.FindChild("Image Button").gameObject).onClick = OnTakeVIPReward;
            RefreshRedPoint(m_PanelLogicObject.IRewardMgr.IsShowVIPRedPoint());
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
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
		/// Only viprewardstate matters to this page; a change redraws it and recomputes the red
		/// point.
		/// </summary>
		private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{
			switch (attribute.GetAttributeName())
			{
				case "viprewardstate":
					Refresh();
					RefreshRedPoint(m_PanelLogicObject.IRewardMgr.IsShowVIPRedPoint());
					break;
			}
		}

        /// <summary>
        /// Refresh runs after base.OnShow on every show, so the page reflects the claim state at
        /// that moment.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();
            Refresh();
        }

        /// <summary>
        /// Writes VipMgr's level into Sprite2's label and sets the button from the reward manager's
        /// taken flag. It then fills slots Sprite3 and Sprite4 from the daily list for that level,
        /// falling back to the level 1 list, and logs and stops if both are missing.
        /// </summary>
        public override void Refresh()
        {
            StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            (m_Panel.transform.FindChild("Sprite_Di/Sprite2/Label").GetComponent<UILabel>()).text = Singleton<VipMgr>.Instance.GetVipLevel().ToString();

            if (m_PanelLogicObject.IRewardMgr.TakenForDailyVIPReward())
            {
                (m_Panel.transform.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
                Transform btn = m_Panel.transform.FindChild("Image Button");
                SetJiangliBtnEnable(btn.gameObject, false);
            }
            else
            {
                (m_Panel.transform.FindChild("Image Button/Label").GetComponent<UILabel>()).text = strTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
                Transform btn = m_Panel.transform.FindChild("Image Button");
                SetJiangliBtnEnable(btn.gameObject, true);
             }

            List<RewardItemData> rewardItemList = null;
            uint vipLevel = Singleton<VipMgr>.Instance.GetVipLevel();
            rewardItemList = m_PanelLogicObject.IRewardMgr.GetVipDailyRewardList((int)vipLevel);
            if (rewardItemList == null)
            {
                rewardItemList = m_PanelLogicObject.IRewardMgr.GetVipDailyRewardList(1);
            }

            if (rewardItemList == null)
            {
                DebugConsole.LogWarning("每日奖励物品获取错误!");
                return;
            }

            // Two slots, Sprite3 and Sprite4. The loop breaks at the first index past the list and
            // hides only that slot. A one-item list hides Sprite4, while an empty list hides
            // Sprite3 and leaves Sprite4 as it was.
            for (int i = 0; i < 2; ++i)
            {
                UISprite sp = m_Panel.transform.FindChild(string.Format("Sprite_Di/Sprite{0}", 3 + i)).GetComponent<UISprite>();
                UILabel label = m_Panel.transform.FindChild(string.Format("Sprite_Di/Sprite{0}/Label", 3 + i)).GetComponent<UILabel>();

                sp.gameObject.SetActive(false);
                label.gameObject.SetActive(false);

                if (i >= rewardItemList.Count)
                {
                    break;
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
        }


        /// <summary>
        /// Shows a tip only when DescribeDic has an entry for the clicked slot's GameObject;
        /// otherwise the click does nothing.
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
        /// The collider switch is what blocks clicks; the background is only tinted, and its sprite
        /// name stays the same.
        /// </summary>
        private void SetJiangliBtnEnable(GameObject btn, bool bIsEnable)
        {
            btn.collider.enabled = bIsEnable;
            btn.transform.FindChild("Background").GetComponent<UISprite>().color = bIsEnable ? ButtonBackgroundColor.Green : ButtonBackgroundColor.Gray;
        }

        /// <summary>
        /// A background sprite named zw_bb_lanseanniuhui counts as already claimed and only shows a
        /// toast. Otherwise the claim goes to TakeVIPDailyReward, and the red point is hidden
        /// immediately, before any viprewardstate change arrives.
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

            RefreshRedPoint(false);
        }

        /// <summary>
        /// The red point is the Toggle3 tab's sprite under the parent panel.
        /// </summary>
        private void RefreshRedPoint(bool bIsShow)
        {
            m_PanelParent.transform.FindChild("Camera/Anchor/Panel_Yeqian/GameObject_Yeqian/Toggle3/Sprite").gameObject.SetActive(bIsShow);
        }

    }
}
