/*
 * Runs the dungeon selection screen. It shows a horizontally paged list of chapters, each with
 * dungeon buttons showing up to three stars. It also holds a detail area for the selected dungeon
 * with normal and elite toggles, reward item slots, enter and mop-up buttons, a tire readout with
 * a buy button, and a full-star chest for each chapter. Awake reads the player's task state and
 * the "dungeonevaluate" attribute to pick the current and furthest chapter and the unlocked
 * buttons, then wires most handlers; Start, one frame later, scrolls to and pulses the task
 * dungeon. Page changes go through TurnPage, which starts the slide that Update animates via
 * FlipToPage, then reselects a dungeon and refreshes the title, arrows, dots and star totals.
 * Selecting a dungeon ends in OnOpenDungeonPanel, which calls SetDungeonAward and StartCound; both
 * read m_uSelectDungeonID, m_kDungeonEvaluateTable and the m_bIsElite and m_bIsShowMopUp flags.
 */
using UnityEngine;                          //利用Unity引擎API
using System;                               //用c#标准库函数
using System.Collections;                   //利用c#泛型API
using System.Collections.Generic;           //;利用c#泛型API
using vallerel;

namespace AssemblyCSharp
{
    public class UISelectDungeonPanel : UILogicBase
    {
        public static string assetUrl = "UI/UISelectDungeon.zwres";

        #region UI成员变量

        /// <summary>
        /// Added once per dungeon button found in an unlocked chapter while Awake builds the list,
        /// so the running total grows by 3 per button.
        /// </summary>
        private const int MAX_DUNGEON_EVALUATE = 3;
        /// <summary>
        /// Dungeon ID mapped to its star count, parsed from the player's "dungeonevaluate"
        /// attribute in Awake; a dungeon with no key counts as zero stars and as not yet cleared.
        /// </summary>
        private Dictionary<int, int> m_kDungeonEvaluateTable = new Dictionary<int, int>();
        /// <summary>
        /// Chapter ID mapped to how many dungeon buttons Awake left clickable in that chapter; one
        /// entry is added per unlocked chapter that has a panel, so each key appears once.
        /// </summary>
        private Dictionary<uint, int> m_kOpenedDungeon = new Dictionary<uint, int>();

        private uint m_uRecordTaskDungeonID;                        //C2C 前服务器需要的副本ID
        private uint m_uCurrentTaskChapterID;                       //当前任务章节ID
        private uint m_uCurrentPageChapterID;                       //显示在UI上的当前章节ID
        private uint m_uMaxPageChapterID;                           //显示在UI上的终止章节ID
        private uint m_uCurrentTaskDungeonID;                       //当前任务副本ID
        private uint m_uSelectDungeonID;                            //点击按钮选中的副本ID
        private UICenterOnChild m_kUICenterOnChild;
        private float m_fOnePageOffset;                             //每一页面偏移量(特效用的)
        private Vector3 m_kListBeginPlace = Vector3.zero;           //滑动列表的初始位置
        private Vector3 m_kListBeginPlace2 = Vector3.zero;          //滑动列表的初始位置，用在只在给有任务的情况下
        private GameObject feintPanelTips;                          //道具TIPS假按钮
        const float FLIP_TIME_LENGTH = 0.2f;                        //翻页过程中的总动画时间

        /// <summary>
        /// Local count of tire purchases, read from "buytiretimes" in Awake and bumped after each
        /// purchase request; it picks the price and is checked against the VIP limit.
        /// </summary>
        private uint m_TireBuyTimes;
        /// <summary>
        /// Horizontal and vertical drag distances accumulated from the scroll view; a page turn
        /// fires once the horizontal one passes ±0.1 and outweighs the vertical one, and both reset
        /// afterwards.
        /// </summary>
        float m_fDragXLength = 0f;
        float m_fDragYLength = 0f;
        bool m_bReadyToClose = false;                               //界面可以被关闭的标志
        bool m_bIsOnce = false;                                     //界面初始化的时候，是否播放首次示意动画
        bool m_bIsHaveSideQuest = false;                            //声明当前任务有无支线任务
        GameObject m_kMopUp;
        BoxCollider m_kBoxCollider;
        UISprite m_kBackGround;
        Transform m_kMopUpPanel;
        StringTable m_StringTable;
        UILabel m_kSaoDangTiLi;
        UILabel m_kJinRuTiLi;
        /// <summary>
        /// Tire cost shown on the enter and mop-up labels; SetTireLabel replaces it with 10 for
        /// normal and 20 for elite selections, and AttributeChanged reuses the last value when tire
        /// changes.
        /// </summary>
        uint m_uTireCost = 10;
        #endregion

        #region UI动画成员变量

        /// <summary>
        /// Slide state for a page flip: FlipToPage fills the begin and target positions, start time
        /// and node and sets the flag, and Update moves the node until FLIP_TIME_LENGTH has passed.
        /// </summary>
        bool m_bFliping = false;
        Vector3 m_kFlipTargetPlace = Vector3.zero;
        Vector3 m_kFlipBeginPlace = Vector3.zero;
        Transform m_kFlipNode;
        float m_fFlipBeginTime = 0.0f;

        #endregion

        /// <summary>
        /// Set by DungeonHint so TaskDungeonHint pulses the target button even when the player has
        /// no current task.
        /// </summary>
        bool m_bIsHeCheng = false;
        /// <summary>
        /// True while DungeonHintWait runs, so Start does not run its own hint and reuses the list
        /// start position instead.
        /// </summary>
        bool m_bWaitingHint = false;


        /// <summary>
        /// 动态的获得副本的简单副本ID
        /// </summary>
        /// <param name="uDungeonID"></param>
        /// <returns></returns>
        uint GetEasyDungeonID( uint uDungeonID )
        {
            // Looks up the dungeon's row in the global table; a missing row means the ID comes
            // back unchanged.
            GlobalTable kGlobalTable = Singleton<DataTableMgr>.Instance.GetDataTable< GlobalTable >( DataTableName.GLOBAL_TABLE );
            WorldValue kWorldValue = kGlobalTable.GetWorldValue( uDungeonID );

            if (kWorldValue == null)
            {
                return uDungeonID;
            }

            // EASY and ELITE rows both return m_uRelateDungeonID, so the call maps a dungeon to
            // its paired one; any other level type returns the input unchanged.
            if( kWorldValue.m_eDungeonLevelType == DungeonLevelType.EASY )
            {
                return kWorldValue.m_uRelateDungeonID;
            }
            else if (kWorldValue.m_eDungeonLevelType == DungeonLevelType.ELITE)
            {
                return kWorldValue.m_uRelateDungeonID;
            }

            return uDungeonID;
        }

        //设置UI内的单选按钮的状态
        void SetDungeonAward(bool isElite = false)
        {
            // Fills the four reward toggles and sets the enter and mop-up state for the selected
            // dungeon; elite mode reads rewards and challenge counts of the paired dungeon and
            // shows a cost of 20, normal mode shows 10.
            Transform kTrans = null;

            //获得玩家的一些数据
            PlayerData pdata = GameClient.Instance.SelfPlayer.Data;
            DungeonRewardTable kDungeonRewardTable = Singleton<DataTableMgr>.Instance.GetDataTable<DungeonRewardTable>( DataTableName.DUNGEON_REWARD_TABLE );
            List<uint> inList = null;

            // Stored so AttributeChanged can redo the same elite or normal setup when
            // "elitedungeonrecord" changes.
            m_bIsElite = isElite;
            if (isElite)
            {
                inList = kDungeonRewardTable.GetDungeonRewardItemIDs(GetEasyDungeonID(m_uSelectDungeonID));

                // In elite mode both buttons are enabled only while SetEliteTimes reports
                // challenges left; StartCound runs after this and has the last word on the mop-up
                // button.
                m_bIsShowMopUp = SetEliteTimes( m_uSelectDungeonID, true );
                SetEnterAndMopUpButton( m_bIsShowMopUp );
                SetTireLabel(20);
                StartCound(m_uSelectDungeonID, true);
            }
            else
            {
                // Normal mode never limits entries, so mop-up is allowed here and StartCound then
                // enables it only for a dungeon with three stars.
                m_bIsShowMopUp = true;
                SetEliteTimes(m_uSelectDungeonID, false);
                SetEnterAndMopUpButton( true );
                StartCound( m_uSelectDungeonID, false);
                SetTireLabel(10);
                inList = kDungeonRewardTable.GetDungeonRewardItemIDs(m_uSelectDungeonID);
            }

            // Slots Toggle_BaoShi1 to Toggle_BaoShi4 match the first four reward IDs by position;
            // slots past the list length are hidden, and rewards past the fourth are not shown.
            for (int iIndex = 1; iIndex <= 4; ++iIndex)
            {
                if (iIndex <= inList.Count)
                {
                    kTrans = GetNodeInUniqueLeafNodeName("Panel_Di/Toggle_BaoShi" + iIndex);

                    // The check keeps repeated selections from stacking more than one sound
                    // component on the same slot.
                    if( kTrans.gameObject.GetComponent< PlaySoundEffect >() == null )
                    {
                        kTrans.gameObject.AddComponent< PlaySoundEffect >();
                    }

                    //此属性必须设置为TRUE
                    kTrans.GetComponent<UIToggle>().optionCanBeNone = true;

                    //在UCE_CLICK消息中设置反馈函数
                    UIEventListener.Get(kTrans.gameObject).onClick = this.OnClickItemToggle;     
                        
                    if (kTrans != null)
                    {
                        // The child renamed or created as "itemName_<id>" stores the item ID on
                        // the slot; OnClickItemToggle later parses it back to build the tooltip.
                        Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(inList[iIndex - 1]);

                        #region 需要把此道具的id保存在item的NGUI的层次结构里，以便附加相应的Tips信息给数据表
                        string strIDinformation = item.GetAttribute("ico").AttributeValue.AsString();

                        List<Transform> namelist = GetNodeNameIncludeString(kTrans, "itemName");

                        if (namelist.Count == 0)
                        {
                            GameObject go2 = NGUITools.AddChild(kTrans.gameObject);
                            go2.name = "itemName_"+item.ID;
                        }
                        else
                        {
                            namelist[0].name = "itemName_" + item.ID;
                        }
                        #endregion

                        UISprite kItemBackgroundSprite = kTrans.Find("Background").GetComponent< UISprite >();
                        UISprite kItemSprite = kTrans.Find( "Sprite" ).GetComponent< UISprite >();

                        Singleton< UIAuxiliaryFunction >.Instance.SetItemIconAndQualityBox( kItemBackgroundSprite , kItemSprite , item );

                        kTrans.gameObject.SetActive(true);
                    }
                }
                else
                {
                    kTrans = GetNodeInUniqueLeafNodeName("Panel_Di/Toggle_BaoShi" + iIndex);

                    if (kTrans != null)
                    {
                        kTrans.gameObject.SetActive(false);
                    }
                }
            }
        }

        /*属性 start************************************************************/
        // 显示了多少章节(在形如"章节1","章节2"的从1开始递加的UI序列)
        // 每个按钮都有一个唯一的资源名(形如"Button1","Button2")
        // 所以挂载脚本的这个按钮的动作解消息发过来后，需要从这个唯一资源名中去除前缀("Button")获得按钮的（关卡ID）
        // 再通过这个关卡ID去找xml表格中对应的项获得相应属性
        /*属性 start************************************************************/
        //----------------------------------------------------------------
        /*方法 start************************************************************/

        private IEnumerator SetReadyToClose()
        {
            // Closing stays blocked until the coroutine resumes after this yield, so a click in
            // the frame the panel opens does not close it.
            yield return 2;
            m_bReadyToClose = true;
        }

        // 初始化界面，并根据任务设置当前章节和副本
        void Awake()
        {
            // Clears the effect on the NPC selected in the world and deselects it before the panel
            // takes over.
            if (GameClient.Instance.p_kWorld.SelectedEntity != null)
            {
                NPC SelectNPC = (GameClient.Instance.p_kWorld.SelectedEntity as NPC);
                SelectNPC.ResetEffect(); 
                GameClient.Instance.p_kWorld.SelectedEntity = null;
            }

            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UISelectDungeonPanel/Camera/Anchor");
            }
            #region 获得需要的数据表
            m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable< StringTable >( DataTableName.STRING_TABLE );
            #endregion

            ChangeUi(typeof(UISelectDungeonPanel));
            StartCoroutine(SetReadyToClose());

