/*
 * Drives a guild information page that builds a scrollable member list from the guild manager's
 * member data, shows management buttons that depend on the local player's post, and pops a tips
 * panel beside a clicked member. Init caches the guild manager, string table and a toggle group
 * ID, and Start then finds the UI nodes and wires click handlers and player attribute events.
 * OnShow rebuilds the list through Refresh each time the page appears. Clicking a row stores that
 * member's GUID in m_ulSelectedIndex, and the tips buttons read it to send info, chat, friend,
 * kick, transfer and promote requests. Update fades in the pray flag after a pray effect and times
 * out the upgrade effect, and OnParentClose removes the event subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using vallerel;

namespace AssemblyCSharp
{
    public class UIBangPaiXinXi : BangPaiPageBase
    {
        /// <summary>
        /// Loaded by PlayPrayEffect, which runs when the player attribute "lastpraydate" is added
        /// and the guild manager then reports the player as prayed.
        /// </summary>
        private const string EFFECT_PARY_PATH = "Effects/UI/UIBangPai/Effect_QiFu.zwres"; // 祈福成功
        private const string EFFECT_UPGRADE_PATH = "Effects/UI/UIBangPai/Effect_LevelUp.zwres"; // 升级
        /// <summary>
        /// PlayUpgradeEffect indexes this by guild level minus 2, so entry 0 goes with level 2,
        /// entry 1 with level 3 and entry 2 with level 4.
        /// </summary>
        private readonly string[] EFFECT_UPGRADE_NUM_PATH =
        {
            "Effects/UI/UIBangPai/Effect_LevelUp_2.zwres", // 2字体部分
            "Effects/UI/UIBangPai/Effect_LevelUp_3.zwres", // 3字体部分
            "Effects/UI/UIBangPai/Effect_LevelUp_4.zwres", // 4字体部分
        };
        /// <summary>
        /// Set from the local player in Init; Refresh and several handlers use it, while other
        /// handlers reach the same kind of manager through m_PanelLogicObject.IGuildMgr.
        /// </summary>
        private GuildMgr m_GuildMgr;
        /// <summary>
        /// Holds the row clones made by Refresh; ClearMemberList destroys them before each rebuild,
        /// so rows never pile up across refreshes.
        /// </summary>
        private List<GameObject> m_MemberList;
        /// <summary>
        /// Holds a member GUID, not a list position, parsed from the clicked row's name; Refresh
        /// resets it to UInt64.MaxValue, which the action handlers treat as "nothing selected".
        /// </summary>
        private ulong m_ulSelectedIndex;
        /// <summary>
        /// Vertical step between rows: row i sits at y = 161 - i * 106, so the third row (i = 2)
        /// lands at y = -51.
        /// </summary>
        private float m_fToggleSpacing = 106f;
        private float m_ToggleStartPosX = -2f;
        private float m_ToggleStartPosY = 161;
        /// <summary>
        /// Reserved once in Init and set on every cloned row's UIToggle, so all member rows belong
        /// to a single toggle group.
        /// </summary>
        private int m_ChengYuanGroupID = 0;

        /// <summary>
        /// Three tips panels with different button sets: the leader panel wires Buttons 1 to 6, the
        /// assistant panel 1 to 4 and the normal panel 1 to 3; ShowTips picks one from the viewer's
        /// post and the selected member's post.
        /// </summary>
        private GameObject m_LeaderTips;                // 会长Tips
        private GameObject m_LeaderAssistantTips;       // 副会长Tips
        private GameObject m_NormalTips;                // 宗员Tips
        private GameObject m_ApplyNoticeFlag;          // 入会申请提示
        private GameObject m_BtnApplyManager;           // 入会会员管理按钮
        private GameObject m_BtnUpgrade;                // 升级按钮
        private GameObject m_BtnLeaveGuild;             // 离开按钮
        private GameObject m_BtnJieSanGuild;            // 解散会长按钮
        private GameObject m_BtnGongDeQifu;             // 功德祈福按钮
        private GameObject m_ToggleTemplate;            // Toggle模板
        private Transform m_ToggleParent;            // Toggle父物体
        private UILabel m_LabelLevel;                   // 等级标签
        private UILabel m_LabelMemberCount;             // 班员数量标签
        private UILabel m_LabelTreasure;                // 财产标签
        private UISprite m_SpritePrayFlagBright;        // 祈福按钮祈福旗子亮
        private UISprite m_SpritePrayFlagGray;          // 祈福按钮祈福旗子灰
        private UILabel m_labelPrayNotice;              // 祈福按钮祈福文字
        private UIInput m_inputGuildNotice;             // 帮派通知Input

        /// <summary>
        /// Chosen by ShowTips from the screen quadrant of the clicked row; only the Top versus
        /// Bottom part changes the vertical placement maths.
        /// </summary>
        public enum GuildTipsAnchor
        {
            TopLeft = 0,
            TopRight,
            BottomLeft,
            BottomRight
        }

        /// <summary>
        /// Set by the pray effect callback, and cleared by Update once m_PlayEffectTime has passed,
        /// or by OnHide.
        /// </summary>
        private bool m_bPlayPrayEffect = false;
        private float m_PlayEffectCurTime = 0f;      // 消失效果当前时间
        /// <summary>
        /// RealTime stamp of the last accepted row click, used by MemberItemClick for its 0.3
        /// second window.
        /// </summary>
        private float m_PressTime;
        /// <summary>
        /// Set true by each accepted row click and back to false by ShowTips; together with
        /// m_PressTime it decides whether a fast repeat click is ignored.
        /// </summary>
        private bool m_TipsIsActive = false;
        /// <summary>
        /// Set by ShowTips and cleared by HideTip.
        /// </summary>
        private bool m_bTipShow;
        private StringTable m_stringTable;

        /// <summary>
        /// Runs before Start; Start relies on m_GuildMgr being cached here because it calls
        /// IsPrayed to set the initial flag sprites.
        /// </summary>
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            m_GuildMgr = GameClient.Instance.SelfPlayer.IGuildMgr;
            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_MemberList = new List<GameObject>();
            m_bTipShow = false;
            // Each page instance gets its own group ID so its member toggles act as one radio
            // group without touching other toggle groups.
            m_ChengYuanGroupID = UIToggleGroupID.GetUniqueGroupID();
        }

        /// <summary>
        /// Subscribed by ShowTips while a tips panel is open. The tips panels are direct children
        /// of m_Panel, so the reference node is the page root: a press on any object inside the
        /// page leaves the tips open, and only a press outside it calls HideTip.
        /// </summary>
        private void OnPressScreen(GameObject kGameObject)
        {
            if (kGameObject != null && kGameObject.transform != null && m_NormalTips.transform.parent != null)
            {
                bool bIsParentNode = kGameObject.transform.IsChildOf(m_NormalTips.transform.parent);
                bool bIsCurParent = (kGameObject == m_NormalTips.transform.parent.gameObject);

                // IsChildOf is also true for the node itself, so the second test adds the case of
                // pressing the parent object explicitly.
                if (bIsParentNode == false && bIsCurParent == false)
                {
                    this.HideTip();
                }
            }
        }

        /// <summary>
        /// Timer for the upgrade effect; Update advances it while the guild manager's
        /// m_bIsUpLevelEffect flag is set, and after 4 seconds hides Panel_Effect's children and
        /// resets.
        /// </summary>
        float m_fUpLevelEffectCurTime = 0;             // 升级特效当前时间
        float m_fUpLevelEffectMaxTime = 4;             // 升级特效持续时间

        /// <summary>
        /// Resolves all nodes under m_Panel by path and wires handlers; it must run before OnShow
        /// and Refresh, which use the template, buttons and labels found here.
        /// </summary>
        public override void Start()
        {
            Transform kPanel_QiFu = m_Panel.transform.FindChild("Panel_QiFu");
            m_LabelLevel = kPanel_QiFu.FindChild("Sprite/Label2").GetComponent<UILabel>();

            m_ToggleParent = m_Panel.transform.FindChild("Panel_MemberList/Table");
            m_ToggleTemplate = m_ToggleParent.FindChild("ItemTemplate").gameObject;
            // Added once to the template so every clone made by Instantiate in Refresh carries it.
            m_ToggleTemplate.AddComponent<PlaySoundEffect>();
            // The atlas is set on the template so each clone already has it before SetNormalSprite
            // assigns the portrait in Refresh.
            m_ToggleTemplate.transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>().atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
            // The template itself is hidden so it never shows as a row; Refresh activates each
            // clone on its own.
            m_ToggleTemplate.SetActive(false);
            m_BtnLeaveGuild = kPanel_QiFu.FindChild("LeaveBtn").gameObject;
            UIEventListener.Get(m_BtnLeaveGuild).onClick += OnLeaveGuild;

            m_BtnUpgrade = kPanel_QiFu.FindChild("UpgradeBtn").gameObject;
            UIEventListener.Get(m_BtnUpgrade).onClick += OnUpgrade;

            m_BtnGongDeQifu = kPanel_QiFu.FindChild("Qifu").gameObject;
            UIEventListener.Get(m_BtnGongDeQifu).onClick += OnGongDeQiFuBtnClicked;

            m_BtnApplyManager = kPanel_QiFu.FindChild("ApplyMgrBtn").gameObject;
            UIEventListener.Get(m_BtnApplyManager).onClick += OnApplyManager;

            m_BtnJieSanGuild = kPanel_QiFu.FindChild("DissolveBtn").gameObject;
            UIEventListener.Get(m_BtnJieSanGuild).onClick += OnJieSanBangPaiBtnClicked;

            m_LeaderTips = m_Panel.transform.FindChild("Panel_Tishi1").gameObject;
            m_LeaderAssistantTips = m_Panel.transform.FindChild("Panel_Tishi2").gameObject;
            m_NormalTips = m_Panel.transform.FindChild("Panel_Tishi3").gameObject;

            m_SpritePrayFlagBright = m_BtnGongDeQifu.transform.FindChild("Sprite_Touxiangliang").GetComponent<UISprite>();
            m_SpritePrayFlagGray = m_BtnGongDeQifu.transform.FindChild("Sprite_Touxiangan").GetComponent<UISprite>();
            m_labelPrayNotice = m_BtnGongDeQifu.transform.FindChild("Label").GetComponent<UILabel>();
            m_ApplyNoticeFlag = m_BtnApplyManager.transform.FindChild("Background/Sprite").gameObject;

            // Matching buttons on all three panels share the same handlers; the handlers act on
            // m_ulSelectedIndex rather than on which button was clicked.
            UIEventListener.Get(m_NormalTips.transform.FindChild("Image Button1").gameObject).onClick += OnXinXiBtnClicked;
            UIEventListener.Get(m_NormalTips.transform.FindChild("Image Button2").gameObject).onClick += OnSiLiaoBtnClicked;
            UIEventListener.Get(m_NormalTips.transform.FindChild("Image Button3").gameObject).onClick += OnAddFriendBtnClicked;

            UIEventListener.Get(m_LeaderTips.transform.FindChild("Image Button1").gameObject).onClick += OnXinXiBtnClicked;
            UIEventListener.Get(m_LeaderTips.transform.FindChild("Image Button2").gameObject).onClick += OnSiLiaoBtnClicked;
            UIEventListener.Get(m_LeaderTips.transform.FindChild("Image Button3").gameObject).onClick += OnAddFriendBtnClicked;
            // Leader-only actions: kick, transfer (Button6) and Button5, whose label ShowTips
            // switches between the two promote and demote texts.
            UIEventListener.Get(m_LeaderTips.transform.FindChild("Image Button4").gameObject).onClick += OnQuZhuBtnClicked;
            UIEventListener.Get(m_LeaderTips.transform.FindChild("Image Button6").gameObject).onClick += OnChuanWeiBtnClicked;
            UIEventListener.Get(m_LeaderTips.transform.FindChild("Image Button5").gameObject).onClick += OnShengZhiBtnClicked;

            UIEventListener.Get(m_LeaderAssistantTips.transform.FindChild("Image Button1").gameObject).onClick += OnXinXiBtnClicked;
            UIEventListener.Get(m_LeaderAssistantTips.transform.FindChild("Image Button2").gameObject).onClick += OnSiLiaoBtnClicked;
            UIEventListener.Get(m_LeaderAssistantTips.transform.FindChild("Image Button3").gameObject).onClick += OnAddFriendBtnClicked;
            UIEventListener.Get(m_LeaderAssistantTips.transform.FindChild("Image Button4").gameObject).onClick += OnQuZhuBtnClicked;

            // Initial flag state: a player who has prayed sees the bright flag, otherwise the gray
            // flag plus the notice label.
            bool bIsPrayed = m_GuildMgr.IsPrayed();
            m_SpritePrayFlagGray.gameObject.SetActive(!bIsPrayed);
            m_SpritePrayFlagBright.gameObject.SetActive(bIsPrayed);
            m_labelPrayNotice.gameObject.SetActive(!bIsPrayed);

            // These subscriptions are removed in OnParentClose, not OnHide, so they stay live
            // while the page is merely hidden.
            GameClient.Instance.SelfPlayer.Data.OnAttributeAdded += this.OnPlayerAttributeAdded;
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += this.OnPlayerAttributeChanged;
        }

        /// <summary>
        /// The pray flag fades in over 2 seconds, and the effect state is cleared after 5 seconds.
        /// </summary>
        float m_PlayEffectMaxTime = 2f;               // 消失效果最长动画时间
        float m_PlayEffectTime = 5f;                  // 消失效果持续时间

        /// <summary>
        /// Both timers only advance while the page is shown, so they pause whenever it is hidden.
        /// </summary>
        public override void Update()
        {
            if (!IsShow()) return;

            if (m_bPlayPrayEffect)
            {
                m_PlayEffectCurTime += BtDateTime.DeltaTime;

                Color kColor = m_SpritePrayFlagBright.color;
                if (m_PlayEffectCurTime < m_PlayEffectMaxTime)
                {
                    // For example, at 0.5 s the alpha is 0.5 / 2 = 0.25, and at 1.5 s it is 0.75.
                    float fSpriteAlpha = m_PlayEffectCurTime / m_PlayEffectMaxTime;
                    m_SpritePrayFlagBright.color = new Color(kColor.r, kColor.g, kColor.b, fSpriteAlpha);
                }
                else
                {
                    // After the fade, the alpha is pinned to 1 and the gray flag is hidden; this
                    // repeats each frame until m_PlayEffectTime is passed.
                    m_SpritePrayFlagBright.color = new Color(kColor.r, kColor.g, kColor.b, 1f);
                    m_SpritePrayFlagGray.gameObject.SetActive(false);
                }

                // Past 5 seconds the fade ends, and from the next frame the else branch
                // deactivates the loaded pray effect object.
                if (m_PlayEffectCurTime > m_PlayEffectTime)
                {
                    m_bPlayPrayEffect = false;
                }
            }
            else
            {
                // Runs every frame while no fade is playing, keeping the last pray effect object
                // hidden.
                if (m_kPlayPrayEffect != null)
                {
                    m_kPlayPrayEffect.SetActive(false);
                }
            }

            // The flag lives on the guild manager and is set by PlayUpgradeEffect, while the
            // elapsed time is kept per page here.
            if (GameClient.Instance.SelfPlayer.IGuildMgr.m_bIsUpLevelEffect) // 升级效果
            {
                m_fUpLevelEffectCurTime += BtDateTime.DeltaTime;
                if (m_fUpLevelEffectCurTime >= m_fUpLevelEffectMaxTime)
                {
                    GameClient.Instance.SelfPlayer.IGuildMgr.m_bIsUpLevelEffect = false;
                    m_fUpLevelEffectCurTime = 0;

                    // Hides each child currently under Panel_Effect, which is the parent
                    // PlayUpgradeEffect passes to LoadEffect.
                    Transform kPanel_Effect = m_Panel.transform.FindChild("Panel_Effect"); ;
                    int nChildCount = kPanel_Effect.childCount;
                    for (int nIndex = 0; nIndex < nChildCount; ++nIndex)
                    {
                        Transform kTransform = kPanel_Effect.GetChild(nIndex);
                        kTransform.gameObject.SetActive(false);
                    }
                }
            }
        }


        /// <summary>
        /// The page is rebuilt from current guild data on every show.
        /// </summary>
        public override void OnShow()
        {
            Refresh();
        }

        /// <summary>
        /// Stops any running fade and snaps the bright flag to full alpha so it is not left half
        /// transparent, then closes the tips and drops the press-screen subscription.
        /// </summary>
        public override void OnHide()
        {
            m_bPlayPrayEffect = false;
            m_SpritePrayFlagBright.color = new Color(m_SpritePrayFlagBright.color.r, m_SpritePrayFlagBright.color.g, m_SpritePrayFlagBright.color.b, 1.0f);
            HideTip();

            Transform kPanel_Effect = m_Panel.transform.FindChild("Panel_Effect"); ;
        }

        /// <summary>
        /// Removes the handlers added in Start and ShowTips; removing a delegate that is not
        /// subscribed has no effect.
        /// </summary>
        public override void OnParentClose()
        {
            base.OnParentClose();
            GameClient.Instance.SelfPlayer.Data.OnAttributeAdded -= this.OnPlayerAttributeAdded;
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= this.OnPlayerAttributeChanged;
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }

        /// <summary>
        /// DestroyImmediate removes the old rows at once, so they are gone before Refresh parents
        /// the new clones in the same call.
        /// </summary>
        private void ClearMemberList()
        {
            for (int i = 0; i < m_MemberList.Count; i++)
            {
                GameObject.DestroyImmediate(m_MemberList[i]);
            }
            m_MemberList.Clear();
        }

        /// <summary>
        /// Rebuilds the rows from IGuild.MemberList in list order, then sets the level label and
        /// the role-based buttons.
        /// </summary>
        public override void Refresh()
        {
            // The selection is cleared because the rows it came from are about to be destroyed.
            m_ulSelectedIndex = System.UInt64.MaxValue;
            ClearMemberList();
            // With no guild, the list stays empty and the buttons keep whatever state they had;
            // the drag setting below is still applied.
            if (m_GuildMgr.GuildSys.IGuild != null)
            {
                EntityTemplateTable kTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                int nNumMember = m_GuildMgr.GuildSys.IGuild.MemberList.Count;
                ActorProfileTable kActorProfileTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActorProfileTable>(DataTableName.ACTOR_PROFILE_TABLE);
                for (int i = 0; i < nNumMember; i++)
                {
                    GuildMember kMember = m_GuildMgr.GuildSys.IGuild.MemberList[i];
                    GameObject kNewMemberToggle = Object.Instantiate(m_ToggleTemplate) as GameObject;
                    kNewMemberToggle.transform.parent = m_ToggleParent;
                    // The name carries the GUID after "Toggle_"; MemberItemClick splits on '_' and
                    // parses part 1 back into m_ulSelectedIndex.
                    kNewMemberToggle.name = "Toggle_" + kMember.MemGuid.ToString();
                    // Example: the first row goes to (-2, 161) and the second to (-2, 55).
                    kNewMemberToggle.transform.localPosition = new Vector3(m_ToggleStartPosX, m_ToggleStartPosY - (i * m_fToggleSpacing), 0);
                    kNewMemberToggle.transform.localScale = Vector3.one;
                    UIEventListener.Get(kNewMemberToggle).onClick += MemberItemClick;
                    kNewMemberToggle.GetComponent<UIToggle>().group = m_ChengYuanGroupID;
                    kNewMemberToggle.SetActive(true);
                    kNewMemberToggle.transform.FindChild("Label_Lv").GetComponent<UILabel>().text = "Lv." + kMember.Level.ToString();
                    kNewMemberToggle.transform.FindChild("Label_LiXianTime").GetComponent<UILabel>().text = GetOutlineDesc(kMember.OutlineTime);
                    kNewMemberToggle.transform.FindChild("Label_Name").GetComponent<UILabel>().text = kMember.Name.ToString();
                    kNewMemberToggle.transform.FindChild("Label_ZhiWei").GetComponent<UILabel>().text = m_GuildMgr.GuildTable.GetPostName(kMember.Post);
                    kNewMemberToggle.transform.FindChild("Label_ZongGongXian").GetComponent<UILabel>().text = kMember.TotalContribute.ToString();

                    UISprite touXiangSprite = kNewMemberToggle.transform.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
                    // The occupation value is cast to PlayerType to pick the portrait sprite.
                    kActorProfileTable.SetNormalSprite(touXiangSprite, (PlayerType)kMember.Occupation);

                    Color kColor = new Color();
                    // An OutlineTime of 0 means online, as in GetOutlineDesc; online rows pass
                    // their 1-based position to GetListItemBgSpriteName and offline rows pass -1.
                    if (kMember.OutlineTime == 0)
                    {// 在线状态
                        kColor = GetListItemBgSpriteName(i + 1);
                    }
                    else
                    {
                        kColor = GetListItemBgSpriteName(-1);
                    }
                    kNewMemberToggle.transform.FindChild("Background").GetComponent<UISprite>().color = kColor;
                    m_MemberList.Add(kNewMemberToggle);
                }

                m_LabelLevel.text = m_GuildMgr.GuildSys.IGuild.Level.ToString();
                GuildLevelConfig kLevelConfig = m_GuildMgr.GuildTable.GetGuildLevelConfig(m_GuildMgr.GuildSys.IGuild.Level);
                GuildPost ePost = m_GuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);

                // All role buttons and the apply flag are hidden first, then turned back on by
                // post; any post other than the three below keeps them hidden.
                m_BtnApplyManager.SetActive(false);
                m_BtnUpgrade.SetActive(false);
                m_BtnLeaveGuild.SetActive(false);
                m_BtnJieSanGuild.SetActive(false);
                m_ApplyNoticeFlag.SetActive(false);

                GuildPost kHasGuildPost = GameClient.Instance.SelfPlayer.IGuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);
                // The leader gets apply management, upgrade and disband but no leave; the
                // assistant gets leave instead of disband; a normal member only gets leave.
                if (kHasGuildPost == GuildPost.Leader)
                {
                    m_BtnApplyManager.SetActive(true);
                    m_BtnUpgrade.SetActive(true);
                    m_BtnJieSanGuild.SetActive(true);
                    UpdateApplyNotice();
                }
                else if (kHasGuildPost == GuildPost.AssistantLeader)
                {
                    m_BtnApplyManager.SetActive(true);
                    m_BtnUpgrade.SetActive(true);
                    m_BtnLeaveGuild.SetActive(true);
                    UpdateApplyNotice();
                }
                else if (kHasGuildPost == GuildPost.Normal)
                {
                    m_BtnLeaveGuild.SetActive(true);
                }
            }
            m_ToggleParent.parent.GetComponent<UIScrollView>().disableDragIfFits = true;
        }

        /// <summary>
        /// Shows the apply flag only while the guild's ApplyList is non-empty; Refresh calls it for
        /// the leader and the assistant.
        /// </summary>
        public void UpdateApplyNotice()
        {
            m_ApplyNoticeFlag.SetActive(m_PanelLogicObject.IGuildMgr.GuildSys.ApplyList.Count > 0);
        }

        #region Tips
        /// <summary>
        /// Hides all three panels and unsubscribes the press-screen handler; it can be called when
        /// no tips panel is open.
        /// </summary>
        public void HideTip()
        {
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
            m_LeaderTips.SetActive(false);
            m_NormalTips.SetActive(false);
            m_LeaderAssistantTips.SetActive(false);
            m_bTipShow = false;
        }
        #endregion

        #region ShowLogics
        /// <summary>
        /// Picks the tips panel, places it next to the clicked row, points its arrow at the row and
        /// starts listening for outside presses.
        /// </summary>
        private void ShowTips(Vector3 vTogglePos, float fOffset)
        {
            GameObject kCurTips = null;
            GuildPost eSelfPost = m_PanelLogicObject.IGuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);
            if (eSelfPost == GuildPost.Leader)
            {
                kCurTips = m_LeaderTips;

                //更换Label
                UILabel kShengZhiLabel = kCurTips.transform.FindChild("Image Button5").FindChild("Label").GetComponent<UILabel>();
                // Button5 shows the demote text when the target is an assistant and the appoint
                // text otherwise, in line with OnShengZhiBtnClicked, which demotes assistants and
                // promotes normal members.
                GuildPost eSelectedPost = m_PanelLogicObject.IGuildMgr.GetPost(m_ulSelectedIndex);
                if (eSelectedPost == GuildPost.AssistantLeader)
                {
                    kShengZhiLabel.text = "解除";
                }
                else
                {
                    kShengZhiLabel.text = "任命";
                }
            }
            else if (eSelfPost == GuildPost.AssistantLeader)
            {
                // An assistant gets the panel with the kick button only for normal members; for
                // any other target post it gets the normal panel.
                GuildPost eSelectedPost = m_PanelLogicObject.IGuildMgr.GetPost(m_ulSelectedIndex);
                if (eSelectedPost == GuildPost.Normal)
                {
                    // The other panel is hidden because an earlier ShowTips may have left it
                    // active; HideTip is not called between row clicks.
                    m_NormalTips.SetActive(false);
                    kCurTips = m_LeaderAssistantTips;
                }
                else
                {
                    m_LeaderAssistantTips.SetActive(false);
                    kCurTips = m_NormalTips;
                }
            }
            else
            {
                kCurTips = m_NormalTips;
            }
            kCurTips.SetActive(true);

            //获取Tips位置
            Vector3 screenPos = CameraMgr.instance.uiCamera.WorldToScreenPoint(vTogglePos);
            // Unity screen y grows upward, so a row in the lower half gets a Top anchor and one in
            // the upper half a Bottom anchor; the left or right part only follows the screen half.
            GuildTipsAnchor eGuildTipsAnchor = GuildTipsAnchor.BottomLeft;
            if (screenPos.x > Screen.width / 2)
            {
                if (screenPos.y < Screen.height / 2)
                {
                    eGuildTipsAnchor = GuildTipsAnchor.TopLeft;
                }
                else
                {
                    eGuildTipsAnchor = GuildTipsAnchor.BottomLeft;
                }
            }
            else
            {
                if (screenPos.y < Screen.height / 2)
                {
                    eGuildTipsAnchor = GuildTipsAnchor.TopRight;
                }
                else
                {
                    eGuildTipsAnchor = GuildTipsAnchor.BottomRight;
                }
            }

            //矫正偏移
            UISprite kTipsBackground = kCurTips.transform.FindChild("Sprite_Di").GetComponent<UISprite>();
            // Sizes are scaled against a 1280 x 720 reference; at 1920 wide the factor is 1.5, so
            // a 200 unit background counts as 300 pixels.
            float fScaleY = Screen.height / 720f;
            float fScaleX = Screen.width / 1280f;
            Vector2 kTipsSize = new Vector2(0f, 0f);
            kTipsSize.x = (float)kTipsBackground.width * fScaleX;
            kTipsSize.y = (float)kTipsBackground.height * fScaleX;
            fOffset *= fScaleX;

            kCurTips.transform.position = new Vector3(vTogglePos.x, vTogglePos.y, vTogglePos.z);
            Vector2 vScreenPosition = Vector2.zero;
            if (eGuildTipsAnchor == GuildTipsAnchor.TopLeft || eGuildTipsAnchor == GuildTipsAnchor.TopRight)
            {
                // Example with a row at screen y 300, tips height 300 and offset 150: Top gives
                // 300 + 150 - 75 = 375, and Bottom gives 300 - 150 + 75 = 225.
                vScreenPosition = new Vector3(0f, screenPos.y + (kTipsSize.y / 2f) - (fOffset / 2f));
                float fBotDistance = Screen.height - vScreenPosition.y;
            }
            else if (eGuildTipsAnchor == GuildTipsAnchor.BottomLeft || eGuildTipsAnchor == GuildTipsAnchor.BottomRight)
            {
                vScreenPosition = new Vector3(0f, screenPos.y - (kTipsSize.y / 2f) + (fOffset / 2f));
            }

            // Only the y of this point survives, since the next lines reset local x to 0 and move
            // local z by -10 relative to the tips' parent.
            Vector3 vFinalWorldPosition = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(vScreenPosition.x, vScreenPosition.y, 0.0f));
            kCurTips.transform.position = new Vector3(vFinalWorldPosition.x, vFinalWorldPosition.y, vFinalWorldPosition.z);
            kCurTips.transform.localPosition = new Vector3(0, kCurTips.transform.localPosition.y, kCurTips.transform.localPosition.z - 10);

            // The arrow is first put on the row's world position, then fixed at local x -97 and
            // moved 15 units toward the panel centre: down if it sits above, up otherwise.
            Transform kArrow = kCurTips.transform.FindChild("Sprite");
            kArrow.position = vTogglePos;
            float fOffsetArrow = kArrow.localPosition.y > 0 ? -15f : 15f;
            kArrow.localPosition = new Vector3(-97, kArrow.localPosition.y + fOffsetArrow, 0);

            // This subscription is paired with the removal in HideTip and OnParentClose.
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
            m_bTipShow = true;
            // Clearing this means the 0.3 second guard in MemberItemClick only holds after a click
            // that did not open tips, such as a click on one's own row.
            m_TipsIsActive = false;
        }

        #endregion

        #region Functions
        /// <summary>
        /// 获取显示在线时间的文本
        /// </summary>
        /// <param name="uOutTime">离线时间</param>
        /// <returns>要显示的字符串</returns>
        private string GetOutlineDesc(ulong uOutTime)
        {
            if (uOutTime == 0)
            {//在线
                return m_stringTable.GetString(LocalStringIndex.GUILD_MEMBER_STATE_ONLINE);
            }
            else if (uOutTime > 3600 * 24)
            {//天
                ulong uDay = uOutTime / (3600 * 24);
                return string.Format("{0}" + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_DAY), uDay);
            }
            else if (uOutTime > 3600)
            {//小时
                ulong uHour = uOutTime / 3600;
                return string.Format("{0}" + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_HOUR), uHour);
            }
            else if (uOutTime > 60)
            {
                ulong uMinute = uOutTime / 60;
                return string.Format("{0}" + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_MINUTE), uMinute);
            }
            else
            {
                return string.Format("{0}" + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_SECOND), uOutTime);
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// 离开按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnLeaveGuild(GameObject btn)
        {
            m_GuildMgr.QueryLeave();
        }

        /// <summary>
        /// 其他帮派响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnOtherGuildList(GameObject btn)
        {
            m_PanelLogicObject.ChangePage(BangPaiPages.LieBiao);
            m_PanelLogicObject.RefreshPageBtn();
        }

        /// <summary>
        /// 升级按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnUpgrade(GameObject btn)
        {
            m_GuildMgr.QueryUpgrade();
        }

        private void OnGongDeQiFuBtnClicked(GameObject btn)
        {
            m_PanelLogicObject.IGuildMgr.QueryPray();
        }

        /// <summary>
        /// Disbanding needs two confirmations: this first alert, then a second one opened by
        /// ConfirmJieSanGuild, and only the second confirm sends QueryDisband.
        /// </summary>
        private void OnJieSanBangPaiBtnClicked(GameObject btn)
        {
            UIMgr.instance.CallAlertWindow(m_stringTable.GetString("GUILD_DISBAND_NOTICE"), ConfirmJieSanGuild, CancelJieSanGuild);
        }

        /// <summary>
        /// Both alerts use this as their cancel callback, so cancelling at either step does
        /// nothing.
        /// </summary>
        public void CancelJieSanGuild()
        {
        }

        public void ConfirmJieSanGuild()
        {
            // The second alert is raised from a coroutine after a one-frame yield, so it opens in
            // a later frame than the first alert's confirm callback.
            m_PanelLogicObject.StartCoroutine(OpenNotice());
        }

        public IEnumerator OpenNotice()
        {
            yield return null;
            UIMgr.instance.CallAlertWindow(m_stringTable.GetString("GUILD_DISBAND_AGAINNOTICE"), ConfirmAgainJieSanGuild, CancelJieSanGuild);
        }

        public void ConfirmAgainJieSanGuild()
        {
            m_GuildMgr.QueryDisband();
        }

        private void OnApplyManager(GameObject btn)
        {
            m_PanelLogicObject.ShenQingGuanLi.Show();
        }

        /// <summary>
        /// 帮派成员item的单击事件
        /// </summary>
        /// <param name="btn">按钮</param>
        private void MemberItemClick(GameObject btn)
        {
            if ((m_PressTime + 0.3f) < RealTime.time || m_TipsIsActive == false)
            {
                m_PressTime = RealTime.time;
            }
            else
            {
                return;
            }
            m_TipsIsActive = true;

            string[] aTempArray = btn.name.Split('_');
            m_ulSelectedIndex = ulong.Parse(aTempArray[1]);
            // Clicking one's own row closes any tips instead of opening them.
            if (m_ulSelectedIndex == GameClient.Instance.SelfPlayer.p_kGUID)
            {
                HideTip();
                return;
            }
            // The row background height is passed as the offset that ShowTips scales and uses to
            // shift the panel.
            float fBackgroundHeight = btn.transform.FindChild("Background").GetComponent<UISprite>().height;
            ShowTips(btn.transform.position, fBackgroundHeight);
        }

        /// <summary>
        /// 信息按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnXinXiBtnClicked(GameObject btn)
        {
            HideTip();
            // The member is looked up by the selected GUID, and its MemGuid is sent as friend_id.
            ulong ulGUID = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GetMember(m_ulSelectedIndex).MemGuid;
            C2S_RequestFriendInfo kFriendInfo = new C2S_RequestFriendInfo();
            kFriendInfo.friend_id = ulGUID;
            NetWorkMgr.NetWork.SendNetMessage<C2S_RequestFriendInfo>(kFriendInfo);
            return;
        }
        /// <summary>
        /// 私聊按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnSiLiaoBtnClicked(GameObject btn)
        {
            HideTip();
            // Only online members (OutlineTime 0) open private chat: the chat mode is set before
            // "OpenSiLiao" is sent with the member's name, then the UIBangPai window is closed;
            // offline members get a toast.
            if (m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GetMember(m_ulSelectedIndex).OutlineTime == 0)
            {
                string strText = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GetMember(m_ulSelectedIndex).Name;
                Singleton<ChatMgr>.Instance.m_InitChatUIMode = ChatMode.SILIAO;
                UIMgr.instance.CreateAndSendMessage<UIChat, string>("OpenSiLiao", strText);
                UIMgr.instance.CloseUi<UIBangPai>();
            }
            else
            {
                UIMgr.instance.ShowToast(m_stringTable.GetString(LocalStringIndex.NOTONLINE_CANNOTCHAT));
            }
        }
        /// <summary>
        /// 加为好友按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnAddFriendBtnClicked(GameObject btn)
        {
            // UInt64.MaxValue is the value Refresh leaves when no row has been chosen since the
            // last rebuild.
            if (m_ulSelectedIndex == System.UInt64.MaxValue)
            {
                HideTip();
                return;
            }
            string strText = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GetMember(m_ulSelectedIndex).Name;
            GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendAddFriendMsg(strText);
            HideTip();
        }
        /// <summary>
        /// 驱逐按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnQuZhuBtnClicked(GameObject btn)
        {
            if (m_ulSelectedIndex == System.UInt64.MaxValue)
            {
                HideTip();
                return;
            }
            m_PanelLogicObject.IGuildMgr.QueryKickMember(m_ulSelectedIndex);
            HideTip();
        }
        /// <summary>
        /// 传位按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnChuanWeiBtnClicked(GameObject btn)
        {
            if (m_ulSelectedIndex == System.UInt64.MaxValue)
            {
                HideTip();
                return;
            }
            m_PanelLogicObject.IGuildMgr.QueryChuanWeiPost(m_ulSelectedIndex);
            HideTip();
        }
        /// <summary>
        /// 晋升按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnShengZhiBtnClicked(GameObject btn)
        {
            if (m_ulSelectedIndex == System.UInt64.MaxValue)
            {
                HideTip();
                return;
            }
            // The request depends on the target's post: assistants are demoted and normal members
            // promoted, and for any other post nothing is sent but the tips still close.
            GuildPost eSelectedPost = m_GuildMgr.GetPost(m_ulSelectedIndex);
            if (eSelectedPost == GuildPost.AssistantLeader)
            {
                m_PanelLogicObject.IGuildMgr.QueryJiangZhiMemberPost(m_ulSelectedIndex);
            }
            else if (eSelectedPost == GuildPost.Normal)
            {
                m_PanelLogicObject.IGuildMgr.QueryShengZhiMemberPost(m_ulSelectedIndex);
            }
            HideTip();
        }
        /// <summary>
        /// 降职按钮响应
        /// </summary>
        /// <param name="btn">按钮</param>
        private void OnJiangZhiBtnClicked(GameObject btn)
        {
            if (m_ulSelectedIndex == System.UInt64.MaxValue)
            {
                HideTip();
                return;
            }
            m_PanelLogicObject.IGuildMgr.QueryJiangZhiMemberPost(m_ulSelectedIndex);
            HideTip();
        }
        #endregion

        #region OnAttributeUpdates
        /// <summary>
        /// Adding "lastpraydate" leads through CheckPrayed to the pray effect when the guild
        /// manager reports the player as prayed.
        /// </summary>
        void OnPlayerAttributeAdded(DynamicAttribute attribute)
        {
            switch (attribute.GetAttributeName())
            {
                case "lastpraydate":
                    CheckPrayed();
                    break;
            }
        }


        void OnPlayerAttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "lastpraydate":
                    break;
            }
        }
        #endregion

        #region Effect
        private void CheckPrayed()
        {
            if (m_GuildMgr.IsPrayed())
            {
                PlayPrayEffect();
            }
        }

        /// <summary>
        /// The last loaded pray effect; Update deactivates it on each frame when no fade is
        /// running.
        /// </summary>
        private GameObject m_kPlayPrayEffect;

        /// <summary>
        /// Setting transform.parent keeps the world position, so the local pose set just before is
        /// kept in world space after the move, and the effect no longer counts as a child of
        /// Panel_Effect for the hide loop in Update.
        /// </summary>
        public void PlayPrayEffect()
        {
            GameObject gPanelEffect = m_Panel.transform.FindChild("Panel_Effect").gameObject;
            m_PanelLogicObject.LoadEffect(EFFECT_PARY_PATH, gPanelEffect, (GameObject go) =>
            {
                go.transform.localPosition = new Vector3(2.372013f, -0.3606075f, 0);
                go.transform.localScale = new Vector3(0.003199f, 0.003199f, 0.003199f);
                go.transform.parent = gPanelEffect.transform.parent;
                m_kPlayPrayEffect = (go);
                GameObject kStarBg = m_kPlayPrayEffect;
                kStarBg.SetActive(true);
                Animation kAnimation = kStarBg.animation;
                // WrapMode.Once makes the clip play a single time.
                kAnimation["Effect_BaoShiGongMing"].wrapMode = WrapMode.Once;
                kAnimation.Play("Effect_BaoShiGongMing");
                m_SpritePrayFlagBright.gameObject.SetActive(true);
                // The bright flag starts at alpha 0, and Update raises it over m_PlayEffectMaxTime
                // while m_bPlayPrayEffect is true.
                m_SpritePrayFlagBright.color = new Color(m_SpritePrayFlagBright.color.r, m_SpritePrayFlagBright.color.g, m_SpritePrayFlagBright.color.b, 0.0f);
                m_labelPrayNotice.gameObject.SetActive(false);
                m_bPlayPrayEffect = true;
                this.m_PlayEffectCurTime = 0;
                return;
            });
        }

        /// <summary>
        /// Sets the guild manager's flag first so Update starts its 4 second timeout, then loads
        /// the base effect and the level number effect into Panel_Effect.
        /// </summary>
        public void PlayUpgradeEffect()
        {
            GameObject gPanelEffect = m_Panel.transform.FindChild("Panel_Effect").gameObject;                          // 升级
            GameClient.Instance.SelfPlayer.IGuildMgr.m_bIsUpLevelEffect = true;
            m_PanelLogicObject.LoadEffect(EFFECT_UPGRADE_PATH, gPanelEffect, (GameObject go) =>
            {
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                GameObject gEffectBgx2 = go;
                gEffectBgx2.SetActive(true);
                GameObject gEffectMesh = gEffectBgx2.transform.FindChild("Mesh").gameObject;
                Animation kAnimation = gEffectMesh.animation;
                kAnimation["Effect_UI_LevelUp_001"].wrapMode = WrapMode.Once;
                kAnimation.Play("Effect_UI_LevelUp_001");
                return;
            });

            // Example: at guild level 3 the index is 1, which selects the "_3" path; at level 4
            // the index is 2, and the callback then offsets that effect to (1.68, -0.42).
            int nEffectIndex = m_GuildMgr.GuildSys.IGuild.Level - 2;                        // 升级部分，特效
            this.m_PanelLogicObject.LoadEffect(EFFECT_UPGRADE_NUM_PATH[nEffectIndex], gPanelEffect, (GameObject go) =>
            {
                if (nEffectIndex == 2)
                {
                    go.transform.localPosition = new Vector3(1.68f, -0.42f, 0);
                }
                else
                {
                    go.transform.localPosition = Vector3.zero;
                }
                go.transform.localScale = Vector3.one;
                GameObject gEffectBgx2 = go;
                gEffectBgx2.SetActive(true);
                GameObject gEffectMesh = gEffectBgx2.transform.FindChild("Mesh").gameObject;
                Animation kAnimation = gEffectMesh.animation;
                kAnimation["Effect_UI_LevelUp_001"].wrapMode = WrapMode.Once;
                kAnimation.Play("Effect_UI_LevelUp_001");
                return;
            });
        }
        #endregion
    }
}
