/*
 * Lets the player type a guild name and asks the guild manager to create that guild. Update runs
 * every frame: it removes line breaks from the input and passes changed text through the
 * dirty-word filter. The create button rejects names that contain a space, and it closes the panel
 * only when creation succeeds.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIBangPaiCreate : BangPaiPageBase
    {
        private StringTable m_stringTable;
        private EntityTemplateTable m_entityTemplateTable;
        private MagicGhostTables m_mgTables;

        private GameObject m_btnCreate;
        private GameObject m_btnCancel;
        private GameObject m_inputName;

        //脏字库
        private FilterDirtyWordTable m_FilterDirtyWordTable;
        /// <summary>
        /// Input text after removing line breaks in the current frame.
        /// </summary>
        private string m_sInput = string.Empty;
        /// <summary>
        /// Text written back after the last filtering pass; comparing against it keeps the filter
        /// from running again on unchanged text.
        /// </summary>
        private string m_sLastInput = string.Empty;
        //脏字库

        public UIBangPaiCreate()
        {
        }
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            m_mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            m_FilterDirtyWordTable = Singleton<DataTableMgr>.Instance.GetDataTable<FilterDirtyWordTable>(DataTableName.FILTERDIRTYWORD_TABLE);
        }

        public override void Start()
        {
            m_btnCreate = m_Panel.transform.FindChild("CreateBtn").gameObject;
            m_btnCancel = m_Panel.transform.FindChild("ClostBtn").gameObject;
            m_inputName = m_Panel.transform.FindChild("Input_Name").gameObject;

            GameObject background = m_Panel.transform.FindChild("Sprite_Background").gameObject;
            BoxCollider bg_collider = background.AddComponent<BoxCollider>();
            // A 2048 by 2048 collider on the background makes NGUI presses over that whole area
            // hit the background.
            bg_collider.size = new Vector3(2048.0f, 2048.0f, 1.0f);

            UIEventListener.Get(m_btnCreate).onClick += OnCreateBtnClick;
            UIEventListener.Get(m_btnCancel).onClick += OnCancelBtnClick;

            m_btnCreate.AddComponent<PlaySoundEffect>();
            m_btnCancel.AddComponent<PlaySoundEffect>();
            m_inputName.AddComponent<PlaySoundEffect>();
        }

        public override void Update()
        {
            //脏字库
            m_sInput = m_inputName.GetComponent<UIInput>().value.Replace("\n", string.Empty);
            // Line breaks are removed every frame, before the change check, so a typed or pasted
            // line break never stays in the field.
            m_inputName.GetComponent<UIInput>().value = m_sInput;
            // Once a pass has run, the field holds the filtered text and m_sLastInput equals it.
            // The next frame therefore skips filtering until the player edits the text again.
            if (m_sInput != m_sLastInput)
                if (m_inputName.GetComponent<UIInput>().value != null)
                {
                    m_inputName.GetComponent<UIInput>().value = m_FilterDirtyWordTable.FilterDirtyWord(m_sInput);
                    m_sLastInput = m_inputName.GetComponent<UIInput>().value;
                }
        }

        void OnCreateBtnClick(GameObject btn)
        {
            string guildName = m_inputName.GetComponent<UIInput>().value;
            // Only the plain space character is checked. Such a name shows the GUILD_CREATE_ERROR
            // string as a toast, and nothing is sent to the guild manager.
            if (guildName.Contains(" "))
            {
                StringTable _stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                UIMgr.instance.ShowToast(_stringTable.GetString(LocalStringIndex.GUILD_CREATE_ERROR));
                return;
            }

            // Create reports success as a bool; on false the panel stays open so the player can
            // change the name.
            bool bSucceed = m_PanelLogicObject.IGuildMgr.Create(guildName);
            if (bSucceed)
                m_PanelLogicObject.CreateGuild.Hide();
        }

        void OnCancelBtnClick(GameObject btn)
        {
            m_PanelLogicObject.CreateGuild.Hide();
        }

        
    }
}
