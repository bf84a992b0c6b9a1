/*
 * Builds the activity hub window: Start looks up three activity tiles under the main panel, wires
 * their clicks, the close button and a help panel, then greys out, disables and marks the tiles
 * from the player's level and remaining challenge counts. Clicking an unlocked tile raises
 * m_bUIEntryOpening and asks UIMgr to create UIActivityEntry and call its PopupUI with that
 * activity's ID. PopupUI calls back UIEntryOpened through UIMgr, which clears the flag. While the
 * flag is set the close button does nothing, and once closing has begun every tile click is
 * ignored, so a close cannot start while an entry window is opening and no entry opens after
 * closing starts.
 */
using System;
using UnityEngine;


namespace AssemblyCSharp
{
    class UIActivity : UILogicBase
    {
        public static string assetUrl = "UI/UIHuodong.zwres";

        /// <summary>
        /// Root of the three activity tiles and the panel's buttons; the tile transforms cached
        /// below are found relative to it.
        /// </summary>
        private Transform m_MainPanel;
        private Transform m_GuChenTrans;
        private Transform m_TianShiMiJingTrans;
        private Transform m_BiaoXingTianXiaTrans;
        private GameObject m_YouBtn;
        private GameObject m_ZuoBtn;

        /// <summary>
        /// Filled in Start by asking ActivityMgr for each ID and casting with an explicit cast, so
        /// an object of another type at that ID throws InvalidCastException there.
        /// </summary>
        private ActivityGuChenNiXi m_GuChenNiXiActivity = null;
        private ActivityFourPhaseTurnCard m_FourPhaseTurnCardActivity = null;
        private EscortActivity m_EscortActivity = null;
        private SecretSpaceActivity m_kSecretSpaceActivity = null;

        /// <summary>
        /// True from a tile click until UIActivityEntry.PopupUI calls UIEntryOpened; OnCloseClick
        /// refuses to close while it is set.
        /// </summary>
        private bool m_bUIEntryOpening = false;
        /// <summary>
        /// Set only by OnCloseClick and never cleared in this class; every tile handler returns
        /// early once it is true.
        /// </summary>
        private bool m_bClosing = false;

