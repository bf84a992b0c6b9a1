/*
 * Shows the player's current contribution and a list of recent prayers by guild members, with a
 * button that sends a prayer request. OnShow asks the guild manager to query the prayer list and
 * then calls Refresh at once. Refresh reads whatever CurContribute and PrayList hold at that
 * moment. Each record line is formatted from a string-table template with the member's name and a
 * relative time text built by GetTime.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIBangPaiGongDeQiFu : BangPaiPageBase
    {
        private UILabel m_LabelGongXianNum;
        private UILabel m_LabelQiFuRecord;
        private UILabel m_LabelQiFuDescribe;

        private GameObject m_BtnGongDeQifu;

        private StringTable m_stringTable;
  
        public UIBangPaiGongDeQiFu()
        {
        }
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
}

        public override void Start()
        {
            m_LabelGongXianNum = m_Panel.transform.FindChild("Label_GongXianNum").GetComponent<UILabel>();
            m_LabelQiFuRecord = m_Panel.transform.FindChild("Label_2").GetComponent<UILabel>();
            m_LabelQiFuDescribe = m_Panel.transform.FindChild("Label_3").GetComponent<UILabel>();

            m_BtnGongDeQifu = m_Panel.transform.FindChild("Button_GongDeQiFu").gameObject;

            UIEventListener.Get(m_BtnGongDeQifu).onClick += OnGongDeQiFuBtnClicked;


        }

        public override void Update()
        {
        }

        public override void OnHide()
        {
        }

        public override void OnShow()
        {
            m_PanelLogicObject.IGuildMgr.QueryPrayList();
            Refresh();
        }

        public override void OnParentClose()
        {
        }

        public override void Refresh()
        {
            GuildMember member = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GetMember(GameClient.Instance.SelfPlayer.p_kGUID);

            m_LabelGongXianNum.text = m_PanelLogicObject.IGuildMgr.GuildSys.CurContribute.ToString();

            string strQiFuRecordNotices = string.Empty;
            // A newline is appended so each formatted record ends its own line in the single
            // record label.
            string qiFuRecordTemplate = m_stringTable.GetString("GUILD_PRAY_NOTICE_TEMPLATE") + "\n";
            for (int i = 0; i < m_PanelLogicObject.IGuildMgr.GuildSys.PrayList.Count; ++i)
            {
                // The template receives the member name as argument 0 and the GetTime text as
                // argument 1; an empty PrayList leaves the label empty.
                strQiFuRecordNotices += string.Format(qiFuRecordTemplate, m_PanelLogicObject.IGuildMgr.GuildSys.PrayList[i].Name,
                    GetTime(m_PanelLogicObject.IGuildMgr.GuildSys.PrayList[i].PrayTime));
            }

            m_LabelQiFuRecord.text = strQiFuRecordNotices;

        }

        void OnGongDeQiFuBtnClicked(GameObject btn)
        {
            // Only sends the request; the contribution and record labels change on the next
            // Refresh.
            m_PanelLogicObject.IGuildMgr.QueryPray();
        }
        
        /// <summary>
        /// Treats uTime as whole seconds since 1 January 1970 and returns "N unit" text for the
        /// largest unit whose count is at least one, followed by the STR_GLOBAL_BEFORE string.
        /// </summary>
        public string GetTime(ulong uTime)
        {
            System.DateTime now = System.DateTime.Now;
            System.DateTime start = new System.DateTime(1970, 1, 1);
            // Seconds become ticks by multiplying by 10,000,000. The extra 288,000,000,000 ticks
            // are 28,800 seconds, so the time is moved forward 8 hours before it is compared with
            // DateTime.Now.
            System.TimeSpan span1 = new System.TimeSpan((long)uTime * 10000000L + 288000000000L);
            System.DateTime time = start + span1;
            System.TimeSpan span2 = now - time;

            // Default when less than one whole second has passed or the time lies in the future,
            // so the text never reads 0 or a negative amount.
            string result = "1" + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_SECOND);
            // Each value is the total elapsed amount in that unit, floored. Example: 90 minutes
            // gives day 0, hour 1 and min 90, so the hour branch wins and the result is 1 followed
            // by the hour string.
            int day = Mathf.FloorToInt((float)span2.TotalDays);
            int hour = Mathf.FloorToInt((float)span2.TotalHours);
            int min = Mathf.FloorToInt((float)span2.TotalMinutes);
            int second = Mathf.FloorToInt((float)span2.TotalSeconds);
            if (day > 0)
            {
                result = day + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_DAY);
            }
            else if (hour > 0)
            {
                result = hour + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_HOUR);
            }
            else if (min > 0)
            {
                result = min + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_MINUTE);
            }
            else if (second > 0)
            {
                result = second + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_SECOND);
            }

            return result + m_stringTable.GetString(LocalStringIndex.STR_GLOBAL_BEFORE);
        }
    }
}
