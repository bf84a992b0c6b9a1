/*
 * Drives the guild boss page. Start finds the labels and buttons by child name and wires their
 * clicks to guild manager calls. OnShow asks the server for the remaining HP and redraws, and
 * Refresh fills in the level, HP, state text and button visibility from the guild's boss data.
 * While the page is shown, Update redraws the countdown and the clear-cooldown button every frame.
 * Init must come before Refresh, which reads the string table that Init fetches, and Start must
 * come before OnShow, Update or Refresh, which use the widgets Start finds. Boss data is read anew
 * on each call and not kept here.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp
{
    /// <summary>
    /// 仙盟界面的BOSS页（BangPaiPages.Boss，按名字由UIBangPai创建）：BOSS等级、状态、剩余血量、剩余开放时间/冷却时间；
    /// 开启BOSS（盟主），进入BOSS副本，清除冷却，伤害排行，奖励。
    /// 页面节点：Label_Level, Label_State, Label_Hp, Label_Time, Button_KaiQi, Button_JinRu, Button_QingChu,
    ///           Button_PaiHang, Button_JiangLi
    /// </summary>
    public class UIBangPaiBoss : BangPaiPageBase
    {
        private UILabel m_kLevelLabel;
        private UILabel m_kStateLabel;
        private UILabel m_kHpLabel;
        private UILabel m_kTimeLabel;
        private GameObject m_kOpenButton;
        private GameObject m_kEnterButton;
        private GameObject m_kClearCDButton;
        private StringTable m_kStringTable;

        public UIBangPaiBoss()
        {
        }

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
            m_kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
        }

        public override void Start()
        {
            Transform kPanel = m_Panel.transform;
            // Each named child must exist under the panel, or the chained call throws.
            m_kLevelLabel = kPanel.FindChild("Label_Level").GetComponent<UILabel>();
            m_kStateLabel = kPanel.FindChild("Label_State").GetComponent<UILabel>();
            m_kHpLabel = kPanel.FindChild("Label_Hp").GetComponent<UILabel>();
            m_kTimeLabel = kPanel.FindChild("Label_Time").GetComponent<UILabel>();
            m_kOpenButton = kPanel.FindChild("Button_KaiQi").gameObject;
            m_kEnterButton = kPanel.FindChild("Button_JinRu").gameObject;
            m_kClearCDButton = kPanel.FindChild("Button_QingChu").gameObject;

            // onClick is assigned rather than added, so any earlier handler on these buttons is
            // replaced.
            UIEventListener.Get(m_kOpenButton).onClick = delegate(GameObject go)
            {
                m_PanelLogicObject.IGuildMgr.OpenGuildBossDungeon();
            };
            UIEventListener.Get(m_kEnterButton).onClick = delegate(GameObject go)
            {
                // The guild window is closed before the enter request is sent.
                UIMgr.instance.CloseUi<UIBangPai>();
                m_PanelLogicObject.IGuildMgr.EnterGuildBossDungeon();
            };
            UIEventListener.Get(m_kClearCDButton).onClick = delegate(GameObject go)
            {
                m_PanelLogicObject.IGuildMgr.ClearCD();
            };
            UIEventListener.Get(kPanel.FindChild("Button_PaiHang").gameObject).onClick = delegate(GameObject go)
            {
                // The ranking is shown at once with the stored data, and then new data is
                // requested.
                m_PanelLogicObject.GuidBossDamageList.Show();
                m_PanelLogicObject.IGuildMgr.RequestGuildBossDamageList();
            };
            UIEventListener.Get(kPanel.FindChild("Button_JiangLi").gameObject).onClick = delegate(GameObject go)
            {
                m_PanelLogicObject.GuildBossRewardList.Show();
            };
        }

        public override void OnShow()
        {
            //向服务器取BOSS剩余血量，回应后界面刷新
            m_PanelLogicObject.IGuildMgr.GroupBossRemainHp();
            // Refresh runs at once with the stored HP, before the server's answer arrives.
            Refresh();
        }

        public override void Update()
        {
            // Nothing is updated while the page is hidden or when there is no guild or boss data.
            if (!IsShow())
            {
                return;
            }
            GuildBoss kBoss = GetGuildBoss();
            if (kBoss == null)
            {
                return;
            }
            // While a cooldown is running, the label counts it down; otherwise it shows the
            // remaining open time.
            m_kTimeLabel.text = FormatTime(kBoss.CoolingTime > 0 ? kBoss.CoolingTime : kBoss.RemainRunTime);
            m_kClearCDButton.SetActive(kBoss.CoolingTime > 0);
        }

        private GuildBoss GetGuildBoss()
        {
            Guild kGuild = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild;
            // Returns null when the player has no guild, and GuildBossData itself may also be
            // null.
            return kGuild == null ? null : kGuild.GuildBossData;
        }

        private string FormatTime(float fTime)
        {
            int nTime = (int)fTime;
            // The time is truncated to whole seconds and printed as minutes:seconds with two
            // digits each; for example, 125.7 gives "02:05". Minutes are not capped, so 3700 gives
            // "61:40".
            return string.Format("{0:D2}:{1:D2}", nTime / 60, nTime % 60);
        }

        public override void Refresh()
        {
            GuildBoss kBoss = GetGuildBoss();
            if (kBoss == null)
            {
                return;
            }
            m_kLevelLabel.text = kBoss.BoosLevel.ToString();
            m_kHpLabel.text = string.Format("{0}/{1}", kBoss.BossRemainHp, kBoss.BossMaxHp);

            // Only STATE_ING counts as open, and every other state shows the not-started text.
            bool bOpening = kBoss.GroupBossState == vallerel.GroupInfo.GroupBossState.STATE_ING;
            m_kStateLabel.text = m_kStringTable.GetString(bOpening ? LocalStringIndex.START_GUILD_BOSS_DUNGEON : LocalStringIndex.NOT_START_BOSS);
            GuildPost ePost = m_PanelLogicObject.IGuildMgr.GetPost(GameClient.Instance.SelfPlayer.p_kGUID);
            // The open button appears only for the leader while the boss is not running, and the
            // enter button only while it is running.
            m_kOpenButton.SetActive(!bOpening && ePost == GuildPost.Leader);
            m_kEnterButton.SetActive(bOpening);
            m_kClearCDButton.SetActive(kBoss.CoolingTime > 0);
            m_kTimeLabel.text = FormatTime(kBoss.CoolingTime > 0 ? kBoss.CoolingTime : kBoss.RemainRunTime);
        }
    }
}
