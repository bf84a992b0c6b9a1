/*
 * Shows a confirm dialog: Awake caches the dialog parts, puts the panel at depth 1000 with its
 * render queue starting at 5100, hides the box and wires the buttons. Callers pass an object array
 * indexed by E_ALERTWINDOWPARAMS; plain text goes into the label, while text containing '#' goes
 * to the picture layout, which splits it into three labels and an icon type. Either confirm button
 * runs the stored confirm action and cancel runs the cancel action, and each then closes the
 * window through UIMgr.
 */
using System;
using UnityEngine;


namespace AssemblyCSharp
{
    public class UIAlertWindow : UILogicBase
    {
        public static string assetUrl = "UI/UIAlertWindow.zwres";

        UILabel m_notice;

        /// <summary>
        /// Set by each Show call from the parameter array; either may be null, in which case its
        /// button only closes the window.
        /// </summary>
        private Action m_confirmFunc;
        private Action m_cancelFunc;

        private Transform m_MainPanel;
        private Transform m_TiShiKuangPanel;
        private Transform m_btnConfirm;
        private Transform m_btnCancel;
        private Transform m_btnSingle;

        private Transform m_DaiTuPian;

        private UISprite m_ZheDangSpr;

        private void Awake()
        {
            transform.localPosition = new Vector3(0, 0, 0.2f);

            m_MainPanel = transform.FindChild("Camera/Anchor/Panel");
            m_MainPanel.GetComponent<UIPanel>().depth = 1000;
            m_MainPanel.gameObject.SetActive(true);
            // With StartAt, the panel's draw calls begin at startingRenderQueue, here 5100.
            m_MainPanel.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
            m_MainPanel.GetComponent<UIPanel>().startingRenderQueue = 5100;

            m_TiShiKuangPanel = m_MainPanel.FindChild("Object_1");
            m_TiShiKuangPanel.gameObject.SetActive(false);

            m_DaiTuPian = m_TiShiKuangPanel.FindChild("Daitupian");

            m_notice = m_TiShiKuangPanel.FindChild("Label").gameObject.GetComponent<UILabel>();
            m_btnConfirm = m_TiShiKuangPanel.FindChild("Button_QueDingLeft");
            m_btnCancel = m_TiShiKuangPanel.FindChild("Button_QuXiao");
            m_btnSingle = m_TiShiKuangPanel.FindChild("Button_QueDingCenter");

            UIEventListener.Get(m_btnConfirm.gameObject).onClick += OnConfirm;
            UIEventListener.Get(m_btnCancel.gameObject).onClick += OnCancel;
            // The centred single button shares OnConfirm with the left confirm button.
            UIEventListener.Get(m_btnSingle.gameObject).onClick += OnConfirm;

            BeginUi(gameObject);
        }

        /// <summary>
        /// Runs the confirm action, if one is set, before asking UIMgr to close this window.
        /// </summary>
        public void OnConfirm(GameObject btn)
        {
            if (m_confirmFunc != null)
            {
                m_confirmFunc();
            }

            UIMgr.instance.CloseUi<UIAlertWindow>();
        }
        public void OnCancel(GameObject btn)
        {
            if (m_cancelFunc != null)
            {
                m_cancelFunc();
            }

            UIMgr.instance.CloseUi<UIAlertWindow>();
        }

