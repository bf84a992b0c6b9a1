/*
 * Drives the create-role screen. Awake looks up the panel's widgets and wires their clicks, and
 * Start loads the UI and runs a one-frame-delayed coroutine that shows the scene held by the
 * current CreateRoleState. While the screen is open, Update caps the name input and re-filters its
 * text whenever it changes. The create button checks the name rule by rule, raising an alert on
 * the first failure, then hands the name and the selected role type to the state. The exit button
 * goes back to login or role selection, and name length is counted as two units per character
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections;

namespace AssemblyCSharp
{
    public class UICreateRole : UILogicBase
    {
        public const string SCENEMESH = "Maps/DL/DL_01.zwres";
        public static string assetUrl = "UI/UICreateRole.zwres";
        private Transform m_randomNameButtonTransform;
        private Transform m_btnExitTransform;
        private Transform m_btnCreateTransform;
        private Transform m_roleDescTransform;
        private Transform m_roleNameTransform;

        /// <summary>
        /// This is a field initializer, so the string table is fetched when the component is
        /// constructed, before Awake runs.
        /// </summary>
        private StringTable m_stringTable
            = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
        private Dictionary<PlayerType, EntityTemplate> m_RoleEntityTemplateList = new Dictionary<PlayerType, EntityTemplate>();

        /// <summary>
        /// Assigned in Awake and read every frame by Update, so Update depends on Awake having run
        /// first.
        /// </summary>
        private FilterDirtyWordTable m_FilterDirtyWordTable;
        public void Awake()
        {
            m_FilterDirtyWordTable = Singleton<DataTableMgr>.Instance.GetDataTable<FilterDirtyWordTable>(DataTableName.FILTERDIRTYWORD_TABLE);
            // Every widget lookup below is relative to this panel.
            Transform uiRootTransform = transform.FindChild("Camera/Anchor/Panel");
            m_btnExitTransform = uiRootTransform.FindChild("Button_Fanhui");
            m_btnCreateTransform = uiRootTransform.FindChild("Button_Chuagjian");
            m_roleDescTransform = uiRootTransform.FindChild("Sprite_Di");
            m_randomNameButtonTransform = uiRootTransform.FindChild("Button_Sezi");
            m_roleNameTransform = uiRootTransform.FindChild("Input");

            UIEventListener.Get(m_btnExitTransform.gameObject).onClick += OnBtnExitClick;
            UIEventListener.Get(m_btnCreateTransform.gameObject).onClick += OnBtnCreateClick;
            UIEventListener.Get(m_randomNameButtonTransform.gameObject).onClick += OnRandomBtnClick;

            // default role desc
            Transform daokeDesc = m_roleDescTransform.FindChild("GameObject_Daoke");
            Transform fangshiDesc = m_roleDescTransform.FindChild("GameObject_Fangshi");
            Transform cikeDesc = m_roleDescTransform.FindChild("GameObject_Cike");

            // The Daoke description is visible until a role is bound, and BindRoleUI switches it
            // after that.
            daokeDesc.gameObject.SetActive(true);
            fangshiDesc.gameObject.SetActive(false);
            cikeDesc.gameObject.SetActive(false);
        }

       

        public void Start()
        {
            // 载入UI
            ChangeUi(typeof(UICreateRole));
            StartCoroutine(Init());
            // 开始对 UI 播放声音
            BeginUi(gameObject);
        }
        #region

        IEnumerator Init()
        {
            // Yielding a value waits one frame before the client state is read.
            yield return 1;
            // The `as` cast gives null if the machine is in any other state, so this code expects
            // the create-role state to be current.
            CreateRoleState state = GameClient.Instance.ClientFSM.CUR_STATE as CreateRoleState;

            state.IDirectCreateRole.ShowScene();
			
            UIMgr.instance.IsMyControl = false;
			UIMgr.instance.SetCenterFlower(false);
        }
        #endregion

        void BindRoleUI(string roleName)
        {
            EntityTemplateTable entityTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            // The parse ignores case, and a name that matches no PlayerType member throws.
            PlayerType roleType = (PlayerType)Enum.Parse(typeof(PlayerType), roleName, true);
            EntityTemplate playerEntity = entityTable.GetPlayerTemplate(roleType);

            Transform daokeDesc = m_roleDescTransform.FindChild("GameObject_Daoke");
            Transform fangshiDesc = m_roleDescTransform.FindChild("GameObject_Fangshi");
            Transform cikeDesc = m_roleDescTransform.FindChild("GameObject_Cike");

            // All three are hidden first so that exactly one stays visible, or none for a type the
            // switch does not list.
            daokeDesc.gameObject.SetActive(false);
            fangshiDesc.gameObject.SetActive(false);
            cikeDesc.gameObject.SetActive(false);
            switch (roleType)
            {
                case PlayerType.FENCER:
                    daokeDesc.gameObject.SetActive(true);
                    break;
                case PlayerType.ASSASSIN:
                    cikeDesc.gameObject.SetActive(true);
                    break;
                case PlayerType.ALCHEMIST:
                    fangshiDesc.gameObject.SetActive(true);
                    break;
                default:

                    break;
            }
        }

        void OnRandomBtnClick(GameObject btnRandomName)
        {
            RandomNameTable randomNameTable = Singleton<DataTableMgr>.Instance.GetDataTable<RandomNameTable>(DataTableName.RANDOM_NAME_TABLE);
            string roleName = randomNameTable.GetRandomName();
            // GetNameLength doubles the character count, so this redraws until the name has at
            // most four characters. For example, a five-character name scores 10 and is drawn
            // again.
            while (GetNameLength(roleName) > 8)
            {
                roleName = randomNameTable.GetRandomName();
            }
            UIInput roleNameComp = m_roleNameTransform.GetComponent<UIInput>();
            roleNameComp.value = roleName;
        }

        void OnBtnExitClick(GameObject btnExit)
        {
            UIMgr.instance.CloseUi<UICreateRole>();
            // With no roles on record there is nothing to select, so the client returns to login.
            if (Singleton<GameInfo>.Instance.RoleList.Count == 0)
            {
                GameClient.Instance.GotoState(ClientState.Login);
            }
            else
            {
                GameClient.Instance.GotoState(ClientState.SelectRole);
        }

            //按钮触发音效
            SoundManager.instance.PlaySoundEffect("ReturnButtonSound");
        }

        void OnBtnCreateClick(GameObject btnCreateRole)
        {
            CreateRoleState state = GameClient.Instance.ClientFSM.CUR_STATE as CreateRoleState;
            string roleName = m_roleNameTransform.GetComponent<UIInput>().value;
            RandomNameTable randomNameTable = Singleton<DataTableMgr>.Instance.GetDataTable<RandomNameTable>(DataTableName.RANDOM_NAME_TABLE);
            // Length is measured before the empty check, and under the doubled count the limit of
            // 12 below allows up to six characters.
            int len = GetNameLength(roleName);

            if (string.IsNullOrEmpty(roleName))
            {
                UIMgr.instance.CallAlertWindow(
                    m_stringTable.GetString("ROLENAME_EMPTY"));

                return;
            }
            else if (len > 12)
            {
                UIMgr.instance.CallAlertWindow(
                    m_stringTable.GetString("ROLENAME_INVAILD"));

                return;
            }
            // Full-width input is narrowed first so that full-width spaces and ampersands are
            // caught by the same tests as ASCII ones.
            string iname = ToDBC(roleName);
            if (iname.Contains(" "))
            {
                UIMgr.instance.CallAlertWindow(
                    m_stringTable.GetString("ROLENAME_ILLEGAL"));
                return;
            }
            if (iname.Contains("&"))
            {
                UIMgr.instance.CallAlertWindow(
                    m_stringTable.GetString("ROLENAME_ILLEGAL"));
                return;
            }
            // The legality test receives the narrowed name, while the asterisk check and the
            // create request use the raw input.
            if (!randomNameTable.IsNameLegal(iname))
            {
                UIMgr.instance.CallAlertWindow(
                    m_stringTable.GetString("ROLENAME_ILLEGAL"));
                return;
            }
            if (roleName.Contains("*"))
            {
                UIMgr.instance.CallAlertWindow(
                    m_stringTable.GetString("ROLENAME_ILLEGAL"));
                return;
            }

            // When the selection reports uint.MaxValue, no request is sent and no alert is shown.
            if (state.IDirectCreateRole.GetCurSelectRoleType() == uint.MaxValue)
            {
                return;
            }
            state.CreateRole(roleName, state.IDirectCreateRole.GetCurSelectRoleType());

            //按钮触发音效
            SoundManager.instance.PlaySoundEffect("IntoSound");
        }

        // 全角转半角               
        public string ToDBC(string input)
        {
            // Maps the ideographic space U+3000 (12288) to an ASCII space, and shifts the
            // full-width forms 65281 to 65374 down by 65248 into ASCII. For example, full-width
            // '!' at 65281 becomes 33.
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        string m_sLabelValue = string.Empty;
        string m_sLastLabelValue = string.Empty;
        /// <summary>
        /// Runs every frame for as long as the screen exists.
        /// </summary>
        public void Update()
        {

            UIInput roleNameComp = m_roleNameTransform.GetComponent<UIInput>();

            // Once the doubled length reaches 12, the limit is pinned to the current length so no
            // more characters fit. For example, six characters give a limit of 6, while shorter
            // input keeps a limit of 12.
            if (GetNameLength(roleNameComp.value) >= 12)
            {
                roleNameComp.characterLimit = roleNameComp.value.Length;
            }
            else
            {
                roleNameComp.characterLimit = 12;
            }

            m_sLabelValue = roleNameComp.value;
            // The filter runs only when the text differs from the value last stored. Storing the
            // filtered result keeps the next frame from filtering the same text again.
            if (m_sLabelValue != m_sLastLabelValue && roleNameComp.value != null)
            {
                roleNameComp.value = m_FilterDirtyWordTable.FilterDirtyWord(roleNameComp.value);
                m_sLastLabelValue = roleNameComp.value;
            }

        }

      
        /// <summary>
        /// Counts every character as two units, whatever its width.
        /// </summary>
        private int GetNameLength(string roleName)
        {
            int len = roleName.Length;
            char[] arr = roleName.ToCharArray();
            return 2 * len;
        }

        public void OnDestroy()
        {
            // Releases the random name table that the random-name and create handlers fetch.
            Singleton<DataTableMgr>.Instance.DestroyTable(DataTableName.RANDOM_NAME_TABLE);
        }
    }
}