            // Caches the mop-up and enter cost labels and the mop-up button's collider and
            // background; StartCound and SetEnterAndMopUpButton toggle these on every selection.
            m_kSaoDangTiLi = transform.FindChild("Camera/Anchor/Panel_Di/Image Button_Saodang/Label_xiaohao").GetComponent< UILabel >();
            m_kJinRuTiLi = transform.FindChild("Camera/Anchor/Panel_Di/Image Button_JinRu/Label_xiaohao").GetComponent<UILabel>();
            m_kMopUp = transform.FindChild("Camera/Anchor/Panel_Di/Image Button_Saodang").gameObject;
            m_kBoxCollider = m_kMopUp.GetComponent<BoxCollider>();
            m_kBackGround = m_kMopUp.transform.FindChild("Background").GetComponent<UISprite>();

            m_kMopUpPanel = transform.FindChild( "Camera/Anchor/Panel_Saodang" );
            m_kMopUpPanel.FindChild( "Button" ).gameObject.AddComponent< PlaySoundEffect >();

            // Mop-up is offered only at or above the SaoDang open level; below it the button is
            // hidden and never gets a click handler. Its collider starts disabled until a
            // three-star dungeon is selected.
            if( GameClient.Instance.SelfPlayer.Data.GetAttribute( "level" ).AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.SaoDang.SystemOpenLvl )
            {
                m_kMopUp.AddComponent<PlaySoundEffect>();
                m_kMopUp.GetComponent<BoxCollider>().enabled = false;
                UIEventListener.Get( m_kMopUp ).onClick += this.OnMopUpClicked;

                UIEventListener.Get(m_kMopUpPanel.FindChild("Button").gameObject).onClick +=
                    delegate(GameObject go)
                    {
                        m_kMopUpPanel.gameObject.SetActive(false);
                    };
            }
            else
            {
                m_kMopUp.SetActive(false);
            }
            
            // Binds the four result slots Sprite1 to Sprite4 and saves their editor positions so
            // ReSetMopUpItemPos can restore them before each result layout.
            for( int iIndex = 0 ; iIndex < m_kMopUpItem.Length; iIndex ++ )
            {
                m_kMopUpItem[iIndex] = m_kMopUpPanel.FindChild("Sprite" + (iIndex+1)).gameObject;
                m_kMopUpItem[iIndex].SetActive(false);
                m_kMopUpItemPos[iIndex] = m_kMopUpItem[iIndex].transform.localPosition;
            }

            //准备供找到当前章节的数据
            GlobalTable datatable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            TaskSystem mgr = GameClient.Instance.SelfPlayer.Data.TaskSystem;
            Task taskCanSubmit = null;
            // A current task with a dungeon sets the chapter to open and is remembered in
            // m_uRecordTaskDungeonID for the unlock logic below.
            Task taskToSubmit = mgr.GetCurrentTask();
            if (taskToSubmit != null)
            {
                m_uCurrentTaskDungeonID = taskToSubmit.TaskTemplet.p_uDungeonID;
                if (m_uCurrentTaskDungeonID != 0)
                {
                    m_uCurrentTaskChapterID = datatable.GetChapterID(m_uCurrentTaskDungeonID);
                    m_uRecordTaskDungeonID = m_uCurrentTaskDungeonID;
                    m_uCurrentPageChapterID = m_uCurrentTaskChapterID;
                }
            }
            
            // A nonzero CurrentTaskID overrides the task above and marks a side quest; it is
            // cleared right after, so it steers only this one opening of the panel.
            if (mgr.CurrentTaskID != 0)
            {
                m_bIsHaveSideQuest = true;
                TaskTemplet _TaskTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(mgr.CurrentTaskID);
                m_uCurrentTaskDungeonID = _TaskTemplet.p_uDungeonID;

                m_uCurrentTaskChapterID = datatable.GetChapterID(m_uCurrentTaskDungeonID);
                m_uCurrentPageChapterID = m_uCurrentTaskChapterID;
            }
            mgr.CurrentTaskID = 0;

            // Read again after CurrentTaskID was cleared; this is the task whose dungeon counts as
            // the one to pass when unlocking buttons.
            taskCanSubmit = mgr.GetCurrentTask();

            //章节副本对照表
            Dictionary<uint, List<uint>> chapterToDungeons = datatable.p_kChapterDungeonIDTable;


            // With no current task pointing at a dungeon, the page falls back to the dungeon of
            // the latest completed main task. If no completed task is main, the loop ends on the
            // first list entry's templet; an empty list leaves it null and the page becomes
            // chapter 1.
            if ( !( taskToSubmit != null && m_uCurrentTaskDungeonID != 0  ) )
            {
                List<CompletedTask> _CompletedTask = mgr.TaskSet.CompletedTaskList;
                TaskTemplet _TaskTemplet = null;
                for (int iIndex = _CompletedTask.Count - 1; iIndex >= 0; --iIndex)
                {
                    _TaskTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(_CompletedTask[iIndex].TaskId);
                    if(_TaskTemplet.TaskType == TaskType.TT_MAIN)
                    {
                        break;
                    }
                }

                if (_TaskTemplet != null)
                {
                    m_uCurrentTaskDungeonID = _TaskTemplet.p_uDungeonID;//C2C主线任务完成之后把默认副本ID设置为完成的任务的副本ID
                    m_uCurrentPageChapterID = datatable.GetChapterID(_TaskTemplet.p_uDungeonID);
                }
                if (m_uCurrentPageChapterID != 0)
                {
                    m_uCurrentTaskChapterID = m_uCurrentPageChapterID;
                }
                else
                {
                    m_uCurrentPageChapterID = 1;
                }
            }
            // A chapter missing from the chapter-to-dungeon table is reset to 0, which no page
            // number matches.
            if (!chapterToDungeons.ContainsKey(m_uCurrentTaskChapterID))
            {
                m_uCurrentTaskChapterID = 0;
            }
            
            //获得当前玩家已经通过的副本数据
            DynamicAttribute playerrecord = GameClient.Instance.SelfPlayer.Data.GetAttribute("dungeonevaluate");
            if (playerrecord != null)
            {
                String strValue = playerrecord.AttributeValue.AsString();
                m_kDungeonEvaluateTable = ValueParser.ConvertStringToIntTable(strValue);

                // The furthest chapter is the first chapter, numbered 1 up to the count of
                // evaluated dungeons, whose list holds the last key in the dictionary's key order.
                // With 5 evaluated dungeons, chapters 1 to 5 are checked. If no task chose a
                // dungeon, that chapter and key also become the page and dungeon to show.
                int[] keylist = new int[m_kDungeonEvaluateTable.Count];
                m_kDungeonEvaluateTable.Keys.CopyTo(keylist, 0);
                
                //根据表格中存储的字典信息(该表是根据章节进行记录的"n1|n2|n3|n4:{n5,n6,..,nN}"这种形式)，
                //来计算是否数据表中的有效副本是否都被使用完(以为若有副本没有使用，就可以直接动态的增加章节)
                for (int i = 1; i < keylist.Length+1; ++i)
                {
                    if (chapterToDungeons[(uint)i].Contains((uint)keylist[keylist.Length - 1]))
                    {
                        m_uMaxPageChapterID = (uint)i ;
                        if (m_uCurrentTaskDungeonID == 0)
                        {
                            m_uCurrentPageChapterID = m_uMaxPageChapterID;
                            m_uCurrentTaskDungeonID = (uint)keylist[keylist.Length - 1];
                        }
                        break;
                    }
                }
            }
            
            //如果通过的副本数据比动态的增加章节还要大，就应该设置当前章节为通过到的副本数
            if (taskCanSubmit != null && taskCanSubmit.TaskTemplet.p_uDungeonID != 0)
            {
                m_uMaxPageChapterID = datatable.GetChapterID(taskCanSubmit.TaskTemplet.p_uDungeonID);
            }

            // If the task chapter is still beyond the furthest one, the furthest chapter is raised
            // to the current page chapter.
            if (m_uMaxPageChapterID < m_uCurrentTaskChapterID)
            {
                m_uMaxPageChapterID = m_uCurrentPageChapterID;
            }
            
            //遍历在表格中配置的信息，然后找到对应的字典表(该表是按章节开启"n1|n2|n3|n4:{n5,n6,..,nN}"这种形式)，
            //打开当前章节配置里的编号小于MAX章节数的章节,关闭其他章节
            //"Panel_LieBiao{0:D}"

            Transform kPanelLieBiao = null;
            int iEvaluateCount = 0;
            int iFinalTotalDungeonEvaluate = 0;
            // Each chapter panel "Panel_LieBiao<id>" up to the furthest chapter is shown and its
            // buttons unlocked; later panels are hidden and skipped, and chapters with no panel
            // node are ignored.
            foreach (KeyValuePair<uint, List<uint>> data in chapterToDungeons)
            {
                uint uChapterID = data.Key;
                
                List<uint> list = data.Value;
                
                string strNodeName = string.Format("Panel_LieBiao{0:D}", uChapterID);
                kPanelLieBiao = GetNodeInUniqueLeafNodeName(strNodeName);
                if (kPanelLieBiao == null)
                {
                    continue;
                }
                
                if (uChapterID <= m_uMaxPageChapterID)
                {
                    kPanelLieBiao.gameObject.SetActive(true);
                }
                else
                {
                    kPanelLieBiao.gameObject.SetActive(false);
                    continue;
                }

                Transform parent = kPanelLieBiao;
                int iOpenedButtonCount = 0;
                // frontByID starts at the chapter's first dungeon and later becomes the first
                // dungeon that fails the unlock test; it is shown in place of a target whose
                // predecessor was never cleared.
                uint frontByID = list[0];
                uint nextByID = list[0];
                // First pass hides every button and adds a sound component, so the second pass
                // only has to show the unlocked ones.
                foreach (uint byID in list)
                {
                    nextByID = byID;
                    string strButtonName = string.Format("Button{0:D}", nextByID);
                    kPanelLieBiao = parent.Find(strButtonName);
                    if (kPanelLieBiao == null)
                    {
                        continue;
                    }
                    kPanelLieBiao.gameObject.AddComponent<PlaySoundEffect>();
                    kPanelLieBiao.gameObject.SetActive(false);
                }

                bool isFindFront = false;
                foreach (uint byID in list)
                {
                    nextByID = byID;
                    string strButtonName = string.Format("Button{0:D}", nextByID);
                    kPanelLieBiao = parent.Find(strButtonName);
                    if (kPanelLieBiao == null)
                    {
                        continue;
                    }
                    iFinalTotalDungeonEvaluate += MAX_DUNGEON_EVALUATE;

                    bool bIsEvaluatedDungeon = m_kDungeonEvaluateTable.ContainsKey((int)nextByID);

                    uint uTaskNeedPassByID = 0;
                    if (taskCanSubmit != null)
                    {
                        uTaskNeedPassByID = taskCanSubmit.TaskTemplet.p_uDungeonID;
                    }

                    // A button is unlocked if it is the current dungeon, the dungeon the task
                    // needs, or already has stars. If frontByID has stars, this button shows.
                    // Otherwise, with no side quest, frontByID shows instead and becomes the
                    // current dungeon. With a side quest and a recorded task dungeon, frontByID
                    // shows and takes over as current dungeon only when the recorded dungeon is
                    // this one.
                    if (nextByID == m_uCurrentTaskDungeonID ||
                        nextByID == uTaskNeedPassByID ||
                        bIsEvaluatedDungeon == true)
                    {
                        if (m_kDungeonEvaluateTable.ContainsKey((int)frontByID))
                        {
                            kPanelLieBiao.gameObject.SetActive(true);
                        }
                        else if (m_bIsHaveSideQuest == false)
                        {
                            strButtonName = string.Format("Button{0:D}", frontByID);
                            kPanelLieBiao = parent.Find(strButtonName);
                            m_uCurrentTaskDungeonID = frontByID;
                            nextByID = frontByID;
                            kPanelLieBiao.gameObject.SetActive(true);
                        }
                        else if (!(m_uRecordTaskDungeonID == 0))
                        {
                            strButtonName = string.Format("Button{0:D}", frontByID);
                            kPanelLieBiao = parent.Find(strButtonName);

                            if (m_uRecordTaskDungeonID == nextByID)
                            {
                                m_uCurrentTaskDungeonID = frontByID;
                            }
                            nextByID = frontByID;
                            kPanelLieBiao.gameObject.SetActive(true);

                        }

                        WorldValue _WorldValue = datatable.GetWorldValue(nextByID);
                        iEvaluateCount = 0;
                        
                        if (m_kDungeonEvaluateTable.ContainsKey((int)nextByID))
                        {
                            iEvaluateCount = m_kDungeonEvaluateTable[(int)nextByID];
                        }
                        
                        // An EASY dungeon shows the higher of its own stars and its paired
                        // dungeon's stars. Own 1 and pair 3 gives three filled stars; only filled
                        // sprites are set here.
                        if (_WorldValue.m_eDungeonLevelType == DungeonLevelType.EASY)
                        {
                            uint uHardRelateDungeonID = _WorldValue.m_uRelateDungeonID;
                            
                            if (m_kDungeonEvaluateTable.ContainsKey((int)uHardRelateDungeonID))
                            {
                                int iHardLevelOpenedDungeon = m_kDungeonEvaluateTable[(int)uHardRelateDungeonID];
                                if (iHardLevelOpenedDungeon > iEvaluateCount)
                                {
                                    iEvaluateCount = iHardLevelOpenedDungeon;
                                }
                            }
                        }
                        
                        for (int iStarNumIndex = 1; iStarNumIndex <= 3; ++iStarNumIndex)
                        {
                            string strEvaluateElement = string.Format("Sprite_Kong{0:D}", iStarNumIndex);

                            Transform nodeTranform = GetNodeInUniqueLeafNodeName(kPanelLieBiao, strEvaluateElement);
                            if (iEvaluateCount >= iStarNumIndex)
                            {//显示评价星级
                                nodeTranform.GetComponent<UISprite>().spriteName = "zw_xs_xingxingshiti";
                            }
                        }

                        // The button for the current dungeon or its pair is switched on and opened
                        // as if clicked, so the detail area starts filled in.
                        if (nextByID == m_uCurrentTaskDungeonID || GetEasyDungeonID(m_uCurrentTaskDungeonID) == nextByID)
                        {
                            UIToggle kToggle = kPanelLieBiao.GetComponent< UIToggle >();
                            
                            if( kToggle != null )
                            {
                                kToggle.value = true;
                                this.OnOpenDungeonPanel(kPanelLieBiao.gameObject);
                            }
                        }
                        
                        UIEventListener.Get(kPanelLieBiao.gameObject).onClick = this.OnOpenDungeonPanel;
                        ++iOpenedButtonCount;
                        // After the first locked dungeon has been seen, one more unlocked button
                        // ends the scan, so at most one button past the last locked entry is
                        // handled in each chapter.
                        if (isFindFront)
                        {
                            break;
                        }
                    }
                    else
                    {//不显示
                        kPanelLieBiao.gameObject.SetActive(false);
                        if (!isFindFront)
                        {
                            frontByID = byID;
                            isFindFront = true;
                        }
                    }
                }

                m_kOpenedDungeon.Add(uChapterID, iOpenedButtonCount);
            }
            