        /// <summary>
        /// Content containing '#' is repacked into a new five-slot array with SPRTYPE set to None
        /// and passed to ShowSprAlertWindow, which then reads the icon type from the text; other
        /// content is shown as plain text. The single-button slot must hold a boxed bool and the
        /// action slots an Action or null, or the casts throw.
        /// </summary>
        public void ShowAlertWindow(object[] paramaters)
        {
            String sParams = (String)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONTENT];
            if (sParams.Contains("#") == true)
            {
                //判断内容中是否含有#符号
                object[] paramater = new object[5];
                paramater[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONTENT] = paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONTENT];
                paramater[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONFIRMFUNC] = paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONFIRMFUNC];
                paramater[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CANCELFUNC] = paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CANCELFUNC];
                paramater[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_SINGLEBUTTON] = paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_SINGLEBUTTON];
                paramater[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_SPRTYPE] = AlertWindowSprType.None;
                this.ShowSprAlertWindow(paramater);
            } 
            else
            {
                m_TiShiKuangPanel.gameObject.SetActive(true);
                m_notice.text = (String)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONTENT];
                m_confirmFunc = (Action)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONFIRMFUNC];
                m_cancelFunc = (Action)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CANCELFUNC];
                bool bSingleButton = (bool)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_SINGLEBUTTON];
                m_btnConfirm.gameObject.SetActive(!bSingleButton);
                m_btnCancel.gameObject.SetActive(!bSingleButton);
                m_btnSingle.gameObject.SetActive(bSingleButton);
            }
        }

        public void ShowSprAlertWindow(object[] paramaters)
        {
            m_TiShiKuangPanel.gameObject.SetActive(true);
            m_notice.gameObject.SetActive(false);
            m_DaiTuPian.gameObject.SetActive(true);

            // When the type is None, the fourth '#' field is parsed as an integer and cast to the
            // type, so such text needs at least four fields with a number in the fourth; e.g.
            // "a#b#c#2" fills the labels with a, b and c and takes type 2.
            AlertWindowSprType eSprType = (AlertWindowSprType)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_SPRTYPE];

            String sParams = (String)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONTENT];
            String[] saParams = sParams.Split('#');
            if (eSprType == AlertWindowSprType.None)
            {
                int iParam2Int = Int32.Parse(saParams[3]);
                eSprType = (AlertWindowSprType)iParam2Int;
            }

            m_DaiTuPian.FindChild("Label1").GetComponent<UILabel>().text = saParams[0];
            m_DaiTuPian.FindChild("Label2").GetComponent<UILabel>().text = saParams[1];
            m_DaiTuPian.FindChild("Label3").GetComponent<UILabel>().text = saParams[2];

            String sSprName = null;
            // A type not listed here leaves the sprite name null.
            switch (eSprType)
            {
                case AlertWindowSprType.Gold:
                    sSprName = IconName.ResGold;
                    break;
                case AlertWindowSprType.Silver:
                    sSprName = IconName.ResSilver;
                    break;
                case AlertWindowSprType.Money:
                    sSprName = IconName.ResMoney;
                    break;
                case AlertWindowSprType.Tire:
                    sSprName = IconName.ResTire;
                    break;
                case AlertWindowSprType.SkillPoint:
                    sSprName = IconName.ResSkillPoint;
                    break;
                case AlertWindowSprType.BangPaiCaiFu:
                    sSprName = IconName.ResBangPaiCaiFu;
                    break;

            }

            m_DaiTuPian.FindChild("Sprite").GetComponent<UISprite>().spriteName = sSprName;

            m_confirmFunc = (Action)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CONFIRMFUNC];
            m_cancelFunc = (Action)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_CANCELFUNC];
            // Same button choice as the plain layout: true shows only the centred button, false
            // shows confirm and cancel.
            bool bSingleButton = (bool)paramaters[(int)E_ALERTWINDOWPARAMS.ALERTWINDOWPARAMS_SINGLEBUTTON];
            m_btnConfirm.gameObject.SetActive(!bSingleButton);
            m_btnCancel.gameObject.SetActive(!bSingleButton);
            m_btnSingle.gameObject.SetActive(bSingleButton);
        }

        /// <summary>
        /// Removes the three click handlers added in Awake.
        /// </summary>
        public void OnDestroy()
        {
            UIEventListener.Get(m_btnConfirm.gameObject).onClick -= OnConfirm;
            UIEventListener.Get(m_btnCancel.gameObject).onClick -= OnCancel;
            UIEventListener.Get(m_btnSingle.gameObject).onClick -= OnConfirm;
        }
    }
}