        void Start()
        {
            ChangeUi(typeof(UIActivity));
            m_MainPanel = transform.FindChild("Camera/Anchor/Panel");
            m_GuChenTrans = m_MainPanel.FindChild("GameObject1");
            m_TianShiMiJingTrans = m_MainPanel.FindChild("GameObject2");
            m_BiaoXingTianXiaTrans = m_MainPanel.FindChild("GameObject3");

            UIEventListener.Get(m_GuChenTrans.gameObject).onClick += OnGuChenClick;
            UIEventListener.Get(m_TianShiMiJingTrans.gameObject).onClick += OnSiXiangClick;
            UIEventListener.Get(m_BiaoXingTianXiaTrans.gameObject).onClick += OnBiaoXingTianXiaClick;
            UIEventListener.Get(m_MainPanel.FindChild("Button_You").gameObject).onClick += OnChangePanelClick;
            UIEventListener.Get(m_MainPanel.FindChild("Button_Zuo").gameObject).onClick += OnChangePanelClick;
            UIEventListener.Get(m_MainPanel.FindChild("Image Button_X").gameObject).onClick += OnCloseClick;
            // The help button uses = rather than +=, replacing any earlier handler; it shows
            // Panel_Bangzhu and resets its scroll view to the start each time it opens.
            UIEventListener.Get(m_MainPanel.FindChild("Sprite_PiDaiZuo/Sprite").gameObject).onClick = delegate (GameObject go)
            {
                transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(true);
                transform.FindChild("Camera/Anchor/Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0.0f, 0.0f, false);
            };
            UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Bangzhu/Button").gameObject).onClick = delegate (GameObject go)
            {
                transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(false);
            };

            m_GuChenNiXiActivity = (ActivityGuChenNiXi)Module.Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi);
            m_FourPhaseTurnCardActivity = (ActivityFourPhaseTurnCard)Module.Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.FourPhaseTurnCard);
            m_EscortActivity = (EscortActivity)Module.Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.Escort);
            m_kSecretSpaceActivity = (SecretSpaceActivity)Module.Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SecretSpace);

            // Both run after the tile transforms are cached above, since they read m_GuChenTrans,
            // m_TianShiMiJingTrans and m_BiaoXingTianXiaTrans.
            SetRedPoint();
            SetMengBan();

            UInt32 level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            // 暂时未开放的活动显示灰色
            if (level < 26u)
            {
                // Runs after SetMengBan, so this tint on the Sprite_Huangdi child is applied last;
                // Color.gray * 0.6f scales every channel including alpha, giving (0.3, 0.3, 0.3,
                // 0.6).
                Transform highNoonTrans = m_GuChenTrans.Find("Sprite_Huangdi");
                SetSpriteColor(highNoonTrans, Color.gray * 0.6f);
            }

            m_MainPanel.FindChild("Label").GetComponent<UILabel>().text = StringTable.instance.GetString(LocalStringIndex.HUODONG_HOT_TISHI);

            BeginUi(gameObject);
        }

        void Update()
        {
        }

        /// <summary>
        /// Each tile's child named Sprite is its red dot, shown only when BeRedPointVisible returns
        /// true for the activity; the SecretSpace result drives the TianShiMiJing tile.
        /// </summary>
        void SetRedPoint()
        {
            bool gc = BeRedPointVisible(ActivityID.GuChenNiXi);
            m_GuChenTrans.FindChild("Sprite").gameObject.SetActive(gc);
            bool by = BeRedPointVisible(ActivityID.Escort);
            m_BiaoXingTianXiaTrans.FindChild("Sprite").gameObject.SetActive(by);
            bool ss = BeRedPointVisible(ActivityID.SecretSpace);
            m_TianShiMiJingTrans.FindChild("Sprite").gameObject.SetActive(ss);
        }

        /// <summary>
        /// Reads the activity's UI settings row by ID and takes the level of its first difficulty
        /// entry as the unlock level; below that it returns false. Otherwise it picks the player
        /// attribute holding that activity's used challenge count and returns true while the
        /// maximum minus that count is positive, e.g. maximum 3 and 2 used gives 1, so the dot
        /// shows, while 3 used gives 0 and hides it.
        /// </summary>
        private bool BeRedPointVisible(ActivityID eActivityID)
        {
            ActivityTables kActivityTables = Module.Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            ActivityUISetting kActivityUISetting = kActivityTables.m_kActivityUISettingTable[eActivityID];

            // Index 0 is read directly, so a settings row with no level entries throws here; the
            // uint-versus-int comparison below is carried out as long.
            int difficulty = kActivityUISetting.m_aActivityUISettingLevel[0].m_nLevel;
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt() < difficulty)
            {
                return false;
            }

            String attributeName = String.Empty;
            if (eActivityID == ActivityID.SecretSpace)
            {
                attributeName = "mijingdungeontimes";
            }
            else if (eActivityID == ActivityID.GuChenNiXi)
            {
                attributeName = "guchendungeontimes";
            }
            else if (eActivityID == ActivityID.Escort)
            {
                attributeName = "yabiaodungeontimes";
            }

            int nTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute(attributeName).AttributeValue.AsInt();

            bool bRed = (kActivityUISetting.m_nMaxChallengeTimes - nTimes) > 0;

            return bRed;
        }

        /// <summary>
        /// For each of the three tiles, compares the player's level with that system's open level
        /// from SystemOpenLevelTable: below it the tile is tinted dark grey, its BoxCollider is
        /// disabled so clicks stop reaching it, and its Label child is shown; at or above it the
        /// tile is restored to white, made clickable again and the label hidden.
        /// </summary>
        void SetMengBan()
        {
            UInt32 level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            if (level < SystemOpenLevelTable.instance.GuChenNiXiOpenInfo.SystemOpenLvl)
            {
                SetSpriteColor(m_GuChenTrans, Color.gray * 0.6f);
                m_GuChenTrans.GetComponent<BoxCollider>().enabled = false;
                m_GuChenTrans.Find("Label").gameObject.SetActive(true);
            }
            else
            {
                SetSpriteColor(m_GuChenTrans, Color.white);
                m_GuChenTrans.GetComponent<BoxCollider>().enabled = true;
                m_GuChenTrans.Find("Label").gameObject.SetActive(false);
            }

            if (level < SystemOpenLevelTable.instance.BiaoXingTianXia.SystemOpenLvl)
            {
                SetSpriteColor(m_BiaoXingTianXiaTrans, Color.gray * 0.6f);
                m_BiaoXingTianXiaTrans.GetComponent<BoxCollider>().enabled = false;
                m_BiaoXingTianXiaTrans.Find("Label").gameObject.SetActive(true);
            }
            else
            {
                SetSpriteColor(m_BiaoXingTianXiaTrans, Color.white);
                m_BiaoXingTianXiaTrans.GetComponent<BoxCollider>().enabled = true;
                m_BiaoXingTianXiaTrans.Find("Label").gameObject.SetActive(false);
            }

            if (level < SystemOpenLevelTable.instance.TianShiMiJing.SystemOpenLvl)
            {
                SetSpriteColor(m_TianShiMiJingTrans, Color.gray * 0.6f);
                m_TianShiMiJingTrans.GetComponent<BoxCollider>().enabled = false;
                m_TianShiMiJingTrans.Find("Label").gameObject.SetActive(true);
            }
            else
            {
                SetSpriteColor(m_TianShiMiJingTrans, Color.white);
                m_TianShiMiJingTrans.GetComponent<BoxCollider>().enabled = true;
                m_TianShiMiJingTrans.Find("Label").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ignored once closing; below level 26 only a toast is shown, otherwise the flag is raised
        /// before the entry window is requested, so OnCloseClick is refused until PopupUI has
        /// called UIEntryOpened.
        /// </summary>
        void OnGuChenClick(GameObject btn)
        {
            if (m_bClosing)
            {
                return;
            }

            UInt32 level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            if (level < 26)
            {
                UIMgr.instance.ShowToast("等级不足");
            }
            else
            {
                m_bUIEntryOpening = true;
                UIMgr.instance.CreateAndSendMessage<UIActivityEntry, ActivityID>("PopupUI", ActivityID.GuChenNiXi);
            }
        }

        /// <summary>
        /// Same pattern as OnGuChenClick, but the threshold comes from the SecretSpace activity's
        /// GetMinLevel and the entry window is opened for SecretSpace.
        /// </summary>
        void OnSiXiangClick(GameObject btn)
        {
            if (m_bClosing)
            {
                return;
            }

            UInt32 nCharLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            int nMinLevel = m_kSecretSpaceActivity.GetMinLevel();
            if (nCharLevel < nMinLevel)
            {
                UIMgr.instance.ShowToast("等级不足");
            }
            else
            {
                m_bUIEntryOpening = true;
                UIMgr.instance.CreateAndSendMessage<UIActivityEntry, ActivityID>("PopupUI", ActivityID.SecretSpace);
            }
        }

        /// <summary>
        /// Uses the same open level that SetMengBan applies to this tile, then opens the entry
        /// window for Escort.
        /// </summary>
        void OnBiaoXingTianXiaClick(GameObject btn)
        {
            if (m_bClosing)
            {
                return;
            }

            UInt32 level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            if (level < SystemOpenLevelTable.instance.BiaoXingTianXia.SystemOpenLvl)
            {
                UIMgr.instance.ShowToast("等级不足");
            }
            else
            {
                m_bUIEntryOpening = true;
                UIMgr.instance.CreateAndSendMessage<UIActivityEntry, ActivityID>("PopupUI", ActivityID.Escort);
            }
        }

        void OnChangePanelClick(GameObject btn)
        {
        }

        /// <summary>
        /// Reached from UIActivityEntry.PopupUI through UIMgr.SendMessage by the string
        /// "UIEntryOpened", so its name must keep matching that string for the close button to work
        /// again.
        /// </summary>
        private void UIEntryOpened()
        {
            m_bUIEntryOpening = false;
        }

        /// <summary>
        /// Refused while an entry window is opening; otherwise m_bClosing is set before the close
        /// request so tile clicks arriving during the close are ignored.
        /// </summary>
        void OnCloseClick(GameObject btn)
        {
            if (m_bUIEntryOpening)
            {
                return;
            }

            m_bClosing = true;
            UIMgr.instance.CloseUi<UIActivity>();
        }

        public void OnDestroy()
        {
        }
    }
}
