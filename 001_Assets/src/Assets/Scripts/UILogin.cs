/*
 * Runs the login screen. Awake finds the panels under Camera/Anchor, hides the register and update
 * panels, hooks up the NGUI listeners, and starts the intro music once its bundle has loaded.
 * Start fills in the server label, restores saved credentials from PlayerPrefs and decides which
 * panels to show. The server label's text is shared state: every login handler reads it back and
 * resolves it through SelectServerState.GetServerInfo. Each login path checks that the client
 * state machine is in LOGIN before calling LoginState. The activation-code path instead posts the
 * code over HTTP and acts on a state digit in the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class UILogin : UILogicBase
	{
		public static string assetUrl = "UI/UILogin.zwres";

        private Transform m_LoginScene;
        private Transform m_registerPanelTransform;
        private Transform m_loginPanelTransform;
		private Transform m_updatePanelTransform;
        private Transform m_JiHuoMaTransform;
		private Transform m_btnSwitchServer;
        private Transform m_btnLoginGame;
        private Transform m_btnToRegister;
        private Transform m_btnQuickLogin;
		private Transform m_LoginAccountName;
		private Transform m_LoginPassword;
		private Transform m_LoginServer;
		/// <summary>
		/// Toggle under Object_2. Its value decides whether SaveAccountInfoToPlayerPres stores the
		/// password or deletes it.
		/// </summary>
		private Transform m_SavePassword;
		/// <summary>
		/// Label whose text is the server selection that every login button reads back, so this
		/// text has to match a name GetServerInfo knows.
		/// </summary>
		private Transform m_serverTransform;
		/// <summary>
		/// Same Input node as m_LoginAccountName's Input child. OnPasswordClick reads its value to
		/// compare with the saved account.
		/// </summary>
		private Transform m_UserInput;
		private Transform m_JiHuoMaInput;
		
		private Transform m_registerAccountName;
		private Transform m_registerPassword;
		private Transform m_registerAccount;

		/// <summary>
		/// Panel_Xinanniu under Anchor_Xia. It holds the SDK enter button and a second
		/// switch-server button, and stays visible even when the account form is hidden.
		/// </summary>
		private Transform m_LoginPanel;

		private Transform m_btnReturnLogin;
		private Transform m_btnRegister;
		private bool m_accountChanged;

		private bool m_isResetPassword = false;
		/// <summary>
		/// Read by Start to decide the initial active state and by Update to reactivate the object
		/// once.
		/// </summary>
		private bool m_bLoadFinished;

		public void Awake ()
		{
			ChangeUi (typeof (UILogin));
            SoundEffectTable table = Singleton<DataTableMgr>.Instance.GetDataTable<SoundEffectTable>(DataTableName.SOUND_EFFECT_TABLE);
            string musicName = table.GetSoundPosition("IntroBGM");
            string strRealyPathName = SoundManager.ReplaceSoundNameOnPC(musicName) ;


            // The music plays from the bundle callback, so the sound is only started after its
            // bundle has finished loading.
            string[] BundleList = new string[] { strRealyPathName };
            ResMgr.instance.StartLoadBundleList(BundleList, delegate()
            { 
                    SoundManager.instance.PlayBackgroundMusic(strRealyPathName);
            });

			Transform anchor = this.transform.FindChild("Camera/Anchor");
			m_registerPanelTransform = anchor.FindChild("Panel_ZhuCe");
			m_loginPanelTransform = anchor.FindChild("Panel_DengLu") ;
			m_updatePanelTransform = anchor.FindChild("Panel_GengXin");
            m_JiHuoMaTransform = anchor.FindChild("Panel_Jihuoma");
			m_LoginPanel = transform.FindChild("Camera/Anchor_Xia/Panel_Xinanniu");
			// The update and register panels start hidden, so the login form, or the activation
			// panel chosen by SetPanel, is what shows first.
			m_updatePanelTransform.gameObject.SetActive (false);

            m_registerPanelTransform.gameObject.SetActive(false);
            m_btnToRegister = m_loginPanelTransform.FindChild("Object_3/Button_ZhuCe");
            m_btnQuickLogin = m_loginPanelTransform.FindChild("Object_3/Button_KuaiSuJinRu");
            m_LoginAccountName = m_loginPanelTransform.FindChild("Object_1");
            m_LoginPassword = m_loginPanelTransform.FindChild("Object_2");
            m_SavePassword = m_loginPanelTransform.FindChild("Object_2/Toggle");
            m_btnSwitchServer = m_loginPanelTransform.FindChild("Object_3/Button_QieHuan");
            m_btnLoginGame = m_loginPanelTransform.FindChild("Object_3/Button_DengLu");
            
            m_serverTransform = m_loginPanelTransform.FindChild("Object_3/Label_2");
            m_UserInput = m_loginPanelTransform.FindChild("Object_1/Input");
            m_JiHuoMaInput = m_JiHuoMaTransform.FindChild("Input");

            // Blanks the password display label at startup. ReadUserAccountInfo later sets the
            // input value if a password was saved.
            m_LoginPassword.FindChild("Input/Label").GetComponent<UILabel>().text = string.Empty;


            UIEventListener.Get(m_SavePassword.gameObject).onClick += delegate(GameObject go)
            {

            };

            UIEventListener.Get(m_btnToRegister.gameObject).onClick += OnToRegisterClick;
            UIEventListener.Get(m_btnQuickLogin.gameObject).onClick += OnQuickLoginClick;
            UIEventListener.Get(m_btnLoginGame.gameObject).onClick += OnLogingameClick;
            UIEventListener.Get(m_btnSwitchServer.gameObject).onClick += OnSwitchServerClick;
            UIEventListener.Get(m_LoginPassword.FindChild("Input").gameObject).onClick += OnPasswordClick ;

            // Any typing in the account field goes to OnInput, which wipes the password, so a
            // saved password is never reused under a changed account name.
            UIEventListener.Get(m_LoginAccountName.FindChild("Input").gameObject).onInput += OnInput;
            UIEventListener.Get(m_LoginAccountName.FindChild("Input").gameObject).onClick += delegate(GameObject btn)
            {
            };

            // Uses = instead of +=, so this replaces any handler already on that listener's
            // onClick rather than adding to it.
            UIEventListener.Get(m_JiHuoMaInput.gameObject).onClick = OnJiHuoMaInput ;

            m_btnReturnLogin = m_registerPanelTransform.FindChild("Object_3/Button_FanHui");
            m_btnRegister = m_registerPanelTransform.FindChild("Object_3/Button_ZhuCe");
            m_registerAccountName = m_registerPanelTransform.FindChild("Object_1");
            m_registerPassword = m_registerPanelTransform.FindChild("Object_2");

			UIEventListener.Get(m_btnReturnLogin.gameObject).onClick += OnReturnLoginClick;
			UIEventListener.Get(m_btnRegister.gameObject).onClick += OnRegisterClick;

            UIEventListener.Get(m_LoginPanel.FindChild("Button_Jinru").gameObject).onClick += OnSdkLogingameClick;
            // Both this bottom button and Button_QieHuan in the login form go to the server
            // selection screen.
            UIEventListener.Get(m_LoginPanel.FindChild("Button").gameObject).onClick += OnSwitchServerClick;

            UIEventListener.Get(m_JiHuoMaTransform.FindChild("Button_Jihuo").gameObject).onClick += OnJiHuoClick;
            // Closing the activation panel stores "active" = 1, the same value a successful
            // activation stores, then re-runs SetPanel.
            UIEventListener.Get(m_JiHuoMaTransform.FindChild("Button_X").gameObject).onClick += delegate(GameObject go)
            { 
                PlayerPrefs.SetInt("active",1);
                SetPanel();

            };
		}

		// Use this for initialization
        private void Start()
        {
            // Order matters: SetServer(null) first shows GameInfo.SelectServer, then
            // ReadUserAccountInfo overwrites both server labels with the last saved server if one
            // exists.
            SetServer(null);
            SetEffectPosition () ;
	       ReadUserAccountInfo ();
            SetPanel();
            
			BeginUi (gameObject);
            gameObject.SetActive(!m_bLoadFinished);
            // Table loading is deferred to a coroutine so it starts after this first frame of the
            // login UI.
            StartCoroutine(DelayInitTables());
		}
        private void SetPanel()
        {
            int active = 1;
            if (active == 1)
            {
                m_LoginPanel.gameObject.SetActive(true);

                // The account and password form shows only while GameInfo.SDKMsg is empty. After
                // LoginResult stores an SDK message, only the bottom panel with the SDK enter
                // button remains.
                m_loginPanelTransform.gameObject.SetActive(string.IsNullOrEmpty(Singleton<GameInfo>.Instance.SDKMsg));
                m_JiHuoMaTransform.gameObject.SetActive(false);
            }
            else
            {
                m_LoginPanel.gameObject.SetActive(false);

                m_loginPanelTransform.gameObject.SetActive(false);
                m_JiHuoMaTransform.gameObject.SetActive(true);
            }
        }
        private void SetEffectPosition()
        {
            // Width over height. For example, 1024x768 gives 1.3333, which is within 0.001 of 4/3
            // and moves the panels. 1280x720 gives 1.7778 and leaves the layout as authored.
            float rate = (float)Screen.width / (float)Screen.height;
            if (System.Math.Abs(rate - (4.0f / 3.0f)) <= 0.001)
            {

               
                m_LoginPanel.localPosition = new Vector3(640, 420, 0);
                transform.FindChild("Camera/Anchor_Shang/Panel").localPosition = new Vector3(0, -135, 0);
            }
        }
        IEnumerator DelayInitTables()
        {
            // Yielding a plain int makes Unity resume the coroutine on the next frame, so the logo
            // is removed and the tables are loaded one frame after Start.
            yield return 2;
            DestroyImmediate(GameObject.Find("UILogo"));
            Singleton<DataTableMgr>.Instance.InitDynamicTable<SequenceTable>(DataTableName.SEQUENCE_TABLE, "DataTable/GameLogic/Client/SequenceTable.zwres");
            Singleton<DataTableMgr>.Instance.InitDynamicTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE, "GameWorld/EntityTemplateTable.zwres");

			Singleton<DataTableMgr>.Instance.InitDynamicTable<ItemDataTable>(DataTableName.ITEM_TABLE, "DataTable/DynamicProperties/items.zwres" );
			Singleton<DataTableMgr>.Instance.InitDynamicTable<MonsterDataTable>(DataTableName.MONSTER_DATA_TABLE, "DataTable/DynamicProperties/monsters.zwres" );
            Singleton<DataTableMgr>.Instance.InitDynamicTable<BuffEventTable>(DataTableName.BUFF_EVENT_TABLE, "DataTable/GameLogic/Client/BuffEventTable.zwres");
        
		}
		

		
		private void OnRegisterAccountClick (GameObject btnRegister)
		{

		}

        /// <summary>
        /// Called on each input into the account name field. It clears the password value, its
        /// label and the save toggle, so a later login cannot send the previous account's password.
        /// </summary>
        private void OnInput(GameObject go, string content)
        {
            m_LoginPassword.FindChild("Input").GetComponent<UIInput>().value = string.Empty;
            m_LoginPassword.FindChild("Input/Label").GetComponent<UILabel>().text = string.Empty;
            m_LoginPassword.FindChild("Toggle").GetComponent<UIToggle>().value = false;
        }

        private void OnSdkClick(GameObject go)
        {
        }

        /// <summary>
        /// A null argument falls back to GameInfo.SelectServer. The same name is written to both
        /// the form label and the bottom button's label so they stay in step.
        /// </summary>
        private void SetServer(ServerInfo serverInfo)
        {
            UILabel serverLabel = m_serverTransform.GetComponent<UILabel>();
            UILabel loginserverLabel = m_LoginPanel.FindChild("Button/Label").GetComponent<UILabel>() ;
            if (serverInfo == null)
            {
                serverInfo = Singleton<GameInfo>.Instance.SelectServer;
            }
            serverLabel.text = serverInfo.ServerName;
            loginserverLabel.text = serverInfo.ServerName;
        }
        private void OnLogingameClick(GameObject btnLogin)
        {
            // The account name is read from the input's display label, not UIInput.value.
            // ReadUserAccountInfo restores it into that label, so both sides use the same text.
            string username = m_LoginAccountName.FindChild("Input/Label").GetComponent<UILabel>().text;
            string pwd = m_LoginPassword.FindChild("Input").GetComponent<UIInput>().value;
            string serverName = m_serverTransform.GetComponent<UILabel>().text;
            // Looked up before validation, but only stored into GameInfo once both fields are
            // non-empty.
            ServerInfo selectServer = SelectServerState.GetServerInfo(serverName);

                if (string.IsNullOrEmpty(username))
                {
                    UIMgr.instance.CallAlertWindow("请输入帐号！");
                    return; 
                }

                if (string.IsNullOrEmpty(pwd))
                {
                    UIMgr.instance.CallAlertWindow("请输入密码！");
                    return;
                }
                // Credentials and the escaped server name are saved before the state check, so
                // they persist even if the client is not in LOGIN.
                SaveAccountInfoToPlayerPres();

                Singleton<GameInfo>.Instance.SelectServer = selectServer;
                ClientStateBase curState = GameClient.Instance.ClientFSM.CUR_STATE;
                if (curState.STATE == Client_States.LOGIN)
                {
                    (curState as LoginState).Login(username, pwd);
                }
                else
                {
                    UnityEngine.Debug.LogError("客户端状态不正确");
                }
        }

        /// <summary>
        /// The SDK path needs no typed credentials. It requires both GameInfo.SDKMsg and UserID to
        /// be set, otherwise it shows a toast and stops. The selected server is stored before that
        /// check.
        /// </summary>
        private void OnSdkLogingameClick(GameObject go)
        {
             string serverName = m_serverTransform.GetComponent<UILabel>().text;
             ServerInfo selectServer = SelectServerState.GetServerInfo(serverName);
                Singleton<GameInfo>.Instance.SelectServer = selectServer;

                ClientStateBase curState = GameClient.Instance.ClientFSM.CUR_STATE;               
                if (curState.STATE == Client_States.LOGIN)
                {
                    if (string.IsNullOrEmpty(Singleton<GameInfo>.Instance.SDKMsg )
                        || string.IsNullOrEmpty(Singleton<GameInfo>.Instance.UserID))
                    {
                        UIMgr.instance.ShowToast("请先登录平台！");
                        return;
                    }
                    (curState as LoginState).SdkLogin();
                    
                }
                else
                {
                    UnityEngine.Debug.LogError("客户端状态不正确");
                }


        }

        /// <summary>
        /// Closes this UI and opens UISelectServer. Start runs again when the login UI is shown
        /// anew and re-reads the server label from GameInfo.SelectServer.
        /// </summary>
        private void OnSwitchServerClick(GameObject btnSwitchServer)
        {
            UIMgr.instance.CloseUi<UILogin>();
            UIMgr.instance.ShowUi<UISelectServer>();
            SoundManager.instance.PlaySoundEffect("IntoSound");

        }

        private void OnToRegisterClick(GameObject btnRegister)
        {
            m_loginPanelTransform.gameObject.SetActive(false);
            m_registerPanelTransform.gameObject.SetActive(true);
        }

		private void OnRegisterClick (GameObject btnRegister)
        {
		}

        private void OnReturnLoginClick(GameObject btnLogin)
        {
            m_loginPanelTransform.gameObject.SetActive(true);
            m_registerPanelTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Quick login does no field checks. It only stores the server resolved from the label and,
        /// in the LOGIN state, calls LoginState.QuickLogin.
        /// </summary>
        private void OnQuickLoginClick(GameObject btn)
        {
            string serverName = m_serverTransform.GetComponent<UILabel>().text;
            ServerInfo selectServer = SelectServerState.GetServerInfo(serverName);
            Singleton<GameInfo>.Instance.SelectServer = selectServer;
                ClientStateBase curState = GameClient.Instance.ClientFSM.CUR_STATE;
                if (curState.STATE == Client_States.LOGIN)
                {
                    (curState as LoginState).QuickLogin();
                }
                else
                {
                    UnityEngine.Debug.LogError("客户端状态不正确");
                }
        }

        private void OnJiHuoMaInput(GameObject btn)
        {
            // Hides the Sprite child of the activation input when the input is clicked.
            m_JiHuoMaInput.transform.FindChild("Sprite").gameObject.SetActive(false);

        }
        private void OnJiHuoClick(GameObject btn)
        {
            ClientStateBase curState = GameClient.Instance.ClientFSM.CUR_STATE;
            if (curState.STATE == Client_States.LOGIN)
            {                
                UIInput jihuoInput = m_JiHuoMaInput.GetComponent<UIInput>();
                string jihuoma = jihuoInput.value;
                // An empty code only shows a toast. A non-empty code is sent by the SendJiHuoMsg
                // coroutine, so the click returns before the reply arrives.
                if (string.IsNullOrEmpty(jihuoma))
                {
                    UIMgr.instance.ShowToast("请输入激活码！");
                }
                else
                {
                    StartCoroutine(SendJiHuoMsg(jihuoma));
                }

            }
            else
            {
                UnityEngine.Debug.LogError("客户端状态不正确");
            }
        }
        IEnumerator SendJiHuoMsg(string jihuoma)
        {
            // The request goes to the URL held in SelectServerState.m_ActiveServer. Because a
            // WWWForm is passed, WWW sends a POST with the activation_code and type fields.
            string httpadd = SelectServerState.m_ActiveServer ;
            WWWForm form = new WWWForm();
            form.AddField("activation_code", jihuoma);
            form.AddField("type", 1);
          
            WWW getData = new WWW(httpadd, form);
            yield return getData;
            // A transport error shows the same failure toast as the parameter-error results below.
            if (getData.error != null)
            {
                Debug.Log(getData.error);
                UIMgr.instance.ShowToast("激活失败！");
            }
            else
            {
                Debug.Log(getData.text);
                int pos = getData.text.IndexOf("state");
                // Takes the single character 8 positions after the start of the first "state" in
                // the reply and parses it. Only one digit is read, so the result is in 0 to 9
                // before the cast to ActiveResult.
                int activestate = int.Parse(getData.text.Substring(pos + 8, 1));
                // Values without a case here fall through the switch with no toast and no change
                // to the panels.
                switch ((ActiveResult)activestate)
                {
                    case ActiveResult.RET_SUCCESS:
                        // Success records "active" = 1 and calls SetPanel so the screen switches
                        // back to the login panels.
                        PlayerPrefs.SetInt("active", 1);
                        SetPanel();
                        break;
                    case ActiveResult.RET_NOT_POST:
                    case ActiveResult.RET_NOT_TAKE_PARA:
                    case ActiveResult.RET_PARA_WRONG:
                        UIMgr.instance.ShowToast("激活失败！");
                        break;
                    case ActiveResult.RET_CODE_NOT_EXIST:
                        UIMgr.instance.ShowToast("该激活码不存在！");
                        break;
                    case ActiveResult.RET_CODE_USED:
                        UIMgr.instance.ShowToast("该激活码已经被使用！");
                        break ;

                } 
            }
        
        }
		/// <summary>
		/// Restores each of the three saved values independently and returns true if any of them
		/// was non-empty. An empty saved password also turns the save toggle off.
		/// </summary>
		private bool ReadUserAccountInfo()
        {
            string userName = PlayerPrefs.GetString("accountname");
            string pwd = PlayerPrefs.GetString("pwd");
            // The server name was stored escaped by SaveAccountInfoToPlayerPres, so it is
            // unescaped here before it goes back into the labels.
            string serverName = WWW.UnEscapeURL(PlayerPrefs.GetString("lastserver"));
            bool result = false;
            if (!string.IsNullOrEmpty(userName))
            {
                m_LoginAccountName.FindChild("Input/Label").GetComponent<UILabel>().text = userName;
                result = true;
            }

            if (!string.IsNullOrEmpty(pwd))
            {
                m_LoginPassword.FindChild("Input").GetComponent<UIInput>().value = pwd;
                m_SavePassword.GetComponent<UIToggle>().value = true;
                result = true;
            }
            else
            {
                m_SavePassword.GetComponent<UIToggle>().value = false;
            }

            if (!string.IsNullOrEmpty(serverName))
            {
                m_serverTransform.GetComponent<UILabel>().text = serverName;

                UILabel loginServerLabel = m_LoginPanel.FindChild("Button/Label").GetComponent<UILabel>();
                loginServerLabel.text = serverName;
                result = true;
            }

            return result;
		}

        private void SaveAccountInfoToPlayerPres()
        {
            // With the toggle off, the stored password key is deleted, so the next
            // ReadUserAccountInfo leaves the password empty.
            if (m_SavePassword.GetComponent<UIToggle>().value )
            {
                PlayerPrefs.SetString("pwd", m_LoginPassword.FindChild("Input").GetComponent<UIInput>().value);
            }
            else
            {
                PlayerPrefs.DeleteKey("pwd");
            }
            PlayerPrefs.SetString("accountname", m_LoginAccountName.FindChild("Input/Label").GetComponent<UILabel>().text);
            PlayerPrefs.SetString("lastserver", WWW.EscapeURL(m_serverTransform.GetComponent<UILabel>().text));

        }

		private void OnBtnExitClick (GameObject btnExit)
        {
            m_loginPanelTransform.gameObject.SetActive(false);
            

            SoundManager.instance.PlaySoundEffect("ReturnButtonSound");
        }

        // Update is called once per frame
        public void Update()
        {
            // Runs once per set flag: it clears the flag and then reactivates the object, so later
            // frames do nothing until the flag is set again.
            if (m_bLoadFinished)
            {
                m_bLoadFinished = false;
                gameObject.SetActive(true);
            }

        }


        private void OnInputUserNameClick(GameObject input)
        {
            Debug.Log(m_UserInput.GetComponent<UIInput>().value);

        }

        /// <summary>
        /// When the password field is clicked, compares the typed account with the saved
        /// "accountname". On a mismatch it clears the password value and the save toggle.
        /// </summary>
        private void OnPasswordClick(GameObject passwordInput)
        {
            string username = m_UserInput.GetComponent<UIInput>().value;
            if (username != PlayerPrefs.GetString("accountname"))
            {
                m_LoginPassword.FindChild("Input").GetComponent<UIInput>().value = string.Empty;
                m_LoginPassword.FindChild("Toggle").GetComponent<UIToggle>().value = false;
            }
        }

        private void ResetPassword()
        {
        }

        public void OnDestroy()
        {

        }


        /// <summary>
        /// Marks the login type as SDK and stores the message. A non-empty SDKMsg hides the account
        /// form on the next SetPanel and satisfies one of the two checks in OnSdkLogingameClick.
        /// </summary>
        private void LoginResult(string str)
        {
            Singleton<GameInfo>.Instance.m_LoginType = GameInfo.LoginType.SDKLogin;
            Singleton<GameInfo>.Instance.SDKMsg = str;
            DebugConsole.Log(str);
        }
	}

}
