/*
 * Tip panel whose text and position are set from outside, and Start caches the label, so
 * SetContent needs Start to have run first. While it is shown, any screen press hides it, and the
 * listener is removed on hide so that presses no longer reach a hidden tip.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIJiangLiTips:UIJiangLiPageBase
    {
        
        UILabel m_LabelContent;
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }

        public override void Start()
        {
            m_LabelContent = m_Panel.transform.FindChild("Label_TiTou").GetComponent<UILabel>();
        }


        public void SetPosition(Vector3 vPos)
        {
            m_Panel.transform.position = vPos;
        }

        public void SetContent(string strContent)
        {
            m_LabelContent.text = strContent;
        }


        public override void OnShow()
        {
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
        }

        public override void OnHide()
        {
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }

        public override void OnParentClose()
        {
        }

        void OnPressScreen(GameObject kGameObject)
        {
            Hide();
        }
    }
}
