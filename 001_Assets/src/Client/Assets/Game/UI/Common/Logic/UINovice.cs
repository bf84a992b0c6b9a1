/*
 * Runs a two-page teaching panel. Start hooks the two toggles to the page handlers and stores the
 * panel's resting position as page 1. It builds page 2 by shifting that position left by the
 * horizontal gap between the two teaching nodes, then starts the looping tutorial effects and
 * hooks the close button. A toggle click springs the panel to its stored position and then
 * recenters the grid. Closing asks UIMgr to close this UI and then runs the callback stored by
 * SetAfterOperate. OnDestroy removes the close handler that Start added.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UINovice : UILogicBase
    {
        public static string assetUrl = "UI/UINovice.zwres";
        
        private UIButton m_btnClose;
        private UIToggle m_tog1;
        private UIToggle m_tog2;
        private UICenterOnChild m_coc;
        private System.Action m_dAfterOperate = null;
        /// <summary>
        /// Both are zero until Start fills them in. The page handlers spring the panel toward these
        /// local positions.
        /// </summary>
        private Vector3 m_kPage1Place = new Vector3(), m_kPage2Place = new Vector3();

        void OnPage1(GameObject kButton)
        {
            Transform panel = GetNodeInUniqueLeafNodeName("Pan_Combat Teaching");
            Transform grid = GetNodeInUniqueLeafNodeName("UIGrid");
            UICenterOnChild uicoc = grid.GetComponent<UICenterOnChild>();
            // SpringPanel moves the panel toward the page 1 position with strength 8. Recenter is
            // attached to onFinished, so the grid snaps to a child only after the spring arrives.
            SpringPanel.Begin(panel.gameObject, m_kPage1Place, 8.0f).onFinished = uicoc.Recenter;
        }
        void OnPage2(GameObject kButton)
        {
            Transform panel = GetNodeInUniqueLeafNodeName("Pan_Combat Teaching");
            Transform grid = GetNodeInUniqueLeafNodeName("UIGrid");
            UICenterOnChild uicoc = grid.GetComponent<UICenterOnChild>();
            SpringPanel.Begin(panel.gameObject, m_kPage2Place, 8.0f).onFinished = uicoc.Recenter;
		}


		void Start()
        {
            Transform tog1 = GetNodeInUniqueLeafNodeName("Panel/Toggle 1");
            UIEventListener.Get(tog1.gameObject).onClick += OnPage1;
            Transform tog2 = GetNodeInUniqueLeafNodeName("Panel/Toggle 2");
            UIEventListener.Get(tog2.gameObject).onClick += OnPage2;

            m_tog1 = tog1.GetComponent<UIToggle>();
            m_tog2 = tog2.GetComponent<UIToggle>();

            Transform panel = GetNodeInUniqueLeafNodeName("Pan_Combat Teaching");
            m_kPage1Place = panel.transform.localPosition;
            Transform nodeT1 = GetNodeInUniqueLeafNodeName("Teaching 1");
            Transform nodeT2 = GetNodeInUniqueLeafNodeName("Teaching 2");
            // Example: with Teaching 1 at x=0 and Teaching 2 at x=600, fOffX is 600, so page 2 is
            // page 1 with x reduced by 600, which moves the second node into the first node's
            // place.
            float fOffX = nodeT2.localPosition.x - nodeT1.localPosition.x;
            m_kPage2Place = m_kPage1Place;
            m_kPage2Place.x -= fOffX;


            //教学界面特效    
            GameObject gEffectGameObject = GetNodeInUniqueLeafNodeName("Panel_Effect/Effect_Common_XinShou_001").gameObject;
            gEffectGameObject.SetActive(true);
            Animation anim = gEffectGameObject.transform.FindChild("Effect_Common_XinShou_001").animation;
            string strAnim = "Effect_Common_XinShou_001";
            // The wrap mode is set before Play so the effect clip keeps repeating while the panel
            // is open.
            anim[strAnim].wrapMode = WrapMode.Loop;
            anim.Play("Effect_Common_XinShou_001");

            //教学界面特效
            GameObject gArrowGameObject = GetNodeInUniqueLeafNodeName("Panel_Effect/Effect_Common_XinShou_003").gameObject;
            gArrowGameObject.SetActive(true);


            Transform close = transform.FindChild("Camera/Anchor/Button_Close/Btn_Close");
            UIEventListener.Get(close.gameObject).onClick += OnClose;

            BeginUi(this.gameObject);
		}

        void OnClose(GameObject btn)
        {
            UIMgr.instance.CloseUi<UINovice>();
            // The callback runs after CloseUi has been requested. A null value means no follow-up
            // action was registered.
            if (null != m_dAfterOperate)
            {
                m_dAfterOperate();
            }
        }
        
        void SetToggle()
        {
            // Parses the centered child's name from character 9 onward as a number. A value of 1
            // checks toggle 1, and any other value checks toggle 2. A name with nine or fewer
            // characters, or with a non-numeric tail, throws.
            bool b = System.Convert.ToUInt32(m_coc.centeredObject.name.Substring(9)) == 1;
            m_tog1.value = b;
            m_tog2.value = !b;
        }

        void OnDestroy()
        {
            Transform close = transform.FindChild("Camera/Anchor/Button_Close/Btn_Close");
            // Removes the handler added in Start, so the close button's listener no longer refers
            // to this component.
            UIEventListener.Get(close.gameObject).onClick -= OnClose;
        }
		void SetAfterOperate(System.Action dAfterOperate)
		{
			m_dAfterOperate = dAfterOperate;
		}
    }
}
