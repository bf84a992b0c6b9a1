/*
 * A reward page that shows the rewards for the player's current "titlelv" value, lets the player
 * claim them once, and keeps a tab red dot in step with the claim state. Start wires the claim
 * button, sets the red dot from the reward manager and subscribes to player attribute changes;
 * OnParentClose removes that subscription. Refresh sets the button from TakenForTitleReward, shows
 * the title's step and icon, and fills up to two reward slots from GetTitleRewardMap. A claim goes
 * through TakeTitleReward, and the later "titlerewardstate" change runs Refresh and recomputes the
 * red dot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class UIJiangLiTouxianjiangli : UIJiangLiPageBase
	{
		public UIJiangLiTouxianjiangli ()
		{
		}

		/// <summary>
		/// The handler added here must be removed in OnParentClose; otherwise the closed page keeps
		/// reacting to attribute changes.
		/// </summary>
		public override void Start ()
		{
			// Assigning with = replaces any earlier click handler, so calling Start again does not
			// stack claims.
			UIEventListener.Get(m_Panel.transform.FindChild("Image Button").gameObject).onClick =  OnTakeBtnClicked;  
			RefreshRedPoint (m_PanelLogicObject.IRewardMgr.IsShowTouXianRedPoint ());
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
		}

		public override void OnShow ()
		{
			base.OnShow ();
			Refresh ();
		}
		
		public override void OnParentClose ()
		{
			// SelfPlayer can already be null when the parent closes; returning early avoids a null
			// dereference while unsubscribing.
			if(GameClient.Instance.SelfPlayer == null)
			{
				return ;
			}
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
		}

		public override void Refresh ()
		{
			StringTable kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			// The claimed flag sets both the label text and the button state, so the button is
			// disabled and grey once the reward is taken.
			if(m_PanelLogicObject.IRewardMgr.TakenForTitleReward())
			{
				m_Panel.transform.FindChild("Image Button/Label").GetComponent<UILabel>().text = kStringTable.GetString(LocalStringIndex.VIP_GIFT_DREW);
				Transform kBtnTransform = m_Panel.transform.FindChild("Image Button");
				SetJiangliBtnEnable(kBtnTransform.gameObject,false);
			}
			else
			{
				m_Panel.transform.FindChild("Image Button/Label").GetComponent<UILabel>().text = kStringTable.GetString(LocalStringIndex.VIP_DRAW_GIFT);
				Transform kBtnTransform = m_Panel.transform.FindChild("Image Button");
				SetJiangliBtnEnable(kBtnTransform.gameObject,true);
			}

			List<RewardItemData> kDataList = null;
			// The level is read as uint and cast to int because the reward map is keyed by int.
			uint kTitleLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("titlelv").AttributeValue.AsUInt();

			Dictionary<int,List<RewardItemData>> kDict = m_PanelLogicObject.IRewardMgr.GetTitleRewardMap();
			PlayerTitleTable pTable = Singleton<DataTableMgr>.Instance.GetDataTable<PlayerTitleTable>(DataTableName.PLAYER_TITLE_TABLE);
			PlayerTitle kTitle = pTable.GetTitleByLevel(kTitleLevel);
			m_Panel.transform.FindChild("Sprite_Di/Sprite1/Label").GetComponent<UILabel>().text = kTitle.Step;
			m_Panel.transform.FindChild("Sprite_Di/Sprite1").GetComponent<UISprite>().atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			m_Panel.transform.FindChild("Sprite_Di/Sprite1").GetComponent<UISprite>().spriteName = kTitle.Icon;
			// If the level has no entry, the list stays null, a warning is logged and the method
			// returns; the step and icon above are already updated, but the reward slots keep
			// their old content.
			if(kDict.ContainsKey((int)kTitleLevel))
			{
				kDataList = kDict[(int)kTitleLevel];
			}

			if(kDataList == null)
			{
				DebugConsole.LogWarning( "头衔奖励物品获取错误!");
				return ;
			}
			// Only two slots exist, Sprite3 and Sprite4 (i+3). With one reward, only Sprite3 is
			// filled and Sprite4 is left as it was.
			for(int i = 0;i < 2;i ++)
			{
				if(i >= kDataList.Count)
				{
					break;
				}
				UISprite kItemBackground = m_Panel.transform.FindChild(string.Format("Sprite_Di/Sprite{0}",i+3)).GetComponent<UISprite>();
				UILabel kLabel = m_Panel.transform.FindChild(string.Format("Sprite_Di/Sprite{0}/Label",i+3)).GetComponent<UILabel>();
				// The null check adds the tooltip handler only on the first Refresh, so repeated
				// refreshes do not fire it several times.
				if(UIEventListener.Get(kItemBackground.gameObject).onClick == null)
				{
					UIEventListener.Get(kItemBackground.gameObject).onClick += OnRewardClick;
				}
				m_PanelLogicObject.IRewardMgr.SetShowRewardInfo(kItemBackground,kLabel,kDataList[i]);
			}
		}

		void OnRewardClick(GameObject go)
		{
			// Tooltip text is looked up in the manager's DescribeDic by the clicked GameObject; a
			// slot with no entry shows nothing.
			UIWidget kWidget = go.GetComponent<UIWidget>();
			if(m_PanelLogicObject.IRewardMgr.DescribeDic.ContainsKey(go))
			{
				TipsMgr.instance.ShowTips(m_PanelLogicObject.IRewardMgr.DescribeDic[go],kWidget.transform,kWidget);
			}
		}

		void OnItemBtnClicked(GameObject btn)
		{
		
		}

		/// <summary>
		/// Resolves the same level's reward list as Refresh and stops with a warning if there is
		/// none. A button whose background sprite has the checked name gets an already-claimed
		/// toast instead of a request.
		/// </summary>
		void OnTakeBtnClicked(GameObject btn)
		{
			List<RewardItemData> kDataList = null;
			uint kTitleLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("titlelv").AttributeValue.AsUInt();
			
			Dictionary<int,List<RewardItemData>> kDict = m_PanelLogicObject.IRewardMgr.GetTitleRewardMap();
			StringTable kStringTabel = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			if(kDict.ContainsKey((int)kTitleLevel))
			{
				kDataList = kDict[(int)kTitleLevel];
			}

			if(kDataList == null)
			{
				DebugConsole.LogWarning( "头衔奖励物品获取错误！");
				return ;
			}

			string kContent = m_PanelLogicObject.IRewardMgr.GetRewardDescribeInfo(kDataList);
			if(btn.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zw_bb_lanseanniuhui")
			{
				UIMgr.instance.ShowToast(kStringTabel.GetString(LocalStringIndex.AWARD_ALREADY));
				return ;
			}
			// The collider is disabled right after the request so that taps made before the server
			// answers send nothing more; the red dot is hidden at the same moment.
			m_PanelLogicObject.IRewardMgr.TakeTitleReward( );
			btn.GetComponent<BoxCollider>().enabled = false;
			RefreshRedPoint(false);
		}

		void SetJiangliBtnEnable(GameObject btn,bool bIsEnable)
		{
			// Switches both clicks and the green/grey background colour from one flag.
			btn.collider.enabled = bIsEnable;
			btn.transform.FindChild("Background").GetComponent<UISprite>().color = bIsEnable ? ButtonBackgroundColor.Green : ButtonBackgroundColor.Gray;
		}

		void RefreshRedPoint(bool bIsShow)
		{
			// The red dot is the Toggle2 sprite under the parent panel, not part of this page's
			// own panel.
			m_PanelParent.transform.FindChild("Camera/Anchor/" + "Panel_Yeqian/GameObject_Yeqian/Toggle2/Sprite").gameObject.SetActive(bIsShow);
		}

		void AttributeChanged(DynamicAttribute attribute,Variable preVariable)
		{
			switch(attribute.GetAttributeName())
			{
			// Only this attribute triggers an update; other attribute changes are ignored.
			case "titlerewardstate":	
				Refresh();
				RefreshRedPoint(m_PanelLogicObject.IRewardMgr.IsShowTouXianRedPoint());
				break;
			}
		}
	}
}
