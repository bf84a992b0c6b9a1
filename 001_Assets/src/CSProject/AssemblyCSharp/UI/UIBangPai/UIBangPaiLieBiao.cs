/*
 * Lists guilds in a scrollable table of toggle rows, so that a player without a guild can pick one
 * and apply, or open the create and search dialogs. Init caches the guild manager and tables, and
 * Start finds the widgets and wires the clicks. OnShow clears the table and sends queries; their
 * replies come back in through AddGuildListData. Each reply reuses rows already keyed by guild id,
 * clones the hidden template for new ones, and advances m_CurPage by two, so that a drag ending at
 * the bottom of the list requests the next range. m_guildListTyp decides whether the create and
 * join buttons and the applied flags are shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIBangPaiLieBiao:BangPaiPageBase
    {
        #region Vars

        /// <summary>
        /// Pairs a row's cloned widget with the guild it currently shows; the same instance is
        /// stored in both m_GuildToggleMap and m_GuildToggleList.
        /// </summary>
        public class GuildData
        {
            public GameObject m_GameObject;
            public Guild m_Guild;
            public GuildData()
            {
                m_GameObject = null;
                m_Guild = null;
            }
        }

        public enum GuildListType
        {
            /// <summary>
            /// Apply is the mode used while the player has no guild; it enables the create and join
            /// buttons and the applied-flag refresh.
            /// </summary>
            Apply = 0,
            Other,
        }

        /// <summary>
        /// Keyed by guild id, so a repeated reply updates the existing row instead of cloning a
        /// second one. Its Count also gives the next row's vertical slot and its rank position.
        /// </summary>
        private Dictionary<ulong, GuildData> m_GuildToggleMap = null;
        /// <summary>
        /// Holds the same entries as the map, in creation order; ClearList walks it to destroy the
        /// row objects.
        /// </summary>
        private List<GuildData> m_GuildToggleList = null;

        private GuildListType m_guildListTyp = GuildListType.Other;

        private GuildTables m_GuildTables = null;
        private GuildMgr m_GuildMgr = null;
        private StringTable m_stringTable = null;

        private GameObject m_ToggleTemplate = null;
        /// <summary>
        /// Last clicked row; the join button parses the guild id from its name.
        /// </summary>
        private GameObject m_SelectedToggle = null;
        private Transform m_ToggleParent = null;

        private GameObject m_btnCreate = null;
        private GameObject m_btnSouSuo = null;
        private GameObject m_btnJion = null;


        /// <summary>
        /// Rows are laid out top-down: row n (0-based) sits at y = 151 - n * 106, so the first
        /// three rows are at 151, 45 and -61.
        /// </summary>
        private float m_fToggleSpacing = 106f;
        private float m_ToggleStartPosY = 151f;

        private float m_ToggleStartPosX = 0f;

        /// <summary>
        /// Starts at 1 and grows by two with each reply. Queries pass it and it plus two, so the
        /// first request uses 1 and 3 and the next one uses 3 and 5.
        /// </summary>
        private int m_CurPage = 1;
        private bool m_bIsGuildListEnd = false;

        /// <summary>
        /// A group id of its own, so the rows' UIToggles exclude each other only within this list.
        /// </summary>
        private int m_BangPaiListGroupID;

        #endregion
        #region Functions

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
            m_GuildMgr = GameClient.Instance.SelfPlayer.IGuildMgr;
            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_GuildTables = Singleton<DataTableMgr>.Instance.GetDataTable<GuildTables>(DataTableName.GUILD_TABLE);
            m_GuildToggleList = new List<GuildData>();
            m_GuildToggleMap = new Dictionary<ulong, GuildData>();

            m_BangPaiListGroupID = UIToggleGroupID.GetUniqueGroupID();

        }

        public override void Start()
        {
            m_ToggleParent = m_Panel.transform.FindChild("Table");
            m_ToggleTemplate = m_ToggleParent.FindChild("ImageButtonTemplate").gameObject;
            m_ToggleTemplate.gameObject.AddComponent<PlaySoundEffect>();
            // The template stays hidden and is only cloned; each clone is activated in
            // AddGuildListData.
            m_ToggleTemplate.SetActive(false);
            m_ToggleParent.gameObject.SetActive(true);
            // Loading more rows is driven by the scroll view's drag-finished callback.
            m_ToggleParent.GetComponent<UIScrollView>().onDragFinished = this.OnDragFinished;

            m_btnCreate = m_Panel.transform.FindChild("Left/CreateBtn").gameObject;
            m_btnSouSuo = m_Panel.transform.FindChild("Left/SearchBtn").gameObject;
            m_btnJion = m_Panel.transform.FindChild("Left/JoinBtn").gameObject;
            UIEventListener.Get(m_btnCreate).onClick += this.OnCreateBtnClick;
            UIEventListener.Get(m_btnSouSuo).onClick += this.OnSouSuoBtnClick;
            UIEventListener.Get(m_btnJion).onClick += this.OnJionBtnClick;
            m_SelectedToggle = null;

        }

        public override void OnShow()
        {
            // The mode is reset to Other on each show and switched to Apply only while the player
            // has no guild.
            m_guildListTyp = GuildListType.Other;
            if ( m_PanelLogicObject.IGuildMgr.GuildSys.IGuild == null )
            {
                m_guildListTyp = GuildListType.Apply;
            }

            m_CurPage = 1;
            this.Clear();
            // The applied-guild list is requested together with the guild list, so that
            // RefreshApplyedFlag can mark rows once the replies arrive. Refresh below only updates
            // the buttons, because the rows come later through AddGuildListData.
            m_PanelLogicObject.IGuildMgr.QueryApplyedGuildList();
            m_PanelLogicObject.IGuildMgr.QueryGuildList( m_CurPage, m_CurPage + 2, 5 );
            Refresh();
        }

        public override void Refresh()
        {
            // Both buttons start hidden and are shown again only in Apply mode. Once the player
            // has no guild, the mode becomes Apply here and stays so until the next OnShow.
            m_btnCreate.SetActive( false );
            m_btnJion.SetActive( false );

            if ( m_PanelLogicObject.IGuildMgr.GuildSys.IGuild == null )
            {
                m_guildListTyp = GuildListType.Apply;
            }

            if ( m_guildListTyp == GuildListType.Apply )
            {
                m_btnCreate.SetActive( true );
                m_btnJion.SetActive( true );
            }
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clear()
        {
            m_CurPage = 1;
            m_SelectedToggle = null;
            ClearList();
        }

        public void ClearList()
        {
            for( int i = 0; i < m_GuildToggleList.Count; i++ )
            {
                // DestroyImmediate removes the rows at once, so the hierarchy matches the emptied
                // map, whose count positions new rows.
                Object.DestroyImmediate( m_GuildToggleList[i].m_GameObject );
            }
            m_GuildToggleList.Clear();
            m_GuildToggleMap.Clear();

            // If the table has a SpringPanel from earlier scrolling, it is sprung back to y 0 at
            // strength 13, keeping its x and z, so the emptied list starts at the top.
            SpringPanel panel = m_ToggleParent.GetComponent<SpringPanel>();
            if( null != panel )
            {
                SpringPanel.Begin( panel.gameObject, new Vector3( panel.target.x, 0, panel.target.z ), 13f );
            }
        }

        /// <summary>
        /// 添加帮会信息
        /// </summary>
        public void AddGuildListData( List<Guild> guildList )
        {
            // Advanced before the rows are built, so the next drag-triggered query asks for the
            // following range.
            m_CurPage += 2;
            for( int i = 0; i < guildList.Count; i++ )
            {
                GameObject item = null;
                // Stays int.MaxValue for rows that already exist, so their rank label and
                // background colour keep the values set when they were created.
                int paiming = int.MaxValue;
                if( m_GuildToggleMap.ContainsKey( guildList[i].GuildGuid ) )
                {
                    item = m_GuildToggleMap[guildList[i].GuildGuid].m_GameObject;
                    m_GuildToggleMap[guildList[i].GuildGuid].m_Guild = guildList[i];
                }
                else
                {
                    item = Object.Instantiate( m_ToggleTemplate ) as GameObject;
                    item.transform.parent = m_ToggleParent;
                    item.name = "Toggle_" + guildList[i].GuildGuid;
                    // The position uses the map count before this guild is added, so the nth new
                    // row lands in slot n-1.
                    item.transform.localPosition = new Vector3( m_ToggleStartPosX, (m_ToggleStartPosY - m_GuildToggleMap.Count * m_fToggleSpacing), 0 );
                    item.transform.localScale = Vector3.one;
                    item.GetComponent<UIToggle>().group = m_BangPaiListGroupID;
                    // Clicking a row only records it as selected; joining goes through the join
                    // button.
                    UIEventListener.Get( item ).onClick += this.GuildItemClick;
                    item.SetActive( true );

                    GuildData gd = new GuildData();
                    gd.m_GameObject = item;
                    gd.m_Guild = guildList[i];
                    m_GuildToggleList.Add( gd );
                    m_GuildToggleMap.Add( guildList[i].GuildGuid, gd );
                    // 1-based position in creation order (for example 3 for the third row), used
                    // to pick the background colour.
                    paiming = m_GuildToggleMap.Count;

                    Color colour = GetListItemBgSpriteName(paiming);
                    item.transform.FindChild("Background").GetComponent<UISprite>().color = colour;
                }

                UILabel label = item.transform.FindChild( "Label_BangPai" ).GetComponent<UILabel>();
                label.text = guildList[i].Name;
                label = item.transform.FindChild( "Label_BangZhu" ).GetComponent<UILabel>();
                label.text = guildList[i].LeaderName;

                label = item.transform.FindChild( "Label_Level" ).GetComponent<UILabel>();
                label.text = "Lv." + guildList[i].Level.ToString();

                label = item.transform.FindChild( "Label_PaiMing" ).GetComponent<UILabel>();
                if( paiming != int.MaxValue )
                {
                    label.text = guildList[i].SortNum.ToString();
                }

                // The member cap after the slash comes from the level table; for example, 18
                // members at a level whose cap is 30 reads 18/30.
                GuildLevelConfig cfg = m_GuildTables.GetGuildLevelConfig(guildList[i].Level);
                label = item.transform.FindChild( "Label_RenShu" ).GetComponent<UILabel>();
                label.text = guildList[i].MemberCount.ToString() + "/" + cfg.MemberCount;

                // The flag is set from WasApply for each guild in the reply. In Apply mode,
                // RefreshApplyedFlag then resets every row and marks them again from the applied
                // list.
                item.transform.FindChild( "Sprite" ).gameObject.SetActive( m_PanelLogicObject.IGuildMgr.WasApply( guildList[i].GuildGuid ) );
            }
            RefreshApplyedFlag();

            // A reply with fewer than the five entries asked for marks the list as complete and
            // lets the scroll view stop dragging when all rows fit.
            if ( guildList.Count < 5 )
            {
                m_bIsGuildListEnd = true;
                m_ToggleParent.GetComponent<UIScrollView>().disableDragIfFits = true;
            }

        }

        /// <summary>
        /// Acts only in Apply mode. It hides the flag on every row, then shows it on rows whose id
        /// is in the manager's applied list; applied ids without a row are ignored.
        /// </summary>
        public void RefreshApplyedFlag()
        {
            if ( m_guildListTyp != GuildListType.Apply )
                return;
            foreach ( GuildData gd in m_GuildToggleMap.Values )
            {
                GameObject apply = gd.m_GameObject.transform.FindChild( "Sprite" ).gameObject;
                apply.SetActive( false );
            }
            List<ulong> applyList = m_PanelLogicObject.IGuildMgr.ApplyedGuildList;
            for ( int i = 0; i < applyList.Count; i++ )
            {
                if ( m_GuildToggleMap.ContainsKey( applyList[i] ) )
                {
                    GameObject apply = m_GuildToggleMap[applyList[i]].m_GameObject.transform.FindChild( "Sprite" ).gameObject;
                    apply.SetActive( true );
                }
            }
        }

        /// <summary>
        /// 创建帮派
        /// </summary>
        public void OnCreateBtnClick( GameObject btn )
        {
            m_PanelLogicObject.CreateGuild.Show();
        }

        /// <summary>
        /// 搜索帮派
        /// </summary>
        public void OnSouSuoBtnClick( GameObject btn )
        {
            m_PanelLogicObject.SouSuoGuild.Show();
        }

        /// <summary>
        /// 加入帮派
        /// </summary>
        public void OnJionBtnClick( GameObject btn )
        {
            if( m_SelectedToggle != null )
            {
                // Row names are "Toggle_" plus the guild id, so the second part after splitting on
                // '_' is the id.
                string[] names = m_SelectedToggle.name.Split('_');
                ulong id = ulong.Parse(names[1]);
                // A guild that was already applied to gets a toast and no new request.
                if (m_PanelLogicObject.IGuildMgr.WasApply(id))
                {
                    UIMgr.instance.ShowToast("该帮派已申请过！");
                    return;
                }
                m_PanelLogicObject.IGuildMgr.QueryApply(id);
            }
            else
            {
                StringTable stb = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                UIMgr.instance.ShowToast(stb.GetString(LocalStringIndex.GUILD_JION_NOTICE_NOTSELECTED));
            }
        }

        /// <summary>
        /// 解散帮派
        /// </summary>
        public void OnDossolveBtnClick( GameObject btn )
        {
            UIMgr.instance.CallAlertWindow(
                m_stringTable.GetString("GUILD_DISBAND_NOTICE"),
                this.ConfirmJieSanGuild,
                this.CancelJieSanGuild);
        }

        public void CancelJieSanGuild()
        {
        }
        public void ConfirmJieSanGuild()
        {
            // The second confirmation opens from a coroutine that first yields one frame, so it
            // appears after the first alert's confirm callback has returned.
            m_PanelLogicObject.StartCoroutine(this.OpenNotice());
        }
        public System.Collections.IEnumerator OpenNotice()
        {
            yield return null;
            UIMgr.instance.CallAlertWindow(
                m_stringTable.GetString("GUILD_DISBAND_AGAINNOTICE"),
                this.ConfirmAgainJieSanGuild,
                this.CancelJieSanGuild);
        }
        /// <summary>
        /// Only this second confirm sends the disband request.
        /// </summary>
        public void ConfirmAgainJieSanGuild()
        {
            m_GuildMgr.QueryDisband();
        }

        /// <summary>
        /// 离开帮派
        /// </summary>
        public void OnLeaveBtnClick( GameObject btn )
        {
            m_GuildMgr.QueryLeave();
        }

        /// <summary>
        /// 进入帮派信息界面
        /// </summary>
        public void OnMyGuildBtnClick( GameObject btn )
        {
            m_PanelLogicObject.ChangePage( BangPaiPages.XinXi );
            m_PanelLogicObject.RefreshPageBtn();
        }

        /// <summary>
        /// 帮派申请管理
        /// </summary>
        public void OnApplyBtnClick( GameObject btn )
        {
            m_PanelLogicObject.ShenQingGuanLi.Show();
        }

        public void GuildItemClick( GameObject btn )
        {
            m_SelectedToggle = btn;
        }

        /// <summary>
        /// Detects that the list was dragged to its bottom end, then asks for the next range with
        /// the current page.
        /// </summary>
        private void OnDragFinished()
        {
            UIScrollView sp = m_ToggleParent.GetComponent<UIScrollView>();
            Bounds b = sp.bounds;
            Vector2 min = b.min;
            Vector2 max = b.max;

            UIPanel panel = m_ToggleParent.GetComponent<UIPanel>();
            Vector4 cr = m_ToggleParent.GetComponent<UIPanel>().finalClipRegion;
            // hy is half the clip height, reduced by the soft-clip border when soft clipping is
            // used.
            float hy = cr.w * 0.5f;
            if (panel.clipping == UIDrawCall.Clipping.SoftClip) hy -= panel.clipSoftness.y;
            // bottom is how far the content reaches below the visible area, and top how far it
            // reaches above; both are then divided by the content height and clamped to 0..1.
            float bottom = cr.y - hy - min.y;
            float top = max.y - hy - cr.y;
            float extents = max.y - min.y;

            bottom = Mathf.Clamp01(bottom / extents);
            top = Mathf.Clamp01(top / extents);

            float total = (bottom + top);
            // Truncation gives 1 only when bottom is 0 and top is not. For a 400-high view centred
            // at 0, content from -500 to 300 gives bottom 0.375, top 0.125 and a value of 0.25,
            // which truncates to 0. Content from -200 to 600 gives bottom 0, so the value is 1.
            // When the content fits, total is near 0 and the result is 0.
            int nConStrength_listEnd = (int)(((total > 0.001f) ? (1f - (bottom / total)) : 0));

            if ( nConStrength_listEnd == 1)
            {
                m_PanelLogicObject.IGuildMgr.QueryGuildList( m_CurPage, m_CurPage + 2, 5 );
            }
        }
        #endregion
    }
}
