/*
 * Runs a paged shop window that lists purchasable items from the shop table's list 2, filtered by
 * the player's level, school type and VIP level. Start caches the panels and wires the handlers.
 * It then fills up to 100 toggle cells, laid out as up to ten pages of ten, and builds one
 * page-indicator toggle per page. Clicking a filled cell stores its item ID in m_SelectItemID and
 * opens the tips panel. The plus and minus buttons adjust m_BuyCount there, and the buy button
 * checks funds and bag space before sending the purchase request. Currency labels refresh through
 * an attribute-change subscription that OnDestroy removes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
		
	public class UIGemShop : UILogicBase
	{
		private const string WUPIN_KUANG = "ZW_SC_wupinbeijing";
		/// <summary>
		/// Total cell capacity; equals ITEM_YEQIAN_COUNT pages times YEQIAN_CHILD_COUNT cells each,
		/// and ShowItems stops filling at this many.
		/// </summary>
		private const int MAX_ITEM_COUNT = 100;
		private const int ITEM_YEQIAN_COUNT = 10;
		private const int YEQIAN_CHILD_COUNT = 10;

		public static string assetUrl = "UI/UIBaoshishop.zwres";
	
		private Transform m_mainPanel;
        private Transform m_DiBanPanel;


		private Transform m_GeZiPanel;
		private Transform m_TipsPanel;
		private Transform m_YeQianPanel;
		private Transform m_BoxCollider;

		private UIScrollView m_GeZiPanelView;
		private UICenterOnChild m_GeZiPanelCenterView;
		private GameObject m_YeQianBottomTemplate;
		
		/// <summary>
		/// Flat array of all cells; index i + j * 10 maps to page j+1, slot i+1 in the hierarchy.
		/// Each cell's GameObject name holds either "empty" or the item ID as a decimal string,
		/// which OnItemCellClick parses.
		/// </summary>
		private UIToggle[] m_ItemCell;
	
		private Transform m_BuyButton;
		private Transform m_CancelButton;
		
		private UIAtlas m_BeforeAtlas;
		

		/// <summary>
		/// Set by OnItemCellClick and read by the tips, price and buy logic, so those run only
		/// after a filled cell was clicked.
		/// </summary>
		private uint m_SelectItemID;
		/// <summary>
		/// Attribute names probed in order by GetYuanLingInfo; each name also serves as the string
		/// table key for its label.
		/// </summary>
		private string[] ads = new string[13]{
		
			"hpmax",
			"phyatk",
			"phydef",
			"magatk",
			"magdef",
			"peeratk",
			"peerdef",
			"erupt",
			"tenacity",
			"penetration",
			"shield",
			"hit",
			"jouk"
		};

		private StringTable m_StrTable;
		private ShopItemsTable m_ItemTable;
		/// <summary>
		/// Number of items passing the filters, computed by SetButtonAndPanel; page count is this
		/// divided by ten, rounded up.
		/// </summary>
		private uint m_ToggleNum;
		private uint m_VIPLvl;
		/// <summary>
		/// Quantity in the tips panel, kept between 1 and 99 and reset to 1 on each cell click.
		/// </summary>
		private uint m_BuyCount =1;
		private float m_VIPDisCount = 1;


		
		void Start ()
		{
			m_mainPanel = transform.FindChild("Camera/Anchor");
			ChangeUi(typeof(UIGemShop));
			m_StrTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			m_ItemTable = Singleton<DataTableMgr>.Instance.GetDataTable<ShopItemsTable>(DataTableName.SHOP_ITEMS_TABLE);

		
			m_GeZiPanel = m_mainPanel.FindChild("Panel_Rexiao");
			m_TipsPanel = m_mainPanel.FindChild("Panel_Tishi");
			m_YeQianPanel = m_mainPanel.FindChild("Panel_Dou");
            m_DiBanPanel = m_mainPanel.FindChild("Panel_Di");
            m_BoxCollider = m_mainPanel.FindChild("Panel_Zhedang");
            m_VIPLvl = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt();
            VipTable tbl = Singleton<DataTableMgr>.Instance.GetDataTable<VipTable>(DataTableName.VIP_TABLE);
            m_VIPDisCount = tbl.GetDiscount(m_VIPLvl);
            m_GeZiPanelView = m_GeZiPanel.GetComponent<UIScrollView>();
            // The centering component's finish callback keeps the bottom page toggles in step with
            // whichever page ends up centered after a drag.
            m_GeZiPanelCenterView = m_GeZiPanel.FindChild("GameObject").GetComponent<UICenterOnChild>();
            m_GeZiPanelCenterView.onFinished = new SpringPanel.OnFinished(OnDragPanelFineshed);
            m_YeQianBottomTemplate = m_YeQianPanel.FindChild("Toggle_1").gameObject;
			m_YeQianBottomTemplate.SetActive(false);
						
			
			m_ItemCell = new UIToggle[MAX_ITEM_COUNT];
			for (int j = 0; j < ITEM_YEQIAN_COUNT; j++)
			{
				for (int i = 0; i < YEQIAN_CHILD_COUNT; i++)
				{
					// Worked example: j = 2, i = 3 gives index 23 and path
					// GameObject_3/GameObject_4/Toggle_1.
					m_ItemCell[i + j * ITEM_YEQIAN_COUNT] = m_GeZiPanel.FindChild ("GameObject/GameObject_" + (j + 1) + "/GameObject_" + (i + 1) + "/Toggle_1").GetComponent<UIToggle> ();
					// A shared group number makes the cells act as one radio group, so only one
					// stays selected.
					m_ItemCell[i + j * ITEM_YEQIAN_COUNT].group = 5;
					m_ItemCell[i + j * ITEM_YEQIAN_COUNT].name = "empty";
					UIEventListener.Get (m_ItemCell[i + j * ITEM_YEQIAN_COUNT].gameObject).onClick += OnItemCellClick;
				}
			}
				
			// Read from cell 0 after the lookups above, so m_ItemCell must already be filled here.
			m_BeforeAtlas = m_ItemCell[0].transform.FindChild("Background/Sprite_Tuzhi").GetComponent<UISprite>().atlas;
			
			
			
			//Tips面板
			m_BuyButton = m_TipsPanel.FindChild("Button_GouMai");
			m_CancelButton = m_TipsPanel.FindChild("Button_QuXiao");

			UIEventListener.Get(m_BuyButton.gameObject).onClick += OnBuyButtonClick;
			UIEventListener.Get(m_CancelButton.gameObject).onClick += OnCancelButtonClick;

			//更改购买数量
            GameObject add = m_TipsPanel.FindChild("Sprite_Di/Button_Jia").gameObject;
            // Both count buttons share OnChangeBuyCountClick, which tells them apart by GameObject
            // name.
            UIContinuousButton addContinuous = add.AddComponent<UIContinuousButton>();
            addContinuous.m_EventOnClicked = OnChangeBuyCountClick;

            GameObject sub = m_TipsPanel.FindChild("Sprite_Di/Button_Jian").gameObject;
            UIContinuousButton subContinuous = sub.AddComponent<UIContinuousButton>();
            subContinuous.m_EventOnClicked = OnChangeBuyCountClick;

            UIEventListener.Get(m_DiBanPanel.FindChild("Image Button").gameObject).onClick += ShopClose;
            UIEventListener.Get(m_DiBanPanel.FindChild("Image Button_You").gameObject).onClick += OnChangPanelClick;
            UIEventListener.Get(m_DiBanPanel.FindChild("Image Button_Zuo").gameObject).onClick += OnChangPanelClick;
            UIEventListener.Get(m_DiBanPanel.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Image Button").gameObject).onClick += OnJinYuanBaoClick;
			
			// Paired with the removal in OnDestroy; without it the player data would keep calling
			// into a destroyed window.
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
				
			// ClearItem must run before StartWindow so every cell starts hidden and named "empty";
			// ShowItems then only overwrites the cells it uses.
			ClearItem();
			StartWindow();
			SetResCountPanel();
            StartCoroutine(SpringPanels());
            BeginUi(this.gameObject);
		}

        /// <summary>
        /// Yields one frame, then springs the item panel 0.1 units right with strength 8, so the
        /// motion starts after Start and the rest of the first frame.
        /// </summary>
        private IEnumerator SpringPanels()
        {
            yield return null;
            Vector3 pos = m_GeZiPanel.localPosition;
            SpringPanel.Begin(m_GeZiPanel.gameObject, new Vector3(pos.x + 0.1f, pos.y, pos.z), 8);
        }

        private void OnJinYuanBaoClick(GameObject btn)
        {
            if (!UIMgr.instance.IsOpen<UIRecharge>())
            {
                UIMgr.instance.ShowUi<UIRecharge>();
            }
        }

		/// <summary>
		/// Formats both balances with MiscUtils.ProduceLargeNumberString; AttributeChanged calls
		/// this again whenever gold, silver or money changes.
		/// </summary>
		private void SetResCountPanel()
        {
            UILabel goldCnt = m_DiBanPanel.FindChild("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            UILabel sliverCnt = m_DiBanPanel.FindChild("GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
            ulong gold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsULong();
            goldCnt.text = MiscUtils.ProduceLargeNumberString(gold);
            ulong sliver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsULong();
            sliverCnt.text = MiscUtils.ProduceLargeNumberString(sliver);
        }

		/// <summary>
		/// Keeps the blocking collider active exactly while a SpringPanel on the item panel exists
		/// and is enabled, and hides it otherwise.
		/// </summary>
		private void Update ()
		{
			if (m_GeZiPanel.GetComponent<SpringPanel>() != null && m_GeZiPanel.GetComponent<SpringPanel>().enabled == true) 
			{
                m_BoxCollider.gameObject.SetActive(true);
			}
			else 
			{
                m_BoxCollider.gameObject.SetActive(false);
			}
		}

		private void ShopClose(GameObject btn)
        {
			UIMgr.instance.CloseUi<UIGemShop>();
		}

		/// <summary>
		/// Moves one page right or left from the centered page, parsing the number after the
		/// 11-character "GameObject_" prefix. Right stops at the last filled page: with 23 items
		/// the last page is 3. Left stops at page 1.
		/// </summary>
		private void OnChangPanelClick(GameObject btn)
        {
            if (btn.name == "Image Button_You")
            {
                uint OnPageNum = 0;
                int RightPage = Convert.ToInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));
				if (m_ToggleNum % YEQIAN_CHILD_COUNT == 0) 
				{
                    OnPageNum = m_ToggleNum / YEQIAN_CHILD_COUNT;
				}
                else
                {
                    OnPageNum = m_ToggleNum / YEQIAN_CHILD_COUNT + 1;
                }
				
                if (RightPage < OnPageNum)
                {
                    RightPage = RightPage + 1;
                }
                else
                {
                    return;
                }
                Transform target = m_GeZiPanel.FindChild("GameObject/GameObject_" + RightPage);
                m_GeZiPanelCenterView.CenterOn(target);
            }
            if (btn.name == "Image Button_Zuo")
            {
                int LeftPage = Convert.ToInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11));
                if (LeftPage != 1)
                {
                    LeftPage = LeftPage - 1;
                }
                else
                {
                    return;
                }
                Transform target = m_GeZiPanel.FindChild("GameObject/GameObject_" + LeftPage);
                m_GeZiPanelCenterView.CenterOn(target);
            }
			
		}


        /// <summary>
        /// Converts the centered page number to a zero-based index and switches on only the
        /// matching "clone" toggle. Example: centered GameObject_2 gives index 1, so clone1 turns
        /// on.
        /// </summary>
        public void OnDragPanelFineshed()
        {
            uint OnPageNum = (Convert.ToUInt32(m_GeZiPanelCenterView.centeredObject.name.Substring(11))) - 1;
            for (int i = 0; i < ITEM_YEQIAN_COUNT; i++)
            {
                if (m_YeQianPanel.FindChild("clone" +  i) != null)
                {
                    m_YeQianPanel.FindChild("clone" +  i).gameObject.GetComponent<UIToggle>().value = (i == OnPageNum) ? true : false;
                }
            }
        }

        /// <summary>
        /// Page toggles are named "clone" plus a zero-based index; skipping the five-character
        /// prefix and adding 1 gives the page number to center on.
        /// </summary>
        private void OnMiddleYeQianClicked(GameObject tog)
        {
            int num = Convert.ToInt32(tog.name.Substring(5)) + 1;
            Transform target = m_GeZiPanel.FindChild("GameObject/GameObject_" + num);
            m_GeZiPanelCenterView.CenterOn(target);
        }

		/// <summary>
		/// Rebuilds the bottom page toggles and hides unused pages; it needs m_ToggleNum from
		/// SetButtonAndPanel and runs after ShowItems through LoadItem.
		/// </summary>
		private void SetPanelParent()
        {
			// Removes the toggles a previous call created, so they are not doubled.
			DestroyNewObj();
			
			uint buttonnum = 0;
            if (m_ToggleNum % YEQIAN_CHILD_COUNT == 0)
            {
                buttonnum = m_ToggleNum / YEQIAN_CHILD_COUNT;
            }
            else
            {
                buttonnum = m_ToggleNum / YEQIAN_CHILD_COUNT + 1;
            }

            GameObject[] middleYeqian = new GameObject[buttonnum];

            // Toggles are created only for two or more pages; a single page or no page gets none.
            if (buttonnum != 1 && buttonnum != 0)
            {
                for (int i = 0; i < buttonnum; i++)
                {
                    middleYeqian[i] = Instantiate(m_YeQianBottomTemplate) as GameObject;
                    middleYeqian[i].transform.parent = m_YeQianBottomTemplate.transform.parent;
                    middleYeqian[i].transform.localScale = new Vector3(1, 1, 1);
                    middleYeqian[i].transform.name = "clone" + i;
                }
            }

            //重设页面位置
            Vector3 pos = m_YeQianBottomTemplate.transform.localPosition;
            // Centers the row: an even count shifts the base 15 units right. With 4 pages,
            // buttonnum / 2 = 2, so offsets -60, -30, 0 and 30 become -45, -15, 15 and 45. With 3
            // pages the offsets are -30, 0 and 30.
            if (buttonnum % 2 == 0)
            {
                pos = new Vector3(pos.x + 15, pos.y, pos.z);
            }
            else
            {
                pos = m_YeQianBottomTemplate.transform.localPosition;
            }
            if (buttonnum != 1 && buttonnum != 0)
            {
                for (int i = 0; i < buttonnum; i++)
                {
                    middleYeqian[i].transform.localPosition = new Vector3(pos.x + (i - (buttonnum / 2)) * 30, pos.y, pos.z);
                    middleYeqian[i].SetActive(true);
                    UIEventListener.Get(middleYeqian[i].gameObject).onClick += OnMiddleYeQianClicked;
                }
                middleYeqian[0].transform.GetComponent<UIToggle>().value = true;
                m_GeZiPanelView.enabled = true;
            }

            // A single page has nothing to scroll to, so dragging is switched off. With zero pages
            // the scroll view's enabled state is left as it was.
            if (buttonnum == 1)
            {
                m_GeZiPanelView.enabled = false;
            }
			
			
			// Pages past the page count are hidden and moved under m_mainPanel;
			// ResertSetPanelParent finds them there and moves them back.
			for (int i = 1; i <= ITEM_YEQIAN_COUNT; i++)
			{
                if (i > buttonnum)
                {
                    m_GeZiPanel.FindChild("GameObject/GameObject_" + i).gameObject.SetActive(false);
                    m_GeZiPanel.FindChild("GameObject/GameObject_" + i).parent = this.m_mainPanel;
                }
			}
		}
	
		
		/// <summary>
		/// Collects every node under Panel_Dou whose name contains "clone", the page toggles made
		/// by SetPanelParent, and destroys them.
		/// </summary>
		private void DestroyNewObj()
		{
			List<Transform> CloneObjInfo = new List<Transform>();
			
			CloneObjInfo = GetNodeNameIncludeString(this.m_mainPanel.FindChild("Panel_Dou").transform,"clone");
			
			foreach( Transform item in CloneObjInfo )
			{
				GameObject.Destroy(item.gameObject);
			}
		}		
		
		/// <summary>
		/// Moves pages parked under m_mainPanel back into the panel's GameObject container and
		/// reactivates them. It places page i at x = (i - 1) * 1150, so page 3 sits at 2300.
		/// </summary>
		private void ResertSetPanelParent()
        {
			
			Vector3 postion = m_GeZiPanelView.transform.localPosition;
			postion.x = 0f;
			for (int i = 1; i <= ITEM_YEQIAN_COUNT; i++)
			{
				if (m_mainPanel.FindChild("GameObject_" + i) != null)
                {
                    m_mainPanel.FindChild("GameObject_" + i).gameObject.SetActive(true);
					m_mainPanel.FindChild("GameObject_" + i).parent = m_GeZiPanel.FindChild("GameObject");
                    m_GeZiPanel.FindChild("GameObject/GameObject_" + i).localPosition = new Vector3((i - 1) * 1150, 0f, 0f);
                        
				}
			}
		}
		
		
		private void CloseAllTips()
        {
			m_TipsPanel.gameObject.SetActive(false);
		}
		

		/// <summary>
		/// Cells named "empty" only close the tips. A filled cell resets the count and loads the
		/// item. If ItemFactory returns null, it returns before the tips open, though
		/// m_SelectItemID is already updated.
		/// </summary>
		private void OnItemCellClick(GameObject tog)
        {
            if (tog.name != "empty")
            {
				m_BuyCount = 1; //重新置为1
                m_SelectItemID = uint.Parse(tog.name);
				
                Item item = Singleton<ItemFactory>.Instance.CreateItem(uint.Parse(tog.name));
                if (item == null)
                {
                    return;
                }

				
                m_TipsPanel.gameObject.SetActive(true);
                UILabel IDLabel = m_TipsPanel.FindChild("Label_Level").GetComponent<UILabel>();
                UILabel ShuoMIngLabel = m_TipsPanel.FindChild("Label_ShuoMing").GetComponent<UILabel>();
                UILabel NameLabel = m_TipsPanel.FindChild("Label_Name").GetComponent<UILabel>();
                UISprite
                    GoldIconSprite = m_TipsPanel.FindChild("Sprite_Di/Sprite").GetComponent<UISprite>();

                // The currency icon follows the shop table's money type; any other type leaves the
                // previous sprite.
                if (m_ItemTable.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.GOLD )
                {
                    GoldIconSprite.spriteName = IconName.Gold;
                }
                if (m_ItemTable.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.SILVER )
                {
                    GoldIconSprite.spriteName = IconName.Silver;
                }

             
                IDLabel.text = item.GetAttribute("itemuselv").AttributeValue.AsInt().ToString();
                string ItemTips = item.GetAttribute("itemtips1").AttributeValue.AsString();
                // The tips text is built up from the first tips line, an optional second line, and
                // then a stat line for jewel or ITEM_YMGZ items.
                if (item.GetAttribute("itemtips2") != null)
                {
                    ItemTips = ItemTips + "\n" +
                                        item.GetAttribute("itemtips2").AttributeValue.AsString();
                }
                if (item.GetAttribute("itemtype").AttributeValue.AsInt() == (int)ItemType.ITEM_JEWEL)
                {
                    string GemShuXingTips = GemShuXingStr(item);
                    ItemTips = ItemTips + "\n" + GemShuXingTips;
                }
                if (item.GetAttribute("itemtype").AttributeValue.AsInt() == (int)ItemType.ITEM_YMGZ)
                {
                    string YuanLingTips = GetYuanLingInfo(item);
                    ItemTips = ItemTips + "\n" + YuanLingTips;
                }
                ShuoMIngLabel.text = ItemTips;

			
                LabelColor itemcolor = (LabelColor)(item.GetAttribute("itemcolor").AttributeValue.AsInt());
                string colorname = LabelColorType.GetLabelColorValue(itemcolor);
                NameLabel.text = colorname + item.GetAttribute("name").AttributeValue.AsString();
				
                SetBuyCountLab();
            }
            else
            {
				CloseAllTips();
            }

        }
		
		/// <summary>
		/// Shows the count and a total of floor(price * count); for example, price 12.5 with count
		/// 3 shows 37.
		/// </summary>
		private void SetBuyCountLab()
        {
			m_TipsPanel.FindChild("Sprite_Di/Label").GetComponent<UILabel>().text = m_BuyCount.ToString();
            float price = m_ItemTable.GetNomalItem(m_SelectItemID).PresentPrice;
            m_TipsPanel.FindChild("Sprite_Di/Label7").GetComponent<UILabel>().text = (Math.Floor(price * m_BuyCount)).ToString();

		}

        /// <summary>
        /// The minus button stops at 1 and the plus button at 99; either way the labels refresh.
        /// </summary>
        void OnChangeBuyCountClick(GameObject btn)
        {
            if(btn.name == "Button_Jian")
            {
                if (m_BuyCount > 1)
                {
                    m_BuyCount--;
                }
            }

            if (btn.name == "Button_Jia")
            {
                if (m_BuyCount < 99)
                {
					m_BuyCount++;				
				}
			}

			SetBuyCountLab();

		}
		

		/// <summary>
		/// The tips close first, whatever the outcome. Price here is unit price times count without
		/// flooring. Gold items need gold of at least the price. Silver items are checked against
		/// gold plus silver, so price 100 with 50 gold and 60 silver passes. Other money types send
		/// nothing.
		/// </summary>
		private void OnBuyButtonClick(GameObject btn)
        {
            CloseAllTips();
            ShopItemsTable tbl = m_ItemTable;

            float price = tbl.GetNomalItem(m_SelectItemID).PresentPrice * m_BuyCount;

            if (tbl.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.GOLD)
            {
                if (price <= GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsFloat())
                {
					// The bag check runs only after funds pass, and it shows its own toast when it
					// fails.
					if(CheckBagePagePos(m_SelectItemID , m_BuyCount)  == true)
					{
                   						GameClient.Instance.SelfPlayer.PlayerShopMgr.SendBuyItemRequest(m_SelectItemID , tbl.GetNomalItem(m_SelectItemID).ItemType, m_BuyCount);
					}
                }else
			    {
			        UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.INGOT_NOTENOUGH)); 
			    }

            }else if (tbl.GetNomalItem(m_SelectItemID).MoneyType == (uint)MoneyType.SILVER)
            {
                 float gold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsFloat();
                 float silver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsFloat();
                 if (price <= gold + silver)
                {
					if(CheckBagePagePos(m_SelectItemID , m_BuyCount)  == true)
					{
						GameClient.Instance.SelfPlayer.PlayerShopMgr.SendBuyItemRequest(m_SelectItemID , tbl.GetNomalItem(m_SelectItemID).ItemType, m_BuyCount);
					}
                }else
			    {
			        UIMgr.instance.ShowToast(m_StrTable.GetString(LocalStringIndex.SILVER_NOTENOUGH));
			    }

            }

		}
		
		
		private void OnCancelButtonClick(GameObject btn)
        {
			CloseAllTips();
		}
	
		
		/// <summary>
		/// Builds a list of count references to the same template item and asks the bag whether
		/// they fit. If they don't fit, it shows a toast naming the full page before returning
		/// false.
		/// </summary>
		private bool CheckBagePagePos(uint itemid, uint count)
		{
			Item tpl = Singleton<ItemFactory>.Instance.GetItemTemplet(itemid);
			
			List<Item> templist = new List<Item>();
			
			for(int i = 0 ; i < count ; i++)
			{
				templist.Add(tpl);
			}
			
			KitBag tempbag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
			
			KitBagPageInfo rst = tempbag.HaveFreeCountForItems(templist);
			
			if(!rst.IsFree)
			{
				string str = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr(rst.Page);
				UIMgr.instance.ShowToast(str);  
			}
			
			return rst.IsFree;
		}
		

		/// <summary>
		/// Hides each cell's parent, which also hides its price label and icon, and marks the cell
		/// empty.
		/// </summary>
		private void ClearItem()
        {
			for (int i = 0; i < MAX_ITEM_COUNT; i++)
			{
				m_ItemCell[i].name = "empty";
				m_ItemCell[i].transform.parent.gameObject.SetActive(false);
			}

		}


		private void LoadItem()
        {
			ShowItems(2u);
			SetPanelParent();
		}



		
		/// <summary>
		/// Applies three filters in order: required level above the player's, school type not
		/// matching unless it is 0, and VIP requirement above the player's. Survivors fill cells
		/// from index 0, and filling stops once index 99 is used.
		/// </summary>
		private void ShowItems(uint num)
        {
            
			int i = 0;
			ShopItemsTable itemTable = m_ItemTable;
			List<ShopItemsTable.ShopItem> itemlist = itemTable.GetItemList(num);
			for (int j = 0; j < itemlist.Count; ++j)
			{

				if (itemlist[j].RoleLevelLimit > GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt())
				{
					continue;
				}


				if (itemlist[j].PlayerTypeLimit != GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt() && itemlist[j].PlayerTypeLimit != 0)
				{
					continue;
				}


				if (itemlist[j].VipLevelLimit > GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt())
				{
					continue;
				}

				Item ShowItem = Singleton<ItemFactory>.Instance.GetItemTemplet(itemlist[j].ItemID);
				
				
				float OriginalPrice = itemlist[j].OriginalPrice;
				float PresentPrice = itemlist[j].PresentPrice;
				AddItemToCell(ShowItem, i, OriginalPrice, PresentPrice);
				if (i == MAX_ITEM_COUNT - 1)
				{
					return;
				}
				i++;
			}
		}
	
		
		/// <summary>
		/// Counts list 2 items with the same three filters as ShowItems, but with no upper cap.
		/// </summary>
		private uint SetButtonAndPanel()
        {
			ShopItemsTable itemTbl = m_ItemTable;
			List<ShopItemsTable.ShopItem> itemlist = itemTbl.GetItemList(2u);

			uint temponalltoggle = 0;
			for (int j = 0; j < itemlist.Count; ++j)
			{

				if (itemlist[j].RoleLevelLimit > GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt())
				{
					continue;
				}


				if (itemlist[j].PlayerTypeLimit != GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt() && itemlist[j].PlayerTypeLimit != 0)
				{
					continue;
				}


				if (itemlist[j].VipLevelLimit > GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt())
				{
					continue;
				}
				
				temponalltoggle ++;
			}

			return temponalltoggle;
		}

		
		/// <summary>
		/// Activates the cell's parent and sets the icon and quality frame, the colored name, the
		/// currency icon and the present price. Last, it stores the ID in the cell name so clicks
		/// can find the item.
		/// </summary>
		private void AddItemToCell(Item showitem, int pos, float originalprice,  float presentprice)
        {
			m_ItemCell[pos].transform.parent.gameObject.SetActive(true);
			UISprite bk = m_ItemCell[pos].transform.FindChild("Background/Sprite_Tuzhi").GetComponent<UISprite>();
			UILabel itemname;
            UISprite KuangBackground = m_ItemCell[pos].transform.FindChild("Background").GetComponent<UISprite>();
			itemname = m_ItemCell[pos].transform.FindChild("Background/Label").GetComponent<UILabel>();

            UILabel MoneyNumber = m_ItemCell[pos].transform.parent.FindChild("Label_1").GetComponent<UILabel>();
            UISprite MoneyIconSprite = m_ItemCell[pos].transform.parent.FindChild("Sprite").GetComponent<UISprite>();

            ShopItemsTable itemTbl = m_ItemTable;
            Singleton<UIAuxiliaryFunction>.Instance.SetCardIconAndQualityBox(bk, KuangBackground, showitem);

            LabelColor itemcolor = (LabelColor)(showitem.GetAttribute("itemcolor").AttributeValue.AsInt());
			string colorname = LabelColorType.GetLabelColorValue(itemcolor);
			itemname.text = colorname + showitem.GetAttribute("name").AttributeValue.AsString();
			
            if (itemTbl.GetNomalItem(showitem.ID).MoneyType == (uint)MoneyType.GOLD)
            {
                MoneyIconSprite.spriteName = IconName.Gold;
            }
            if (itemTbl.GetNomalItem(showitem.ID).MoneyType == (uint)MoneyType.SILVER)
            {
                MoneyIconSprite.spriteName = IconName.Silver;
            }
			MoneyNumber.text = presentprice.ToString();
			m_ItemCell[pos].name = showitem.ID.ToString();
		}


        /// <summary>
        /// Picks one stat by item subtype and formats it as label plus "+" plus value. An unlisted
        /// subtype leaves num null, so only the color wrapper is returned.
        /// </summary>
        string GemShuXingStr(Item showgem)
        {
            string num = null;
            int gemType = showgem.GetAttribute("itemsubtype").AttributeValue.AsInt();
            switch (gemType)
            {
                case (int) GemType.GEM_HP:
                    num = m_StrTable.GetString("HP_INCREASE") + "+" +
                          showgem.GetAttribute("hpmax").AttributeValue.AsFloat().ToString();
                    break;
                case (int) GemType.GEM_PHY_ATTACK:
                    num = m_StrTable.GetString("phyatk") + "+" +
                              showgem.GetAttribute("phyatk").AttributeValue.AsFloat().ToString();
                    break;
                case (int) GemType.GEM_MAG_ATTACK:
                    num = m_StrTable.GetString("magatk") + "+" +
                              showgem.GetAttribute("magatk").AttributeValue.AsFloat().ToString();
                    break;
                case (int)GemType.GEM_PEER_ATTACK:
                    num = m_StrTable.GetString("peeratk") + "+" +
                          showgem.GetAttribute("peeratk").AttributeValue.AsFloat().ToString();
                    break;
                case (int) GemType.GEM_PHY_DEF:
                    num = m_StrTable.GetString("phydef") + "+" +
                          showgem.GetAttribute("phydef").AttributeValue.AsFloat().ToString();
                    break;
                case (int) GemType.GEM_MAG_DEF:
                    num = m_StrTable.GetString("magdef") + "+" +
                          showgem.GetAttribute("magdef").AttributeValue.AsFloat().ToString();
                    break;
                case (int)GemType.GEM_PEER_DEF:
                    num = m_StrTable.GetString("peerdef") + "+" +
                          showgem.GetAttribute("peerdef").AttributeValue.AsFloat().ToString();
                    break;
            }
			// The string begins with LabelColorType.LIGHTGREEN and ends with the "[-]" markup that
			// closes an NGUI color.
			return LabelColorType.LIGHTGREEN + num + "[-]";
        }

	
	    /// <summary>
	    /// Each attribute present overwrites value1, so only the last matching name in ads order
	    /// shows. If an item has both phyatk and hit, only hit is shown.
	    /// </summary>
	    private string GetYuanLingInfo(Item showitem)
        {
            string value1 = null;
            for (int i = 0; i < ads.Length; i++)
            {
                if (showitem.GetAttribute(ads[i]) != null)
                {
                    value1 = StringTable.instance.GetString(ads[i]);
                    value1 = value1 + "+" + showitem.GetAttribute(ads[i]).AttributeValue.AsString();
                }
            }
            return (LabelColorType.LIGHTGREEN + value1 + "[-]");
        }

		
		/// <summary>
		/// Only currency attributes trigger a refresh; lastshoptime is matched but does nothing.
		/// </summary>
		private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch(attribute.GetAttributeName())
            {
                case "lastshoptime":
                    break;

                case "gold":
                case "silver" :
                case "money":
                    SetResCountPanel();
                    break;
            }
        }

        public void OnDestroy()
        {
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
        }
		
		/// <summary>
		/// Order matters: the count must exist before SetPanelParent uses it. Pages hidden by an
		/// earlier SetPanelParent are restored before LoadItem hides the unused ones again.
		/// </summary>
		private void StartWindow()
        {
			m_ToggleNum = SetButtonAndPanel(); //设置按钮		
			ResertSetPanelParent();
			LoadItem();
		}		
		
		
		/// <summary>
		/// Values are compared as uint against the shop table's MoneyType field; GAMEMONEY has no
		/// purchase branch.
		/// </summary>
		private enum MoneyType{
			GOLD = 1,
			SILVER = 2,
			GAMEMONEY = 3,
		}
	
	}
}