            kPanelLieBiao = GetNodeInUniqueLeafNodeName("Panel_List");
            UIScrollView kScrollView = kPanelLieBiao.GetComponent<UIScrollView>();
            // Dragging stays enabled even when the content fits, so horizontal drags can still
            // turn pages through the handlers below.
            kScrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
            kScrollView.disableDragIfFits = false;

            // Fires during the drag: a right drag of more than 0.1 moves to the previous chapter,
            // a left drag of more than 0.1 to the next, both only when mostly horizontal. Both
            // totals reset after each threshold crossing so one drag can turn several pages.
            kScrollView.m_dDrag += delegate(Vector3 kOffset)
            {                
                m_fDragXLength += kOffset.x;
                m_fDragYLength += kOffset.y;

                if (m_fDragXLength > 0.1f)
                {
                    if( Mathf.Abs( m_fDragYLength ) < Mathf.Abs( m_fDragXLength ) )
                    { 
                        this.OnBeforeChapter(null);
                    }
                    
                    m_fDragXLength = 0f;
                    m_fDragYLength = 0f;
                }
                else if (m_fDragXLength < -0.1f)
                {
                    if( Mathf.Abs( m_fDragYLength ) < Mathf.Abs( m_fDragXLength ) )
                    { 
                        this.OnNextChapter(null);
                    }
                
                    m_fDragXLength = 0f;
                    m_fDragYLength = 0f;
                }               
            };
            
            // Repeats the threshold test on release for a short drag that never crossed 0.1
            // mid-drag, then clears both totals either way.
            kScrollView.onDragFinished += delegate
            {        
                if (m_fDragXLength > 0.1f)
                {
                    if(Mathf.Abs( m_fDragYLength ) < Mathf.Abs( m_fDragXLength ) )
                    { 
                        this.OnBeforeChapter(null);
                    }
                }
                else if (m_fDragXLength < -0.1f)
                {
                    if(Mathf.Abs( m_fDragYLength ) < Mathf.Abs( m_fDragXLength ) )
                    { 
                        this.OnNextChapter(null);
                    }
                }

                m_fDragXLength = 0f;
                m_fDragYLength = 0f;
            };
            
            //把主面板打开亮度还原
            kPanelLieBiao = GetNodeInUniqueLeafNodeName("Panel_List/Object");
            kPanelLieBiao.gameObject.GetComponent<BoxCollider>().enabled = false;

            Transform panelBeg = GetNodeInUniqueLeafNodeName(kPanelLieBiao, "Panel_LieBiao1");
            
            Transform panelEnd = GetNodeInUniqueLeafNodeName(kPanelLieBiao, "Panel_LieBiao2");

            Transform kListObj = GetNodeInUniqueLeafNodeName("Panel_List/Object");
            m_kListBeginPlace = kListObj.transform.position;

            // One page width is the x distance between chapter panels 1 and 2. With panels at x=0
            // and x=960, opening on chapter 3 shifts the list 1920 to the left so that chapter is
            // in view.
            m_fOnePageOffset = panelEnd.transform.localPosition.x - panelBeg.transform.localPosition.x;
            uint iTimesNumber = m_uCurrentPageChapterID - 1;
            float fMoveValue = m_fOnePageOffset * iTimesNumber;
            Vector3 kFinalPos = kPanelLieBiao.transform.localPosition;
            kFinalPos.x -= fMoveValue;
            kPanelLieBiao.transform.localPosition = kFinalPos;
            
            //滑动引导手势
            UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Di/Sprite_PiDaiZuo/Sprite").gameObject).onClick += delegate(GameObject go)
            {
                transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(true);
            };

            //关闭滑动引怒啊手势
            UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Bangzhu/Button").gameObject).onClick += delegate(GameObject go)
            {
                transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(false);
            };

            // Title, arrows, star total, chapter panels and dots are set up for the starting page;
            // the chest state uses the star total and is skipped when the chapter is missing from
            // the table.
            RefreshPageButton();      
            int[] icurCount = RefreshDungeonEvaluate();
            
            RefreshPageDisplay(m_uCurrentPageChapterID);
            #region "给宝箱添加点击响应函数"
            kPanelLieBiao = GetNodeInUniqueLeafNodeName("Sprite_BaoXiang");
            UIEventListener.Get(kPanelLieBiao.gameObject).onClick = this.OnOpenBin;
            kPanelLieBiao.gameObject.SetActive(true);
            #endregion
            if (icurCount != null)
            {
                SetFullStarButtonState( icurCount[0] , icurCount[1] );
            }
            kPanelLieBiao = GetNodeInUniqueLeafNodeName("Image Button_X");
            kPanelLieBiao.gameObject.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(kPanelLieBiao.gameObject).onClick += this.OnExit;

            kPanelLieBiao = GetNodeInUniqueLeafNodeName("Image Button_JinRu");
            kPanelLieBiao.gameObject.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(kPanelLieBiao.gameObject).onClick += this.OnClickEnterDungeonButton;
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

            //设置假非真下拉窗口
            kPanelLieBiao = GetNodeInUniqueLeafNodeName("Panel_BanTouMing");
            // Dots "Toggle_Dou<n>" for chapters beyond the furthest one are hidden, and every dot
            // moves right by 20 per hidden dot. With two hidden, all shift by 40, which keeps the
            // visible ones grouped.
            List<Transform> namelist = GetNodeNameIncludeString(kPanelLieBiao, "Toggle_Dou");
            float offset = 0;
            foreach (Transform go in namelist)
            {
                string strByID = go.name.Substring("Toggle_Dou".Length);
                int iByID = int.Parse(strByID);
                if (iByID > m_uMaxPageChapterID)
                {
                    go.gameObject.SetActive(false);
                    offset += 20;
                }                                
            }
            
            foreach (Transform tform in namelist)
            {
                string strByID = tform.name.Substring("Toggle_Dou".Length);
                int iByID = int.Parse(strByID);
                
                Vector3 kCurPos = tform.localPosition;
                kCurPos.x += offset;                
                tform.localPosition = kCurPos;

                UIEventListener.Get(tform.gameObject).onClick += 
                    delegate(GameObject go)
                    {
                        // A dot turns by the difference between its chapter number and the current
                        // page, so clicking dot 4 on page 2 calls TurnPage(2).
                        TurnPage( int.Parse(go.name.Substring("Toggle_Dou".Length)) - (int)m_uCurrentPageChapterID );
                    };   
            }

            //设置体力的显示
            kPanelLieBiao = GetNodeInUniqueLeafNodeName("GameObject_Jinbi/Sprite_Jinbi_Di/Label");
            UILabel playLabel = kPanelLieBiao.GetComponent<UILabel>();
            // Shows current tire over max tire; AttributeChanged rewrites it whenever "tire"
            // changes.
            playLabel.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("tire").AttributeValue.AsString() + "/" + 
            GameClient.Instance.SelfPlayer.Data.GetAttribute("tiremax").AttributeValue.AsString();
            
            kPanelLieBiao = GetNodeInUniqueLeafNodeName("GameObject_Jinbi/Sprite_Jinbi_Di/Image Button");
            kPanelLieBiao.gameObject.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(kPanelLieBiao.gameObject).onClick += OnBuyTireClick; 
            m_TireBuyTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute("buytiretimes").AttributeValue.AsUInt();

            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            BIsShowGesture();
            BeginUi(gameObject);

            // Gives the mop-up collider back when the selection made during Awake left the button
            // in its enabled sprite.
            if( m_kBackGround.spriteName == "zw_cz_bsanniu" )
            {
                m_kMopUp.GetComponent<BoxCollider>().enabled = true;
            }
        }

        private void SetTireLabel( uint uTireCost )
        {
            // The value is kept so later tire changes can recolor the labels; green when tire is
            // at least the cost. Tire 15 against cost 20 turns both labels red.
            m_uTireCost = uTireCost;
            uint uTireValue = GameClient.Instance.SelfPlayer.Data.GetAttribute( "tire" ).AttributeValue.AsUInt();

            Color color = uTireValue >= uTireCost ? Color.green : Color.red;

            m_kSaoDangTiLi.color = color;
            m_kSaoDangTiLi.text = uTireCost.ToString();

            m_kJinRuTiLi.color = color;
            m_kJinRuTiLi.text = uTireCost.ToString();
        }
        

        private void BIsShowGesture()
        {
            // Below level 3 the hint sprite is hidden, and a copy of the shared tutorial effect is
            // placed over the enter button in a looping animation. From level 3 the hint sprite
            // shows.
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt() < 3)
            {
                transform.FindChild("Camera/Anchor/Panel_Di/Sprite_PiDaiZuo/Sprite").gameObject.SetActive(false);

                GameObject effect_source = GameClient.Transform.FindChild("Effect/Effect_Common_XinShou_001(Clone)").gameObject;

                GameObject effect = Instantiate(effect_source) as GameObject;
                effect.SetActive(false);
                effect.name = "Effect_Common_XinShou_001";
                //设置layer
                effect.transform.parent = transform.FindChild("Camera/Anchor");
                effect.transform.localScale = new Vector3(130f, 130f, 1f);
                effect.transform.localRotation = new Quaternion(0, 180f, 0, 0);
                NGUITools.SetLayer(effect, 8);                          //设置子物体的layer

                //设置位置              
                Transform kTranform = GetNodeInUniqueLeafNodeName("Image Button_JinRu");
                Vector3 objWorldPos = kTranform.position;
                // The enter button's world position is converted through the UI camera to screen
                // and back at depth 0, then pushed to local z -200 so the effect draws in front of
                // the panel.
                Vector3 posScreen = CameraMgr.instance.uiCamera.WorldToScreenPoint(objWorldPos);
                Vector3 posWorld = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(posScreen.x, posScreen.y, 0));
                effect.transform.position = posWorld;
                Vector3 kPos = effect.transform.localPosition;
                
                //设置粒子的相对位置，设置场景的特效
                effect.transform.localPosition = new Vector3(kPos.x, kPos.y, -200.0f);

                Animation ani = effect.transform.FindChild("Effect_Common_XinShou_001").gameObject.animation;

                //附加动画裁切信息
                String name = "Effect_Common_XinShou_001";
                if (ani != null)
                {
                    ani[name].wrapMode = WrapMode.Loop;
                    ani.Play("Effect_Common_XinShou_001");
                }

