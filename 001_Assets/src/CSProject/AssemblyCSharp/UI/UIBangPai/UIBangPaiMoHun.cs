/*
 * Shows the guild's magic ghost: its level and three stats, a 3D model with a portrait, up to
 * three skill toggles, and details plus the upgrade cost for one selected skill. Init caches the
 * tables, and Start finds the widgets and wires the clicks. OnShow selects the first skill when
 * nothing is selected, then calls Refresh. Refresh requests the model asynchronously, but only
 * when the ghost's template name changes; OnLoadMGEntityFinished then parents, places and animates
 * it. m_uSelectedSkillID holds UInt32.MaxValue when nothing is selected, and skill details are
 * filled only through RefreshSelectedSkill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIBangPaiMoHun : BangPaiPageBase
    {
        public enum GuildMoHunPage
        {
            PeiYang,
            Skill,
        }

        #region Vars
        /// <summary>
        /// Sizes m_SkillToggle; the toggles are found as "Toggle_1" to "Toggle_3". MGSkillList must
        /// hold no more entries than this, because each list index addresses m_SkillToggle
        /// directly.
        /// </summary>
        private int MaxSkillCount = 3;
        private StringTable                     m_stringTable = null;
        private EntityTemplateTable				m_entityTemplateTable = null;
        private MagicGhostTables				m_mgTables = null;
        private GuildTables                     m_guildTables = null;

        private GameObject                      m_PanelPeiYu = null;
        private GameObject                      m_PanelSkill = null;

        private GameObject						m_TogglePeiYu = null;
        private GameObject						m_ToggleSkill = null;
        private GameObject                      m_BtnMGUpgrade = null;
        private GameObject                      m_BtnMGSkillUpgrade = null;
        private GameObject                      m_BtnPeiYangFlag = null;
        private GameObject                      m_BtnSkillFlag = null;

        private GameObject                      m_MGEntity = null;
        private GameObject                      m_PanelSkillInfo = null;

        private UILabel                         m_TotalTreasure = null;
        private UILabel                         m_LabelDengJi = null;
        private UILabel                         m_LabelShengMing = null;
        private UILabel                         m_LabelAtk = null;
        private UILabel                         m_LabelDef = null;
        private UISprite m_SpritePortrait = null;
        private GuildMoHunPage                  m_CurPage = GuildMoHunPage.PeiYang;

        private GameObject[]                    m_SkillToggle = null;

        /// <summary>
        /// Template name of the model last requested; Refresh compares it with the ghost's current
        /// name to decide whether to drop and reload the model.
        /// </summary>
        private string                          m_MGEntityName = null;
		
        /// <summary>
        /// Base local position of the model; each template's mg offsets are added to it.
        /// </summary>
        private float                       m_MGPosX = 375f;
        private float                       m_MGPosY = -300f;

        /// <summary>
        /// UInt32.MaxValue means no skill is selected.
        /// </summary>
        private uint                        m_uSelectedSkillID = UInt32.MaxValue;
        #endregion

        #region Function

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            m_mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            m_guildTables = Singleton<DataTableMgr>.Instance.GetDataTable<GuildTables>(DataTableName.GUILD_TABLE);
        }

        /// <summary>
        /// Must run before OnShow, because Refresh and the detail methods use the labels and
        /// toggles found here.
        /// </summary>
        public override void Start()
        {
            m_SkillToggle = new GameObject[MaxSkillCount];

            m_LabelDengJi = m_Panel.transform.FindChild("Label_Level").GetComponent<UILabel>();
            m_LabelShengMing = m_Panel.transform.FindChild("Sprite_1/Label_2").GetComponent<UILabel>();
            m_LabelAtk = m_Panel.transform.FindChild("Sprite_2/Label_2").GetComponent<UILabel>();
            m_LabelDef = m_Panel.transform.FindChild("Sprite_3/Label_2").GetComponent<UILabel>();

            m_SpritePortrait = m_Panel.transform.FindChild("Sprite_Icon/Sprite").GetComponent<UISprite>();

            m_BtnMGUpgrade = m_Panel.transform.FindChild("Image Button").gameObject;
            m_PanelSkillInfo = m_Panel.transform.FindChild("SkillInfo").gameObject;
            m_BtnMGSkillUpgrade = m_PanelSkillInfo.transform.FindChild("Image Button").gameObject;

            UIEventListener.Get(m_BtnMGUpgrade).onClick += this.OnPeiYangBtnClick;
            UIEventListener.Get(m_BtnMGSkillUpgrade).onClick += this.OnSkillBtnClick;

            // Toggle order follows MGSkillList order (Toggle_1 is index 0), which
            // OnSkillToggleClicked relies on when it parses the suffix.
            for( int i = 0; i < m_SkillToggle.Length; i++ )
            {
                GameObject toggle = m_Panel.transform.FindChild("Toggle_" + ( i + 1 ).ToString() ).gameObject;
                m_SkillToggle[i] = toggle;
                UIEventListener.Get( toggle ).onClick += this.OnSkillToggleClicked;
            }

        }

        public override void OnShow()
        {
            // A previous selection is kept across shows. Only when nothing is selected does the
            // first skill become selected; with an empty list the selection stays MaxValue.
            if ( m_uSelectedSkillID == UInt32.MaxValue)
            {
                GuildMG mg = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GuildMagicGhost;
                if( mg.MGSkillList.Count > 0 )
                {
                    m_uSelectedSkillID = mg.MGSkillList[0];
                }
            }

            Refresh();
        }

        public override void Refresh()
        {
            Player player = GameClient.Instance.SelfPlayer;
            GuildMG guildMg = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GuildMagicGhost;
            MonsterData monster =guildMg.MGData;
            m_LabelDengJi.text = "Lv." + guildMg.Level.ToString() ;

            // Missing attributes display 0; max HP is shown as an integer, and attack and defence
            // as floats.
            DynamicAttribute att = monster.GetAttribute("hpmax");
            m_LabelShengMing.text = (att != null ? att.AttributeValue.AsInt() : 0).ToString();
            att = monster.GetAttribute("phyatk");
            m_LabelAtk.text = (att != null ? att.AttributeValue.AsFloat() : 0).ToString();
            att = monster.GetAttribute("phydef");
            m_LabelDef.text = (att != null ? att.AttributeValue.AsFloat() : 0).ToString();

            GuildMGLevelConfig mgLevelConfi = m_guildTables.GetGuildMGLevelConfig(player.IGuildMgr.GuildSys.IGuild.GuildMagicGhost.Level);
            GuildPost post = m_PanelLogicObject.IGuildMgr.GetPost(player.p_kGUID);
            // The ghost upgrade button is hidden for members whose post is Normal.
            m_BtnMGUpgrade.SetActive(post != GuildPost.Normal);

            //处理魔魂
            if ( string.IsNullOrEmpty( m_MGEntityName ) || guildMg.EntityTempateName != m_MGEntityName  )
            {
                if ( null != m_MGEntity )
                {
                    UnityEngine.Object.DestroyImmediate( m_MGEntity );
                    m_MGEntity = null;
                }
                m_MGEntityName = guildMg.EntityTempateName;
                // An empty template name leaves no model shown.
                if ( !string.IsNullOrEmpty( m_MGEntityName ) )
                {
                    List<string> nameList = new List<string>();
                    nameList.Add( m_MGEntityName );
                    Singleton<UIModelHelper>.Instance.LoadEntityModel( nameList, this.OnLoadMGEntityFinished );
                }
            }
            // On a later Refresh with an unchanged name, the loaded model is only repositioned, at
            // z -150. The load callback first places it at z -100, and RefreshSkill uses z 200.
            if ( null != m_MGEntity )
            {
                EntityTemplate entityTemplate = m_entityTemplateTable.GetEntityTemplate(m_MGEntityName);
                m_MGEntity.transform.localPosition = new Vector3( m_MGPosX + entityTemplate.m_fmgOffsetX, m_MGPosY + entityTemplate.m_fmgOffsetY, -150f );

            }

            // Every toggle's collider is disabled first and re-enabled only for skills found in
            // the skill table, so empty slots and unknown skills cannot be clicked.
            ClearSkill();
            SkillInfoTable skillinfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);

            for( int i = 0; i < guildMg.MGSkillList.Count; i++ )
            {
                SkillInfo skillInfo = skillinfoTable.Find( guildMg.MGSkillList[i] );
                if( skillInfo == null )
                {
                    continue;
                }
                m_SkillToggle[i].transform.GetComponent<BoxCollider>().enabled = true;
                UISprite background = m_SkillToggle[i].transform.FindChild( "Sprite" ).GetComponent<UISprite>();
                background.atlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;
                background.spriteName = skillInfo.m_skillIcon;
            }
            RefreshSelectedSkill();
        }

        public void OnLoadMGEntityFinished( List<string> entityNameList )
        {
            // Reads m_MGEntityName when the callback runs rather than the passed list, so it
            // fetches the model for the latest requested name. A null result is logged and leaves
            // m_MGEntity null.
            m_MGEntity = Singleton<UIModelHelper>.Instance.GetEntityGameObject( m_MGEntityName );
            if ( null == m_MGEntity )
            {
                Debug.LogError( "Load Entity Failed m_MGEntityName:" + m_MGEntityName );
                return;
            }

            EntityTemplate entityTemplate = m_entityTemplateTable.GetEntityTemplate(m_MGEntityName);
            if (entityTemplate == null)
            {
                DebugConsole.LogError("not found EntityTemplate Name:" + m_MGEntityName);
                return;
            }
            m_SpritePortrait.atlas = Singleton<FontAndAtlasMgr>.Instance.m_DungeonAtlas;
            m_SpritePortrait.spriteName = entityTemplate.m_sPortrait;

            m_MGEntity.name = m_MGEntityName;
            m_MGEntity.transform.parent = m_Panel.transform;
            m_MGEntity.transform.localPosition = new Vector3( m_MGPosX + entityTemplate.m_fmgOffsetX, m_MGPosY + entityTemplate.m_fmgOffsetY, -100f );
            // The template's normal factor scales x and y only; a factor of 1.2 gives 180, 204,
            // 150.
            m_MGEntity.transform.localScale = new Vector3( 150f * entityTemplate.m_fNormalFactor, 170f * entityTemplate.m_fNormalFactor, 150f );
            m_MGEntity.transform.localRotation = Quaternion.Euler( new Vector3( 0f, 75f, 0 ) );

            // The idle clip on the first child is set to loop, so the model keeps playing it.
            Animation anim = m_MGEntity.transform.GetChild( 0 ).animation;
            anim["idle"].wrapMode = WrapMode.Loop;
            anim.Play( "idle" );

            // The model and its children are moved to the panel's layer so they are drawn with the
            // panel.
            TransformHelper.ChangeLayersRecursively( m_MGEntity.transform, m_Panel.layer );
        }

        /// <summary>
        /// Blanks the detail labels and shows the SprintMask child on every toggle.
        /// </summary>
        public void ClearSkillInfo()
        {
            m_PanelSkillInfo.transform.FindChild( "Label_Name" ).GetComponent<UILabel>().text = string.Empty;

            m_PanelSkillInfo.transform.FindChild("Label_1").GetComponent<UILabel>().text = string.Empty;
            m_PanelSkillInfo.transform.FindChild( "Label_2" ).GetComponent<UILabel>().text = string.Empty;
            m_PanelSkillInfo.transform.FindChild( "Label_5" ).GetComponent<UILabel>().text = string.Empty;

            m_PanelSkillInfo.transform.FindChild( "Label_7" ).GetComponent<UILabel>().text = string.Empty;

            for( int i = 0; i < m_SkillToggle.Length; i++ )
            {
                m_SkillToggle[i].transform.FindChild( "SprintMask" ).gameObject.SetActive( true );
            }
        }

        /// <summary>
        /// Called when there is no valid selection; it has no body, so the detail labels keep their
        /// previous text.
        /// </summary>
        public void ClearSelectedSkill()
        {

        }

        public void RefreshSelectedSkill()
        {
            if ( m_uSelectedSkillID == UInt32.MaxValue )
            {
                ClearSelectedSkill();
                return;
            }

            Skill skill = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill( m_uSelectedSkillID );
            if( skill == null )
            {
                skill = Singleton<SkillFactory>.Instance.CreateSkill(m_uSelectedSkillID);//魔魂技能可能未拥有，创建临时的数据
                if (skill == null)
                {
                    ClearSelectedSkill();
                    return;
                }
            }

            // If the skill has no table entry, the labels are left as they were.
            SkillInfo skillInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(skill.SkillId);

            if (skillInfo == null)
                return;

            UILabel label = m_PanelSkillInfo.transform.FindChild( "Label_1" ).GetComponent<UILabel>();
            label.text = skill.GetAttribute( "name" ).AttributeValue.AsString();

            label = m_PanelSkillInfo.transform.FindChild( "Label_2" ).GetComponent<UILabel>();
            label.text = GetSkillAttribDesc( skill );

            label = m_PanelSkillInfo.transform.FindChild( "Label_5" ).GetComponent<UILabel>();
            label.text = skillInfo.m_Describe;

            // The level shown is the skill's own level attribute, and the cost lines use the
            // config row for that level.
            int nSkillLevel = skill.GetAttribute("level").AttributeValue.AsInt();

            label = m_PanelSkillInfo.transform.FindChild( "Label_7" ).GetComponent<UILabel>();
            label.text = nSkillLevel.ToString();

            // Without a cost config for this level, Label_9 and Label_11 keep their previous
            // values.
            GuildMGSkillLevelConfig cfg = m_guildTables.GetGuildMGSkillLevelConfig(nSkillLevel);
            if (cfg == null)
            {
                return;
            }

            int nGuildLevelForMaxSkilllevel = GetGuildLevelForSkillMaxLevel( skill.SkillId, nSkillLevel + 1 );
            if ( nGuildLevelForMaxSkilllevel == 0 )
            {
                nGuildLevelForMaxSkilllevel = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.Level + 1;
            }
            // Label_9 shows the money cost and Label_11 the contribution cost from the level
            // config.
            label = m_PanelSkillInfo.transform.FindChild( "Label_9" ).GetComponent<UILabel>();
            label.text = cfg.Money.ToString();

            label = m_PanelSkillInfo.transform.FindChild( "Label_11" ).GetComponent<UILabel>();
            label.text = cfg.Contribute.ToString();
        }

        /// <summary>
        /// Indexes the ghost level table by 1 through its count and returns the first guild level
        /// whose config lists the skill with a MaxLevel of at least nSkillLevel; 0 means no level
        /// allows it. For example, if level 1 caps skill 1001 at 2 and level 2 caps it at 3, asking
        /// for level 3 returns 2.
        /// </summary>
        public int GetGuildLevelForSkillMaxLevel( uint skillID ,int nSkillLevel )
        {
            for( int i = 1; i <= m_guildTables.MapGuildMGLevel.Count; i++ )
            {
                for( int j = 0; j < m_guildTables.MapGuildMGLevel[i].MGSkillList.Count; j++ )
                {
                    if( skillID == m_guildTables.MapGuildMGLevel[i].MGSkillList[j].ID &&
                        nSkillLevel <= m_guildTables.MapGuildMGLevel[i].MGSkillList[j].MaxLevel )
                    {
                        return i;
                    }
                }
            }

            return 0;
        }
        /// <summary>
        /// Only disables clicking; icons and labels set earlier stay as they are.
        /// </summary>
        public void ClearSkill()
        {
            for( int i = 0; i < m_SkillToggle.Length; i++ )
            {
                m_SkillToggle[i].transform.GetComponent<BoxCollider>().enabled = false;
            }
        }

        /// <summary>
        /// A second way to fill the toggles. It activates each toggle, sets the icon on its
        /// Background child and sets the level label only for skills the player owns. It then moves
        /// the model to z 200 and refreshes the detail.
        /// </summary>
        public void RefreshSkill()
        {
            ClearSkill();
            // m_BtnSkillFlag is switched on only when it has been assigned.
            if ( null != m_BtnSkillFlag )
                m_BtnSkillFlag.GetComponent<UIToggle>().value = true;
            GuildMG mg = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GuildMagicGhost;
            for( int i = 0; i < mg.MGSkillList.Count; i++ )
            {
                SkillInfo skillInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(mg.MGSkillList[i]);
                if( skillInfo == null )
                {
                    continue;
                }
                m_SkillToggle[i].SetActive( true );
                UISprite background = m_SkillToggle[i].transform.FindChild("Background").GetComponent<UISprite>();
                background.atlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;
                background.spriteName = skillInfo.m_skillIcon;

                Skill sk = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(mg.MGSkillList[i]);
                if( sk != null )
                {
                    int nSkillLevel = sk.GetAttribute( "level" ).AttributeValue.AsInt();
                    m_SkillToggle[i].transform.FindChild( "Label_SkillLevel" ).GetComponent<UILabel>().text = nSkillLevel.ToString();
                }

            }

            if ( null != m_MGEntity )
            {
                EntityTemplate entityTemplate = m_entityTemplateTable.GetEntityTemplate( m_MGEntityName );
                m_MGEntity.transform.localPosition = new Vector3( m_MGPosX + entityTemplate.m_fmgOffsetX, m_MGPosY + entityTemplate.m_fmgOffsetY, 200f );
            }

            RefreshSelectedSkill();
        }

        /// <summary>
        /// Sends the ghost upgrade request; the page is not refreshed here.
        /// </summary>
        private void OnPeiYangBtnClick( GameObject btn )
        {
            m_PanelLogicObject.IGuildMgr.QueryMGUpgrade();
        }

        private void OnSkillBtnClick( GameObject btn )
        {
            // Sends the skill upgrade request for the current selection.
            m_PanelLogicObject.IGuildMgr.QueryMGSkillUpgrade( m_uSelectedSkillID );
        }

        private void OnSkillToggleClicked( GameObject btn )
        {
            // Toggle names end in a 1-based number, so "Toggle_2" gives index 1.
            string[] names = btn.name.Split( '_' );
            int nIndex = int.Parse( names[1] ) - 1;
            // The selection is reset first, so an index outside the current skill list leaves
            // nothing selected.
            m_uSelectedSkillID = UInt32.MaxValue;
            GuildMG mg = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild.GuildMagicGhost;
            if ( nIndex < 0 || nIndex >= mg.MGSkillList.Count )
            {
                ClearSelectedSkill();
                return;
            }
            m_uSelectedSkillID = mg.MGSkillList[nIndex];
            RefreshSelectedSkill();
        }

        /// <summary>
        /// Builds the detail text from a fixed list of fifteen attribute names. For each one the
        /// skill has, the localized name goes in one NGUI colour tag and the value in another,
        /// followed by a newline. Absent attributes are skipped, so a skill with none of them gives
        /// an empty string.
        /// </summary>
        private string GetSkillAttribDesc( Skill sk )
        {
            string[] SkillPropertyNames = new string[]{ "hpmax", "phyatk" , "phydef" , "magatk" , "magdef" , "peeratk" , "peerdef" ,"erupt","tenacity","penetration","shield","hit","jouk","skillpeeratk_per","skillfixpeeratk"};

            string strDesc = string.Empty;
            for ( int i = 0; i < SkillPropertyNames.Length; i++)
            {
                if( sk.GetAttribute( SkillPropertyNames[i] ) != null )
                {
                    string name = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(SkillPropertyNames[i]);

                    // "[-]" closes the preceding colour tag, so each name and value keep their own
                    // colour.
                    strDesc += "[31597A]" + name + "[-]";
                    string value = sk.GetAttribute( SkillPropertyNames[i] ).AttributeValue.AsString();
                    value = "[00fff1]" + value + "[-]\n";
                    strDesc += value;
                }
            }

            return strDesc;
        }
        #endregion
    }
}
