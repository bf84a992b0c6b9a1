/*
 * Drives the skill window. Awake finds the tab panels, three skill lists (initiative, passive,
 * PET) and four equip slots, and wires their NGUI press, drag, drop and change events. Start names
 * each list cell after a skill from the data tables, lights up the skills the player owns and
 * selects the first cell. A cell's GameObject name holds its state: a skill ID when filled, and a
 * name starting with "Tog" when empty; most handlers read the ID back from it. Selecting a cell
 * goes through ShowSkillDesc, which fills the description panel and records m_CurrentCheckSkill
 * for the upgrade button, effects and refreshes. Drags onto or out of equip slots send equip
 * messages through SkillMgr, and player events refresh the window until OnDestroy unsubscribes.
 */
using UnityEngine;
using AssemblyCSharp;
using System.Collections;
using System.Collections.Generic;
using System;
using AssemblyCSharp;
public class UISkill : UILogicBase
{
    #region 枚举和构造


    /// <summary>
    /// Static resource path of this window's asset; it is not read anywhere else in this class.
    /// </summary>
    public static string assetUrl = "UI/UIJineng.zwres";
    //标签页面深度
    private enum SkPanelDepth
    {
        /// <summary>
        /// SetSkillPanelDepth reads the SpriteTuBiao pair as the depth of a cell's Sprite_Icon: 10
        /// while the cell is pressed, 9 after release.
        /// </summary>
        SkillPanelUp = 210,  //显示面板
        SkillPanelDown = 205,//隐藏面板

        LabelDepthUp = 10,    //显示文字
        LabelDepthDown = 7,    //隐藏文字

        SpriteDianUp = 9,      //显示底座
        SpriteDianDown = 6,    //隐藏底座

        SpriteTuBiaoUp = 10,    //显示图标
        SpriteTuBiaoDown = 9,    //隐藏图标
    }



    //技能面板标签
    private enum SkPanelTabs
    {
        /// <summary>
        /// Stored in m_eSkCurPanelTabs by the three tab handlers; PlayEffect uses it to choose
        /// which cell array and level label the upgrade effect attaches to.
        /// </summary>
        SKILL_INITIATIVE,    //主动技能
        SKILL_PASSIVE,       //被动技能
        SKILL_MAGICGHOST,    //魔魂技能
    }

    //技能栏数量
    private struct SkillCellCount
    {
        /// <summary>
        /// These constants set the array sizes in Awake, and they must match the number of
        /// GameObject_N children in the prefab. IniEquippedSkillCell also caps skillpos: skills
        /// with skillpos above 4 are skipped by InitSkillICO and UpdateSkillInfo.
        /// </summary>
        public const int InitiativeSkillCell = 9;    //初始化的主动技能
        public const int PassiveSkillCell = 14;      //被动技能
        public const int MoHunBeiDongSkillCell = 6; //魔魂被动技能
        public const int IniEquippedSkillCell = 4;   //安放主动技能
        public const int TraEquippedSkillCell = 4;   //安放被动技能
    }
    #endregion 枚举和构造

    #region //数据
    private Transform m_mainPanel;           //面板

    private Transform m_ZhuDongPanel;       //主动技能面板
    private Transform m_BeiDongPanel;       //被动技能面板
    private Transform m_MoHunBeiDongPanel;  //魔魂被动技能面板
    private Transform m_DescribePanel;      //描述技能面板
    private Transform m_UpgradeEffectRoot;  //创建特效附着物的父物体
    private Transform m_ShuaXinEffectRoot;    //刷新特效附着物的父物体
    private Transform m_PlayEffect_1;       //保存播放升级特效的对象
    private Transform m_PlayEffect_2;       //保存播放刷新特效的对象

    private SkillMgr m_SkillMgr;            //技能管理器
    /// <summary>
    /// Filled once in Start with each cost label's original color and outline color, so that
    /// SetObjectColorForDesc can restore them after showing the "not enough" red.
    /// </summary>
    private Dictionary<UILabel, Color[]> m_LabelColorDic = new Dictionary<UILabel, Color[]>();    //默认字体颜色

    //面板子对象
    private UIToggle[] m_YeQian;                   //页签
    /// <summary>
    /// Each list cell is renamed to the ID of the skill it shows, and an empty cell keeps a name
    /// starting with "Tog". GetSkillPosFromCell, the click handlers and the upgrade path all depend
    /// on this naming.
    /// </summary>
    private UIToggle[] m_InitiativeSkill;          //主动技能显示格
    private UIToggle[] m_PassiveSkill;             //被动技能显示格
    private UIToggle[] m_MoHunBeiDongSkill;        //魔魂技能显示格
    private UIToggle[] m_IniEquippedSkill;         //安放主动技能的显示格

    //当前选中技能
    private GameObject m_CurrentCheckSkill;         //当前选中的技能格
    //开启主动技能格数量
    private int m_IniEquipCellValidCount;

    //开启被动技能格数量
    private int m_TraEquipCellValidCount;
    //被动技能的数量
    private int m_BeiDongSkillNum;

    //魔魂被动的数量
    private int m_MoHunSkillNum;

    /// <summary>
    /// Keeps each pressed cell's local position from press to release, because a drag moves the
    /// cell and the release handlers must put it back.
    /// </summary>
    private Dictionary<GameObject, Vector3> dicPos = new Dictionary<GameObject, Vector3>();
    /// <summary>
    /// Makes sure the guide step tied to releasing the third initiative cell completes at most once
    /// for each window instance.
    /// </summary>
    private bool m_bIsNoviceGuide = false;

    /// <summary>
    /// The tab that was last opened; PlayEffect reads it.
    /// </summary>
    private SkPanelTabs m_eSkCurPanelTabs;
    private UISprite m_kSprite;
    /// <summary>
    /// Debounce flag for the upgrade button. OnUpgradeButton sets it, and Update clears it after
    /// GlobalVars.CLICK_EFFECT_TIME, so clicks inside that window are ignored.
    /// </summary>
    private bool m_bIsCanClicked = false;
    private float m_fTime = 0;
    /// <summary>
    /// Limits the novice-guide upgrade path in OnUpgradeButton to a single study message for each
    /// window instance.
    /// </summary>
    private bool m_bIsOnce = false;
    private List<GameObject> m_ClickedObjectList = new List<GameObject>();
    #endregion //数据

    #region Unity内置函数
    /// <summary>
    /// Runs before Start, so every cell reference and event subscription exists before Start names
    /// the cells and selects the first one.
    /// </summary>
    private void Awake()
    {
        //面板
        m_mainPanel = transform.FindChild("Camera/Anchor");
        // 技能管理器
        m_SkillMgr = GameClient.Instance.SelfPlayer.PlayerSkillMgr;
        //界面之间的切换
        ChangeUi(typeof(UISkill));

        //初始化各个面板
        m_ZhuDongPanel = m_mainPanel.Find("Panel_Zhudongjineng");
        m_BeiDongPanel = m_mainPanel.Find("Panel_Beidongjineng");
        m_MoHunBeiDongPanel = m_mainPanel.Find("Panel_Mohunbeidong");
        m_DescribePanel = m_mainPanel.Find("Panel_Yeqian");
        m_UpgradeEffectRoot = m_mainPanel.Find("Panel_Effect 1/Effect_UI_xiliantexiao_Root_001");
        m_ShuaXinEffectRoot = m_mainPanel.Find("Effect_UI_ShuaXin_Root_001");
        m_PlayEffect_1 = null;
        m_PlayEffect_2 = null;
        // Background sprite of the upgrade button. ShowSkillDesc tints it and toggles its parent's
        // collider to enable or disable the button.
        m_kSprite = m_DescribePanel.FindChild("GameObject_Xia/Image Button/Background").GetComponent<UISprite>();
        //初始化各个技能格数组
        m_YeQian = new UIToggle[3];
        // Array lengths come from SkillCellCount, so the prefab must contain exactly that many
        // cell children, or the Find calls below return null.
        m_InitiativeSkill = new UIToggle[SkillCellCount.InitiativeSkillCell];
        m_PassiveSkill = new UIToggle[SkillCellCount.PassiveSkillCell];
        m_MoHunBeiDongSkill = new UIToggle[SkillCellCount.MoHunBeiDongSkillCell];
        m_IniEquippedSkill = new UIToggle[SkillCellCount.IniEquippedSkillCell];
        //初始化技能页签
        m_YeQian[0] = m_DescribePanel.Find("GameObject_Yeqian/Toggle1").GetComponent<UIToggle>();
        m_YeQian[1] = m_DescribePanel.Find("GameObject_Yeqian/Toggle2").GetComponent<UIToggle>();
        m_YeQian[2] = m_DescribePanel.Find("GameObject_Yeqian/Toggle3").GetComponent<UIToggle>();
        //初始化主动技能展示区
        for (int i = 0; i < m_InitiativeSkill.Length; i++)
        {
            // Initiative cells sit at GameObject_1 to GameObject_9 under the panel. A
            // UIDragDropItem with no axis restriction is added so they can be dragged onto equip
            // slots; InitSkillInfoTable disables it until a skill is owned.
            m_InitiativeSkill[i] = m_ZhuDongPanel.Find(String.Format("GameObject_{0}/Toggle", i + 1)).GetComponent<UIToggle>();
            m_InitiativeSkill[i].gameObject.AddComponent<UIDragDropItem>();
            m_InitiativeSkill[i].gameObject.GetComponent<UIDragDropItem>().restriction = UIDragDropItem.Restriction.None;
        }
        // Only the third initiative cell gets a sound component; that is the same cell (parent
        // GameObject_3) the novice guide watches in OnSkillCellPressed.
        m_InitiativeSkill[2].gameObject.AddComponent<PlaySoundEffect>();
        //初始化被动技能展示区
        for (int i = 0; i < m_PassiveSkill.Length; i += 2)
        {
            // Passive cells come in pairs: even index i maps to Toggle_1 and i+1 to Toggle_2 of
            // GameObject_(i/2+1). For example, i = 4 fills slots 4 and 5 from GameObject_3.
            // SortPassiveSkill relies on this to put a prerequisite above its dependent.
            m_PassiveSkill[i] = m_BeiDongPanel.Find("GameObject_Beidongjineng/GameObject_" + ((i / 2) + 1) + "/Toggle_1").GetComponent<UIToggle>();
            m_PassiveSkill[i + 1] = m_BeiDongPanel.Find("GameObject_Beidongjineng/GameObject_" + ((i / 2) + 1) + "/Toggle_2").GetComponent<UIToggle>();
        }
        //魔魂被动
        for (int i = 0; i < m_MoHunBeiDongSkill.Length; i++)
        {
            // PET cells use Toggle_1 of GameObject_1 to GameObject_6.
            m_MoHunBeiDongSkill[i] = m_MoHunBeiDongPanel.Find(String.Format("GameObject_Beidongjineng/GameObject_{0}/Toggle_1", i + 1)).GetComponent<UIToggle>();
        }
        //初始化安放技能区
        for (int i = 0; i < m_IniEquippedSkill.Length; i++)
        {
            // Equip slot i is GameObject_Di4/GameObject(i+1)/Toggle_(i+1), so their parent's
            // parent is GameObject_Di4. SetSkillValid and RetrievedToggle test for that to
            // recognise equip slots.
            m_IniEquippedSkill[i] = m_ZhuDongPanel.Find(String.Format("GameObject_Di4/GameObject{0}/Toggle_{1}", i + 1, i + 1)).GetComponent<UIToggle>();
            m_IniEquippedSkill[i].gameObject.AddComponent<UIDragDropItem>();
            m_IniEquippedSkill[i].gameObject.GetComponent<UIDragDropItem>().restriction = UIDragDropItem.Restriction.None;
            m_IniEquippedSkill[i].gameObject.AddComponent<PlaySoundEffect>();
        }


        // Gives the guide manager the third equip slot as a target object.
        Singleton<ZwNoviceGuideMng>.Instance.m_kSkillButtom = m_IniEquippedSkill[2].gameObject;
        //关闭按钮
        UIEventListener.Get(m_mainPanel.FindChild("Panel_Di/Image Button").gameObject).onClick += OnSkillPanelClose;
        //页签点击
        UIEventListener.Get(m_YeQian[0].gameObject).onClick = OnZhuDongPanelShow;
        // Each tab toggle opens its panel through its own handler, which also selects a default
        // cell.
        UIEventListener.Get(m_YeQian[1].gameObject).onClick = OnBeiDongPanelShow;
        UIEventListener.Get(m_YeQian[2].gameObject).onClick = OnZhuanZhiPanelShow;

        // Initiative cells react to selection (onChange), to press and release (selection, depth
        // and guide), and to drag (unchecking while moving).
        foreach (UIToggle skillTog in m_InitiativeSkill)
        {
            // onChange fires on both check and uncheck; the parameterless handler ignores uncheck
            // events.
            EventDelegate.Add(skillTog.GetComponent<UIToggle>().onChange, OnSkillCellClicked);
            UIEventListener.Get(skillTog.gameObject).onPress += OnSkillCellPressed;
            UIEventListener.Get(skillTog.gameObject).onDrag += OnSkillCellDragged;
        }

        // Passive cells share radio group 5, so checking one passive cell unchecks the rest.
        foreach (UIToggle skillTog in m_PassiveSkill)
        {
            EventDelegate.Add(skillTog.GetComponent<UIToggle>().onChange, OnPassiveSkillCellClicked);
            // The passive handler also finishes a guide step on every call.
            skillTog.group = 5;
        }

        foreach (UIToggle skillTog in m_MoHunBeiDongSkill)
        {
            EventDelegate.Add(skillTog.GetComponent<UIToggle>().onChange, OnSkillCellClicked);
        }

        // Equip slots receive drops from list cells and from other slots, and releasing a slot may
        // unequip it depending on where it was let go.
        foreach (UIToggle skillTog in m_IniEquippedSkill)
        {
            EventDelegate.Add(skillTog.GetComponent<UIToggle>().onChange, OnSkillEquipCellClicked);
            UIEventListener.Get(skillTog.gameObject).onDrop += OnSkillEquipCellDropped;
            UIEventListener.Get(skillTog.gameObject).onPress += OnSkillEquipCellPressed;
            UIEventListener.Get(skillTog.gameObject).onDrag += OnSkillCellDragged;
            // Equip slots join the initiative cells' radio group, so only one cell across the list
            // and the slots is checked at a time.
            skillTog.group = m_InitiativeSkill[0].group;
        }

        UIEventListener.Get(m_DescribePanel.FindChild("GameObject_Xia/Image Button").gameObject).onClick = OnUpgradeButton;

        // Both subscriptions are removed in OnDestroy; otherwise the player data would keep
        // calling into a destroyed window.
        GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += OnPlayerChanged;
        GameClient.Instance.SelfPlayer.Data.SkillSys.OnSkillChanged += OnSkillStateChanged;

        //帮助界面开启
        UIEventListener.Get(m_mainPanel.FindChild("Panel_Di/Sprite_Daizizuo/Sprite").gameObject).onClick = delegate(GameObject go)
        {
            // Opening help also scrolls its text back to the top.
            m_mainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
            m_mainPanel.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0f, 0f, false);
        };