                effect.SetActive(true);                
            }
            else
            {
                transform.FindChild("Camera/Anchor/Panel_Di/Sprite_PiDaiZuo/Sprite").gameObject.SetActive(true);
            }


        }
        #region UI等级提示
        protected override void OnShow()
        {
            // Clones Panel_Tips into a hidden-depth copy under Anchor; OnClickItemToggle fills it
            // with text so SetItemTipsPos can read its sprite sizes before placing the real
            // tooltip. OnDestroy removes the copy.
            base.OnShow();
            Transform kFeintPanelTips = GetNodeInUniqueLeafNodeName("Panel_Tips");
            feintPanelTips = Instantiate(kFeintPanelTips.gameObject) as GameObject;
            feintPanelTips.GetComponent<UIPanel>().depth = -100;

            feintPanelTips.transform.parent = transform.FindChild("Camera/Anchor");

            feintPanelTips.gameObject.SetActive(true);
        }
        #endregion

        private void AttributeChanged( DynamicAttribute attribute , Variable preVariable )
        {
            // A tire change keeps the cost last passed to SetTireLabel and only recolors and
            // rewrites the counts.
            if(attribute.GetAttributeName() == "tire")
            {
                SetTireLabel( m_uTireCost );
                Transform node = GetNodeInUniqueLeafNodeName("GameObject_Jinbi/Sprite_Jinbi_Di/Label");
                UILabel powerLabel = node.GetComponent<UILabel>();
                powerLabel.text = GameClient.Instance.SelfPlayer.Data.GetAttribute("tire").AttributeValue.AsString() + "/" + 
                                  GameClient.Instance.SelfPlayer.Data.GetAttribute("tiremax").AttributeValue.AsString();
            }
            else if(attribute.GetAttributeName() == "elitedungeonrecord")
            {
                // A change in elite entry counts redoes the same challenge count, button state and
                // stars that SetDungeonAward set for the current mode.
                if( m_bIsElite == true )
                {
                    m_bIsShowMopUp = SetEliteTimes(m_uSelectDungeonID, true);
                    SetEnterAndMopUpButton( m_bIsShowMopUp );
	                StartCound(m_uSelectDungeonID, true);
                }
                else
                {
                    m_bIsShowMopUp = true;
                    SetEliteTimes(m_uSelectDungeonID, false);
                    SetEnterAndMopUpButton(true);
	                StartCound(m_uSelectDungeonID, false);
                }
                
            }
            else if (attribute.GetAttributeName() == "level")
            {
                BIsShowGesture();
            }
        }

        private void OnBuyTireClick(GameObject button)
        {
            // Silver and gold are read when the button is clicked, and the confirm callback uses
            // these saved values rather than rereading them.
            uint playerSilver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            uint playerGold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
            uint consumeSilver = uint.MaxValue;

            {
                NPCStoreTable table = Singleton<DataTableMgr>.Instance.GetDataTable<NPCStoreTable>(
                    DataTableName.NPC_STORE_TABLE);
                // The price depends on how many times tire was bought already, looked up in the
                // NPC store table.
                consumeSilver = table.GetBuyTireConsume(m_TireBuyTimes);
            }

            UIMgr.instance.DestroyUIGuard(GameClient.Transform.FindChild("UI").gameObject);        
            
            string buyTireTip = string.Format(m_StringTable.GetString(LocalStringIndex.TIRE_NOTICE),
                                              consumeSilver);

            UIMgr.instance.CallAlertWindow(buyTireTip, delegate
            {
                // The purchase needs silver plus gold to cover the price and the buy count to be
                // under the VIP limit. The request is sent and the count raised locally without
                // waiting for a reply, so the next price reads from the new count.
                if (playerSilver + playerGold >= consumeSilver)
                {
                    if (m_TireBuyTimes >= Singleton<VipMgr>.Instance.GetBuyTireLimit())
                    {
                        UIMgr.instance.CallAlertWindow(m_StringTable.GetString(
                            LocalStringIndex.TIRE_FAILED_MAX_COUNT));                       
                        return;
                    }

                    C2S_BuyTire_Request msg = new C2S_BuyTire_Request();
                    NetWorkMgr.NetWork.SendNetMessage<C2S_BuyTire_Request>(msg);
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.TIRE_BUY_SUCCESS));                 
                    m_TireBuyTimes++;
                }
                else
                {
                    UIMgr.instance.ShowToast(m_StringTable.GetString(
                        LocalStringIndex.TIRE_FAILED_NO_SILVER));
                }
            }, false);
        }

        #region 给新建的UI自动对准当前副本 start

        IEnumerator Start()
        {
            // Waits one frame so the layout set in Awake is in place before bounds and positions
            // are read below.
            yield return null;
            if (m_uCurrentTaskDungeonID != 0)
            {
                if (m_bWaitingHint == false)
                {
                    // Scrolls to and pulses the current dungeon and records the list position that
                    // TurnPage restores when returning to the task chapter; while DungeonHintWait
                    // is pending, the plain start position is used instead.
                    TaskDungeonHint(m_uCurrentTaskDungeonID, m_uCurrentTaskChapterID, true);

                    Transform kPanel_List = GetNodeInUniqueLeafNodeName("Panel_List/Object");
                    m_kListBeginPlace2 = kPanel_List.transform.position;
                }
                else
                {
                    m_kListBeginPlace2 = m_kListBeginPlace;
                }
            }

            SetAbleScroll();
        }

        private void SetAbleScroll()
        {
            Transform mbg = GetNodeInUniqueLeafNodeName("Panel_List/Object");
            // Scrolling is turned off with a zero custom movement when the content is shorter than
            // the panel view, and set to vertical otherwise.
            Bounds bd = NGUIMath.CalculateRelativeWidgetBounds(mbg.parent, mbg);
            UIPanel mp = mbg.parent.GetComponent<UIPanel>();
            Vector2 vl = mp.GetViewSize();
            bool b = bd.size.y >= vl.y;
            if (!b)
            {
                UIScrollView mb = mbg.parent.GetComponent<UIScrollView>();
                mb.movement = UIScrollView.Movement.Custom;
                mb.customMovement = Vector2.zero;
            }
            else
            {
                UIScrollView mb = mbg.parent.GetComponent<UIScrollView>();
                mb.movement = UIScrollView.Movement.Vertical;
            }
        }
        #endregion

        void OnDestroy()
        {                        
            // Undoes the screen-press and attribute subscriptions made in Awake and removes the
            // tooltip copy from OnShow; the attribute handler is removed only while a player still
            // exists.
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;

            Destroy(feintPanelTips);

            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
            }
        }
        #region UI动画控制函数 start
        /// <summary>
        /// 向左滑动副本主面板
        /// </summary>
        /// <param name="kButton"></param>
        void OnBeforeChapter(GameObject kButton)
        {
            this.TurnPage(-1);
        }

        /// <summary>
        /// 向右滑动副本主面板
        /// </summary>
        /// <param name="kButton"></param>
        void OnNextChapter(GameObject kButton)
        {
            this.TurnPage(1);
        }

        /// <summary>
        /// 翻页函数，负数向前翻正数，从向后翻
        /// </summary>
        /// <param name="count">移动的页数</param>
        void TurnPage(int count)
        {
            // Turns by count pages while no slide is running and the target stays within 1 and the
            // furthest chapter; out-of-range turns do nothing.
            int iChapterID = (int)m_uCurrentPageChapterID + count;
            
            if (m_bFliping)
            {
                return;
            }
            
            if (iChapterID < 1 || iChapterID > m_uMaxPageChapterID)
            {
                return;
            }

            Transform panelList = GetNodeInUniqueLeafNodeName("Panel_List");
            Transform panelObject = GetNodeInUniqueLeafNodeName(panelList, "Object");

            // The task chapter reopens at the list height stored by Start, other chapters at the
            // original height.
            if (iChapterID == (int)m_uCurrentTaskChapterID)
            {
                panelObject.position = new Vector3(panelObject.position.x,
                    m_kListBeginPlace2.y, panelObject.position.z);
            }
            else
            {
                panelObject.position = new Vector3(panelObject.position.x,
                        m_kListBeginPlace.y, panelObject.position.z);
            }
            // FlipToPage updates m_uCurrentPageChapterID at once, so the refresh calls below
            // already see the new page while the slide still animates.
            bool mResult = this.FlipToPage((uint)iChapterID);    //翻页
            if( mResult == false )
            { 
                return;
            }
            
            //设置新的相关UI显示
            RefreshPageButton();            
            RefreshPageDisplay(m_uCurrentPageChapterID);
            RefreshScrollBar(m_uCurrentPageChapterID);

            GlobalTable datatable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            Dictionary<uint, List<uint>> chapterToDungeons = datatable.p_kChapterDungeonIDTable;
            List<uint> list = chapterToDungeons[(uint)iChapterID];
            
            //设置新的响应关闭目标
            uint dungID = m_uCurrentTaskDungeonID;
            // On the task chapter the current dungeon is selected; on any other chapter its first
            // dungeon is. The ID goes through GetEasyDungeonID and each button is matched directly
            // or via its pair, so either member of a pair finds the button.
            if (iChapterID != m_uCurrentTaskChapterID)
            {//选择第一个副本
                dungID = list[0];
            }
            dungID = GetEasyDungeonID(dungID);
            bool bIsHint = false;
            foreach (uint by in list)
            {
                string recorddir = string.Format("Panel_LieBiao{0:D}/Button{1:D}", iChapterID, by);
                Transform mbg = GetNodeInUniqueLeafNodeName(recorddir);

                if (mbg != null)
                {
                    UIToggle myToggle = mbg.GetComponent<UIToggle>();
                    if( dungID == by || dungID == GetEasyDungeonID(by))
                    {
                        bIsHint = mbg.localPosition.y < -260;
                        myToggle.value = true;
                        OnOpenDungeonPanel(mbg.gameObject);
                    }
                    else
                    {
                        myToggle.value = false;
                    }
                }
            }
            // The chapter's star total sets the chest state. This assumes the chapter is in the
            // table, because a missing one returns null.
            int[] icurCount = RefreshDungeonEvaluate();
            SetFullStarButtonState(icurCount[0], icurCount[1]);

            SetAbleScroll();
        }

        /// <summary>
        /// 增量式的滚动翻页场景
        /// </summary>
        /// <param name="uPageChapterID">要滚动到的页场景</param>
        /// <returns></returns>
        bool FlipToPage(uint uPageChapterID)
        {
            // Returns false without moving while a slide runs or the page is out of range;
            // TurnPage then skips its refresh.
            if (m_bFliping)
            {
                return false;
            }
            
            if ((int)uPageChapterID < 1 || uPageChapterID > m_uMaxPageChapterID)
            {
                return false;
            }
            
            Transform objSelect = GetNodeInUniqueLeafNodeName("Panel_List/Object");
            m_kFlipNode = objSelect;

            Vector3 kFlipTempTargetPlace = objSelect.transform.localPosition;
            // The uint difference is cast to int, so going back gives a negative step. From page 3
            // to 1 the difference wraps to 4294967294 and casts to -2, moving the list 2 page
            // widths right. With a width of 960, page 2 to 4 moves x by -1920.
            int Minus = (int)(uPageChapterID - m_uCurrentPageChapterID);
            kFlipTempTargetPlace.x -= (m_fOnePageOffset * Minus);

            m_bFliping = true;
            m_kFlipBeginPlace = objSelect.transform.localPosition;
            m_kFlipTargetPlace = kFlipTempTargetPlace;
            m_fFlipBeginTime = Time.time;
            m_uCurrentPageChapterID = uPageChapterID;
            return true;
        }

        /// <summary>
        /// 滚动页面处理函数
        /// </summary>
        void Update()
        {
            //滚动页面
            if (m_bFliping)
            {
                // Progress is elapsed time over 0.2 s, so 0.1 s in sits halfway between start and
                // target; from 1.0 on, the node snaps to the target and the slide ends.
                float percent = (Time.time - m_fFlipBeginTime) / FLIP_TIME_LENGTH;                
                if (percent >= 1.0f)
                {
                    m_bFliping = false;
                    m_kFlipNode.transform.localPosition = m_kFlipTargetPlace;
                }
                else
                {
                    m_kFlipNode.transform.localPosition = Vector3.Lerp(m_kFlipBeginPlace, m_kFlipTargetPlace, percent);
                }
            }
        }
        #endregion

        /// <summary>
        /// 刷新副本评价
        /// </summary>
        /// <returns></returns>
        int[] RefreshDungeonEvaluate()
        {
            // Returns null if the current page chapter is not in the table. Otherwise returns the
            // current stars and the possible stars, and writes them as "current/total" on
            // Label_ShuLiang.
            GlobalTable datatable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            Dictionary<uint, List<uint>> chapterToDungeons = datatable.p_kChapterDungeonIDTable;
            if( chapterToDungeons.ContainsKey( m_uCurrentPageChapterID ) == false )
            {
                return null;
            }
            List<uint> list = chapterToDungeons[ m_uCurrentPageChapterID ];
            int allCount = 0;       //副本可评估的满星数
            int iCurOpenCount = 0;  //玩家副本可评估的满星数
            foreach (uint byId in list)
            {
                WorldValue worldvalue = datatable.GetWorldValue(byId);
                // Every non-elite dungeon adds 3 possible stars. NORMAL adds its own stars, EASY
                // adds the higher of its own and its pair's, and ELITE adds nothing. Two NORMAL at
                // 3 and 1, one EASY at 2 with pair at 3, and one ELITE give 7/9.
                if (worldvalue.m_eDungeonLevelType != DungeonLevelType.ELITE)   //精英副本不统计
                {
                    allCount = allCount + 3;
                }
                if (worldvalue.m_eDungeonLevelType == DungeonLevelType.NORMAL)
                {
                    if (m_kDungeonEvaluateTable.ContainsKey((int)byId))
                    {
                        int value = m_kDungeonEvaluateTable[(int)byId];
                        iCurOpenCount += value;
                    }
                }
                else if (worldvalue.m_eDungeonLevelType == DungeonLevelType.EASY)
                {
                    int iCurLevel = 0;
                    if (m_kDungeonEvaluateTable.ContainsKey((int)byId))
                    {
                        iCurLevel = m_kDungeonEvaluateTable[(int)byId];
                    }

                    if (m_kDungeonEvaluateTable.ContainsKey((int)worldvalue.m_uRelateDungeonID))
                    {
                        int iNextLevel = m_kDungeonEvaluateTable[(int)worldvalue.m_uRelateDungeonID];
                        if (iNextLevel > iCurLevel)
                        {
                            iCurLevel = iNextLevel;
                        }
                    }
                    iCurOpenCount += iCurLevel;
                }
            }
            Transform mbg = GetNodeInUniqueLeafNodeName("Label_ShuLiang");
            UILabel mLabel = mbg.GetComponent<UILabel>();
            mLabel.text = string.Format("{0:D}/{1:D}", iCurOpenCount, allCount);
            int[] icurCount = new int[2];
            icurCount[0] = iCurOpenCount;
            icurCount[1] = allCount;
            return icurCount;
        }

        /// <summary>
        /// 刷新页标签信息
        /// </summary>
        void RefreshPageButton()
        {
            // The title comes from the string key "STR_CHAPTER_NAME_" plus the page number. The
            // left arrow hides on page 1 or below and the right arrow hides at the furthest
            // chapter.
            String chapterName = m_StringTable.GetString("STR_CHAPTER_NAME_" + m_uCurrentPageChapterID);
            
            {
                Transform kObj = GetNodeInUniqueLeafNodeName("Label_Zhangjie");
                kObj.GetComponent<UILabel>().text = chapterName;
            }


            {
                if( m_uCurrentPageChapterID <= 1 )
                {
                    Transform kObj = GetNodeInUniqueLeafNodeName("Image Button_Zuo");
                    kObj.gameObject.SetActive(false);
                }
                else
                {
                    Transform kObj = GetNodeInUniqueLeafNodeName("Image Button_Zuo");
                    kObj.gameObject.SetActive(true);
                }

            }

            {
                if (m_uCurrentPageChapterID >= m_uMaxPageChapterID)
                {
                    Transform kObj = GetNodeInUniqueLeafNodeName("Image Button_You");
                    kObj.gameObject.SetActive(false);
                }
                else
                {
                    Transform kObj = GetNodeInUniqueLeafNodeName("Image Button_You");
                    kObj.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 在指定的章节显示ID 这里只刷新从当前章节开始，到MAX章节数记录的副本，
        /// 之后的章节由FlipToPage函数处理。
        /// </summary>
        /// <param name="currentChapterID"></param>
        void RefreshPageDisplay(uint currentChapterID)
        {
            // Only the chapter panel and dot whose name suffix equals the page number's text stay
            // active; every other panel is hidden and every other dot switched off.
            if (currentChapterID < 1 || currentChapterID > m_uMaxPageChapterID)
            {
                return;
            }
            
            Transform parent = GetNodeInUniqueLeafNodeName("Panel_List/Object");

            List<Transform> namelist = GetNodeNameIncludeString(parent, "Panel_LieBiao");
            foreach (Transform trans in namelist)
            {
                if ((trans.name.Substring("Panel_LieBiao".Length)) == currentChapterID.ToString())
                {
                    trans.gameObject.SetActive(true);
                }
                else
                {
                    trans.gameObject.SetActive(false);
                }
            }

            parent = GetNodeInUniqueLeafNodeName("Panel_BanTouMing");//新建的分页上部相应控制
            List<Transform> namelist2 = GetNodeNameIncludeString(parent, "Toggle_Dou");
            foreach (Transform trans in namelist2)
            {
                UIToggle mytoggle = trans.GetComponent<UIToggle>();

                if ((trans.name.Substring("Toggle_Dou".Length)) == currentChapterID.ToString())
                {
                    mytoggle.value = true;
                }
                else
                {
                    mytoggle.value = false;
                }
            }
        }

        void RefreshScrollBar( uint selectedChapterID )
        {
            if( selectedChapterID < 1 || selectedChapterID > m_uMaxPageChapterID )
            {
                return;
            }
        }

        /// <summary>
        /// 提示副本
        /// </summary>
        /// <param name="uDungeonID"></param>
        /// <param name="isHint">是否开启提示</param>
        private void TaskDungeonHint(uint uDungeonID, uint chapterID, bool isHint)
        {
            // Works on the paired ID; a result of 0 stops. When no button has that name, the
            // lookup maps the ID back through GetEasyDungeonID and tries again.
            uDungeonID = GetEasyDungeonID(uDungeonID);


            if (uDungeonID <= 0)
            {
                return;
            }

            Transform kButton = GetNodeInUniqueLeafNodeName("Button"+uDungeonID);

            if (kButton == null)
            {
                kButton = GetNodeInUniqueLeafNodeName("Button" + GetEasyDungeonID( uDungeonID ) );
            }

            if (kButton == null)
            {
                return;
            }

            // If the button lies below -2.55 times its bounds' half-height, the list is raised so
            // the button sits on that line; otherwise the list goes back to its start height. With
            // half-height 0.1 and the button at -0.4, the list rises by 0.145.
            Bounds bbox = NGUIMath.CalculateAbsoluteWidgetBounds(kButton);
            
            //只提示当前章节的
            if (isHint)
            {
                //将所选列表滚动到任务副本处
                if (kButton.position.y < -2.55f * bbox.extents.y)
                {
                    Transform kPanelObject = GetNodeInUniqueLeafNodeName("Panel_List/Object");
                    kPanelObject.position = new Vector3(kPanelObject.position.x,
                    kPanelObject.position.y + (-2.55f * bbox.extents.y - kButton.position.y), kPanelObject.position.z);
                }
                else
                {
                    Transform kPanelObject = GetNodeInUniqueLeafNodeName("Panel_List/Object");
                    kPanelObject.position = new Vector3(kPanelObject.position.x,
                        m_kListBeginPlace.y, kPanelObject.position.z);
                }

                TaskSystem tasks = GameClient.Instance.SelfPlayer.Data.TaskSystem;
                Task curTask = tasks.GetCurrentTask();
                
                //如果有任务状态，有合成契约状态
                if (curTask != null || this.m_bIsHeCheng == true)
                {
                    AddTween(kButton.gameObject);
                    kButton.gameObject.transform.FindChild("Sprite").gameObject.SetActive(true);
                }
            }
            else
            {
                if( kButton.gameObject.GetComponent< TweenScale >() != null ) 
                {   
                    kButton.gameObject.GetComponent<TweenScale>().enabled = false;
                }
                
                kButton.gameObject.transform.FindChild("Sprite").gameObject.SetActive(false);
                kButton.localScale = Vector3.one;
            }
        }
        
        private void AddTween(GameObject go)
        {
            // Each call adds a new TweenScale that pulses between full size and 90% every 0.75 s.
            TweenScale scale = go.AddComponent<TweenScale>();
            scale.from = new Vector3(1f, 1f, 1f);
            scale.to = new Vector3(0.9f, 0.9f, 0.9f);
            scale.style = UITweener.Style.PingPong;
            scale.duration = 0.75f;
            scale.enabled = true;
        }

        /// <summary>
        /// 模拟点击选择副本
        /// </summary>
        /// <param name="uDungeonID"></param>
        private void SelectDungeon(uint uDungeonID, uint chapterID)
        {
            // Uses the same paired-ID lookup as TaskDungeonHint, then switches the found button on
            // and opens its details as if it were clicked.
            uDungeonID = GetEasyDungeonID(uDungeonID);
            
            if (uDungeonID <= 0)
            {
                return;
            }
            
            Transform kButton = GetNodeInUniqueLeafNodeName("Button" + uDungeonID);
            if (kButton == null)
            {
                kButton = GetNodeInUniqueLeafNodeName("Button" + GetEasyDungeonID( uDungeonID ) );
            }

            if (kButton == null)
            {
                return;
            }
            UIToggle mtoggle = kButton.GetComponent<UIToggle>();
            mtoggle.value = true;
            OnOpenDungeonPanel(kButton.gameObject);     //模拟点击选中此按钮
        }

        /// <summary>
        /// 整合TaskDungeonHint
        /// </summary>
        /// <param name="uDungeonID"></param>
        public void DungeonHint(uint uDungeonID)
        {
            // Makes uDungeonID the current dungeon, turns to its chapter if needed and flags the
            // pulse to show without a task. The hint and selection run over the next frames via
            // DungeonHintWait; isHint is true for any nonzero ID, since the ID was just stored as
            // current.
            m_bIsHeCheng = true;
            m_uCurrentTaskDungeonID = uDungeonID;
            GlobalTable datatable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            uint chapterID = datatable.GetChapterID(uDungeonID);
            m_uCurrentTaskChapterID = chapterID;
            if (chapterID != m_uCurrentPageChapterID)
            {
                TurnPage((int)(chapterID - m_uCurrentPageChapterID));
            }
            bool isHint = false;
            if (uDungeonID != 0 && uDungeonID == m_uCurrentTaskDungeonID)
            {
                isHint = true;
            }

            StartCoroutine(DungeonHintWait(uDungeonID,chapterID,isHint));
        }

        private IEnumerator DungeonHintWait(uint id, uint cha, bool flag)
        {
            // The flag keeps Start from running its own hint meanwhile. The hint runs one frame
            // later, and the selection after one more yield.
            m_bWaitingHint = true;
            yield return null;
            
            TaskDungeonHint(id, cha, flag);
            yield return 1;
            
            SelectDungeon(id, cha);
            m_bWaitingHint = false;
        }

        /// <summary>
        /// 关闭本UI
        /// </summary>
        /// <param name="kButton"></param>
        void OnExit(GameObject kButton)
        {
            // Ignored until SetReadyToClose has run.
            if (m_bReadyToClose == false)
            { 
                return; 
            }
            
            UIMgr.instance.CloseUi<UISelectDungeonPanel>();
            InputMgr.Instance.Enable();    //恢复地图消息处理

            // If a mop-up gave a drawing item that is still in the backpack and the player holds
            // none of the item it builds, the get-item window opens for that drawing as the panel
            // closes.
            if (m_kItemDrawing != null)
            {
                KitBagPage bag = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)KitBagPageType.KITBAG_PAGE_BACKBAG);
                List<Item> inList;
                inList = bag.GetPageItems();

                for (int i = 0; i < inList.Count; ++i)
                {
                    Item kitem = inList[i];
                    if (kitem.ID == m_kItemDrawing.ID)
                    {
                        BuildEquipmentTable beBuildEquipDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<BuildEquipmentTable>(DataTableName.BUILD_EQUIPMENT_TABLE);
                        uint buildItemId = beBuildEquipDataTable.GetBuildEquipID(m_kItemDrawing.ID);
                        Item item = Singleton<ItemFactory>.Instance.CreateItem(buildItemId);
                        uint bagPageId = item.GetAttribute("itempgid").AttributeValue.AsUInt();
                        uint hasItemCount = bag.GetItemCountByItemId(buildItemId);
                        if (hasItemCount <= 0)
                        {
                            UIMgr.instance.CreateAndSendMessage<UIGetItemWindow,Item>("ShowGetItem", m_kItemDrawing);
                        }
                    }
                }
            }
        }
        #region 开始对话的UI响应函数
        void OnClickEnterDungeonButton(GameObject kButton)
        {

            Transform kItemParentToggle = GetNodeInUniqueLeafNodeName("Panel_Di/Toggle_JingYing");
            UIToggle itemToggle = kItemParentToggle.GetComponent<UIToggle>();
            GlobalTable kGlobalTable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            uint DungeonID = m_uSelectDungeonID;
            // With the elite toggle on and a NORMAL or EASY dungeon selected, the paired dungeon
            // is entered instead.
            if (itemToggle.value == true)
            {
                WorldValue kWorldValue = kGlobalTable.GetWorldValue(DungeonID);
                if (kWorldValue.m_eDungeonLevelType == DungeonLevelType.NORMAL || kWorldValue.m_eDungeonLevelType ==  DungeonLevelType.EASY)
                {
                    DungeonID = GetEasyDungeonID(DungeonID);
                }
            }

            // During this panel's novice guide step, the step is finished and the tire check is
            // skipped; otherwise tire must reach the dungeon's m_uConsumeTire, or a toast shows
            // and nothing is sent.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
            else
            {
                int iTire = GameClient.Instance.SelfPlayer.Data.GetAttribute("tire").AttributeValue.AsInt();
                int iConsumeTire = (int)kGlobalTable.GetWorldValue(DungeonID).m_uConsumeTire;
                
                if (iTire < iConsumeTire){
                    UIMgr.instance.ShowToast(m_StringTable.GetString(LocalStringIndex.TIRE_NOT_ENOUGH));
                    StartCoroutine( SetUIToastPanelDepth( 0.1f ));
                    return;
                }
            }

            GameClient.Instance.RequestEnterDungeon(DungeonID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
        }
      
        /// <summary>
        ///  关闭难度选择面板的响应
        ///  该响应函数的可能触发条件
        ///  1.点击右上角关闭按钮
        ///  2.除了正在打开的难度选择面板，点击任意个副本选择按钮
        /// </summary>
        /// <param name="kButton"></param>
        void OnCloseDungeonPanelButton(GameObject kButton)
        {
            // Each call handles the first case that applies: an open item tooltip is hidden and
            // the three Toggle_JL toggles reset; an open full-star tip blocks everything; a click
            // on Panel_XiangXi itself is ignored. Otherwise Panel_Di3 hides, and an open detail
            // panel closes and the task dungeon is hinted again.
            Transform mcbg = GetNodeInUniqueLeafNodeName("Panel_XiangXi");

            Transform mbg = mcbg.Find("Panel_Tips");
            if (mbg.gameObject.activeInHierarchy)
            {
                mbg.gameObject.SetActive(false);
                for (int iIndex = 1; iIndex <= 3; ++iIndex)              //星级面板初始化处理
                {
                    mcbg.Find("Toggle_JL" + iIndex).GetComponent<UIToggle>().value = false;
                }
                return;
            }
            Transform mbgss = GetNodeInUniqueLeafNodeName("Panel_ManXingTips");
            if( mbgss.gameObject.activeInHierarchy )
            {
                return;
            }
            if(kButton.name == "Panel_XiangXi")
            {
                return;
            }
            Transform mbgs = GetNodeInUniqueLeafNodeName("Panel_Di3");          //难度选择关闭后，体力界面图片跟随关闭属于业务上的处理    
            mbgs.gameObject.SetActive(false);

            //主面板打开后，亮度还原
            if (mcbg.gameObject.activeInHierarchy)
            {
                mcbg.gameObject.SetActive(false);           
                TaskDungeonHint(m_uCurrentTaskDungeonID, m_uCurrentTaskChapterID, true);
                return;
            }
        }
        #endregion

        #region 难度选择panel

        /// <summary>
        /// 当点击副本列表中的按钮后，需要向表格请求数据
        /// </summary>
        /// <param name="kButton">被点击的副本按钮，关卡ID由其资源名获得</param>
        void OnOpenDungeonPanel(GameObject kButton)
        {
            //获得按钮的名字(这里返回的时按钮的名字，所以需要进行一部分(为"Button")去除而得到具体业务处理中的关卡ID)
            string strButtonName = kButton.name.Substring("Button".Length);
            // The ID comes from the button name after "Button", so "Button10305" selects dungeon
            // 10305; a name whose suffix is not a number makes uint.Parse throw.
            uint uDungeonID = uint.Parse(strButtonName);

            m_uSelectDungeonID = uDungeonID;
            Transform kTransform = GetNodeInUniqueLeafNodeName(kButton.transform, "Background");
            UISprite kSprite = kTransform.GetComponent<UISprite>();
            String strBackgroundName = kSprite.spriteName;

            GlobalTable kGlobalTable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            WorldValue _WorldValues = kGlobalTable.GetWorldValue(uDungeonID);

            // The panel first shows the normal difficulty: normal rewards, normal toggle on and
            // elite toggle off and hidden; the elite part below can then change this.
            SetDungeonAward(false);

            #region 修改副本选择面板的信息
            {
                Transform kItemParentNode = GetNodeInUniqueLeafNodeName("Sprite_DiBan_XianShi/Label_FuBenMing");

                UILabel kLabel = kItemParentNode.GetComponent<UILabel>();

                kLabel.text = _WorldValues.m_sName;

                kItemParentNode = GetNodeInUniqueLeafNodeName("Label_FuBenMiaoShu");
               
                kLabel = kItemParentNode.GetComponent<UILabel>();
                kLabel.text = _WorldValues.m_sDescribe;


                // Over-term types other than these three leave Label_TiaoZhanFuBei with its
                // earlier text.
                if (_WorldValues.m_eDungeonOverTerm == DungeonOverTerm.KILL_MONSTER_AREA)
                {
                    kItemParentNode = GetNodeInUniqueLeafNodeName("Label_TiaoZhanFuBei");
                    kLabel = kItemParentNode.GetComponent<UILabel>();
                    kLabel.text = ("通关副本");
                }
                else if (_WorldValues.m_eDungeonOverTerm == DungeonOverTerm.ELIMINATE_ENEMY_SIZE)
                {
                    kItemParentNode = GetNodeInUniqueLeafNodeName("Label_TiaoZhanFuBei");
                    kLabel = kItemParentNode.GetComponent<UILabel>();
                    kLabel.text = ("挑战副本");
                }
                else if (_WorldValues.m_eDungeonOverTerm == DungeonOverTerm.IN_TIME)
                {
                    kItemParentNode = GetNodeInUniqueLeafNodeName("Label_TiaoZhanFuBei");
                    kLabel = kItemParentNode.GetComponent<UILabel>();
                    kLabel.text = ("限时副本");
                }

                kItemParentNode = GetNodeInUniqueLeafNodeName("Toggle_PuTong");

                if( kItemParentNode.gameObject.GetComponent< PlaySoundEffect >() == null )
                {
                    kItemParentNode.gameObject.AddComponent< PlaySoundEffect >();
                }

                UIEventListener.Get(kItemParentNode.gameObject).onClick = this.OnClickLevelSelectToggle;
                kItemParentNode.GetComponent<UIToggle>().value = true;
                kItemParentNode.gameObject.SetActive(true);

                kItemParentNode = GetNodeInUniqueLeafNodeName("Toggle_JingYing");

                if( kItemParentNode.gameObject.GetComponent< PlaySoundEffect >() == null )
                {
                    kItemParentNode.gameObject.AddComponent< PlaySoundEffect >();
                }

                UIEventListener.Get(kItemParentNode.gameObject).onClick = this.OnClickLevelSelectToggle;               
                kItemParentNode.GetComponent<UIToggle>().value = false;
                kItemParentNode.gameObject.SetActive(false);

                kItemParentNode = GetNodeInUniqueLeafNodeName("Label_Zhanlizhi");
                kLabel = kItemParentNode.GetComponent<UILabel>();
                kLabel.text = _WorldValues.m_sPower;

                StartCound(uDungeonID, false);
            
                #region 处理精英副本的显示信息
                // An EASY dungeon with any star record shows the elite toggle. When its pair is
                // the current task dungeon, the panel opens in elite mode with the task dungeon's
                // name, elite rewards and the elite toggle on.
                if(_WorldValues.m_eDungeonLevelType == DungeonLevelType.EASY)
                {
                    if( m_kDungeonEvaluateTable.ContainsKey( ( int )uDungeonID ) )
                    {
                        int iEvaluate = m_kDungeonEvaluateTable[(int)uDungeonID];
                        if (iEvaluate >= 0)
                        {
                            Transform toggleJingYing = GetNodeInUniqueLeafNodeName("Toggle_PuTong");
                            kItemParentNode = GetNodeInUniqueLeafNodeName("Toggle_JingYing");
                            kItemParentNode.gameObject.SetActive(true);

                            if (GetEasyDungeonID(uDungeonID) == m_uCurrentTaskDungeonID)
                            {
                                Transform kLabelParent = GetNodeInUniqueLeafNodeName("Label_Zhanlizhi");
                                kLabel = kLabelParent.GetComponent<UILabel>();
                                kLabel.text = _WorldValues.m_sPower;
                                _WorldValues = kGlobalTable.GetWorldValue(m_uCurrentTaskDungeonID);

                                Transform kLabelParent2 = GetNodeInUniqueLeafNodeName("Label_FuBenMing");
                                kLabel = kLabelParent2.GetComponent<UILabel>();
                                kLabel.text = _WorldValues.m_sName;
                                SetDungeonAward(true);

                                toggleJingYing.GetComponent<UIToggle>().value = false;
                                kItemParentNode.GetComponent<UIToggle>().value = true;
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion
        }

        private void StartCound( uint uDungeonID, bool bIsJingYing = false )
        {
            int iOpenedButtonCount = 0;


            uint uByID = 0;
            
            // In elite mode the stars and mop-up target come from the paired dungeon; the chapter
            // panel and button are still found from uDungeonID.
            uint uButtonID = bIsJingYing ? GetEasyDungeonID(uDungeonID) : uDungeonID;

            // The chapter number is the third decimal digit of the ID, so 10305 looks in
            // Panel_LieBiao3 for Button10305; an ID with fewer than three digits makes Substring
            // throw.
            uByID = uint.Parse(uDungeonID.ToString().Substring(2, 1));

            string strNodeName = string.Format("Panel_LieBiao{0:D}" , uByID );

            Transform kPanelDir = GetNodeInUniqueLeafNodeName( strNodeName );

            Transform kSelectedButton = kPanelDir.FindChild("Button" + uDungeonID);
            
            if (m_kDungeonEvaluateTable.ContainsKey((int)uButtonID))
            {
                iOpenedButtonCount = m_kDungeonEvaluateTable[(int)uButtonID];
            }

            // Unlike Awake, empty stars are reset here too, so a button always shows exactly its
            // current count.
            for (int iStarNumIndex = 1; iStarNumIndex <= 3; ++iStarNumIndex)
            {
                string strEvaluateElement = string.Format("Sprite_Kong{0:D}", iStarNumIndex);

                Transform nodeTranform = GetNodeInUniqueLeafNodeName(kSelectedButton, strEvaluateElement);

                if (iOpenedButtonCount >= iStarNumIndex)
                {//显示评价星级
                    nodeTranform.GetComponent<UISprite>().spriteName = "zw_xs_xingxingshiti";
                }
                else
                {
                    nodeTranform.GetComponent<UISprite>().spriteName = "zw_xs_xingxingkong";
                }
            }

            //处理三星通过能否扫荡的修改按钮
            if (iOpenedButtonCount >= 3 && m_bIsShowMopUp == true)
            {
                m_kMopUp.name = uButtonID.ToString();
                m_kBoxCollider.enabled = true;
                m_kBackGround.spriteName = "zw_cz_bsanniu";
            }
            else
            {
                m_kMopUp.name = "MopUp";
                m_kBoxCollider.enabled = false;
                m_kBackGround.spriteName = "zw_cz_bsanniuhui";
            }
        }

        private void SetEnterAndMopUpButton( bool bIsShow )
        {
            // Mop-up and enter buttons are enabled or greyed together, sharing the same collider
            // state and background sprite.
            m_kBoxCollider.enabled = bIsShow;
            string strSpriteName = bIsShow ? "zw_cz_bsanniu" : "zw_cz_bsanniuhui";
            m_kBackGround.spriteName = strSpriteName;

            Transform kTransform = GetNodeInUniqueLeafNodeName("Image Button_JinRu");

            kTransform.GetComponent<BoxCollider>().enabled = bIsShow;

            kTransform.FindChild("Background").GetComponent<UISprite>().spriteName = strSpriteName;
        }
     
        private void OnMopUpClicked( GameObject go )
        {
            int iTire = GameClient.Instance.SelfPlayer.Data.GetAttribute("tire").AttributeValue.AsInt();

            // A fixed tire threshold of 10 is checked here, independent of m_uTireCost.
            if (iTire < 10)
            {
                UIMgr.instance.ShowToast(m_StringTable.GetString("TIRE_NOT_MOPUP"));
                StartCoroutine(SetUIToastPanelDepth(0.1f));
                return;
            }

            if (go.name != "MopUp")
            {
                // The dungeon ID is the button name that StartCound set. The next gain notice is
                // suppressed, the sweep request sent, and a won event fired right away; the kill
                // event with the dungeon's monster IDs fires from the scene-info callback.
                uint uDungeonId = uint.Parse(go.name);
                //地图中的奖励都屏蔽
                GameClient.Instance.SelfPlayer.IGainNoticeHelper.NextNoNotice = true;
                C2S_DungeonSweep_Request msg = new C2S_DungeonSweep_Request();
                msg.uDungeonId = uDungeonId;
                NetWorkMgr.NetWork.SendNetMessage<C2S_DungeonSweep_Request>(msg);
                SceneTable kSceneTable = Singleton<DataTableMgr>.Instance.GetDataTable<SceneTable>(
                    DataTableName.SCENE_TABLE);
                kSceneTable.LoadDungeonSceneInfo(uDungeonId, delegate
                {
                    List<uint> killMonsterIDs = kSceneTable.GetDungeonAllMonsterIDs(uDungeonId);
                    LogicEvent evt = new LogicEvent();
                    evt.Type = LogicEventType.MopupDungeon;
                    evt.PushArg(killMonsterIDs);
                    Singleton<LogicEventSystem>.Instance.FireLogicEvent(evt);
                });
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.DungoneWon, (int)uDungeonId, 0);
            }            
        }

        private void ReSetMopUpItemPos()
        {
            // Hides all four slots and puts them back at their positions saved in Awake.
            for (int iIndex = 0; iIndex < m_kMopUpItem.Length; iIndex ++ )
            {
                m_kMopUpItem[iIndex].SetActive(false);
                m_kMopUpItem[iIndex].transform.localPosition = m_kMopUpItemPos[iIndex];
            }
        }

        public void MopUpFeedBack( object[] kObject )
        {
            UIMgr.instance.ShowToast(m_StringTable.GetString("MOPUP_SUCCEED"));

            SoundManager.instance.PlaySoundEffect("FuBenSaoDang");

            // Elements 0 to 2 fill three labels as text and element 3 must be the list of item
            // infos; the layout supports at most four items, one per slot.
            List<vallerel.ItemInfo> itemInfos = (List<vallerel.ItemInfo>)kObject[3];

            m_kMopUpPanel.FindChild("Label_Jingyan").GetComponent< UILabel >().text = kObject[0].ToString();
            m_kMopUpPanel.FindChild("Label_Jinbi").GetComponent<UILabel>().text = kObject[1].ToString();
            m_kMopUpPanel.FindChild("Label_Xiuwei").GetComponent<UILabel>().text = kObject[2].ToString();

            ReSetMopUpItemPos();

            // One item is centered at x 0; two use the saved positions of slots 2 and 3; three are
            // placed at -145, 0 and 145 on slot 1's height; four keep the saved positions.
            if (itemInfos.Count == 1)
            {
                m_kMopUpItem[0].transform.localPosition = new Vector3(0, m_kMopUpItem[0].transform.localPosition.y, 0);
            }
            else if (itemInfos.Count == 2)
            {
                for (int iCount = 0; iCount < itemInfos.Count; ++iCount)
                {
                    m_kMopUpItem[iCount].transform.localPosition = m_kMopUpItemPos[iCount + 1];
                }
            }
            else if (itemInfos.Count == 3)
            {
                m_kMopUpItem[0].transform.localPosition = new Vector3(-145, m_kMopUpItem[0].transform.localPosition.y, 0);
                m_kMopUpItem[1].transform.localPosition = new Vector3(0, m_kMopUpItem[0].transform.localPosition.y, 0);
                m_kMopUpItem[2].transform.localPosition = new Vector3(145, m_kMopUpItem[0].transform.localPosition.y, 0);
            }
	
            for (int iIndex = 0; iIndex < itemInfos.Count; ++iIndex)
            {
                UISprite mBackgroundSprite = m_kMopUpItem[iIndex].GetComponent<UISprite>();
                UISprite mSprite = m_kMopUpItem[iIndex].transform.FindChild("Sprite").GetComponent<UISprite>();

                Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(itemInfos[iIndex].ID);

                ItemSort _ItemSort = ( ItemSort )item.GetAttribute( "itemtype" ).AttributeValue.AsInt();
                // The last drawing-type item here is kept in m_kItemDrawing for the check OnExit
                // makes.
                if( _ItemSort == ItemSort.ITEM_DRAWING )
                {
                    m_kItemDrawing = item;
                }

                m_kMopUpItem[iIndex].transform.FindChild("Label").GetComponent<UILabel>().text = itemInfos[iIndex].Count.ToString();
                
                Singleton< UIAuxiliaryFunction >.Instance.SetItemIconAndQualityBox( mSprite , mBackgroundSprite , item );

            }
            
            m_kMopUpPanel.gameObject.SetActive(true);
        }


        private void SetMonsterSprite(Transform panel_XiangXi, uint uDungeonID)
        {
            // Swaps the detail panel's monster texture for a 152 by 106 sprite that copies the
            // atlas and sprite of the button's Sprite_Guai; when the button is not found by ID,
            // its pair's name is tried.
            Transform mbg = GetNodeInUniqueLeafNodeName(panel_XiangXi, "Sprite_FuBenKuang/GameObject/Sprite_Guai");
            mbg.localPosition = new Vector3(100, 0, 0);

            //此NGUI控件的贴图需要在eidttor中来设置
            Transform kSelectedButton = GetNodeInUniqueLeafNodeName("Button" + uDungeonID);

            if (kSelectedButton == null)
            {
                kSelectedButton = GetNodeInUniqueLeafNodeName("Button" + GetEasyDungeonID(uDungeonID));
            }

            UITexture ut = mbg.GetComponent<UITexture>();

            Destroy(ut);

            UISprite us = GetNodeInUniqueLeafNodeName(kSelectedButton, "Sprite_Guai").GetComponent<UISprite>();

            UISprite spt = mbg.gameObject.GetComponent<UISprite>();
            if (spt == null)
            {
                spt = mbg.gameObject.AddComponent<UISprite>();
            }
            spt.depth = 2;          //必须重新设置一下Sprite的深度，以防止越界
            spt.width = 152;
            spt.height = 106;
            spt.atlas = us.atlas;
            spt.spriteName = us.spriteName;
        }

        /// <summary>
        /// 设置被选中按钮身后的矩形阴影
        /// </summary>
        /// <param name="button"></param>
        void SetLucencyBackground(Transform button)
        {
            // Only one shadow exists because the lookup is by name: the first call creates it
            // under the button's parent, sized to the button background, and later calls just move
            // it to the button.
            Transform lucencytranform = GetNodeInUniqueLeafNodeName("LucencyBackground");
            if (lucencytranform == null)
            {
                GameObject lucencyBackground = NGUITools.AddChild(button.parent.gameObject);
                lucencyBackground.name = "LucencyBackground";
                UIWidget uiwig = lucencyBackground.GetComponent<UIWidget>();
                if (uiwig == null)
                {
                    uiwig = lucencyBackground.AddComponent<UIWidget>();
                    uiwig.width = button.Find("Background").GetComponent<UISprite>().width;
                    uiwig.height = button.Find("Background").GetComponent<UISprite>().height;
                }
                lucencytranform = lucencyBackground.transform;
            }
            lucencytranform.localPosition = button.localPosition;
        }

        /// <summary>
        /// 根据当前选择副本的难度设置次数
        /// 仅限精英模式下的处理
        /// </summary>
        /// <param name="uSelectedDungeonID"></param>
        private bool SetEliteTimes(uint uSelectedDungeonID, bool bIsElite)
        {
            UILabel kLable = transform.FindChild("Camera/Anchor/Panel_Di/Sprite_DiBan_XianShi/Label_Tiaozhan").GetComponent< UILabel >();

            // Elite mode shows the remaining challenges of the paired dungeon out of 3 and returns
            // whether any are left. No record, an empty record or a dungeon absent from it means
            // 3/3; a count of 1 shows 2/3; 3 or more shows 0/3 in red and returns false.
            if (bIsElite)
            {
                if (GameClient.Instance.SelfPlayer.Data.GetAttribute("elitedungeonrecord") == null)
                {
                    kLable.text = "挑战次数：3/3";
                    kLable.color = Color.green;
                    return true;
                }

                m_kEliteTime.Clear();
                var records = GameClient.Instance.SelfPlayer.Data.GetAttribute("elitedungeonrecord").AttributeValue.AsString();
                if (records == string.Empty)
                {
                    kLable.text = "挑战次数：3/3";
                    kLable.color = Color.green;
                }
                else
                {
                    m_kEliteTime = ValueParser.ConvertStringToIntTable(records);

                    uint uButtonID = bIsElite ? GetEasyDungeonID(uSelectedDungeonID) : uSelectedDungeonID;

                    foreach (var pair in m_kEliteTime)
                    {
                        if (pair.Key == (int)uButtonID)
                        {
                            if (pair.Value < 3)
                            {
                                kLable.text = "挑战次数：" + (3 - pair.Value).ToString() + "/3";
                                kLable.color = Color.green;
                                return true;
                            }
                            else
                            {
                                kLable.text = "挑战次数：0/3";
                                kLable.color = Color.red;
                                return false;
                            }
                        }
                    }
                    kLable.text = "挑战次数：3/3";
                    kLable.color = Color.green;
                    return true;
                }
                return true;
            }
            else
            {// 新需求 店家需求 副本入口随便进
                // Normal mode always reports unlimited entries and returns true.
                kLable.text = "挑战次数：不限";
                kLable.color = Color.green;
                kLable.gameObject.SetActive(true);
                return true;
            }
        }
        #region 精英模式下处理UI信息
        private void OnClickLevelSelectToggle(GameObject go)
        {
            GlobalTable kGlobalTable = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);

            WorldValue _WorldValues = kGlobalTable.GetWorldValue(m_uSelectDungeonID);

            // Resets the view to normal mode first, then switches to the paired dungeon's name,
            // power, stars and elite rewards only when the elite toggle was the one clicked.
            SetDungeonAward(false);

            Transform kLable = GetNodeInUniqueLeafNodeName("Label_Zhanlizhi");
            kLable.GetComponent<UILabel>().text = _WorldValues.m_sPower;

            StartCound(m_uSelectDungeonID, false);

            int iEvaluate = 0;
            uint uByID   = 0;
            if ( m_kDungeonEvaluateTable.ContainsKey( ( int )m_uSelectDungeonID ) )
            {
                iEvaluate = m_kDungeonEvaluateTable[(int)m_uSelectDungeonID];
            }
            uByID = uint.Parse(m_uSelectDungeonID.ToString().Substring(2, 1));
  
           


            if (go.name == "Toggle_JingYing")	//精英
            {
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
                _WorldValues = kGlobalTable.GetWorldValue(GetEasyDungeonID(m_uSelectDungeonID));

                if ( m_kDungeonEvaluateTable.ContainsKey( ( int )GetEasyDungeonID( m_uSelectDungeonID ) ) )
                {
                    iEvaluate = m_kDungeonEvaluateTable[(int)GetEasyDungeonID(m_uSelectDungeonID)];
                }
                uByID = uint.Parse(m_uSelectDungeonID.ToString().Substring(2, 1));

                StartCound(m_uSelectDungeonID, true);
                
                kLable.GetComponent<UILabel>().text = _WorldValues.m_sPower;

                SetDungeonAward(true);
            }

            Transform kItemParentNode = GetNodeInUniqueLeafNodeName("Label_FuBenMing");
            kItemParentNode.GetComponent<UILabel>().text = _WorldValues.m_sName;
        }

        private void OnClickItemToggle(GameObject go)
        {
            // Reads the item ID from the "itemName_<id>" child that SetDungeonAward created; a
            // missing child or an unparsable suffix leaves 0 and no tooltip opens.
            List<Transform> namelist = GetNodeNameIncludeString(go.transform, "itemName");
            if (namelist.Count != 0)
            {

                uint uID = 0;
                uint.TryParse(namelist[0].name.Substring("itemName_".Length), out uID);
                if (uID != 0)
                {
                    Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(uID);
                    string name = item.GetAttribute("name").AttributeValue.AsString();
                    string Description = item.GetAttribute("itemtips1").AttributeValue.AsString();

                    // The optional "itemtips2" text is added on a new line below "itemtips1".
                    if (item.GetAttribute("itemtips2") != null)
                    {
                        Description = Description + "\n" + item.GetAttribute("itemtips2").AttributeValue.AsString();
                    }
                    Transform kItemParentNode = GetNodeInUniqueLeafNodeName("Panel_Tips");
                    Transform kLable1 = GetNodeInUniqueLeafNodeName(kItemParentNode, "Label_name");
                    kLable1.GetComponent<UILabel>().text = name;
                    Transform kLable2 = GetNodeInUniqueLeafNodeName(kItemParentNode, "Label_Description");
                    kLable2.GetComponent<UILabel>().text = Description;

                    // The copy from OnShow gets the same text so its sprites take their size. The
                    // real tooltip stays hidden until SetItemTipsPos places it, to avoid showing
                    // it at a stale position.
                    Transform kItemTips = GetNodeInUniqueLeafNodeName(feintPanelTips.transform, "Label_name");
                    kItemTips.GetComponent<UILabel>().text = name;
                    kItemTips = GetNodeInUniqueLeafNodeName(feintPanelTips.transform, "Label_Description");
                    kItemTips.GetComponent<UILabel>().text = Description;

                    //注意此处需要处理Panel_Tips的位置，与选择的道具的图片按钮的相对位置
                    StartCoroutine(SetItemTipsPos(go.transform, feintPanelTips.transform, kItemParentNode));

                    kItemParentNode.gameObject.SetActive(false);
                }
            }            
        }

        private void OnClickClose(GameObject tog)
        {            
            TipsMgr.instance.Close();
        }

        private IEnumerator SetItemTipsPos(Transform originPos, Transform feintTipsPos, Transform showPanelTips)
        {
            // Waits 0.05 s so the copy's sprites take their size. The tooltip's right edge sits
            // left of the item by both sprite widths plus 23, and 25 higher: an item at x 100 with
            // widths 200 and 20 gives x -143.
            yield return new WaitForSeconds(0.05f);
            //将假象的Tips按钮计算出的大小传递给真实按钮的运行Tips
            Vector3 vec = originPos.localPosition;
            
            UISprite tipsSprite = feintTipsPos.Find("Sprite_bg").GetComponent<UISprite>();
            UISprite tipsSprite2 = feintTipsPos.Find("Sprite_You").GetComponent<UISprite>();
            

            showPanelTips.localPosition = new Vector3(vec.x - tipsSprite.width - 23 - tipsSprite2.width,
                vec.y + 25, 0f);

            showPanelTips.gameObject.SetActive(true);
        }

        void SetDungeonStarCount(uint uDungeonID)
        {
            // Shows Sprite_Star1 to Sprite_Star3 up to the dungeon's star count, so 2 stars show
            // the first two and hide the third.
            Transform kStarParent = GetNodeInUniqueLeafNodeName("Panel_XiangXi/Sprite_FuBenKuang/GameObject");

            int iEvaluate = 0;
            if (m_kDungeonEvaluateTable.ContainsKey((int)uDungeonID))
            {
                iEvaluate = m_kDungeonEvaluateTable[(int)uDungeonID];
            }

            for (int iIndex = 1; iIndex <= 3; ++iIndex)
            {
                if( iIndex <= iEvaluate )
                {
                    kStarParent.Find( "Sprite_Star" + iIndex ).gameObject.SetActive( true );
                }
                else
                { 
                    kStarParent.Find( "Sprite_Star" + iIndex ).gameObject.SetActive( false );
                }
            }
        }
        #endregion

        #region 处理满星响应数据 Begin
        /// <summary>
        /// 打开宝箱
        /// </summary>
        /// <param name="kButton"></param>
       void OnOpenBin(GameObject kButton)
        {
            // Lists up to three full-star awards for the page's chapter. All three frames are
            // hidden first, then filled in order; with fewer than three entries the list index
            // throws, the catch ends filling, and the rest stay hidden.
            FullStarAwardTable fullstarTabel = Singleton<DataTableMgr>.Instance.GetDataTable<FullStarAwardTable>(DataTableName.FULL_STAR_AWARD);
            List<FullStarAward> itemSet = fullstarTabel.GetFullStarAward((int)m_uCurrentPageChapterID);
            
            Transform bootTipsPanel = transform.FindChild("Camera/Anchor/Panel_ManXingTips");
                
            BoxCollider bc = bootTipsPanel.GetComponent< BoxCollider >();
            
            // A 290 by 190 collider is added only on the first opening, and the panel depth is
            // raised to 421 on every opening.
            if (bc == null)
            {
                bc = bootTipsPanel.gameObject.AddComponent<BoxCollider>();
                bc.size = new Vector3(290, 190, 0);
            }
            
            bootTipsPanel.GetComponent<UIPanel>().depth = 421;
            Transform parent = GetNodeInUniqueLeafNodeName(bootTipsPanel, "Script_Beijingkuang_1");
            parent.gameObject.SetActive(false);
            parent = GetNodeInUniqueLeafNodeName(bootTipsPanel, "Script_Beijingkuang_2");
            parent.gameObject.SetActive(false);
            parent = GetNodeInUniqueLeafNodeName(bootTipsPanel, "Script_Beijingkuang_3");
            parent.gameObject.SetActive(false);

           
            try
            {
                     SetFullStarAwardContent(itemSet[0], bootTipsPanel, "Script_Beijingkuang_1", "Label_3");
                     SetFullStarAwardContent(itemSet[1], bootTipsPanel, "Script_Beijingkuang_2", "Label_4");
                     SetFullStarAwardContent(itemSet[2], bootTipsPanel, "Script_Beijingkuang_3", "Label_5");
                
            }
            catch (Exception)
            {
            }
            
            bootTipsPanel.gameObject.SetActive(true);
            UIEventListener.Get(bootTipsPanel.Find("Button_LingQu").gameObject).onClick = this.OnTakeAward;
            UIEventListener.Get(bootTipsPanel.Find("Button_Close").gameObject).onClick = this.OnCloseFullStarTips;
            
        }

        /// <summary>
        /// 设置满星福利小窗口的内容文字和底图色图片
        /// </summary>
        /// <param name="kNode">Panel节点</param>
        /// <param name="spriteStr">满最小窗口子节点路径</param>
        /// <param name="labelStr">文字子节点路径</param>
        void SetFullStarAwardContent(FullStarAward fsa, Transform kNode, string spriteStr, string labelStr)
        {
            UISprite kTemIconSprite = GetNodeInUniqueLeafNodeName(kNode, spriteStr).GetComponent<UISprite>();
            UILabel kTemItemLabel = GetNodeInUniqueLeafNodeName(kNode, labelStr).GetComponent<UILabel>();
           
            Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(fsa.ItemID);

            // The icon atlas and sprite come from the item's "atlas" and "ico" attributes, and the
            // text from the award's description; the frame is activated only after filling
            // succeeds.
            kTemIconSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(
                item.GetAttribute("atlas").AttributeValue.AsString());
            kTemIconSprite.spriteName = item.GetAttribute("ico").AttributeValue.AsString();

            kTemItemLabel.text = fsa.Describe; 

            kNode.Find(spriteStr).gameObject.SetActive(true);
            
        }

        /// <summary>
        /// 领取满星宝箱奖励
        /// </summary>
        /// <param name="go"></param>
        void OnTakeAward(GameObject go)
        {
            Transform btBin = GetNodeInUniqueLeafNodeName("Sprite_PiDaiZuo/Sprite_BaoXiang");
            UISprite spBin = btBin.GetComponent<UISprite>();
            DynamicAttribute bi = GameClient.Instance.SelfPlayer.Data.GetAttribute("awardrecord");
            List<string> lastAward = null;
            String lastStr = string.Empty;
            // "awardrecord" is a ';' separated list of chapter IDs already claimed. A claimed
            // chapter or a gray chest closes the tip with a message; otherwise the claim request
            // for the page chapter is sent.
            if (bi != null)
            {
                String awardStr = bi.AttributeValue.AsString();
                String[] awardSet = awardStr.Split(new char[] { ';' });
                lastAward = new List<String>(awardSet);
            }

            if (lastAward != null && lastAward.Contains(m_uCurrentPageChapterID.ToString()))
            {
                lastStr = m_StringTable.GetString(LocalStringIndex.AWARD_ALREADY);
                OnCloseFullStarTips(go);
            }
            else if (spBin.color.Equals(Color.gray))
            {
                lastStr = m_StringTable.GetString(LocalStringIndex.AWARD_CONDITION_NOTENOUGH);
                OnCloseFullStarTips(go);
            }
            else
            {
                SendFullStarRewardMsg();
            }

            UIMgr.instance.ShowToast(lastStr);
            StartCoroutine( SetUIToastPanelDepth( 0.1f ));
        }

        private IEnumerator SetUIToastPanelDepth(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
        }

        public void ShowSuccessMessage(uint msgResult)
        {
            string lastStr = string.Empty;
            // Result 1 grays the chest; any other result shows the bag-full message. Both cases
            // close the full-star tip through its claim button's parent.
            if (msgResult == 1)
            {
                UISprite spBin = GetNodeInUniqueLeafNodeName("Sprite_PiDaiZuo/Sprite_BaoXiang").GetComponent<UISprite>();
                spBin.color = Color.gray;
            }
            else
            {
                lastStr = m_StringTable.GetString(LocalStringIndex.AWARD_FAILD_KITBAG_FULL);
                UIMgr.instance.ShowToast(lastStr);
                StartCoroutine(SetUIToastPanelDepth(0.1f));
            }
            OnCloseFullStarTips(transform.FindChild("Camera/Anchor/Panel_ManXingTips/Button_LingQu").gameObject);
        }

        void SendFullStarRewardMsg()
        {
            C2S_Receive_FullStar_Reward msg = new C2S_Receive_FullStar_Reward();
            msg.uChapterID = (m_uCurrentPageChapterID);
            NetWorkMgr.NetWork.SendNetMessage<C2S_Receive_FullStar_Reward>(msg);
        }

        void OnCloseFullStarTips(GameObject go)
        {
            // Hides the clicked button's parent, the tip panel, and pulses the task dungeon again.
            if (go.transform.parent != null)
            {
                go.transform.parent.gameObject.SetActive(false);
                TaskDungeonHint(m_uCurrentTaskDungeonID, m_uCurrentTaskChapterID, true);
            }
        }

        /// <summary>
        /// 根据评价设置按钮状态
        /// </summary>
        /// <param name="evaluate">副本评价数量</param>
        /// <param name="maxEvaluate">副本最大评价数量</param>
        void SetFullStarButtonState(int evaluate,int maxEvaluate)
        {
            Transform btBin = GetNodeInUniqueLeafNodeName("Sprite_PiDaiZuo");
            // The chest starts gray, turns white when the stars reach the total, and is grayed
            // again if the page chapter is already in "awardrecord". At 9 of 9 with record "1;2"
            // on chapter 3 it stays white; a total of 0 also counts as reached.
            btBin.Find("Sprite_BaoXiang").GetComponent<UISprite>().color = Color.gray;
            if (evaluate >= maxEvaluate)
            {
                btBin.Find("Sprite_BaoXiang").GetComponent<UISprite>().color = Color.white;
            }
            DynamicAttribute bi = GameClient.Instance.SelfPlayer.Data.GetAttribute("awardrecord");
            List<string> lastAward = null;
            if (bi != null)
            {
                String awardStr = bi.AttributeValue.AsString();
                String[] awardSet = awardStr.Split(new char[] { ';' });
                lastAward = new List<String>(awardSet);
                if (lastAward.Contains(m_uCurrentPageChapterID.ToString()))
                {
                    btBin.Find("Sprite_BaoXiang").GetComponent<UISprite>().color = Color.gray;
                } 
            }
        }
        #endregion 处理满星响应数据 End

        #region 屏幕回调
        //此回调是处理：点击地图上的副本难度选择tips，但是移动到别的选择地图位置上的bug
        private void OnPressScreen(GameObject kGameObject)
        {
            // Any press outside Panel_Di/Panel_Tips and its children hides that tooltip; a null
            // object is ignored.
            if (kGameObject != null)
            {
                if (kGameObject.transform != null && transform != null)
                {
                    Transform tf = GetNodeInUniqueLeafNodeName("Panel_Di/Panel_Tips");
                    
                    bool isSon = kGameObject.transform.IsChildOf(tf);
                    bool isGo = (kGameObject == tf.gameObject);
                    if (!isSon && !isGo)
                    {
                        tf.gameObject.SetActive(false);
                    }
                    return;
                }
            }
        }
        #endregion

        #region NGUI控件变量

        /// <summary>
        /// Dungeon ID mapped to elite entries used, parsed from "elitedungeonrecord" by
        /// SetEliteTimes.
        /// </summary>
        private Dictionary< int , int > m_kEliteTime = new Dictionary< int , int >();

        /// <summary>
        /// Current mode, set by SetDungeonAward, and whether challenges remain; StartCound reads
        /// m_bIsShowMopUp before enabling mop-up.
        /// </summary>
        private bool m_bIsElite = false;
        private bool m_bIsShowMopUp = true;

        /// <summary>
        /// The four result slots and their saved positions, filled in Awake and restored by
        /// ReSetMopUpItemPos.
        /// </summary>
        private UnityEngine.GameObject[] m_kMopUpItem = new GameObject[4];
        private Vector3[] m_kMopUpItemPos = new Vector3[4];

        #endregion

        #endregion

        #region 属性
        /// <summary>
        /// Last drawing item from a mop-up result, checked by OnExit.
        /// </summary>
        private Item m_kItemDrawing = null;
        #endregion
    }
}
