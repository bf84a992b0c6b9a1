/*
 * Manages the player's 魔魂 items: it loads tuning constants from the MagicGhost data table, builds
 * sorted views of the kit-bag pages, and passes get, inherit, upgrade, decompose and quality
 * operations to five helper objects that each receive this manager. Outgoing equip and take-off
 * requests are tracked in a map of pending "care events" keyed by request type. An entry blocks a
 * second request of the same type until matching kit-bag or player-attribute changes clear it, or
 * until Update times it out. The challenge dungeon runs as a state machine: logic events set
 * Challenging, Won or Failed, and Update advances Won through MGPickable, MGPicking and MGPicked
 * back to None. The constructor runs Init, which registers for logic events; Release unregisters,
 * and OnPlayerDataInitialized and OnWindowShow/OnWindowHide hook and unhook the player-data
 * events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /******************************
     * 魔魂管理系统
     * ***************************/


    public class MagicGhostMgr : ILogicEventListener
    {
        /// <summary>
        /// The helpers are created before Init runs because Init calls each helper's Init. The
        /// care-event map is created here rather than in Init, so a later call to Init keeps any
        /// pending requests.
        /// </summary>
        public MagicGhostMgr(Player player)
        {
            m_player = player;
            m_Getor = new MagicGhostGet(this);
            m_Inheritor = new MagicGhostInherit(this);
            m_Upgradetor = new MagicGhostUpgrade(this);
            m_Decomposetor = new MagicGhostDecompose(this);
            m_QualityUpgrade = new MagicGhostQualityUpgrade(this);
            m_CareEventMap = new Dictionary<MGNetEventID, ToggleNetworkEventData>();
            Init();
        }

        /// <summary>
        /// These getters return values copied from the data table in Init. Init runs from the
        /// constructor, so they are set once construction returns. ConstGetMaxCount and
        /// ConstGaoJiRefresh are exceptions: Init never assigns their fields, so they return the
        /// field initializers.
        /// </summary>
        public int ConstGetMaxCount { get { return m_ConstGetMaxCount; } }
        public int ConstRemoveCount { get { return m_ConstRemoveCount; } }
        public int ConstRemove1Cost { get { return m_ConstRemove1Cost; } }
        public int ConstRemove2Cost { get { return m_ConstRemove2Cost; } }
        public int ConstfigthTime { get { return m_ConstfigthTime; } }
        public int ConstResurgenceCount { get { return m_ConstResurgenceCount; } }
        public int ConstResurgenceCost { get { return m_ConstResurgenceCost; } }
        public int ConstDailyGetMGCount { get { return m_ConstDailyGetMGCount; } }
        public int ConstGetMGExtraCost { get { return m_ConstGetMGExtraCost; } }
        public int ConstFightFinishedWaitTime { get { return m_ConstFightFinishedWaitTime; } }
        public int ConstGaoJiRefresh { get { return m_ConstGaoJiRefresh; } }
        /// <summary>
        /// These three limits are fixed in code and are not read from the data table: max level 60,
        /// open level 15, max quality 6. ToggleMagicGhost checks SystemOpenLevelTable, not
        /// ConstOpenLevel.
        /// </summary>
        public int ConstMGMaxLevel { get { return 60; } }
        public int ConstOpenLevel { get { return 15; } }
        public int ConstMaxQuality { get { return 6; } }
        public Player OwnPlayer { get { return m_player; } }
        public Item CurrentEquipMG { get { return m_CurEquipMG; } }
        public ChallengeState MGChallengeState { get { return m_ChallengeState; } }
        public Dictionary<uint, int> PickedMGList { get { return m_PickedMGList; } }
        /// <summary>
        /// Resolves the item named by the challenge attribute into a cloned template and caches it
        /// in m_CurGotMG. A missing attribute or a value of 0 clears the cache and yields null.
        /// </summary>
        public Item CurChallengeMG
        {
            get
            {
                // 挑战魔魂
                DynamicAttribute attribute = this.OwnPlayer.Data.GetAttribute(GlobalConst.ATTRIBUTE_MG_CHALLENGE);
                if (attribute == null)
                {
                    m_CurGotMG = null;
                    return null;
                }

                // Reuses the cached clone while the attribute still names the same template.
                // Example: with the attribute at 1005 and a cached item whose ID is 1005, every
                // call returns the same instance, and only a change of the value makes a new
                // clone.
                if (m_CurGotMG != null && m_CurGotMG.ID == attribute.AttributeValue.AsUInt()) return m_CurGotMG;

				uint itemTempletID = attribute.AttributeValue.AsUInt ();
				// AsUInt cannot be negative, so this test only catches a value of 0, which means
				// no challenge item is set.
				if ( itemTempletID < 1) {
					m_CurGotMG = null;
					return null;
				}

				m_CurGotMG = ItemFactory.Instance.GetItemTemplet(itemTempletID).Clone();
                return m_CurGotMG;
            }
        }

        //------------------------------------------------------------------------------------------//
        private int m_ConstGetMaxCount = 4;
        private int m_ConstRemoveCount;
        private int m_ConstRemove1Cost;
        private int m_ConstRemove2Cost;
        private int m_ConstfigthTime;
        private int m_ConstResurgenceCount;
        private int m_ConstResurgenceCost;
        private int m_ConstDailyGetMGCount;
        private int m_ConstGetMGExtraCost;
        private int m_ConstFightFinishedWaitTime;
        /// <summary>
        /// Init never assigns this field, so ConstGaoJiRefresh always returns this initializer.
        /// </summary>
        private int m_ConstGaoJiRefresh = 998;

        /// <summary>
        /// Set by CheckEquipMG from the equipped boss item's "mgmonsterhag" name. The bundle-load
        /// callback there reads it to instantiate the entity.
        /// </summary>
        private EntityTemplate m_kDefenderEntityTemplate;

        /// <summary>
        /// Invoked with the newly equipped boss item, or with null when none is equipped.
        /// CheckEquipMG raises it when the equipped item changes, or when its quality changes
        /// across an item update.
        /// </summary>
        public Action<Item> m_OnEquipedChangedEvent;
        /// <summary>
        /// Invoked each time OnWindowShow runs. OnWindowHide clears it, so a caller must set it
        /// again before the next show.
        /// </summary>
        public Action m_OnMoHunShowCallback;
        private MagicGhostGet m_Getor;
        private MagicGhostInherit m_Inheritor;
        private MagicGhostUpgrade m_Upgradetor;
        private MagicGhostDecompose m_Decomposetor;
        private MagicGhostQualityUpgrade m_QualityUpgrade;

        /// <summary>
        /// Holds at most one pending request per MGNetEventID, because AddCareEvent uses
        /// Dictionary.Add and a duplicate key would throw. An entry leaves the map in three ways:
        /// Update times it out, OnKitBagItemChanged removes its last condition, or
        /// OnPlayerAttributeOperate removes its last condition.
        /// </summary>
        private Dictionary<MGNetEventID, ToggleNetworkEventData> m_CareEventMap;

        private StringTable m_StringTable;
        private MagicGhostTables m_MGTables;
        private Player m_player = null;                         // 魔魂持有者
        private Item m_CurGotMG;                                // 当前挑战获得的封魔
        private Item m_CurEquipMG;                              // 当前装备的魔魂
        /// <summary>
        /// Copy of the equipped item as it was before a kit-bag update. OnUpdateItem sets it and
        /// CheckEquipMG reads it once and clears it, in order to compare quality.
        /// </summary>
        private Item m_OldEquipMG;
        /// <summary>
        /// Only Update drives this state, and only while it is not None. Challenging is set in
        /// OnReadyEnterWorld, Won and Failed come from logic events, and UpdateChallenge walks the
        /// pick-up states.
        /// </summary>
        private ChallengeState m_ChallengeState = ChallengeState.None;
        /// <summary>
        /// A clone of the challenge item made on entering the challenge dungeon. UpdateChallenge
        /// compares its ID with each ItemEntity.MGItemID to find the dropped item, and
        /// OnChallengeMGFailed sets it back to null.
        /// </summary>
        private Item m_CurChallengeMGHagInScene=null;           // 战场中最终的魔魂
        /// <summary>
        /// Counts picks by item template ID during one world visit. OnPickMG fills it and
        /// OnReadyEnterWorld clears it on every world entry.
        /// </summary>
        private Dictionary<uint, int> m_PickedMGList;           // 挑战之旅已经收取的封魔列表

        /// <summary>
        /// Copies the config fields from the MagicGhost table into the constant fields, registers
        /// for logic events and resets the challenge state. It then initialises the helpers in the
        /// reverse order of their construction.
        /// </summary>
        public void Init()
        {
            m_MGTables = DataTableMgr.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            MGConfigsData config = m_MGTables.MGConfigs;
            this.m_ConstRemoveCount          = m_MGTables.MGConfigs.removeMGCount;
            this.m_ConstRemove1Cost          = m_MGTables.MGConfigs.remove1Cost;
            this.m_ConstRemove2Cost          = m_MGTables.MGConfigs.remove2Cost;
            this.m_ConstfigthTime            = m_MGTables.MGConfigs.figthTime;
            this.m_ConstResurgenceCount      = m_MGTables.MGConfigs.resurgenceCount;
            this.m_ConstResurgenceCost       = m_MGTables.MGConfigs.resurgenceCost;
            this.m_ConstDailyGetMGCount      = m_MGTables.MGConfigs.getMGCount;
            this.m_ConstGetMGExtraCost       = m_MGTables.MGConfigs.getGhostCost;
            this.m_ConstFightFinishedWaitTime = m_MGTables.MGConfigs.finishedWaitTime;
            m_StringTable = DataTableMgr.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            // Registration is what routes logic events to OnLogicEvent. Release must unregister,
            // or the event system keeps calling this instance.
            LogicEventSystem.Instance.RegistEventProcess(this);
            this.m_ChallengeState = ChallengeState.None;
            // Replaces the dictionary object, so a reference taken earlier through PickedMGList no
            // longer sees new picks.
            this.m_PickedMGList = new Dictionary<uint, int>();
            m_CurGotMG = null;

            m_QualityUpgrade.Init();
            m_Decomposetor.Init();
            m_Upgradetor.Init();
            m_Inheritor.Init();
            m_Getor.Init();
        }

        /// <summary>
        /// Must be called once per frame by the owner, both to age pending requests and to tick the
        /// challenge state machine.
        /// </summary>
        public void Update()
        {
            if (m_CareEventMap.Count > 0)
            {
                // Keys are gathered first and removed after the loop, because removing from a
                // Dictionary during foreach throws. An entry is dropped once its accumulated
                // deltaTime reaches m_maxTime. Example: with m_maxTime 3 at 60 fps, it goes after
                // about 180 frames with no UI notification, and a new request of that type is
                // allowed again.
                List<MGNetEventID> removeEvent = new List<MGNetEventID>();
                foreach (var item in m_CareEventMap)
                {
                    item.Value.m_flyTime += Time.deltaTime;
                    if (item.Value.m_flyTime >= item.Value.m_maxTime)
                    {
                        removeEvent.Add(item.Key);
                    }
                }
                for (int i = 0; i < removeEvent.Count; i++)
                {
                    m_CareEventMap.Remove(removeEvent[i]);
                }
            }

            // The state machine is only ticked while a challenge is active. None is also the state
            // that MGPicked resets to.
            if (m_ChallengeState != ChallengeState.None)
            {
                UpdateChallenge();
            }
        }

        /// <summary>
        /// Advances the challenge by at most one state per call. Won waits until the dropped item
        /// entity appears, MGPickable runs a one-frame victory setup, MGPicking waits until the
        /// item entity is gone, and MGPicked sends the result to the finish UI. Challenging and
        /// Failed have no branch here, so nothing happens for them.
        /// </summary>
        public void UpdateChallenge()
        {
            if (m_ChallengeState == ChallengeState.Won)
            {
                // 寻找场景内的封魔掉落
                if (GameClient.Instance.p_kWorld != null)
                {
                    // If the world is missing or the drop has not spawned yet, the state stays Won
                    // and the scan repeats next frame. A match sets the entity to auto-pick so the
                    // player does not have to walk to it.
                    List<Entity> itemEntities = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(ItemEntity));
                    for (int i = 0; i < itemEntities.Count; ++i)
                    {
                        ItemEntity entity = itemEntities[i] as ItemEntity;
                        if (entity.MGItemID == m_CurChallengeMGHagInScene.ID)
                        {
                            m_ChallengeState = ChallengeState.MGPickable;
                            entity.MGAutoPick = true;
                            break;
                        }
                    }
                }
            }
            else if (m_ChallengeState == ChallengeState.MGPickable)
            {
                // Runs exactly once, because the state moves on at the end of this branch. The UI
                // is hidden, AI is paused, the player idles in a winning pose and combat input is
                // disabled before the pick-up wait starts.
                UIMgr.instance.SendMessage<UIDungeonCombat>("HideExitChallengeMGDungeonBtn");
				UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");//开始pick战斗胜利
				UIMgr.instance.CloseUi<UISkillButton>();
                GameClient.Instance.p_kWorld.PauseAI();
                GameClient.Instance.SelfPlayer.Idle();
                GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
                InputMgr.Instance.DisableCombatButtons();
                m_ChallengeState = ChallengeState.MGPicking;
            }
            else if (m_ChallengeState == ChallengeState.MGPicking)
            {
                // The drop counts as still present only when a matching entity is found. A missing
                // world therefore counts as picked up.
                bool bStillInScene = false;
                if (GameClient.Instance.p_kWorld != null)
                {
                    List<Entity> itemEntities = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(ItemEntity));
                    for (int i = 0; i < itemEntities.Count; ++i)
                    {
                        ItemEntity entity = itemEntities[i] as ItemEntity;
                        if (entity.MGItemID == m_CurChallengeMGHagInScene.ID)
                        {
                            bStillInScene = true;
                            break;
                        }
                    }
                }
                // The matching entity is gone, which this code takes to mean the drop was picked
                // up.
                if (!bStillInScene)
                {
                    m_ChallengeState = ChallengeState.MGPicked;
                }
            }
            else if (m_ChallengeState == ChallengeState.MGPicked)
            {
                // The state is reset before building the result, so Update stops ticking and the
                // finish message goes out only once.
                m_ChallengeState = ChallengeState.None;
                GameClient.Instance.SelfPlayer.Idle();
                InputMgr.Instance.DisableCombatButtons();
                // 请求副本结算
                vallerel.S2C_DungeonFinsh response = new vallerel.S2C_DungeonFinsh();
                vallerel.ItemInfo ii = new vallerel.ItemInfo();
                ii.ID = m_CurChallengeMGHagInScene.ID;
                ii.Count = 1;
                response.itemlist.Add(ii);
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, vallerel.S2C_DungeonFinsh>("WonChallengeMagicGhost", response);
            }
        }

        /// <summary>
        /// Unregisters from logic events and releases every helper. The kit-bag and attribute
        /// handlers hooked elsewhere are not removed here.
        /// </summary>
        public void Release()
        {
            LogicEventSystem.Instance.UnRegistEventProcess(this);

            m_Decomposetor.Release();
            m_Getor.Release();
            m_Inheritor.Release();
            m_Upgradetor.Release();
            m_QualityUpgrade.Release();
        }

        /// <summary>
        /// Adds effect names to the caller's precache table, marked for deletion after precaching.
        /// Every dungeon gets the ring effect and the challenge dungeon also gets the second
        /// effect. OnInstanceEntityTemplateAfter later instantiates the same set.
        /// </summary>
        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                kPrecacheResourceTable[GameConfig.EFFECT_SHOUHUN_GUANGQUAN] = AfterPrecacheOperateType.DELETE;
                if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
                {
                    kPrecacheResourceTable[GameConfig.EFFECT_HUAMO] = AfterPrecacheOperateType.DELETE;
                }
            }
        }

        /// <summary>
        /// Opens or closes the window when the player's "level" reaches the open level in
        /// SystemOpenLevelTable's FengMoOpenInfo. Example: at level 14 with an open level of 15,
        /// only the level-limit toast is shown.
        /// </summary>
        public void ToggleMagicGhost()
        {
            int nLvlOpenSys = this.OwnPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            SystemOpenLevelTable sysOpenTable = DataTableMgr.Instance.GetDataTable<SystemOpenLevelTable>(DataTableName.SYSTEM_OPEN_LEVEL_TABLE);
            if (nLvlOpenSys >= sysOpenTable.FengMoOpenInfo.SystemOpenLvl)
            {
                //魔魂功能
                if (!UIMgr.instance.IsOpen<UIMoHun>())
                {
                    this.OpenMoHunWindow();
                }
                else
                {
                    this.CloseMoHunWindow();
                }
            }
            else
            {
                string toastContext = m_StringTable.GetString(LocalStringIndex.MG_LEVEL_LIMIT_NOTICE);
                UIMgr.instance.ShowToast(toastContext);
            }
        }

        public void OpenMoHunWindow()
        {
            UIMgr.instance.ShowUi<UIMoHun>();
        }

        public void CloseMoHunWindow()
        {
            UIMgr.instance.CloseUi<UIMoHun>();
        }

		/// <summary>
		/// Attribute changes feed the care-event matching in OnPlayerAttributeOperate only while
		/// these handlers are attached. Calls must be paired with OnWindowHide, because showing
		/// twice without hiding attaches the handlers twice.
		/// </summary>
		public void OnWindowShow()
        {
            this.OwnPlayer.Data.OnAttributeChanged += OnPlayerAttributeChanged;
            this.OwnPlayer.Data.OnAttributeAdded += OnAttributeAdded;
            this.OwnPlayer.Data.OnAttributeRemoving += OnAttributeRemoving;

            if (m_OnMoHunShowCallback != null)
            {
                m_OnMoHunShowCallback();
            }
        }

        /// <summary>
        /// Detaches the attribute handlers and drops the show callback. While hidden, a request
        /// that waits on attribute conditions can only leave the map by timing out in Update.
        /// </summary>
        public void OnWindowHide()
        {
            this.OwnPlayer.Data.OnAttributeChanged -= OnPlayerAttributeChanged;
            this.OwnPlayer.Data.OnAttributeAdded -= OnAttributeAdded;
            this.OwnPlayer.Data.OnAttributeRemoving -= OnAttributeRemoving;
            m_OnMoHunShowCallback = null;
        }       

        /// <summary>
        /// Predicts an attribute value at a higher level by working on a clone of the item. Every
        /// formula parameter named level is set to the current level plus nMgNeedLevel, and the
        /// formula is evaluated. Example: at level 10 with the default of 1, the formula is
        /// evaluated at level 11. A missing attribute returns null, and a formula still calculating
        /// returns a fresh default attribute built from the template.
        /// </summary>
        public DynamicAttribute GetAttributeNextLevel(Item mgItem, string attribName, int nMgNeedLevel=1)
        {
            Item currMg = mgItem.Clone();
            DynamicAttribute attribute = currMg.GetAttribute(attribName);
            if (attribute == null)
            {
                return null;
            }
            // The value is marked as computed so that the value assigned below is kept as the
            // result.
            attribute.AttributeValue.m_bFormulaResultComputed = true;
            for (int i = 0; i < attribute.Formula.ParamNameList.Count; ++i)
            {

                if (attribute.Formula.ParamNameList[i] == GlobalConst.ATTRIBUTE_LEVEL)
                {
                    double nCurLevel = currMg.GetAttribute(GlobalConst.ATTRIBUTE_LEVEL).AttributeValue.AsDouble();
                    attribute.Formula.SetParamValue(GlobalConst.ATTRIBUTE_LEVEL, nCurLevel + nMgNeedLevel);
                    attribute.AttributeValue.Value = attribute.Formula.CalculateExpression();
                }
            }
            if (!attribute.Formula.IsCalculating())
            {
                return attribute;
            }
            return new DynamicAttribute(AttributeFactory.Instance.GetAttributeTemplet(attribName));
        }        

        /// <summary>
        /// Same as GetAttributeNextLevel, but steps the "mgquality" parameter; nMgNeedLevel is
        /// added to the quality. Example: quality 3 with the default of 1 evaluates the formula at
        /// quality 4.
        /// </summary>
        public DynamicAttribute GetAttributeNextQuality(Item mgItem, string attribName, int nMgNeedLevel = 1)
        {
            Item currMg = mgItem.Clone();
            DynamicAttribute attribute = currMg.GetAttribute(attribName);
            if (attribute == null)
            {
                return null;
            }
            attribute.AttributeValue.m_bFormulaResultComputed = true;
            for (int i = 0; i < attribute.Formula.ParamNameList.Count; ++i)
            {

                if (attribute.Formula.ParamNameList[i] == "mgquality")
                {
                    double nCurLevel = currMg.GetAttribute("mgquality").AttributeValue.AsDouble();
                    attribute.Formula.SetParamValue("mgquality", nCurLevel + nMgNeedLevel);
                    attribute.AttributeValue.Value = attribute.Formula.CalculateExpression();
                }
            }
            if (!attribute.Formula.IsCalculating())
            {
                return attribute;
            }
            return new DynamicAttribute(AttributeFactory.Instance.GetAttributeTemplet(attribName));
        }

        // 获取当前存储的魔魂列表
        public List<Item> GetMGList()
        {
            List<Item> sortedList = new List<Item>();
            if (this.OwnPlayer.Data.KitBagSys != null)
            {
                KitBag kitBag = this.OwnPlayer.Data.KitBagSys;
                KitBagPage kitPage = this.OwnPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.MOHUN_KITBAG);
                if (kitPage == null)
                {
                    return null;
                }
                int sortStart_Index = 0;
                List<Item> pageItem = kitPage.GetPageItems();
                // A start index of 1 keeps the equipped item fixed at index 0, out of the sorting
                // comparisons.
                if (CurrentEquipMG != null)
                {
                    sortStart_Index++;
                    sortedList.Add(CurrentEquipMG);
                }
                for (int i = 0; i < pageItem.Count; i++)
                {
                    bool bInsert = false;
                    int nCurQuality = pageItem[i].GetAttribute("mgquality").AttributeValue.AsInt();
                    for (int j = sortStart_Index; j < sortedList.Count; ++j)
                    {
                        int nListQuality = sortedList[j].GetAttribute("mgquality").AttributeValue.AsInt();
                        if (nCurQuality > nListQuality)
                        {
                            sortedList.Insert(j, pageItem[i]);
                            bInsert = true;
                            break;
                        }
                        else if (nCurQuality == nListQuality)
                        {
                            int nCurlevel = pageItem[i].GetAttribute("level").AttributeValue.AsInt();
                            int nListLevel = sortedList[j].GetAttribute("level").AttributeValue.AsInt();
                            if (nCurlevel > nListLevel)
                            {
                                sortedList.Insert(j, pageItem[i]);
                                bInsert = true;
                                break;
                            }
                        }
                    }
                    if (!bInsert)
                    {
                        sortedList.Add(pageItem[i]);
                    }
                }
            }
            return sortedList;
        }

        // 部件
        public List<Item> GetMGPartList()
        {
            List<Item> sortedList = new List<Item>();
            if (this.OwnPlayer.Data.KitBagSys != null)
            {
                KitBag kitBag = this.OwnPlayer.Data.KitBagSys;
                KitBagPage kitPage = this.OwnPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.COMMONGOODS_KITBAG);
                if (kitPage == null)
                {
                    return null;
                }
                int sortStart_Index = 0;
                List<Item> pageItem = kitPage.GetPageItems();
                for (int i = 0; i < pageItem.Count; i++)
                {
                    uint itype = pageItem[i].GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();
                    if (itype != 18)//entry way类道具
                    {
                        continue;
                    }
                    int cnt = pageItem[i].GetAttribute("itemcurcount").AttributeValue.AsInt();
                    bool bInsert = false;
                    int nCurLevel = pageItem[i].GetAttribute("level").AttributeValue.AsInt();

                    for (int j = sortStart_Index; j < sortedList.Count; ++j)
                    {
                        int nListLevel = sortedList[j].GetAttribute("level").AttributeValue.AsInt();
                        if (nCurLevel > nListLevel)
                        {
                            sortedList.Insert(j, pageItem[i]);
                            bInsert = true;
                            for (int k = 1; k < cnt; k++)
                                sortedList.Add(pageItem[i]);
                            break;
                        }
                    }
                    if (!bInsert)
                    {
                        sortedList.Add(pageItem[i]);
                        for (int k = 1; k < cnt; k++)
                            sortedList.Add(pageItem[i]);
                    }
                }
            }
            return sortedList;
        }

        /// <summary>
        /// Sums "itemcurcount" per template ID over the type-18 items, so separate stacks of one ID
        /// add together. Example: two stacks of the same ID holding 5 and 3 give 8. It reads the
        /// page from GameClient.Instance.SelfPlayer rather than OwnPlayer.
        /// </summary>
        public Dictionary<uint, int> GetMGPartNumDic()
        {
            List<Item> sortedList = new List<Item>();
            KitBagPage kitPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.COMMONGOODS_KITBAG);
            foreach (Item item in kitPage.GetPageItems())
            {
                uint itype = item.GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();
                if (itype == 18)//entry way类道具
                {
                    sortedList.Add(item);
                }                
            }
            Dictionary<uint, int> dic = new Dictionary<uint, int>();

            foreach (Item item in sortedList)
            {
                int els = item.GetAttribute("itemcurcount").AttributeValue.AsInt();
                if (dic.ContainsKey(item.ID) == false)
                {
                    dic.Add(item.ID, 0);
                }
                dic[item.ID] += els;
            }
            return dic;
        }

        /// <summary>
        /// Returns the template IDs configured in the fragment table, in the dictionary's
        /// enumeration order.
        /// </summary>
        public List<uint> GetAllMGPartExchangeItemID()
        {
            List<uint> all = new List<uint>();
            Dictionary<uint, MGFragmentConfig> allconfig = m_MGTables.MGFragmentConfigDic;
            foreach (var it in allconfig)
            {
                all.Add(it.Key);
            }
            return all;
        }

        // 获取魔魂列表(资料里面除去当前装备显示用的)
        public List<Item> GetMGNutrimentList()
        {
            List<Item> sortedList = new List<Item>();
            if (this.OwnPlayer.Data.KitBagSys != null)
            {
                KitBag kitBag = this.OwnPlayer.Data.KitBagSys;
                KitBagPage kitPage = this.OwnPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.MOHUN_KITBAG);
                if (kitPage == null)
                {
                    return sortedList;
                }
                List<Item> pageItem = kitPage.GetPageItems();
                for (int i = 0; i < pageItem.Count; i++)
                {
                    if (pageItem[i] == CurrentEquipMG)
                    {
                        continue;
                    }
                    bool bInsert = false;
                    int nCurQuality = pageItem[i].GetAttribute("mgquality").AttributeValue.AsInt();
                    for (int j = 0; j < sortedList.Count; ++j)
                    {
                        int nListQuality = sortedList[j].GetAttribute("mgquality").AttributeValue.AsInt();
                        if (nCurQuality > nListQuality)
                        {
                            sortedList.Insert(j, pageItem[i]);
                            bInsert = true;
                            break;
                        }
                        else if (nCurQuality == nListQuality)
                        {
                            int nCurlevel = pageItem[i].GetAttribute("level").AttributeValue.AsInt();
                            int nListLevel = sortedList[j].GetAttribute("level").AttributeValue.AsInt();
                            if (nCurlevel > nListLevel)
                            {
                                sortedList.Insert(j, pageItem[i]);
                                bInsert = true;
                                break;
                            }
                        }
                    }
                    if (!bInsert)
                    {
                        sortedList.Add(pageItem[i]);
                    }
                }
            }
            return sortedList;
        }

        // 获取服务器刷新魔魂列表            
        public List<Item> GetRefreshMGList()
        {
            List<Item> refreshList = new List<Item>();

            DynamicAttribute attribute = this.OwnPlayer.Data.GetAttribute(GlobalConst.ATTRIBUTE_MG_LIST);
            string mglist_string = attribute.AttributeValue.AsString();
            string[] mglist = mglist_string.Split(';');
            for (int i = 0; i < mglist.Length; ++i)
            {
                if (!string.IsNullOrEmpty(mglist[i]))
                {
                    uint itemID = uint.Parse(mglist[i]);
                    Item mgitem = ItemFactory.Instance.GetItemTemplet(itemID);
                    refreshList.Add(mgitem!=null ? mgitem.Clone():null);
                }
                else
                {
                    // 空格子
                    refreshList.Add(null);
                }
            }
            // Adds a single null slot, not as many as needed to reach four. Example: two parsed
            // slots become three.
            if (refreshList.Count<4)
            {
                refreshList.Add(null);
            }
            return refreshList;
        }

        // 获取解锁的魔魂列表
        public List<uint> GetUnlockMGList()
        {
            List<uint> unlockList = new List<uint>();

            DynamicAttribute attribute = this.OwnPlayer.Data.GetAttribute(GlobalConst.ATTRIBUTE_MG_GET_RECORD);
            if (attribute != null)
            {
                string don_string = attribute.AttributeValue.AsString();
                string[] don = don_string.Split(';');
                for (int i = 0; i < don.Length; ++i)
                {
                    if (string.IsNullOrEmpty(don[i]))
                    {
                        continue;
                    }
                    uint donItemID = uint.Parse(don[i]);
                    unlockList.Add(donItemID);
                }
            }
            return unlockList;
        }

        //装备魂兽列表
        public List<Item> GetEquippedCommomMGList()
        {
            List<Item> unlockList = new List<Item>();
            KitBagPage kitPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.EQUIP_KITBAG);
            if (kitPage != null)
            {
                foreach (Item item in kitPage.GetPageItems())
                {
                    bool bBoos = item.GetAttribute(GlobalConst.ATTRIBUTE_MG_BOSS).AttributeValue.AsBool();
                    if(bBoos == false)
                    {
                        unlockList.Add(item);
                    }
                }
            }
            return unlockList;
        }
        /// <summary>
        /// Parses the record attribute again on every call and does a linear search.
        /// </summary>
        public bool IsUnlockMG(uint uMGID)
        {
            List<uint> unlockList = GetUnlockMGList();
            for (int i = 0; i < unlockList.Count; ++i)
            {
                if (uMGID == unlockList[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads dropexp from the level table row for the given level.
        /// </summary>
        public int GetMGDropExp(int level)
        {
            MGLevel mgLvl = m_MGTables.GetMGLevelData(level);
            return mgLvl.dropexp;
        }

        /// <summary>
        /// Counts the empty slots in the refresh list and subtracts one when a challenge item is
        /// set. Example: [a, null, b, null] with a challenge item gives 2 − 1 = 1. The result is 0
        /// when no slot is filled, and it can reach −1 when no slot is empty but a challenge item
        /// exists.
        /// </summary>
        public int GetRemoveCount()
        {
            int removeCount = 0;
            if (this.CanExtractMG())
            {
                List<Item> mgList = GetRefreshMGList();
                for (int i = 0; i < mgList.Count; ++i)
                {
                    if (mgList[i] == null)
                    {
                        removeCount++;
                    }
                }
                if (CurChallengeMG != null)
                {
                    removeCount--;
                }
            }
            return removeCount;
        }

        // 是否可以挑战魔魂(没有挑战魔魂且没有刷新魔魂)
        public bool CanExtractMG()
        {
            bool result = false;
            List<Item> mgList = GetRefreshMGList();
            for (int i = 0; i < mgList.Count; ++i)
            {
                if (mgList[i] != null)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        // 获取清除价格
        public int GetRemoveCost()
        {
            int needmoney = (GetRemoveCount() == 0 ? ConstRemove1Cost : ConstRemove2Cost);
            return needmoney;
        }

        // 获取是否可以增加提取次数
        public bool CanChallenge()
        {
            DynamicAttribute attributeTimes = this.OwnPlayer.Data.GetAttribute("mgchallengetimes");
            if (attributeTimes != null)
            {
                int nCurExtractTimes = attributeTimes.AttributeValue.AsInt();
                if (ConstDailyGetMGCount <= nCurExtractTimes)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sums nextLevelExp over the levels from the template's base level up to curLevel − 1.
        /// Example: base level 1 and curLevel 4 add the rows for levels 1, 2 and 3. A curLevel at
        /// or below the base gives 0.
        /// </summary>
        public int GetMGExpForCurLevel(uint mgID,int curLevel)
        {
            Item mgBase= ItemFactory.Instance.GetItemTemplet(mgID);
            int mgBaseLevel = mgBase.GetAttribute("level").AttributeValue.AsInt();
            int totalNeed = 0;
            for (int i = mgBaseLevel; i < curLevel; i++)
            {
                MGLevel mgLvl = m_MGTables.GetMGLevelData(i);
                totalNeed += mgLvl.nextLevelExp;
            }
            return totalNeed;
        }

        // 装备魔魂
        public bool Puton(Item item)
        {
            if (item == CurrentEquipMG)
            {
                UIMgr.instance.CallAlertWindow(m_StringTable.GetString(LocalStringIndex.MG_ALREADY_EQUIPPED_NOT));
                return false;
            }

            //脱下缘灵才能装备魔魂
            KitBagPage equipedPage = OwnPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.EQUIP_KITBAG);
            // The wings scan only runs when the equip page holds more than one item, so a single
            // equipped item of any type never blocks.
            if (equipedPage != null && equipedPage.GetPageItems().Count > 1)
            {
                foreach (Item euqipedItem in equipedPage.GetPageItems())
                {
                    uint itemtype = euqipedItem.GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();

                    if (itemtype == (uint)ItemSort.ITEM_WINGS)
                    {
                        string toastContext = m_StringTable.GetString(LocalStringIndex.MG_TAKEOFF_YUANLING_NOT);
                        UIMgr.instance.ShowToast(toastContext);
                        return false;
                    }
                }
            } 

            if (this.CareEventExist(MGNetEventID.MG_PUTON))
            {
                return false;
            }

            // The request waits on a single PACKET condition with operate type Any.
            // OnKitBagItemChanged clears it when a matching magic-ghost, MG-task or entry-way item
            // changes, which skips OnPlayerAttributeOperate because that method ignores PACKET
            // conditions.
            ToggleNetworkEventData networkEvent = new ToggleNetworkEventData();
            networkEvent.m_netEventID = MGNetEventID.MG_PUTON;
            networkEvent.m_flyTime = 0;
            CareEventData careEvent = new CareEventData() as CareEventData;
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Any;
            networkEvent.m_careEvent.Add(careEvent);
            AddCareEvent(networkEvent.m_netEventID, networkEvent);

            // 发送服务器请求(装备魔魂)
            vallerel.C2S_Equipment_Magic_Request request = new vallerel.C2S_Equipment_Magic_Request();
            request.uMagicGuid = item.ItemGuid;
            request.uEquipmentType = 1;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Equipment_Magic_Request>(request);

            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunZhuangBei);
            return true;
        }

        // 脱下魔魂
        public bool TakeOff()
        {
            KitBagPage equipedPage = OwnPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.EQUIP_KITBAG);
            if (equipedPage != null && equipedPage.GetPageItems().Count > 1)
            {
                foreach (Item euqipedItem in equipedPage.GetPageItems())
                {
                    uint itemtype = euqipedItem.GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();
                    if (itemtype == (uint)ItemSort.ITEM_WINGS)
                    {
                        string toastContext = m_StringTable.GetString(LocalStringIndex.MG_TAKEOFF_YUANLING_NOT);
                        UIMgr.instance.ShowToast(toastContext);
                        return false;
                    }
                }
            }

            if (this.CareEventExist(MGNetEventID.MG_TAKEOFF))
            {
                return false;
            }

            ToggleNetworkEventData networkEvent = new ToggleNetworkEventData();
            networkEvent.m_netEventID = MGNetEventID.MG_TAKEOFF;
            networkEvent.m_flyTime = 0;
            CareEventData careEvent = new CareEventData() as CareEventData;
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Any;
            networkEvent.m_careEvent.Add(careEvent);
            AddCareEvent(networkEvent.m_netEventID, networkEvent);

            // 发送服务器请求(取消装备魔魂)
            vallerel.C2S_TearDown_Magic_Request request = new vallerel.C2S_TearDown_Magic_Request();
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_TearDown_Magic_Request>(request);

            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunZhuangBei);
            return true;
        }

        /// <summary>
        /// Same flow as TakeOff, with the item GUID in the request. Both methods share the
        /// MG_TAKEOFF key, so a pending request from either one blocks the other.
        /// </summary>
        public bool TakeOffCommonMG(ulong uItemGuid)
        {
            KitBagPage equipedPage = OwnPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.EQUIP_KITBAG);
            if (equipedPage != null && equipedPage.GetPageItems().Count > 1)
            {
                foreach (Item euqipedItem in equipedPage.GetPageItems())
                {
                    uint itemtype = euqipedItem.GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();
                    if (itemtype == (uint)ItemSort.ITEM_WINGS)
                    {
                        string toastContext = m_StringTable.GetString(LocalStringIndex.MG_TAKEOFF_YUANLING_NOT);
                        UIMgr.instance.ShowToast(toastContext);
                        return false;
                    }
                }
            }

            if (this.CareEventExist(MGNetEventID.MG_TAKEOFF))
            {
                return false;
            }

            ToggleNetworkEventData networkEvent = new ToggleNetworkEventData();
            networkEvent.m_netEventID = MGNetEventID.MG_TAKEOFF;
            networkEvent.m_flyTime = 0;
            CareEventData careEvent = new CareEventData() as CareEventData;
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Any;
            networkEvent.m_careEvent.Add(careEvent);
            AddCareEvent(networkEvent.m_netEventID, networkEvent);

            // 发送服务器请求(取消装备魔魂)
            vallerel.C2S_TearDown_CommonMagic_Request request = new vallerel.C2S_TearDown_CommonMagic_Request();
            request.uMagicGuid = uItemGuid;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_TearDown_CommonMagic_Request>(request);

            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunZhuangBei);
            return true;
        }

        // 分解魔魂
        public bool Decompose(Item item)
        {
            m_Decomposetor.OnConfirmDecompose(item);
            return true;
        }

        // 提升魔魂品质
        public void QualityUpgrade()
        {
            m_QualityUpgrade.Upgrade();
        }

        public void QualityUpgradeMG(ulong uItemGuid)
        {
            m_QualityUpgrade.UpgradeMG(uItemGuid);
        }

        public bool CareEventExist(MGNetEventID eventID)
        {
            return m_CareEventMap.ContainsKey(eventID);
        }

        public void AddCareEvent(MGNetEventID eventID, ToggleNetworkEventData networkData)
        {
            m_CareEventMap.Add(eventID, networkData);
        }

        // 魔魂升级
        public void Upgrade(List<Item> nutrimentList)
        {
            m_Upgradetor.Upgrade(nutrimentList);
        }

        public void UpgradeMG(List<Item> nutrimentList, ulong uTargetGuid)
        {
            m_Upgradetor.UpgradeMG(nutrimentList, uTargetGuid);
        }

        // 魔魂继承
        public void Inherit(Item firstItem, Item secondItem)
        {
            m_Inheritor.Inherit(firstItem, secondItem);
        }

        // 挑战魔魂
        public void ExtractMG()
        {
            m_Getor.Extract();
        }

        // 刷新魔魂
        public void RefreshMG(bool bCommon)
        {
            m_Getor.Refresh(bCommon);
        }

        // 清除魔魂
        public void RemoveMG(int nIndex)
        {
            m_Getor.Remove(nIndex);
        }

        public void GatherMG()
        {
            m_Getor.GatherMG();
        }
        // 魔魂闯关
        public void ChallengeMG()
        {
            m_Getor.Challenge();
        }
        //系统组建
        public bool BuildMG(uint uItemID)
        {
            bool bCanBuild=m_Getor.BuildMGPartCheck(uItemID);
            if (ItemFactory.Instance.GetItemTemplet(uItemID) == null)
            {
                bCanBuild = false;
                DebugConsole.LogWarning("魔宠合成失败ID:"+uItemID);
            }
            if (bCanBuild)
            {
                m_Getor.BuildMGPart(uItemID);
            }
            if (bCanBuild)
            {
                SoundManager.instance.PlaySoundEffect("BangPaiQiFu");
            }
            return bCanBuild;
        }

        /// <summary>
        /// Shares the MG_PUTON key with Puton, so only one put-on of either kind can be pending.
        /// Unlike Puton, it has no wings or same-item check. The combat-power event fires before
        /// the request is sent.
        /// </summary>
        public void SendEquipCommonMGMsg(ulong uItemGuid,uint uCellIndex)
        {
            if (this.CareEventExist(MGNetEventID.MG_PUTON))
            {
                return;
            }

            ToggleNetworkEventData networkEvent = new ToggleNetworkEventData();
            networkEvent.m_netEventID = MGNetEventID.MG_PUTON;
            networkEvent.m_flyTime = 0;
            CareEventData careEvent = new CareEventData() as CareEventData;
            careEvent.m_Type = CareEventType.PACKET;
            careEvent.m_OperateType = OPERATYPE.Any;
            networkEvent.m_careEvent.Add(careEvent);
            AddCareEvent(networkEvent.m_netEventID, networkEvent);

            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunZhuangBei);

            // 发送服务器请求(装备魔魂)
            vallerel.C2S_Equipment_CommonMagic_Request request = new vallerel.C2S_Equipment_CommonMagic_Request();
            request.uMagicGuid = uItemGuid;
            request.uIndex = uCellIndex;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Equipment_CommonMagic_Request>(request);
        }



        // 某个实体是否是当前挑战的魔魂
        public bool IsCurrentChallengeMG(Monster monster)
        {
            if (CurChallengeMG == null)
            {
                return false;
            }
            string monsterParseString = CurChallengeMG.GetAttribute("mgmonsterhag").AttributeValue.AsString();
            if (monsterParseString == monster.p_sEntityTemplate)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs at least one filled slot, no challenge item and a remove count below 2. The count
        /// comes from the local player's manager on GameClient rather than from this instance.
        /// Example: two empty slots give a count of 2, so the result is false.
        /// </summary>
        public bool IsCanRemove()
        {
            return this.CanExtractMG() && (CurChallengeMG == null) && (GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRemoveCount() < 2);
        }

        /// <summary>
        /// Under a Unity coroutine, yielding a plain value waits one frame, so the equip page is
        /// scanned after the current kit-bag change has been applied.
        /// </summary>
        public IEnumerator DelayCheckEquipMG()
        {
            yield return 1;
            CheckEquipMG();
        }

        /// <summary>
        /// Picks the first equip-page item of the magic-ghost type with the boss flag set. When the
        /// item reference changes, a non-null item first loads its entity bundles, then
        /// instantiates the entity and raises the change event. A null item raises the event at
        /// once. When the reference is the same but matches the pre-update snapshot by GUID, the
        /// event is raised only if the quality changed.
        /// </summary>
        public void CheckEquipMG()
        {
            Item oldMG = m_CurEquipMG;
            m_CurEquipMG = null;
            if (m_player.Data.KitBagSys != null)
            {
                KitBag kitBag = this.OwnPlayer.Data.KitBagSys;
                KitBagPage kitPage = this.OwnPlayer.Data.KitBagSys.GetPage(KitBagePageDefine.EQUIP_KITBAG);
                if (kitPage != null)
                {
                    List<Item> pageItem = kitPage.GetPageItems();
                    for (int i = 0; i < pageItem.Count; i++)
                    {
                        Item item = pageItem[i];
                        ItemSort itype = (ItemSort)item.GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();
                        if ((itype == ItemSort.ITEM_MAGICGHOST) && (item.GetAttribute(GlobalConst.ATTRIBUTE_MG_BOSS).AttributeValue.AsBool()))
                        {
                            m_CurEquipMG = item;
                            break;
                        }
                    }
                }
            }
            if (oldMG != m_CurEquipMG)
            {
                if (CurrentEquipMG != null)
                {
                    string monsterParseString = CurrentEquipMG.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                    EntityTemplateTable entityTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                    m_kDefenderEntityTemplate = entityTable.GetEntityTemplate(monsterParseString);

                    // Collects the defender template's precache names into an array. The load
                    // callback below captures this array so it can unload the same list
                    // afterwards.
                    Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable = new Dictionary<string, AfterPrecacheOperateType>();
                    m_kDefenderEntityTemplate.GetPrecacheResource(kPrecacheResourceTable);
                    string[] aPrecacheResource = new string[kPrecacheResourceTable.Count];
                    kPrecacheResourceTable.Keys.CopyTo(aPrecacheResource, 0);
                    ResMgr.instance.StartLoadBundleList(aPrecacheResource, delegate()
                        {
                            // When the world has gone by the time loading finishes, the error is
                            // logged and the change event is not raised for this item. The bundles
                            // are unloaded in either case.
                            if (GameClient.Instance.p_kWorld != null)
                            {
                                GameClient.Instance.p_kWorld.GenerateEntityGameObjectInstance(m_kDefenderEntityTemplate);
                                if (m_OnEquipedChangedEvent != null)
                                {
                                    m_OnEquipedChangedEvent(CurrentEquipMG);
                                }
                            }
                            else
                            {
                                DebugConsole.LogError("Load Magic Ghost Finished null == GameClient.Instance.p_kWorld");
                            }
                            ResMgr.instance.UnLoadBundleList(aPrecacheResource, false);
                        });
                }
                else
                {
                    if (m_OnEquipedChangedEvent != null)
                    {
                        m_OnEquipedChangedEvent(CurrentEquipMG);
                    }
                }
            }
            else if (CurrentEquipMG != null
                && m_OldEquipMG != null
                && CurrentEquipMG.ItemGuid == m_OldEquipMG.ItemGuid)
            {
                // A missing quality attribute counts as 0. Example: the snapshot at quality 3 and
                // the current item at 4 raise the change event, while equal values do not.
                DynamicAttribute cur = CurrentEquipMG.GetAttribute("mgquality");
                DynamicAttribute old = m_OldEquipMG.GetAttribute("mgquality");
                int nNewMGQuality = (cur != null) ? cur.AttributeValue.AsInt() : 0;
                int nOldMGQuality = (old != null) ? old.AttributeValue.AsInt() : 0;
                // The snapshot is cleared whether or not quality changed, so each update is
                // compared only once.
                m_OldEquipMG = null;
                if (nNewMGQuality != nOldMGQuality)
                {
                    if (m_OnEquipedChangedEvent != null)
                    {
                        m_OnEquipedChangedEvent(CurrentEquipMG);
                    }
                }
            }
        }

        //--------------------------------------------------------------------
        void LoadMGEntity(List<string> strEntityName, ResMgr.OnLoadResFinished callback)
        {
            List<string> aSetAssets = new List<string>();
            EntityTemplateTable entityTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            AvatarDataTable styleData = DataTableMgr.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
            for (int ii = 0; ii < strEntityName.Count; ii++)
            {
                EntityTemplate entityTemplate = entityTable.GetEntityTemplate(strEntityName[ii]);
                if (entityTemplate == null)
                {
                    DebugConsole.LogError("not found EntityTemplate Name:" + strEntityName[ii]);
                    continue;
                }
                aSetAssets.Add(entityTemplate.m_sModelFile);
                for (int jj = 0; jj < entityTemplate.m_aStyleComponentID.Count; jj++)
                {
                    List<string> aGearAssets = styleData.GetGearAssets(entityTemplate.m_aStyleComponentID[jj]);
                    aSetAssets.AddRange(aGearAssets);
                }
            }
            List<string> retAssets = new List<string>();
            for (int i = 0; i < aSetAssets.Count; ++i)
            {
                if (!string.IsNullOrEmpty(aSetAssets[i]))
                {
                    retAssets.Add(aSetAssets[i]);
                }
            }
            string[] aAssets = new string[retAssets.Count];
            retAssets.CopyTo(aAssets);
            ResMgr.instance.StartLoadBundleList(aAssets, callback);// 加载list里所有的assetbundle
        }
        /// <summary>
        /// Tries a prebuilt template first: a child named like the entity under
        /// GameObjectTemplateSet/EntityGameObjectTemplateSet is cloned, moved to local y 9000 and
        /// returned directly, without the camera stripping below. Otherwise the object is built
        /// with StyleGenerator when style components exist, or instantiated from an already loaded
        /// bundle's mainAsset. It returns null when the template or the bundle is missing.
        /// </summary>
        GameObject GetEntityGameObject(string strEntityName)
        {
            GameObject myInst = null;

            // 静态实体拷贝
            Transform kEntityGameObjectTemplateSet = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");
            if (kEntityGameObjectTemplateSet != null)
            {
                int nChildCount = kEntityGameObjectTemplateSet.childCount;
                for (int i = 0; i < nChildCount; ++i)
                {
                    Transform entityGameObjectTemplate = kEntityGameObjectTemplateSet.GetChild(i);
                    if (entityGameObjectTemplate.name == strEntityName)
                    {
                        myInst = GameObject.Instantiate(entityGameObjectTemplate.gameObject) as GameObject;
                        myInst.transform.localPosition = new Vector3(0, 9000, 0);
                        return myInst;
                    }
                }
            }

            EntityTemplateTable entityTable = DataTableMgr.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            EntityTemplate entityTemplate = entityTable.GetEntityTemplate(strEntityName);
            if (entityTemplate == null)
            {
                DebugConsole.LogError("not found EntityTemplate Name:" + strEntityName);
                return null;
            }

            List<uint> aStyleComponentID = entityTemplate.m_aStyleComponentID;
            if (aStyleComponentID.Count > 0)
            {
                StyleGenerator kStyleGenerator = new StyleGenerator();
                myInst = kStyleGenerator.GenerateStyleGameObject(entityTemplate.m_sModelFile, aStyleComponentID);
            }
            else
            {
                AssetBundle kEntityRes = ResMgr.instance.GetBundle(entityTemplate.m_sModelFile);
                if (null != kEntityRes)
                {
                    myInst = GameObject.Instantiate(kEntityRes.mainAsset) as GameObject;
                }
            }

            if (null != myInst)
            {
                // Removes every Behaviour on the "Camera" and "Body_Camera" children under the
                // instance's first child. The loops run backwards over the arrays so that each
                // component gets destroyed. GetChild(0) requires the instance to have at least one
                // child.
                Transform kSceneCamera = myInst.transform.GetChild(0).FindChild("Camera");
                if (kSceneCamera != null)
                {
                    Behaviour[] akChildrenBehaviors = kSceneCamera.GetComponents<Behaviour>();
                    for (int i = akChildrenBehaviors.Length - 1; i >= 0; --i)
                    {
                        GameObject.DestroyImmediate(akChildrenBehaviors[i]);
                    }
                }
                kSceneCamera = myInst.transform.GetChild(0).FindChild("Body_Camera");
                if (kSceneCamera != null)
                {
                    Behaviour[] akChildrenBehaviors = kSceneCamera.GetComponents<Behaviour>();
                    for (int i = akChildrenBehaviors.Length - 1; i >= 0; --i)
                    {
                        GameObject.DestroyImmediate(akChildrenBehaviors[i]);
                    }
                }
            }

            return myInst;
        }
        //-----------------------------------------------------------------------
        //logicEvent//
        public void OnObtainItem(Item item)
        {
            OnKitBagItemChanged(item, OPERATYPE.Add);
        }

        public void OnRemovedItem(Item item)
        {
            OnKitBagItemChanged(item, OPERATYPE.Remove);
        }

        /// <summary>
        /// When the updated item is the equipped one, matched by GUID, the old copy is kept so the
        /// delayed CheckEquipMG can compare quality across the update.
        /// </summary>
        public void OnUpdateItem(Item item, Item oldItem)
        {
            if (m_CurEquipMG != null && oldItem.ItemGuid == m_CurEquipMG.ItemGuid)
            {
                m_OldEquipMG = oldItem;
            }
            OnKitBagItemChanged(item, OPERATYPE.Changed);
        }

        public void OnAttributeAdded(DynamicAttribute attribute)
        {
            OnPlayerAttributeOperate(attribute, null, OPERATYPE.Add);
        }

        public void OnAttributeRemoving(DynamicAttribute attribute)
        {
            OnPlayerAttributeOperate(attribute, null, OPERATYPE.Remove);
        }

        public void OnPlayerAttributeChanged( DynamicAttribute attribute, Variable preVariable)
        {
            OnPlayerAttributeOperate(attribute, preVariable, OPERATYPE.Changed);
        }

        /// <summary>
        /// Only the MG list, challenge and record attributes are considered. For each pending
        /// request, the first non-PACKET condition that matches this attribute name and this
        /// operation (or Any) is removed, so one change clears at most one condition per request. A
        /// request whose conditions run out is sent to UIMoHun's ProcessCareEvent as [id, data] and
        /// removed after the loop. Example: a request waiting on changes to two of these attributes
        /// needs both changes to arrive.
        /// </summary>
        public void OnPlayerAttributeOperate(DynamicAttribute attribute, Variable preVariable, OPERATYPE operateType)
        {
            switch (attribute.GetAttributeName())
            {
                case GlobalConst.ATTRIBUTE_MG_LIST:
                case GlobalConst.ATTRIBUTE_MG_CHALLENGE:
                case GlobalConst.ATTRIBUTE_MG_GET_RECORD:
                    List<MGNetEventID> removeEvent = new List<MGNetEventID>();
                    foreach (var item in m_CareEventMap)
                    {
                        for (int i = 0; i < item.Value.m_careEvent.Count; ++i)
                        {
                            if (item.Value.m_careEvent[i].m_Type == CareEventType.PACKET)
                            {
                                continue;
                            }
                            if (((item.Value.m_careEvent[i].m_OperateType == OPERATYPE.Any)
                                    || (item.Value.m_careEvent[i].m_OperateType == operateType))
                                && (item.Value.m_careEvent[i].m_AttriName == attribute.GetAttributeName()))
                            {
                                // Breaking right after RemoveAt means the index shift caused by
                                // the removal never skips a condition.
                                item.Value.m_careEvent.RemoveAt(i);
                                if (item.Value.m_careEvent.Count <= 0)
                                {
                                    object[] param = new object[2];
                                    param[0] = item.Key;
                                    param[1] = item.Value;
                                    UIMgr.instance.SendMessage<UIMoHun, object[]>("ProcessCareEvent", param);
                                    removeEvent.Add(item.Key);
                                }
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < removeEvent.Count; i++)
                    {
                        m_CareEventMap.Remove(removeEvent[i]);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ignores null items and any item type other than magic ghost, MG task or entry way. A
        /// magic-ghost item schedules CheckEquipMG for the next frame. For each pending request,
        /// the first non-PLAYER condition that matches the operation (or Any) and the item ID is
        /// removed, with −1 matching any ID; a request left with no conditions is sent to UIMoHun
        /// and removed.
        /// </summary>
        public void OnKitBagItemChanged(Item item, OPERATYPE operateType)
        {
            if (item == null)
            {
                return;
            }

            int itemType = item.GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsInt();
            if ((itemType != GlobalConst.ITEM_SORT_MAGICGHOST) 
                && (itemType != GlobalConst.ITEM_SORT_MG_TASK)
                && (itemType != GlobalConst.ITEM_SORT_ENTRYWAY))
            {
                return;
            }   
            // The type is read again as ItemSort for the enum comparison. Only magic-ghost items
            // need the equip re-check.
            ItemSort uiItemSort = (ItemSort)item.GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();
            if (uiItemSort == ItemSort.ITEM_MAGICGHOST)
            {
                GameClient.Instance.StartCoroutine(DelayCheckEquipMG());
            }
            List<MGNetEventID> removeEvent = new List<MGNetEventID>();
            foreach (var item2 in m_CareEventMap)
            {
                for (int i = 0; i < item2.Value.m_careEvent.Count; ++i)
                {
                    if (item2.Value.m_careEvent[i].m_Type == CareEventType.PLAYER)
                    {
                        continue;
                    }
                    if (((item2.Value.m_careEvent[i].m_OperateType == OPERATYPE.Any)
                                || (item2.Value.m_careEvent[i].m_OperateType == operateType))
                        && ((item2.Value.m_careEvent[i].m_ItemID == -1) || (item2.Value.m_careEvent[i].m_ItemID == item.ID)))
                    {
                        item2.Value.m_careEvent.RemoveAt(i);
                        if (item2.Value.m_careEvent.Count <= 0)
                        {
                            object[] param = new object[2];
                            param[0] = item2.Key;
                            param[1] = item2.Value;
                            UIMgr.instance.SendMessage<UIMoHun, object[]>("ProcessCareEvent", param);
                            removeEvent.Add(item2.Key);
                        }
                        break;
                    }
                }
            }
            for (int i = 0; i < removeEvent.Count; i++)
            {
                m_CareEventMap.Remove(removeEvent[i]);
            }
        }

        /// <summary>
        /// The result is forwarded only while the window is open; otherwise it is dropped.
        /// </summary>
        public void HandleMGPromoteQuality(bool bSuccess)
        {
            if (UIMgr.instance.IsOpen<UIMoHun>())
            {
                UIMgr.instance.SendMessage<UIMoHun, bool>("PlayPinZhiUpgradeEffect", bSuccess);
            }
        }

        public void OnMonsterDied(Monster monster)
        {
            
        }

        /// <summary>
        /// Acts only in the challenge dungeon and only for this manager's player. It hides combat
        /// UI and disables input. With revives left, it shows the reborn prompt and spends one.
        /// Otherwise it fires ChallengeMGFailed with DontRelive, which returns here through
        /// OnLogicEvent. Example: with uReborn at 1, the first death offers a revive and the second
        /// fails the challenge.
        /// </summary>
        public void OnPlayerDied(uint uEntityID)
        {
            if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.MG_CHALLENGE_DUNGEON_ID)
            {
                return;
            }
            if (uEntityID != m_player.p_uID)
            {
                return;
            }
            UISkillButton.p_bSkillButtonVisible = false;
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");//关闭血条等
			InputMgr.Instance.Disable ();
            UIDungeonCombat.p_bbIsHiteMonsterHP = true;
            // 死亡后处理
            if (GameClient.Instance.p_kWorld.uReborn > 0)
            {
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("RebornInChallengeMagicGhost");
                GameClient.Instance.p_kWorld.uReborn--;
            }
            else
            {
                LogicEventSystem.Instance.FireLogicEvent(LogicEventType.ChallengeMGFailed, (int)ChallengeMGDungeonFailedType.DontRelive);
            }
        }

        public void OnSwapEntity(Entity entity)
        {
        }

        /// <summary>
        /// Must run for PACKET-type pending requests to resolve; without these hooks such requests
        /// only clear by timing out. Release does not detach these handlers.
        /// </summary>
        public void OnPlayerDataInitialized()
        {
            OwnPlayer.Data.KitBagSys.OnObtainItem += this.OnObtainItem;
            OwnPlayer.Data.KitBagSys.OnRemovedItem += this.OnRemovedItem;
            OwnPlayer.Data.KitBagSys.OnUpdateItem += this.OnUpdateItem;
        }

        /// <summary>
        /// Each case casts Args[0] directly, so the sender must pass the expected type: an int
        /// failure type, a Monster, an Entity or a uint entity ID.
        /// </summary>
        public void OnLogicEvent(LogicEvent logicEvent)
        {
            switch (logicEvent.Type)
            {
                case LogicEventType.ReadyEnterWorld:
                    OnReadyEnterWorld();
                    break;
                case LogicEventType.ChallengeMGWon:
                    OnChallengeMGWon();
                    break;
                case LogicEventType.ChallengeMGFailed:
                    OnChallengeMGFailed((int)logicEvent.Args[0]);
                    break;
                case LogicEventType.MonsterDied:
                    OnMonsterDied(logicEvent.Args[0] as Monster);
                    break;
                case LogicEventType.SpawnEntity:
                    OnSwapEntity(logicEvent.Args[0] as Entity);
                    break;
                case LogicEventType.PlayerDied:
                    OnPlayerDied((uint)logicEvent.Args[0]);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ignored unless a challenge is running. ForceReturnTown closes the UI and goes to town
        /// without changing the state. The user-choice and no-revive cases pause the fight, set
        /// Failed and show the failure UI. Any other failure type only clears the scene item.
        /// </summary>
        public void OnChallengeMGFailed(int nFailedType)
        {
            if (m_ChallengeState != ChallengeState.Challenging)
            {
                return;
            }
            ChallengeMGDungeonFailedType eFaileType = (ChallengeMGDungeonFailedType)nFailedType;
            if (eFaileType == ChallengeMGDungeonFailedType.ForceReturnTown)
            {
                UIMgr.instance.CloseUi<UISkillButton>();
                UIMgr.instance.CloseUi<UIFinishDungeon>();  
                GameClient.Instance.RequestEnterTown();
            }
            else if (eFaileType == ChallengeMGDungeonFailedType.FailedByUserChoice
                     || eFaileType == ChallengeMGDungeonFailedType.DontRelive)
            {
                InputMgr.Instance.DisableCombatButtons();
                GameClient.Instance.p_kWorld.PauseAI();
                UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
                m_ChallengeState = ChallengeState.Failed;
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("FailedChallengeMagicGhost");
            }
            // Cleared for every failure type that gets past the state guard, so UpdateChallenge no
            // longer has a drop to match against.
            m_CurChallengeMGHagInScene = null;
        }

        /// <summary>
        /// Accepted only from Challenging, so a repeated win event is ignored. Setting Won hands
        /// control to UpdateChallenge on the next Update.
        /// </summary>
        public void OnChallengeMGWon()
        {
            if (m_ChallengeState != ChallengeState.Challenging)
            {
                return;
            }
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
            UIMgr.instance.CloseUi<UISkillButton>();
            GameClient.Instance.p_kWorld.PauseAI();
            m_ChallengeState = ChallengeState.Won;
        }

        public void OnConfirmExitDungeon()
        {
            GameClient.Instance.RequestEnterTown();
        }

        /// <summary>
        /// Entering the challenge dungeon starts the challenge and clones the item named by the
        /// challenge attribute. The picked list is cleared and the equip page is re-checked on
        /// every world entry, here synchronously rather than with the one-frame delay.
        /// </summary>
        public void OnReadyEnterWorld()
        {
            if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
            {
                m_ChallengeState = ChallengeState.Challenging;
                DynamicAttribute attribute = this.OwnPlayer.Data.GetAttribute(GlobalConst.ATTRIBUTE_MG_CHALLENGE);
                uint mgItemID = attribute.AttributeValue.AsUInt();
                m_CurChallengeMGHagInScene = ItemFactory.Instance.GetItemTemplet(mgItemID).Clone();
            }            
            m_PickedMGList.Clear();
            CheckEquipMG();
        }

        /// <summary>
        /// A pick is counted only while the MOHUN page has a free cell. Repeated picks of one
        /// template ID increase its count.
        /// </summary>
        public void OnPickMG(ItemEntity entity)
        {
            if (this.OwnPlayer.Data.KitBagSys.GetFreeBagCellCount(KitBagePageDefine.MOHUN_KITBAG) > 0)
            {
                if (m_PickedMGList.ContainsKey(entity.MGItemID))
                {
                    m_PickedMGList[entity.MGItemID] = m_PickedMGList[entity.MGItemID] + 1;
                }
                else
                {
                    m_PickedMGList.Add(entity.MGItemID, 1);
                }
            }
        }

        public void OnInstanceEntityTemplateBefore(List<string> templateList)
        {
            
        }

        /// <summary>
        /// Instantiates the same effects that GetPrecacheResource listed: the ring effect in any
        /// dungeon, plus the second effect in the challenge dungeon.
        /// </summary>
        public void OnInstanceEntityTemplateAfter()
        {
            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_SHOUHUN_GUANGQUAN, false);
                if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.MG_CHALLENGE_DUNGEON_ID)
                {
                    EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_HUAMO, false);
                }
            }
        }

        /// <summary>
        /// Checks each entry-way template ID on the common-goods page once and compares its in-bag
        /// count with the fragment table's consume count. It returns true at the first ID that has
        /// enough. Example: a need of 10 with 12 in the bag gives true. A consume count of 0
        /// returns false for the whole check at once, even if a later ID would qualify.
        /// </summary>
        public bool IsShowRedPoint()
        {
            List<uint> CheckList = new List<uint>();

            KitBagPage kitpage = m_player.Data.KitBagSys.GetPage(KitBagePageDefine.COMMONGOODS_KITBAG);
            if (kitpage != null)
            {
                List<Item> itemlist = kitpage.GetPageItems();
                for (int i = 0; i < itemlist.Count; i++)
                {
                    uint uitype = itemlist[i].GetAttribute(GlobalConst.ATTRIBUTE_ITEM_TYPE).AttributeValue.AsUInt();
                    if (uitype == GlobalConst.ITEM_SORT_ENTRYWAY)
                    {
                        if (CheckList.Contains(itemlist[i].ID))
                        {
                            continue;
                        }

                        CheckList.Add(itemlist[i].ID);
                        uint inbagcount;

                        inbagcount = kitpage.GetItemCountByItemId(itemlist[i].ID);
                        uint needcount = m_MGTables.GetMGFragmentTable(itemlist[i].ID).uConsumeCount;
                        if (needcount == 0)//也是没把灵珠大师升级数据填在这里。
                        {
                            return false;
                        }
                        if (inbagcount >= needcount)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