        //帮助界面关闭
        UIEventListener.Get(m_mainPanel.FindChild("Panel_Bangzhu/Button").gameObject).onClick = delegate(GameObject go)
        {
            m_mainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
        };

        m_CurrentCheckSkill = null;
        // Two equip slots start unlocked; UpdateSkillEquipCellOfUnlockCell raises this from the
        // player's level.
        m_IniEquipCellValidCount = 2;

        //等级限制
        uint playerLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
        // The third tab is only shown once the player's level reaches the configured system open
        // level.
        m_YeQian[2].gameObject.SetActive(SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl <= playerLevel);
    }

    /// <summary>
    /// The order below matters: cells must be named by InitSkillInfoTable before UpdateSkillInfo
    /// looks skills up by name, and the first cell is selected only after owned skills are lit.
    /// </summary>
    void Start()
    {
        UILabel costMoney = m_DescribePanel.FindChild("GameObject_Xia/Sprite_Jinbi/Label").GetComponent<UILabel>();
        UILabel costattainments = m_DescribePanel.FindChild("GameObject_Xia/Sprite_Xiuwei/Label").GetComponent<UILabel>();

        // Keeps the cost labels' original color and outline color for SetObjectColorForDesc to
        // restore.
        Color[] cInfo = new Color[2];
        cInfo[0] = costMoney.color;
        cInfo[1] = costMoney.effectColor;

        Color[] duInfo = new Color[2];
        duInfo[0] = costattainments.color;
        duInfo[1] = costattainments.effectColor;

        m_LabelColorDic.Add(costMoney, cInfo);
        m_LabelColorDic.Add(costattainments, duInfo);

        // Completes the current guide step if the guide is waiting on this window.
        if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
        {
            Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UISkill/Camera/Anchor");
        }

        // 初始化技能格信息
        InitSkillInfoTable();
        // 更新技能显示（此处为初始化）
        UpdateSkillInfo();
        // 初始化背包中货币
        SetResCountPanel(true);

        //默认开始就显示主动技能面板
        m_InitiativeSkill[0].startsActive = true;
        // startsActive makes the toggle start checked; the direct call fills the description
        // without waiting for an onChange event.
        OnSkillCellClicked(m_InitiativeSkill[0].gameObject);

        //更新主动技能槽解锁信息
        UpdateSkillEquipCellOfUnlockCell();

        // Tells the skill manager the window is open and clears the skill red point, then
        // broadcasts the red point state for the skill system.
        SkillMgr skillMgr = GameClient.Instance.SelfPlayer.PlayerSkillMgr;
        skillMgr.OnWindowShow();
        skillMgr.IsShowRedPoint = false;
        Singleton<RedPointEvent>.Instance.SendMessage(SystemType.JiNeng);

        BeginUi(gameObject);
    }

    /// <summary>
    /// Counts the upgrade-button debounce. For example, if CLICK_EFFECT_TIME were 0.5 and frames
    /// take 0.2 s, the flag clears on the third frame, when m_fTime reaches 0.6.
    /// </summary>
    void Update()
    {
        if (m_bIsCanClicked)
        {
            float time = Time.deltaTime;
            m_fTime += time;
            // The timer is reset only after the limit is reached, so the next click starts
            // counting from zero.
            if (m_fTime >= GlobalVars.CLICK_EFFECT_TIME)
            {
                m_bIsCanClicked = false;
                m_fTime = 0;
            }
        }
    }

    /// <summary>
    /// Runs only when a SelfPlayer still exists; otherwise the refresh and unsubscribing are
    /// skipped.
    /// </summary>
    void OnDestroy()
    {
        // UpdateSkillInfo rebuilds the player's EquipSkillList from skillpos one last time before
        // the handlers are removed.
        if (GameClient.Instance.SelfPlayer != null)
        {
            // 更新技能显示（此处为更新数据）
            UpdateSkillInfo();
            // 移除监听
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= OnPlayerChanged;
            GameClient.Instance.SelfPlayer.Data.SkillSys.OnSkillChanged -= OnSkillStateChanged;
            //隐藏红点
            SkillMgr skillMgr = GameClient.Instance.SelfPlayer.PlayerSkillMgr;
            // Counterpart of OnWindowShow in Start.
            skillMgr.OnWindowHide();
        }
    }

    /// <summary>
    /// 初始化技能表
    /// </summary>
    private void InitSkillInfoTable()
    {
        #region 初始化技能格显示（隐藏组件与图标）
        //关闭各技能格拖动组件
        SetComponentEnableds<UIDragDropItem>(m_InitiativeSkill, false);
        // Resets every cell to a locked, iconless, undraggable state. SetSkillValid later unlocks
        // only the cells of skills the player owns.
        SetComponentEnableds<UIDragDropItem>(m_IniEquippedSkill, false);
        //将技能格图标隐藏
        SetActiveObjects(m_InitiativeSkill, "Sprite_Icon", false);
        // "Sprite_Suo" is each cell's lock overlay; it is shown here and hidden by SetSkillValid.
        SetActiveObjects(m_InitiativeSkill, "Sprite_Suo", true);
        SetActiveObjects(m_PassiveSkill, "Sprite_Icon", false);
        SetActiveObjects(m_PassiveSkill, "Sprite_Suo", true);
        SetActiveObjects(m_MoHunBeiDongSkill, "Sprite_Icon", false);
        SetActiveObjects(m_MoHunBeiDongSkill, "Sprite_Suo", true);
        SetActiveObjects(m_IniEquippedSkill, "Sprite_Icon", false);
        SetActiveObjects(m_IniEquippedSkill, "Sprite_Suo", true);
        #endregion

        SkillConfigTable skConfigTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillConfigTable>(DataTableName.SKILL_CONFIG_TABLE);
        SkillInfoTable skInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
        // schooltype picks which class-specific skills are listed; passive skills are listed
        // regardless of it.
        uint playerType = GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt();   //获得玩家类型

        List<SkillInfo> skListInfos = skInfoTable.GetAllSkillInfos();        //获得所有的技能信息
        // The source list is filtered to the player's class (plus all passives) before cells are
        // named.
        List<SkillInfo> skPlayerListInfos = GetSkillInfosByPlayerType(skListInfos, playerType);  //根据玩家类型获得技能信息
        List<uint> godskInfos = skConfigTable.GetGodSkillID();               //获得魔魂被动技能信息

        // Cells are filled in table order, skipping skills of other types; PET cells take IDs from
        // the skill config table instead.
        InitSkillICO(m_InitiativeSkill, skPlayerListInfos, (uint)SkillSortType.INITIATIVE);
        InitSkillICO(m_PassiveSkill, skPlayerListInfos, (uint)SkillSortType.PASSIVE);
        InitSkillICO(m_MoHunBeiDongSkill, godskInfos, (uint)SkillSortType.PET);

        // Initiative cells are then re-ordered by open level, and passive cells re-paired by
        // dependency; both only rename the cells.
        SortSkillTable(m_InitiativeSkill);
        SortPassiveSkill(m_PassiveSkill);
    }

    /// <summary>
    /// Assigns skill IDs to cells in list order, counting only skills whose skilltype equals
    /// skTypeNeed and whose skillpos is at most 4. It stops once every cell is named, so with 9
    /// initiative cells, a tenth matching skill is ignored. Unmatched cells keep their "Tog" names.
    /// </summary>
    private void InitSkillICO(UIToggle[] skTogs, List<SkillInfo> skInfos, uint skTypeNeed)
    {
        int index = 0;
        foreach (SkillInfo item in skInfos)
        {
            // Stops before reading the next template once every cell has been named.
            if (index >= skTogs.Length)
            {
                break;
            }
            Skill skill = Singleton<SkillFactory>.Instance.GetSkillTemplet(item.m_skillId);
            int skillpos = skill.GetAttribute("skillpos").AttributeValue.AsInt();
            // Skills with skillpos above the equip slot count are never listed.
            if (skillpos > SkillCellCount.IniEquippedSkillCell)
            {
                continue;
            }
            uint skType = skill.GetAttribute("skilltype").AttributeValue.AsUInt();
            if (skType != skTypeNeed)
            {
                continue;
            }
            if (index >= skTogs.Length)
            {
                break;
            }
            skTogs[index].name = item.m_skillId.ToString();
            // The collider is turned off so an unlearned skill cannot be clicked; SetSkillValid
            // turns it back on for owned skills.
            skTogs[index].collider.enabled = false;
            String skLvString = "Lv.";
            GameObject go = null;
            GameObject skillLevelGO = null;
            // Initiative and PET cells keep their name and level labels on the parent's Sprite_Di.
            // A passive cell has only a level label inside itself, and that label gets no "Lv."
            // prefix.
            switch ((SkillSortType)skType)
            {
                case SkillSortType.INITIATIVE:
                    go = skTogs[index].transform.parent.FindChild("Sprite_Di/Label_Jinengming").gameObject;
                    skillLevelGO = skTogs[index].transform.parent.FindChild("Sprite_Di/Label_Jinengdengji").gameObject;
                    break;
                case SkillSortType.PASSIVE:
                    skillLevelGO = skTogs[index].transform.FindChild("Sprite/Label").gameObject;
                    skLvString = string.Empty;
                    break;
                case SkillSortType.PET:
                    go = skTogs[index].transform.parent.FindChild("Sprite_Di/Label_Jinengming").gameObject;
                    skillLevelGO = skTogs[index].transform.parent.FindChild("Sprite_Di/Label_Jinengdengji").gameObject;
                    break;
            }
            if (go != null)
            {
                go.GetComponent<UILabel>().text = skill.GetAttribute("name").AttributeValue.AsString();
            }
            if (skillLevelGO != null)
            {
                // Every listed skill starts at level 0, for example "Lv.0" or "0" for a passive.
                // UpdateSkillInfo then writes the real level for owned skills.
                skillLevelGO.GetComponent<UILabel>().text = skLvString + "0";
            }
            index++;
        }
    }

    /// <summary>
    /// Overload for raw IDs: each ID is looked up in SkillInfoTable, unknown IDs are dropped, and
    /// the rest go through the filtering overload above.
    /// </summary>
    private void InitSkillICO(UIToggle[] skTogs, List<uint> skIds, uint skTypeNeed)
    {
        SkillInfoTable skInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
        List<SkillInfo> skInfos = new List<SkillInfo>();
        foreach (uint skId in skIds)
        {
            SkillInfo skInfo = skInfoTable.Find(skId);
            if (skInfo != null)
            {
                skInfos.Add(skInfo);
            }
        }
        // Type and skillpos filtering still apply, so config IDs with another skilltype are not
        // shown.
        InitSkillICO(skTogs, skInfos, skTypeNeed);
    }


    /// <summary>
    /// 切换到被动技能面板
    /// </summary>
    public void SwitchToBeiDong()
    {
        // Checks the passive tab toggle, swaps panels directly, and then runs the same handler a
        // tab click would.
        m_YeQian[1].value = true;
        m_ZhuDongPanel.gameObject.SetActive(false);
        m_BeiDongPanel.gameObject.SetActive(true);
        OnBeiDongPanelShow(null);
    }



    #region 技能显示信息排序

    /// <summary>
    /// 按技能开放等级对显示格排序。
    /// </summary>
    private void SortSkillTable(UIToggle[] skTogs)
    {
        // Maps each initiative cell's current skill ID to its skillopenLv. The Parse below expects
        // every initiative cell to have been named with a skill ID.
        Dictionary<uint, int> skPriority = new Dictionary<uint, int>();    //记录显示格等优先级

        List<uint> skFinishedID = new List<uint>();    //记录最终的优先级排列顺序

        foreach (var skTog in skTogs)
        {
            // Every cell must already hold a numeric ID; a cell still named "Toggle" would make
            // uint.Parse throw.
            uint skID = uint.Parse(skTog.name);
            Skill skTmpl = Singleton<SkillFactory>.Instance.GetSkillTemplet(skID);
            int skillopenLv = skTmpl.GetAttribute("skillopenLv").AttributeValue.AsInt();
            skPriority.Add(skID, skillopenLv);
        }

        // Levels are scanned from 0 to 100, and IDs sharing a level keep the dictionary's
        // enumeration order. For example, skills opening at 10, 1 and 5 end up ordered 1, 5, 10.
        // IDs with an open level above 100 are not collected.
        for (int lookupSkillOpenLv = 0; lookupSkillOpenLv <= 100; lookupSkillOpenLv++)
        {
            if (!skPriority.ContainsValue(lookupSkillOpenLv))
            {
                continue;
            }
            uint lvID = 0;   //记录查找的置顶对象
            // Collects every ID whose open level equals the level being scanned.
            foreach (var item in skPriority)
            {
                if (lookupSkillOpenLv == item.Value)
                {
                    lvID = item.Key;
                    skFinishedID.Add(lvID);
                }
            }
            skPriority.Remove(lvID);
        }

        // Renames cells 0.. in the collected order, so cells past the collected count keep their
        // old names.
        int index = 0;
        for (int i = 0; i < skFinishedID.Count; i++)
        {
            SkillInfoTable skInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
            SkillInfo skInfo = skInfoTable.Find(skFinishedID[i]);
            skTogs[index].name = skInfo.m_skillId.ToString();
            index++;
        }
    }



    //被动技能显示依赖关系
    private void SortPassiveSkill(UIToggle[] skTogs)
    {
        // Gathers the IDs of the passive cells that hold skills; names that do not parse, such as
        // empty "Tog" cells, are skipped by the empty catch.
        List<uint> skIDs = new List<uint>();    //当前技能显示格对应的技能
        foreach (UIToggle skTog in skTogs)
        {
            try
            {
                uint skID = uint.Parse(skTog.name);
                skIDs.Add(skID);
            }
            catch (Exception) { }
        }

        //存在依赖技能的技能，依赖技能放在上格，该技能放在下格
        int sortIndex = 0;    //显示格的起始位置
        foreach (uint skID in skIDs)
        {
            Skill skill = Singleton<SkillFactory>.Instance.GetSkillTemplet(skID);   //技能模板

            // A skill with at least one prerequisite puts its first prerequisite in the upper cell
            // and itself in the lower cell of the next pair. For example, with two such skills, A
            // needing X and B needing Y, cells 0/1 become X/A and 2/3 become Y/B.
            if (skill.DependSkillList.Count != 0)
            {
                uint inSkID = skill.DependSkillList[0];    //依赖技能ID
                uint outSkID = skID;       //需要放置的显示格目标技能ID
                SkillInfoTable skInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
                SkillInfo skLookupInfo = skInfoTable.Find(inSkID);
                SkillInfo skMoveInfo = skInfoTable.Find(outSkID);
                // sortIndex advances by 2 for each dependent skill, so each pair is one
                // GameObject_N group built in Awake.
                skTogs[sortIndex].name = inSkID.ToString();
                skTogs[sortIndex + 1].name = outSkID.ToString();
                sortIndex += 2;
            }
        }
    }

    #endregion 技能显示信息排序



    /// <summary>
    /// 更新安放技能区的技能
    /// </summary>
    private void UpdateEquipSkill()
    {
        // Rebuilds the player's EquipSkillList, keyed by slot number, without touching any cell
        // display.
        Dictionary<uint, Skill> skSetDict = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.SkillDict;   //所有技能
        Dictionary<uint, Skill> skEquList = GameClient.Instance.SelfPlayer.Data.SkillSys.EquipSkillList;   //安放技能

        // The shared list is cleared and refilled, so its contents always follow the current
        // skillpos attributes.
        skEquList.Clear();
        foreach (var item in skSetDict)
        {
            uint skPos = item.Value.GetAttribute("skillpos").AttributeValue.AsUInt();
            // skillpos 0 means not equipped. Passive skills never occupy a slot key here.
            if (skPos > 0)
            {
                if (item.Value.GetAttribute("skilltype").AttributeValue.AsInt() == (int)SkillSortType.PASSIVE)
                {
                    continue;
                }
                // If two skills report the same slot, the first one enumerated keeps it.
                if (!skEquList.ContainsKey(skPos))
                {
                    skEquList.Add(skPos, item.Value);
                }
            }
        }
    }



    /// <summary>
    /// 更新技能显示（安放什么技能就显示什么图标）
    /// </summary>
    private void UpdateSkillInfo()
    {
        // Refreshes the unlocked-slot count first, because the equip loop below only draws skills
        // into unlocked slots.
        UpdateSkillEquipCellOfUnlockCell();
        Dictionary<uint, Skill> skSetDict = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.SkillDict;   //所有技能
        Dictionary<uint, Skill> skEquList = GameClient.Instance.SelfPlayer.Data.SkillSys.EquipSkillList;   //安放技能
        // The equip list is rebuilt here exactly as UpdateEquipSkill does, in addition to
        // refreshing every cell's display.
        skEquList.Clear();
        //关闭安放区拖动技能
        SetComponentEnableds<UIDragDropItem>(m_IniEquippedSkill, false);
        // Slots lose dragging and sound until SetSkillValid puts an equipped skill back into them.
        SetComponentEnableds<PlaySoundEffect>(m_IniEquippedSkill, false);

        int togPos = 0;    //显示Toggle的位置

        int activeNum = 0;       //已激活的主动技能
        int passiveNum = 0;      //已激活的被动技能
        int mohunNum = 0;
        foreach (var item in skSetDict)
        {
            // First pass lights up every owned skill in its list cell. It expects InitSkillICO to
            // have named a cell for each owned skill with skillpos at most 4; a -1 from
            // GetSkillPosFromCell would not be a valid index.
            int skillpos = item.Value.GetAttribute("skillpos").AttributeValue.AsInt();
            if (skillpos > SkillCellCount.IniEquippedSkillCell)
            {
                continue;
            }
            int skillType = item.Value.GetAttribute("skilltype").AttributeValue.AsInt();
            switch ((SkillSortType)skillType)
            {
                case SkillSortType.INITIATIVE:
                    // The cell is found by skill ID name, so the sorting done in
                    // InitSkillInfoTable does not change which cell lights up.
                    togPos = GetSkillPosFromCell(m_InitiativeSkill, item.Value.SkillId);
                    SetSkillValid(m_InitiativeSkill[togPos], skillType, item.Value);
                    activeNum++;
                    break;
                case SkillSortType.PASSIVE:
                    togPos = GetSkillPosFromCell(m_PassiveSkill, item.Value.SkillId);
                    SetSkillValid(m_PassiveSkill[togPos], skillType, item.Value);
                    passiveNum++;
                    break;
                case SkillSortType.PET:
                    togPos = GetSkillPosFromCell(m_MoHunBeiDongSkill, item.Value.SkillId);
                    SetSkillValid(m_MoHunBeiDongSkill[togPos], skillType, item.Value);
                    mohunNum++;
                    break;
                default:
                    break;
            }
        }

        // Second pass fills equip slots: slot key skPos maps to array index skPos-1, so skillpos 1
        // goes to the first slot.
        foreach (var item in skSetDict)
        {
            uint skPos = item.Value.GetAttribute("skillpos").AttributeValue.AsUInt();
            if (skPos > 0)
            {
                if (item.Value.GetAttribute("skilltype").AttributeValue.AsInt() == (int)SkillSortType.PASSIVE)
                {
                    continue;
                }
                if (!skEquList.ContainsKey(skPos))
                {
                    // A skill whose slot is still locked goes into the equip list but is not
                    // drawn. For example, a level 5 player has 3 unlocked slots, so a skill at
                    // skillpos 4 is stored but stays hidden.
                    if ((int)skPos <= m_IniEquipCellValidCount)
                    {
                        // The final true marks an equip slot, so no level label is written.
                        SetSkillValid(m_IniEquippedSkill[skPos - 1], (int)SkillSortType.INITIATIVE, item.Value, true);
                    }

                    skEquList.Add(skPos, item.Value);
                }
            }
        }

        // These counts let the passive and PET tab handlers decide whether there is anything to
        // select.
        m_BeiDongSkillNum = passiveNum;
        m_MoHunSkillNum = mohunNum;
    }

    /// <summary>
    /// Refreshes the selected cell after money, skill points or a skill change: it reruns the
    /// upgrade check, rewrites the level label and redraws the description. With no selection it
    /// only clears the description.
    /// </summary>
    private void UpdateSkillChanged()
    {
        if (m_CurrentCheckSkill != null)
        {
            // Only a cell named with an owned skill ID is refreshed; an empty "Tog" cell or an
            // unowned skill skips straight to the description.
            if ((m_CurrentCheckSkill.name.Substring(0, 3) != "Tog")
                && (m_SkillMgr.IsExistSkill(m_CurrentCheckSkill.name)))
            {
                // Passive cells use the SkillUpgradeCondition overload that also takes the passive
                // cell array.
                int skType = m_SkillMgr.GetSkillTypeFromID(uint.Parse(m_CurrentCheckSkill.name));
                if (skType == (int)SkillSortType.PASSIVE)
                {
                    m_SkillMgr.SkillUpgradeCondition(m_PassiveSkill, m_CurrentCheckSkill);
                }
                else
                {
                    m_SkillMgr.SkillUpgradeCondition(m_CurrentCheckSkill);
                }
                // For initiative and PET cells the level label sits on the parent's Sprite_Di.
                Transform skillLevelTransform = m_CurrentCheckSkill.transform.parent.transform.FindChild("Sprite_Di/Label_Jinengdengji");
                Skill skill = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(uint.Parse(m_CurrentCheckSkill.name));
                string skLvString = "Lv.";
                if (skType == (int)SkillSortType.INITIATIVE)
                {
                    // If the selected cell's parent has no such label, the label of the initiative
                    // list cell with the same ID is used instead.
                    if (skillLevelTransform == null)
                    {
                        int pos = GetSkillPosFromCell(m_InitiativeSkill, uint.Parse(m_CurrentCheckSkill.name));
                        skillLevelTransform = m_InitiativeSkill[pos].transform.parent.transform.FindChild("Sprite_Di/Label_Jinengdengji");
                    }
                }
                else if (skType == (int)SkillSortType.PASSIVE)
                {
                    // The passive level label is inside the cell and has no "Lv." prefix.
                    skillLevelTransform = m_CurrentCheckSkill.transform.FindChild("Sprite/Label");
                    skLvString = string.Empty;
                }
                else if (skType == (int)SkillSortType.PET)
                {
                    skillLevelTransform = m_CurrentCheckSkill.transform.parent.transform.FindChild("Sprite_Di/Label_Jinengdengji");
                }
                if (skillLevelTransform != null)
                {
                    skillLevelTransform.GetComponent<UILabel>().text = skLvString + skill.GetAttribute("level").AttributeValue.AsString();
                }
            }
        }
        // Called even without a selection, so the description panel stays in step with
        // m_CurrentCheckSkill.
        ShowSkillDesc(m_CurrentCheckSkill, true);
    }



    /// <summary>
    /// 更新安装区已解锁技能格数
    /// </summary>
    private void UpdateSkillEquipCellOfUnlockCell()
    {
        // Also called from OnDestroy's refresh, so a missing player is tolerated here.
        if (GameClient.Instance.SelfPlayer == null)
        {
            return;
        }
        int playerLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
        // Unlocked slots by level: below 3 the count stays at its current value (2 from Awake), 3
        // to 11 gives 3, and 12 or more gives 4. For example, level 12 unlocks all four.
        if (playerLevel >= 3 && playerLevel < 12)
        {
            m_IniEquipCellValidCount = 3;
        }
        else if (playerLevel >= 12)
        {
            m_IniEquipCellValidCount = 4;
        }
        // For each slot: an unlocked slot hides its lock and is clickable; a locked slot has its
        // collider off so it takes no clicks or drops.
        for (int i = 0; i < SkillCellCount.IniEquippedSkillCell; i++)
        {
            if (i < m_IniEquipCellValidCount)
            {
                SetActiveObject(m_IniEquippedSkill[i], "Sprite_Suo", false);
                // An unlocked slot holding a skill keeps its toggle enabled.
                if (m_IniEquippedSkill[i].name.Substring(0, 3) != "Tog")
                {
                    SetComponentEnabled<UIToggle>(m_IniEquippedSkill[i], true);
                }
                else
                {
                    // An unlocked empty slot still takes drops through its collider, but its
                    // toggle is disabled and unchecked. Its group is set to 0 while unchecking
                    // because NGUI ignores value = false on a grouped toggle unless
                    // optionCanBeNone is set.
                    SetComponentEnabled<UIToggle>(m_IniEquippedSkill[i], false);
                    int group = m_IniEquippedSkill[i].group;
                    m_IniEquippedSkill[i].group = 0;
                    m_IniEquippedSkill[i].value = false;
                    m_IniEquippedSkill[i].group = group;
                    m_IniEquippedSkill[i].collider.enabled = true;
                }
            }
            else
            {
                // Locked slots get no collider, so nothing can be dropped on them or pressed.
                m_IniEquippedSkill[i].collider.enabled = false;
            }
        }
    }
    #endregion Unity内置函数

    #region UI响应

    #region 技能页签显示
    /// <summary>
    /// 主动技能标签显示
    /// </summary>
    /// <param name="go"></param>
    private void OnZhuDongPanelShow(GameObject go)
    {
        // Hides the upgrade effects left from the previous tab; both were loaded by
        // LoadEffectAndPlay.
        if (m_PlayEffect_1 != null)
        {
            m_PlayEffect_1.gameObject.SetActive(false);
            m_PlayEffect_2.gameObject.SetActive(false);
        }
        m_eSkCurPanelTabs = SkPanelTabs.SKILL_INITIATIVE;
        // Selects the first initiative cell and fills the description for it. If that cell is
        // empty, the description is cleared.
        m_InitiativeSkill[0].value = true;
        OnSkillCellClicked(m_InitiativeSkill[0].gameObject);
    }

    /// <summary>
    /// 被动技能标签显示
    /// </summary>
    /// <param name="go"></param>
    private void OnBeiDongPanelShow(GameObject go)
    {
        // Finishes the guide step waiting for the passive tab.
        if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
        {
            Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
        }
        if (m_PlayEffect_1 != null)
        {
            m_PlayEffect_1.gameObject.SetActive(false);
            m_PlayEffect_2.gameObject.SetActive(false);
        }
        m_eSkCurPanelTabs = SkPanelTabs.SKILL_PASSIVE;
        m_PassiveSkill[0].value = true;
        // Selects the first passive cell when at least one passive skill is owned. Otherwise the
        // description is cleared and the cell unchecked.
        if (m_BeiDongSkillNum > 0)
        {
            OnSkillCellClicked(m_PassiveSkill[0].gameObject);
        }
        else
        {
            ShowSkillDesc(m_PassiveSkill[0].gameObject, false);
            // optionCanBeNone is set briefly so NGUI accepts turning off the only checked toggle
            // of group 5.
            m_PassiveSkill[0].optionCanBeNone = true;
            m_PassiveSkill[0].value = false;
            m_PassiveSkill[0].optionCanBeNone = false;
        }
    }

    /// <summary>
    /// 魔魂技能标签显示
    /// </summary>
    /// <param name="go"></param>
    private void OnZhuanZhiPanelShow(GameObject go)
    {
        if (m_PlayEffect_1 != null)
        {
            m_PlayEffect_1.gameObject.SetActive(false);
            m_PlayEffect_2.gameObject.SetActive(false);
        }
        m_eSkCurPanelTabs = SkPanelTabs.SKILL_MAGICGHOST;
        m_MoHunBeiDongSkill[0].value = true;
        // With owned PET skills, the first cell whose ID is owned is selected; index stays 0 if
        // none matches.
        if (m_MoHunSkillNum > 0)
        {
            int index = 0;
            for (int i = 0; i < m_MoHunBeiDongSkill.Length; i++)
            {
                if (m_SkillMgr.IsExistSkill(m_MoHunBeiDongSkill[i].name))
                {
                    index = i;
                    break;
                }
            }
            // The selection is applied one frame later through OnSkillCellClickedLater.
            StartCoroutine(OnSkillCellClickedLater(m_MoHunBeiDongSkill[index].gameObject));
        }
        else
        {
            ShowSkillDesc(m_MoHunBeiDongSkill[0].gameObject, false);

            // With no PET skill owned, the description is cleared and the first cell unchecked,
            // using the same optionCanBeNone step as the passive tab.
            m_MoHunBeiDongSkill[0].optionCanBeNone = true;
            m_MoHunBeiDongSkill[0].value = false;
            m_MoHunBeiDongSkill[0].optionCanBeNone = false;
        }
    }
    #endregion 技能页签显示

    #region 关闭技能面板
    private void OnSkillPanelClose(GameObject btnClose)
    {
        UIMgr.instance.CloseUi<UISkill>();
    }
    #endregion 关闭技能面板

    #region 主动技能区点击
    /// <summary>
    /// 主动技能显示区选中
    /// </summary>
    private void OnSkillCellClicked()
    {
        // NGUI calls this on both check and uncheck; only the newly checked toggle is handled.
        if (!UIToggle.current.value)
        {
            return;
        }
        GameObject go = UIToggle.current.gameObject;
        if (go.GetComponent<UIToggle>().enabled)
        {
            // A cell with a skill ID runs the upgrade check and shows its description; an empty
            // "Tog" cell clears the description.
            if (go.name.Substring(0, 3) != "Tog")
            {
                go.GetComponent<UIToggle>().value = true;

                m_SkillMgr.SkillUpgradeCondition(go);

                ShowSkillDesc(go, true);
            }
            else
            {

                ShowSkillDesc(go, false);
            }
        }
    }

    /// <summary>
    /// Direct-call version for code that selects a cell itself; it also sets the toggle's value,
    /// because no onChange event started this call.
    /// </summary>
    private void OnSkillCellClicked(GameObject go)
    {
        if (go.GetComponent<UIToggle>().enabled)
        {
            if (go.name.Substring(0, 3) != "Tog")
            {
                go.GetComponent<UIToggle>().value = true;

                m_SkillMgr.SkillUpgradeCondition(go);

                ShowSkillDesc(go, true);
            }
            else
            {
                ShowSkillDesc(go, false);
            }
        }
    }
    /// <summary>
    /// Delays the selection by one frame, as used by the PET tab.
    /// </summary>
    private IEnumerator OnSkillCellClickedLater(GameObject go)
    {
        yield return null;
        OnSkillCellClicked(go);

    }

    //主动技能显示区按上对应方法
    private void OnSkillCellPressed(GameObject go, bool state)
    {
        // Saves the position before the drag moves the cell; only the first press is stored until
        // a release removes it.
        if (!dicPos.ContainsKey(go))
        {
            dicPos.Add(go, go.transform.localPosition);
        }

        // Unowned or empty cells cannot be selected or dragged from here.
        if (!m_SkillMgr.IsExistSkill(go.name))
        {
            return ;
        }

        if (state)
        {
            // Pressing raises the cell's icon above its neighbours and selects it.
            SetSkillPanelDepth(go.transform.parent.parent, go.transform, true);
            OnSkillCellClicked(go);
        }
        else
        {
            SetSkillPanelDepth(go.transform.parent.parent, go.transform, false);
            // On release the icon returns to the lower depth and the toggle is checked again,
            // since dragging unchecked it.
            SetSkillDraggedState(go, false);

            // The third initiative cell (parent GameObject_3) completes a guide step the first
            // time it is released.
            if (!m_bIsNoviceGuide && go.transform.parent.name == "GameObject_3")
            {
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
                m_bIsNoviceGuide = true;
            }
            // Puts the cell back where it started, so a drag never leaves it displaced.
            if (dicPos.ContainsKey(go))
            {
                go.transform.localPosition = dicPos[go];
                dicPos.Remove(go);
            }
        }
    }

    #endregion 主动技能区点击

    #region 拖动技能区
    /// <summary>
    /// 主动技能安装区被选中
    /// </summary>
    private void OnSkillEquipCellClicked()
    {
        // Equip-slot version of the selection handler. Besides needing a non-"Tog" name, the skill
        // must also be owned before the upgrade check and description run.
        if (!UIToggle.current.value)
        {
            return;
        }
        GameObject go = UIToggle.current.gameObject;
        if (go.GetComponent<UIToggle>().enabled)
        {
            // An empty slot or an unowned ID clears the description.
            if (go.name.Substring(0, 3) != "Tog" && m_SkillMgr.IsExistSkill(go.name))
            {
                m_SkillMgr.SkillUpgradeCondition(go);
                ShowSkillDesc(go, true);
            }
            else
            {
                ShowSkillDesc(go, false);
            }
        }
    }

    /// <summary>
    /// 主动技能安装区被选中
    /// </summary>
    private void OnSkillEquipCellClicked(GameObject go)
    {
        // Called directly by AddSkillToEquipCell after a drop, so the new slot shows its skill.
        if (go.GetComponent<UIToggle>().enabled)
        {
            if (go.name.Substring(0, 3) != "Tog" && m_SkillMgr.IsExistSkill(go.name))
            {
                m_SkillMgr.SkillUpgradeCondition(go);
                ShowSkillDesc(go, true);
            }
            else
            {
                ShowSkillDesc(go, false);
            }
        }
    }

    /// <summary>
    /// 放置技能显示技能格中
    /// </summary>
    /// <param name="go"></param>
    /// <param name="draggedObject"></param>
    private void OnSkillEquipCellDropped(GameObject go, GameObject draggedObject)
    {
        // A name that does not parse leaves skillId at 0, so a dragged empty cell ("Tog...") is
        // ignored.
        uint skillId = 0;
        uint.TryParse(draggedObject.name, out skillId);
        if (skillId == 0)
        {
            return;
        }

        // Only owned skills can be dropped into slots.
        if (!m_SkillMgr.IsExistSkill(skillId))
        {
            return;
        }

        // Dropping a skill onto a slot that already holds the same ID does nothing.
        if (draggedObject.name == go.name)
        {
            return;
        }

        // Drops are handled only while the initiative panel is visible.
        if (m_ZhuDongPanel.gameObject.activeInHierarchy)
        {
            AddSkillToEquipCell(m_IniEquippedSkill, draggedObject, go);
            if(Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
        }
    }

    //主动技能栏按下
    private void OnSkillEquipCellPressed(GameObject go, bool state)
    {
        // Saves the slot's position on press so the release can restore it after any drag.
        if (!dicPos.ContainsKey(go))
        {
            dicPos.Add(go, go.transform.localPosition);
        }

        if (state)
        {
            SetSkillPanelDepth(m_ZhuDongPanel.FindChild("GameObject_Di4"), go.transform, true);
        }
        else
        {
            // The release position is checked before the position is restored below; restoring
            // first would make a slot dragged out of bounds look like it never moved.
            if (m_ZhuDongPanel.gameObject.activeInHierarchy)
            {
                RemoveEquippedSkill(m_IniEquippedSkill, go);
            }

            // Then the icon depth is lowered, the toggle re-checked, and the slot moved back to
            // its saved place.
            SetSkillPanelDepth(m_ZhuDongPanel.FindChild("GameObject_Di4"), go.transform, false);
            SetSkillDraggedState(go, false);

            if (dicPos.ContainsKey(go))
            {
                go.transform.localPosition = dicPos[go];
                dicPos.Remove(go);
            }
        }
    }

    //技能按钮拖拽时
    private void OnSkillCellDragged(GameObject go, Vector2 delta)
    {
        // Unchecks an owned cell while it moves; the release handlers check it again.
        SetSkillDraggedState(go, true);
    }
    #endregion 拖动技能区

    /// <summary>
    /// 学习技能按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnUpgradeButton(GameObject go)
    {
        //首次新手引导的时候为了显示飘字特效不可走条件二
        if ((Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 31) ||
            Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 33)
        {
            // During guide steps 31 and 32, the first click studies the selected skill without the
            // cost checks, debounce or logic events of the normal path; later clicks in this
            // window do nothing. The guide path expects m_CurrentCheckSkill to be set.
            if (!m_bIsOnce)
            {
                m_bIsOnce = true;
                //进行技能升级
                uint skID = Convert.ToUInt32(m_CurrentCheckSkill.name);
                Skill sk = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(skID);

                // Sends the study request for the selected skill.
                m_SkillMgr.SendStudySkillMsg(skID);//学习技能

                //播放音效
                SoundManager.instance.PlaySoundEffect("StrengthenSound");

                //播放特效
                LoadEffectAndPlay();
                // Finishes the guide step that waits on the upgrade click.
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
            }
        }
        else if (m_CurrentCheckSkill != null && m_SkillMgr.m_SkillCannotLearnSet.Count == 0 && m_SkillMgr.IsExistSkill(m_CurrentCheckSkill.name))
        {
            // Normal path: needs a selected owned skill and an empty cannot-learn set; clicks
            // within CLICK_EFFECT_TIME of the last one are ignored.
            if (!m_bIsCanClicked)
            {
                m_bIsCanClicked = true;
                //进行技能升级
                uint skID = Convert.ToUInt32(m_CurrentCheckSkill.name);
                Skill sk = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(skID);
                uint skType = sk.GetAttribute("skilltype").AttributeValue.AsUInt();
                // Upgrading a PET skill also fires an UpgradeYuanShenSkill event with no
                // arguments.
                if (skType == (uint)SkillSortType.PET)
                {
                    Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.UpgradeYuanShenSkill, null, null);
                }

                // StudySkill carries the skill ID first and the player data second, in that push
                // order.
                LogicEvent logicEvent = new LogicEvent();
                logicEvent.Type = LogicEventType.StudySkill;
                logicEvent.PushArg(skID);
                logicEvent.PushArg(GameClient.Instance.SelfPlayer.Data);
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(logicEvent);

                m_SkillMgr.SendStudySkillMsg(skID);//学习技能

                //播放音效
                SoundManager.instance.PlaySoundEffect("StrengthenSound");

                //播放特效
                LoadEffectAndPlay();
            }
        }
        else
        {
            // If a condition is not met, a toast or quick-buy window appears. If nothing is
            // selected, or the set is empty but the skill is not owned, nothing is shown.
            ShowFailNotice();
        }
    }
    #endregion UI响应

    #region //事件
    /// <summary>
    /// 玩家属性更新
    /// </summary>
    /// <param name="attribute"></param>
    /// <param name="preVariable"></param>
    private void OnPlayerChanged(DynamicAttribute attribute, Variable preVariable)
    {
        // Level changes may unlock equip slots. Money and skill point changes update the currency
        // labels and re-check the selected skill's costs and colors.
        switch (attribute.GetAttributeName())
        {
            case "level":
                // Only the slot lock state is refreshed here; the level label text is not
                // rewritten.
                UpdateSkillEquipCellOfUnlockCell();
                break;
            case "money":
            case "skillpoint":
                // false: refreshes the numbers without re-wiring the quick-buy buttons.
                SetResCountPanel(false);
                UpdateSkillChanged();
                break;
        }
    }

    /// <summary>
    /// 技能状态变化
    /// </summary>
    private void OnSkillStateChanged(uint skID, Skill preSkill, Skill curSkill)
    {
        // When an owned skill is selected, the listed attributes of the changed skill get their
        // computed flag cleared before the selection is redrawn.
        if (m_CurrentCheckSkill != null && m_SkillMgr.IsExistSkill(m_CurrentCheckSkill.name))
        {
            string[] showDynamicAttribs = new string[]
            {
                "hpmax",
                "phyatk",
                "phydef",
                "magatk",
                "magdef",
                "peeratk",
                "peerdef",
                "erupt",
                "tenacity",
                "penetration",
                "shield",
                "hit",
                "jouk",
                "skillpeeratk_per",
                "skillfixpeeratk"        //技能附加攻击只有这一项显示＋
            };
            foreach (var item in showDynamicAttribs)
            {
                // Attributes the skill lacks are skipped.
                DynamicAttribute skDynAttrib = curSkill.GetAttribute(item);
                if (skDynAttrib != null)
                {
                    skDynAttrib.AttributeValue.m_bFormulaResultComputed = false;
                }
            }
            UpdateSkillChanged();
        }

        // Runs on every skill change, even with no selection, so the equip list follows the new
        // skillpos values.
        UpdateEquipSkill();
    }
    #endregion //事件

    #region 被动技能区点击
    /// <summary>
    /// 被动技能区被选中
    /// </summary>
    private void OnPassiveSkillCellClicked()
    {
        // Only the newly checked passive toggle is handled.
        if (!UIToggle.current.value)
        {
            return;
        }
        GameObject go = UIToggle.current.gameObject;
        if (go.GetComponent<UIToggle>().enabled)
        {
            if (go.name.Substring(0, 3) != "Tog")
            {
                go.GetComponent<UIToggle>().value = true;

                // The passive upgrade check also receives the full passive cell array.
                m_SkillMgr.SkillUpgradeCondition(m_PassiveSkill, go);

                ShowSkillDesc(go, true);
            }
            else
            {

                ShowSkillDesc(go, false);
            }
        }
        // The guide step is checked on every passive change event, whether the cell is empty or
        // not.
        if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
        {
            Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
        }
    }

    /// <summary>
    /// Direct-call version used by SetSkillSelectedState.
    /// </summary>
    private void OnPassiveSkillCellClicked(GameObject go)
    {
        if (go.GetComponent<UIToggle>().enabled)
        {
            if (go.name.Substring(0, 3) != "Tog")
            {
                go.GetComponent<UIToggle>().value = true;

                m_SkillMgr.SkillUpgradeCondition(m_PassiveSkill, go);

                ShowSkillDesc(go, true);
            }
            else
            {
                ShowSkillDesc(go, false);
            }
        }

        if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
        {
            Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
        }
    }
    #endregion 技能区被选中

    #region 显示技能描述


    /// <summary>
    /// Fills the upper description and lower cost and upgrade area. With isShow true, go's name
    /// must be a skill ID and go becomes m_CurrentCheckSkill. With false, the selection is cleared
    /// and the texts blanked. It returns early on null, leaving the selection unchanged.
    /// </summary>
    private void ShowSkillDesc(GameObject go, bool isShow)
    {
        if (go == null)
        {
            return;
        }

        //技能属性
        SkillInfoTable skInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
        SkillInfo skInfo = null;

        StringTable strInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

        //描述格
        UILabel costMoney = m_DescribePanel.FindChild("GameObject_Xia/Sprite_Jinbi/Label").GetComponent<UILabel>();
        UILabel costattainments = m_DescribePanel.FindChild("GameObject_Xia/Sprite_Xiuwei/Label").GetComponent<UILabel>();
        // The level requirement label; its text is need3Info followed by the localized level word.
        UILabel lbCostLvl = m_DescribePanel.FindChild("GameObject_Shang/Label_4/Label").GetComponent<UILabel>();
        UILabel skillName = m_DescribePanel.FindChild("GameObject_Shang/Label_1").GetComponent<UILabel>();
        UILabel lbDesc1 = m_DescribePanel.FindChild("GameObject_Shang/Label_4").GetComponent<UILabel>();
        UILabel skInstruction = m_DescribePanel.FindChild("GameObject_Shang/Label_2").GetComponent<UILabel>();
        UILabel skDesc = m_DescribePanel.FindChild("GameObject_Shang/Label_5/Label").GetComponent<UILabel>();
        //格中文本
        uint skID = 0u;
        Skill skill = null;

        string skCurLvInfo = string.Empty;
        string skShowName = string.Empty;
        string need1Info = string.Empty;
        string need2Info = string.Empty;
        string need3Info = string.Empty;
        string need4Info = string.Empty;
        string skLvInfo = strInfoTable.GetString(LocalStringIndex.LEVEL_STRING);
        uint skTypeNeed = 0u;
        UIAtlas skAtlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;

        // isShow true needs a numeric name; Convert.ToUInt32 throws on a "Tog" name, so callers
        // check the prefix first.
        if (isShow)
        {
            //显示
            m_CurrentCheckSkill = go;
            //获取当前技能信息
            skID = Convert.ToUInt32(go.name);
            skInfo = skInfoTable.Find(skID);

            // An owned skill shows its upgrade costs at the current level; an unowned skill uses
            // the template and shows its open level.
            if (m_SkillMgr.IsExistSkill(skID))
            {
                //已有技能处理
                skill = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(skID);
                skCurLvInfo = skill.GetAttribute("level").AttributeValue.AsString();
                skTypeNeed = skill.GetAttribute("skilltype").AttributeValue.AsUInt();

                // The manager keeps the level shown here for later effect decisions.
                m_SkillMgr.SetCurrentSkillLevel(skill.GetAttribute("level").AttributeValue.AsInt());  //保存当前的等级信息，提升等级后判断特效播放等去使用

                SkillUpgardeNeed skUpGrade = m_SkillMgr.GetSkillUpgardeNeed(skID, int.Parse(skCurLvInfo));
                need1Info = skUpGrade.needMoney.ToString();
                need2Info = skUpGrade.needSkillPoint.ToString();
                need3Info = skUpGrade.needPlayerLevel.ToString();
                // With no player-level requirement, the next skill level is shown instead. For
                // example, current level 4 shows "5".
                if (skUpGrade.needPlayerLevel == 0)
                {
                    need3Info = (uint.Parse(skCurLvInfo) + 1).ToString();
                }

                // Zero money and zero skill points is treated as the maximum level: the cost texts
                // are emptied and the full-level string is shown.
                if (skUpGrade.needMoney == 0 && skUpGrade.needSkillPoint == 0)
                {
                    need3Info = string.Empty;
                    need1Info = string.Empty;
                    need2Info = string.Empty;
                    need4Info = strInfoTable.GetString(LocalStringIndex.LEVEL_FULL);
                }
                else if(skTypeNeed == (uint) SkillSortType.PET)
                {//魔魂技能
                    // PET skills show a different requirement caption from other upgradeable
                    // skills.
                    need4Info = strInfoTable.GetString(LocalStringIndex.SkillYuanShen);    
                }
                else
                {
                    need4Info = strInfoTable.GetString(LocalStringIndex.skillUpgradeLv);
                }
            }
            else
            {
                //未拥有处理
                skill = Singleton<SkillFactory>.Instance.GetSkillTemplet(skID);
                // For an unowned skill the level requirement is its skillopenLv, under the
                // skillopenLv caption.
                need3Info = skill.GetAttribute("skillopenLv").AttributeValue.AsUInt().ToString();
                need4Info = strInfoTable.GetString(LocalStringIndex.skillopenLv);
            }

            // Name and attribute line come from the owned skill or from the template.
            skShowName = skill.GetAttribute("name").AttributeValue.AsString();
            ShowSkillAttribDesc(skill);
        }
        else
        {
            //不显示
            m_CurrentCheckSkill = null;
            // Hiding empties the instruction label, the level suffix and the attribute lines; the
            // other texts become empty through the defaults above.
            m_DescribePanel.Find("GameObject_Shang/Label_2").GetComponent<UILabel>().text = string.Empty;
            skLvInfo = string.Empty;
            ShowSkillAttribDesc(null);
        }

        // Costs turn red, with a dark outline, when the manager's cannot-learn set holds the
        // matching shortage; otherwise they return to their original colors.
        SetObjectColorForDesc(costMoney, SKILL_CANNOT_LEARN_TYPE.MONEY_NOT_ENOUGH, true);
        SetObjectColorForDesc(costattainments, SKILL_CANNOT_LEARN_TYPE.ATTAINMENTS_NOT_ENOUGH, true);
        SetObjectColorForDesc(lbCostLvl, SKILL_CANNOT_LEARN_TYPE.LEVEL_NOT_ENOUGH);
        // For PET skills the level label is colored a second time by the SKILL_HUAMO condition,
        // which overrides the first result.
        if (skTypeNeed == (uint)SkillSortType.PET)
        {
            SetObjectColorForDesc(lbCostLvl, SKILL_CANNOT_LEARN_TYPE.SKILL_HUAMO_LEVEL_NOT_ENOUGH);//魔魂技能特殊处理
        }
        
        
        // The row holding the cooldown text is shown only for initiative skills.
        SetActiveObject(skDesc.transform.parent, skTypeNeed == (uint)SkillSortType.INITIATIVE);
        costMoney.text = need1Info;
        costattainments.text = need2Info;
        // For example, need3Info "5" plus the level word gives the full requirement text; it is
        // just the word when need3Info is empty.
        lbCostLvl.text = need3Info + skLvInfo;
        skillName.text = skShowName;
        lbDesc1.text = need4Info;
        // Instruction text and cooldown come from SkillInfoTable; the cooldown is m_cdTime
        // followed by the localized seconds word.
        if (skInfo != null)
        {
            skInstruction.text = skInfoTable.Find(skID).m_Describe;
            skDesc.text = skInfoTable.Find(skID).m_cdTime.ToString() + strInfoTable.GetString(LocalStringIndex.STR_GLOBAL_SECOND);
        }
        // The upgrade button and cost rows are live only for owned skills: deep blue with its
        // collider on, otherwise gray with no collider.
        bool bBtnEnable = m_SkillMgr.IsExistSkill(skID);
        Color btnColor = bBtnEnable ? ButtonBackgroundColor.DeepBlue : ButtonBackgroundColor.Gray;
        SetActiveObject(m_DescribePanel, "GameObject_Xia/Label", bBtnEnable);
        SetActiveObject(m_DescribePanel, "GameObject_Xia/Sprite_Jinbi", bBtnEnable);
        SetActiveObject(m_DescribePanel, "GameObject_Xia/Sprite_Xiuwei", bBtnEnable);
        m_kSprite.color = btnColor;
        m_kSprite.transform.parent.collider.enabled = bBtnEnable;

    }
    #endregion 显示技能描述

    #region //描述栏属性值展示
    /// <summary>
    /// 属性值展示根据技能属性显示
    /// </summary>
    /// <param name="sk">需要展示的技能</param>
    private void ShowSkillAttribDesc(Skill sk)
    {
        // Same attribute names as OnSkillStateChanged; the order decides which attribute is
        // described, because only the first one the skill has is used.
        string[] showDynamicAttribs = new string[]
            {
                "hpmax",
                "phyatk",
                "phydef",
                "magatk",
                "magdef",
                "peeratk",
                "peerdef",
                "erupt",
                "tenacity",
                "penetration",
                "shield",
                "hit",
                "jouk",
                "skillpeeratk_per",   //被动技能攻击是百分比
                "skillfixpeeratk"          //被动技能附加的攻击
            };

        UILabel skAttribPercent = m_DescribePanel.FindChild("GameObject_Shang/Label_3/Label_Baifenzhi").GetComponent<UILabel>();
        UILabel skAttribValue = m_DescribePanel.FindChild("GameObject_Shang/Label_3/Label_Jia").GetComponent<UILabel>();
        UILabel skAttribDesc = m_DescribePanel.FindChild("GameObject_Shang/Label_3").GetComponent<UILabel>();
        // Null clears the three attribute labels; ShowSkillDesc passes null when hiding.
        if (sk == null)
        {
            skAttribPercent.text = string.Empty;
            skAttribValue.text = string.Empty;
            skAttribDesc.text = string.Empty;
            return;
        }

        string skAttribSkType = string.Empty;    //技能类型转化
        string skAttribPercentMul = string.Empty;  //技能属性转化
        string skAttribValueAdd = string.Empty;    //技能属性值
        string skAttribCou = string.Empty;         //技能属性统计

        // Finds the first listed attribute the skill has and builds the texts from it, then stops
        // at the break below.
        for (int i = 0; i < showDynamicAttribs.Length; i++)
        {
            if (sk.GetAttribute(showDynamicAttribs[i]) != null)
            {
                // skAttribSkType is set for the three known types but not written to any label in
                // this method.
                int skType = sk.GetAttribute("skilltype").AttributeValue.AsInt();
                switch ((SkillSortType)skType)
                {
                    case SkillSortType.INITIATIVE:
                        skAttribSkType = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("ACTIVE_SKILL") + "\n";
                        break;
                    case SkillSortType.PASSIVE:
                        skAttribSkType = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("PASSIVE_SKILL") + "\n";
                        break;
                    case SkillSortType.PET:
                        skAttribSkType = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString("PET_PASSIVE_SKILL") + "\n";
                        break;
                }

                

                //处理属性显示，为查找string属性特别处理
                if (sk.GetAttribute("skillpeeratk_per") != null)
                {
                    // If the skill has skillpeeratk_per, its value followed by a localized suffix
                    // goes in the percent label.
                    string str = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(LocalStringIndex.SkillJueGongDesc);
                    skAttribPercentMul = sk.GetAttribute("skillpeeratk_per").AttributeValue.AsString() + str;
                }
                if (sk.GetAttribute("skillfixpeeratk") != null)
                {
                    // A flat bonus shows as "+N" and its label is hidden when N is 0. For example,
                    // 0 hides the label and 25 shows "+25".
                    int addValue = sk.GetAttribute("skillfixpeeratk").AttributeValue.AsInt();
                    skAttribValueAdd = "+" + addValue.ToString();
                    SetActiveObject(skAttribValue, addValue != 0);
                }
                // If the first attribute found is a plain stat, for example phydef, the percent
                // label shows its localized name plus "+value", the flat label is hidden, and the
                // header becomes the SkillEffect string.
                if ("skillpeeratk_per" != showDynamicAttribs[i] && "skillfixpeeratk" != showDynamicAttribs[i])
                {
                    skAttribCou = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(LocalStringIndex.SkillEffect);
                    string skSkillAttribText = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(showDynamicAttribs[i]);
                    skAttribPercentMul = skSkillAttribText + "+" + sk.GetAttribute(showDynamicAttribs[i]).AttributeValue.AsString();
                    SetActiveObject(skAttribValue, false);
                }
                else
                {
                    // If the first attribute found is one of the two attack attributes, the header
                    // becomes the skillDamage string instead.
                    skAttribCou = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(LocalStringIndex.skillDamage);
                }
                // Only the first matching attribute is described.
                break;
            }
        }
        skAttribPercent.text = skAttribPercentMul;
        skAttribValue.text = skAttribValueAdd;
        skAttribDesc.text = skAttribCou;
    }

    #endregion //描述栏展示        

    #region 技能不满足条件提示
    /// <summary>
    /// 技能不满足提示信息
    /// </summary>
    private void ShowFailNotice()
    {
        // Needs a selected cell; with none, no notice is shown.
        if (m_CurrentCheckSkill == null)
        {
            return;
        }

        // The loop only runs when the set is non-empty. Each branch breaks, so exactly one reason
        // is reported, in this priority: max level, cannot learn, player level, the HUAMO level,
        // prerequisite, money, skill points.
        for (int i = 0; i < m_SkillMgr.m_SkillCannotLearnSet.Count; i++)
        {
            // For example, a set holding both LEVEL_NOT_ENOUGH and MONEY_NOT_ENOUGH shows only the
            // level toast.
            if (m_SkillMgr.m_SkillCannotLearnSet.Contains(SKILL_CANNOT_LEARN_TYPE.SKILL_LEVEL_MAX))
            {
                ShowNoticeToast("SKILL_LEVEL_MAX");
                break;
            }

            if (m_SkillMgr.m_SkillCannotLearnSet.Contains(SKILL_CANNOT_LEARN_TYPE.SKILL_NONE_LEARN))
            {
                ShowNoticeToast("SKILL_NONE_LEARN");
                break;
            }

            if (m_SkillMgr.m_SkillCannotLearnSet.Contains(SKILL_CANNOT_LEARN_TYPE.LEVEL_NOT_ENOUGH))
            {
                ShowNoticeToast("LEVEL_NOT_ENOUGH");
                break;
            }

            if (m_SkillMgr.m_SkillCannotLearnSet.Contains(SKILL_CANNOT_LEARN_TYPE.SKILL_HUAMO_LEVEL_NOT_ENOUGH))
            {
                ShowNoticeToast("SKILLLVL_CANT_GODLVL");
                break;
            }

            if (m_SkillMgr.m_SkillCannotLearnSet.Contains(SKILL_CANNOT_LEARN_TYPE.DEPENDSKILL_NOT_ENOUGH))
            {
                ShowNoticeToast("DEPENDSKILL_NOT_UPGRADE");
                break;
            }

            // Currency shortages open a quick-buy window instead of a toast.
            if (m_SkillMgr.m_SkillCannotLearnSet.Contains(SKILL_CANNOT_LEARN_TYPE.MONEY_NOT_ENOUGH))
            {
                QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                break;
            }

            if (m_SkillMgr.m_SkillCannotLearnSet.Contains(SKILL_CANNOT_LEARN_TYPE.ATTAINMENTS_NOT_ENOUGH))
            {
                QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.SKILLPOINT);
                break;
            }
        }
    }

    /// <summary>
    /// 显示不能学习技能的信息
    /// </summary>
    /// <param name="str"></param>
    private void ShowNoticeToast(string str)
    {
        // str is a StringTable key; the localized text is shown as a toast.
        string toastInfo = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE).GetString(str);
        UIMgr.instance.ShowToast(toastInfo);
    }
    #endregion 技能不满足条件提示


    #region //工具函数

    #region 技能状态获取区

    /// <summary>
    /// 获取技能等级
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    private int GetSkillLevelFromToggle(GameObject go)
    {
        // Empty cells and unowned skills count as level 0, which AddSkillToEquipCell rejects.
        if (go.name.Substring(0, 3) == "Tog" || !m_SkillMgr.IsExistSkill(go.name))
        {
            return 0;
        }
        Skill sk = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(Convert.ToUInt32(go.name));
        int skLevel = sk.GetAttribute("level").AttributeValue.AsInt();
        return skLevel;
    }

    /// <summary>
    /// 获取依据类型的技能信息
    /// </summary>
    /// <param name="skInfos"></param>
    /// <returns></returns>
    private List<SkillInfo> GetSkillInfosByPlayerType(List<SkillInfo> skInfos, uint playerType)
    {
        // Keeps skills whose skillprf equals the player's schooltype, plus every passive skill
        // whatever its class.
        List<SkillInfo> skShowInfos = new List<SkillInfo>();
        foreach (SkillInfo item in skInfos)
        {
            Skill skTemplet = Singleton<SkillFactory>.Instance.GetSkillTemplet(item.m_skillId);
            SkillSortType skType = (SkillSortType)(int)skTemplet.GetAttribute("skilltype").AttributeValue.AsUInt();
            uint skPlayerType = 0;
            // A template without skillprf is treated as class 0.
            if (skTemplet.GetAttribute("skillprf") != null)
            {
                skPlayerType = skTemplet.GetAttribute("skillprf").AttributeValue.AsUInt();
            }
            // For example, schooltype 2 keeps initiative skills with skillprf 2 and all passives,
            // and drops initiative skills with skillprf 1.
            if (skPlayerType == playerType || skType == SkillSortType.PASSIVE)
            {
                skShowInfos.Add(item);
            }
        }
        return skShowInfos;
    }

    /// <summary>
    /// 获取技格位置
    /// </summary>
    /// <param name="skTogs"></param>
    /// <param name="skID"></param>
    /// <returns></returns>
    private int GetSkillPosFromCell(UIToggle[] skTogs, uint skID)
    {
        // Linear search by name. It returns the first cell named with the ID, or -1 when none is,
        // for example when a skill was never given a cell.
        int pos = 0;
        for (pos = 0; pos < skTogs.Length; pos++)
        {
            if (skTogs[pos].name == skID.ToString())
            {
                return pos;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// 获得选中物体位置
    /// </summary>
    /// <param name="togs"></param>
    /// <param name="go"></param>
    /// <returns></returns>
    private int GetObjectPositionOnTogs(UIToggle[] togs, GameObject go)
    {
        // Returns the index of the first toggle whose name equals go's name, or -1. Because names
        // carry skill IDs, a list cell also matches the equip slot holding the same skill.
        for (int i = 0; i < togs.Length; i++)
        {
            if (togs[i].name == go.name)
            {
                return i;
            }
        }
        return -1;
    }
    #endregion

    #region 技能状态设置区

    /// <summary>
    /// 技能安放区物件激活
    /// </summary>
    /// <param name="skTog"></param>
    /// <param name="skType"></param>
    /// <param name="skill"></param>
    /// <param name="isEquippedSkill">是否为拖动技能</param>
    private void SetSkillValid(UIToggle skTog, int skType, Skill skill, bool isEquippedSkill)
    {
        // Fills a cell with an owned skill: level label, icon, ID name, unlocked and draggable. A
        // null skill leaves the cell unchanged.
        if (skill == null)
        {
            return;
        }
        GameObject go = null;
        string str = "Lv.";

        //保证技能格能展开
        if (!skTog.collider.enabled)
        {
            // Re-enables clicks that InitSkillICO turned off on unlearned cells.
            skTog.collider.enabled = true;
        }

        // Equip slots have no level label, so only list cells get one.
        if (!isEquippedSkill)
        {
            switch ((SkillSortType)skType)
            {
                case SkillSortType.INITIATIVE:
                    go = skTog.transform.parent.FindChild("Sprite_Di/Label_Jinengdengji").gameObject;
                    break;
                case SkillSortType.PASSIVE:
                    go = skTog.transform.FindChild("Sprite/Label").gameObject;
                    str = string.Empty;
                    break;
                case SkillSortType.PET:
                    go = skTog.transform.parent.FindChild("Sprite_Di/Label_Jinengdengji").gameObject;
                    break;
            }
        }

        SkillInfo skInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(skill.SkillId);
        // The icon sprite name comes from the SkillInfo row of the skill, drawn from the shared
        // skill atlas.
        UISprite sp = skTog.transform.Find("Sprite_Icon").GetComponent<UISprite>();
        sp.atlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;
        sp.spriteName = skInfo.m_skillIcon;

        if (go != null)
        {
            go.GetComponent<UILabel>().text = str + skill.GetAttribute("level").AttributeValue.AsString();
        }
        // Renaming to the ID marks the cell as filled for every "Tog" prefix check.
        skTog.name = skill.SkillId.ToString();
        skTog.transform.Find("Sprite_Icon").gameObject.SetActive(true);
        SetActiveObject(skTog, "Sprite_Suo", false);
        // Only filled cells can be dragged and play their sound.
        SetComponentEnabled<UIDragDropItem>(skTog, true);
        SetComponentEnabled<PlaySoundEffect>(skTog, true);
        // True only for equip slots (under GameObject_Di4). Their toggle is re-enabled with the
        // group cleared for the moment, then the group is restored.
        if (skTog.transform.parent.IsChildOf(m_ZhuDongPanel.FindChild("GameObject_Di4")))
        {
            UIToggle tog = skTog.GetComponent<UIToggle>();
            int group = tog.group;
            tog.group = 0;
            tog.enabled = true;
            tog.group = group;
        }
    }

    /// <summary>
    /// List-cell shortcut: writes the level label.
    /// </summary>
    private void SetSkillValid(UIToggle skTog, int skType, Skill skill)
    {
        SetSkillValid(skTog, skType, skill, false);
    }

    /// <summary>
    /// Looks the skill up in the player's skill set by ID, so an ID the player does not own leaves
    /// the cell unchanged.
    /// </summary>
    private void SetSkillValid(UIToggle skTog, int skType, uint skID, bool isEquippedSkill)
    {
        Skill skSet = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(skID);
        SetSkillValid(skTog, skType, skSet, isEquippedSkill);
    }

    /// <summary>
    /// 激活组件（对象UI的所有子对象）
    /// </summary>
    /// <param name="comObjects">物件</param>
    /// <param name="componentName">需要激活的子组件</param>
    /// <param name="isActive"></param>
    private void SetActiveObjects(Component[] comObjects, string componentName, bool isActive)
    {
        // Applies SetActiveObject to the same child path under each component.
        foreach (Component item in comObjects)
        {
            SetActiveObject(item, componentName, isActive);
        }
    }


    /// <summary>
    /// 设置是否激活组件
    /// </summary>
    /// <param name="comObject">需要修改的根组件</param>
    /// <param name="comName">需要修改的组件名</param>
    /// <param name="isActive">是否激活</param>
    private void SetActiveObject(Component comObject, string comName, bool isActive)
    {
        if (comObject == null)
        {
            return;
        }

        // A null path toggles the component's own GameObject; this is what the two-argument
        // overload relies on.
        if (comName == null)
        {
            comObject.gameObject.SetActive(isActive);
            return;
        }

        //查找对象
        Transform skGo = comObject.transform.FindChild(comName);
        // A missing child is ignored, so cells without a given sprite are left alone.
        if (skGo != null)
        {
            skGo.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// 设置子对象状态
    /// </summary>
    /// <param name="comObject"></param>
    /// <param name="isActive"></param>
    private void SetActiveObject(Component comObject, bool isActive)
    {
        // Shows or hides the component's own GameObject.
        SetActiveObject(comObject, null, isActive);
    }

    /// <summary>
    /// 设置物体颜色
    /// </summary>
    /// <param name="togs">物体</param>
    /// <param name="color">颜色</param>
    private void SetObjectColors(UIToggle[] togs, Color color)
    {
        // Tints each toggle's Sprite_Di_TuBiao child.
        foreach (UIToggle tog in togs)
        {
            SetObjectColor(tog, color);
        }
    }

    private void SetObjectColor(UIToggle tog, Color color)
    {
        if (tog == null)
        {
            return;
        }

        //查找对象
        Transform go = tog.transform.FindChild("Sprite_Di_TuBiao");
        // Toggles without that child or without a UISprite are skipped.
        if (go != null)
        {
            UISprite sp = go.GetComponent<UISprite>();
            if (sp != null)
            {
                sp.color = color;
            }
        }
    }

    /// <summary>
    /// 设置描述文字颜色
    /// </summary>
    /// <param name="widgetObj"></param>
    /// <param name="skCannot">不满足的条件</param>
    /// <param name="bSpecialColor">需要技能消耗的，特殊处理</param>
    private void SetObjectColorForDesc(UILabel widgetObj, SKILL_CANNOT_LEARN_TYPE skCannot, bool bSpecialColor = false)
    {
        // The condition is looked up in the manager's cannot-learn set as it stands when this
        // runs.
        if (m_SkillMgr.m_SkillCannotLearnSet.Contains(skCannot))
        {
            if (!bSpecialColor)
            {
                widgetObj.color = new Color(254 / 255f, 50 / 255f, 0 / 255f); //偏红
            }
            else
            {
                widgetObj.color = new Color(254 / 255f, 50 / 255f, 0 / 255f);
                widgetObj.effectColor = new Color(51 / 255f, 11 / 255f, 2 / 255f);  //暗色描边
            }
        }
        else
        {
            // With no shortage, plain labels turn white, and cost labels get back the colors saved
            // in Start.
            if (!bSpecialColor)
            {
                widgetObj.color = Color.white;
            }
            else if (m_LabelColorDic.ContainsKey(widgetObj))
            {
                // Index 0 is the text color and index 1 the outline color, as stored in Start.
                widgetObj.color = m_LabelColorDic[widgetObj][0];
                widgetObj.effectColor = m_LabelColorDic[widgetObj][1];
            }
        }
    }

    /// <summary>
    /// 设置多个组件的可用性
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="comObjects"></param>
    /// <param name="isEnabled"></param>
    private void SetComponentEnableds<T>(Behaviour[] comObjects, bool isEnabled) where T : Behaviour
    {
        // Applies SetComponentEnabled to every element of the array.
        foreach (Behaviour item in comObjects)
        {
            SetComponentEnabled<T>(item, isEnabled);
        }
    }

    /// <summary>
    /// 设置组件的可用性
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="comObject"></param>
    /// <param name="isEnabled"></param>
    private void SetComponentEnabled<T>(Behaviour comObject, bool isEnabled) where T : Behaviour
    {
        // Objects without a T component are skipped.
        T com = comObject.GetComponent<T>();
        if (com != null)
        {
            com.enabled = isEnabled;
        }
    }

    /// <summary>
    /// 设置技能图标
    /// </summary>
    /// <param name="com"></param>
    /// <param name="comName"></param>
    /// <param name="spriteName"></param>
    private void SetSkillSprite(Component com, string comName, string spriteName)
    {
        // Points the given sprite at the skill atlas with the given sprite name; a null component
        // is ignored.
        if (com == null)
        {
            return;
        }

        UISprite uiSprite = null;
        // With no child path, the component's own UISprite is used; if there is none, the child
        // lookup below runs.
        if (string.IsNullOrEmpty(comName))
        {
            uiSprite = com.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                uiSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;
                uiSprite.spriteName = spriteName;
                return;
            }
        }

        //查找对象
        Transform skGo = com.transform.FindChild(comName);
        // Missing child or missing UISprite leaves everything unchanged.
        if (skGo != null)
        {
            uiSprite = skGo.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                uiSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;
                uiSprite.spriteName = spriteName;
            }
        }
    }

    /// <summary>
    /// 设置开放技能的状态
    /// </summary>
    /// <param name="comName"></param>
    /// <param name="spriteName"></param>
    /// <param name="isShow"></param>
    private void SetNotOpenSkill(UIToggle[] togs, string comName, string spriteName, bool isShow)
    {

        // Only empty "Tog" cells are touched; filled cells keep their current state.
        for (int i = 0; i < togs.Length; i++)
        {
            // With isShow, each empty cell gets the sprite, and empty cells from index
            // m_IniEquipCellValidCount-1 onward are disabled and unchecked. For example, with 3
            // unlocked that is index 2 and above.
            if (togs[i].name.Substring(0, 3) == "Tog")
            {
                if (isShow)
                {
                    SetSkillSprite(togs[i], comName, spriteName); 
                    //i从0开始，技能开放的格子数应该从“i+1”开始计算，因此开启条件是i>=(? - 1)
                    if (i >= m_IniEquipCellValidCount - 1)
                    {
                        SetComponentEnabled<UIToggle>(togs[i], false);
                        togs[i].optionCanBeNone = true;
                        togs[i].value = false;
                        togs[i].optionCanBeNone = false;
                    }
                }
                else
                {
                    //无最高等级显示
                    SetActiveObject(togs[i].transform.parent, false);
                    // Without isShow, only the first empty cell's parent is hidden.
                    break;
                }

            }
        }
    }

    /// <summary>
    /// 设置主动技能面板的显示深度
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="skObject"></param>
    /// <param name="isUp"></param>
    private void SetSkillPanelDepth(Transform panel, Transform skObject, bool isUp)
    {
        //格子的图标提前
        skObject.Find("Sprite_Icon").GetComponent<UISprite>().depth
        = isUp ? (int)SkPanelDepth.SpriteTuBiaoUp : (int)SkPanelDepth.SpriteTuBiaoDown;
    }
    #endregion

    #region 拖动技能设置
    /// <summary>
    /// 设置技能格在拖动后的状态
    /// </summary>
    /// <param name="isShow"></param>
    private void SetSkillDraggedState(GameObject go, bool isShow)
    {
        // Only owned skills change state; empty or unowned cells are ignored.
        if (m_SkillMgr.IsExistSkill(go.name))
        {
            UIToggle toggle = go.GetComponent<UIToggle>();
            // While dragging, the toggle is unchecked with optionCanBeNone set for the moment, so
            // NGUI accepts unchecking a grouped toggle.
            if (toggle != null && isShow)
            {
                toggle.optionCanBeNone = true;
                toggle.value = false;
                toggle.optionCanBeNone = false;
            }
            else if (toggle != null)
            {
                // On release the toggle is checked again, which also unchecks the other toggles in
                // its group.
                toggle.value = true;
            }
        }
    }
    #endregion


    #region 货币展示
    /// <summary>
    /// 初始化背包中货物
    /// </summary>
    /// <param name="isInit"></param>
    private void SetResCountPanel(bool isInit)
    {
        // Both labels show player values in a shortened large-number format: money in the first
        // and skill points in the second.
        UILabel lbCurVigour = m_mainPanel.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();
        UILabel lbMaxVigour = m_mainPanel.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>();

        // Read fresh on each call, so OnPlayerChanged can call this again whenever money or skill
        // points change.
        ulong exchangeMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsULong();
        lbCurVigour.text = MiscUtils.ProduceLargeNumberString(exchangeMoney);
        ulong exchangeIceMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("skillpoint").AttributeValue.AsULong();
        lbMaxVigour.text = MiscUtils.ProduceLargeNumberString(exchangeIceMoney);
        // Quick-buy buttons are wired only on the first call from Start; later refreshes only
        // rewrite the numbers.
        if (isInit)
        {
            UIEventListener.Get(m_mainPanel.FindChild("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Image Button").gameObject).onClick = delegate(
            GameObject go)
            {
                QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.MONEY, false);
            };
            UIEventListener.Get(m_mainPanel.FindChild("Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Image Button").gameObject).onClick = delegate(
            GameObject go)
            {
                QuickBuyMgr.instance.OpenQuickBuyFunc(QuickBuyType.SKILLPOINT, false);
            };
        }
    }
    #endregion 货币展示

    #region 其他
    /// <summary>
    /// 主动技能格盛放技能
    /// </summary>
    /// <param name="skillTogs"></param>
    /// <param name="draggedObject"></param>
    /// <param name="coverObject"></param>
    private void AddSkillToEquipCell(UIToggle[] skillTogs, GameObject draggedObject, GameObject coverObject)
    {
        //安放区物体位置
        int toPos = GetObjectPositionOnTogs(skillTogs, coverObject);
        //拖动区物体位置
        int fromPos = GetObjectPositionOnTogs(skillTogs, draggedObject);
        //拖动技能ID
        uint dragSkillID = uint.Parse(draggedObject.name);

        //拖动技能等级
        int skLv = GetSkillLevelFromToggle(draggedObject);
        //位置超出技能格
        if (toPos >= m_IniEquipCellValidCount)
        {
            // toPos is the target slot's index in skillTogs. A slot at or past the unlocked count
            // is rejected. For example, with 3 unlocked, a drop on the fourth slot (index 3) shows
            // the toast.
            ShowNoticeToast("SKILLCELL_NONE_UNLOCK");//放到非开启技能格
            return;
        }

        //非玩家已经学习技能
        if (skLv <= 0)
        {
            // The dragged skill must have a level above 0, so only learned skills can be equipped.
            ShowNoticeToast("SKILL_NOT_ENOUGH");
            return;
        }

        // fromPos is the index of the equip slot with the same name as the dragged object, or -1
        // when that skill is in no slot. A toPos of -1 means the target was not found among the
        // slots and only the error below is logged.
        if (toPos >= 0)
        {
            //碰到有技能的格子
            if (coverObject.name.Substring(0, 3) != "Tog")
            {
                // Target slot already holds a skill: if the dragged skill also sits in a slot, the
                // two are swapped or moved; otherwise the target is simply overwritten.
                if (IsContainSkill(skillTogs, draggedObject))
                {
                    //两个有技能格交换技能
                    uint coSkillID = uint.Parse(coverObject.name);
                    // The target slot takes the dragged skill in every branch.
                    SetSkillValid(skillTogs[toPos], (int)SkillSortType.INITIATIVE, dragSkillID, true);
                    // Dragged from another slot (whose parent's parent is GameObject_Di4): that
                    // slot receives the displaced skill, which gives a swap.
                    if (!draggedObject.transform.parent.parent.Equals(m_ZhuDongPanel))
                    {
                        SetSkillValid(skillTogs[fromPos], (int)SkillSortType.INITIATIVE, coSkillID, true);
                    }
                    else
                    {
                        // Dragged from the initiative list while already equipped elsewhere: the
                        // old slot is emptied and the displaced skill is unequipped (slot 0).
                        RetrievedToggle(skillTogs[fromPos], "Tog_" + (fromPos + 1));
                        m_SkillMgr.SendEquipSkillMsg(coSkillID, 0);//把主动正在安放的技能取消
                    }
                }
                else
                {
                    //与空技能格交换
                    SetSkillValid(skillTogs[toPos], (int)SkillSortType.INITIATIVE, dragSkillID, true);
                }
            }
            else
            {
                //碰到空技能格显示，拖动技能格恢复
                //fromPos有安放技能栏，则把安放格置空
                if (IsContainSkill(skillTogs, draggedObject))
                {
                    // Target is empty: if the dragged skill was in another slot, that slot is
                    // emptied first, so a skill is never shown twice.
                    RetrievedToggle(skillTogs[fromPos], "Tog_" + (fromPos + 1));
                }
                // Fills the empty target slot with the dragged skill.
                SetSkillValid(skillTogs[toPos], (int)SkillSortType.INITIATIVE, dragSkillID, true);
            }

            // Selects the target slot so the description shows the newly placed skill.
            OnSkillEquipCellClicked(m_IniEquippedSkill[toPos].gameObject);
            m_IniEquippedSkill[toPos].value = true;

            //安放key对应技能
            m_SkillMgr.SendEquipSkillMsg(dragSkillID, (uint)(toPos + 1));
        }
        else
        {
            // The target name matched no slot; nothing is equipped.
            Debug.LogError("技能列表中找不到技能" + coverObject.name);
        }
    }

    /// <summary>
    /// 移除主动技能安装区某个技能
    /// </summary>
    /// <param name="skillTogs"></param>
    /// <param name="removeSkillObj"></param>
    private void RemoveEquippedSkill(UIToggle[] skillTogs, GameObject removeSkillObj)
    {
        // The position is read at release, while the drag has it displaced. Outside x from -90 to
        // 510 or y from -395 to -200, the slot's skill is unequipped. For example, x = 600
        // unequips it, while (0, -300) keeps it.
        Vector3 objPos = removeSkillObj.transform.localPosition;
        //位置判定
        if (objPos.x > 510 || objPos.x < -90 || objPos.y > -200 || objPos.y < -395)
        {
            //将技格收回，移除安放区对应
            int pos = 0;
            // Every slot whose name equals the released object's is unequipped and reset.
            for (pos = 0; pos < skillTogs.Length; pos++)
            {
                if (removeSkillObj.name == skillTogs[pos].name)
                {
                    // Position 0 in the equip message means unequip.
                    m_SkillMgr.SendEquipSkillMsg(uint.Parse(removeSkillObj.name), 0);
                    RetrievedToggle(removeSkillObj.GetComponent<UIToggle>(), "Tog_" + (pos + 1));
                }
            }
        }
    }

    /// <summary>
    /// 重置技能格到未装状态
    /// </summary>
    /// <param name="tog"></param>
    /// <param name="togName"></param>
    private void RetrievedToggle(UIToggle tog, string togName)
    {
        // Returns a slot to the empty state: label cleared and hidden, icon hidden, no dragging or
        // sound, and renamed to togName.
        UILabel lab = null;
        if (tog.transform.Find("Label") != null)
        { 
            lab = tog.transform.Find("Label").GetComponent<UILabel>();
            lab.text = string.Empty;
        }
        SetActiveObject(tog, "Sprite_Icon", false);
        SetActiveObject(tog, "Label", false);
        SetComponentEnabled<UIDragDropItem>(tog, false);
        SetComponentEnabled<PlaySoundEffect>(tog, false);
        // Equip slots are also unchecked and disabled, with the group cleared meanwhile so NGUI
        // accepts value = false.
        if (tog.transform.parent.IsChildOf(m_ZhuDongPanel.FindChild("GameObject_Di4")))
        {
            UIToggle t = tog.GetComponent<UIToggle>();
            int g = t.group;
            t.group = 0;            
            t.value = false;
            t.enabled = false;
            t.group = g;            
        }
        // The "Tog_N" name marks the slot as empty for every prefix check and keeps it from
        // matching any skill ID.
        tog.name = togName;
    }

    /// <summary>
    /// 是否含有选中的技能格
    /// </summary>
    /// <param name="skTogs"></param>
    /// <param name="skObj"></param>
    /// <returns></returns>
    private bool IsContainSkill(UIToggle[] skTogs, GameObject skObj)
    {
        // True when some toggle in skTogs has the same name, that is the same skill ID, as skObj.
        if (GetObjectPositionOnTogs(skTogs, skObj) >= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 播放特效
    /// </summary>
    private void PlayEffect()
    {
        // Both effects are hidden first so they restart at the new location. The method expects
        // both to have been loaded.
        m_PlayEffect_1.gameObject.SetActive(false);
        m_PlayEffect_2.gameObject.SetActive(false);
        if (m_CurrentCheckSkill != null)
        {
            if ((m_CurrentCheckSkill.name.Substring(0, 3) != "Tog")
                && (m_SkillMgr.IsExistSkill(m_CurrentCheckSkill.name)))
            {
                UIToggle[] temp = null;
                UIToggle SKILL = null;
                Transform SkillLevelName = null;
                // The current tab decides which cell array holds the selected skill; an equip-slot
                // selection is matched to the list cell with the same ID.
                if (m_eSkCurPanelTabs == SkPanelTabs.SKILL_INITIATIVE)
                {
                    temp = m_InitiativeSkill;
                }
                else if (m_eSkCurPanelTabs == SkPanelTabs.SKILL_PASSIVE)
                {
                    temp = m_PassiveSkill;
                }
                else if (m_eSkCurPanelTabs == SkPanelTabs.SKILL_MAGICGHOST)
                {
                    temp = m_MoHunBeiDongSkill;
                }
                // Finds the first cell in that array whose name equals the selected skill ID.
                foreach (UIToggle skillToggle in temp)
                {
                    if (skillToggle.name.Equals(m_CurrentCheckSkill.name))
                    {
                        SKILL = skillToggle;
                        break;
                    }
                }
                if (SKILL != null)
                {
                    if (m_eSkCurPanelTabs == SkPanelTabs.SKILL_INITIATIVE)
                    {
                        SkillLevelName = SKILL.transform.parent.FindChild("Sprite_Di/Label_Jinengdengji");
                    }
                    else if (m_eSkCurPanelTabs == SkPanelTabs.SKILL_PASSIVE)
                    {
                        SkillLevelName = SKILL.transform.FindChild("Sprite/Label");
                    }
                    else if (m_eSkCurPanelTabs == SkPanelTabs.SKILL_MAGICGHOST)
                    {
                        SkillLevelName = SKILL.transform.parent.FindChild("Sprite_Di/Label_Jinengdengji");
                    }
                }
                // The level-up effect is placed under the level label's parent, and the refresh
                // effect on the cell itself.
                if (SKILL != null)
                {
                    if (m_eSkCurPanelTabs == SkPanelTabs.SKILL_PASSIVE)
                    {
                        // The passive level label gets offset (+20, -120); other tabs use (+14,
                        // -135). The label's world position is used as the base of the local
                        // position.
                        m_PlayEffect_1.parent = SkillLevelName.transform.parent;
                        Vector3 level_pos = SkillLevelName.transform.position;
                        m_PlayEffect_1.localPosition = new Vector3(level_pos.x + 20, level_pos.y - 120, level_pos.z);
                        m_PlayEffect_1.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_PlayEffect_1.parent = SkillLevelName.transform.parent;
                        Vector3 level_pos = SkillLevelName.transform.position;
                        m_PlayEffect_1.localPosition = new Vector3(level_pos.x + 14, level_pos.y - 135, level_pos.z);
                        m_PlayEffect_1.gameObject.SetActive(true);
                    }
                    // The refresh effect is parented to the cell's parent and moved to the cell's
                    // world position.
                    m_PlayEffect_2.parent = SKILL.transform.parent;
                    m_PlayEffect_2.position = SKILL.transform.position;
                    m_PlayEffect_2.gameObject.SetActive(true);
                }
                else
                {
                    // No cell in the current tab matched the selection, so only a warning is
                    // logged.
                    DebugConsole.LogWarning("播放技能特效错误，没有找到选中的技能:" + m_CurrentCheckSkill.name);
                }
            }
        }
    }

    /// <summary>
    /// 加载升级特效
    /// </summary>
    private void LoadEffectAndPlay()
    {
        // The first upgrade loads both effects in sequence and plays once the second is ready.
        // Later upgrades reuse them.
        if (m_PlayEffect_2 == null)
        {
            // m_PlayEffect_2 is checked because it is assigned last, inside the nested callback;
            // it is set only after both loads have finished.
            LoadEffect(GameConfig.EFFECT_XILIANTEXIAO, m_UpgradeEffectRoot.gameObject, delegate(GameObject go)
            {
                m_PlayEffect_1 = go.transform;
                LoadEffect(GameConfig.EFFECT_SHUAXIN_JINENG, m_ShuaXinEffectRoot.gameObject, delegate(GameObject go2)
                {
                    m_PlayEffect_2 = go2.transform;
                    PlayEffect();
                });
            });
        }
        else
        {
            PlayEffect();
        }
    }

    #endregion 其他
    #endregion //工具函数


    #region 指引外接口
    /// <summary>
    /// 选中toggle
    /// </summary>
    /// <param name="skID"></param>
    public void LinghtUpToggleFromSkillId(uint skID)
    {
        // Public entry point: finds the cell holding skID, opens its tab and selects it, one frame
        // later.
        StartCoroutine(LinghtUpToggle(skID));
    }

    /// <summary>
    /// Searches initiative cells first, then passive, then PET, stopping at the first match. isLoop
    /// tells whether a match has been found yet.
    /// </summary>
    private IEnumerator LinghtUpToggle(uint skID)
    {
        yield return null;
        bool isLoop = true;
        // The default selection is unchecked first so the matched cell can become the checked one.
        m_InitiativeSkill[0].value = false;
        if (isLoop)
        {
            foreach (UIToggle tog in m_InitiativeSkill)
            {
                // Every initiative cell name is parsed as a number, so this expects all initiative
                // cells to hold skill IDs.
                if (skID == uint.Parse(tog.name))
                {
                    OnZhuDongPanelShow(null);
                    m_YeQian[0].value = true;
                    tog.value = true;
                    isLoop = false;
                    StartCoroutine(SetSkillSelectedState(tog.gameObject, SkillSortType.INITIATIVE));
                    break;
                }
            }
        }
        if (isLoop)
        {
            // Passive and PET searches skip empty "Tog" cells before parsing.
            foreach (UIToggle tog in m_PassiveSkill)
            {
                if (tog.name.Substring(0, 3) == "Tog")
                {
                    continue;
                }
                if (skID == uint.Parse(tog.name))
                {
                    OnBeiDongPanelShow(null);
                    m_YeQian[1].value = true;
                    tog.value = true;
                    isLoop = false;
                    StartCoroutine(SetSkillSelectedState(tog.gameObject, SkillSortType.PASSIVE));
                    break;
                }
            }

        }
        if (isLoop)
        {
            // If no list holds skID, nothing is selected, and the first initiative cell stays
            // unchecked.
            foreach (UIToggle tog in m_MoHunBeiDongSkill)
            {
                if (tog.name.Substring(0, 3) == "Tog")
                {
                    continue;
                }
                if (skID == uint.Parse(tog.name))
                {
                    OnZhuanZhiPanelShow(null);
                    m_YeQian[2].value = true;
                    tog.value = true;
                    isLoop = false;
                    StartCoroutine(SetSkillSelectedState(tog.gameObject, SkillSortType.PET));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs the matching click handler one frame after the tab opened, so it comes after the tab
    /// handler's own default selection.
    /// </summary>
    private IEnumerator SetSkillSelectedState(GameObject skillObject, SkillSortType sst)
    {
        yield return null;
        if (sst == SkillSortType.PASSIVE)
        {
            OnPassiveSkillCellClicked(skillObject);
        }
        else
        {
            OnSkillCellClicked(skillObject);
        }
    }

    /// <summary>
    /// 打开技能标签
    /// </summary>
    /// <param name="sst"></param>
    public void OpenSkillTab(SkillSortType sst)
    {
        // Public entry point that opens the tab for a skill type after a short delay.
        StartCoroutine(OpenSkillTabLater(sst));
    }


    private IEnumerator OpenSkillTabLater(SkillSortType sst)
    {
        // Unity treats a yielded integer like null, so this waits one frame, not five.
        yield return 5;
        switch (sst)
        {
            case SkillSortType.INITIATIVE:
                OnZhuDongPanelShow(null);
                m_YeQian[0].value = true;
                break;
            case SkillSortType.PASSIVE:
                OnBeiDongPanelShow(null);
                m_YeQian[1].value = true;
                break;
            case SkillSortType.PET:
                OnZhuanZhiPanelShow(null);
                m_YeQian[2].value = true;
                break;
        }
    }
    #endregion
}
