/*
 * Shows the player's magic-pet cards as a paged grid of six slots per page and lets the player act
 * on one card through a shared tips panel. Show records the clicked cell index, which chooses
 * boss-only, non-boss-only or unfiltered lists, and the list type, which chooses what the tips
 * panel's two buttons do. Refresh waits one frame, merges the items of bag pages 8 and 3, grows or
 * shrinks a stack of cloned page objects to fit them, renumbers and lays out the pages, then fills
 * the slots in order. Each filled card is renamed to its item GUID, which is how OnClickCard later
 * finds the item. Start must run before any refresh because it collects the first page, its six
 * slots and the arrow buttons.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;

namespace AssemblyCSharp
{

    /// <summary>
    /// 魔宠卡牌列表
    /// <para>魔宠的装备列表、升级、品质</para>
    /// </summary>
    public class UIMoHunMoChongList : MoHunWindowBase
    {
        /// <summary>
        /// Set by Show; picks the tips-panel callbacks there and the rule in
        /// UpdateEquipedButtonState. BeiBao has no case in either place, so Show leaves the
        /// callbacks as they were and the put-on button check returns true.
        /// </summary>
        public enum MoChongListType
        {
            ZhuangBei = 0,
            ShengJi = 1,
            PinZhi = 2,
            BeiBao = 3
        }

        /// <summary>
        /// Show casts the raw cell index to this type. NonBoss4 is 4, so Any is 5; GetAllMagicGhost
        /// returns every item unfiltered only when the index equals 5.
        /// </summary>
        public enum MGBossType
        {
            Boss = -1,

            NonBoss1 = 1,
            NonBoss2,
            NonBoss3,
            NonBoss4,
            Any
        }

        /// <summary>
        /// The item behind the last clicked card; each delayed refresh sets it back to null.
        /// </summary>
        private Item m_SelectedItem;
        /// <summary>
        /// The raw cell index given to Show; it drives the boss filter and is sent as the slot
        /// number when equipping a non-boss pet.
        /// </summary>
        private int m_SelectedCellIndex;
        private MGBossType m_CurMGBossType;

        private Transform m_ButtonLeft;
        private Transform m_ButtonRight;
        private Transform m_YeQianBottomTemplate;
        /// <summary>
        /// Page objects of the card grid. The page found in Start sits at the bottom; clones are
        /// pushed on top, and enumeration runs from the newest clone down to it.
        /// </summary>
        private Stack<Transform> m_MgCardStack = new Stack<Transform>();
        /// <summary>
        /// Card transforms of all pages, page by page, so slot k shows the k-th filtered item.
        /// Entries are removed from the end, which assumes the top page's cards are the last
        /// entries.
        /// </summary>
        private List<Transform> m_uiMGCardList = new List<Transform>();
        private UICenterOnChild m_CenterPage;

        private MoChongListType m_MoChongListType;
        private StringTable m_StringTable;
        private MoChongListType m_CurMCListType;


        #region 界面控制
        // 父类 重写Init，继承于父类
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }

        // 父类 重写Start，继承于父类
        public override void Start()
        {
            Transform m_ButtonClose = m_Panel.transform.FindChild("Button_Guanbi");
            Transform m_KitBagContent = m_Panel.transform.FindChild("Panel_Kapai/GameObject/GameObject1");

            m_ButtonLeft = m_Panel.transform.FindChild("Button_Zuo");
            m_ButtonRight = m_Panel.transform.FindChild("Button_You");
            m_CenterPage = m_Panel.transform.FindChild("Panel_Kapai/GameObject").GetComponent<UICenterOnChild>();
            m_YeQianBottomTemplate = m_Panel.transform.FindChild("Panel_Dou/Toggle1");
            // Hidden template for the bottom page tabs; RefreshBagBean clones it, and
            // DestroyNewObj removes those clones.
            m_YeQianBottomTemplate.gameObject.SetActive(false);

            // The scene page is pushed first, so it is never popped: DeleteCardBagObject only runs
            // while at least one item remains, and then at least one page is needed.
            m_MgCardStack.Push(m_KitBagContent);
            // The first page's six slots, found by path GameObject_1..GameObject_6 then kapai.
            for (int index = 0; index < 6; ++index)
            {
                Transform cardKapai = m_KitBagContent.FindChild(string.Format("GameObject_{0}/kapai", index + 1));
                m_uiMGCardList.Add(cardKapai);
            }

            // 关闭按钮
            UIEventListener.Get(m_ButtonClose.gameObject).onClick = (go) =>
            {
                this.m_Panel.gameObject.SetActive(false);
            };

            UIEventListener.Get(m_ButtonLeft.gameObject).onClick = OnClickChangePage;
            UIEventListener.Get(m_ButtonRight.gameObject).onClick = OnClickChangePage;
            // When the spring centering finishes, the arrow buttons and the selected tab are
            // re-evaluated for the new page.
            m_CenterPage.onFinished = new SpringPanel.OnFinished(this.RefreshChangeButtonState);

            m_SelectedItem = null;
            m_SelectedCellIndex = 0;
            m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
        }

        // 父类 重写Update，继承于父类
        public override void Update()
        {
        }

        // 父类 重写OnShow，继承于父类
        public override void OnShow()
        {
            // Stack.ToArray lists the top first, so the last element is the scene page, which
            // RefreshMagicGhostBag names GameObject_1; showing the window therefore recenters on
            // the first page.
            if (m_MgCardStack.Count > 0)
            {
                Transform[] array = m_MgCardStack.ToArray();
                Transform trans = array[array.Length - 1];
                m_CenterPage.CenterOn(trans);
            }
            this.Refresh();
            {
                Transform trans = m_Panel.transform.FindChild("Panel_Kapai");
                Vector3 pos = trans.localPosition;
                // A strength of 65535 makes the spring snap Panel_Kapai back to x = 0 almost at
                // once, keeping its y and z.
                SpringPanel.Begin(trans.gameObject, new Vector3(0f, pos.y, pos.z), 65535f);
            }
        }

        // 父类 重写OnHide，继承于父类
        public override void OnHide()
        {
        }
        #endregion

        // 父类 重写Refresh，继承于父类
        public override void Refresh()
        {
            base.Refresh();
            // The rebuild runs as a coroutine on GameClient.Instance, so it finishes a frame after
            // this call returns.
            GameClient.Instance.StartCoroutine(RefreshDelay());
        }

        private IEnumerator RefreshDelay()
        {
            // Defers the rebuild by one frame.
            yield return null;
            this.RefreshMagicGhostBag();
            this.RefreshChangeButtonState();
            if (m_uiMGCardList.Count > 0)
            {
                for (int i = 0; i < m_uiMGCardList.Count; i++)
                {
                    // optionCanBeNone is raised only long enough to clear each slot toggle,
                    // because a toggle in a group that needs one selection would otherwise refuse
                    // to go false; it is then restored.
                    m_uiMGCardList[i].parent.GetComponent<UIToggle>().optionCanBeNone = true;
                    m_uiMGCardList[i].parent.GetComponent<UIToggle>().value = false;
                    m_uiMGCardList[i].parent.GetComponent<UIToggle>().optionCanBeNone = false;
                }

                m_SelectedItem = null;
                UpdateEquipedButtonState(m_SelectedItem);
            }
        }

        /// <summary>
        /// Builds one bottom tab per page, named clone0, clone1 and so on, spaced 30 units apart
        /// and centred on the template. For 3 pages mcCount / 2 is 1, giving offsets -30, 0 and 30;
        /// for 4 pages it is 2, giving -60..30, and the extra 15 makes them -45, -15, 15 and 45.
        /// </summary>
        private void RefreshBagBean()
        {
            DestroyNewObj();
            uint mcCount = (uint)m_MgCardStack.Count;
            GameObject[] objs = new GameObject[mcCount];
            if (mcCount != 1 && mcCount != 0)
            {
                for (int i = 0; i < mcCount; i++)
                {
                    objs[i] = UnityEngine.Object.Instantiate(m_YeQianBottomTemplate.gameObject) as GameObject;
                    objs[i].transform.parent = m_YeQianBottomTemplate.transform.parent;
                    objs[i].transform.localScale = new Vector3(1, 1, 1);
                    objs[i].transform.name = "clone" + i;
                }
            }
            Vector3 vec = m_YeQianBottomTemplate.transform.localPosition;
            if (mcCount % 2 == 0)
            {
                vec = new Vector3(vec.x + 15, vec.y, vec.z);
            }
            else
            {
                vec = m_YeQianBottomTemplate.transform.localPosition;
            }
            if (mcCount != 1)
            {

                for (int i = 0; i < mcCount; i++)
                {
                    // mcCount is a uint, so i - mcCount / 2 is computed as a long and negative
                    // offsets come out correctly.
                    objs[i].transform.localPosition = new Vector3(vec.x + (i - mcCount / 2) * 30, vec.y, vec.z);
                    objs[i].SetActive(true);
                    UIEventListener.Get(objs[i].gameObject).onClick = OnMiddleYeQianClicked;
                }
                objs[0].transform.GetComponent<UIToggle>().value = true;
            }
        }

        /// <summary>
        /// DestroyImmediate removes the child at once, so the next child slides into index i; the
        /// loop continues without advancing, and advances only past children whose names lack
        /// "clone".
        /// </summary>
        private void DestroyNewObj()
        {
            int i = 0;
            while (i < m_YeQianBottomTemplate.parent.childCount)
            {
                if (m_YeQianBottomTemplate.parent.GetChild(i).name.Contains("clone"))
                {
                    UnityEngine.Object.DestroyImmediate(m_YeQianBottomTemplate.parent.GetChild(i).gameObject);
                    continue;
                }
                ++i;
            }
        }

        private void OnMiddleYeQianClicked(GameObject tog)
        {
            // "clone" is five characters, so "clone2" yields 2, and the +1 turns the zero-based
            // tab index into page GameObject_3.
            int index = Convert.ToInt32(tog.name.Substring(5)) + 1;
            Transform trans = m_CenterPage.transform.FindChild("GameObject_" + index);
            m_CenterPage.CenterOn(trans);
        }

        /// <summary>
        /// With fewer than two pages both arrows are hidden. Otherwise the page number is read from
        /// the centred page's name, e.g. GameObject_3 gives 3; the left arrow shows only if
        /// GameObject_2 exists, the right one only if GameObject_4 exists, and tab clone2 is
        /// selected.
        /// </summary>
        private void RefreshChangeButtonState()
        {
            if (m_MgCardStack.Count < 2)
            {
                m_ButtonLeft.gameObject.SetActive(false);
                m_ButtonRight.gameObject.SetActive(false);
                return;
            }

            if (m_CenterPage.centeredObject != null)
            {
                string[] numberSigns = m_CenterPage.centeredObject.name.Split('_');
                int count = int.Parse(numberSigns[1]);
                Transform transLeft = m_Panel.transform.FindChild("Panel_Kapai/GameObject/GameObject_" + (count - 1));
                Transform transRight = m_Panel.transform.FindChild("Panel_Kapai/GameObject/GameObject_" + (count + 1));

                m_ButtonLeft.gameObject.SetActive(transLeft != null);
                m_ButtonRight.gameObject.SetActive(transRight != null);

                Transform tran = m_YeQianBottomTemplate.parent.FindChild("clone" + (count - 1));
                if (tran != null)
                {
                    tran.GetComponent<UIToggle>().value = true;
                }

            }
        }

        private void RefreshMagicGhostBag()
        {
            // Page 8 is also where UpdateEquipedButtonState and OnBtnEquipMagicGhost look up an
            // item to decide whether it can be put on; its items are listed ahead of those from
            // page 3.
            KitBagPage mgPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(3u);
            KitBagPage ghostPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(8u);

            List<Item> mgItems = new List<Item>();
            mgItems.AddRange(ghostPage.GetPageItems());
            mgItems.AddRange(mgPage.GetPageItems());
            List<Item> allMagicGhost = GetAllMagicGhost(mgItems);

            var p = allMagicGhost.GetEnumerator();
            int monsterCount = allMagicGhost.Count;
            // Six cards per page, rounded up: 13 items give 3 pages. With no items the count is 0,
            // and the existing pages are kept with all slots hidden.
            int monsterPage = (int)Math.Ceiling(monsterCount / 6.0f);
            int mcPageCount = m_MgCardStack.Count;
            if (monsterPage > m_MgCardStack.Count)
            {
                // The bound uses mcPageCount, captured before the loop, because each
                // AddCardBagObject call pushes onto the stack and would change
                // m_MgCardStack.Count.
                for (int i = 0; i < monsterPage - mcPageCount; ++i)
                {
                    AddCardBagObject();
                }
            }
            else if (monsterPage < mcPageCount)
            {
                if (monsterCount > 0)
                {
                    for (int i = 0; i < mcPageCount - monsterPage; ++i)
                    {
                        DeleteCardBagObject();
                    }
                }
            }

            // Enumeration starts at the newest page, so with 3 pages the newest becomes
            // GameObject_3 at x 1140, the next GameObject_2 at 570 and the scene page GameObject_1
            // at 0. The other methods rely on these names and on the page width of 570.
            int gameObjectCount = m_MgCardStack.Count;
            foreach (var each in m_MgCardStack)
            {
                var vec = each.localPosition;
                each.localPosition = new Vector3((gameObjectCount - 1) * 570, vec.y, vec.z);
                each.name = string.Format("GameObject_{0}", gameObjectCount--);
            }

            // Once the enumerator runs out it stays exhausted, so t equals i on every filled slot.
            // Slots past the last item are hidden and made unclickable, and their toggles are
            // cleared, but their frames stay active.
            int t = 0;
            for (int i = 0; i < m_uiMGCardList.Count; i++)
            {
                if (p.MoveNext())
                {
                   SetCardInfo(m_uiMGCardList[t++], p.Current);
                   m_uiMGCardList[i].parent.gameObject.collider.enabled = true;
                }
                else
                {
                    m_uiMGCardList[i].gameObject.SetActive(false);
                    m_uiMGCardList[i].parent.gameObject.collider.enabled = false;
                    m_uiMGCardList[i].parent.GetComponent<UIToggle>().optionCanBeNone = true;
                    m_uiMGCardList[i].parent.GetComponent<UIToggle>().value = false;
                    m_uiMGCardList[i].parent.GetComponent<UIToggle>().optionCanBeNone = false;
                    m_uiMGCardList[i].parent.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Index -1 keeps only items whose bebossmagic attribute is true, index 5 keeps everything,
        /// and any other index keeps only items where it is false.
        /// </summary>
        private List<Item> GetAllMagicGhost(List<Item> mgItems)
        {
            bool isBoss = IsBoss(m_SelectedCellIndex);
            if (m_SelectedCellIndex == (int)MGBossType.Any)
            {
                return mgItems;
            }
            List<Item> results = new List<Item>();
            for (int index = 0; index < mgItems.Count; ++index)
            {
                bool isBossMG = mgItems[index].GetAttribute("bebossmagic").AttributeValue.AsBool();
                if (isBossMG == isBoss)
                {
                    results.Add(mgItems[index]);
                }
            }
            return results;
        }

        /// <summary>
        /// Drops as many trailing card entries as the popped page has children, then destroys the
        /// page object.
        /// </summary>
        private void DeleteCardBagObject()
        {
            Transform transPop = m_MgCardStack.Pop();
            for (int i = 0; i < transPop.transform.childCount; ++i)
            {
                m_uiMGCardList.RemoveAt(m_uiMGCardList.Count - 1);
            }

            UnityEngine.Object.Destroy(transPop.gameObject);
        }

        /// <summary>
        /// Clones the top page under the same parent and appends each slot's first child as a card.
        /// The cards start inactive until RefreshMagicGhostBag fills them; the clone's name and
        /// position are set there too.
        /// </summary>
        private void AddCardBagObject()
        {
            Transform transPeek = m_MgCardStack.Peek();
            GameObject goClone = NGUITools.AddChild(transPeek.parent.gameObject, transPeek.gameObject);
            m_MgCardStack.Push(goClone.transform);

            for (int i = 1; i <= goClone.transform.childCount; ++i)
            {
                Transform trans = goClone.transform.FindChild(string.Format("GameObject_{0}", i)).GetChild(0);
                m_uiMGCardList.Add(trans);
                trans.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills one card from the item's name, level and bebossmagic attributes and puts the card
        /// and its slot frame on the card atlas.
        /// </summary>
        private void SetCardInfo(Transform kapai, Item mgItem)
        {
            UILabel label_Name = kapai.FindChild("Label_Name").GetComponent<UILabel>();
            UILabel label_Lev = kapai.FindChild("Label_Lv").GetComponent<UILabel>();

            UISprite sprite_Level = kapai.FindChild("Sprite_Dengjidi").GetComponent<UISprite>();
            UISprite sprite_Iocn = kapai.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
            UISprite sprite_Base = kapai.FindChild("Sprite_Ditiao").GetComponent<UISprite>();
            UISprite sprite_Di = kapai.FindChild("Sprite_Beijing").GetComponent<UISprite>();
            UISprite sprite_Frame = kapai.FindChild("Sprite_Kuang").GetComponent<UISprite>();
            UISprite sprite_Boss = kapai.FindChild("Sprite_Boss").GetComponent<UISprite>();

            UIAtlas cardAtlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
            sprite_Level.atlas = cardAtlas;
            sprite_Base.atlas = cardAtlas;
            sprite_Di.atlas = cardAtlas;
            sprite_Boss.atlas = cardAtlas;

            string name = mgItem.GetAttribute("name").AttributeValue.AsString();
            string level = mgItem.GetAttribute("level").AttributeValue.AsString();
            bool isBoss = mgItem.GetAttribute("bebossmagic").AttributeValue.AsBool();
            label_Name.text = name;
            label_Lev.text = level;
            Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(sprite_Iocn, sprite_Frame, mgItem);
            sprite_Boss.gameObject.SetActive(isBoss);

            // The card's name becomes the item GUID, which OnClickCard parses to fetch the item
            // again; the click handler goes on the slot that owns the toggle and collider.
            kapai.name = mgItem.ItemGuid.ToString();
            kapai.gameObject.SetActive(true);
            kapai.parent.gameObject.SetActive(true);
            UIEventListener.Get(kapai.parent.gameObject).onClick = OnClickCard;
        }

        /// <summary>
        /// go is the clicked slot. Its card is one of the list entries, so looking up each entry's
        /// name under go finds it; the name is parsed as a GUID to fetch the item, and a warning is
        /// logged if nothing matches.
        /// </summary>
        private void OnClickCard(GameObject go)
        {
            m_SelectedItem = null;
            for (int i = 0; i < m_uiMGCardList.Count; i++)
            {
                Transform kapai = go.transform.FindChild(m_uiMGCardList[i].name);
                if (kapai != null)
                {
                    ulong itemGuid = ulong.Parse(kapai.name);
                    m_SelectedItem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem(itemGuid);
                    bool isShowEquiptButton = UpdateEquipedButtonState(m_SelectedItem);

                    Vector2 tipsPos;
                    tipsPos.x = go.transform.FindChild("Sprite_Di").GetComponent<UITexture>().width;
                    tipsPos.y = go.transform.FindChild("Sprite_Di").GetComponent<UITexture>().height;
                    // The tips panel shows its put-on button only when UpdateEquipedButtonState
                    // allows it. It is sized from the slot's Sprite_Di texture and told whether
                    // the slot sits left of x = 80.
                    TipsButtonType tipsType = isShowEquiptButton ? TipsButtonType.Show_Fangxia : TipsButtonType.Show_None;
                    m_MainMoHun.TongYongTips.ShowTipsPanel(go.transform, m_SelectedItem, go.transform.position, tipsPos, go.transform.localPosition.x < 80, tipsType);

                    if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UITiaoZHanMoHun"))
                    {
                        Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                    }
                    return;
                }
            }
            DebugConsole.LogWarning("选择的魔宠卡牌不存在, GUID:" + go.transform.GetChild(0).name);
        }

        /// <summary>
        /// With no item the result is true. In ZhuangBei the button shows only when the item is not
        /// already in bag page 8; in ShengJi and PinZhi it is hidden when the item is the one that
        /// sub-window already shows.
        /// </summary>
        private bool UpdateEquipedButtonState(Item mgItem)
        {
            if (mgItem == null)
            {
                return true;
            }

            bool isShowEquiptButton = true;
            if (m_CurMCListType == MoChongListType.ZhuangBei)
            {
                KitBagPage mgPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(8u);
                Item bageMagicGhost = mgPage.GetItem(mgItem.ItemGuid);
                isShowEquiptButton = (bageMagicGhost == null) ? true : false;
            }
            else if (m_CurMCListType == MoChongListType.ShengJi)
            {
                Item equipedItem = m_MainMoHun.ShengJi.m_CurShowItem;
                if ((equipedItem != null) && equipedItem.ItemGuid == mgItem.ItemGuid)
                {
                    isShowEquiptButton = false;
                }
            }
            else if (m_CurMCListType == MoChongListType.PinZhi)
            {
                Item equipedItem = m_MainMoHun.PinZhi.m_CurShowItem;
                if ((equipedItem != null) && equipedItem.ItemGuid == mgItem.ItemGuid)
                {
                    isShowEquiptButton = false;
                }
            }
            return isShowEquiptButton;
        }

        // 升级卡牌
        private void OnEquipUpgradeCard(GameObject go)
        {
            // The upgrade and quality handlers set or clear that sub-window's current item and
            // redraw it before closing this list and the tips panel.
            m_MainMoHun.ShengJi.m_CurShowItem = m_SelectedItem;
            m_MainMoHun.ShengJi.OnShow();
            OnCloseBtnClick(null);
            SoundManager.instance.PlaySoundEffect("HuanHuaShou");
        }

        // 升级卡片清除
        private void OnEquipUpgradeCardClear(GameObject go)
        {
            m_MainMoHun.ShengJi.m_CurShowItem = null;
            m_MainMoHun.ShengJi.OnShow();
            OnCloseBtnClick(null);
            SoundManager.instance.PlaySoundEffect("FengMoquzhu");
        }

        // 品质选择卡片
        private void OnEquipPinZhiCard(GameObject go)
        {
            m_MainMoHun.PinZhi.m_CurShowItem = m_SelectedItem;
            m_MainMoHun.PinZhi.OnShow();
            OnCloseBtnClick(null);
            SoundManager.instance.PlaySoundEffect("HuanHuaShou");
        }

        // 品质选择卡片清除
        private void OnEquipPinZhiCardClear(GameObject go)
        {
            m_MainMoHun.PinZhi.m_CurShowItem = null;
            m_MainMoHun.PinZhi.OnShow();
            OnCloseBtnClick(null);
            SoundManager.instance.PlaySoundEffect("FengMoquzhu");
        }

        // 贴附魔宠
        private void OnBtnEquipMagicGhost(GameObject go)
        {
            // Needs a selected card, and stops with a warning if the item is already in bag page
            // 8.
            if (m_SelectedItem == null)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.MG_PLEASE_SELECT_NOTICE));
                return;
            }

            KitBagPage mgPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(8u);
            MagicGhostMgr mgMgr = GameClient.Instance.SelfPlayer.IMagicGhostMgr;
            Item mgItem = mgPage.GetItem(m_SelectedItem.ItemGuid);
            if (mgItem != null)
            {
                DebugConsole.LogWarning("装备魔宠出错，背包中已有该魔宠ID:" + m_SelectedItem.ID + "  Guid:" + m_SelectedItem.ItemGuid);
                return;
            }

            bool isSucceed = true;
            // A non-boss pet is equipped by sending a message with the cell index as its slot, and
            // isSucceed stays true, so the window closes without waiting for a reply. A boss pet
            // uses Puton, and the window closes only if that returns true.
            if (m_CurMGBossType != MGBossType.Boss)
            {
                GameClient.Instance.SelfPlayer.IMagicGhostMgr.SendEquipCommonMGMsg(m_SelectedItem.ItemGuid, (uint)m_SelectedCellIndex);
            }
            else if (m_CurMGBossType == MGBossType.Boss)
            {
                isSucceed = GameClient.Instance.SelfPlayer.IMagicGhostMgr.Puton(m_SelectedItem);
            }
            else
            {
                DebugConsole.LogWarning("魔宠装备索引出错:" + m_SelectedCellIndex);
            }

            if (isSucceed)
            {
                OnCloseBtnClick(null);
            }

            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UITiaoZHanMoHun"))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }

            SoundManager.instance.PlaySoundEffect("HuanHuaShou");
        }

        // 卸下魔宠
        private void OnBtnTakeOffBossMG(GameObject go)
        {
            // Checks only that some pet is equipped. The selected card's bebossmagic attribute
            // then picks TakeOff, which takes no item, or TakeOffCommonMG with the card's GUID.
            Item mgItem = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;
            if (mgItem == null)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.MG_UNEQUIPPED_NOTICE));
                return;
            }

            bool isBoss = m_SelectedItem.GetAttribute("bebossmagic").AttributeValue.AsBool();
            bool isSucceed = false;
            if (isBoss)
            {
                isSucceed = GameClient.Instance.SelfPlayer.IMagicGhostMgr.TakeOff();
            }
            else
            {
                isSucceed = GameClient.Instance.SelfPlayer.IMagicGhostMgr.TakeOffCommonMG(m_SelectedItem.ItemGuid);
            }

            if (isSucceed)
            {
                OnCloseBtnClick(null);
            }

            SoundManager.instance.PlaySoundEffect("FengMoquzhu");
        }

        // 点击切换页面
        private void OnClickChangePage(GameObject go)
        {
            // The page number comes from the centred page's name, or 0 if none is centred, and
            // moves one step in the direction of the clicked arrow; the arrows are only active
            // when RefreshChangeButtonState found that neighbour.
            GameObject centOnObj = m_CenterPage.centeredObject;
            Transform trans = null;
            int count = 0;
            if (centOnObj != null)
            {
                string[] numberSigns = centOnObj.name.Split('_');
                count = int.Parse(numberSigns[1]);
            }

            if (go.name == m_ButtonLeft.name)
            {
                count -= 1;
            }
            else if (go.name == m_ButtonRight.name)
            {
                count += 1;
            }

            trans = m_Panel.transform.FindChild("Panel_Kapai/GameObject/GameObject_" + count);
            m_CenterPage.CenterOn(trans);
            RefreshChangeButtonState();
        }

        /// <summary>
        /// Only -1 marks the boss cell; every other index, including Any, returns false.
        /// </summary>
        private bool IsBoss(int nSelectIndex)
        {
            if (nSelectIndex == -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Store the index and type before showing, because the delayed refresh reads
        /// m_SelectedCellIndex to filter cards and the callbacks decide what the tips buttons do.
        /// </summary>
        public void Show(int nClickedCellIndex, MoChongListType MGListType)
        {
            m_MoChongListType = MGListType;
            m_SelectedCellIndex = nClickedCellIndex;
            m_CurMGBossType = (MGBossType)nClickedCellIndex;
            m_CurMCListType = MGListType;
            switch (MGListType)
            {
                case MoChongListType.ZhuangBei:
                    // 为确认框设置查看完整魔宠的确认按钮的回调
                    m_MainMoHun.TongYongTips.OnBtnFangRu = OnBtnEquipMagicGhost;
                    m_MainMoHun.TongYongTips.OnBtnXieXia = OnBtnTakeOffBossMG;
                    break;
                case MoChongListType.ShengJi:
                    m_MainMoHun.TongYongTips.OnBtnFangRu = OnEquipUpgradeCard;
                    m_MainMoHun.TongYongTips.OnBtnXieXia = OnEquipUpgradeCardClear;
                    break;
                case MoChongListType.PinZhi:
                    m_MainMoHun.TongYongTips.OnBtnFangRu = OnEquipPinZhiCard;
                    m_MainMoHun.TongYongTips.OnBtnXieXia = OnEquipPinZhiCardClear;
                    break;
            }
            Show();
        }

        /// <summary>
        /// Closes the shared tips panel together with this list, so no callback stays visible for a
        /// card that is no longer shown.
        /// </summary>
        public void OnCloseBtnClick(GameObject btn)
        {
            m_MainMoHun.TongYongTips.OnCloseBtnClick(null);
            this.Hide();
        }

        #region 实现MoHunWindowBase的抽象方法 begin
        // 父类 重写OnParentClose，继承于父类
        public override void OnParentClose()
        {
        }

        // 父类 重写ProcessCareEvent，继承于父类
        public override void ProcessCareEvent(MGNetEventID networkEventID, ToggleNetworkEventData eventData)
        {
            // Put-on, take-off and refresh events all rebuild the list a frame later through
            // Refresh.
            switch (networkEventID)
            {
                case MGNetEventID.MG_PUTON:
                case MGNetEventID.MG_TAKEOFF:
                case MGNetEventID.MG_REFRESH:
                    Refresh();
                    break;
            }
        }
        #endregion
   }
}
