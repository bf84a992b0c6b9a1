/*
 * Keeps one registry of game data tables keyed by the integer value of DataTableName, plus a map
 * from the same keys to bundle paths. The constructor fills the path map. InitAllDataTable then
 * creates the static table objects and asks ResMgr to load all listed bundles in one batch, and
 * OnLoaded feeds each bundle's main asset text to the matching table's Init before unloading it
 * and raising OnLoadComplete. Other tables are created on demand through InitDynamicTable, which
 * registers the object at once and fills it from its bundle in a coroutine on GameClient, raising
 * OnDynamicLoadComplete per table.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

namespace AssemblyCSharp
{
    public partial class DataTableMgr : Singleton<DataTableMgr>
    {
       /// <summary>
       /// Bundle path for each table key; filled by the constructor, read by InitAllDataTable and
       /// OnLoaded, and released by OnLoaded once the batch is done.
       /// </summary>
       private Dictionary<int, string>      m_DataTablePath;
       /// <summary>
       /// Every registered table object, keyed by (int)DataTableName; it is null until
       /// InitAllDataTable runs, so that call must come before GetDataTable, InitDynamicTable,
       /// CheckErrorAllDataTable or DestroyTable.
       /// </summary>
       private Dictionary<int, DataTableBase> m_DataTableLib;

	   /// <summary>
	   /// Raised once by OnLoaded, after every bundle-backed table from InitAllDataTable has been
	   /// given its text.
	   /// </summary>
	   public event Action OnLoadComplete;
	   /// <summary>
	   /// Raised after each dynamically loaded table finishes Init, with that table as the
	   /// argument; handlers tell tables apart only by the object passed.
	   /// </summary>
	   public event Action<DataTableBase> OnDynamicLoadComplete;

       ///////////////////////////////////////////////////////////////////////////////
		public DataTableMgr()
		{
			// Paths are filled here so they exist before InitAllDataTable copies them into the
			// load request.
			InitDataTablePath();
		}

		void InitDataTablePath()
		{
			// Dictionary.Add throws on a repeated key, so each DataTableName may appear only once
			// in this list; a new table needs an entry both here and in InitAllDataTable to be
			// filled by OnLoaded.
			m_DataTablePath = new Dictionary<int,string>();
		    m_DataTablePath.Add((int)DataTableName.ATTRIBUTE_TABLE , "DataTable/DynamicProperties/attributes.zwres");
            m_DataTablePath.Add((int)DataTableName.PLAYER_DATA_TABLE , "DataTable/DynamicProperties/players.zwres");
            m_DataTablePath.Add((int)DataTableName.SKILL_DATA_TABLE , "DataTable/DynamicProperties/skills.zwres");
            m_DataTablePath.Add((int)DataTableName.SKILL_INFO_TABLE , "DataTable/GameLogic/Client/SkillInfo.zwres");
            m_DataTablePath.Add((int)DataTableName.ACTOR_DATA_TABLE , "DataTable/GameLogic/Client/Actor.zwres");
            m_DataTablePath.Add((int)DataTableName.NPC_DATA_TABLE , "DataTable/GameLogic/Client/NPC.zwres");
            m_DataTablePath.Add((int)DataTableName.AI_DATA_TABLE , "DataTable/GameLogic/Client/AI.zwres");
            m_DataTablePath.Add((int)DataTableName.STRING_DATA_TABLE , "DataTable/GameLogic/Client/StringTable.zwres");
            m_DataTablePath.Add((int)DataTableName.AVATAR_DATA_TABLE , "DataTable/GameLogic/Client/AvatarGear.zwres");
            m_DataTablePath.Add((int)DataTableName.AVATARCOLOR_DATA_TABLE , "DataTable/GameLogic/Client/AvatarEffectColor.zwres");
            m_DataTablePath.Add((int)DataTableName.PLAYERLEVELUP_DATA_TABLE, "DataTable/GameLogic/Global/levelUpConfig.zwres");
            m_DataTablePath.Add((int)DataTableName.TASK_DATA_TABLE, "DataTable/DynamicProperties/tasksList.zwres");
            m_DataTablePath.Add((int)DataTableName.DIALOGUE_DATA_TABLE, "DataTable/GameLogic/Client/Dialogue.zwres");
            m_DataTablePath.Add((int)DataTableName.TIMESTORE_TABLE, "DataTable/GameLogic/Global/TimeStoreItems.zwres");
            m_DataTablePath.Add((int)DataTableName.NPC_STORE_TABLE, "DataTable/GameLogic/Client/NPCStore.zwres");
            m_DataTablePath.Add((int)DataTableName.HIT_EFFECT_TABLE, "DataTable/GameLogic/Client/HitEffectTable.zwres");
            m_DataTablePath.Add((int)DataTableName.STRENGTHEN_DATA_TABLE, "DataTable/GameLogic/Global/StrengthenConsume.zwres");
            m_DataTablePath.Add((int)DataTableName.COMPOUND_DATA_TABLE, "DataTable/DynamicProperties/AttributeCompoundParamMap.zwres");
            m_DataTablePath.Add((int)DataTableName.GLOBAL_TABLE, "GameWorld/GlobalTable.zwres");
            m_DataTablePath.Add((int)DataTableName.MAGIC_TABLE, "DataTable/GameLogic/Global/MagicGhostTables.zwres");
            m_DataTablePath.Add((int)DataTableName.SKILL_CONFIG_TABLE, "DataTable/GameLogic/Global/SkillConfigTable.zwres");
            m_DataTablePath.Add((int)DataTableName.SPIRITMAP_TABLE, "DataTable/GameLogic/Global/SpiritMap.zwres");
            m_DataTablePath.Add((int)DataTableName.BEATINGEXPLODE_TABLE, "DataTable/GameLogic/Client/BeatingExplodeEffectTable.zwres");
            m_DataTablePath.Add((int)DataTableName.DAILY_TASK_RANDOM_TABLE, "DataTable/GameLogic/Global/DaliyTaskRandomTable.zwres");
            m_DataTablePath.Add((int)DataTableName.SHOP_ITEMS_TABLE, "DataTable/GameLogic/Global/ShopItems.zwres");
            m_DataTablePath.Add((int)DataTableName.STONERESON_TABLE, "DataTable/GameLogic/Global/StoneResonanceMap.zwres");
            m_DataTablePath.Add((int)DataTableName.DUNGEON_TABLE, "DataTable/GameLogic/Global/DungeonTable.zwres");
            m_DataTablePath.Add((int)DataTableName.IMMORTAL_TREE_TABLE, "DataTable/GameLogic/Global/ImmortalTreeConfig.zwres");
            m_DataTablePath.Add((int)DataTableName.BUILD_EQUIPMENT_TABLE, "DataTable/GameLogic/Global/BuildEquipmentConsume.zwres");
            m_DataTablePath.Add((int)DataTableName.MATERIAL_POSITION_TABLE, "DataTable/GameLogic/Global/MaterialPositionTables.zwres");
            m_DataTablePath.Add((int)DataTableName.SOUND_EFFECT_TABLE, "DataTable/GameLogic/Client/SoundEffectTable.zwres");
            m_DataTablePath.Add((int)DataTableName.GET_PLAYER_TITLE_TABLE, "DataTable/GameLogic/Global/TitleLevelUpTable.zwres");
            m_DataTablePath.Add((int)DataTableName.FULLSTARAWARD_DATA_TABLE, "DataTable/GameLogic/Global/FullStarAward.zwres");
            m_DataTablePath.Add((int)DataTableName.DUNGEONAWARD_TABLE, "DataTable/GameLogic/Global/DungeonRewardTable.zwres");
            m_DataTablePath.Add((int)DataTableName.TIPSINFO_TABLE, "DataTable/GameLogic/Global/TipsInfoTable.zwres");
            m_DataTablePath.Add((int)DataTableName.BUFF_DATA_TABLE, "DataTable/DynamicProperties/buffs.zwres");
            m_DataTablePath.Add((int)DataTableName.GOD_TABLE, "DataTable/GameLogic/Global/GodTable.zwres");
            m_DataTablePath.Add((int)DataTableName.TIMELINE_TABLE, "DataTable/GameLogic/Client/DirectScenarioTimeLineTable.zwres");
            m_DataTablePath.Add((int)DataTableName.GUILD_TABLE, "DataTable/GameLogic/Global/GuildTables.zwres");
            m_DataTablePath.Add((int)DataTableName.DAILYREWARD_TABLE, "DataTable/GameLogic/Global/DailyRewardTable.zwres");
		    m_DataTablePath.Add((int)DataTableName.ATLAS_TABLE, "DataTable/GameLogic/Global/AtlasTable.zwres");
            m_DataTablePath.Add((int)DataTableName.NOVICE_GUIDE_TABLE, "DataTable/GameLogic/Client/NoviceGuideTable.zwres");
            m_DataTablePath.Add((int)DataTableName.ORNAMENT_TALBE, "DataTable/GameLogic/Client/OrnamentConfigTable.zwres");
            m_DataTablePath.Add((int)DataTableName.MENTAL_TABLE, "DataTable/GameLogic/Global/MentalTable.zwres");
            m_DataTablePath.Add((int)DataTableName.VIP_TABLE, "DataTable/GameLogic/Global/VIPconfig.zwres");
            m_DataTablePath.Add((int)DataTableName.EQUIPMENT_BAPTIVE_TABLE, "DataTable/GameLogic/Global/EquipmentBaptizeTable.zwres");
            m_DataTablePath.Add((int)DataTableName.LOADING_TIP_TABLE, "DataTable/GameLogic/Client/LoadingTipTable.zwres");
            m_DataTablePath.Add((int)DataTableName.LOADING_ENVIROMENT_SETTING_TABLE, "DataTable/GameLogic/Client/LoadingSceneEviromentSettingTable.zwres");
            m_DataTablePath.Add((int)DataTableName.MONSTERBUBBLE_TABLE, "DataTable/GameLogic/Client/MonsterBubbleTable.zwres");
            m_DataTablePath.Add((int)DataTableName.TODEMON_TABLE, "DataTable/GameLogic/Client/ToDemonTable.zwres");
            m_DataTablePath.Add((int)DataTableName.SETTING_TABLE, "DataTable/GameLogic/Client/SettingTable.zwres");
            m_DataTablePath.Add((int)DataTableName.NOVICE_GUIDE_CHECK_TABLE, "DataTable/GameLogic/Client/NoviceGuideCheckTable.zwres");
            m_DataTablePath.Add((int)DataTableName.RANGE_EFFECT_TABLE, "DataTable/GameLogic/Client/RangeEffectTable.zwres");
            m_DataTablePath.Add((int)DataTableName.ACTIVITY_TABLE, "DataTable/GameLogic/Global/ActivityTables.zwres");
            m_DataTablePath.Add((int)DataTableName.DIRTYWORD_TABLE, "DataTable/GameLogic/Client/DirtyWordTable.zwres");
            m_DataTablePath.Add((int)DataTableName.EFFECT_VALUE_TABLE, "DataTable/GameLogic/Client/TransferEffectTable.zwres");
            m_DataTablePath.Add((int)DataTableName.TURN_UP_CARD_AWARD_TABLE, "DataTable/GameLogic/Global/TurnUpCardAwardTabel.zwres");
            m_DataTablePath.Add((int)DataTableName.COMBATPOWER_TABLE, "DataTable/GameLogic/Client/CombatPower.zwres");
            m_DataTablePath.Add((int)DataTableName.CAMERA_TRACK_TABLE, "DataTable/GameLogic/Client/CameraTrackTable.zwres");
            m_DataTablePath.Add((int)DataTableName.ROLE_SHOW_TABLE, "DataTable/GameLogic/Client/RoleShowTable.zwres");
            m_DataTablePath.Add((int)DataTableName.SYSTEM_OPEN_TABLE, "DataTable/GameLogic/Global/SystemOpenLevelTable.zwres");
            m_DataTablePath.Add((int)DataTableName.ACTOR_PROFILE_TABLE, "DataTable/GameLogic/Client/ActorProfile.zwres");
            m_DataTablePath.Add((int)DataTableName.ACTIVITY_MAP_TABLE, "DataTable/GameLogic/Global/ActivityMap.zwres");
            m_DataTablePath.Add((int)DataTableName.LEVEL_GIFT_TABLE, "DataTable/GameLogic/Global/GiftTable.zwres");
            m_DataTablePath.Add((int)DataTableName.PRECACHE_UI_TABLE, "DataTable/GameLogic/Client/PrecacheUITable.zwres");
            m_DataTablePath.Add((int)DataTableName.JIUTIANLUNJIAN_TABLE, "DataTable/GameLogic/Global/JiuTianLunJianConfig.zwres");
            m_DataTablePath.Add((int)DataTableName.SKILL_CANJUAN_TABLE, "DataTable/GameLogic/Global/SkillCanJuanTable.zwres");
            m_DataTablePath.Add((int)DataTableName.HINT_UPGRADE_COMBAT_SYS_TABLE, "DataTable/GameLogic/Client/HintUpgradeCombatSysTable.zwres");
            m_DataTablePath.Add((int)DataTableName.GROUPBOSS_TABLE, "DataTable/GameLogic/Global/GroupBossTable.zwres");
        }
      
        /// <summary>
        /// Creates a fresh object for each static table, starts one batched bundle load for every
        /// path with OnLoaded as the callback, and returns the number of registered tables. The
        /// count includes tables without a path: SCENE_TABLE is counted, but OnLoaded does not call
        /// its Init because it has no entry in m_DataTablePath.
        /// </summary>
        public int InitAllDataTable()
        {
            // Calling this again replaces the whole registry with new, empty table objects,
            // dropping any dynamic tables registered before.
            m_DataTableLib = new Dictionary<int, DataTableBase>();
            m_DataTableLib.Add((int)DataTableName.ATTRIBUTE_TABLE , new AttributeDataTable());
            m_DataTableLib.Add((int)DataTableName.PLAYER_DATA_TABLE , new PlayerDataTable());
            m_DataTableLib.Add((int)DataTableName.SKILL_DATA_TABLE , new SkillDataTable());
            m_DataTableLib.Add((int)DataTableName.SKILL_INFO_TABLE , new SkillInfoTable());
            m_DataTableLib.Add((int)DataTableName.ACTOR_DATA_TABLE , new ActorDataTable());
            m_DataTableLib.Add((int)DataTableName.NPC_DATA_TABLE , new NPCTable());
            m_DataTableLib.Add((int)DataTableName.AI_DATA_TABLE , new AIDataTable());
            m_DataTableLib.Add((int)DataTableName.STRING_DATA_TABLE , new StringTable());
            m_DataTableLib.Add((int)DataTableName.AVATAR_DATA_TABLE , new AvatarDataTable());
            m_DataTableLib.Add((int)DataTableName.AVATARCOLOR_DATA_TABLE , new AvatarEffectColorTable());
            m_DataTableLib.Add((int)DataTableName.TASK_DATA_TABLE, new TaskDataTable());
            m_DataTableLib.Add((int)DataTableName.DIALOGUE_DATA_TABLE, new DialogueTable());
            m_DataTableLib.Add((int)DataTableName.TIMESTORE_TABLE, new TimeStoreItemTable());
            m_DataTableLib.Add((int)DataTableName.NPC_STORE_TABLE, new NPCStoreTable());
            m_DataTableLib.Add((int)DataTableName.HIT_EFFECT_TABLE, new HitEffectTable());
            m_DataTableLib.Add((int)DataTableName.STRENGTHEN_DATA_TABLE, new StrengthenConsumeTable());

           

            m_DataTableLib.Add((int)DataTableName.PLAYERLEVELUP_DATA_TABLE, new LevelUpExperienceTable());
            m_DataTableLib.Add((int)DataTableName.COMPOUND_DATA_TABLE, new CompoundDataTable());
            m_DataTableLib.Add((int)DataTableName.GLOBAL_TABLE, new GlobalTable());
            m_DataTableLib.Add((int)DataTableName.SKILL_CONFIG_TABLE , new SkillConfigTable());
            m_DataTableLib.Add((int)DataTableName.SPIRITMAP_TABLE, new SpiritMapTable());
            m_DataTableLib.Add((int)DataTableName.BEATINGEXPLODE_TABLE, new BeatingExplodeEffectTable());
            m_DataTableLib.Add((int)DataTableName.SHOP_ITEMS_TABLE, new ShopItemsTable());
            m_DataTableLib.Add((int)DataTableName.STONERESON_TABLE, new GemResonTable());
            m_DataTableLib.Add((int)DataTableName.MAGIC_TABLE, new MagicGhostTables());
            m_DataTableLib.Add((int)DataTableName.DAILY_TASK_RANDOM_TABLE, new DaliyTaskRandomTable());
            m_DataTableLib.Add((int)DataTableName.DUNGEON_TABLE, new DungeonTable());
            m_DataTableLib.Add((int)DataTableName.IMMORTAL_TREE_TABLE, new ImmortalTreeDataTable());
            m_DataTableLib.Add((int)DataTableName.BUILD_EQUIPMENT_TABLE, new BuildEquipmentTable());
            m_DataTableLib.Add((int)DataTableName.MATERIAL_POSITION_TABLE, new MaterialPositionTable());
            m_DataTableLib.Add((int)DataTableName.SOUND_EFFECT_TABLE, new SoundEffectTable());
            m_DataTableLib.Add((int)DataTableName.GET_PLAYER_TITLE_TABLE, new PlayerTitleTable());
            m_DataTableLib.Add((int)DataTableName.FULLSTARAWARD_DATA_TABLE, new FullStarAwardTable());
            m_DataTableLib.Add((int)DataTableName.DUNGEONAWARD_TABLE, new DungeonRewardTable());
            m_DataTableLib.Add((int)DataTableName.TIPSINFO_TABLE, new TipsInfoTable());
            m_DataTableLib.Add((int)DataTableName.BUFF_DATA_TABLE, new BuffDataTable());
            m_DataTableLib.Add((int)DataTableName.GOD_TABLE, new GodTable());
            m_DataTableLib.Add((int)DataTableName.TIMELINE_TABLE, new ScenarioTimeLineTable());
            m_DataTableLib.Add((int)DataTableName.GUILD_TABLE, new GuildTables());
            m_DataTableLib.Add((int)DataTableName.DAILYREWARD_TABLE, new DailyRewardTable());
			m_DataTableLib.Add((int)DataTableName.ATLAS_TABLE, new AtlasTable());
            m_DataTableLib.Add((int)DataTableName.NOVICE_GUIDE_TABLE, new NovicGuideTable());
            m_DataTableLib.Add((int)DataTableName.ORNAMENT_TALBE, new OrnamentTables());
            m_DataTableLib.Add((int)DataTableName.VIP_TABLE, new VipTable());
            m_DataTableLib.Add((int)DataTableName.EQUIPMENT_BAPTIVE_TABLE, new EquipmentBaptizeTable());
            m_DataTableLib.Add((int)DataTableName.MENTAL_TABLE, new MentalTable());
            m_DataTableLib.Add((int)DataTableName.LOADING_TIP_TABLE, new LoadingTipTable());
            m_DataTableLib.Add((int)DataTableName.LOADING_ENVIROMENT_SETTING_TABLE, new LoadingSceneEviromentSettingTable());
            m_DataTableLib.Add((int)DataTableName.MONSTERBUBBLE_TABLE, new MonsterBubbleTable());
            m_DataTableLib.Add((int)DataTableName.TODEMON_TABLE, new ToDemonTable());
            m_DataTableLib.Add((int)DataTableName.SETTING_TABLE, new SettingTable());
            m_DataTableLib.Add((int)DataTableName.NOVICE_GUIDE_CHECK_TABLE, new NoviceGuideCheckTable());
            m_DataTableLib.Add((int)DataTableName.RANGE_EFFECT_TABLE, new RangeEffectTable());
            m_DataTableLib.Add((int)DataTableName.ACTIVITY_TABLE, new ActivityTables());
            m_DataTableLib.Add((int)DataTableName.DIRTYWORD_TABLE, new FilterDirtyWordTable());
            m_DataTableLib.Add((int)DataTableName.EFFECT_VALUE_TABLE, new EffectValueTable());
            m_DataTableLib.Add((int)DataTableName.TURN_UP_CARD_AWARD_TABLE, new TurnUpCardAwardTabel());
            m_DataTableLib.Add((int)DataTableName.COMBATPOWER_TABLE, new CombatPowerTable());
            m_DataTableLib.Add((int)DataTableName.ROLE_SHOW_TABLE, new RoleShowTable());
            m_DataTableLib.Add((int)DataTableName.CAMERA_TRACK_TABLE, new CameraTrackTable());
            m_DataTableLib.Add((int)DataTableName.SYSTEM_OPEN_TABLE, new SystemOpenLevelTable());
            m_DataTableLib.Add((int)DataTableName.ACTOR_PROFILE_TABLE, new ActorProfileTable());
            m_DataTableLib.Add((int)DataTableName.ACTIVITY_MAP_TABLE, new ActivityMgrTable());
            m_DataTableLib.Add((int)DataTableName.LEVEL_GIFT_TABLE, new LevelGiftTable());
            m_DataTableLib.Add((int)DataTableName.PRECACHE_UI_TABLE, new PrecacheUITable());
            m_DataTableLib.Add((int)DataTableName.JIUTIANLUNJIAN_TABLE, new NineSwordTable());
            m_DataTableLib.Add((int)DataTableName.SCENE_TABLE, new SceneTable());
            m_DataTableLib.Add((int)DataTableName.SKILL_CANJUAN_TABLE, new SkillCanJuanTable());
            m_DataTableLib.Add((int)DataTableName.HINT_UPGRADE_COMBAT_SYS_TABLE, new HintUpgradeCombatSysTable());
            m_DataTableLib.Add((int)DataTableName.GROUPBOSS_TABLE, new GroupBossTable());
            // The path values are copied to an array because StartLoadBundleList takes string[];
            // their order follows the dictionary's enumeration.
            string[] strPath = new string[m_DataTablePath.Values.Count];
            m_DataTablePath.Values.CopyTo(strPath, 0);

            // At this point the tables are only constructed; their data arrives when OnLoaded
            // runs, so readers should wait for OnLoadComplete before using them.
            ResMgr.instance.StartLoadBundleList(strPath, OnLoaded);

            return m_DataTableLib.Count;
        }

        /// <summary>
        /// Runs each registered table's own CheckError, covering the static tables and any dynamic
        /// tables registered so far.
        /// </summary>
        public void CheckErrorAllDataTable()
        {
            var enumer = m_DataTableLib.GetEnumerator();
            while (enumer.MoveNext())
            {
                enumer.Current.Value.CheckError();
            }
        }

        /// <summary>
        /// Defers the item, monster and random-name tables to a coroutine on GameClient so they are
        /// requested a frame after the caller.
        /// </summary>
        public void InitAllDataTableLater()
        {
            GameClient.Instance.StartCoroutine(DelayInitTables());
        }

        IEnumerator DelayInitTables()
        {
            // In a Unity coroutine, yielding a plain int resumes on the next frame; the value 2 is
            // not used as a count.
            yield return 2;

            // Each call returns right after registering the table and starting its own load
            // coroutine, so the log below marks the requests, not finished loading; a name already
            // registered is left as it is.
            Singleton<DataTableMgr>.Instance.InitDynamicTable<ItemDataTable>(DataTableName.ITEM_TABLE, "DataTable/DynamicProperties/items.zwres");
            Singleton<DataTableMgr>.Instance.InitDynamicTable<MonsterDataTable>(DataTableName.MONSTER_DATA_TABLE, "DataTable/DynamicProperties/monsters.zwres");
            Singleton<DataTableMgr>.Instance.InitDynamicTable<RandomNameTable>(DataTableName.RANDOM_NAME_TABLE, "DataTable/GameLogic/Client/RandomNameTable.zwres");
            Debug.Log("InitTableFinished");

        }

        /// <summary>
        /// Callback for the batched load: for each registered table that has a path, passes the
        /// bundle's main asset as a string to Init, then unloads that bundle with true.
        /// </summary>
        void OnLoaded()
        {
            var enumer = m_DataTableLib.GetEnumerator();
            while (enumer.MoveNext())
            {
                // Dynamically loaded tables and SCENE_TABLE have no path entry and are skipped
                // here.
                if (m_DataTablePath.ContainsKey(enumer.Current.Key))
                {
                    enumer.Current.Value.Init(ResMgr.instance.GetBundle(m_DataTablePath[enumer.Current.Key]).mainAsset.ToString());
                    ResMgr.instance.UnLoadBundle(m_DataTablePath[enumer.Current.Key], true);
                }
            }

            // Paths are needed only for this one batch, so the map is released once every table
            // has its text.
            m_DataTablePath.Clear();
            m_DataTablePath = null;

            // Listeners run only after all tables above are initialized, which makes this the
            // point from which GetDataTable returns filled static tables.
            if (OnLoadComplete != null)
                OnLoadComplete();
        }
        ///////////////////////////////////////////////////////////////////////////////
        public T GetDataTable<T>(DataTableName name) where T : DataTableBase
        {
	      	// Returns null both when nothing is registered under the name and when the registered
	      	// table is not a T, because 'as' yields null on a type mismatch. Example:
	      	// GetDataTable<NPCTable>(NPC_DATA_TABLE) returns the NPCTable, while
	      	// GetDataTable<SkillInfoTable>(NPC_DATA_TABLE) returns null.
	      	DataTableBase 	file = null;
		    m_DataTableLib.TryGetValue((int)name, out file);
		    return file as T;
        }

        public string GetTablePath(DataTableName name)
        {
            // TryGetValue sets path to null when the key is missing, so the string.Empty default
            // is overwritten and an unknown name yields null.
            string path = string.Empty;
            m_DataTablePath.TryGetValue((int)name, out path);
            return path;
        }

        /// <summary>
        /// Registers a new T under the name at once and starts LoadDynamicTable; the object is
        /// visible through GetDataTable before its Init has run. Calls for a name already
        /// registered do nothing, so a table is loaded at most once until DestroyTable removes it.
        /// </summary>
        public void InitDynamicTable<T>(DataTableName name, string url) where T : DataTableBase, new()
        {
            if (m_DataTableLib.ContainsKey((int)name) == false)
            {
				m_DataTableLib[(int)name] = new T();
                GameClient.Instance.StartCoroutine(LoadDynamicTable<T>(name, url));
            }
        }

        /// <summary>
        /// Same as the two-argument overload, except that the coroutine loads every bundle in
        /// fatherurl before the main bundle.
        /// </summary>
        public void InitDynamicTable<T>(DataTableName name, string url , List<string> fatherurl) where T : DataTableBase, new()
        {
            if (m_DataTableLib.ContainsKey((int)name) == false)
            {
                m_DataTableLib[(int)name] = new T();
                GameClient.Instance.StartCoroutine(LoadDynamicTable<T>(name, url , fatherurl));
            }
        }

        /// <summary>
        /// Waits for ResMgr.LoadBundle to finish, then feeds the main asset text to the table that
        /// InitDynamicTable registered, unloads the bundle and notifies listeners.
        /// </summary>
        IEnumerator LoadDynamicTable<T>(DataTableName name, string url) where T : DataTableBase, new()
        {
            // Yielding the nested coroutine suspends this one until the bundle load completes, so
            // GetBundle below sees the loaded bundle.
            yield return GameClient.Instance.StartCoroutine(ResMgr.instance.LoadBundle(url, null));
			m_DataTableLib[(int)name].Init(ResMgr.instance.GetBundle(url).mainAsset.ToString());
            ResMgr.instance.UnLoadBundle(url, true);

			if( OnDynamicLoadComplete != null)
				OnDynamicLoadComplete (m_DataTableLib[(int)name]);
		}

        IEnumerator LoadDynamicTable<T>(DataTableName name, string url ,List<string> fatherurl) where T : DataTableBase, new()
        {

            // ToArray copies the list, so later changes to fatherurl do not affect this load.
            string[] bundles = fatherurl.ToArray();

            // The listed bundles finish loading before the main bundle starts; only the main
            // bundle is unloaded afterwards, while the ones in fatherurl stay loaded.
            yield return GameClient.Instance.StartCoroutine(ResMgr.instance.LoadBundleList(bundles, null));
            yield return GameClient.Instance.StartCoroutine(ResMgr.instance.LoadBundle(url, null));

            m_DataTableLib[(int)name].Init(ResMgr.instance.GetBundle(url).mainAsset.ToString());
            ResMgr.instance.UnLoadBundle(url, true);

            if (OnDynamicLoadComplete != null)
                OnDynamicLoadComplete(m_DataTableLib[(int)name]);
        }

		/// <summary>
		/// Drops the table from the registry so a later InitDynamicTable for the same name creates
		/// and loads a new one; an unknown name is ignored.
		/// </summary>
		public void DestroyTable(DataTableName name)
		{
			int	nKey	=	(int)name;
			if(m_DataTableLib.ContainsKey(nKey))
			{
                m_DataTableLib[nKey] = null;
				m_DataTableLib.Remove(nKey);
			}
		}
    }
}
