/*
 * Shows and hides a tips popup for a magic-ghost item inside a MoHun window. Start caches nine
 * attribute label rows and the main action button, hides them, and builds a map from attribute
 * keys to short localized names. ShowTipsPanel chooses which action buttons appear, fills rows
 * from the item's attributes, writes one skill bonus line, positions the panel through
 * UIAuxiliaryFunction and shows it. While it is shown, a screen-press handler hides it when a
 * press lands outside the panel. HideTips, OnCloseBtnClick and OnParentClose all drop that handler
 * and hide the panel. Start must run before ShowTipsPanel or the OnBtn setters, because they use
 * the transforms it caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIMoHunTongYongTips: MoHunWindowBase
    {
        #region override
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }
        public override void Start()
        {
            m_TipsPanel = m_Panel.transform;

            // Expects children Label_1 to Label_9 under the panel; if one is missing, trans is
            // null and the SetActive call throws. All rows start hidden and are turned on only as
            // ShowTipsPanel fills them.
            for (int i = 1; i <= 9; i++)
            {
                Transform trans = m_TipsPanel.FindChild("Label_" + i);
                m_TipsLabels.Add(trans);
                trans.gameObject.SetActive(false);
            }

            m_TipsPanel.gameObject.SetActive(false);

            m_Button = m_TipsPanel.FindChild("Sprite_Di/Button").gameObject;

            // These seven keys are also the attribute names ShowTipsPanel asks the item for, so a
            // new stat needs both an entry here and a matching item attribute. A second call to
            // Start would throw on the duplicate Add.
            StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_AttribNameDic.Add("phyatk", stringTable.GetString(LocalStringIndex.PHYATK_SHORT));
            m_AttribNameDic.Add("phydef", stringTable.GetString(LocalStringIndex.PHYDEF_SHORT));
            m_AttribNameDic.Add("magatk", stringTable.GetString(LocalStringIndex.MAGATK_SHORT));
            m_AttribNameDic.Add("magdef", stringTable.GetString(LocalStringIndex.MAGDEF_SHORT));
            m_AttribNameDic.Add("peeratk", stringTable.GetString(LocalStringIndex.PEERATK_SHORT));
            m_AttribNameDic.Add("peerdef", stringTable.GetString(LocalStringIndex.PEERDEF_SHORT));
            m_AttribNameDic.Add("hpmax", stringTable.GetString(LocalStringIndex.HP_INCREASE_SHORT));            
        }
        public override void Update()
        {
        }
        public override void OnShow()
        {
        }
        public override void OnHide()
        {
        }    
        #endregion

        #region vars
        private Transform m_TipsPanel;

        private GameObject m_Button;
  
      
        /// <summary>
        /// Holds Label_1 to Label_9 in that order; ShowTipsPanel hands them out one per attribute
        /// the item actually has.
        /// </summary>
        private List<Transform> m_TipsLabels = new List<Transform>();

        private Dictionary<string, string> m_AttribNameDic = new Dictionary<string, string>();

        /// <summary>
        /// Uses = rather than +=, so each assignment replaces the previous click handler instead of
        /// adding another.
        /// </summary>
        public UIEventListener.VoidDelegate OnBtnFangRu
        {
            set { UIEventListener.Get(m_Button).onClick = value; }
        }

        /// <summary>
        /// Finds the button again on each assignment rather than caching it, and replaces the
        /// handler the same way OnBtnFangRu does.
        /// </summary>
        public UIEventListener.VoidDelegate OnBtnXieXia
        {
            set { UIEventListener.Get(m_TipsPanel.FindChild("Sprite_Di/Button_Xiexia").gameObject).onClick = value; }
        }

        public UIEventListener.VoidDelegate OnBtnFenJie
        {
            set { UIEventListener.Get(m_TipsPanel.FindChild("Sprite_Di/Button_Fenjie").gameObject).onClick = value; }
        }

        #endregion

        #region functions
        /// <summary>
        /// Hides all nine rows so that rows filled for a previous item do not linger when the new
        /// item has fewer attributes.
        /// </summary>
        private void ClearTipsLabelInfo()
        {
            foreach(var label in m_TipsLabels)
            {
                label.gameObject.SetActive(false);
            }
        }

        public void SetErDuo(float fTopY, float fBottomY)
        {
        }

        /// <summary>
        /// Does nothing if either the clicked object or the item is null. vTogglePos, vOffset and
        /// bLeft go straight to SetCardTipsPos for placement; clickedObject is only null-checked.
        /// </summary>
        public void ShowTipsPanel(Transform clickedObject, Item mgItem, Vector3 vTogglePos, Vector2 vOffset, bool bLeft, TipsButtonType btnType)
        {
            if (clickedObject == null || mgItem == null)
                return;

            // Button visibility by type: Btn_FangRu shows only the main button, Btn_XieXia only
            // Button_Xiexia, Btn_FenJie only Button_Fenjie, and Show_Fangxia shows both the main
            // button and Button_Xiexia.
            m_Button.SetActive(btnType == TipsButtonType.Btn_FangRu || btnType == TipsButtonType.Show_Fangxia);
            m_TipsPanel.FindChild("Sprite_Di/Button_Xiexia").gameObject.SetActive(btnType == TipsButtonType.Btn_XieXia || btnType == TipsButtonType.Show_Fangxia);
            m_TipsPanel.FindChild("Sprite_Di/Button_Fenjie").gameObject.SetActive(btnType == TipsButtonType.Btn_FenJie);

            ClearTipsLabelInfo();


            // Walks attributes and rows together, but a row is used only when the item has the
            // attribute, so rows fill from the top without gaps. For example, an item with only
            // phyatk and hpmax fills Label_1 and Label_2. With seven keys and nine rows, Label_8
            // and Label_9 stay hidden on this path.
            var itAttrib = m_AttribNameDic.GetEnumerator();
            var itLabel = m_TipsLabels.GetEnumerator();
            while(itAttrib.MoveNext())
            {
                var attr = mgItem.GetAttribute(itAttrib.Current.Key);
                // Once the rows run out, MoveNext keeps returning false, so the remaining
                // attributes are skipped rather than overwriting a row.
                if (attr == null || !itLabel.MoveNext())
                {
                    continue;
                }

                float fAttrivValue = attr.AttributeValue.AsFloat();
                itLabel.Current.GetComponent<UILabel>().text = itAttrib.Current.Value;
                // Floors the value before display: 45.9 shows as 45, and -1.2 shows as -2.
                itLabel.Current.FindChild("Label").GetComponent<UILabel>().text = ((int)Math.Floor(fAttrivValue)).ToString();
                itLabel.Current.gameObject.SetActive(true);
            }

            MagicGhostTables mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            // Scans the 16 skill property codes in enum order and puts only the first one the item
            // carries on Label_10, with one decimal; for example, 12.34 becomes +12.3%.
            for (int i = 0; i < 16; i++)
            {
                MGSkillProperty eProperty = (MGSkillProperty)i;
                DynamicAttribute skillAttri = mgItem.GetAttribute(eProperty.ToString());
                if (skillAttri != null)
                {
                    string property = mgTables.GetAttributeName(eProperty);
                    float fValue = skillAttri.AttributeValue.AsFloat();

                    m_TipsPanel.FindChild("Label_10").GetComponent<UILabel>().text = property;
                    m_TipsPanel.FindChild("Label_10/Label").GetComponent<UILabel>().text = string.Format("+{0:F1}%", fValue);
                    break;
                }
            }            

            UISprite sprite_background = m_TipsPanel.FindChild("Sprite_Di").GetComponent<UISprite>();
            UISprite sprite_top = m_TipsPanel.FindChild("Sprite_Erduo_Up").GetComponent<UISprite>();
            UISprite sprite_bottom = m_TipsPanel.FindChild("Sprite_Erduo_Down").GetComponent<UISprite>();

            Singleton<UIAuxiliaryFunction>.Instance.SetCardTipsPos(m_TipsPanel.gameObject, sprite_background, sprite_top, sprite_bottom,
                vTogglePos, vOffset, m_MainMoHun.m_erDuoTopY, m_MainMoHun.m_erDuoBottomY, bLeft);

  
            // The outside-press handler is attached only when the novice guide is not running, so
            // during the guide the panel stays up until a button or the parent closes it.
            m_TipsPanel.gameObject.SetActive(true);
            if(!Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide)
                EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
        }

        private void OnPressScreen(GameObject kGameObject)
        {  
            // Presses on the panel itself or on any of its descendants keep it open, and any other
            // object closes it. A null object is ignored.
            if(  kGameObject != null && kGameObject.transform != null)
            {
                Transform trans = m_TipsPanel;
                bool isChild = kGameObject.transform.IsChildOf(trans);
                bool isSelf = kGameObject == trans.gameObject;
                if (!isChild && !isSelf)
                {
                   HideTips();
                }
            }
        }

        /// <summary>
        /// Removing a handler that is not subscribed leaves the event unchanged. This lets HideTips
        /// run even when ShowTipsPanel never subscribed, for example from OnParentClose or during
        /// the novice guide.
        /// </summary>
        private void HideTips()
        {
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
            m_TipsPanel.gameObject.SetActive(false);
        }

        public void ClearList()
        {
        }

        public void Show(Item item)
        {
            base.Show();
        }
       
        #endregion

        #region event
        /// <summary>
        /// Hides the window first and then the tips panel, which also drops the screen-press
        /// subscription.
        /// </summary>
        public void OnCloseBtnClick(GameObject btn)
        {
            Hide();
            HideTips();
        }
        #endregion


        #region UI回调
        /// <summary>
        /// When the parent window closes, the tips panel and its press subscription go with it.
        /// </summary>
        public override void OnParentClose()
        {
            HideTips();
        }
        #endregion
    }
}
