/*
 * Builds the magic-ghost synthesis page. It groups fragment configurations by quality and lays out
 * one card for each entry of the selected quality, and each card can send a build request. Refresh
 * resets the scroll panel at once, then one frame later rebuilds the quality groups, recreates the
 * cards in four bands, trims which cards are active and updates the per-quality highlight effects.
 * Card buttons, detail areas and effect nodes map back to item IDs through dictionaries that
 * ClearCardList empties together before cards are rebuilt. A build click stores the pressed
 * button, and the later MG_BUILD event uses it to clone that card and start a timed chain of
 * coroutines that ends in another Refresh. The FanPaiEffect classes hold a list of GameObjects and
 * empty Start/Update hooks for subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Depends on m_Panel and m_MainMoHun from MoHunWindowBase: Start, OnShow, SetCardInfo and the
    /// build-effect chain all dereference them, so the base must have them set before Start runs.
    /// </summary>
    public class UIMoHunHeCheng : MoHunWindowBase
    {
        // 存储所有魔魂卡列表信息
        private List<Transform> m_uiMGCardList = new List<Transform>();

        // 存储所有魔魂卡合成按钮和ItemID映射表
        private Dictionary<GameObject, uint> m_BuildButtonMap = new Dictionary<GameObject, uint>();

        // 按照品质来保存一定数目的碎片列表的字典
        // 显示时排序 1-Boss魔宠,且>=合成需要数量 2-非Boss魔宠,且>=合成需要数量
        // 3-Boss魔宠,且<合成需要数量 4-非Boss魔宠,且<合成需要数量
        private Dictionary<uint, List<ItemExchangeInfo>> m_QualityItemMapDic = new Dictionary<uint, List<ItemExchangeInfo>>();

        // UI 碎片品质按钮
        private Dictionary<UIToggle, uint> m_QualityToggleMapDic = new Dictionary<UIToggle, uint>();
        
        // 带规则详细信息按钮的GameObject和Item的映射
        private Dictionary<GameObject, Item> m_XiangXiMap = new Dictionary<GameObject, Item>();

        // 按钮→特效物体映射关系
        private Dictionary<GameObject, GameObject> m_EffectObjectMap = new Dictionary<GameObject, GameObject>();

        // 是否只显示已经被获得的Item
        private bool OnlyIn = true;

        // 魔宠详细数据表
        private MagicGhostTables m_MgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

        // 魔宠管理对象
        private MagicGhostMgr m_mgManager = GameClient.Instance.SelfPlayer.IMagicGhostMgr;

        // 合成界面魔宠信息预设界面
        private UIMoHunXinXi m_XinXiPanel;

        // 魔宠技能显示最大条数
        private int MAX_SKILL_NUM = 3;

        // 物体预设
        private Transform m_TempletObject;

        // 魔宠合成接收信息时记录上次选中对象
        private GameObject m_SelectedObject;

        // 当前场景中显示的魔宠卡数目,根据屏幕Size确定数值
        private int SHOW_CARD_NUM = 2;

        // 刷新特效节点
        private Transform m_ShuaXinEffectNode;

        // 合成特效节点
        private Transform m_BuildEffectNode;

        // 是否正在刷新魔宠卡显示状态
        private bool mUpdateing;

        // 循环光效节点
        private Transform m_LoopEffectNode;

        // 卡牌缩放动画节点
        private Transform m_CardScaleEffectRootNode;

        // 合成特效黑板
        private Transform m_BlackBoard;

        // 合成时五个品质特效
        private Transform[] m_aHeChengToggleEffectNodes = new Transform[5];

        #region 状态保存

        public UIMoHunHeCheng()
        {
        }

        #endregion
        
        // 子类实现
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }

        /// <summary>
        /// Looks up child nodes by fixed path once and caches them; OnShow and the effect
        /// coroutines use these cached references, so Start has to run before OnShow. Renaming a
        /// node in the prefab makes the matching FindChild return null.
        /// </summary>
        public override void Start()
        {
            // 预设需要图集类
            m_TempletObject = m_Panel.transform.FindChild("Panel/GameObject/Sprite_Touxiang_1");
            // The template card stays hidden; AddCardObject clones it and SetCardInfo activates
            // each clone.
            m_TempletObject.gameObject.SetActive(false);

            m_BlackBoard = m_Panel.transform.FindChild("Panel_Bantou/Sprite_Zhedang");

            // 注册碎片品质按钮
            for (uint i = 1; i <= 5; i++)
            {
                // Quality i sits under Label(i+1), so quality 1 is Label2 and quality 5 is Label6.
                Transform tf = m_Panel.transform.FindChild(string.Format("Sprite_Di/Label{0}/Toggle", (i+1)));
                UIEventListener.Get(tf.gameObject).onClick = OnClickedQualityFilter;

                // This toggle-to-quality map is what GetSelectedQualityToggle,
                // ClearDefaultToggleState and ShowRedPoint read back.
                m_QualityToggleMapDic.Add(tf.GetComponent<UIToggle>(), i);
            }

            //注册拖动移动
            UIScrollView view = m_Panel.transform.FindChild("Panel").GetComponent<UIScrollView>();
            // Card visibility is recalculated when a drag ends, and also on each card drag through
            // OnDragPanel.
            view.onDragFinished = UpdateCardShow;

            // 刷新特效初始化
            m_ShuaXinEffectNode = m_Panel.transform.FindChild("Effect_UI_Shuaxin_Root_007");

            // 合成特效节点初始化，NoviceGuidek会控制也所以初始化放在Start
            m_BuildEffectNode = m_Panel.transform.FindChild("Effect_UI_MoChongHeCheng_Root_001");
            m_LoopEffectNode = m_Panel.transform.FindChild("Effect_UI_Shuaxin_Loop_Root_001");
            m_CardScaleEffectRootNode = m_Panel.transform.FindChild("Effect_UI_CardScaleRoot");
            // Hidden until a build plays; PlayLoopEffect shows it once the cloned card has reached
            // the synthesis area.
            m_CardScaleEffectRootNode.gameObject.SetActive(false);

            // 五个魔宠品质Toggle特效预设节点
            for (int i = 0; i != 5; ++i)
            {
                // Node names run from Root_001 to Root_005, and ShowRedPoint addresses them by
                // position 0 to 4.
                m_aHeChengToggleEffectNodes[i] = m_Panel.transform.FindChild("Effect_UI_PinZhiXuanZe_Root_00" + (i + 1));
            }

            //参与特效Camera初始化（指向同一个物体的所有子物体）
            Camera cameraObject = m_Panel.transform.FindChild("Effect_Camera").GetComponent<Camera>();
            // The effect camera renders layers 8 and 24 only; SetCardInfo moves the can-build
            // effect onto layer 24 so this camera draws it.
            cameraObject.cullingMask = 1<<8 | 1<<24;
            RefreshHaveMGFragmentList();
            SetAtlas();
        }

        private void OnClickedQualityFilter(GameObject go)
        {
            #region 检查NoviceGuide,解决小号问题
            
            if (OnlyIn)
            {
                OnlyIn = true;
                // Finishes the current novice-guide step when the guide accepts this button check;
                // the same check also runs in OnShow, after cards are created and on build clicks.
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UITiaoZHanMoHun"))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
            }
            
            #endregion

            // Rebuilds the card list for whichever toggle now reads as selected.
            Refresh();
        }
        
        // 获取当前选中的碎片品质按钮代表的品质
        private uint GetSelectedQualityToggle()
        {
            // Walks the toggles in enumeration order and returns the quality of the first one
            // whose value is true.
            Dictionary<UIToggle, uint>.Enumerator itr = m_QualityToggleMapDic.GetEnumerator();

            while (itr.MoveNext())
            {
                if (itr.Current.Key.value)
                {
                    return itr.Current.Value;
                }
            }

            // With no toggle on, quality 1 is used.
            return 1;
        }

        private void SetAtlas()
        {
        }

        public void SetXinXiPanel(UIMoHunXinXi xinxiPanel)
        {
            m_XinXiPanel = xinxiPanel;
        }

        /// <summary>
        /// Resets the first child of the build and refresh effect nodes, restarts the loop effect
        /// and hides the card-scale root, so a build animation left from an earlier showing is not
        /// visible; then forces a toggle selection and refreshes.
        /// </summary>
        public override void OnShow()
        {
            // 每次界面重新打开特效状态复位
            if(m_BuildEffectNode.childCount > 0)
                m_BuildEffectNode.GetChild(0).gameObject.SetActive(false);
            if(m_ShuaXinEffectNode.childCount > 0)
                m_ShuaXinEffectNode.GetChild(0).gameObject.SetActive(false);
            
            // 播放循环特效
            m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/Effect_UI_ShuaXin_Loop.zwres", m_LoopEffectNode.gameObject, false);
            // The scale root holds the card cloned for a build animation, so hiding it hides any
            // such clone.
            m_CardScaleEffectRootNode.gameObject.SetActive(false);
            
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UITiaoZHanMoHun"))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }

            // 所有按钮复位,暴力方式
            ClearDefaultToggleState();
            // Runs after ClearDefaultToggleState so the rebuild uses the forced toggle.
            Refresh();
        }
        
        // 借用SystemNotifyMag的方式,如果嫌麻烦了,可以直接调用这个方法
        public override void Refresh()
        {
            // The scroll reset happens at once, while the data rebuild waits one frame in
            // RefreshDelay; two calls in one frame start two coroutines, and each rebuilds the
            // cards.
            RefreshItemListPanel();
            GameClient.Instance.StartCoroutine(RefreshDelay());
        }
        //延迟刷新 数据需要更新
        private IEnumerator RefreshDelay()
        {
            // The rebuild below reads bag counts one frame after Refresh was called, not in the
            // same frame.
            yield return null;
            // Order matters: RefreshMGPartInfo fills m_QualityItemMapDic,
            // RefreshMagicGhostCardInfo reads it, and UpdateCardShow then trims the freshly
            // created cards.
            base.Refresh();
            // 刷新碎片列表
            RefreshMGPartInfo();

            // 刷新可以合成的魔宠信息
            RefreshHaveMGFragmentList();
            // Uses the quality of the currently selected toggle, or 1 when none is on.
            RefreshMagicGhostCardInfo(GetSelectedQualityToggle());
            UpdateCardShow();

            //刷新红点数据
            ShowRedPoint();
        }

        // 刷新魔宠面板,将滚动面板置0
        private void RefreshItemListPanel()
        {
            Vector3 lcoalPos = m_Panel.transform.FindChild("Panel").localPosition;
            // Springs the scroll panel back to local zero with strength 65535, so it returns to
            // the first card almost at once.
            SpringPanel.Begin(m_Panel.transform.FindChild("Panel").gameObject, Vector3.zero, 65535);
        }

        // 刷新魔宠列表显示,根据品质来获取数据(问题,碎片个数都够,但能不能合成判断了)
        private void RefreshMagicGhostCardInfo(uint uItemQuality)
        {
            // Destroys the previous cards and empties all card maps before any early return, so a
            // missing quality leaves an empty list.
            ClearCardList();

            // The dictionary only holds qualities that some fragment configuration produced in
            // RefreshMGPartInfo.
            if (!m_QualityItemMapDic.ContainsKey(uItemQuality))
            {
                DebugConsole.LogWarning("根据品质获取魔宠列表出错 ItemQuality:" + uItemQuality);
                return;
            }

            // This is the list stored in the dictionary, and it is reordered in place below, so
            // the stored order becomes the display order.
            List<ItemExchangeInfo> mgList = m_QualityItemMapDic[uItemQuality];
            // Fragment counts for every entry are read from bag page 12.
            KitBagPage mgPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(12u);

            // Four bands in display order: enough fragments and boss, enough and not boss, short
            // and boss, short and not boss. The last two bands split short entries by boss flag.
            List<ItemExchangeInfo> mgHave_Num_Enough_Boss = new List<ItemExchangeInfo>();
            List<ItemExchangeInfo> mgHave_Num_Enough_NotBoss = new List<ItemExchangeInfo>();
            List<ItemExchangeInfo> mgHave_Num_NotEnough = new List<ItemExchangeInfo>();
            List<ItemExchangeInfo> mgNotHave_NotBoss = new List<ItemExchangeInfo>();
             

            // Each entry goes into one band by comparing its current fragment count with the
            // configured consume count. Example: 4 held of 5 needed on a boss goes to the third
            // band; 5 of 5 on a non-boss goes to the second.
            for (int i = 0; i < mgList.Count; i++)
            {
                // 分别求出 当前魔宠碎片的信息

                #region  将根据碎片信息的排序转换为根据魔宠信息进行排序
                // 当前Part数量
                int nCurPartNum = (int)mgPage.GetItemCountByItemId(mgList[i].fragmentConfig.uFragmentID);
                // 需要的Part(碎片)的数量
                int nNeedPartNum = (int)mgList[i].fragmentConfig.uConsumeCount;
                // The boss flag comes from the bebossmagic attribute of the ghost's item template.
                Item mgItemTemple=Singleton<ItemFactory>.Instance.GetItemTemplet(mgList[i].item.ID);
                // 判断是否属于Boss类
                bool isBoss=mgItemTemple.GetAttribute("bebossmagic").AttributeValue.AsBool();

                // 分别求出相关数据,进行分类
                // 碎片数量足够
                if (nCurPartNum >= nNeedPartNum)
                {
                    if (isBoss)
                    {
                        // Contains stops the same entry object from being added twice, and each
                        // band keeps the relative order of the source list.
                        if (!mgHave_Num_Enough_Boss.Contains(mgList[i]))
                            mgHave_Num_Enough_Boss.Add(mgList[i]);
                    }
                    else
                    {
                        if (!mgHave_Num_Enough_NotBoss.Contains(mgList[i]))
                            mgHave_Num_Enough_NotBoss.Add(mgList[i]);
                    }
                }
                // 碎片数量不足
                else
                {
                    if (isBoss)
                    {
                        if (!mgHave_Num_NotEnough.Contains(mgList[i]))
                            mgHave_Num_NotEnough.Add(mgList[i]);
                    }
                    else
                    {
                        if (!mgNotHave_NotBoss.Contains(mgList[i]))
                            mgNotHave_NotBoss.Add(mgList[i]);
                    }
                }
                #endregion
            }

            // Clearing and refilling changes the dictionary's own list, so the banded order stays
            // until RefreshMGPartInfo rebuilds the dictionary.
            mgList.Clear();
            
            for (int i = 0; i < mgHave_Num_Enough_Boss.Count; i++)
            {
                mgList.Add(mgHave_Num_Enough_Boss[i]);
            }
            for (int i = 0; i < mgHave_Num_Enough_NotBoss.Count; i++)
            {
                mgList.Add(mgHave_Num_Enough_NotBoss[i]);
            }
            for (int i = 0; i < mgHave_Num_NotEnough.Count; i++)
            {
                mgList.Add(mgHave_Num_NotEnough[i]);
            }

            for (int i = 0; i < mgNotHave_NotBoss.Count; i++)
            {
                mgList.Add(mgNotHave_NotBoss[i]);
            }
            // 为了方便排序以及显示视图简单，这里采用代码添加的方式
            int nIndex = 1;
            // Cards are numbered from 1 to match AddCardObject's offset formula, and fragment
            // counts are read again here for display.
            for (int i = 0; i < mgList.Count; i++)
            {
                Transform kapai = AddCardObject(nIndex++);
                uint mgFragmentItemID = mgList[i].fragmentConfig.uFragmentID;
                int nCurPartNum = (int)mgPage.GetItemCountByItemId(mgList[i].fragmentConfig.uFragmentID);
                uint mgItemID = mgList[i].item.ID;
                int nNeedPartNum = (int) mgList[i].fragmentConfig.uConsumeCount;

                SetCardInfo(kapai, mgItemID, mgFragmentItemID, nCurPartNum, nNeedPartNum);
            }

            // Gives the novice guide the Button sibling of whichever detail area the map
            // enumerates first; with no cards the loop body does not run and the guide keeps its
            // previous reference.
            Dictionary<GameObject, Item>.Enumerator itr = m_XiangXiMap.GetEnumerator();
            while (itr.MoveNext())
            {
                Singleton<ZwNoviceGuideMng>.Instance.m_kFirstMGGameObject = itr.Current.Key.transform.parent.FindChild("Button").gameObject;
                break;
            }

            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UITiaoZHanMoHun"))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
        }

        // 比较当前两个Item信息
        private int SortQualityItem(ItemExchangeInfo itemInfo_1, ItemExchangeInfo itemInfo_2)
        {
            // Compares two entries by whether each has enough fragments and whether each is a
            // boss.
            KitBagPage mgPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(12u);
            int nCurPartNum_1 = (int)mgPage.GetItemCountByItemId(itemInfo_1.fragmentConfig.uFragmentID);
            uint mgItemID_1 = itemInfo_1.item.ID;
            int nNeedPartNum_1 = (int)itemInfo_1.fragmentConfig.uConsumeCount;
            bool bMGBoss_1 = Singleton<ItemFactory>.Instance.GetItemTemplet(mgItemID_1).GetAttribute("bebossmagic").AttributeValue.AsBool();
            bool bMGHave_1 = (nCurPartNum_1 >= nNeedPartNum_1) ? true : false;

            int nCurPartNum_2 = (int)mgPage.GetItemCountByItemId(itemInfo_2.fragmentConfig.uFragmentID);
            uint mgItemID_2 = itemInfo_2.item.ID;
            int nNeedPartNum_2 = (int)itemInfo_2.fragmentConfig.uConsumeCount;
            bool bMGBoss_2 = Singleton<ItemFactory>.Instance.GetItemTemplet(mgItemID_2).GetAttribute("bebossmagic").AttributeValue.AsBool();
            bool bMGHave_2 = (nCurPartNum_2 >= nNeedPartNum_2) ? true : false;

            // Starts at -1 and becomes 1 only when both have enough and only the first is a boss,
            // when only the first has enough, or when neither has enough and only the first is a
            // boss. Example: first 6/5 non-boss and second 2/5 boss gives 1; equal entries give
            // -1, so 0 is not returned.
            int nResult = -1;

            if (bMGHave_1 && bMGHave_2)
            {
                // 如果双方都拥有魔宠但,仅有一方为Boss魔宠则Boss魔宠在前
                if (bMGBoss_1 && !bMGBoss_2)
                    nResult = 1;
            }
            else if (bMGHave_1 && !bMGHave_2)
            {
                nResult = 1;
            }
            else if (!bMGHave_1 && !bMGHave_2)
            {
                if (bMGBoss_1 && !bMGBoss_2)
                    nResult = 1;
            }

            return nResult;
        }
        
        // 检查当前是否显示的卡牌不在屏幕范围内,关闭相应物体的显示
        private void UpdateCardShow()
        {
            // 当前界面还在刷新中则打断显示
            if (mUpdateing)
                return;
            
            // mUpdateing blocks a nested call while this pass runs and is reset at the end.
            mUpdateing = true;

             UIPanel scrollPanel = m_Panel.transform.FindChild("Panel").GetComponent<UIPanel>();
            int nStartIndex = 0;
            int nEndIndex = 0;
            // Ends as the index of the last card IsVisible accepted, because each visible card
            // overwrites it; int.MaxValue means none was visible.
            int nFirstVisiableCardIndex = int.MaxValue;

            // First pass: each card is active only if the panel reports its world position as
            // visible.
            for (int i = 0; i < m_uiMGCardList.Count; i++)
            {
                // 判断当前物体是否在显示范围
                bool bVisible = scrollPanel.IsVisible(m_uiMGCardList[i].position);
                // 关闭当前物体的显示
                m_uiMGCardList[i].gameObject.SetActive(bVisible);
                if (bVisible)
                {
                    nFirstVisiableCardIndex = i;
                }
            }

            // 挑选当前可视范围内卡牌进行显示,这个做法会产生滚动过程中卡牌边缘的显示问题,上下显示两张卡牌依赖于可视范围内的卡牌
            if (nFirstVisiableCardIndex != int.MaxValue)
            {
                // Second pass re-enables a window from (last visible - SHOW_CARD_NUM - 4), clamped
                // to 0, up to (last visible + SHOW_CARD_NUM), clamped to the card count,
                // exclusive. Example: with SHOW_CARD_NUM 2, last visible 10 and 12 cards, cards 4
                // to 11 are active; with last visible 3, cards 0 to 4.
                nStartIndex = nFirstVisiableCardIndex - (SHOW_CARD_NUM + 4) > 0 ? (nFirstVisiableCardIndex - (SHOW_CARD_NUM + 4)) : 0;
                nEndIndex = nFirstVisiableCardIndex + SHOW_CARD_NUM > m_uiMGCardList.Count ?
                     m_uiMGCardList.Count : (nFirstVisiableCardIndex + SHOW_CARD_NUM);

                for (int i = nStartIndex; i < nEndIndex; i++)
                {
                    m_uiMGCardList[i].gameObject.SetActive(true);
                }
            }

            // Reset here lets the next drag or refresh run a new pass.
            mUpdateing = false;
        }

        // 滚动面板进行滚动时触发
        private void OnDragPanel(GameObject go, Vector2 delta)
        {
            // Registered on each card's onDrag in AddCardObject, so visibility is rechecked on
            // every drag step as well as at drag end.
            UpdateCardShow();
        }

        // 刷新当前魔宠碎片信息
        private void RefreshMGPartInfo()
        {
            // Rebuilt from the fragment table on every refresh, which discards the banded order
            // RefreshMagicGhostCardInfo wrote into these lists.
            m_QualityItemMapDic.Clear();

            Dictionary<uint, MGFragmentConfig>.Enumerator itr = m_MgTables.MGFragmentConfigDic.GetEnumerator();
            int n = m_MgTables.MGFragmentConfigDic.Count;
            while (itr.MoveNext())
            {
                ItemExchangeInfo exchangeInfo = new ItemExchangeInfo();

                // The table key is used as an item ID: a new item is created from it, and its
                // mgquality attribute picks the group. That item's ID later selects the card's
                // template and the build request.
                Item item = Singleton<ItemFactory>.Instance.CreateItem(itr.Current.Key);
                uint uItemQuality = item.GetAttribute("mgquality").AttributeValue.AsUInt();

                exchangeInfo.uItemQuality = uItemQuality;
                exchangeInfo.item = item;
                exchangeInfo.fragmentConfig = itr.Current.Value;

                if (!m_QualityItemMapDic.ContainsKey(uItemQuality))
                {
                    m_QualityItemMapDic.Add(uItemQuality, new List<ItemExchangeInfo>());
                }

                // Entries keep the fragment table's enumeration order within each quality until
                // they are banded.
                m_QualityItemMapDic[uItemQuality].Add(exchangeInfo);
            }
        }

        // 无息程序自动选中第一个Toggle,显示会出问题需要暴力的手段,UNITY3D代码有风险啊
        private void ClearDefaultToggleState()
        {
            // Sets the first toggle in enumeration order to true and stops, then hides the Sprite
            // child beside every toggle.
            Dictionary<UIToggle, uint>.Enumerator itr = m_QualityToggleMapDic.GetEnumerator();
            while (itr.MoveNext())
            {
                itr.Current.Key.value = true;
                break;
            }

            itr = m_QualityToggleMapDic.GetEnumerator();
            while (itr.MoveNext())
            {
                // Toggles without a Sprite sibling are skipped.
                Transform tf = itr.Current.Key.transform.parent.FindChild("Sprite");
                if (tf != null)
                {
                    tf.gameObject.SetActive(false);
                }
            }
        }

        // 重置魔宠镶嵌预设列表
        private void ClearCardList()
        {
            // 释放资源
            for (int i = 0; i < m_uiMGCardList.Count; i++)
            {
                // Unity's Object.Destroy takes effect at the end of the frame, so the old objects
                // still exist briefly, but the list and maps are emptied now.
                UnityEngine.Object.Destroy(m_uiMGCardList[i].gameObject);
            }
            // All four collections are cleared together because the maps are keyed by children of
            // the cards just destroyed.
            m_uiMGCardList.Clear();
            m_BuildButtonMap.Clear();
            m_EffectObjectMap.Clear();
            m_XiangXiMap.Clear();
        }

        private Transform AddCardObject(int nIndex)
        {
            // Clones the hidden template under its own parent, so the clone sits in the same
            // scroll content.
            GameObject go = (NGUITools.AddChild(m_TempletObject.parent.gameObject, m_TempletObject.gameObject));
            go.name = string.Format("ItemList_{0}", nIndex);

            Vector3 oriVector3 = m_TempletObject.localPosition;
            // Cards are laid out horizontally 310 units apart from the template's position: card 1
            // at the template x, card 3 at template x + 620.
            go.transform.localPosition = new Vector3(oriVector3.x + (nIndex - 1) * 310, oriVector3.y, oriVector3.z);
            
            m_uiMGCardList.Add(go.transform);

            // Dragging a card also rechecks visibility.
            UIEventListener.Get(go).onDrag = OnDragPanel;

            return go.transform;
        }

        // 设置当前卡片的相应信息
        private void SetCardInfo(Transform kapai, uint uMGItemId,
            uint uPartItemId, int nCurPartNum, int nNeedPartNum)
        {
            // 通过模板获取魔宠信息
            Item magicGhost = Singleton<ItemFactory>.Instance.GetItemTemplet(uMGItemId);
            // The fragment template may be null; that is checked further down, after the ghost's
            // own fields are filled.
            Item mgPart = Singleton<ItemFactory>.Instance.GetItemTemplet(uPartItemId);

            // 装备详情页
            Transform detialTf = kapai.FindChild("GameObject1");
            UILabel mgName = detialTf.FindChild("Label_Name").GetComponent<UILabel>();  // 名称
            UILabel mgLv = detialTf.FindChild("Label_Lv").GetComponent<UILabel>();      // 等级
            UISprite mgQualitySp = detialTf.FindChild("Sprite_Dengjidi").GetComponent<UISprite>();
            UISprite mgIcon = detialTf.FindChild("Sprite_Touxiang").GetComponent<UISprite>();   // Icon Adress
            UISprite iconQ = detialTf.FindChild("Sprite_Ditiao").GetComponent<UISprite>();
            UISprite background = detialTf.FindChild("Sprite_Beijing").GetComponent<UISprite>();
            UISprite kuang = detialTf.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            UISprite bosskuan = detialTf.FindChild("Sprite_Boss").GetComponent<UISprite>();

            // 设置卡牌背景
            UISprite btnBg = kapai.FindChild("Button/Background").GetComponent<UISprite>();
            // The button background and the card sprite get the same card art from the ghost
            // template.
            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIcon(btnBg, magicGhost);
            
            UISprite m = kapai.FindChild("Sprite").GetComponent<UISprite>();
            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIcon(m, magicGhost);
            
            kapai.gameObject.SetActive(true);

            UIAtlas mgAtlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);

            // The quality, strip, background and boss sprites share the card atlas; the icon and
            // frame are set by SetMGCardIconAndQualityBox instead.
            mgQualitySp.atlas = iconQ.atlas = background.atlas = bosskuan.atlas = mgAtlas;

            string mgNameString = magicGhost.GetAttribute("name").AttributeValue.AsString();
            string lvString = magicGhost.GetAttribute("level").AttributeValue.AsString();
            bool bIsBobBoss = magicGhost.GetAttribute("bebossmagic").AttributeValue.AsBool();
            
            string mgSkillName = string.Empty;
            float fSkillChangeRate = 0;
            string mgSkillAttribite = string.Empty;
            List<MGSkillData> listMGSkill = m_MgTables.GetSkillData(magicGhost.ID);

            // 设置魔宠图标,品质表
            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(mgIcon, kuang, magicGhost);
            // Only the first attribute that GetMGSpecility yields is shown; with none, the
            // attribute name stays empty and the rate 0.
            foreach (KeyValuePair<string, float> kv in GetMGSpecility(magicGhost))
            {
                mgSkillAttribite = kv.Key;
                fSkillChangeRate = kv.Value;
                break;
            }
            // The first skill in the table's list names the card; a null or empty list leaves the
            // label empty.
            if (listMGSkill != null && listMGSkill.Count > 0)
                mgSkillName = listMGSkill[0].Name;

            mgName.text = mgNameString;
            mgLv.text = lvString;
            bosskuan.gameObject.SetActive(bIsBobBoss);
            detialTf.gameObject.SetActive(true);

            // 特殊属性
            UILabel roleName = kapai.FindChild("Label").GetComponent<UILabel>();
            UILabel mgRoleName = kapai.FindChild("Sprite_Di/Label").GetComponent<UILabel>();
            roleName.text = mgSkillName;
            // Grey attribute name, then an orange percentage with one decimal: a rate of 12.34
            // shows as +12.3%.
            mgRoleName.text = string.Format("{0}{1}[-] {2}+{3:F1}%[-]", LabelColorType.GREY, mgSkillAttribite, LabelColorType.ORANGE, fSkillChangeRate);

            // 合成部分
            UISprite mgPartSp = kapai.FindChild("Sprite_Kuang/Sprite_Tu").GetComponent<UISprite>();
            UILabel mgPartLabel = kapai.FindChild("Sprite_Kuang/Label").GetComponent<UILabel>();
            mgPartSp.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.ZhuangbeiAtlas);
            // On a missing fragment template or a missing ico attribute the method returns here,
            // so that card gets no fragment count, no build or detail click handler and no entry
            // in the button maps.
            if (mgPart == null)
            {
                DebugConsole.LogWarning("获取魔宠碎片模板出错ID:" + uPartItemId);
                return;
            }
            DynamicAttribute dyAtt = mgPart.GetAttribute("ico");
            if (dyAtt == null)
            {
                DebugConsole.LogWarning("获取魔宠碎片ico出错ID:" + uPartItemId);
                return;
            }
            mgPartSp.spriteName = mgPart.GetAttribute("ico").AttributeValue.AsString();
            // Counts below the requirement show red, otherwise white: 3 of 5 shows a red 3/5, and
            // 5 of 5 a white 5/5.
            string sColorFlag = nCurPartNum < nNeedPartNum ? LabelColorType.RED : LabelColorType.WHITE;
            mgPartLabel.text = string.Format("{0}{1}/{2}[-]", sColorFlag, nCurPartNum, nNeedPartNum);

            // 魔宠合成按钮
            GameObject obj = kapai.FindChild("Button").gameObject;
            GameObject objEffect = kapai.FindChild("GameObject1").gameObject;
            UIEventListener.Get(obj).onClick = OnClickedBuildMagicGhost;
            // Dictionary.Add throws on a duplicate key, and each card is a fresh clone, so its
            // Button is new. The effect map stores the GameObject1 detail node, which
            // ProcessCareEvent clones for the build animation.
            m_BuildButtonMap.Add(obj, uMGItemId);
            m_EffectObjectMap.Add(obj, objEffect);

            if (!m_XiangXiMap.ContainsKey(detialTf.gameObject))
            {
                m_XiangXiMap.Add(detialTf.gameObject, magicGhost);
            }
            else
            {
                DebugConsole.LogWarning("添加魔宠详细按钮出错ID:" + magicGhost.ID);
            }

            // 魔宠详细信息按钮
            UIEventListener.Get(detialTf.gameObject).onClick = OnShowMoHunXinXiPanel;

            // 如果当前魔宠可以合成则播放可合成特效
            Transform canHeCheng = kapai.transform.FindChild("Effect_UI_HeChengSuiPian_Root_001");
            // When enough fragments are held, the can-build effect is played and put on layer 24,
            // which the effect camera renders. Otherwise PlayEffect is called with false, and only
            // if the node already has children from an earlier play.
            if (nCurPartNum >= nNeedPartNum)
            {
                m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/Effect_UI_HeChengSuiPian_001.zwres", canHeCheng.gameObject, (go) =>
                {
                    NGUITools.SetLayer(go, 24);
                }, true);
            }
            else
            {
                if (canHeCheng.childCount > 0)
                {
                    m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/Effect_UI_HeChengSuiPian_001.zwres", canHeCheng.gameObject, false);
                }
            }
        }

        // 玩家点击魔宠碎片详细信息显示
        private void OnShowMoHunXinXiPanel(GameObject go)
        {
            // go is the detail node registered in SetCardInfo; the info panel must have been
            // supplied through SetXinXiPanel before a click.
            if (m_XiangXiMap.ContainsKey(go))
            {
                m_XinXiPanel.Show(m_XiangXiMap[go]);
            }
            else
            {
                DebugConsole.LogWarning("打开魔宠详细信息失败");
            }
        }

        // 获取当前魔宠的属性
        private Dictionary<string, float> GetMGSpecility(Item mgItem)
        {
            // Checks MGSkillProperty values 0 to 15 in order, adds the table's display name for
            // each one the item has an attribute for, and stops after MAX_SKILL_NUM (3) entries.
            // Example: attributes at values 2, 5, 9 and 11 give three entries, and 11 is never
            // read.
            Dictionary<string, float> skillMap = new Dictionary<string, float>();
            for (int i = 0; i < 16; i++)
            {
                MGSkillProperty mgSkillPro = (MGSkillProperty) i;

                DynamicAttribute dyAttribute = mgItem.GetAttribute(mgSkillPro.ToString());
                if (dyAttribute != null)
                {
                    string sSkillProperyName = m_MgTables.GetAttributeName(mgSkillPro);
                    float fPropertyValueChange = dyAttribute.AttributeValue.AsFloat();

                    skillMap.Add(sSkillProperyName, fPropertyValueChange);
                }

                if (skillMap.Count >= MAX_SKILL_NUM)
                    break;
            }

            return skillMap;
        }

        // 玩家点击魔宠合成按钮
        private void OnClickedBuildMagicGhost(GameObject go)
        {
            // The button-to-ID map was filled in SetCardInfo, and clicks on anything not in it
            // only log a warning.
            if (m_BuildButtonMap.ContainsKey(go))
            {
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UITiaoZHanMoHun"))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }

                // 发送魔宠合成消息
                m_mgManager.BuildMG(m_BuildButtonMap[go]);
                // The later MG_BUILD event reads this to find the card to animate; a card rebuild
                // before the event arrives removes the button from the map.
                m_SelectedObject = go;
            }
            else
            {
                DebugConsole.LogWarning("未找到合成按钮对应的ItemID");
            }
        }

        // 刷新魔宠碎片列表信息
        private void RefreshHaveMGFragmentList()
        {
        }

        // 碎片合成魔宠时播放特效
        private void PlayBuildEffect(Transform cardNode)
        {
            // Shows the blackboard cover, sets the loop template's render queue to 4050 and clones
            // it under the card as LoopEffect; PlayLoopEffect and StopLoopEffect find it by that
            // name.
            m_BlackBoard.gameObject.SetActive(true);
            SetUIRenderQueue(m_LoopEffectNode, 4050);
            GameObject loopObject = NGUITools.AddChild(cardNode.gameObject, m_LoopEffectNode.gameObject);
            loopObject.name = "LoopEffect";
            loopObject.transform.localScale = Vector3.one;
            loopObject.transform.localPosition = new Vector3(247, -70, 0);

            // Timing comes from the base page: loop effect at HechengLoopStartTime, loop stop at
            // HechengLoopStopTime, build effect at once, move toward the second page toggle at
            // HechengMoveStartTime, and Refresh with cover removal at HechengCardStopTime. The
            // coroutines run on GameClient, not on this page.
            cardNode.gameObject.SetActive(true);

            //播放循环动画
            GameClient.Instance.StartCoroutine(PlayLoopEffect(m_MainMoHun.HechengLoopStartTime, cardNode));
            GameClient.Instance.StartCoroutine(StopLoopEffect(m_MainMoHun.HechengLoopStopTime, cardNode));

            // 播放合成组件合成动画
            GameClient.Instance.StartCoroutine(PlayHeChengEffect(0));


            // After HechengCardStopTime this rebuilds the page and hides the blackboard cover.
            GameClient.Instance.StartCoroutine(DestroyObjectDelay(m_MainMoHun.HechengCardStopTime, cardNode.gameObject));
            // 预设的目标坐标
            Transform targetPos = m_MainMoHun.GetYeQianToggle(2);
            GameClient.Instance.StartCoroutine(m_MainMoHun.PlayMoveEffect(m_MainMoHun.HechengMoveStartTime,
                cardNode.gameObject, targetPos.position));
        }

        // 播放刷新特效
        private IEnumerator PlayShuaXinEffect(float fWaitTime, Transform cardNode)
        {
            yield return new WaitForSeconds(fWaitTime);

            m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/ShuaXin_01.zwres", cardNode.FindChild("ShuaxinEffect").gameObject, true);
        }

        // 播放合成刷新特效
        private IEnumerator PlayHeChengEffect(float fWaitTime)
        {
            yield return new WaitForSeconds(fWaitTime);

            // Plays the synthesis effect under the cached build node, whose first child OnShow
            // deactivates on each showing.
            m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/Effect_UI_MoChongHeCheng_001.zwres", m_BuildEffectNode.gameObject, Vector3.one, 4000, true);
        }

        // 播放循环特效
        private IEnumerator PlayLoopEffect(float fWaitTime, Transform cardNode)
        {
            yield return new WaitForSeconds(fWaitTime);

            // After the start delay the loop effect plays on the cloned LoopEffect node.
            m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/Effect_UI_ShuaXin_Loop.zwres", cardNode.FindChild("LoopEffect").gameObject, Vector3.one, 5100, true);

            // 等待卡牌到合成组件的时间结束后,播放卡牌缩放动画
            yield return new WaitForSeconds(m_MainMoHun.HechengCardStartTime);

            // The card-scale root holds the card cloned in ProcessCareEvent, so showing it makes
            // the animated card visible after a further HechengCardStartTime.
            m_CardScaleEffectRootNode.gameObject.SetActive(true);
        }

        // 等待魔宠移动特效播放完成后停止循环特效
        private IEnumerator StopLoopEffect(float fWaitTime, Transform cardNode)
        {
            yield return new WaitForSeconds(fWaitTime);

            // Looks the child up by name and skips it when absent; the effect is hidden, not
            // destroyed.
            if (cardNode.FindChild("LoopEffect") != null)
                cardNode.FindChild("LoopEffect").gameObject.SetActive(false);
        }

        // 延迟刷新界面并关闭黑板
        private IEnumerator DestroyObjectDelay(float fWaitTime, GameObject go)
        {
            yield return new WaitForSeconds(fWaitTime);
            Refresh();
            m_BlackBoard.gameObject.SetActive(false);
        }

        // 设置UI渲染队列
        private void SetUIRenderQueue(Transform tfObj, int nRenderQ)
        {
            // Without children there is nothing to update; otherwise every UIRenderQueue in the
            // subtree, inactive ones included, gets the same queue.
            if (tfObj.childCount <= 0)
                return;
            
            UIRenderQueue[] desiredRenderQueues = tfObj.GetComponentsInChildren<UIRenderQueue>(true);

            // 编辑UI渲染队列
            for (int i = 0; i < desiredRenderQueues.Length; ++i)
            {
                desiredRenderQueues[i].renderQueue = nRenderQ;
            }
        }

        // 显示红点(魔魂那) 如果玩家(某一品质)的魔宠卡片可以合成,则在品质按钮上面添加红点
        private void ShowRedPoint()
        {
            // Maps each item color to true when at least one fragment item of that color in bag
            // page 12 has enough pieces to build.
            Dictionary<uint, bool> redpointList = new Dictionary<uint, bool>();
            List<uint> MGList = new List<uint>();



            KitBagPage mgPage =
                GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(12u);

            if (mgPage != null)
            {
                List<Item> mgPageItems = mgPage.GetPageItems();

                for (int i = 0; i < mgPageItems.Count; i++)
                {
                    uint dwItemType =
                        mgPageItems[i].GetAttribute("itemtype").AttributeValue.AsUInt();

                    // Only items with itemtype 18 count, and each item ID is checked once even if
                    // it fills several bag slots, using the per-ID total from
                    // GetItemCountByItemId.
                    if (dwItemType == 18u)
                    {
                        if (MGList.Contains(mgPageItems[i].ID))
                        {
                            continue;
                        }

                        MGList.Add(mgPageItems[i].ID);

                        uint haveFragmentNum = mgPage.GetItemCountByItemId(mgPageItems[i].ID);
                        // The consume count comes from the fragment table, looked up by the
                        // fragment item's ID.
                        uint needFragmentNum = m_MgTables.GetMGFragmentTable(mgPageItems[i].ID).uConsumeCount;
                        uint mgItemQuality =
                            mgPageItems[i].GetAttribute("itemcolor").AttributeValue.AsUInt();

                        // A color is entered as false once any fragment of it is seen, and one
                        // buildable fragment sets it to true.
                        if (!redpointList.ContainsKey(mgItemQuality))
                        {
                            redpointList.Add(mgItemQuality, false);
                        }

                        // 如果当前物品可以被合成，则标为true
                        if (haveFragmentNum >= needFragmentNum)
                        {
                            redpointList[mgItemQuality] = true;
                        }
                    }
                }
            }

            // The highlight node is picked by enumeration position, not by quality value: the
            // first toggle enumerated drives node 0. A quality with no fragments in the bag passes
            // false.
            Dictionary<UIToggle, uint>.Enumerator itr = m_QualityToggleMapDic.GetEnumerator();
            int nIndex = 0;

            while (itr.MoveNext())
            {
                uint qualityColorId = itr.Current.Value;
                bool bRedPoint = false;
                if (redpointList.ContainsKey(qualityColorId))
                {
                    bRedPoint = redpointList[qualityColorId];
                }

                m_MainMoHun.PlayEffect("Effects/UI/UIFengmo/Effect_UI_PinZhiXuanZe_001.zwres", m_aHeChengToggleEffectNodes[nIndex++].gameObject, bRedPoint);
            }
        }

        #region Netwrok
        /// <summary>
        /// Only MG_REFRESH and MG_BUILD are handled, and other events are ignored. MG_REFRESH
        /// refreshes at once, while MG_BUILD leaves the refresh to the end of the build animation.
        /// </summary>
        public override void ProcessCareEvent(MGNetEventID networkEventID, ToggleNetworkEventData eventData)
        {
            switch (networkEventID)
            {
                case MGNetEventID.MG_REFRESH:
                case MGNetEventID.MG_BUILD:

                    // On MG_BUILD, the card whose Build button was last clicked is cloned into the
                    // card-scale root, which stays hidden until PlayLoopEffect shows it; if the
                    // stored button is no longer in the map, nothing plays.
                    if (networkEventID == MGNetEventID.MG_BUILD)
                    {
                        // 消息转存以防被修改
                        if (m_BuildButtonMap.ContainsKey(m_SelectedObject))
                        {
                            // 转存卡片动画特效节点到当前节点下,动画结束后再删掉目标节点下的所有物体
                            Transform cardNode = m_EffectObjectMap[m_SelectedObject].transform;
                            GameObject obj = NGUITools.AddChild(m_CardScaleEffectRootNode.gameObject, cardNode.gameObject);
                            m_CardScaleEffectRootNode.gameObject.SetActive(false);
                            // The clone, not the card in the list, is animated, so a Refresh that
                            // destroys list cards leaves the animation running.
                            PlayBuildEffect(obj.transform);
                        }
                    }
                    else
                    {
                        // MG_REFRESH triggers the same immediate scroll reset and
                        // one-frame-delayed rebuild as any other Refresh.
                        Refresh();
                    }
                    break;
            }
        }


        #endregion


        /// <summary>
        /// Ties a fragment configuration to the item created from its table key and to the quality
        /// read from that item; RefreshMGPartInfo builds one per table entry.
        /// </summary>
        private sealed class ItemExchangeInfo
        {
            public uint uItemQuality;
            public Item item;
            public MGFragmentConfig fragmentConfig;
        }
    }

    /// <summary>
    /// Base for card-flip effects: holds a list of GameObjects and two time fields, with empty
    /// Start and Update methods for subclasses to override.
    /// </summary>
    public class FanPaiEffect
    {
        // 集合由于需要根据帧数进行消耗,所以资源以链表形式存储
        protected List<GameObject> m_listRes;

        // 当前特效播放时间
        protected float m_fPlayTime;

        // 当前播放Shader动画最长时间
        protected float m_fPlayMaxTime;

        public FanPaiEffect()
        {
            m_listRes = new List<GameObject>();
        }

        // 子类实现入口
        public virtual void Start()
        {
        }

        // 子类实现入口
        public virtual void Update()
        {
        }

        /// <summary>
        /// Appends one object; the list accepts duplicates and keeps insertion order.
        /// </summary>
        public void AddRes(GameObject go)
        {
            m_listRes.Add(go);
        }

        public void AddRes(List<GameObject> goList)
        {
            m_listRes.AddRange(goList);
        }

        /// <summary>
        /// Only empties the list; the objects themselves are not destroyed.
        /// </summary>
        public void ClearRes()
        {
            m_listRes.Clear();
        }
    }

    // 卡牌翻转特效
    public class FanPaiRotationEffect : FanPaiEffect
    {
        public FanPaiRotationEffect()
        {
        }

        /// <summary>
        /// Both overrides in this class are empty, and Update only forwards to the empty base
        /// method.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        public override void Start()
        {
        }
    }

    // 卡牌移动特效
    public class FanPaiMoveEffect : FanPaiEffect
    {
        public FanPaiMoveEffect()
        {
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Start()
        {
        }
    }
}
