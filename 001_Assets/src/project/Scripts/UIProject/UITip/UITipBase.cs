
/*
 * A popup tip that is anchored next to a reference widget and closes when the user presses
 * anywhere outside it. Initialize subscribes OnPressScreen to the shared press event, and End
 * removes it. PopupTip first picks the active panel and fills its title and buttons. It then
 * starts a coroutine that parks the panel and its pointer sprites at the screen corner, waits one
 * frame, and moves them beside, above or below the reference widget. Offsets are scaled by screen
 * width over a 1280 design width. Close hides the panel and the chosen pointer and switches off an
 * associated toggle.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace AssemblyCSharp
{
    public class UITipBase : UILogicBase
    {
        public static string assetUrl = "UI/UITips.zwres";
        const float TIP_SIZE_SCALE = 1.0f;
        const float SCREEN_HEIGHT = 720.0f;
        /// <summary>
        /// Panel chosen by SetActiveNodeInStyle, which both placement coroutines and Close work on;
        /// it must already be set before a PopupTip overload that takes only a widget is called.
        /// </summary>
        protected Transform m_kActivePanelNode;
        protected GameObject m_kActiveToggle;
        //for 端午活动引导，提示框
        protected Transform m_kLeftErDuo;
        protected Transform m_kRightErDuo;
        protected Transform m_kTopErDuo;
        protected Transform m_kBottomErDuo;

        protected Transform m_ActiveErduoPanel;

        protected Vector2 m_kScale = new Vector2(TIP_SIZE_SCALE, TIP_SIZE_SCALE);
        /// <summary>
        /// Pointer transform picked by the last placement (left, right, top or bottom), kept so
        /// Close can hide it.
        /// </summary>
        protected Transform m_kActiveErDuo;
        /// <summary>
        /// Gap in design pixels, scaled by the width factor, left between the tip and the widget
        /// when the tip goes on the widget's left.
        /// </summary>
        const float ER_DUO_OFFSET = 20.0f;

        public void Initialize()
        {
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
        }

        /// <summary>
        /// A press counts as inside when the pressed object is this tip's root or any descendant of
        /// it; any other non-null press closes the tip.
        /// </summary>
        void OnPressScreen(GameObject kGameObject)
        {
            if (kGameObject != null && kGameObject.transform != null && transform != null)
            {
                bool bIsPop = kGameObject.transform.IsChildOf(transform);
                bool bIsPopItself = (kGameObject == this.transform.gameObject);
                if (!bIsPop && !bIsPopItself)
                {
                    Close();
                }
            }
        }

        protected void End()
        {
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }

        #region 弹出提示框

        /// <summary>
        /// The order matters: the panel must be chosen before title and buttons are written into
        /// it, and placement runs last because it measures the filled panel a frame later.
        /// </summary>
        public void PopupTip(UIWidget kReferenceUIWidget, string sTitle, List<string> aDescribe, Dictionary<string, UIEventListener.VoidDelegate> kButtonTable)
        {
            SetActiveNodeInStyle(sTitle ,aDescribe ,kButtonTable);
            SetTitle(sTitle);
            SetDescribe(aDescribe);
            SetButton(kButtonTable);

            StartCoroutine(SetPlace(kReferenceUIWidget));
        }

        /// <summary>
        /// Only repositions an already filled panel, so it relies on m_kActivePanelNode having been
        /// set by an earlier call.
        /// </summary>
        public void PopupTip(UIWidget kReferenceUIWidget)
        {
            StartCoroutine(SetPlace(kReferenceUIWidget));
        }

        public void PopupTipTopBottom(UIWidget kReferenceUIWidget)
        {
            StartCoroutine(SetTopBottomPlace(kReferenceUIWidget));
        }

        /// <summary>
        /// Places the tip above or below the reference widget using the top and bottom pointers,
        /// rather than beside it.
        /// </summary>
        IEnumerator SetTopBottomPlace(UIWidget kReferenceUIWidget)
        {
            Vector3 kActivePanelPlace = GetUIPlace(m_kActivePanelNode);
            Vector3 kOutScreenPlace = new Vector3(Screen.width, Screen.height, kActivePanelPlace.z);
            SetUIPlace(m_kActivePanelNode, kOutScreenPlace);
            SetUIPlace(m_kTopErDuo, kOutScreenPlace);
            SetUIPlace(m_kBottomErDuo, kOutScreenPlace);

            // Waits one frame so the sizes read below come after the content set synchronously by
            // the caller.
            yield return 1;
            float fScale = Screen.height / SCREEN_HEIGHT;
            const float fDesignedWidth = 1280.0f;
            // The width factor also scales heights; for example, a 1920-wide screen gives 1920 /
            // 1280 = 1.5, so a 100-high widget counts as 150.
            float fScaleW = Screen.width / fDesignedWidth;
            Vector2 kReferenceNodeSize = new Vector2(kReferenceUIWidget.width * m_kScale.x, kReferenceUIWidget.height * m_kScale.y);
            kReferenceNodeSize.x *= fScaleW;
            kReferenceNodeSize.y *= fScaleW;
            Vector4 kReferenceNodeDimension = kReferenceUIWidget.drawingDimensions;
            float fReferenceNodeOffsetY = kReferenceNodeDimension.w;
            fReferenceNodeOffsetY *= fScaleW * m_kScale.y;


            Vector2 kReferenceNodePlace = (Vector2)GetUIPlace(kReferenceUIWidget.transform);
            //相对屏幕中心的坐标
            float fYRelativeToScreenCenter = kReferenceNodePlace.y + kReferenceNodeSize.y / 2 - Screen.height / 2;

            //***二度
            UISprite kErDuoSprite = m_kBottomErDuo.GetComponent<UISprite>();
            Vector4 kErDuoDimension = kErDuoSprite.drawingDimensions;
            float fErDuoYOffset = kErDuoDimension.w;
            fErDuoYOffset *= fScaleW;

            if(fYRelativeToScreenCenter > 0)
            {
                kReferenceNodePlace.y -= fReferenceNodeOffsetY * 2;
                kReferenceNodePlace.y += 2 * fErDuoYOffset;
                SetUIPlace(m_kTopErDuo, kReferenceNodePlace);
                m_kActiveErDuo = m_kTopErDuo;

            }
            else
            {
                kReferenceNodePlace.y += fReferenceNodeOffsetY * 2;
                kReferenceNodePlace.y -= 2 * fErDuoYOffset;
                SetUIPlace(m_kBottomErDuo, kReferenceNodePlace);
                m_kActiveErDuo = m_kBottomErDuo;
            }
            m_kActiveErDuo.gameObject.SetActive(true);
            //***Panel
            Vector3 kPanelPlace1 = GetUIPlace(m_kActivePanelNode);
            kReferenceNodePlace = (Vector2)GetUIPlace(kReferenceUIWidget.transform);
            Transform kSpriteNode = m_kActivePanelNode.Find("Sprite_bg");
            UISprite kSprite = kSpriteNode.GetComponent<UISprite>();
            Vector4 kDimension = kSprite.drawingDimensions;
            float fSpriteNodeOffsetX = kDimension.z;
            float fSpriteNodeOffsetY = kDimension.y;

            fSpriteNodeOffsetX *= fScaleW;
            fSpriteNodeOffsetY *= fScaleW;

            // Shifts the panel left by half of the background sprite's right-edge offset, so that
            // it is roughly centred on the widget's x.
            kReferenceNodePlace.x -= fSpriteNodeOffsetX / 2;

            if(fYRelativeToScreenCenter > 0)
            {
                kReferenceNodePlace.y -= fErDuoYOffset + fReferenceNodeOffsetY / 2 + 3;
            }
            else
            {
                kReferenceNodePlace.y -= fSpriteNodeOffsetY;
                kReferenceNodePlace.y -= fErDuoYOffset / 2 - fReferenceNodeOffsetY * 2 - 3;
            }

            SetUIPlace(m_kActivePanelNode, kReferenceNodePlace);


        }

        /// <summary>
        /// Places the tip to the left or right of the reference widget, using the left and right
        /// pointers. It works on the top-left corners of the widget and of the panel's Sprite_bg.
        /// </summary>
        IEnumerator SetPlace(UIWidget kReferenceUIWidget)
        {
            Vector3 kActivePanelPlace = GetUIPlace(m_kActivePanelNode);
            Vector3 kOutScreenPlace = new Vector3(Screen.width, Screen.height, kActivePanelPlace.z);
            SetUIPlace(m_kActivePanelNode, kOutScreenPlace);
            SetUIPlace(m_kRightErDuo, kOutScreenPlace);
            SetUIPlace(m_kLeftErDuo, kOutScreenPlace);

            yield return 1;
            float fScale = Screen.height / SCREEN_HEIGHT;
            const float fDesignedWidth = 1280.0f;
            float fScaleW = Screen.width / fDesignedWidth;
            Vector2 kReferenceNodeSize = new Vector2(kReferenceUIWidget.width * m_kScale.x, kReferenceUIWidget.height * m_kScale.y);
            kReferenceNodeSize.x *= fScaleW;
            kReferenceNodeSize.y *= fScaleW;
            Vector4 kReferenceNodeDimension = kReferenceUIWidget.drawingDimensions;
            // drawingDimensions x and w are the widget's left and top edge offsets from its pivot.
            // Adding them turns the pivot place into the top-left corner.
            Vector2 kReferenceNodeLeftTopOffset = new Vector2(kReferenceNodeDimension.x, kReferenceNodeDimension.w);
            kReferenceNodeLeftTopOffset.x *= fScaleW * m_kScale.x;
            kReferenceNodeLeftTopOffset.y *= fScaleW * m_kScale.y;

            Vector2 kReferenceNodePlace = (Vector2)GetUIPlace(kReferenceUIWidget.transform);
            kReferenceNodePlace += kReferenceNodeLeftTopOffset;
            Transform kSpriteNode = m_kActivePanelNode.Find("Sprite_bg");
            UISprite kSprite = kSpriteNode.GetComponent<UISprite>();
            Vector4 kDimension = kSprite.drawingDimensions;
            Vector2 kLeftTopOffset = new Vector2(kDimension.x, kDimension.w);
            kLeftTopOffset.x *= fScaleW;
            kLeftTopOffset.y *= fScaleW;
            Vector2 kPlace = (Vector2)GetUIPlace(kSpriteNode);
            kPlace += kLeftTopOffset;
            Vector2 kSize = new Vector2(kSprite.width, kSprite.height);
            kSize.x *= fScaleW * TIP_SIZE_SCALE;
            kSize.y *= fScaleW * TIP_SIZE_SCALE;

            //***二度
            Vector2 kPlace2 = Vector2.zero;
            //判断是讲引导放在控件左边还是右边
            //相对屏幕中心的坐标
            float fXRelativeToScreenCenter = kReferenceNodePlace.x + kReferenceNodeSize.x / 2 - Screen.width / 2;

            if(fXRelativeToScreenCenter > 0)
            {
                kPlace2.x = kReferenceNodePlace.x - kSize.x
                    - ER_DUO_OFFSET * fScaleW;

                Vector3 scrpos = Vector3.zero;
                // Only x comes from a screen point converted by the UI camera; y is copied from
                // the widget's world position, so the pointer stays level with the widget.
                scrpos.x = (kReferenceNodePlace.x - 28 *fScaleW/ 2);

                Vector3 worpos =  CameraMgr.instance.uiCamera.ScreenToWorldPoint(scrpos);
                m_kRightErDuo.position = new Vector3(worpos.x, ((UIWidget)kReferenceUIWidget).transform.position.y, m_kRightErDuo.position.z);
                m_kActiveErDuo = m_kRightErDuo;
            }
            else
            {
                kPlace2.x = kReferenceNodePlace.x + kReferenceNodeSize.x + 23 * fScaleW;

                Vector3 scrpos = Vector3.zero;
                scrpos.x = (kReferenceNodePlace.x + kReferenceNodeSize.x + 28 * fScaleW/ 2);
                Vector3 worpos =  CameraMgr.instance.uiCamera.ScreenToWorldPoint(scrpos);
                m_kLeftErDuo.position = new Vector3(worpos.x, ((UIWidget)kReferenceUIWidget).transform.position.y, m_kLeftErDuo.position.z);
                m_kActiveErDuo = m_kLeftErDuo;
            }
            m_kActiveErDuo.gameObject.SetActive(true);

            //相对屏幕中心的坐标
            float fYRelativeToScreenCenter = kReferenceNodePlace.y + kReferenceNodeSize.y / 2 - Screen.height / 2;

            // Keeps the tip's top-left y at least its own height in the upper half, and at most
            // Screen.height in the lower half, so it is not pushed past those screen edges.
            if(fYRelativeToScreenCenter > 0)
            {
                kPlace2.y = kReferenceNodePlace.y;
                if(kPlace2.y < kSize.y)
                {
                    kPlace2.y = kSize.y;
                }
            }
            else
            {
                kPlace2.y = kReferenceNodePlace.y + kSize.y - kReferenceNodeSize.y;
                if(kPlace2.y > Screen.height)
                {
                    kPlace2.y = Screen.height;
                }
            }



            Vector3 kPanelPlace1 = GetUIPlace(m_kActivePanelNode);

                Vector2 kPanelPlace2 = new Vector2(kPanelPlace1.x, kPanelPlace1.y);
            // Moves the whole panel by the difference between the target corner kPlace2 and the
            // sprite's current corner kPlace, keeping the panel's z.
            Vector2 kPanelPlace3 = kPanelPlace2 + kPlace2 - kPlace;
            Vector3 kPanelPlace4 = new Vector3(kPanelPlace3.x, kPanelPlace3.y, kPanelPlace1.z);
            SetUIPlace(m_kActivePanelNode, kPanelPlace4);

            // When the novice guide is checking either of these two buttons, showing the tip ends
            // the current guide task.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UIGem") || Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UIYuanLing"))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver();
            }
        }

        protected virtual void Close()
        {
            if (m_kActivePanelNode != null)
            {
                // While the novice guide is active with guide ID 51 or 77, the panel and pointer
                // panel stay visible; the active pointer below is still hidden.
                if (!((Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 51 || Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 77) && Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide))
                {
                    m_kActivePanelNode.gameObject.SetActive(false);
                    m_ActiveErduoPanel.gameObject.SetActive(false);
                }
            }
            if (m_kActiveErDuo != null)
            {
                m_kActiveErDuo.gameObject.SetActive(false);
            }

            // The group is cleared for the moment the value is set to false, because NGUI toggles
            // in a group can refuse to turn off. The original group is then restored.
            if (m_kActiveToggle != null && m_kActiveToggle.GetComponent<UIToggle>() != null)
            {
                int nGroupBackup = m_kActiveToggle.GetComponent<UIToggle>().group;
                m_kActiveToggle.GetComponent<UIToggle>().group = 0;
                m_kActiveToggle.GetComponent<UIToggle>().value = false;
                m_kActiveToggle.GetComponent<UIToggle>().group = nGroupBackup;
            }
        }

        /// <summary>
        /// Needs a descendant named Label_name with a UILabel under the active panel.
        /// </summary>
        protected virtual void SetTitle(string sTitle)
        {
            Transform kTitleNode = GetNodeInUniqueLeafNodeName(m_kActivePanelNode, "Label_name");
            UILabel kTitle = kTitleNode.GetComponent<UILabel>();
            kTitle.text = sTitle;
        }

        /// <summary>
        /// The base version shows no descriptions; subclasses override it to show them.
        /// </summary>
        protected virtual void SetDescribe(List<string> aDescribe)
        {

        }

        protected virtual void SetActiveNodeInStyle(string sTitle, List<string> aDescribe, Dictionary<string, UIEventListener.VoidDelegate> kButtonTable)
        {
            // The base ignores its arguments and always uses Panel_normal. m_ActiveErduoPanel must
            // already be assigned here.
            m_kActivePanelNode = GetNodeInUniqueLeafNodeName("Panel_normal");
            m_kActivePanelNode.gameObject.SetActive(true);
            m_ActiveErduoPanel.gameObject.SetActive(true);
        }

        protected virtual void SetButton(Dictionary<string, UIEventListener.VoidDelegate> kButtonTable)
        {
            int nButtonPosition = 1;
            // Entries fill Button1, Button2 and so on in the dictionary's enumeration order, and
            // each key becomes that button's label text.
            foreach (var kPair in kButtonTable)
            {
                string sButtonNameInCase = string.Format("Button{0:D}", nButtonPosition);
                Transform kButtonNode = GetNodeInUniqueLeafNodeName(m_kActivePanelNode, sButtonNameInCase);
                kButtonNode.gameObject.SetActive(true);
                Transform kButtonLableNode = kButtonNode.FindChild("Label");
                UILabel kButtonLabel = kButtonLableNode.GetComponent<UILabel>();
                if (kButtonLabel != null)
                {
                    kButtonLabel.text = kPair.Key;
                }

                // Plain assignment drops any handler left from an earlier popup. OnClickButton is
                // then added after it, so the caller's handler runs before the tip closes.
                UIEventListener.Get(kButtonNode.gameObject).onClick = kPair.Value;
                UIEventListener.Get(kButtonNode.gameObject).onClick += OnClickButton;
                ++nButtonPosition;
            }

            // Hides the unused slots up to Button3; an empty table hides all three.
            for (;nButtonPosition < 4; ++nButtonPosition)
            {
                string sButtonNameInCase = string.Format("Button{0:D}", nButtonPosition);
                Transform kButtonNode = GetNodeInUniqueLeafNodeName(m_kActivePanelNode, sButtonNameInCase);
                kButtonNode.gameObject.SetActive(false);
            }


        }

        private void OnClickButton(GameObject kButton)
        {
            Close();
        }

        #endregion
    }
}
