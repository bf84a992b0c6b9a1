/*
 * Builds the upgrade view, in which one shown item, m_CurShowItem, absorbs up to eight selected
 * fragment items, and previews the exp, cost, level and stat gains before the request is sent.
 * Init caches the player's MagicGhostMgr and the tables, Start binds fixed child objects, and
 * OnShow redraws the eight slots, the portrait and the exp bar. Clicking an empty slot rebuilds a
 * paged picker from pooled page clones, and picking a card appends to m_SelectedItemList, which
 * drives LoadList, RefreshUpgradeInfo and LoadEquilpedMG. RefreshUpgradeInfo stores the predicted
 * level in m_nUpgradeAtferLevel, and LoadEquilpedMG reads it for the stat preview, so the
 * selection handlers call them in that order. The MG_UPGRADE reply plays fly-in effects, then
 * clears the selection and redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Relies on m_Panel and m_MainMoHun from MoHunWindowBase. Init must run before Start, because
    /// Start appends to m_uiMGList, which Init creates. InitSelectedWindow must run before the
    /// picker is opened or OnHide is called.
    /// </summary>
    public class UIMoHunShengJi : MoHunWindowBase
    {
        /// <summary>
        /// Receives every care event after this class has handled it, and is opened from the
        /// portrait click, so SetMoChongList must set it before either happens.
        /// </summary>
        private UIMoHunMoChongList m_MoChongList;
        /// <summary>
        /// Shown with the item stored in m_XiangXiMap when the details button under the portrait is
        /// clicked.
        /// </summary>
        private UIMoHunXinXi m_XinXiPanel;

        /// <summary>
        /// The eight fixed slots GameObject_1 to GameObject_8 found in Start; LoadList fills them
        /// in the order of m_SelectedItemList.
        /// </summary>
        private List<Transform> m_uiMGList;

        // 当前让装备魔宠
        private UISprite m_SpritePortrait;
        private UISprite m_SpritePortraitBorder;
        private UILabel m_LabelEquipedName;
        private UILabel m_LabelEquipedLevel;

		// 品质exp
		private UILabel m_LabelQuality;
	
		//  花费银元宝数量
		private UILabel m_LabelCostMoney;

        // 升星前当前等级
        private UILabel m_LabelLevel;

        // 你能升到的等级
        private UILabel m_LabelNextLevel;

        // 当前经验值
        private UILabel m_LabelExp;

        // 下级经验值
        private UILabel m_LabelMaxExp;

        // BossStamp
        private GameObject m_BossStamp;
        
        //　当前魔宠经验进度条
        private UISprite m_SliderExp;

        //　预期魔宠经验进度条
        private UISprite m_SliderExpAdd;
        /// <summary>
        /// Full width of the exp bar in pixels. Start overwrites 412 with the Foreground sprite's
        /// real width, so the fractional bar widths match the art.
        /// </summary>
        private int SLIDER_EXP_ADD_LENGTH = 412;

        // 属性
        private UILabel m_LabelHPMax;
        private UILabel m_LabelPhyAtk;
        private UILabel m_LabelPhyDef;
        private UILabel m_LabelMagAtk;
        private UILabel m_LabelMagDef;
        private UILabel m_LabelPeerAtk;
        private UILabel m_LabelPeerDef;

        // 选择物品窗口
        private GameObject m_SelectItemWindow;

        /// <summary>
        /// Source of the fragment list, the level cap and the per-level attribute values used by
        /// the previews.
        /// </summary>
        private MagicGhostMgr m_MGMgr;

        /// <summary>
        /// Supplies the level rows (nextLevelExp, costmoney, dropmoney) and the per-color fragment
        /// exp and cost rows.
        /// </summary>
        private MagicGhostTables m_mgTables;

        private StringTable m_stringTable;

        // 升级残魄物品
        private List<Transform> m_uiAllMGList;

        // 全部的残魄物品
        private List<Item> m_AllMGList;

        // 已经选中升级的物品
        private List<Item> m_SelectedItemList = new List<Item>();

        //　列表显示	
        private List<GameObject> m_ItemObjectPool = new List<GameObject>();

        // 物品项模板
        private GameObject m_ListItemTemplate;

        // 列表项GameObject父节点
        private Transform m_ListParent;
        private Vector2 m_vStartPos;
        private float m_fSpacing;

        // 用于记录所有GameObject对应的Item
        private Dictionary<GameObject, Item> m_ItemMapDic = new Dictionary<GameObject, Item>();

		// UI上当前展示魔宠
		public Item m_CurShowItem;
        /// <summary>
        /// Number of the next picker page, which is named ItemObject_N. It starts at 1, is reset by
        /// ClearSelectWindow, and also sets the page's x offset.
        /// </summary>
        private int m_GameObjectIndex = 1;

		// 升级后等级
        private int m_nUpgradeAtferLevel;

		// 可显示牌子页数的左右箭头按钮
        private Transform m_ButtonLeft;
        private Transform m_ButtonRight;
        /// <summary>
        /// Hidden toggle that RefreshBagBean clones into page indicators named clone0, clone1 and
        /// so on.
        /// </summary>
        private Transform m_YeQianBottomTemplate;

        /// <summary>
        /// Picker pages in creation order, so entry i is the page named ItemObject_(i+1).
        /// </summary>
        private List<GameObject> m_ItemPageList = new List<GameObject>();

		// 祭炼碎片窗口居中脚本
        private UICenterOnChild m_SelectedWindowCenter;
        /// <summary>
        /// Copies of the filled slots that fly to the portrait after an upgrade; old copies are
        /// destroyed before new ones are made.
        /// </summary>
        private List<GameObject> m_CloneEffectObjectList = new List<GameObject>();
        /// <summary>
        /// Anchor object for the refresh effect, which plays on show and after an upgrade.
        /// </summary>
        private Transform m_ShengJiEffectNode;
		// 祭炼进度条buff特效位置节点
        public Transform m_ShengJiEffectTargetNode;
        /// <summary>
        /// Set while UpdateCardShow runs, so that a nested call returns at once.
        /// </summary>
        private bool mUpdateing = false;

        //　自动装入窗口
        private Transform m_SuiPianFenLeiPanel;
        /// <summary>
        /// Maps each quality toggle to the highest ItemColor that OnAutoPutin accepts while that
        /// toggle is checked.
        /// </summary>
        private Dictionary<UIToggle, ItemColor> m_ToggleQualityMap = new Dictionary<UIToggle, ItemColor>();
        /// <summary>
        /// Maps the details button to the item it opens. It is cleared at the start of every
        /// LoadEquilpedMG, so it holds only the current item.
        /// </summary>
        private Dictionary<GameObject, Item> m_XiangXiMap = new Dictionary<GameObject, Item>();

        /// <summary>
        /// All setup happens in Init, Start and InitSelectedWindow rather than here.
        /// </summary>
        public UIMoHunShengJi()
        {

        }

        #region 选择升级物品窗口显示相关
        /// <summary>
        /// Caches the picker window's parts and wires its buttons. The page template GameObject1
        /// and the indicator template are both hidden, so only their clones appear on screen.
        /// </summary>
        public void InitSelectedWindow(GameObject selectWindow)
        {
            m_SelectItemWindow = selectWindow;
			
			// Replaces the list made in Init; ClearSelectWindow destroys the objects this list
			// holds.
			m_uiAllMGList = new List<Transform>();
			m_AllMGList = new List<Item>();
			
			m_ListParent = selectWindow.transform.FindChild( "Panel_Kapai/GameObject" );
			m_ListItemTemplate = m_ListParent.FindChild( "GameObject1" ).gameObject;
			m_ListItemTemplate.SetActive( false );
            m_SelectedWindowCenter = m_ListParent.GetComponent<UICenterOnChild>();

            m_YeQianBottomTemplate = selectWindow.transform.FindChild("Panel_Dou/Toggle1");
            m_YeQianBottomTemplate.gameObject.SetActive(false);
			
			GameObject go = m_SelectItemWindow.transform.FindChild( "Button_Guanbi" ).gameObject;
			UIEventListener.Get( go ).onClick = OnSelectCloseBtnClick;
			
            m_ButtonLeft = selectWindow.transform.FindChild("Button_Zuo");
            m_ButtonRight = selectWindow.transform.FindChild("Button_You");

            UIEventListener.Get(m_ButtonLeft.gameObject).onClick = SwitchSelectedWindowPage;
            UIEventListener.Get(m_ButtonRight.gameObject).onClick = SwitchSelectedWindowPage;

            // The arrows and the indicator are correct only after centering has ended, so the
            // refresh is tied to this callback as well as being called directly.
            m_SelectedWindowCenter.onFinished = RefreshSelectedWindowButton;
        }

        public void  SetMoChongList(UIMoHunMoChongList mochongList)
        {
            m_MoChongList = mochongList;
        }

        public void SetXinXiPanel(UIMoHunXinXi xinxiPanel)
        {
            m_XinXiPanel = xinxiPanel;
        }

        #endregion

        /// <summary>
        /// Calls the base first so m_Panel is available, then caches the manager and the two tables
        /// that every preview reads.
        /// </summary>
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            m_MGMgr = GameClient.Instance.SelfPlayer.IMagicGhostMgr;

            m_mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

			m_uiMGList = new List<Transform>();
			
			m_AllMGList = new List<Item>();
        }

        /// <summary>
        /// Finds every widget by fixed child names under m_Panel. A missing name makes FindChild
        /// return null and the next call throw, so renaming objects in the prefab needs matching
        /// edits here.
        /// </summary>
        public override void Start()
        {
			
            // 当前装备魔宠
            Transform equipemgParent = m_Panel.transform.FindChild("Sprite_Touxiang");
            Transform sprite_touxiang = equipemgParent.FindChild("GameObject1");
            Transform szPanel = equipemgParent.FindChild("Sprite_Di");
            Transform  sliderPanel = equipemgParent.FindChild("Progress Bar");
            Transform levelpanel = equipemgParent.FindChild("Sprite");

            m_SpritePortrait = sprite_touxiang.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
            m_SpritePortraitBorder = sprite_touxiang.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            m_LabelEquipedName = sprite_touxiang.FindChild("Label_Name").GetComponent<UILabel>();
            m_LabelEquipedLevel = sprite_touxiang.FindChild("Label_Lv").GetComponent<UILabel>();
			m_BossStamp = sprite_touxiang.FindChild("Sprite_Boss").gameObject;
			
            GameObject go;

            go = sprite_touxiang.gameObject;
            UIEventListener.Get(go).onClick = OnShowMoChongListPanel;

            // This is the same object whose position PlayMGShengJiEffect uses as the fly-in target
            // for slot copies.
            m_ShengJiEffectTargetNode = sprite_touxiang;
				
			// 升星等级
            m_LabelLevel = levelpanel.FindChild("Label4").GetComponent<UILabel>();

            // 升星等级前
            m_LabelNextLevel = levelpanel.FindChild("Label6").GetComponent<UILabel>();

            // 经验值
            m_LabelExp = levelpanel.FindChild("Label1").GetComponent<UILabel>();

            // 经验值
            m_LabelMaxExp = levelpanel.FindChild("Label2").GetComponent<UILabel>();
			
			//　属性
            m_LabelHPMax = szPanel.FindChild("Label_Shengming/Label").GetComponent<UILabel>();
            m_LabelPhyAtk = szPanel.FindChild("Label_Wugong/Label").GetComponent<UILabel>();
            m_LabelPhyDef = szPanel.FindChild("Label_WuFang/Label").GetComponent<UILabel>();
            m_LabelMagAtk = szPanel.FindChild("Label_Fagong/Label").GetComponent<UILabel>();
            m_LabelMagDef = szPanel.FindChild("Label_Fafang/Label").GetComponent<UILabel>();
            m_LabelPeerAtk = szPanel.FindChild("Label_Juegong/Label").GetComponent<UILabel>();
            m_LabelPeerDef = szPanel.FindChild("Label_Juefang/Label").GetComponent<UILabel>();
	        //　品质DE经验
            m_LabelQuality = szPanel.FindChild("Label_Pinzhi/Label").GetComponent<UILabel>() ;

			//  花费银元宝数量
			m_LabelCostMoney = m_Panel.transform.FindChild("Label_Yinyuanbaoshu").GetComponent<UILabel>() ;		

			//　魔宠经验条
            m_SliderExp = sliderPanel.FindChild("Foreground").GetComponent<UISprite>();
            m_SliderExpAdd = sliderPanel.FindChild("Sprite").GetComponent<UISprite>();
            // Read after the bar is found, so a fraction such as 0.3 gives 0.3 of the real width
            // rather than 0.3 of 412.
            SLIDER_EXP_ADD_LENGTH = sliderPanel.FindChild("Foreground").GetComponent<UISprite>().width;
			
            //　放入按钮旁边颜色选择
            m_SuiPianFenLeiPanel = m_Panel.transform.parent.FindChild("Panel_Suipianfenlei");
            // The five toggles map, in order, to WHITE through ORANGE.
            m_ToggleQualityMap.Add(m_SuiPianFenLeiPanel.FindChild("Toggle1").GetComponent<UIToggle>(), ItemColor.WHITE);
            m_ToggleQualityMap.Add(m_SuiPianFenLeiPanel.FindChild("Toggle2").GetComponent<UIToggle>(), ItemColor.GREEN);
            m_ToggleQualityMap.Add(m_SuiPianFenLeiPanel.FindChild("Toggle3").GetComponent<UIToggle>(), ItemColor.BLUE);
            m_ToggleQualityMap.Add(m_SuiPianFenLeiPanel.FindChild("Toggle4").GetComponent<UIToggle>(), ItemColor.PURPLE);
            m_ToggleQualityMap.Add(m_SuiPianFenLeiPanel.FindChild("Toggle5").GetComponent<UIToggle>(), ItemColor.ORANGE);
            // Makes WHITE the default choice, so auto-fill accepts only colors numbered at or
            // below WHITE until another toggle is checked.
            m_SuiPianFenLeiPanel.FindChild("Toggle1").GetComponent<UIToggle>().startsActive = true;

            go = m_SuiPianFenLeiPanel.FindChild("Button").gameObject;
            UIEventListener.Get(go).onClick = OnAutoPutin;
		
            // All slot and portrait sprites are pointed at the card atlas so they can draw the
            // card icons.
            UIAtlas uiAtlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
			// 碎片残魄
			for (int i = 0; i < 8; i++)
			{
				Transform uiMGItem = m_Panel.transform.FindChild("GameObject_" + (i + 1));
				
				uiMGItem.FindChild("CardItem/Sprite_Ditiao").gameObject.SetActive( false );
				uiMGItem.FindChild("CardItem/Sprite_Beijing").gameObject.SetActive( false );
				
				go = uiMGItem.gameObject;
				UIEventListener.Get(go).onClick = OnCardItemClick;
				
				m_uiMGList.Add( uiMGItem );

                UISprite[] childburners = uiMGItem.FindChild("CardItem").GetComponentsInChildren<UISprite>(true);
                for (int ii = 0; ii < childburners.Length; ii++)
                {
                    childburners[ii].atlas = uiAtlas;
                }
			}

            // Subscribed here and removed only in OnParentClose, so the handler stays attached
            // while the panel is hidden.
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += OnUpdateMgItem;
		
			// 放入 
            go = m_Panel.transform.FindChild("Button_Fangru").gameObject;
            // Only opens the quality panel; the fill itself happens from that panel's button in
            // OnAutoPutin.
            UIEventListener.Get(go).onClick = OnSelectQualityPutin;
			
			// 吞噬
            go = m_Panel.transform.FindChild("Button_Tunshi").gameObject;
            // Sends the upgrade request for the current selection.
            UIEventListener.Get(go).onClick = OnUpgradeClick;

            UISprite[] sprites = sprite_touxiang.GetComponentsInChildren<UISprite>(true);
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].atlas = uiAtlas;
            }

            m_ShengJiEffectNode = m_Panel.transform.FindChild("Effect_UI_Shuaxin_Root_008");
        }

        public override void Update()
        {

        }
		
        /// <summary>
        /// Plays the refresh effect, then redraws the slots, the portrait with its stats, and the
        /// exp area. RefreshUpgradeInfo runs last and decides whether the gain labels written by
        /// RefreshEquilpedMG are visible.
        /// </summary>
        public override void OnShow()
        {
            // 更新魔宠列表
            m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/ShuaXin_01.zwres", m_ShengJiEffectNode.gameObject, Vector3.one, 0, false);
           RefreshList();
		   
		   // 更新当前装配
		   RefreshEquilpedMG();
		   
		   // 更新等级经验
		   RefreshUpgradeInfo();
        }

        /// <summary>
        /// Clears the cached fragment list and closes the picker, but keeps m_SelectedItemList, so
        /// the chosen fragments are still in the slots when the panel is shown again.
        /// </summary>
        public override void OnHide()
        {
			// 残魄
			m_AllMGList.Clear();  
			
            CloseSelectWindow();
        }

        /// <summary>
        /// Removes the bag subscription that Start added.
        /// </summary>
        public override void OnParentClose()
        {
            base.OnParentClose();
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= OnUpdateMgItem;
        }

        /// <summary>
        /// Handles only MG_UPGRADE itself, then forwards every event, MG_UPGRADE included, to
        /// m_MoChongList.
        /// </summary>
        public override void ProcessCareEvent(MGNetEventID networkEventID, ToggleNetworkEventData eventData)
        {
            switch (networkEventID)
            {
                
                case MGNetEventID.MG_UPGRADE:
                    {
					    OnRetUpgrade(eventData);
					    break;
				    }
			}

            m_MoChongList.ProcessCareEvent(networkEventID, eventData);
		}
		
        // 显示
        // 魔宠详细信息
        private void OnShowMoHunXinXiPanel(GameObject go)
        {
            // A button that the last LoadEquilpedMG did not map only logs a warning.
            if (m_XiangXiMap.ContainsKey(go))
            {
                m_XinXiPanel.Show(m_XiangXiMap[go]);
            }
            else
            {
                DebugConsole.LogWarning("打开魔宠详细信息失败");
            }
        }

        /// <summary>
        /// Redraws the exp area whenever a toggle changes.
        /// </summary>
        private void OnToggleClicked(GameObject btn)
        {
            RefreshUpgradeInfo();
        }

        /// <summary>
        /// Clearing first returns all eight slots to the empty look, so slots beyond the current
        /// selection count stay empty after LoadList.
        /// </summary>
        private void RefreshList()
        {
            ClearList();

            LoadList();
        }
		
		// 清空多余显示模块
        private void ClearList()
        {
            for (int i = 0; i < m_uiMGList.Count; i++)
            {
                Transform cardItem = m_uiMGList[i].FindChild("CardItem");

                for (int j = 0; j < cardItem.childCount; j++)
                {
                    cardItem.GetChild(j).gameObject.SetActive(false);
                }

                cardItem.FindChild("Label").gameObject.SetActive(true);

                m_uiMGList[i].FindChild("Background").gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Fills slot i with selected item i and rebuilds m_ItemMapDic, so OnCardItemClick can tell
        /// a filled slot from an empty one. Indexing m_uiMGList by selection position relies on the
        /// selection holding at most eight items, which OnUIItemClicked and OnAutoPutin enforce.
        /// </summary>
        private void LoadList()
        {
            int iCurIndex = 0;

            // This dictionary is shared with RefreshSelectWindow, so clearing it also drops the
            // picker card entries added there.
            m_ItemMapDic.Clear();
			
            for (int i = 0; i < m_SelectedItemList.Count; i++)
            {
				SetCardInfo(m_uiMGList[iCurIndex], m_SelectedItemList[i] );
				
				m_uiMGList[iCurIndex].FindChild("CardItem").gameObject.SetActive(true);
				m_uiMGList[iCurIndex].FindChild("Background").gameObject.SetActive(false);
				
                if (!m_ItemMapDic.ContainsKey(m_uiMGList[iCurIndex].gameObject))
                {
                    m_ItemMapDic.Add(m_uiMGList[iCurIndex].gameObject, m_SelectedItemList[i]);
                }

                iCurIndex++;
            }
        }
		
        // 设置卡牌信息
        public void SetCardInfo(Transform uiItem, Item item)
        {
            Transform cardUIItem = uiItem.FindChild("CardItem");

            if (cardUIItem == null)
            {
                cardUIItem = uiItem;
            }

            UILabel labelLevel = cardUIItem.FindChild("Label_Lv").GetComponent<UILabel>();
            UILabel labelName = cardUIItem.FindChild("Label_Name").GetComponent<UILabel>();
            UISprite spriteHead = cardUIItem.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
            UISprite spriteBorder = cardUIItem.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            Transform emptyLabelGO = cardUIItem.FindChild("Label");

            string strName = item.GetAttribute("name").AttributeValue.AsString();
            uint quality = item.GetAttribute("itemcolor").AttributeValue.AsUInt();
			
			string strColor = LabelColorType.GetLabelColorValue( (LabelColor)quality );
            // NGUI markup: the color tag from LabelColorType opens the color, and [-] closes it
            // after the name.
            labelName.text = string.Format("{0}{1}[-]", strColor, strName);
			
            labelLevel.text = item.GetAttribute("level").AttributeValue.AsInt().ToString();		
 			
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(spriteHead, spriteBorder, item);

            // 统一使用固定的品质边框
            spriteBorder.spriteName = "zw_jl_wupinkuang";

            uiItem.gameObject.SetActive(true);
			
			cardUIItem.FindChild("Label_Name").GetComponent<UILabel>();
			
			// When the attribute is present, this item's bebossmagic flag sets m_BossStamp, the
			// stamp found under the portrait in Start. Items without the attribute leave the stamp
			// as it was.
			DynamicAttribute bigMoHunAttr = item.GetAttribute("bebossmagic");
			if (bigMoHunAttr != null)
			{
				bool bebossmagic = bigMoHunAttr.AttributeValue.AsBool();
                m_BossStamp.gameObject.SetActive( bebossmagic );
			}

			// Hides the empty-slot placeholder text now that the card has content.
			if( emptyLabelGO != null )
			{
			     emptyLabelGO.gameObject.SetActive( false );
			}
									
			labelName.gameObject.SetActive( true );
			spriteHead.gameObject.SetActive( true );
			spriteBorder.gameObject.SetActive( true );
        }

        /// <summary>
        /// Resets the portrait and the stats to the empty state, then fills them if an item is
        /// shown.
        /// </summary>
        private void RefreshEquilpedMG()
        {
            ClearEquilpedMG();

            LoadEquilpedMG();
          
        }

        /// <summary>
        /// Hides every child of the portrait object, shows the Sprite_Di and Label placeholders,
        /// and sets the seven stats and the quality exp to zero.
        /// </summary>
        private void ClearEquilpedMG()
        {
			for( int i = 0; i < m_SpritePortrait.transform.parent.transform.childCount; i++ )
			{
				m_SpritePortrait.transform.parent.transform.GetChild(i).gameObject.SetActive(false);
			}
			
            m_SpritePortrait.transform.parent.transform.FindChild("Sprite_Di").gameObject.SetActive(true);
            m_SpritePortrait.transform.parent.transform.FindChild("Label").gameObject.SetActive(true);
			
			m_LabelHPMax.text = "0";
			m_LabelPhyAtk.text = "0";
			m_LabelPhyDef.text = "0";
			m_LabelMagAtk.text = "0";
			m_LabelMagDef.text = "0";
			m_LabelPeerAtk.text = "0";
			m_LabelPeerDef.text = "0";
			m_LabelQuality.text = "0" ;
			
        }
		
        /// <summary>
        /// Fills the portrait and the stats from m_CurShowItem and previews the gain up to
        /// m_nUpgradeAtferLevel, which GetUpgradeAfterLevel sets. With no item, it returns after
        /// hiding the currency icon, which leaves the empty state from ClearEquilpedMG.
        /// </summary>
        private void LoadEquilpedMG()
        {
            m_XiangXiMap.Clear();
            m_Panel.transform.FindChild("Sprite_Yinyuanbao").gameObject.SetActive(false);
            Item item = m_CurShowItem;

            if (item == null)
            {
                return;
            }

            m_Panel.transform.FindChild("Sprite_Yinyuanbao").gameObject.SetActive(true);
			
            m_LabelEquipedName.text = item.GetAttribute("name").AttributeValue.AsString();
            int level = item.GetAttribute("level").AttributeValue.AsInt();
            m_LabelEquipedLevel.text = level.ToString();

            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(m_SpritePortrait, m_SpritePortraitBorder, item);

            float fHPMax = 0.0f;
            float fPhyAtt = 0.0f;
            float fPhyDef = 0.0f;
            float fMagAtt = 0.0f;
            float fMagDef = 0.0f;
            float fPeerAtt = 0.0f;
            float fPeerDef = 0.0f;

			// 显示当前属性
            fHPMax = item.GetAttribute("hpmax").AttributeValue.AsFloat();
			fPhyAtt = item.GetAttribute("phyatk").AttributeValue.AsFloat();
			fPhyDef = item.GetAttribute("phydef").AttributeValue.AsFloat();
			fMagAtt = item.GetAttribute("magatk").AttributeValue.AsFloat();
			fMagDef = item.GetAttribute("magdef").AttributeValue.AsFloat();
			fPeerAtt = item.GetAttribute("peeratk").AttributeValue.AsFloat();
			fPeerDef = item.GetAttribute("peerdef").AttributeValue.AsFloat();
			
            // Current stats are floored, so 123.9 shows as 123, while the gains below are rounded
            // up.
            m_LabelHPMax.text = Math.Floor(fHPMax).ToString();
            m_LabelPhyAtk.text = Math.Floor(fPhyAtt).ToString();
            m_LabelPhyDef.text = Math.Floor(fPhyDef).ToString();
            m_LabelMagAtk.text = Math.Floor(fMagAtt).ToString();
            m_LabelMagDef.text = Math.Floor(fMagDef).ToString();
            m_LabelPeerAtk.text = Math.Floor(fPeerAtt).ToString();
            m_LabelPeerDef.text = Math.Floor(fPeerDef).ToString();
			
			m_LabelQuality.text = FloatToString( item.GetAttribute("mgqualityexp").AttributeValue.AsFloat() , 1 ) ;
			
			// 升级时增加的属性
            float fHPMaxAdd = 0.0f;
            float fPhyAttAdd = 0.0f;
            float fPhyDefAdd = 0.0f;
            float fMagAttAdd = 0.0f;
            float fMagDefAdd = 0.0f;
            float fPeerAttAdd = 0.0f;
            float fPeerDefAdd = 0.0f;
			
            float fHPMaxCur = fHPMax;
            float fPhyAttCur = fPhyAtt;
            float fPhyDefCur = fPhyDef;
            float fMagAttCur = fMagAtt;
            float fMagDefCur = fMagDef;
            float fPeerAttCur = fPeerAtt;
            float fPeerDefCur = fPeerDef;
			
			// Walks one level at a time from the current level to m_nUpgradeAtferLevel, passing
			// i+1 as the step. Each gain adds the difference from the previous step's value, so
			// the sum telescopes to the final value minus the current one: hpmax 100 with steps of
			// 110 and 125 gives 10 + 15 = 25. If the target is not above the current level, the
			// loop does not run and every gain shows 0.
			for( int i = 0; i < m_nUpgradeAtferLevel - level; i++ )
			{
				float fHPMaxTarget = m_MGMgr.GetAttributeNextLevel( item, "hpmax", i+1 ).AttributeValue.AsFloat();
				float fPhyAttTarget = m_MGMgr.GetAttributeNextLevel( item, "phyatk", i+1 ).AttributeValue.AsFloat();
				float fPhyDefTarget = m_MGMgr.GetAttributeNextLevel( item, "phydef", i+1 ).AttributeValue.AsFloat();
				float fMagAttTarget = m_MGMgr.GetAttributeNextLevel( item, "magatk", i+1 ).AttributeValue.AsFloat();
				float fMagDefTarget = m_MGMgr.GetAttributeNextLevel( item, "magdef", i+1 ).AttributeValue.AsFloat();
				float fPeerAttTarget = m_MGMgr.GetAttributeNextLevel( item, "peeratk", i+1 ).AttributeValue.AsFloat();
				float fPeerDefTarget = m_MGMgr.GetAttributeNextLevel( item, "peerdef", i+1 ).AttributeValue.AsFloat();
				
				fHPMaxAdd += fHPMaxTarget - fHPMaxCur;
				fPhyAttAdd += fPhyAttTarget - fPhyAttCur;
				fPhyDefAdd += fPhyDefTarget - fPhyDefCur;
				fMagAttAdd += fMagAttTarget - fMagAttCur;
				fMagDefAdd += fMagDefTarget - fMagDefCur;
				fPeerAttAdd += fPeerAttTarget - fPeerAttCur;
				fPeerDefAdd += fPeerDefTarget - fPeerDefCur;

                fHPMaxCur = fHPMaxTarget;
                fPhyAttCur = fPhyAttTarget;
                fPhyDefCur = fPhyDefTarget;
                fMagAttCur = fMagAttTarget;
                fMagDefCur = fMagDefTarget;
                fPeerAttCur = fPeerAttTarget;
                fPeerDefCur = fPeerDefTarget;
			}
			
			// 显示升级后的属性值
            m_LabelHPMax.transform.parent.FindChild("Label1").GetComponent<UILabel>().text = Mathf.Ceil( fHPMaxAdd ).ToString();
    		m_LabelPhyAtk.transform.parent.FindChild("Label1").GetComponent<UILabel>().text = Mathf.Ceil( fPhyAttAdd ).ToString();
    		m_LabelPhyDef.transform.parent.FindChild("Label1").GetComponent<UILabel>().text = Mathf.Ceil( fPhyDefAdd ).ToString();
    		m_LabelMagAtk.transform.parent.FindChild("Label1").GetComponent<UILabel>().text = Mathf.Ceil( fMagAttAdd ).ToString();
    		m_LabelMagDef.transform.parent.FindChild("Label1").GetComponent<UILabel>().text = Mathf.Ceil( fMagDefAdd ).ToString();
    		m_LabelPeerAtk.transform.parent.FindChild("Label1").GetComponent<UILabel>().text = Mathf.Ceil( fPeerAttAdd ).ToString();
    		m_LabelPeerDef.transform.parent.FindChild("Label1").GetComponent<UILabel>().text = Mathf.Ceil( fPeerDefAdd ).ToString();
			
			// 显示详细信息按钮
            Transform xiangXiBtn = m_Panel.transform.FindChild("Sprite_Touxiang/GameObject1/Sprite_Xiang");

            if (xiangXiBtn != null)
            {
                if (!m_XiangXiMap.ContainsKey(xiangXiBtn.gameObject))
                {
                    m_XiangXiMap.Add(xiangXiBtn.gameObject, m_CurShowItem);
                }
                else
                {
                    DebugConsole.LogWarning("添加魔宠详细按钮出错ID:" + item.ID);
                }

                UIEventListener.Get(xiangXiBtn.gameObject).onClick = OnShowMoHunXinXiPanel;
            }
            
			// Reverses ClearEquilpedMG: every portrait child is turned on, then the two
			// placeholders are turned off.
			for( int i = 0; i < m_SpritePortrait.transform.parent.transform.childCount; i++ )
			{
				m_SpritePortrait.transform.parent.transform.GetChild(i).gameObject.SetActive(true);
			}
			
			m_SpritePortrait.transform.parent.transform.FindChild("Sprite_Di").gameObject.SetActive(false);
            m_SpritePortrait.transform.parent.transform.FindChild("Label").gameObject.SetActive(false);
			
			// Unlike SetCardInfo, this reads bebossmagic without a null check, so the shown item
			// must carry that attribute.
			bool bebossmagic = item.GetAttribute("bebossmagic").AttributeValue.AsBool();
			
			m_BossStamp.SetActive( bebossmagic );
        }

        /// <summary>
        /// Shows or hides the Label1 gain text beside all seven stats together.
        /// </summary>
        private void ShowUpgradeAttribute(bool bShow)
        {
            m_LabelHPMax.transform.parent.FindChild("Label1").gameObject.SetActive(bShow);
            m_LabelPhyAtk.transform.parent.FindChild("Label1").gameObject.SetActive(bShow);
            m_LabelPhyDef.transform.parent.FindChild("Label1").gameObject.SetActive(bShow);
            m_LabelMagAtk.transform.parent.FindChild("Label1").gameObject.SetActive(bShow);
            m_LabelMagDef.transform.parent.FindChild("Label1").gameObject.SetActive(bShow);
            m_LabelPeerAtk.transform.parent.FindChild("Label1").gameObject.SetActive(bShow);
            m_LabelPeerDef.transform.parent.FindChild("Label1").gameObject.SetActive(bShow);
        }

        /// <summary>
        /// Recomputes the exp preview for the shown item. Each selected fragment adds uDropExp and
        /// uConsumeMoney from the fragment row for its itemcolor. Example: with itemexp 30,
        /// nextLevelExp 100 and two fragments of 40 each, the label reads 30+[00ff00]80[-]/100. The
        /// base bar is 0.3 of the width (123 of 412), the added bar is clamped to full, and because
        /// 110 &gt;= 100 the gain labels are shown.
        /// </summary>
        private void RefreshUpgradeInfo()
        {
			ClearUpgradeInfo();
				
            // With no item shown, the zeros and hidden bars set by ClearUpgradeInfo remain.
            Item item = m_CurShowItem;

            if (item == null)
            {
                return;
            }

            int nUpgradeExp = 0;
			int nConsumeMonery = 0;
			// 碎片个数
            int nSuiPianCount = 0;
			
            int nMGExp = item.GetAttribute("itemexp").AttributeValue.AsInt();
            int nMGLevel = item.GetAttribute("level").AttributeValue.AsInt();
			int nMGQuality = item.GetAttribute("mgquality").AttributeValue.AsInt();
			
			MGQualityData mgQualityData = m_mgTables.GetMGQualityData( nMGQuality );
			MGLevel curLevelData = m_mgTables.GetMGLevelData(nMGLevel);
            string strLevel = (nMGLevel + 1).ToString();
			bool bLevelFull = false;
            float fValue = 0.0f;
            float fValueExp = 0.0f;
			
            for (int i = 0; i < m_SelectedItemList.Count; i++)
            {
				nSuiPianCount++;
                int nDropSuipianLevel = m_SelectedItemList[i].GetAttribute("level").AttributeValue.AsInt();
				MGLevel dropSuipianLevelData = m_mgTables.GetMGLevelData(nDropSuipianLevel);
										
                uint iColor = m_SelectedItemList[i].GetAttribute("itemcolor").AttributeValue.AsUInt();
				MGFragmentDropExpTable mgFragmentDropExp =  m_mgTables.GetMGFragmentDtopExp( iColor );
				
				nUpgradeExp += (int)mgFragmentDropExp.uDropExp;
				nConsumeMonery += (int)mgFragmentDropExp.uConsumeMoney;
			}
			
			// Called before the cap check, so m_nUpgradeAtferLevel is set even at the cap; at the
			// cap, the LEVEL_FULL string replaces the label text.
			strLevel = GetUpgradeAfterLevel(nMGLevel, nUpgradeExp + nMGExp).ToString();
			if( nMGLevel >= m_MGMgr.ConstMGMaxLevel )
			{
				bLevelFull = true;
				strLevel = m_stringTable.GetString(LocalStringIndex.LEVEL_FULL);
			}
			
            m_LabelLevel.text = nMGLevel.ToString();
            m_LabelNextLevel.text = strLevel;
			
			// At the cap, this hides the next-level label with its Label5, the exp text, the cost
			// and the added bar, and sets the base bar to full width.
			if( bLevelFull == true )
			{
				m_LabelExp.gameObject.SetActive( false );
				m_LabelNextLevel.gameObject.SetActive( false );
				m_LabelNextLevel.transform.parent.FindChild("Label5").gameObject.SetActive( false );
                m_SliderExp.width = SLIDER_EXP_ADD_LENGTH;
				m_LabelCostMoney.text = string.Empty;
				m_SliderExpAdd.gameObject.SetActive( false );
				ShowUpgradeAttribute( false );
			}
			else
			{
				m_LabelNextLevel.gameObject.SetActive( true );
				m_LabelNextLevel.transform.parent.FindChild("Label5").gameObject.SetActive( true );
				// The green part appears only when the selection adds exp; with no fragments
				// selected, the text is just the current exp.
				string strAddedExp = nUpgradeExp > 0 ? nMGExp.ToString() + "+[00ff00]" + nUpgradeExp + "[-]" : nMGExp.ToString();
				
				// 当前魔宠经验值
				m_LabelExp.text = strAddedExp + "/" + curLevelData.nextLevelExp;
				
				// 花费的银元宝数
				m_LabelCostMoney.text = nConsumeMonery.ToString();

                // 经验值进度条
                fValue = (float)nMGExp / (float)curLevelData.nextLevelExp;
                // Both fractions are clamped to 1 so the bars never exceed SLIDER_EXP_ADD_LENGTH;
                // exp beyond one level does not show on the bar.
                fValue = fValue >= 1.0f ? 1.0f : fValue;

                m_SliderExp.width = (int)(fValue * SLIDER_EXP_ADD_LENGTH);

                fValueExp = (float)(nMGExp + nUpgradeExp) / (float)curLevelData.nextLevelExp;
                fValueExp = fValueExp >= 1.0f ? 1.0f : fValueExp;

                m_SliderExpAdd.width = (int)(fValueExp * SLIDER_EXP_ADD_LENGTH);
				

				// Gains appear only when the total exp reaches at least one level.
				if( nMGExp + nUpgradeExp >= curLevelData.nextLevelExp )
				{
					ShowUpgradeAttribute( true );
				}
				else
				{
					ShowUpgradeAttribute( false );
				}
				
                // Turns every child of the level panel back on, which restores the labels hidden
                // in the capped branch, then hides m_LabelMaxExp again.
                for (int i = 0 ; i < m_LabelLevel.transform.parent.childCount ; i++)
                {
                    m_LabelLevel.transform.parent.GetChild(i).gameObject.SetActive(true);
                } 

				m_LabelMaxExp.gameObject.SetActive( false );
            }

			
			// ClearUpgradeInfo hid both bars. Each is shown again only when its fraction is above
			// zero, so an item with 0 exp and no selection shows no bar.
			if( fValue > 0.0f )
			{
				m_SliderExp.gameObject.SetActive(true);
			}
			
			if( fValueExp > 0.0f )
			{
				m_SliderExpAdd.gameObject.SetActive(true);
			}
        }

        /// <summary>
        /// Shows Button_Fangru and Button_Tunshi only while an item is shown.
        /// </summary>
        private void RefreshButtonState()
		{
			bool bShow = false;
			
            if (m_CurShowItem != null)
            {
				bShow = true;
			}

            GameObject go = m_Panel.transform.FindChild("Button_Fangru").gameObject;
			go.SetActive( bShow );
			
            go = m_Panel.transform.FindChild("Button_Tunshi").gameObject;
			go.SetActive( bShow );			
        }
		
		// 清空升星信息 
        private void ClearUpgradeInfo()
        {
            m_LabelExp.text = "0/0";
            m_LabelLevel.text = "0";
            m_LabelNextLevel.text = "0";
			
			m_LabelCostMoney.text = string.Empty;
			
			m_SliderExp.gameObject.SetActive(false);
			m_SliderExpAdd.gameObject.SetActive(false);
			
			m_SliderExpAdd.gameObject.SetActive(false);
			ShowUpgradeAttribute( false );
        }
		
		// 获取进阶等级以及升级经验值
		private int GetUpgradeAfterLevel( int nCurLevel, int nGotExp )
		{
            MGLevel curLevelData = m_mgTables.GetMGLevelData(nCurLevel);
			
			// 升到下一个需要的经验
			int nUpgradeNextLevelExp = curLevelData.nextLevelExp;
            int nCurrentLevel = nCurLevel;
			while( nGotExp >= nUpgradeNextLevelExp )
			{
                if (curLevelData.costmoney == 0 && curLevelData.dropmoney == 0)
                    break;

				curLevelData = m_mgTables.GetMGLevelData(++nCurrentLevel);
			    nUpgradeNextLevelExp += curLevelData.nextLevelExp;

                if (curLevelData.nextLevelExp <= 0)
                    break;
			}

            // With no level gained, the result is still one above the current level: 50 exp of 100
            // at level 5 returns 6, so the stat preview always covers at least one level. The
            // value is also stored for LoadEquilpedMG.
            m_nUpgradeAtferLevel = nCurrentLevel == nCurLevel ? nCurrentLevel + 1 : nCurrentLevel;
            return m_nUpgradeAtferLevel;
		}

        #region 选择升级物品窗口显示相关
        public void ShowSelectWindow()
        {
            m_SelectItemWindow.SetActive(true);
        }
		
		// 隐藏碎片选择窗口
        public void CloseSelectWindow()
        {
            m_SelectItemWindow.SetActive(false);
        }
		
		// 清空碎片
        public void ClearSelectWindow()
        {
            for (int i = 0; i < m_uiAllMGList.Count; i++)
            {
                GameObject.DestroyImmediate(m_uiAllMGList[i].gameObject);
            }

            for (int i = 0; i < m_ItemObjectPool.Count; i++)
            {
                if (m_ItemObjectPool[i] != null)
                {
                    GameObject.DestroyImmediate(m_ItemObjectPool[i]);
                }
            }

            for (int i = 0; i < m_ItemPageList.Count; i++)
            {
                if (m_ItemPageList[i] != null)
                    GameObject.DestroyImmediate(m_ItemPageList[i]);
            }


            m_uiAllMGList.Clear();
            m_ItemObjectPool.Clear();
            m_GameObjectIndex = 1;
            m_ItemPageList.Clear();
        }
		
		// 刷新碎片
        public void RefreshSelectWindow()
        {
            m_AllMGList = m_MGMgr.GetMGPartList();
            EntityTemplateTable table = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>
                (DataTableName.ENTITY_TEMPLATE_TABLE);

            for (int i = 0; i < m_AllMGList.Count; i++)
            {
                // Only the first entry that is the shown item is removed.
                if (m_AllMGList[i] == m_CurShowItem)
                {
                    m_AllMGList.RemoveAt(i);
                    break;
                }
            }


            // Reversed, so the entries at the end of the manager's list come first in the picker.
            m_AllMGList.Reverse();


            Dictionary<Item, int> itemMapInt = new Dictionary<Item, int>();
            for (int i = 0; i < m_AllMGList.Count; i++)
            {
                if (!itemMapInt.ContainsKey(m_AllMGList[i]))
                    itemMapInt.Add(m_AllMGList[i], 0);
                itemMapInt[m_AllMGList[i]]++;
            }

            foreach (Item item in m_SelectedItemList)
            {
                if (itemMapInt.ContainsKey(item))
                    itemMapInt[item]--;
            }


            for (int i = 0; i < m_AllMGList.Count; i++)
            {

                if (itemMapInt.ContainsKey(m_AllMGList[i]))
                {
                    if (itemMapInt[m_AllMGList[i]] > 0)
                        itemMapInt[m_AllMGList[i]]--;
                    else
                        continue;
                }

                // Takes the next free slot from the pool; AddItemObject creates a new page
                // whenever the pool runs out.
                GameObject item = AddItemObject();
                item.name = "ListItem_" + i;

                // Dragging over a card also re-syncs the arrows and the indicator.
                var v1 = UIEventListener.Get(item); v1.onDrag = OnDragPanel;
                BoxCollider itemCollider = item.GetComponent<BoxCollider>();
                if (null != itemCollider)
                {
                    // Click handling is attached only to cards that have a BoxCollider.
                    UIEventListener.Get(item).onClick = OnUIItemClicked;
                }
                SetCardInfo(item.transform.FindChild("kapai"), m_AllMGList[i]);

                // The indexer overwrites any stale entry for a reused object; OnUIItemClicked
                // reads this mapping.
                m_ItemMapDic[item] = m_AllMGList[i];
                item.SetActive(true);

                item.transform.FindChild("Sprite_Di").gameObject.SetActive(false);
            }

        }
		
		// 往对象池中添加GameObject
        private GameObject AddItemObject()
        {
            GameObject retGO = null;
            if (this.m_ItemObjectPool.Count <= 0)
            {

                GameObject go1 = NGUITools.AddChild(m_ListItemTemplate.transform.parent.gameObject, m_ListItemTemplate);
                go1.name = "ItemObject_" + this.m_GameObjectIndex;
                Vector3 pos = go1.transform.localPosition;
                go1.transform.localPosition = new Vector3(0 + (this.m_GameObjectIndex - 1) * 570, pos.y, pos.z);

                this.m_GameObjectIndex++;

                // 注册事件 
                var v1 = UIEventListener.Get(go1); v1.onDrag = OnDragPanel;

                for (int i = 1; i <= go1.transform.childCount; i++)
                {
                    Transform goItem = go1.transform.FindChild("GameObject_" + i);
                    UISprite[] childburners = goItem.GetComponentsInChildren<UISprite>();
                    for (int j = 0; j < childburners.Length; j++)
                    {
                        childburners[j].atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
                    }

                    goItem.FindChild("kapai").gameObject.SetActive(false);

                    this.m_ItemObjectPool.Add(goItem.gameObject);

                }
                // The template is inactive, so its clone has to be activated here.
                go1.SetActive(true);

                this.m_ItemPageList.Add(go1);
            }

            retGO = m_ItemObjectPool[0];
            m_ItemObjectPool.RemoveAt(0);
            return retGO;
        }

        /// <summary>
        /// Moves one page left or right by parsing the centered page's number from its name:
        /// ItemObject_3 with the left button centers ItemObject_2. Nothing happens when the
        /// template is centered or the neighboring page does not exist. A null button leaves the
        /// index at 0, which matches no page.
        /// </summary>
        private void SwitchSelectedWindowPage(GameObject go)
        {
            GameObject centerObj = this.m_SelectedWindowCenter.centeredObject;
            if (centerObj.name == m_ListItemTemplate.name)
                return;

            int nIndex = 0;
            if (go != null)
            {
                string[] strName = centerObj.name.Split('_');
                nIndex = int.Parse(strName[1]);

                

                if (go.name == m_ButtonLeft.name)
                {
                    --nIndex;
                }
                else if (go.name == m_ButtonRight.name)
                {
                    ++nIndex;
                }

                
            }

            Transform child = this.m_SelectedWindowCenter.transform.FindChild("ItemObject_" + nIndex);
            if (child != null)
                this.m_SelectedWindowCenter.CenterOn(child);
        }

        /// <summary>
        /// Syncs the arrows and the page indicator with the centered page. With nothing or the
        /// template centered, it centers page 1, hides the left arrow, and shows the right arrow
        /// only when the centering parent has more than one child.
        /// </summary>
        private void RefreshSelectedWindowButton()
        {
            GameObject centerObj = this.m_SelectedWindowCenter.centeredObject;


            if (centerObj == null || centerObj.name == m_ListItemTemplate.name)
            {
                Transform child = this.m_SelectedWindowCenter.transform.FindChild("ItemObject_1");
                if (child != null)
                    this.m_SelectedWindowCenter.CenterOn(child);

                m_ButtonLeft.gameObject.SetActive(false);
                bool bShow = m_SelectedWindowCenter.transform.childCount > 1 ? true : false;
                m_ButtonRight.gameObject.SetActive(bShow);
            }
            else
            {
                int nIndex = 0;
                if (centerObj != null)
                {
                    string[] strName = centerObj.name.Split('_');
                    nIndex = int.Parse(strName[1]);
                    // Indicators are numbered from 0, so page 3 checks clone2.
                    Transform toggleObj = this.m_YeQianBottomTemplate.parent.FindChild("clone" + (nIndex - 1));
                    if (toggleObj != null)
                    {
                        toggleObj.GetComponent<UIToggle>().value = true;
                    }

                }

                // Each arrow is visible only when the neighboring page exists.
                Transform left = this.m_SelectedWindowCenter.transform.FindChild("ItemObject_" + (nIndex - 1));
                Transform right = this.m_SelectedWindowCenter.transform.FindChild("ItemObject_" + (nIndex + 1));
                m_ButtonLeft.gameObject.SetActive(left != null);
                m_ButtonRight.gameObject.SetActive(right != null);

                UpdateCardShow(nIndex);
            }
        }
		
        /// <summary>
        /// Keeps pages near the centered one active and hides the rest. nIndex is the page number,
        /// while i is the zero-based list position of page i+1, so with nIndex 10, positions 5 to
        /// 15 (pages 6 to 16) stay active.
        /// </summary>
        private void UpdateCardShow(int nIndex)
        {

            int nShowSize = 5;
             
            if (mUpdateing == true)
            {
                return;
            }

            mUpdateing = true;



            for (int i = 0; i < m_ItemPageList.Count; i++)
            {
                if (i < nIndex - nShowSize || i > nIndex + nShowSize)
                {
                    m_ItemPageList[i].SetActive(false);
                }
                else
                {
                    m_ItemPageList[i].SetActive(true);
                }

            }

            mUpdateing = false;
        }

        /// <summary>
        /// Any drag on a page or a card re-syncs the arrows and the indicator.
        /// </summary>
        private void OnDragPanel(GameObject go, Vector2 delta)
        {
            RefreshSelectedWindowButton();
        }

        /// <summary>
        /// Counts the checked toggles in m_uiAllMGList. At 8 or more, it disables every unchecked
        /// toggle so no more can be picked, and it shows the count as n/8.
        /// </summary>
        public void UpdateSelectItemState()
        {
            int nSelItemCount = 0;
            for (int i = 0; i < m_uiAllMGList.Count; i++)
            {
                if (m_uiAllMGList[i].GetComponent<UIToggle>().value)
                {
                    nSelItemCount++;
                }
            }

            bool bSel = true;
            string strSelItemBG = "zw_rw_yeqian";

            if (nSelItemCount >= 8)
            {
                bSel = false;
                strSelItemBG = "zw_rw_yeqian";
            }
            for (int i = 0; i < m_uiAllMGList.Count; i++)
            {
                if (!m_uiAllMGList[i].GetComponent<UIToggle>().value)
                {
                    UIToggle toggle = m_uiAllMGList[i].GetComponent<UIToggle>();
                    Transform background = m_uiAllMGList[i].FindChild("Background");
                    background.GetComponent<UISprite>().spriteName = strSelItemBG;
                    toggle.enabled = bSel;
                }
            }

            UILabel labelCount = m_SelectItemWindow.transform.FindChild("Panel_Bantou/Label").GetComponent<UILabel>();
            labelCount.text = nSelItemCount + "/8";
        }

        /// <summary>
        /// 更新魔宠列表
        /// </summary>
        /// <param name="btn"></param>
        public void OnUIItemClicked(GameObject btn)
        {
            // Eight matches the number of slots set up in Start.
            if (m_SelectedItemList.Count >= 8)
                return;


            if (m_ItemMapDic.ContainsKey(btn))
            {
                m_SelectedItemList.Add(m_ItemMapDic[btn]);
            }
            else
            {
                DebugConsole.LogWarning("未找到对应的魔宠Item");
            }

            // Closes the picker and redraws even when the clicked card had no mapping.
            OnSelectConfirmBtnClick(btn);
        }

		// 卸下魔宠
        public void OnCardItemClick(GameObject btn)
        {
            if (m_ItemMapDic.ContainsKey(btn))
            {
				UIMgr.instance.CallAlertWindow( "确定卸下当前残魄？", () => 
				{
					m_SelectedItemList.Remove(m_ItemMapDic[btn]);
					m_ItemMapDic.Remove(btn);
					
					RefreshList();
					RefreshUpgradeInfo();
					LoadEquilpedMG();
				}, null);				
				return;
            }
			
            this.ClearSelectWindow();
            this.ShowSelectWindow();
            this.RefreshSelectWindow();
						
            Transform child = this.m_SelectedWindowCenter.transform.FindChild("ItemObject_1");
            if (child != null)
                this.m_SelectedWindowCenter.CenterOn(child);

            // Sets the arrows and the indicator for the rebuilt pages right away.
            RefreshSelectedWindowButton();
        }
        /// <summary>
        /// Rebuilds the page indicators: none for zero or one page, otherwise one template clone
        /// per page, spaced 30 apart and centered on the template. With 4 pages, the base moves 15
        /// to the right, and offsets of (i - 2) * 30 give -45, -15, 15 and 45 from the template.
        /// With 3 pages, the offsets are -30, 0 and 30. The first indicator starts checked.
        /// </summary>
        private void RefreshBagBean()
        {
            DestroyNewObj();

            uint num = (uint)this.m_ItemPageList.Count;
            GameObject[] objs = new GameObject[num];

            if (num != 1 && num != 0)
            {
                for (int i = 0; i < num; i++)
                {
                    objs[i] = GameObject.Instantiate(m_YeQianBottomTemplate.gameObject) as GameObject;
                    objs[i].transform.parent = m_YeQianBottomTemplate.transform.parent;
                    objs[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    objs[i].transform.name = "clone" + i.ToString();

                }
            }

            Vector3 originalPosition = m_YeQianBottomTemplate.transform.localPosition;
            if (num % 2 == 0)
            {
                originalPosition = new Vector3(originalPosition.x + 15, originalPosition.y, originalPosition.z);
            }
            else
            {
                originalPosition = m_YeQianBottomTemplate.transform.localPosition;
            }

            if (num != 1 && num != 0)
            {
                for (int i = 0; i < num; i++)
                {

                    // i - num / 2 mixes int and uint, which C# evaluates as long, so the offset
                    // can go negative.
                    objs[i].transform.localPosition = new Vector3(originalPosition.x + (i - num / 2) * 30, originalPosition.y, originalPosition.z);
                    objs[i].SetActive(true);
                    UIEventListener.Get(objs[i].gameObject).onClick = OnMiddleYeQianClicked;
                }

                objs[0].transform.GetComponent<UIToggle>().value = true;

            }
            
        }

        /// <summary>
        /// Destroys every indicator clone. The index advances only past kept children, because
        /// DestroyImmediate removes a child at once and the next child shifts into position i.
        /// </summary>
        private void DestroyNewObj()
        {

            for (int i = 0; i < m_YeQianBottomTemplate.parent.childCount;)
            {
                if (m_YeQianBottomTemplate.parent.GetChild(i).name.Contains("clone"))
                {
                    GameObject.DestroyImmediate(m_YeQianBottomTemplate.parent.GetChild(i).gameObject);
                }
                else
                {
                    i++;
                }
            }
        }

        private void OnMiddleYeQianClicked(GameObject tog)
        {
            // Substring(5) skips the five-letter clone prefix, so clone2 centers ItemObject_3.
            int nCloneIndex = Convert.ToInt32(tog.name.Substring(5));
            //标示从1开始 故需+1
            int plusIndex = nCloneIndex + 1;
            Transform child = this.m_SelectedWindowCenter.transform.FindChild("ItemObject_" + plusIndex);
            this.m_SelectedWindowCenter.CenterOn(child);
        }
		
		// 升级消耗碎片
        public void OnUpgradeClick(GameObject btn)
        {
			if( m_CurShowItem == null )
			{
				UIMgr.instance.ShowToast( m_stringTable.GetString(LocalStringIndex.MG_NOT_UPGRADE_NOTICE) );
				return;
			}
			
			GameClient.Instance.SelfPlayer.IMagicGhostMgr.UpgradeMG(m_SelectedItemList, m_CurShowItem.ItemGuid);
        }
		
		// 放入魔宠品质
        private void OnSelectQualityPutin(GameObject go)
        {
            m_SuiPianFenLeiPanel.gameObject.SetActive(true);
        }
		
		// 自动装载
        public void OnAutoPutin(GameObject btn)
        {
            if (m_CurShowItem == null)
            {
                UIMgr.instance.ShowToast(m_stringTable.GetString(LocalStringIndex.MG_NOT_UPGRADE_NOTICE));
                m_SuiPianFenLeiPanel.gameObject.SetActive(false);
                return;
            }

            m_AllMGList = m_MGMgr.GetMGPartList();
            m_AllMGList.Reverse();

            ItemColor itemColor = ItemColor.WHITE;

            foreach (var kvp in m_ToggleQualityMap)
            {
                if (kvp.Key.value)
                {
                    itemColor = kvp.Value;
                }
            }

            List<Item> containQualityItems = GetContainQualityItems(m_AllMGList, itemColor);

            m_SelectedItemList.Clear();
            for (int i = 0; i < 8; i++)
            {
                if (containQualityItems.Count <= i)
                {
                    break;
                }
                m_SelectedItemList.Add(containQualityItems[i]);
            }

            m_SuiPianFenLeiPanel.gameObject.SetActive(false);
            if (m_SelectedItemList.Count <= 0)
            {
                UIMgr.instance.ShowToast(m_stringTable.GetString(LocalStringIndex.MG_AOTU_PUTIN_FAILED));
            }

            RefreshList();
            RefreshUpgradeInfo();
            LoadEquilpedMG();
        }

        /// <summary>
        /// 打开魔宠装配面板
        /// </summary>
        /// <param name="go"></param>
        private void OnShowMoChongListPanel(GameObject go)
        {
            string objName = go.name.Substring(10);
            if (String.IsNullOrEmpty(objName))
            {
                m_MoChongList.Show(-1, UIMoHunMoChongList.MoChongListType.ShengJi);
            }
            else
            {
                m_MoChongList.Show(5, UIMoHunMoChongList.MoChongListType.ShengJi);
            }

        }

        /// <summary>
        /// Keeps the items whose itemcolor number is at or below the chosen ItemColor's value, in
        /// input order, so the result holds the chosen quality and every lower-numbered one.
        /// </summary>
        private List<Item> GetContainQualityItems(List<Item> mgList, ItemColor itemQuality)
        {
            List<Item> containQualityItems = new List<Item>();
            for (int i = 0; i < mgList.Count; i++)
            {
                uint iColor = mgList[i].GetAttribute("itemcolor").AttributeValue.AsUInt();
                if (iColor <= (uint)itemQuality)
                {
                    containQualityItems.Add(mgList[i]);
                }
            }
            return containQualityItems;
        }

        /// <summary>
        /// Returns a new list and leaves the input untouched. The result is a copy sorted by
        /// ascending level, with items of mgquality 3 or more removed, along with items whose
        /// mgmonsterhag template has the Boss post.
        /// </summary>
        public List<Item> GetAutoItemList(List<Item> itemSelectList)
        {
            EntityTemplateTable templateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            List<Item> autoList = new List<Item>();
            autoList.AddRange(itemSelectList);


            //按等级排序
            autoList.Sort(ItemComparer);

            //排列
            List<Item> removeBossAutoList = new List<Item>();
            for (int i = 0; i < autoList.Count; i++)
            {
                int nColor = autoList[i].GetAttribute("mgquality").AttributeValue.AsInt();
                if (nColor >= 3)
                {
                    continue;
                }
                string templatename = autoList[i].GetAttribute("mgmonsterhag").AttributeValue.AsString();
                EntityTemplate entityTemplate = templateTable.GetEntityTemplate(templatename);
                if (entityTemplate.m_ePost == MPost.Boss)
                {
                    continue;
                }
                removeBossAutoList.Add(autoList[i]);
            }

            return removeBossAutoList;

        }

        /// <summary>
        /// Orders by level, lower first: a higher level in the first item returns 1, and anything
        /// else returns -1.
        /// </summary>
        private int ItemComparer(Item item1, Item item2)
        {
            //按照等级排序
            int iLevel1 = item1.GetAttribute("level").AttributeValue.AsInt();
            int iLevel2 = item2.GetAttribute("level").AttributeValue.AsInt();

            return iLevel1 > iLevel2 ? 1 : -1;
        }

        //窗口关闭按钮
        public void OnSelectCloseBtnClick(GameObject btn)
        {
            this.CloseSelectWindow();
        }

		//窗口确定按钮
		public void OnSelectConfirmBtnClick( GameObject btn )
        {
            //设置当前装备魔宠
            RefreshList();
            RefreshUpgradeInfo();
            LoadEquilpedMG();
			
			this.CloseSelectWindow();
        }

		//窗口取消按钮
        public void OnSelectCancelBtnClick(GameObject btn)
        {
            this.CloseSelectWindow();
        }
        #endregion

        #region 网络事件响应
        /// <summary>
        /// Runs the reply handling as a coroutine started on GameClient.Instance.
        /// </summary>
        public void OnRetUpgrade(ToggleNetworkEventData eventData)
        {
            GameClient.Instance.StartCoroutine(OnRetUpgradeLater(eventData));
        }

        /// <summary>
        /// Clones the filled slots before anything is cleared, because the copies are made from
        /// m_ItemMapDic, which RefreshList rebuilds. After one frame, it clears the selection and
        /// the picker and redraws with the updated item.
        /// </summary>
        IEnumerator OnRetUpgradeLater(ToggleNetworkEventData eventData)
        {
            ClearCloneShengJIEffectObject();

            CloneShengJiEffectObject();
            GameClient.Instance.StartCoroutine(PlayMGShengJiEffect(m_CloneEffectObjectList));
            GameClient.Instance.StartCoroutine(PlayFlashLightEffect(1.0f));

            SoundManager.instance.PlaySoundEffect("FengMoshuohun");
            yield return null;
            this.m_SelectedItemList.Clear();
            this.ClearSelectWindow();
            RefreshList();
            RefreshEquilpedMG();
            RefreshUpgradeInfo();
        }
        #endregion


        #region 残魄升级特效
        /// <summary>
        /// For each object keyed in m_ItemMapDic, adds a sibling copy with the same local position,
        /// rotation and scale, and records it for PlayMGShengJiEffect.
        /// </summary>
        void CloneShengJiEffectObject()
        {
            for (int i = 0; i < m_CloneEffectObjectList.Count; i++)
            {
                NGUITools.DestroyImmediate(m_CloneEffectObjectList[i]);
            }
            m_CloneEffectObjectList.Clear();

            foreach (var kvp in m_ItemMapDic)
            {
                GameObject go = kvp.Key;

                GameObject cloneGO = NGUITools.AddChild(go.transform.parent.gameObject, go);
                cloneGO.transform.localPosition = go.transform.localPosition;
                cloneGO.transform.localRotation = go.transform.localRotation;
                cloneGO.transform.localScale = go.transform.localScale;


                UIWidget[] widgets = go.transform.GetComponentsInChildren<UIWidget>();
                for (int i = 0; i < widgets.Length; i++)
                {
                    widgets[i].depth += 110;
                }

                m_CloneEffectObjectList.Add(cloneGO);
            }
        }

        /// <summary>
        /// Destroys any remaining copies; entries that Unity has already destroyed compare equal to
        /// null and are skipped.
        /// </summary>
        void ClearCloneShengJIEffectObject()
        {
            for (int i = 0; i < m_CloneEffectObjectList.Count; i++)
            {
                if (m_CloneEffectObjectList[i] != null)
                {
                    NGUITools.DestroyImmediate(m_CloneEffectObjectList[i]);
                }
            }
            m_CloneEffectObjectList.Clear();
        }

        /// <summary>
        /// Waits fTime seconds, then plays the refresh effect on m_ShengJiEffectNode again.
        /// </summary>
        IEnumerator PlayFlashLightEffect(float fTime)
        {
            yield return new WaitForSeconds(fTime);

            m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/ShuaXin_01.zwres", m_ShengJiEffectNode.gameObject, Vector3.one, 4000,true);
        }

        /// <summary>
        /// Sends each copy toward the portrait's world position, 0.01 seconds apart, and logs and
        /// skips copies destroyed in the meantime. The list passed in is m_CloneEffectObjectList
        /// itself, so clearing that list ends the loop early.
        /// </summary>
        IEnumerator PlayMGShengJiEffect(List<GameObject> movedObject)
        {
            for (int i = 0; i < movedObject.Count; i++)
            {
                yield return new WaitForSeconds(0.01f);

                if (movedObject[i] == null)
                {
                    DebugConsole.LogWarning("魔宠升级特效播放出错");
                    continue;
                }

                m_MainMoHun.MoveToAnimation(movedObject[i], this.m_SpritePortrait.transform.parent.position);

            }
        }

        #endregion

        /// <summary>
        /// Compares the updated item's guid with the shown item's; nothing happens while no item is
        /// shown.
        /// </summary>
        private void OnUpdateMgItem(Item upItem, Item oldItem)
        {
            if (m_CurShowItem == null)
                return;

            if (m_CurShowItem.ItemGuid == upItem.ItemGuid)
            {
                uint oldLevel = oldItem.GetAttribute("level").AttributeValue.AsUInt();
                uint newLevel = upItem.GetAttribute("level").AttributeValue.AsUInt();
            }

        }
    }
}
