/*
 * Shows VIP privilege pages from 1 to mTopLevel, a gift panel for the page on screen, and the
 * player's currency labels. Start finds the panels, wires the buttons and toggles, and subscribes
 * to player attribute changes. It then jumps to the player's own VIP level using a very stiff
 * spring. ShowVipPage is the central path: it clamps the page, updates the arrows and page
 * toggles, can centre the scroll view and lock dragging until centring finishes, and ends by
 * redrawing the gifts through SetGitfView. mPageFlipping and mDragViews are shared by ShowVipPage
 * and the centring-finished callback, and OnDestroy removes the subscriptions made in Start and
 * SetTips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp
{
	public class UIVip:UILogicBase
	{
		public static string assetUrl = "UI/UIVip.zwres";
		protected override void OnShow()
		{
		}
		VipTable mVipTable;
		/// <summary>
		/// Count of pages; the code expects objects named Toggle1..Toggle11 and
		/// GameObject_1..GameObject_11 under the panels.
		/// </summary>
		uint mTopLevel = 11;// 顶级vip
		UnityEngine.Transform mPanelGift;
		UnityEngine.Transform mPanelVip;
		uint mCurPage;
		/// <summary>
		/// Set true by ShowVipPage when it starts centring and false in the onFinished callback;
		/// while true, arrow clicks are ignored.
		/// </summary>
		bool mPageFlipping;// 书本翻页
		UIDragScrollView[] mDragViews;
		GameObject mTipPanel;
		UIToggle mCurGift;//当前礼包
		BoxCollider m_BackgroundBox;
		public UIVip ()
		{
		}
		//显示vip特权的stroyboard
		private void Start()
		{
			ChangeUi(typeof(UIVip));

			mVipTable = Singleton<DataTableMgr>.Instance.GetDataTable<VipTable> (DataTableName.VIP_TABLE);

			mPanelGift = transform.FindChild ("Camera/Anchor/Panel_Libao");
			mPanelVip = transform.FindChild ("Camera/Anchor/Panel_VIPTequan");

			// Must run before any ShowVipPage call, because it fills mDragViews, which ShowVipPage
			// iterates.
			SetVipPanel ();

			//设置vip特权按钮
			GameObject goBtnL = transform.FindChild ("Camera/Anchor/Panel_Di/Button_Zuo").gameObject;
			goBtnL.AddComponent<PlaySoundEffect>();
			UIEventListener.Get (goBtnL).onClick = (go) => {
				if (!mPageFlipping) {
					// The left arrow is hidden on page 1; were it clicked there, 0 would clamp
					// back to 1 in ShowVipPage.
					ShowVipPage (mCurPage - 1);
				}
			};
			GameObject goBtnR = transform.FindChild ("Camera/Anchor/Panel_Di/Button_You").gameObject;
			goBtnR.AddComponent<PlaySoundEffect>();
			UIEventListener.Get (goBtnR).onClick = (go) => {
				if (!mPageFlipping) {
					ShowVipPage (mCurPage + 1);
				}
			};

			// vip特权菜单按钮
			for (int i = 1; i <= mTopLevel; ++i) {
				GameObject goBtn = transform.FindChild ("Camera/Anchor/Panel_Dou/Toggle" + i).gameObject;
				goBtn.AddComponent<PlaySoundEffect>();
				UIEventListener.Get (goBtn).onClick = (go) => {
					// Page comes from the object name, e.g. "Toggle7".Substring(6) gives "7", so
					// page 7; a name off this pattern makes Parse throw.
					uint page = uint.Parse (go.name.Substring (6));
					ShowVipPage (page);
				};
			}

            // 跳转充值按钮
			GameObject go_btnRecharge = transform.FindChild ("Camera/Anchor/Panel_Shang/Sprite_Di/Button").gameObject;
			go_btnRecharge.AddComponent<PlaySoundEffect>();
			UIEventListener.Get (go_btnRecharge).onClick = (go) => {
				// The check stops a second recharge window opening over an existing one.
				if (!UIMgr.instance.IsOpen<UIRecharge> ()) {
					UIMgr.instance.ShowUi<UIRecharge> ();
				}
			};

            // 关闭VIP界面按钮
			UIEventListener.Get (transform.FindChild ("Camera/Anchor/Panel_Di/Image Button").gameObject).onClick = (go) => {
				UIMgr.instance.CloseUi<UIVip> ();
			};

			// 玩家信息
			SetStats ();
			// Unsubscribed in OnDestroy.
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;

			BeginUi (gameObject);

			// 跳转到当前玩家vip页面
			UICenterOnChild childCenter = mPanelVip.FindChild ("GameObject").GetComponent<UICenterOnChild> ();
			// The spring strength is raised only for the first centring so it lands almost at
			// once, then restored for later page turns.
			float strength = childCenter.springStrength;
			childCenter.springStrength = 10000f;
			ShowVipPage (GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt (), true);

			childCenter.springStrength = strength;
			// Installed after the first jump, so only later CenterOn calls unlock through this
			// callback; the lines below unlock the first jump directly.
			childCenter.onFinished = () => {
				mPageFlipping = false;
				foreach (UIDragScrollView drag in mDragViews) {
					drag.enabled = true;
				}
			};

			mPageFlipping = false;
			foreach (UIDragScrollView drag in mDragViews) {
				drag.enabled = true;
			}
            // 创建box触发事件
            m_BackgroundBox = CreateBackgroundBox(mPanelVip.gameObject, new Vector3(1200,900,0));

			// 设置tips
			SetTips ();
		}

        /// <summary>
        /// 创建box触发事件
        /// </summary>
        BoxCollider CreateBackgroundBox(GameObject coverObject, Vector3 boxSize)
        {
            // The box object is a sibling of the covered panel, and its own UIPanel is drawn 230
            // depths above it so the collider takes touches first.
            GameObject boxPanelObject = NGUITools.AddChild(coverObject.transform.parent.gameObject);
            boxPanelObject.name = "BackgroundBoxPanel";
            UIPanel boxPanelScript = boxPanelObject.AddComponent<UIPanel>();
            boxPanelScript.depth = coverObject.GetComponent<UIPanel>().depth + 230;
            GameObject boxColliderObject = NGUITools.AddChild(boxPanelObject);
            boxColliderObject.name = "BoxCollider";
            UISprite boxColliderSprite = boxColliderObject.AddComponent<UISprite>();
            boxColliderSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
            boxColliderSprite.spriteName = "ZW_touming";
            BoxCollider boxColliderScript = boxColliderObject.AddComponent<BoxCollider>();
            // The box centre is shifted 340 units along x from its object's origin.
            boxColliderScript.center = new Vector3(340, 0, 0);
            boxColliderScript.size = boxSize;

            return boxColliderScript;
        }

        private void Update()
        {
            // Each frame mirrors the SpringPanel state onto the collider; Unity runs Start before
            // the first Update, so m_BackgroundBox exists here.
            if (mPanelVip != null)
            {
                SetBackgroundBox(mPanelVip.gameObject);

            }
        }

        /// <summary>
        /// 设置屏蔽的box
        /// </summary>
        void SetBackgroundBox(GameObject panelObject)
        {
            SpringPanel panelSp = panelObject.GetComponent<SpringPanel>();
            // SpringPanel is enabled while centring is in progress, so input is blocked exactly
            // during that motion.
            if (panelSp != null && panelSp.enabled == true)
            {
                m_BackgroundBox.enabled = true;
            }
            else
            {
                m_BackgroundBox.enabled = false;
            }
        }

		void SetStats()
		{
			PlayerData data = GameClient.Instance.SelfPlayer.Data;

			Transform transCoin = transform.FindChild ("Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di");
			// Called again by AttributeChanged whenever a currency attribute changes.
			transCoin.FindChild ("Label").GetComponent<UILabel> ().text = MiscUtils.ProduceLargeNumberString(data.GetAttribute("money").AttributeValue.AsULong ());
			transform.FindChild ("Camera/Anchor/Panel_Di/GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel> ().text = MiscUtils.ProduceLargeNumberString(data.GetAttribute("silver").AttributeValue.AsULong ());
			transform.FindChild ("Camera/Anchor/Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel> ().text = MiscUtils.ProduceLargeNumberString(data.GetAttribute("skillpoint").AttributeValue.AsULong ());
		}

		void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{
			switch(attribute.GetAttributeName())
			{
			// A gift redemption changes this attribute, so the claim button for the current page
			// is redrawn.
			case "vipgift":
				SetGitfView (mCurPage);
				break;
			// Any of these four attributes refreshes all three labels at once.
			case "money":
			case "silver":
			case "gold":
			case "skillpoint":
				SetStats ();
				break;
			}
		}

		void SetVipPanel ()
		{
			UIScrollView scroll = mPanelVip.GetComponent<UIScrollView> ();
			scroll.restrictWithinPanel = false;
			// After a manual drag, the page is read from the centred object's name, e.g.
			// "GameObject_5".Substring(11) gives "5". scrollPanel is false, so there is no
			// recentring and no drag lock.
			scroll.onDragFinished += () => {
				GameObject centeredObject = mPanelVip.FindChild ("GameObject").GetComponent<UICenterOnChild> ().centeredObject;
				ShowVipPage (uint.Parse (centeredObject.name.Substring (11)), false);
			};
			// The true argument also collects components on inactive children.
			mDragViews = mPanelVip.GetComponentsInChildren<UIDragScrollView> (true);


			uint level = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt ();
			uint exp = GameClient.Instance.SelfPlayer.Data.GetAttribute("vipexp").AttributeValue.AsUInt ();
			transform.FindChild ("Camera/Anchor/Panel_Shang/Sprite_Di/Sprite_Vip/Label").GetComponent<UILabel> ().text = level.ToString();
			for (uint i = 1; i <= mTopLevel; ++i) {
				UnityEngine.Transform trans = mPanelVip.FindChild ("GameObject/GameObject_" + i);
				// The marker sprite shows only on the page matching the player's level.
				trans.FindChild ("Sprite").gameObject.SetActive (i == level);
			}
			if (level < mTopLevel) {
				// Shows the experience still needed, e.g. next level Exp 500 with exp 320 shows
				// 180; at the top level both hint labels are hidden instead.
				transform.FindChild ("Camera/Anchor/Panel_Shang/Sprite_Di/Label_1/Label").GetComponent<UILabel> ().text = (mVipTable.GetVipDef (level + 1).Exp - exp).ToString ();
				transform.FindChild ("Camera/Anchor/Panel_Shang/Sprite_Di/Label_2/Label").GetComponent<UILabel> ().text = "VIP" + (level + 1).ToString ();
			} else {
				transform.FindChild ("Camera/Anchor/Panel_Shang/Sprite_Di/Label_1").gameObject.SetActive(false);
				transform.FindChild ("Camera/Anchor/Panel_Shang/Sprite_Di/Label_2").gameObject.SetActive(false);
			}
		}
		
		//获取vip页面
		void ShowVipPage (uint page, bool scrollPanel= true)
		{
			// Works through int, so 0 clamps to 1, 15 clamps to 11, and uint.MaxValue (cast to -1)
			// also clamps to 1.
			page = (uint)Mathf.Clamp((int)page, 1, (int)mTopLevel);
			mCurPage = page;

			// The left arrow is hidden on the first page and the right arrow on the last; both
			// show in between.
			if (page <= 1) {
				transform.FindChild ("Camera/Anchor/Panel_Di/Button_Zuo").gameObject.SetActive (false);
				transform.FindChild ("Camera/Anchor/Panel_Di/Button_You").gameObject.SetActive (true);
			} else if (page >= mTopLevel) {
				transform.FindChild ("Camera/Anchor/Panel_Di/Button_Zuo").gameObject.SetActive (true);
				transform.FindChild ("Camera/Anchor/Panel_Di/Button_You").gameObject.SetActive (false);
			} else {
				transform.FindChild ("Camera/Anchor/Panel_Di/Button_Zuo").gameObject.SetActive (true);
				transform.FindChild ("Camera/Anchor/Panel_Di/Button_You").gameObject.SetActive (true);
			}

			if (scrollPanel) {
				// CenterOn starts the spring; dragging stays disabled until onFinished re-enables
				// it, so the drag-finished handler cannot fire mid-turn.
				mPanelVip.FindChild ("GameObject").GetComponent<UICenterOnChild> ().CenterOn (mPanelVip.FindChild ("GameObject/GameObject_" + page));
				mPageFlipping = true;
				foreach (UIDragScrollView drag in mDragViews) {
					drag.enabled = false;
				}
			}

			for (int i = 1; i <= mTopLevel; ++i) {
				// A missing toggle is skipped; only the toggle whose index equals the page is
				// checked.
				if (transform.FindChild ("Camera/Anchor/Panel_Dou/Toggle" + i) != null) {
					transform.FindChild ("Camera/Anchor/Panel_Dou/Toggle" + i).gameObject.GetComponent<UIToggle> ().value = (i == mCurPage) ? true : false;
				}
			}

			SetGitfView (page);
		}

		void SetGitfView(uint level)
		{
			BoxCollider btn = mPanelGift.FindChild ("Button").GetComponent<BoxCollider>();
			if (btn.GetComponent<PlaySoundEffect>() == null) {
			    btn.gameObject.AddComponent<PlaySoundEffect>();
			}
			UILabel label = btn.transform.FindChild ("Label").GetComponent<UILabel> ();
			UISprite qualityBackground = btn.transform.FindChild ("Background").GetComponent<UISprite>();
			// Pages above the player's VipMgr level show a disabled gray button.
			if (level > Singleton<VipMgr>.Instance.GetVipLevel ()) {
				label.text = StringTable.instance.GetString ("VIP_DRAW_GIFT");
				qualityBackground.color = ButtonBackgroundColor.Gray;
				btn.enabled = false;
			} else {
				int isDrew = GameClient.Instance.SelfPlayer.Data.GetAttribute ("vipgift").AttributeValue.AsInt ();
				// vipgift字段, 二进制从高到低, 未领取vip礼包显示字典序为大的0, 已领取为1
				isDrew = isDrew >> ((int)level - 1);
				if(isDrew % 2 == 1)
				{
					label.text = StringTable.instance.GetString ("VIP_GIFT_DREW");
					qualityBackground.color = ButtonBackgroundColor.Gray;
					btn.enabled = false;
				}
				else
				{
					label.text = StringTable.instance.GetString ("VIP_DRAW_GIFT");
					qualityBackground.color = ButtonBackgroundColor.DeepBlue;
					btn.enabled = true;
					// Assigning onClick replaces the previous handler, so only the latest page's
					// level is redeemed.
					UIEventListener.Get (btn.gameObject).onClick = (go) => {
						Singleton<VipMgr>.Instance.RedeemVipGift(level);
					};
				}
			}

			List<VipGift> gifts = mVipTable.GetVipGift (level);
			// There are eight fixed slots, Toggle1..Toggle8; slots beyond gifts.Count are hidden.
			for (int i = 1; i <= 8; ++i) {
				UnityEngine.Transform trans = mPanelGift.FindChild ("Toggle" + i);
				if (i > gifts.Count) {
					trans.gameObject.SetActive(false);
				} else {
					Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(gifts[i-1].id);
					UISprite icon = trans.FindChild ("Background/Sprite").GetComponent<UISprite>();
					UISprite background = trans.FindChild ("Background").GetComponent<UISprite>();
					Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(icon, background, item);
					LabelColor color = (LabelColor)item.GetAttribute ("itemcolor").AttributeValue.AsInt ();
					ulong count = gifts[i-1].count;
					trans.FindChild ("Background/Label").GetComponent<UILabel> ().text =  MiscUtils.ProduceLargeNumberString(count);
					trans.FindChild ("Background/Label").gameObject.SetActive (true);
					// These lines let the slot be unchecked and clear any selection left from the
					// previous page.
					trans.GetComponent<UIToggle> ().optionCanBeNone = true;
					trans.GetComponent<UIToggle> ().value = false;
					trans.gameObject.SetActive (true);
				}
			}
		}

		void SetTips()
		{
			//获取TIP面板
			mTipPanel = transform.FindChild ("Camera/Anchor/Panel_Tips").gameObject;
			mTipPanel.SetActive (false);
			for (int i = 1; i <= 8; ++i) {
				UnityEngine.GameObject go = mPanelGift.FindChild ("Toggle" + i).gameObject;
				go.AddComponent<PlaySoundEffect>();
				// Runs on every change of the toggle, both checking and unchecking.
				EventDelegate.Add(go.GetComponent<UIToggle>().onChange, new EventDelegate.Callback(OnGiftClick));
			}
			EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
		}

		void OnGiftClick()
		{
			// UIToggle.current is the toggle that fired; unchecking only hides the tip.
			if (UIToggle.current.value == false) {
				mTipPanel.SetActive(false);
				return;
			}
			//设置TIP位置
			Bounds giftWidgetBounds = NGUIMath.CalculateAbsoluteWidgetBounds (UIToggle.current.transform);
			Bounds boundTips = NGUIMath.CalculateAbsoluteWidgetBounds (mTipPanel.transform, true);
			// Places the tip above the toggle's left edge, shifted by half the heights of both
			// widgets.
			mTipPanel.transform.position = UIToggle.current.transform.position + new Vector3 (-giftWidgetBounds.extents.x,  giftWidgetBounds.extents.y + boundTips.extents.y, 0);
			//根据transform的比例调整TIP的位置
			mTipPanel.transform.localPosition = new Vector3 (mTipPanel.transform.localPosition.x + 30f, mTipPanel.transform.localPosition.y + 30f, 0);
			//获取礼包
			List<VipGift> gifts = mVipTable.GetVipGift (mCurPage);
			string name = UIToggle.current.transform.name;
			// Index from the name's last character, e.g. "Toggle4" gives gifts[3]; one digit is
			// enough for eight slots.
			Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(gifts[int.Parse(name.Substring(name.Length - 1)) - 1].id);
			LabelColor color = (LabelColor)item.GetAttribute ("itemcolor").AttributeValue.AsInt ();
			// The name is wrapped in the quality colour code and closed with NGUI's "[-]" colour
			// tag.
			mTipPanel.transform.FindChild ("Label_Name").GetComponent<UILabel> ().text = LabelColorType.GetLabelColorValue (color) + item.GetAttribute ("name").AttributeValue.AsString () + "[-]";
			mTipPanel.transform.FindChild ("Label_Tips").GetComponent<UILabel> ().text = item.GetAttribute ("itemtips1").AttributeValue.AsString ();
			mTipPanel.SetActive (true);
			// Remembered so a press outside the tip can uncheck it.
			mCurGift = UIToggle.current;
		}
		
		void OnPressScreen(GameObject kGameObject)
		{
			if (null != kGameObject && mTipPanel != null)
			{
				bool isChild = kGameObject.transform.IsChildOf(mTipPanel.transform);
				bool isSelf = kGameObject == mTipPanel;
				// Any press outside the tip and its children hides the tip and unchecks the
				// selected gift.
				if (!isChild && !isSelf)
				{
					mTipPanel.gameObject.SetActive(false);
					if (mCurGift != null)
					{
						mCurGift.value = false;
						mCurGift = null;
					}
				}
			}
		}
		
		void OnDestroy()
		{
			// SelfPlayer may already be null when the window is destroyed, so the unsubscription
			// is guarded.
			if(GameClient.Instance.SelfPlayer != null){
				GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
			}
			EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
		}

	}

}
