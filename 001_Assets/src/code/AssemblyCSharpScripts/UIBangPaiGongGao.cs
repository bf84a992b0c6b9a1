/*
 * Edits the guild notice. OnShow loads the current notice into the input and focuses it, confirm
 * sends the input text through ChangeGuildNotice and closes the panel, and cancel closes it
 * without sending.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIBangPaiGongGao : BangPaiPageBase
    {
        private GameObject m_btnConfirm;
        private GameObject m_btnCancel;
        private GameObject m_inputNotice;

        public UIBangPaiGongGao()
        {
        }
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }

        public override void Start()
        {
            m_btnConfirm = m_Panel.transform.FindChild("Button_QueDing").gameObject;
            m_btnCancel = m_Panel.transform.FindChild("Button_QuXiao").gameObject;
            m_inputNotice = m_Panel.transform.FindChild("Input_GongGao").gameObject;

            UIEventListener.Get(m_btnConfirm).onClick += OnConfirmBtnClick;
            UIEventListener.Get(m_btnCancel).onClick += OnCancelBtnClick;
        }

        public override void OnShow()
        {
            m_inputNotice.GetComponent<UIInput>().value = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.Notice;
            // Selecting the input gives it keyboard focus as soon as the panel appears.
            m_inputNotice.GetComponent<UIInput>().isSelected = true;
        }

        void OnConfirmBtnClick(GameObject btn)
        {
            // The text is sent exactly as typed, and the panel hides right after the call returns.
            m_PanelLogicObject.IGuildMgr.ChangeGuildNotice(m_inputNotice.GetComponent<UIInput>().value);

            m_PanelLogicObject.GuildGongGao.Hide();
        }

        void OnCancelBtnClick(GameObject btn)
        {
            m_PanelLogicObject.GuildGongGao.Hide();
        }


    }
}
