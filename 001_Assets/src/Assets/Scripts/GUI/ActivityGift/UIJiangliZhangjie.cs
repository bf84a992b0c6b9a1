/*
 * A page that lists full-star rewards for six chapters, with up to five reward icons each, and
 * lets the player claim them one chapter at a time. Claimed chapters come from the "awardrecord"
 * attribute, a ';'-separated string of chapter numbers, and eligibility comes from
 * IDailyRewardMgr.IsFullStar. Start caches the award table, wires the six claim buttons, records
 * the scroll panel's position and subscribes to attribute changes. OnShow then refreshes and
 * scrolls to the first claimable chapter. A claim click checks currency caps and bag space before
 * sending C2S_Receive_FullStar_Reward, and the resulting "awardrecord" change updates the buttons,
 * red dot and scroll. Icon tooltips are kept in m_DescribeDic, keyed by icon GameObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using vallerel;

namespace AssemblyCSharp
{
	public class UIJiangLiZhangjie : UIJiangLiPageBase
	{
		/// <summary>
		/// Cached in Start and used by Refresh and OnTakeBtnClicked, so Start must run before
		/// either.
		/// </summary>
		FullStarAwardTable m_FullStarAwardTable;
		/// <summary>
		/// Filled by SetFullStarAwardContent; once an icon has an entry, later refreshes do not
		/// replace it.
		/// </summary>
		Dictionary<GameObject,string> m_DescribeDic;
		/// <summary>
		/// The panel's local position from Start is the base for every SetPosition offset, so it
		/// must be captured before OnShow runs.
		/// </summary>
		Vector3 m_TopPosition = Vector3.zero;

		public UIJiangLiZhangjie ()
		{
		}
		
		public override void Start ()
		{
			m_DescribeDic = new Dictionary<GameObject, string>();
			m_FullStarAwardTable = Singleton<DataTableMgr>.Instance.GetDataTable<FullStarAwardTable>(DataTableName.FULL_STAR_AWARD);
			// Chapter roots are named GameObject1 to GameObject6; OnTakeBtnClicked later recovers
			// the chapter number from this name.
			for(int i = 1;i<=6;i ++)
			{
				Transform kRootTransform = m_Panel.transform.FindChild("Panel/GameObject"+i);
				UIEventListener.Get (kRootTransform.FindChild ("Image Button").gameObject).onClick = OnTakeBtnClicked;
			}
			DailyRewardMgr kRewardMgr = GameClient.Instance.SelfPlayer.IDailyRewardMgr;
			RefreshRedPoint (kRewardMgr.IsShowZhangJieRedPoint ());
			m_TopPosition = m_Panel.transform.FindChild ("Panel").localPosition;
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
		}

		public override void OnShow ()
		{
			base.OnShow ();
			Refresh ();
			SetPosition ();
		}

		private void SetPosition ()
		{
			// A missing attribute leaves an empty record list, so every chapter counts as
			// unclaimed.
			DynamicAttribute kRecodeDynamicAttribute = GameClient.Instance.SelfPlayer.Data.GetAttribute ("awardrecord");
			List<string> strRecordList = new List<string> ();
			if (kRecodeDynamicAttribute != null) {
				string strWholeInfo = kRecodeDynamicAttribute.AttributeValue.AsString ();
				// For example, "1;3" gives ["1","3"], and chapters 1 and 3 are skipped. An empty
				// string gives [""], which matches no chapter.
				string[] strArray = strWholeInfo.Split (';');
				strRecordList = new List<string> (strArray);
			}
			// Scrolls to the first chapter that is both unclaimed and full-star, then stops. If no
			// chapter qualifies, the panel is not moved.
			for (int i = 1; i <= 6; i ++) {
				if (!strRecordList.Contains (i.ToString ())) {
					DailyRewardMgr kRewardMgr = GameClient.Instance.SelfPlayer.IDailyRewardMgr;
					bool bIsFullStar = kRewardMgr.IsFullStar (i);
					if(bIsFullStar)
					{
						if(i >0 && i <= 4)
						{
							// Chapters 1 to 4 are offset by (i-1)*205 from the top. For chapter 3,
							// y becomes top.y + 410.
							Vector3 kPosition = new Vector3(m_TopPosition.x, m_TopPosition.y + (i - 1) * 205,m_TopPosition.z);
							SpringPanel.Begin (m_Panel.transform.FindChild ("Panel").gameObject, kPosition, float.MaxValue);
						}
						if(i > 4)
						{
							// Chapters 5 and 6 both use the same fixed y of 722 instead of an
							// offset.
							Vector3 kPosition = new Vector3(m_TopPosition.x,722,m_TopPosition.z);
							SpringPanel.Begin (m_Panel.transform.FindChild ("Panel").gameObject, kPosition, float.MaxValue);
						}
						break;
					}
				}
			}
		}

		public override void Refresh ()
		{
			StringTable kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			FullStarAwardTable kFullStarAwardTable = Singleton<DataTableMgr>.Instance.GetDataTable<FullStarAwardTable>(DataTableName.FULL_STAR_AWARD);
			// Fills slots Sprite1 to Sprite5 for each chapter. With three awards, Sprite4 and
			// Sprite5 are hidden.
			for(int i = 1;i <= 6;i++)
			{
				Transform kRootTransform = m_Panel.transform.FindChild("Panel/GameObject" + i);
				List<FullStarAward> kAwardList = m_FullStarAwardTable.GetFullStarAward(i);
				for(int j = 0;j<5;j++)
				{
					Transform kIconTransform = kRootTransform.FindChild("Sprite_Di/Sprite" + (j+1));
					if(j >= kAwardList.Count)
					{
						kIconTransform.gameObject.SetActive(false);
						continue;
					}
					// The handler is attached only while none is set, so repeated refreshes do not
					// stack tooltip handlers.
					if(UIEventListener.Get(kIconTransform.gameObject).onClick == null)
					{
						UIEventListener.Get(kIconTransform.gameObject).onClick += OnRewardClick;
					}
					SetFullStarAwardContent(kAwardList[j],kIconTransform);
					kIconTransform.gameObject.SetActive(true);
				}
			}
			// Button states are recomputed after the icons, so every Refresh also reflects the
			// current claim record.
			UpdateTakeButton();
		}

		void OnRewardClick(GameObject btn)
		{
			if(m_DescribeDic.ContainsKey(btn))
			{
				UIWidget kWidget = btn.transform.GetComponent<UIWidget>();
				TipsMgr.instance.ShowTips(m_DescribeDic[btn],btn.transform,kWidget);
			}
		}
		
		public override void OnParentClose ()
		{
			if(GameClient.Instance.SelfPlayer == null)
			{
				return ;
			}
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
		}


		public void UpdateTakeButton ()
		{	
			// Parses "awardrecord" the same way as SetPosition; chapter numbers are matched as
			// exact strings.
			DynamicAttribute kRecodeDynamicAttribute = GameClient.Instance.SelfPlayer.Data.GetAttribute ("awardrecord");
			List<string> strRecordList = new List<string> ();
			if (kRecodeDynamicAttribute != null) {
				string strWholeInfo = kRecodeDynamicAttribute.AttributeValue.AsString ();
				string[] strArray = strWholeInfo.Split (';');
				strRecordList = new List<string> (strArray);
			}
			for (int i = 1; i <= 6; i ++) {
				Transform kRootTransform = m_Panel.transform.FindChild ("Panel/GameObject" + i);
				GameObject kTakeButton = kRootTransform.FindChild ("Image Button").gameObject;
				StringTable kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable> (DataTableName.STRING_TABLE);
				string strState = kStringTable.GetString (LocalStringIndex.VIP_GIFT_DREW);
				// A claimed chapter is always disabled and labelled as drawn. Otherwise the button
				// is enabled only at full star, with the draw or not-reached text.
				if (strRecordList.Contains (i.ToString ())) {
					kTakeButton.GetComponent<BoxCollider> ().enabled = false;
					strState = kStringTable.GetString (LocalStringIndex.VIP_GIFT_DREW);
					SetBtnEnable (kTakeButton, false);
				} else {
					DailyRewardMgr kRewardMgr = GameClient.Instance.SelfPlayer.IDailyRewardMgr;
					bool bIsFullStar = kRewardMgr.IsFullStar (i);
					kTakeButton.GetComponent<BoxCollider> ().enabled = bIsFullStar;
					strState = kStringTable.GetString (bIsFullStar ? LocalStringIndex.VIP_DRAW_GIFT : LocalStringIndex.JIANG_LI_WEI_DA_CHENG);
					if(bIsFullStar)
					{
						SetBtnEnable(kTakeButton,true);
					}
					else
					{
						SetBtnEnable(kTakeButton,false);
					}
				}
				kTakeButton.transform.FindChild ("Label").GetComponent<UILabel> ().text = strState;
				// The effect plays only when the label holds the draw text, which here means the
				// chapter is unclaimed and full-star.
				if(strState == kStringTable.GetString(LocalStringIndex.VIP_DRAW_GIFT))
				{
					PlayEffect(kRootTransform.gameObject,true);
				}
				else
				{
					PlayEffect(kRootTransform.gameObject,false);
				}
			}
		}

		void SetBtnEnable(GameObject btn,bool bIsEnable)
		{
			btn.GetComponent<BoxCollider>().enabled = bIsEnable;
			btn.transform.FindChild("Background").GetComponent<UISprite>().color = bIsEnable ? ButtonBackgroundColor.Green : ButtonBackgroundColor.Gray;
		}

		void SetFullStarAwardContent(FullStarAward fsa,Transform kNode)
		{
			UISprite kBackgroundIcon = kNode.GetComponent<UISprite>();
			UILabel kItemCountLabel = kNode.FindChild("Label").GetComponent<UILabel>();
			string strIconName = string.Empty;
			uint uCount = 0;

			// The atlas is set to CailiaoAtlas first; item awards replace it, while currency
			// awards keep it.
			kBackgroundIcon.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
			UISprite kBoxSprite = kBackgroundIcon.transform.FindChild("Sprite_Dikuang").GetComponent<UISprite>();
			// Types above TIRE are item awards: the frame colour, atlas, icon and a coloured "name
			// x count" tooltip come from the item template of fsa.ItemID. "[-]" ends the NGUI
			// colour tag.
			if(fsa.Type > (int)PacketAwardType.TIRE)						// 是道具
			{
				Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(fsa.ItemID);
				uint uColor = item.GetAttribute("itemcolor").AttributeValue.AsUInt();
				kBoxSprite.color = Singleton<UIAuxiliaryFunction>.Instance.GetQualityBoxColor((ItemColor)uColor, QualityBoxType.ItemQualityBox);
				kBackgroundIcon.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(item.GetAttribute("atlas").AttributeValue.AsString());
				strIconName = item.GetAttribute("ico").AttributeValue.AsString();
				LabelColor el = (LabelColor)uColor;
				string strColor = LabelColorType.GetLabelColorValue(el);
				fsa.Describe = strColor + item.GetAttribute("name").AttributeValue.AsString() + "[-]x"+ fsa.Count;
				fsa.Describe += "\n" + item.GetAttribute("itemtips1").AttributeValue.AsString();
			}
			else
			{
				// Currency awards get a white frame and a fixed icon; their Describe is left as
				// the table provides it.
				kBoxSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
				switch((PacketAwardType)fsa.Type)
				{
				case PacketAwardType.MONEY:
					strIconName = IconName.Money;
					break;
				case PacketAwardType.SILVER:
					strIconName = IconName.GraySilver;
					break;
				case PacketAwardType.SKILLPOINT:
					strIconName = IconName.SkillPoint;
					break;
				case PacketAwardType.TIRE:
					strIconName = IconName.Tire;
					break;
				// An unknown type is only logged, so the icon name stays empty.
				default:
					Debug.Log("章节奖励类型错误Type：" + fsa.Type);
					break;
				}
			}
			uCount = (uint)fsa.Count;
			kBackgroundIcon.spriteName = strIconName;
			kItemCountLabel.text = MiscUtils.ProduceLargeNumberString(uCount);
			// The first description stored for an icon is kept even if a later refresh shows a
			// different award there.
			if(!m_DescribeDic.ContainsKey(kBackgroundIcon.gameObject))
			{
				m_DescribeDic.Add(kBackgroundIcon.gameObject,fsa.Describe);
			}
		}

		void  RefreshRedPoint (bool bIsShow)
		{
			m_PanelParent.transform.FindChild ("Camera/Anchor/" + "Panel_Yeqian/GameObject_Yeqian/Toggle5/Sprite").gameObject.SetActive (bIsShow);
		}

				private void OnTakeBtnClicked (GameObject btn)
				{
						// The chapter comes from the parent's name, so "GameObject3" gives 3.
						// UInt32.Parse throws if the remaining text is not a number.
						string strYeqianName = btn.transform.parent.name;
						strYeqianName = strYeqianName.Replace ("GameObject", string.Empty);
						UInt32 uChapterID = UInt32.Parse (strYeqianName);

						Player kPlayer = GameClient.Instance.SelfPlayer;
						DynamicAttribute kRecodeDynamicAttribute = kPlayer.Data.GetAttribute ("awardrecord");
						List<string> strRecordList = null;
						if (kRecodeDynamicAttribute != null) {
								string strWholeInfo = kRecodeDynamicAttribute.AttributeValue.AsString ();
								string[] strArray = strWholeInfo.Split (';');
								strRecordList = new List<string> (strArray);
						}

						List<FullStarAward> kAwardList = m_FullStarAwardTable.GetFullStarAward ((int)uChapterID);
						List<Item> kItemList = new List<Item> ();
						// Every award is checked before anything is sent, and the first failing
						// check returns, so a claim is sent either for the whole chapter or not at
						// all.
						for (int j = 0; j < kAwardList.Count; j++) {
								Item pItem = null;
								if (kAwardList [j].Type > (int)PacketAwardType.TIRE) {
										pItem = Singleton<ItemFactory>.Instance.CreateItem ((uint)kAwardList [j].Type);
										kItemList.Add (pItem);
										continue;
								}
								switch ((PacketAwardType)kAwardList [j].Type) {
								case PacketAwardType.MONEY:
										{
												uint uPlayerMoney = kPlayer.Data.GetAttribute ("money").AttributeValue.AsUInt ();
												// The sum is computed as long so it cannot wrap. For
												// example, 4,294,967,000 money plus 500 gives
												// 4,294,967,500, which is above uint.MaxValue, so a
												// toast is shown and nothing is sent.
												long uOldMoney = (long)uPlayerMoney + kAwardList [j].Count;
												if (uOldMoney > uint.MaxValue) {
														UIMgr.instance.ShowToast ("金币已达上限，不能领取");
														return;
												}
										}
										break;
								case PacketAwardType.SILVER:
										{
												// Silver, skill points and tire are capped at
												// int.MaxValue by the same widened sum.
												int iPlayerSilver = kPlayer.Data.GetAttribute ("silver").AttributeValue.AsInt ();
												long iOldSilver = (long)iPlayerSilver + kAwardList [j].Count;
												if (iOldSilver > int.MaxValue) {
														UIMgr.instance.ShowToast ("银元宝已达上限，不能领取");
														return;
												}
										}
										break;
								case PacketAwardType.SKILLPOINT:
										{
												int iPlayerSkillPoint = kPlayer.Data.GetAttribute ("skillpoint").AttributeValue.AsInt ();
												long iOldSkillPoint = (long)iPlayerSkillPoint + kAwardList [j].Count;
												if (iOldSkillPoint > int.MaxValue) {
														UIMgr.instance.ShowToast ("修为已达上限，不能领取");
														return;
												}
										}
										break;
								case PacketAwardType.TIRE:
										{
												int iPlayerTire = kPlayer.Data.GetAttribute ("tire").AttributeValue.AsInt ();
												long iOldTire = (long)iPlayerTire + kAwardList [j].Count;
												if (iOldTire > int.MaxValue) {
														UIMgr.instance.ShowToast ("体力已达上限，不能领取");
														return;
												}
										}
										break;
								default:
										break;
								}
						}

						// The bag-space check runs only when item awards exist; if a page is full,
						// its info string is shown and the claim stops.
						if (kItemList.Count > 0) {
								KitBagPageInfo freeInfo = kPlayer.Data.KitBagSys.HaveFreeCountForItems (kItemList);
								if (!freeInfo.IsFree) {
										string infoStr = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr (freeInfo.Page);
										UIMgr.instance.ShowToast (infoStr);
										return;
								}
						}
						// The button is not disabled here; its state changes only when the server
						// updates "awardrecord".
						SendFullStarRewardMsg (uChapterID);

				}

				private void SendFullStarRewardMsg (UInt32 uChapterID)
				{
						C2S_Receive_FullStar_Reward kMsg = new C2S_Receive_FullStar_Reward ();
						kMsg.uChapterID = uChapterID;
						NetWorkMgr.NetWork.SendNetMessage (kMsg);
				}

				private  void AttributeChanged (DynamicAttribute attribute,Variable preVariable)
				{
						switch (attribute.GetAttributeName ()) {
						// A change to the claim record updates the red dot, the buttons and the
						// scroll position, and plays a sound.
						case "awardrecord":
								{
										DailyRewardMgr kRewardMgr = GameClient.Instance.SelfPlayer.IDailyRewardMgr;
										RefreshRedPoint (kRewardMgr.IsShowZhangJieRedPoint ());
										UpdateTakeButton ();
										SetPosition ();
										SoundManager.instance.PlaySoundEffect("Gold");
								}
								break;
						default:
								break;
						}
				}

	}
}
