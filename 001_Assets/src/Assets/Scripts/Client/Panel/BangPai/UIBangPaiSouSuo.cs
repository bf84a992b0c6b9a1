/*
 * Runs a guild-search page. Init loads the string, entity-template and magic-ghost tables, and
 * Start finds the backdrop, the confirm and cancel buttons and the name input under m_Panel. Start
 * also wires the click handlers and adds sound effects. While the page is shown, Update strips
 * newlines from the input each frame. Confirm sends the cleaned name to the guild manager and
 * hides the page if that call returns true. Cancel hides it directly.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIBangPaiSouSuo : BangPaiPageBase
    {

        private StringTable m_stringTable;
        private EntityTemplateTable m_entityTemplateTable;
        private MagicGhostTables m_mgTables;

        GameObject m_BtnConfigSearch = null;
        GameObject m_BtnCancelSearch = null;

        GameObject m_EditGuildName = null;

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            m_mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
        }

        public override void Start()
        {
            //block
            BoxCollider m_BlockBox = m_Panel.transform.FindChild("Sprite_Bantoudi").gameObject.AddComponent<BoxCollider>();
            if (null != m_BlockBox)
            {
                m_BlockBox.size = new Vector3(2048.0f, 2048.0f, 0.0f);
            }
            //area
            m_BtnConfigSearch = m_Panel.transform.FindChild("ConfirmBtn").gameObject;
            m_BtnCancelSearch = m_Panel.transform.FindChild("CancelBtn").gameObject;

            m_EditGuildName = m_Panel.transform.FindChild("Input_Name").gameObject;
 

            //event listener
            UIEventListener.Get(m_BtnConfigSearch).onClick += OnQueDingBtnClick;
            UIEventListener.Get(m_BtnCancelSearch).onClick += OnCancelBtnClick;

            // The label child, also named Input_Name, is cleared so the field opens empty.
            m_EditGuildName.transform.FindChild("Input_Name").GetComponent<UILabel>().text = string.Empty;
            //sound setting
            m_BtnConfigSearch.AddComponent<PlaySoundEffect>();
            m_BtnCancelSearch.AddComponent<PlaySoundEffect>();
            m_EditGuildName.AddComponent<PlaySoundEffect>();
        }

        public override void Update()
        {
            if (!(IsShow()))
            {
                return;
            }
            // Newlines from pressing Enter are removed and written back each frame, so the field
            // stays on one line.
            string strNameOne = m_EditGuildName.GetComponent<UIInput>().value.Replace("\n", string.Empty);
            m_EditGuildName.GetComponent<UIInput>().value = strNameOne;

        }

        public void OnQueDingBtnClick(GameObject btn)
        {
            // The name is cleaned again so the submitted value has no newline typed since the last
            // Update.
            string guildName = m_EditGuildName.GetComponent<UIInput>().value.Replace("\n", string.Empty);
            m_EditGuildName.GetComponent<UIInput>().value = guildName;



            bool search = m_PanelLogicObject.IGuildMgr.QuerySearchGuild(guildName);
            // On false the page stays open and the player can edit the name.
            if (search)
            {
                m_PanelLogicObject.SouSuoGuild.Hide();
            }

        }


        public void OnCancelBtnClick(GameObject btn)
        {
            m_PanelLogicObject.SouSuoGuild.Hide();
        }
    
    }
}
