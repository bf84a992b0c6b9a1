/*
 * Drives the escort activity entry panel. Start reads the escort table and wires every button. It
 * also tints one difficulty button per level-table key by the player's level and used attempts,
 * and shows currency and remaining attempts. Clicking a difficulty button maps its numeric name
 * suffix back to the same key order, stores that level on the escort activity and checks attempts
 * and level. It then opens a confirmation panel with up to three prize icons. Icons are renamed to
 * item ids so OnClickItem can show their tooltip. The screen-press handler, subscribed in Start
 * and removed in OnDestroy, hides that tooltip on presses outside it.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UIEscortLoginPanel: UILogicBase
	{
		private Transform m_kConfirmPanel;
		private Transform m_kRulePanel;
		
		public static string assetUrl = @"UI/UIYabiao.zwres";
		private EscortTable m_kEscortTable;
		
		/// <summary>
		/// Caches prize icon nodes under their original names, Sprite1 to Sprite3.
		/// OnClickDetailButton renames each node to an item id, so a later lookup by the old name
		/// would no longer find it.
		/// </summary>
		private Dictionary<string, Transform> m_kItemIconNodeTable = new Dictionary<string, Transform>();
		
		// Use this for initialization
		void Start ()
		{
			ActivityTables kTables = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>( DataTableName.ACTIVITY_TABLES);
			m_kEscortTable = kTables.m_kEscortTable;
			

			ChangeUi( typeof( UIEscortLoginPanel));
			
			m_kConfirmPanel = GetNodeInUniqueLeafNodeName( "Panel_Queren");
			m_kConfirmPanel.gameObject.SetActive( false);
			
			Transform kTransform = GetNodeInUniqueLeafNodeName( "Button_Tiaozhan");
			UIEventListener.Get(kTransform.gameObject).onClick += OnClickChallengeButton;
			
			
			// 活动规则说明按钮
			kTransform = GetNodeInUniqueLeafNodeName( "Sprite_PiDaiZuo/Sprite_Bangzhu");
			UIEventListener.Get(kTransform.gameObject).onClick += OnClickRuleButton;

			uint unLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute( "level").AttributeValue.AsUInt();
			
			int nTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute( "yabiaodungeontimes").AttributeValue.AsInt();
			int nIndex = 1;
			// Buttons are numbered GameObject1, GameObject2 and so on in the key enumeration order
			// of the level table; OnClickDetailButton walks the keys in the same order to map a
			// button back to its level.
			foreach ( int nMinLevel in m_kEscortTable.m_kEscortLevelTable.Keys)
			{
				// The D format prints the index without padding, e.g. 2 gives GameObject2.
				string strNodeName = string.Format( "GameObject{0:D}", nIndex);
				
				// 挑战按钮
				kTransform = GetNodeInUniqueLeafNodeName( strNodeName);
				UIEventListener.Get(kTransform.gameObject).onClick += OnClickDetailButton;
				
				// Dimmed when the player is under the level or out of attempts, but the click
				// handler stays attached and re-checks both conditions.
				if ( unLevel < nMinLevel || nTimes >= m_kEscortTable.m_nMaxTimes)
				{
					this.SetSpriteColor( kTransform, Color.gray * 0.6F);
				}
				else
				{
					this.SetSpriteColor(kTransform, Color.white);
				}
				
				// Only a level shortfall turns the labels red; running out of attempts dims the
				// button without it.
				if (unLevel < nMinLevel)
				{
					Transform kLabelTransform = GetNodeInUniqueLeafNodeName( kTransform, "Sprite_Zhou/Label1");
					UILabel kLabel = kLabelTransform.GetComponent<UILabel>();
					kLabel.color = Color.red;
					
					kLabelTransform = GetNodeInUniqueLeafNodeName( kTransform, "Sprite_Zhou/Label2");
					kLabel = kLabelTransform.GetComponent<UILabel>();
					kLabel.color = Color.red;
				}

				nIndex++;
			}

			// 关闭按钮
			kTransform = GetNodeInUniqueLeafNodeName( "Image Button_X");
			UIEventListener.Get(kTransform.gameObject).onClick += OnClickCloseButton;
			
			// 关闭确认按钮
			kTransform = GetNodeInUniqueLeafNodeName( "Panel_Queren/Button");
			UIEventListener.Get(kTransform.gameObject).onClick += OnClickCloseConfirmButton;
			
			UILabel kJinbiLabel = GetNodeInUniqueLeafNodeName( "GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
			UILabel kJinyuanbaoLabel = GetNodeInUniqueLeafNodeName( "GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
		
			// 金币
			ulong money = GameClient.Instance.SelfPlayer.Data.GetAttribute( "money").AttributeValue.AsULong();
			kJinbiLabel.text = MiscUtils.ProduceLargeNumberString(money);
			
			// 金元宝
			ulong silver = GameClient.Instance.SelfPlayer.Data.GetAttribute( "silver").AttributeValue.AsULong();
			kJinyuanbaoLabel.text = MiscUtils.ProduceLargeNumberString(silver);
			
			// 购买金币
			kTransform = GetNodeInUniqueLeafNodeName( "GameObject_Jinbi/Sprite_Jinbi_Di/Image Button");
			UIEventListener.Get(kTransform.gameObject).onClick += OnJinBiClick;
			
			// 剩余次数
			kTransform = GetNodeInUniqueLeafNodeName( "Panel/Label2/Label");
			// Example: a maximum of 3 with 1 attempt used shows 2.
			kTransform.GetComponent<UILabel>().text = (m_kEscortTable.m_nMaxTimes - nTimes).ToString();

			BeginUi( this.gameObject);
			

			// Paired with the unsubscribe in OnDestroy so the event stops calling this panel once
			// it is destroyed.
			EventCenter.Instance.m_dPressScreenEvent += this.OnPressScreen;
		}
		
		private void OnDestroy()
		{
			EventCenter.Instance.m_dPressScreenEvent -= this.OnPressScreen;
		}
		
		
		// 再次挑战
		private void OnClickChallengeButton(GameObject btn)
		{
			// Requests the escort dungeon from town directly, without the attempt and level checks
			// done in OnClickDetailButton.
			GameClient.Instance.RequestEnterDungeon( GlobalVars.ESCORT_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
		}
		
		// 规则描述
		private void OnClickRuleButton(GameObject btn)
		{
			
		}
		
		// 挑战具体的难度等级
		private void OnClickDetailButton(GameObject btn)
		{
			// Strips the GameObject prefix, leaving the button's position set in Start; int.Parse
			// throws if a button is named any other way.
			string strName = btn.name.Substring( "GameObject".Length);
			int nIndex = int.Parse( strName);
			int n = nIndex;
			int nLevel = 0;
			// Walks to the nIndex-th key; e.g. button 2 with keys 10, 30, 50 in that order yields
			// 30. An index past the last key leaves nLevel at 0.
			foreach ( int nMinLevel in m_kEscortTable.m_kEscortLevelTable.Keys)
			{
				if (nIndex == 1)
				{
					nLevel = nMinLevel;
					break;
				}
				
				nIndex--;
			}
			
			EscortActivity kActivity = Singleton<ActivityMgr>.Instance.GetActivity( ActivityID.Escort) as EscortActivity;
			// The chosen level is stored before the checks below, so even a rejected click
			// overwrites it.
			kActivity.m_nLevel = nLevel;

			int nTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute( "yabiaodungeontimes").AttributeValue.AsInt();
			if ( nTimes >= m_kEscortTable.m_nMaxTimes)
			{
				UIMgr.instance.ShowToast( "挑战次数已用完");
				return;
			}

			uint unLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute( "level").AttributeValue.AsUInt();

			if ( unLevel < nLevel)
			{
				UIMgr.instance.ShowToast( "等级不足");
				return;
			}

			Transform kTransform = GetNodeInUniqueLeafNodeName( "Panel_Queren");
			kTransform.gameObject.SetActive( true);
			
			Transform kChildTransform = GetNodeInUniqueLeafNodeName( kTransform, "Sprite_Titou/Label");
			UILabel kLabel = kChildTransform.GetComponent<UILabel>();
			
			// n keeps the original button number, because nIndex was counted down in the loop
			// above.
			if ( n == 1)
			{
				kLabel.text = "初级";
			}
			else if ( n == 2)
			{
				kLabel.text = "中级";
			}
			else if ( n == 3)
			{
				kLabel.text = "高级";
			}
			
			// 显示预览信息
			Dictionary<int, List<uint>> kDictionary = m_kEscortTable.m_kPrizeTable;
			// Dictionary's indexer throws if the prize table has no entry for this level.
			List<uint> kList = kDictionary[ nLevel];
			
			nIndex = 1;
			foreach ( uint i in kList)
			{
				Item itemTemplate = Singleton<ItemFactory>.Instance.GetItemTemplet( i);
				
				string strKey = "Sprite" + nIndex;
				Transform kChildChildTransform = null;
				if ( !m_kItemIconNodeTable.ContainsKey( strKey))
				{
					kChildChildTransform = GetNodeInUniqueLeafNodeName( kTransform, "Sprite" + nIndex);
					m_kItemIconNodeTable[ strKey] = kChildChildTransform;
				}
				else
				{
					kChildChildTransform = m_kItemIconNodeTable[ strKey];
				}


				// Assigned with = rather than +=, so reopening the confirmation does not stack
				// duplicate handlers on the reused nodes.
				UIEventListener.Get(kChildChildTransform.gameObject).onClick = this.OnClickItem;
				// The node name now carries the item id, which OnClickItem parses back.
				kChildChildTransform.name = i.ToString();
				
				UISprite sprite1 = kChildChildTransform.GetComponent<UISprite>();
				UISprite sprite2 = kChildChildTransform.Find( "Sprite").GetComponent<UISprite>();//边框
				Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(sprite2, sprite1, itemTemplate);
				
				kChildChildTransform.gameObject.SetActive( true);
				
				nIndex++;
			}

			// Hides the unused slots up to three; an uncached slot has never been renamed, so the
			// lookup by name still finds it.
			for ( ; nIndex <= 3; ++nIndex)
			{
				string strKey = "Sprite" + nIndex;
				Transform kChildChildTransform = m_kItemIconNodeTable.ContainsKey( strKey) ? m_kItemIconNodeTable[ strKey] : GetNodeInUniqueLeafNodeName(kTransform, strKey );
				kChildChildTransform.gameObject.SetActive( false);
			}
		}
		
		private void OnClickItem(GameObject btn)
		{
			// A name of 0 is ignored and shows no tooltip.
			uint i = uint.Parse( btn.name);
			if ( i != 0)
			{
				Item item = Singleton<ItemFactory>.Instance.GetItemTemplet( i);
				
				String sTipsName = item.GetAttribute( "name").AttributeValue.AsString();
				String sDescription = item.GetAttribute( "itemtips1").AttributeValue.AsString();

				// The second description line is appended only when the item has an itemtips2
				// attribute.
				if (item.GetAttribute("itemtips2") != null)
				{
					sDescription += "\n" + item.GetAttribute( "itemtips2").AttributeValue.AsString();
				}

				Transform kTooltipTransform = GetNodeInUniqueLeafNodeName( "Panel_Tips");
				GetNodeInUniqueLeafNodeName( kTooltipTransform, "Label_Name").GetComponent<UILabel>().text = sTipsName;
				GetNodeInUniqueLeafNodeName( kTooltipTransform, "Label_Tips").GetComponent<UILabel>().text = sDescription;
				
				
				Vector3 pos = btn.transform.position;
				UISprite sprite1 = btn.GetComponent<UISprite>();
				// Places the tooltip to the right of the icon by 0.9 of its width times the
				// panel's x scale; e.g. width 100 and scale 0.002 shift it 0.18 world units.
				kTooltipTransform.position = new Vector3( pos.x + sprite1.width * this.transform.localScale.x * 0.9f, btn.transform.position.y, btn.transform.position.z);
				
				kTooltipTransform.gameObject.SetActive( true);
			}
		}

		private void OnPressScreen( GameObject kGameObject)
		{
			if (kGameObject != null && kGameObject.transform != null && this.transform != null)
			{
				Transform kTooltipTransform = GetNodeInUniqueLeafNodeName( "Panel_Tips");
				
				bool bIsChildOf = kGameObject.transform.IsChildOf( kTooltipTransform);
				bool bIsGameObject = (kGameObject == kTooltipTransform.gameObject);
				
				// A press landing outside the tooltip and its children hides it; a press on the
				// tooltip keeps it open.
				if ( !bIsChildOf && !bIsGameObject)
				{
					kTooltipTransform.gameObject.SetActive( false);
				}
			}
		}

		private void OnClickCloseButton(GameObject btn)
		{
			// Closing opens the UIActivity screen.
			UIMgr.instance.ShowUi<UIActivity>();
		}
		
		private void OnClickCloseConfirmButton(GameObject btn)
		{
			m_kConfirmPanel.gameObject.SetActive( false);
		}
		
		private void OnJinBiClick(GameObject btn)
		{
			QuickBuyMgr.instance.OpenQuickBuyFunc( QuickBuyType.MONEY, false);
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
	}
}
