/*
 * Runs the magic ghost list page inside a parent UIMoHun window. It builds one toggle row per
 * item, taken from the player's list or a supplied one, and tracks which item is selected.
 * Clicking a row opens a popup tip beside it with decompose, info and equip buttons; the tip
 * closes when the screen is pressed outside it. The page also shows the equipped item's portrait,
 * name, level, skill and boss stamp. Start caches child references and must run before any
 * refresh, and SetTips and SetXinXin must be called before the tip or description is used. Put-on,
 * take-off, decompose and inherit events trigger a refresh one frame later.
 */
namespace AssemblyCSharp
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIMoHunLieBiao : MoHunWindowBase
    {
        /// <summary>
        /// Items behind the rows; a row's index here must match the index encoded in its name,
        /// which OnItemClick parses.
        /// </summary>
        private List<Item> m_ItemList;
        /// <summary>
        /// Row transforms created by LoadItemList; ClearList destroys them all and empties the
        /// list.
        /// </summary>
        private List<Transform> m_uiItemList = new List<Transform>();
        private Transform m_TransformListParent;
        /// <summary>
        /// Hidden template row that is passed to LoadItemList when the rows are built.
        /// </summary>
        private GameObject m_ToggleTemplate;
        private UILabel m_LabelSkillName;
        private UILabel m_LabelSkillDescribe;
        private GameObject m_GameObjectPortrait;
        private GameObject m_gameObjectTips;
        private UIMoHunXinXi m_uiXinXin;
        /// <summary>
        /// First row position and row spacing, passed to LoadItemList for layout.
        /// </summary>
        private Vector2 m_vStartPos = new Vector2(0f, 210f);
        private float m_fSpacing = 93f;
        private UILabel m_LabelName;
        private UILabel m_LabelLevel;
        private UISprite m_SpritePortrait;
        private UISprite m_SpritePortraitBorder;
        private GameObject m_BossStamp;
        private UILabel m_LabelItemCount;
        private UILabel m_LabelItemMaxCount;
        /// <summary>
        /// Null when no valid row is selected, for example on an empty list.
        /// </summary>
        private Item m_CurSelected;
        private bool m_bTipShow = true;

        public UIMoHunLieBiao()
        {
        }

        /// <summary>
        /// Hides every equipped-item widget. RefreshEquipedItem calls this first, so nothing stale
        /// remains when no item is equipped.
        /// </summary>
        public void ClearEquipedItem()
        {
            this.m_LabelName.transform.parent.gameObject.SetActive(false);
            this.m_LabelSkillName.gameObject.SetActive(false);
            this.m_LabelSkillDescribe.gameObject.SetActive(false);
            this.m_LabelName.gameObject.SetActive(false);
            this.m_LabelLevel.gameObject.SetActive(false);
            this.m_SpritePortrait.gameObject.SetActive(false);
            this.m_SpritePortraitBorder.gameObject.SetActive(false);
            this.m_BossStamp.SetActive(false);
        }

        public void ClearList()
        {
            for (int i = 0; i < this.m_uiItemList.Count; i++)
            {
                // DestroyImmediate removes the rows at once instead of at frame end, before
                // LoadList builds new ones in the same call.
                UnityEngine.Object.DestroyImmediate(this.m_uiItemList[i].gameObject);
            }
            this.m_uiItemList.Clear();
        }

        /// <summary>
        /// Yielding a plain value waits one frame, as null does. The method then refreshes and
        /// re-enables the scroll view that OnShow disabled.
        /// </summary>
        public IEnumerator DelayRefresh()
        {
            yield return 2;
            this.Refresh();
            this.m_TransformListParent.GetComponent<UIScrollView>().enabled = true;
        }

        /// <summary>
        /// Defers RefreshList by one frame.
        /// </summary>
        private IEnumerator DealyRefreshList()
        {
            yield return null;
            this.RefreshList();
        }

        public void HideItemDescirbe()
        {
            this.m_uiXinXin.Hide();
        }

        /// <summary>
        /// Removing a handler that is not subscribed does nothing, so HideTip can run from OnHide,
        /// OnParentClose and the buttons in any order; m_gameObjectTips must already be set by
        /// SetTips.
        /// </summary>
        public void HideTip()
        {
            EventCenter.Instance.m_dPressScreenEvent -= new Action<GameObject>(this.OnPressScreen);
            this.m_gameObjectTips.SetActive(false);
            this.m_bTipShow = false;
        }

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }

        /// <summary>
        /// With no argument, the list comes from the player's magic ghost manager. The first row is
        /// toggled on and index 0 selected; on an empty list the selection becomes null.
        /// </summary>
        public void LoadList(List<Item> ItemList = null)
        {
            if (ItemList != null)
            {
                this.m_ItemList = ItemList;
            }
            else
            {
                this.m_ItemList = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetMGList();
            }
            base.LoadItemList(this.m_vStartPos, this.m_fSpacing, this.m_ItemList, this.m_uiItemList, this.m_ToggleTemplate, this.m_TransformListParent, new UIEventListener.VoidDelegate(this.OnItemClick), null);
            this.m_TransformListParent.GetComponent<UIScrollView>().disableDragIfFits = true;
            if (this.m_uiItemList.Count > 0)
            {
                this.m_uiItemList[0].GetComponent<UIToggle>().value = true;
            }
            this.SetCurSelected(0);
            this.m_LabelItemCount.text = this.m_ItemList.Count.ToString();
            // The shown capacity is the bag maximum, plus one while an item is equipped: a bag of
            // 20 with an equipped item shows "/21".
            int bagMaxCount = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetBagMaxCount(KitBagePageDefine.MOHUN_KITBAG);
            if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG != null)
            {
                bagMaxCount++;
            }
            this.m_LabelItemMaxCount.text = "/" + bagMaxCount;
        }

        public System.Collections.Generic.List<UnityEngine.Transform> SortItemList(System.Collections.Generic.List<UnityEngine.Transform> itemList)
        {
            return m_uiItemList;
        }

        /// <summary>
        /// Replaces the rows with a supplied list instead of the player's own.
        /// </summary>
        public void NoviceGuideUseRefreshList(List<Item> ItemList)
        {
            this.ClearList();
            this.LoadList(ItemList);
        }

        /// <summary>
        /// The decompose result is not used here; the page refreshes when ProcessCareEvent receives
        /// MG_DECOMPOSE.
        /// </summary>
        public void OnFenJieClicked(GameObject btn)
        {
            this.HideTip();
            if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.Decompose(this.m_CurSelected))
            {
            }
        }

        public void OnItemClick(GameObject btnObj)
        {
            // Row names must carry an index after the first underscore: "Toggle_3" selects
            // m_ItemList[3]. A name without one makes int.Parse or the index throw.
            string[] strArray = btnObj.name.Split(new char[] { '_' });
            int nIdx = int.Parse(strArray[1]);
            this.SetCurSelected(nIdx);
            // The row background's height is passed on so ShowTips can offset the tip by half a
            // row.
            float height = btnObj.transform.FindChild("Background").GetComponent<UISprite>().height;
            this.ShowTips(btnObj.transform.position, height);
        }

        /// <summary>
        /// Hides the tip only for presses outside it and its children, so presses on its own
        /// buttons keep it open long enough to be handled.
        /// </summary>
        private void OnPressScreen(GameObject kGameObject)
        {
            if (((kGameObject != null) && (kGameObject.transform != null)) && (this.m_gameObjectTips.transform != null))
            {
                bool flag = kGameObject.transform.IsChildOf(this.m_gameObjectTips.transform);
                bool flag2 = kGameObject == this.m_gameObjectTips.transform.gameObject;
                if (!(flag || flag2))
                {
                    this.HideTip();
                }
            }
        }

        /// <summary>
        /// Does nothing without a selection; the sound plays only when Puton reports success.
        /// </summary>
        public void OnShouHuClicked(GameObject btn)
        {
            if (this.m_CurSelected != null)
            {
                this.HideTip();
                if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.Puton(this.m_CurSelected))
                {
                    SoundManager.instance.PlaySoundEffect("HuanHuaShou");
                }
            }
        }

        public void OnShowDescribe(GameObject btn)
        {
            this.HideTip();
            this.ShowItemDescirbe();
        }

        public override void OnHide()
        {
            this.HideTip();
        }

        public override void OnParentClose()
        {
            this.HideTip();
        }

        /// <summary>
        /// The scroll view is disabled and reset before the one-frame-delayed refresh; DelayRefresh
        /// enables it again afterwards.
        /// </summary>
        public override void OnShow()
        {
            this.m_TransformListParent.GetComponent<UIScrollView>().enabled = false;
            this.m_TransformListParent.GetComponent<UIScrollView>().ResetPosition();
            GameClient.Instance.StartCoroutine(this.DelayRefresh());
        }

        /// <summary>
        /// The coroutine runs on the parent UIMoHun component, and the parent's page buttons are
        /// refreshed too; other event IDs are ignored.
        /// </summary>
        public override void ProcessCareEvent(MGNetEventID networkEventID, ToggleNetworkEventData eventData)
        {
            switch (networkEventID)
            {
                case MGNetEventID.MG_PUTON:
                case MGNetEventID.MG_TAKEOFF:
                case MGNetEventID.MG_DECOMPOSE:
                case MGNetEventID.MG_INHERIT:
                    this.m_PanelParent.GetComponent<UIMoHun>().StartCoroutine(this.DelayRefresh());
                    this.m_PanelParent.GetComponent<UIMoHun>().RefreshPageBtn();
                    break;
            }
        }

        public void RefreshEquipedItem()
        {
            this.ClearEquipedItem();
            Item currentEquipMG = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;
            if (currentEquipMG != null)
            {
                Player selfPlayer = GameClient.Instance.SelfPlayer;
                MagicGhostMgr iMagicGhostMgr = selfPlayer.IMagicGhostMgr;
                MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
                EntityTemplateTable table = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                float num = currentEquipMG.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
                int qualityID = dataTable.GetQualityID(num);
                string qualityColorValue = QualityColorValue.GetQualityColorValue((ItemColor)qualityID);
                List<MGSkillData> skillData = dataTable.GetSkillData(currentEquipMG.ID);
                int num3 = 0;
                string str3 = string.Empty;
                // Skill effects are built only when the item has skill data; otherwise the skill
                // widgets stay hidden by ClearEquipedItem.
                if ((skillData != null) && (skillData.Count > 0))
                {
                    MGQualityData mGQualityData = dataTable.GetMGQualityData(qualityID);
                    for (int i = 0; i < 0x10; i++)
                    {
                        MGSkillProperty property = (MGSkillProperty)i;
                        DynamicAttribute attribute = currentEquipMG.GetAttribute(property.ToString());
                        if (attribute != null)
                        {
                            float num5 = attribute.AttributeValue.AsFloat();
                            string attributeName = dataTable.GetAttributeName((MGSkillProperty)i);
                            // Each effect becomes its own coloured line ending in a newline; as in
                            // the scan above, at most four are collected.
                            str3 = str3 + string.Format("[{0}]{1} + {2}[-]\n", qualityColorValue, attributeName, Mathf.Floor(num5));
                            num3++;
                            if (num3 > 3)
                            {
                                break;
                            }
                        }
                    }
                    // Drops the trailing newline of the last line. With two effects, "A\nB\n"
                    // becomes "A\nB"; an empty string is left as is.
                    if (str3.Length > 2)
                    {
                        str3 = str3.Remove(str3.Length - 1);
                    }
                    this.m_LabelSkillName.gameObject.SetActive(true);
                    this.m_LabelSkillDescribe.gameObject.SetActive(true);
                    this.m_LabelSkillName.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format("[{0}]{1}{2}[-]", qualityColorValue, mGQualityData.skillLevelDesc, skillData[0].Name);
                    this.m_LabelSkillDescribe.transform.FindChild("Label").GetComponent<UILabel>().text = str3;
                }
                this.m_LabelName.gameObject.SetActive(true);
                this.m_LabelLevel.gameObject.SetActive(true);
                this.m_SpritePortrait.gameObject.SetActive(true);
                this.m_SpritePortraitBorder.gameObject.SetActive(true);
                this.m_LabelName.transform.parent.gameObject.SetActive(true);
                this.m_LabelName.text = currentEquipMG.GetAttribute("name").AttributeValue.AsString();
                this.m_LabelLevel.text = currentEquipMG.GetAttribute("level").AttributeValue.AsInt().ToString();
                // The portrait icon and quality border are set from the item by the shared helper.
                Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(this.m_SpritePortrait, this.m_SpritePortraitBorder, currentEquipMG);
                string str5 = currentEquipMG.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                EntityTemplate entityTemplate = table.GetEntityTemplate(str5);
                // The boss stamp shows only when the item's mgmonsterhag resolves to a template
                // whose post is Boss.
                if ((entityTemplate != null) && (entityTemplate.m_ePost == MPost.Boss))
                {
                    this.m_BossStamp.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Base refresh first, then the rows, then the equipped-item panel.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            this.RefreshList();
            this.RefreshEquipedItem();
        }

        public void RefreshList()
        {
            this.ClearList();
            this.LoadList(null);
        }

        private void SetAtlas()
        {
            // Points all portrait sprites at the card atlas; Start calls this after the references
            // are cached.
            UIAtlas uIAtlasFromType = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
            this.m_GameObjectPortrait.transform.FindChild("GameObject1/Sprite_Dengjidi").GetComponent<UISprite>().atlas = uIAtlasFromType;
            this.m_SpritePortrait.GetComponent<UISprite>().atlas = uIAtlasFromType;
            this.m_GameObjectPortrait.transform.FindChild("GameObject1/Sprite_Ditiao").GetComponent<UISprite>().atlas = uIAtlasFromType;
            this.m_GameObjectPortrait.transform.FindChild("GameObject1/Sprite_Beijing").GetComponent<UISprite>().atlas = uIAtlasFromType;
            this.m_SpritePortraitBorder.GetComponent<UISprite>().atlas = uIAtlasFromType;
            this.m_BossStamp.GetComponent<UISprite>().atlas = uIAtlasFromType;
        }

        public void SetCurSelected(int nIdx)
        {
            this.m_CurSelected = null;
            // An index at or past the end leaves the selection null, which makes the equip button
            // do nothing.
            if ((this.m_ItemList != null) && (nIdx < this.m_ItemList.Count))
            {
                this.m_CurSelected = this.m_ItemList[nIdx];
            }
        }

        /// <summary>
        /// Binds the tip's three buttons to decompose, info and equip; must run before any row
        /// click shows the tip.
        /// </summary>
        public void SetTips(GameObject tips)
        {
            this.m_gameObjectTips = tips;
            GameObject gameObj = this.m_gameObjectTips.transform.FindChild("Button_Fenjie").gameObject;
            UIEventListener.Get(gameObj).onClick = new UIEventListener.VoidDelegate(this.OnFenJieClicked);
            gameObj = this.m_gameObjectTips.transform.FindChild("Button_Xinxi").gameObject;
            UIEventListener.Get(gameObj).onClick = new UIEventListener.VoidDelegate(this.OnShowDescribe);
            gameObj = this.m_gameObjectTips.transform.FindChild("Button_Zhuangbei").gameObject;
            UIEventListener.Get(gameObj).onClick = new UIEventListener.VoidDelegate(this.OnShouHuClicked);
        }

        public void SetXinXin(UIMoHunXinXi xinXi)
        {
            this.m_uiXinXin = xinXi;
        }

        public void ShowItemDescirbe()
        {
            this.m_uiXinXin.Show(this.m_CurSelected);
        }

        private void ShowTips(Vector3 vTogglePos, float fOffset)
        {
            GameObject obj2 = this.m_gameObjectTips;
            obj2.SetActive(true);
            // The row position is converted to screen space to choose a quadrant. Rows in the
            // right half get left anchors, rows in the left half get right anchors; rows in the
            // lower half get top anchors, rows in the upper half get bottom anchors.
            Vector3 vector = CameraMgr.instance.uiCamera.WorldToScreenPoint(vTogglePos);
            ListTipsAnchor mouseDir = ListTipsAnchor.BottomLeft;
            if (vector.x > (Screen.width / 2))
            {
                mouseDir = (vector.y < (Screen.height / 2)) ? ListTipsAnchor.TopLeft : ListTipsAnchor.BottomLeft;
            }
            else
            {
                mouseDir = (vector.y < (Screen.height / 2)) ? ListTipsAnchor.TopRight : ListTipsAnchor.BottomRight;
            }
            UISprite component = obj2.transform.FindChild("Sprite_Di").GetComponent<UISprite>();
            // Scale factor from a 1280-pixel reference width: on a 1920-wide screen it is 1.5, so
            // a tip 200 units high counts as 300 pixels.
            float width = ((float)Screen.width) / 1280f;
            Vector2 vector2 = new Vector2(0f, 0f);
            vector2.x = component.width * width;
            vector2.y = component.height * width;
            fOffset *= width;
            obj2.transform.position = new Vector3(vTogglePos.x, vTogglePos.y, vTogglePos.z);
            Vector2 zero = Vector2.zero;
            // Only the top or bottom choice changes placement. Top anchors move the tip's centre
            // up by half its height minus half the row height; bottom anchors move it down by the
            // same amount. The Left/Right choice does not affect x.
            if ((mouseDir == ListTipsAnchor.TopLeft) || (mouseDir == ListTipsAnchor.TopRight))
            {
                zero = new Vector3(0f, vector.y + (vector2.y / 2f)) - new Vector3(0f, fOffset / 2f);
            }
            else if ((mouseDir == ListTipsAnchor.BottomLeft) || (mouseDir == ListTipsAnchor.BottomRight))
            {
                zero = new Vector3(0f, vector.y - (vector2.y / 2f)) + new Vector3(0f, fOffset / 2f);
            }
            Vector3 vector5 = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(zero.x, zero.y, 0f));
            obj2.transform.position = new Vector3(vector5.x, vector5.y, vector5.z);
            // Horizontal placement is a fixed local x, whatever quadrant was chosen.
            obj2.transform.localPosition = new Vector3(83.2f, obj2.transform.localPosition.y, obj2.transform.localPosition.z);
            Transform transform = obj2.transform.FindChild("Sprite_Erduo");
            // The pointer sprite is moved to the row, then given a fixed local x and zero z.
            transform.position = vTogglePos;
            transform.localPosition = new Vector3(-93f, transform.localPosition.y, 0f);
            // Subscribes so a press outside the tip closes it; HideTip removes this handler.
            EventCenter.Instance.m_dPressScreenEvent += new Action<GameObject>(this.OnPressScreen);
            this.m_bTipShow = true;
        }

        public override void Start()
        {
            this.m_TransformListParent = this.m_Panel.transform.FindChild("Panel_Biao");
            this.m_ToggleTemplate = this.m_TransformListParent.FindChild("Toggle").gameObject;
            // The template is hidden so it never shows as a row of its own.
            this.m_ToggleTemplate.SetActive(false);
            this.m_GameObjectPortrait = this.m_Panel.transform.FindChild("Sprite_Touxiang").gameObject;
            this.m_LabelSkillName = this.m_GameObjectPortrait.transform.FindChild("Sprite_Di/Label_Jineng").GetComponent<UILabel>();
            this.m_LabelSkillDescribe = this.m_GameObjectPortrait.transform.FindChild("Sprite_Di/Label_Xiaoguo").GetComponent<UILabel>();
            this.m_LabelItemCount = this.m_Panel.transform.FindChild("Panel_Bantou/Sprite/Label1").GetComponent<UILabel>();
            this.m_LabelItemMaxCount = this.m_Panel.transform.FindChild("Panel_Bantou/Sprite/Label2").GetComponent<UILabel>();
            this.m_LabelName = this.m_GameObjectPortrait.transform.FindChild("GameObject1/Label_Name").GetComponent<UILabel>();
            this.m_LabelLevel = this.m_GameObjectPortrait.transform.FindChild("GameObject1/Label_Lv").GetComponent<UILabel>();
            this.m_SpritePortrait = this.m_GameObjectPortrait.transform.FindChild("GameObject1/Sprite_Touxiang").GetComponent<UISprite>();
            this.m_SpritePortraitBorder = this.m_GameObjectPortrait.transform.FindChild("GameObject1/Sprite_Kuang").GetComponent<UISprite>();
            this.m_BossStamp = this.m_GameObjectPortrait.transform.FindChild("GameObject1/Sprite_Boss").gameObject;
            this.SetAtlas();
        }

        public override void Update()
        {
        }
    }
}
