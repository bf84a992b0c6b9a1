/*
 * Drives the in-battle skill bar: one common-attack button and four slot buttons filled from the
 * local player's equipped skills. Start caches the buttons, fills them through RefreshAllButtons
 * and RefreshSkillButtons, and hands three of them to the novice guide. SetSkillICO shows or hides
 * each button and renames it to its skill ID, which the press handlers later parse back to know
 * what to cast. RefreshSkillButtons builds m_SkillDataList and m_CDMasks in step, and Update walks
 * both by the same index each frame to draw cooldown fills. A static visibility flag outlives the
 * window and is pushed into it while it is open.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    class UISkillButton : UILogicBase
    {
        /// <summary>
        /// Panel holding every button; cached in Start and switched as a whole by CloseButton and
        /// OpenButton.
        /// </summary>
        private Transform m_buttonRootTransform = null;

        public static string assetUrl = "UI/UISkillButton.zwres";

        /// <summary>
        /// Static, so a value set while the window is closed is still applied by Start when the
        /// window next opens.
        /// </summary>
        private static bool m_bSkillButtonVisible = true;

        public static bool p_bSkillButtonVisible 
        {
            get { return m_bSkillButtonVisible; }
            set
            {
                m_bSkillButtonVisible = value;
                // The setter only forwards while the window is open, and it reaches SetVisibility
                // by method name, so renaming that method breaks this call.
                if (UIMgr.instance.IsOpen<UISkillButton>())
                {
                    UIMgr.instance.SendMessage<UISkillButton>("SetVisibility");
                }
            }
        }

        /// <summary>
        /// Switches the whole Camera child, not just the button panel, so a hidden camera keeps the
        /// buttons out of view even after OpenButton.
        /// </summary>
        void SetVisibility()
        {
            transform.Find("Camera").gameObject.SetActive(m_bSkillButtonVisible);
        }
        
        public void Start()
        {
            // All four arrays are sized for Button1 to Button4 and must exist before the refresh
            // calls below index them.
            m_CDMasks = new UISprite[4];
            m_CDTimes = new float[4];
            m_timeLefts = new float[4];
            m_skillButtons = new UIButton[4];

            m_buttonRootTransform = transform.FindChild("Camera/Anchor/Panel");
            Player self = GameClient.Instance.SelfPlayer;

            //第一次常用技能
            for (int i = 0; i < m_skillButtons.Length; i++) 
            {
                // Looks buttons up by their prefab names; once SetSkillICO renames equipped
                // buttons to skill IDs this lookup would no longer find them, so it runs only
                // here.
                m_skillButtons[i] = m_buttonRootTransform.Find("Button" + (i + 1)).GetComponent<UIButton>();
            }            

            Transform btn = m_buttonRootTransform.FindChild("Button");
            m_BtnCommonSkill = btn.GetComponent<UIButton>();

            // onPress is used so that both the press and the release reach OnAttackClick.
            UIEventListener.Get(m_BtnCommonSkill.gameObject).onPress += OnAttackClick;

            // RefreshAllButtons calls RefreshSkillButtons again; the remove-then-add of the
            // handler there keeps each slot bound only once.
            RefreshSkillButtons();
            RefreshAllButtons();

            //以左下角为中心锚点，放大按钮
            transform.FindChild("Camera/Anchor").localScale = new Vector3(1.25f, 1.25f, 1.25f);

            Singleton<ZwNoviceGuideMng>.Instance.m_kCommonSkill = m_BtnCommonSkill.gameObject;
            Singleton<ZwNoviceGuideMng>.Instance.m_kOneSkillButton = m_skillButtons[0].gameObject;
            Singleton<ZwNoviceGuideMng>.Instance.m_kTwoSkillButton = m_skillButtons[1].gameObject;

            BeginUi(this.gameObject);

            // Applies the static flag in case it changed while the window was closed.
            transform.Find("Camera").gameObject.SetActive(m_bSkillButtonVisible);

            // Removed again in OnDestroy so the event stops calling into a destroyed window.
            EventCenter.Instance.m_dSceneReadyEvent += OnSceneReady;

        }

        /// <summary>
        /// Redraws the common attack, then the slots; uint.MaxValue from CommoAttack means no
        /// common attack, and the button then stays hidden by ClearCommonAttack.
        /// </summary>
        public void RefreshAllButtons()
        {
            uint uiCommon = uint.MaxValue;
            // Clearing first means a missing or failed skill leaves the button hidden rather than
            // still showing the previous icon.
            ClearCommonAttack();

            uiCommon = GameClient.Instance.SelfPlayer.CommoAttack();
            if (uiCommon != uint.MaxValue)
            {
                Skill attack = Singleton<SkillFactory>.Instance.CreateSkill(uiCommon);
                if (null != attack)
                {
                    SetCommonAttack(attack);
                }
                else
                {
                    DebugConsole.LogError("Create Skill Failed SkillID:" + uiCommon);
                }
            }
            RefreshSkillButtons();
        }


        /// <summary>
        /// Maps slot keys 1 to 4 of the equipped list to buttons 0 to 3 and packs the equipped ones
        /// to the front of m_CDMasks and m_SkillDataList. With slots 1 and 3 equipped, m_CDMasks[0]
        /// is Button1's mask, m_CDMasks[1] is Button3's, and the list holds two entries with
        /// m_nIndex 0 and 2. Entries of m_CDMasks past the list count remain from earlier calls and
        /// Update does not read them.
        /// </summary>
        private void RefreshSkillButtons()
        {
            Dictionary<uint, Skill> equipSkill = GameClient.Instance.SelfPlayer.EquipSkillList();

            m_SkillDataList.Clear();

            uint uiEquipIndex = 0;
            uint uiActiveIndex = 0;
            for (; uiEquipIndex < (uint)m_skillButtons.Length; uiEquipIndex++)
            {
                if (equipSkill.ContainsKey(uiEquipIndex + 1))
                {
                    SetSkillICO(m_skillButtons[uiEquipIndex], equipSkill[uiEquipIndex + 1]);

                    m_CDMasks[uiActiveIndex] = m_skillButtons[uiEquipIndex].transform.FindChild("Sprite_Cooling").GetComponent<UISprite>();
                    // Starts full; Update then sets the real fill or hides the mask each frame.
                    m_CDMasks[uiActiveIndex].fillAmount = 1;

                    // Removing before adding keeps exactly one handler per button across repeated
                    // refreshes.
                    UIEventListener.Get(m_skillButtons[uiEquipIndex].gameObject).onPress -= OnSkillButtonClick;
                    UIEventListener.Get(m_skillButtons[uiEquipIndex].gameObject).onPress += OnSkillButtonClick;

                    SkillData data = new SkillData(equipSkill[uiEquipIndex + 1].SkillId, (int)uiEquipIndex);
                    m_SkillDataList.Add(data);

                    uiActiveIndex++;
                }
                else
                {
                    // An empty slot is hidden and its collider disabled.
                    SetSkillICO(m_skillButtons[uiEquipIndex], null);
                }
            }
        }

        public void ClearCommonAttack()
        {
            SetSkillICO(m_BtnCommonSkill.transform, null);
        }

        public void SetCommonAttack(Skill commonSkill)
        {
            SetSkillICO(m_BtnCommonSkill.transform, commonSkill);
        }
        
        /// <summary>
        /// A press casts the common attack and, if it went through during auto combat, pauses auto
        /// control; a release passes the same skill to ReleaseBeat and restarts paused auto combat
        /// through Reset. The skill ID is read again on each call.
        /// </summary>
        private void OnAttackClick(GameObject button, bool press)
        {
            m_onPress = press;
            uint commonAttack = GameClient.Instance.SelfPlayer.CommoAttack();
            if (m_onPress)
            {
                m_time = Time.time;
                bool bDone = GameClient.Instance.SelfPlayer.PlayerSkillMgr.UseSkill(commonAttack, press);
                if (bDone && GameClient.Instance.SelfPlayer.IsAutoCombat)
                {
                    if (!GameClient.Instance.SelfPlayer.AutoCtrl.IsPaused)
                    {
                        GameClient.Instance.SelfPlayer.AutoCtrl.Pause();
                    }
                }
            }
            else
            {
                //short press
                GameClient.Instance.SelfPlayer.p_kPerformerController.ReleaseBeat(commonAttack);

                if (GameClient.Instance.SelfPlayer.IsAutoCombat)
                {
                    if (GameClient.Instance.SelfPlayer.AutoCtrl.IsPaused)
                    {
                        GameClient.Instance.SelfPlayer.AutoCtrl.Reset();
                    }
                }
            }
        }

        void OnSkillButtonClick(GameObject btn, bool press)
        {
            // The button name is the skill ID written by SetSkillICO; empty slots are hidden with
            // their collider off, so they get no presses.
            uint uiSkillID = uint.Parse(btn.name);
            bool bDone = GameClient.Instance.SelfPlayer.PlayerSkillMgr.UseSkill(uiSkillID, press);

            // Unlike the common attack, a successful slot press during running auto combat calls
            // Reset instead of Pause, and a release does nothing more here.
            if (press && bDone)
            {
                if (GameClient.Instance.SelfPlayer.IsAutoCombat)
                {
                    //auto combat at first
                    if (!GameClient.Instance.SelfPlayer.AutoCtrl.IsPaused)
                    {
                        GameClient.Instance.SelfPlayer.AutoCtrl.Reset();
                    }
                }
            }
        }
        
        void Update()
        {
            if (GameClient.Instance.SelfPlayer.PlayerSkillMgr == null)
            {
                return;
            }

            // Index i runs over the packed entries, so m_CDMasks[i] and m_SkillDataList[i] refer
            // to the same slot.
            for (int i = 0; i < m_SkillDataList.Count; i++)
            {
                if (null == m_CDMasks[i])
                {
                    continue;
                }

                UISprite background = m_CDMasks[i].transform.parent.FindChild("Background").GetComponent<UISprite>();
                // The background tint of each equipped slot is set back to white every frame.
                background.color = Color.white;

                float fRemainTime = GameClient.Instance.SelfPlayer.CDManager.GetSkillRemainCdTime(m_SkillDataList[i].m_uSkillID);
                if (fRemainTime > 0)
                {
                    float fMaxTime = GameClient.Instance.SelfPlayer.PlayerSkillMgr.GetSkillMaxCDTime(m_SkillDataList[i].m_uSkillID);
                    
                    // Fraction of the cooldown left: 3 s remaining of a 10 s cooldown gives a fill
                    // of 0.3.
                    m_CDMasks[i].fillAmount = fRemainTime / fMaxTime;
                    m_CDMasks[i].gameObject.SetActive(true);
                    continue;
                }
                // The mask is hidden once the cooldown is over.
                m_CDMasks[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the whole button panel and clears the performer controller's trigger request;
        /// OpenButton shows the panel again.
        /// </summary>
        public void CloseButton()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
            }
            m_autoCombat = true;
            m_buttonRootTransform.gameObject.SetActive(false);
        }

        public void OpenButton()
        {
            m_autoCombat = false;
            m_buttonRootTransform.gameObject.SetActive(true);
        }

        /// <summary>
        /// The same request flag is cleared whenever the window is hidden.
        /// </summary>
        protected override void OnHide()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
            }
        }

        void OnDestroy()
        {
            EventCenter.Instance.m_dSceneReadyEvent -= OnSceneReady;            
        }

        /// <summary>
        /// Only hides the four slots; equipped ones become visible again only when
        /// RefreshSkillButtons runs, and the common attack button is left as is.
        /// </summary>
        public void OnSceneReady(bool bFirst)
        {
            if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
            {
                //不允许手动操作
                for (int i = 0; i < m_skillButtons.Length; ++i)
                {
                    m_skillButtons[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Takes any component, so both UIButtons and Transforms can be passed, and the atlas is
        /// set in both branches. With a skill, the icon comes from the skill info table, an alert
        /// pops up if that icon is empty, and the object is renamed to the skill ID for the press
        /// handlers; without one, the collider is disabled and the object hidden.
        /// </summary>
        void SetSkillICO(Component com, Skill skill)
        {
            UISprite back = com.transform.FindChild("Background").GetComponent<UISprite>();

            back.atlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;

            if (skill != null)
            {
                SkillInfo info = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(skill.SkillId);
                back.spriteName = info.m_skillIcon;
                if (string.IsNullOrEmpty(info.m_skillIcon))
                {
                    UIMgr.instance.CallAlertWindow(string.Format("技能ID【{0}】 技能图标未配置", skill.SkillId));
                }
                com.name = skill.SkillId.ToString();
                com.GetComponent<SphereCollider>().enabled = true;
                com.gameObject.SetActive(true);
            }
            else
            {
                com.GetComponent<SphereCollider>().enabled = false;
                com.gameObject.SetActive(false);
            }
        }

        private UISprite[] m_CDMasks = null;
        private float[] m_CDTimes = null;
        private float[] m_timeLefts = null;
        private bool m_autoCombat = false;
        private bool m_onPress = false;
        private float m_time = 0.0f;

        /// <summary>
        /// Pairs a skill ID with the 0-based button slot it sits in.
        /// </summary>
        class SkillData
        {
            public SkillData(uint uSkillID, int nIndex)
            {
                m_uSkillID = uSkillID;
                m_nIndex = nIndex;
            }

            public uint m_uSkillID;
            public int m_nIndex;
        }
        private SkillData m_CommonSkill = null;
        private SkillInfoTable m_skillInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
        private List<SkillData> m_SkillDataList = new List<SkillData>();

        private UIButton m_BtnCommonSkill = null;
        private UIButton[] m_skillButtons = null;
    }
}
