/*
 * Runs one player's swap between a human model and a demon model as a state machine held in
 * m_DemonState. Switch checks the current state and calls PreToDemon or PreToHuman. Those play fog
 * effects and start a coroutine that sets a PreTo state after 0.05 s. Update then performs the
 * swap through TransferToDemon and ToDemon, or TransferToHuman and ToHuman. The OnTo...After
 * methods refresh camera, animation, UI and events. The demon GameObject is kept in
 * m_DemonGameObject and parked inactive until a swap shows it; logic events handle world entry,
 * dungeon end and resurrection, and a dungeon countdown turns a demon back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AssemblyCSharp
{
	/// <summary>
	/// Holds the demon state for one player. The constructor's Init registers the instance with
	/// LogicEventSystem so OnLogicEvent receives world and combat events, and Release removes that
	/// registration together with any live demon model.
	/// </summary>
	public class DemonStateMgr : ILogicEventListener
	{
        /// <summary>
        /// Holds one value at a time. The transient values tell Update and the effect callbacks
        /// which step of a swap is pending. CheckToDemon only starts a swap from Human, and
        /// CheckToHuman only from Demon.
        /// </summary>
        public enum EDemonState
        {
            Demon,  //为恶魔状态
            Human,  //人类状态
            PreToDemon, //播放特效之前转恶魔
            PreToHuman, //播放特效之前转人类
            DemonChanging,  //恶魔转换中
            HumanChanging,  //人类转换中
            TRANSFER, //转生
            HumanNoGoods, //人类状态（未装备化魔）
        }

        private Player m_player;
        /// <summary>
        /// While true, Update counts m_DemonStateTime down for a living demon in a dungeon; false
        /// halts the countdown. Starts true.
        /// </summary>
        private bool m_bPauseDemonStateTime = true;
        /// <summary>
        /// Template of the demon model, set by SetDemonInfo; it supplies the collider size and
        /// offset, the scale, the shadow scale and the name used to find a prebuilt object.
        /// </summary>
        private EntityTemplate m_DemonEntityTemplate;
        /// <summary>
        /// Root of the looping dungeon demon effect, positioned every frame by UpdateEffect; null
        /// when no such effect was stored.
        /// </summary>
        private GameObject m_DemonEffectGameObject;
        /// <summary>
        /// The demon's BoxCollider, cached by ToDemon so UpdateEffect can follow its center.
        /// </summary>
        private BoxCollider m_DemonBoxCollider;
        private GameObject m_DemonGameObject;
        EDemonState m_DemonState;
        string m_strBackGroundMusicName;
        /// <summary>
        /// Gate for transformation inside a dungeon; only OnEnterDungeon sets it, and dungeon end,
        /// last monster death, town entry and the tree or sword results clear it.
        /// </summary>
        bool m_CanToDemonInDungeon;
        /// <summary>
        /// World type of the last world entered, stored as a uint; uint.MaxValue means no world has
        /// been entered yet, which OnEnterWorldReady treats like a change of world type.
        /// </summary>
        uint m_LastEnterWorldType;
        /// <summary>
        /// Seconds left as a demon in a dungeon; reset to GlobalVars.MONSTER_TRIGGER_TIME on
        /// dungeon entry and resurrection, and CheckToDemon refuses once it is zero or less.
        /// </summary>
        float m_DemonStateTime;
        /// <summary>
        /// Frame time accumulated while in PreToDemon or PreToHuman; zeroed by PreToDemon and
        /// PreToHuman so each swap waits its own 0.01 s.
        /// </summary>
        float m_ChangeTime;
        private uint m_DemonItemID;
        /// <summary>
        /// Id of the looping dungeon demon effect; uint.MaxValue means none is stored.
        /// </summary>
        private uint m_uEffectID = uint.MaxValue;
        /// <summary>
        /// Set by OnEnterDungeon so only the first transformation after entering a dungeon creates
        /// the looping effect in OnToDemonAfter, which then clears it.
        /// </summary>
        bool m_bFirst = false;

        /// <summary>
        /// Starter demon item that GetPrecacheResource adds to the bag in the novice dungeon;
        /// OnDungoneFinished removes the same item and clears this field.
        /// </summary>
        private Item m_FreshPlayerDemon = null;

        private System.Random m_kRandom;
        public DemonStateMgr(Player player)
        {
            m_player = player;
            Init();
        }


        /// <summary>
        /// Scale passed to the fog effects played by OnPreToDemon, OnPreToHuman and the two delay
        /// coroutines.
        /// </summary>
        private static float EFFECT_SCALE = 0.7f;
        public bool PauseDemonStateTime
        {
            get { return m_bPauseDemonStateTime; }
            set { m_bPauseDemonStateTime = value; }
        }

        public float DemonStateTime
        {
            get { return m_DemonStateTime; }
            set { m_DemonStateTime = value; }
        }

        /// <summary>
        /// Stores the demon item id and resolves its model template. A temporary item is created
        /// from the id, its mgmonsterhag attribute gives the template name, and that name is looked
        /// up in the entity template table. For uint.MaxValue it stores the id but leaves the
        /// current template as it is.
        /// </summary>
        public void SetDemonInfo(uint uItemID)
        {
            m_DemonItemID = uItemID;
            if (m_DemonItemID == uint.MaxValue) return;
            Item magicGhost = Singleton<ItemFactory>.Instance.CreateItem(m_DemonItemID);
            string demonEntityTemplate = magicGhost.GetAttribute("mgmonsterhag").AttributeValue.AsString();
            EntityTemplateTable kTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            m_DemonEntityTemplate = kTable.GetEntityTemplate(demonEntityTemplate);
        }

        /// <summary>
        /// Null until SetDemonGameObject accepts an object; set back to null when a town reversion
        /// or OnEnterTown destroys it.
        /// </summary>
        public GameObject p_DemonGameObject
        {
            get
            {
                return m_DemonGameObject;
            }
        }

        public DemonStateMgr.EDemonState DemonState
        {
            get
            {
                return m_DemonState;
            }
        }

        public EntityTemplate p_DemonEntityTemplate
        {
            get
            {
                return m_DemonEntityTemplate;
            }
            set
            {
                m_DemonEntityTemplate = value;
            }
        }

        /// <summary>
        /// Resets every field to the human starting state and registers with LogicEventSystem;
        /// Release is the matching unregister.
        /// </summary>
        public void Init()
        {
            m_DemonState = EDemonState.Human;
            m_DemonEffectGameObject = null;
            m_DemonEntityTemplate = null;
            m_DemonGameObject = null;
            m_DemonBoxCollider = null;
            m_FreshPlayerDemon = null;
            m_DemonStateTime = GlobalVars.MONSTER_TRIGGER_TIME;
            m_LastEnterWorldType = uint.MaxValue;
            m_CanToDemonInDungeon = false;
            m_strBackGroundMusicName = string.Empty;
            m_uEffectID = uint.MaxValue;
            m_bFirst = false;
            m_ChangeTime = 0f;
            m_kRandom = new System.Random();
            Singleton<LogicEventSystem>.Instance.RegistEventProcess(this);
        }

        /// <summary>
        /// Per-frame driver. It finishes a pending swap once the player has spent 0.01 s of frame
        /// time in a PreTo state. For a demon, it then keeps the follow effect aligned and runs the
        /// dungeon countdown. A swap only advances while the player is alive, so a dead player
        /// stays in the PreTo state.
        /// </summary>
        public void Update()
        {
            if (m_DemonState == EDemonState.PreToDemon || m_DemonState == EDemonState.PreToHuman)
            {
                if (m_player.p_bAlive)
                {
                    m_ChangeTime += BtDateTime.DeltaTime;
                    // Example: at 60 frames per second one delta is about 0.0167 s, so the swap
                    // happens on the first frame after the coroutine sets the PreTo state.
                    if (m_ChangeTime >= 0.01f)
                    {
                        if (m_DemonState == EDemonState.PreToDemon)
                        {
                            // Only the local player runs the full transfer and restores combat
                            // input. Other players just swap models through ToDemon, which in a
                            // dungeon leaves them in DemonChanging until
                            // OnPlayToMemonEffectFinished.
                            if (IsSelfPlayer())
                            {
								// TransferToDemon must run first: it places and shows the demon
								// model and attaches it to the player object before ToDemon hides
								// the human model.
								TransferToDemon();
                                ToDemon();
                                if (UIMgr.instance.IsOpen<UISkillButton>())
                                {
                                    UIMgr.instance.SendMessage<UISkillButton>("RefreshAllButtons");
                                }
                                InputMgr.Instance.EnableCombatButtons();
                                // Set here directly because ToDemon leaves DemonChanging in a
                                // dungeon, and in that state the countdown below would not run.
                                m_DemonState = EDemonState.Demon;
                            }
                            else
                            {
                                ToDemon();
                            }
                        }
                        else
                        {
                            if (IsSelfPlayer())
                            {
                                // The buff is removed while CurrentDemon still supplies its
                                // mgbuffid, before the models are swapped.
                                RemoveMGBuff();
								// TransferToHuman reads kPlayerObject.DemonGameObject for the
								// facing, and ToHuman clears that reference, so this order is
								// required.
								TransferToHuman();
                                ToHuman();
                                bool bEnableCombatButtons = true;
                                uint uWorldID = GameClient.Instance.p_kWorld.p_uWorldID;
                                // In these three dungeon ids, combat input stays disabled when the
                                // switch back happens after the dungeon is already over.
                                if (GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID == uWorldID || GlobalVars.SECRET_SPACE_ID == uWorldID || GlobalVars.ESCORT_DUNGEON_ID == uWorldID)
                                {
                                    if (GameClient.Instance.p_kWorld.p_eGameStateType == GameStateType.DUNGEON_OVER)
                                    {
                                        bEnableCombatButtons = false;
                                    }
                                }
                                if (bEnableCombatButtons)
                                {
                                    if (UIMgr.instance.IsOpen<UISkillButton>())
                                    {
                                        UIMgr.instance.SendMessage<UISkillButton>("RefreshAllButtons");
                                    }
                                    InputMgr.Instance.EnableCombatButtons();
                                }
                                // Forced to Human here because ToHuman alone leaves HumanChanging
                                // outside town.
                                m_DemonState = EDemonState.Human;
                            }
                            else
                            {
                                ToHuman();
                            }
                        }
                    }
                }
            }

            // Countdown example: with 10 s left and 0.02 s frames, about 500 living frames in a
            // dungeon pass before the value drops below zero. Switch then finds the state Demon
            // and starts PreToHuman.
            if (m_DemonState == EDemonState.Demon)
            {
                UpdateEffect();
            
	            if (m_bPauseDemonStateTime)
	            {
	                if(m_player.p_bAlive)
	                {
	                    if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
	                    {
	                        m_DemonStateTime -= BtDateTime.DeltaTime;
	                        if (m_DemonStateTime < 0)
	                        {
	                            Switch();
	                        }
	                    }
	                }
	            }
            }
         
        }
		/// <summary>
		/// Keeps the looping demon effect under the demon's collider. The x and z values are the
		/// collider center minus the player's bone root local offset, y is kept, and then the
		/// template's collider offset is added. Example: center x 0.5, bone root x 0.2 and offset x
		/// 0.1 give x 0.4. Nothing happens while no effect object is stored.
		/// </summary>
		private void UpdateEffect()
		{
			if(null != m_DemonEffectGameObject)
			{
				m_DemonEffectGameObject.transform.localPosition = new	Vector3(
                            m_DemonBoxCollider.center.x  - ((MovableEntityObject)m_player.p_kEntityObject).BONEROOT().localPosition.x,
                            m_DemonEffectGameObject.transform.localPosition.y,
							m_DemonBoxCollider.center.z  - ((MovableEntityObject)m_player.p_kEntityObject).BONEROOT().localPosition.z) + m_DemonEntityTemplate.m_kColliderOffset;
			}
		}

		/// <summary>
		/// Unregisters from logic events and destroys the demon model only when the state is not
		/// Human; in Human any existing model is left in place.
		/// </summary>
		public void Release()
        {
            Singleton<LogicEventSystem>.Instance.UnRegistEventProcess(this);
            if (m_DemonState != DemonStateMgr.EDemonState.Human && null != m_DemonGameObject)
            {
                UnityEngine.Object.Destroy(m_DemonGameObject);
                m_DemonGameObject = null;
            }
        }

        /// <summary>
        /// Allows becoming a demon only for an existing player in Human state. The local player
        /// also needs a current demon, while other players skip that check. In a dungeon, time must
        /// remain and m_CanToDemonInDungeon must be set.
        /// </summary>
        public bool CheckToDemon()
        {
            if (m_player == null)
            {
                return false;
            }

            if (IsSelfPlayer())
            {
                if (m_player.PlayerDemonMgr.CurrentDemon == null)
                {
                    return false;
                }
            }

            if (m_DemonState != EDemonState.Human)
            {
                return false;
            }

            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                if (DemonStateTime <= 0f)
                {
                    return false;
                }

                if (!m_CanToDemonInDungeon)
                {
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Local player only: combat buttons are disabled until Update finishes the swap, and the
        /// first fog plays at the camera target's world position.
        /// </summary>
        public void OnPreToDemon()
        {
            if (IsSelfPlayer())
            {                
                InputMgr.Instance.DisableCombatButtons();

                SoundManager.instance.PlaySoundEffect("MagicSound");
                EffectManager.instance.PlayEffect(m_player.p_uID, GameConfig.EFFECT_HUAMO_FOG, false, 1f
                                , false, EFFECT_SCALE
                                , Vector3.zero
                                , EffectManager.EffectMode.EM_POS, string.Empty
                                , m_player.p_kEntityObject.p_kCameraTarget.position
                                , true
                                , EffectManager.EffectType.ET_DEFAULT, 1f
                                , delegate() {
                                }
                               );
            }
        }

		/// <summary>
		/// Compares the reference with GameClient's SelfPlayer, so only the local player's manager
		/// answers true.
		/// </summary>
		public bool IsSelfPlayer()
		{
			if(m_player == GameClient.Instance.SelfPlayer)
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// First step toward demon form. It plays idle, zeroes the swap timer, starts the effects
        /// and schedules DelayToDemon on GameClient's coroutine runner. The state stays as it was
        /// until that coroutine runs.
        /// </summary>
        public void PreToDemon()
        {
			m_player.p_kPerformerObject.PerformSequence("idle",0);
			m_ChangeTime = 0;
			OnPreToDemon();
            GameClient.Instance.StartCoroutine(DelayToDemon());
        }

		private void Transfer(GameObject kBeforeGameObject, GameObject kAfterGameObject, System.Action dOver)
		{
			m_DemonState = EDemonState.TRANSFER;
			GameObject kTransferOrganizer = new GameObject();
			TransferOrganizerProcessor kTransferOrganizerProcessor = kTransferOrganizer.AddComponent<TransferOrganizerProcessor>();
			kTransferOrganizerProcessor.m_kNode = kBeforeGameObject.transform;
			kTransferOrganizerProcessor.m_kNode2 = kAfterGameObject.transform;

			// 随机选取转生特效
			EffectValueTable kEffectValueTable = Singleton<DataTableMgr>.Instance.GetDataTable<EffectValueTable>(DataTableName.TRANSFER_EFFECT_TABLE);
			List<EffectValue> kEffectValueList = kEffectValueTable.GetEffectValue(m_DemonEntityTemplate.m_sName);
			int iIndex = m_kRandom.Next(0, kEffectValueList.Count);
			EffectValue kEffectValue = kEffectValueList[iIndex];
			kTransferOrganizerProcessor.m_eShaderEffectMode = kEffectValue.m_eShaderEffectMode;
			kTransferOrganizerProcessor.m_kEffectValue = kEffectValue;

			GameObjectValue kGameObjectValue = kBeforeGameObject.GetComponentInChildren<GameObjectValue>();
			string sEntityTemplate = m_player.p_sEntityTemplate;
			kTransferOrganizerProcessor.m_kEffectSize = kEffectValueTable.GetEffectSize(sEntityTemplate);
			kGameObjectValue = kAfterGameObject.GetComponentInChildren<GameObjectValue>();
			sEntityTemplate = m_player.p_sEntityTemplate;
			kTransferOrganizerProcessor.m_kEffectSize2 = kEffectValueTable.GetEffectSize(sEntityTemplate);

			kTransferOrganizerProcessor.Initialize();
			kTransferOrganizerProcessor.m_dOver += delegate()
			{
				kTransferOrganizerProcessor.End();
				UnityEngine.Object.Destroy(kTransferOrganizer);
				if (dOver != null)
				{
					dOver();
				}
			};
		}

		/// <summary>
		/// Prepares the demon model for display and does nothing for a dead player. Otherwise it
		/// marks DemonChanging and raises OnInProcessDemonEvent(false), which OnToDemonAfter later
		/// answers with true. It also hides the wing gear and attaches m_DemonGameObject to the
		/// player object, so that object must exist.
		/// </summary>
		private void TransferToDemon(System.Action dOver = null)
		{
			if(m_player.p_bAlive){
				m_player.p_kPerformerController.Idle();
			}else{
				return;
			}
			m_DemonState = EDemonState.DemonChanging;
			EventCenter.Instance.OnInProcessDemonEvent(false);

            m_player.ShowOrHiteGear(GearType.Wing, false);

			PlayerObject kPlayerObject = (PlayerObject)m_player.p_kEntityObject;       
        	kPlayerObject.DemonGameObject = m_DemonGameObject;
			
			// 如果为地下城内，那么从Bip01节点设置位置
			// 如果为城镇内，那么从模型根节点设置位置
        	if ((int)GameClient.Instance.p_eWorldType==(int)WorldType.TOWN)
			{
				// 从模型根节点设置位置
				kPlayerObject.DemonGameObject.transform.position = new Vector3(
					kPlayerObject.gameObject().transform.position.x,
					kPlayerObject.gameObject().transform.position.y,
					kPlayerObject.gameObject().transform.position.z);
			}
			else 
			{
				// 从Bip01节点设置位置
				Transform kBip01Transform = GameObjectHelper.GetNode(m_player.p_kEntityObject.gameObject().transform, "Bip01");

				// Outside town only x and z follow the human's Bip01 node; y is fixed at 0.
				kPlayerObject.DemonGameObject.transform.position = new Vector3(
					kBip01Transform.position.x,
					0,
					kBip01Transform.position.z);
				
			}
			
			// 设置方向与角度
			Vector3 scale = kPlayerObject.DemonGameObject.transform.localScale;
			// The z scale keeps its size but is multiplied by the integer value of the player's
			// facing direction, and the rotation is copied, so the demon faces the way the human
			// did.
			kPlayerObject.DemonGameObject.transform.localScale = new Vector3(
				scale.x,
				scale.y,
				Math.Abs(scale.z) * (int)m_player.p_kEntityObject.p_eDirection);
        	kPlayerObject.DemonGameObject.transform.eulerAngles = kPlayerObject.gameObject().transform.eulerAngles;
        	kPlayerObject.DemonGameObject.SetActive(true);
			// 设置循环待机动作
            Transform trans = GameObjectHelper.GetNode(m_DemonGameObject.transform, "Bip01");
            // The animation component sits on Bip01's parent. Town uses idle_c and other worlds
            // use idle, the same choice GetIdleAnimName makes; a missing Bip01 or animation skips
            // this step.
            if (trans != null)
            {
                Animation kAnimation = trans.parent.animation;
                if (kAnimation != null)
				{
					if(GameClient.Instance.p_eWorldType == WorldType.TOWN)
					{
							kAnimation["idle_c"].wrapMode = WrapMode.Loop;
							kAnimation.Play("idle_c");
					}
					else
					{
						kAnimation["idle"].wrapMode = WrapMode.Loop;
		            	kAnimation.Play("idle");
					}
						
					
				}
            }
		}
		
		/// <summary>
		/// Replaces each skinned renderer's material array with a single element holding its first
		/// material, so any extra materials on the demon are dropped. Example: a renderer with two
		/// materials ends with one. Unity's renderer.material gives that first material as a
		/// per-renderer instance.
		/// </summary>
		void RestoreDemonMaterial()
		{			
			GameObject kDemonGameObject = m_DemonGameObject.transform.gameObject;	
			SkinnedMeshRenderer[] kDemonRenderArray = kDemonGameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			for(int i=0;i<kDemonRenderArray.Length;i++)
			{
				// 赋值基本材质给graydemon		
				Material[] kTempMaterial = new Material[1];
				kTempMaterial[0] = kDemonRenderArray[i].material;
				kDemonRenderArray[i].materials = kTempMaterial;				
			}
		}

        /// <summary>
        /// Swaps the visible model to the demon. It hides the human object, attaches and places the
        /// demon object, marks the player data as demon and caches the demon's BoxCollider for
        /// UpdateEffect. The state passes through DemonChanging while OnToDemonAfter runs and
        /// becomes Demon at once only in town; in a dungeon, callers or OnPlayToMemonEffectFinished
        /// set Demon. A dead player is left unchanged.
        /// </summary>
        public void ToDemon()
        {
            if (!m_player.p_bAlive)
            {
                return;
            }
            if (IsSelfPlayer())
            {
                SoundManager.instance.PlayCategorySoundEffect("ToMonster", null);
            }
			
            PlayerObject kPlayerObject = (PlayerObject)m_player.p_kEntityObject;
            kPlayerObject.gameObject().SetActive(false);         
            kPlayerObject.DemonGameObject = m_DemonGameObject;

			if((int)GameClient.Instance.p_eWorldType == (int)WorldType.TOWN)
			{
				Vector3 v = kPlayerObject.gameObject().transform.position;
				kPlayerObject.DemonGameObject.transform.position = new Vector3(v.x, v.y, v.z);
			}
			else
			{
				// Outside town the demon is placed at its own Bip01 x and z with y 0, so the demon
				// model needs a Bip01 node here.
				Transform trans = GameObjectHelper.GetNode(m_DemonGameObject.transform, "Bip01");
				Vector3 v = trans.position;
				kPlayerObject.DemonGameObject.transform.position = new Vector3(v.x, 0, v.z);
			}
			
            kPlayerObject.DemonGameObject.SetActive(true);
            GameObject kFollowEffect = m_DemonGameObject.transform.GetChild(0).gameObject;

            MagicGhostTables mgTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

            if((int)GameClient.Instance.p_eWorldType != (int) WorldType.TOWN)
            {
                MGEffectConfig mgEffectConfig  = mgTable.GetMGEffectConfig(m_DemonItemID);
            }
			
            this.m_player.Data.Demon = true;
            m_DemonBoxCollider = m_DemonGameObject.GetComponent<BoxCollider>();
            m_DemonState = EDemonState.DemonChanging;
            OnToDemonAfter();
            
            if (GameClient.Instance.p_eWorldType == WorldType.TOWN)
            {
                m_DemonState = EDemonState.Demon;
            }


        }

        /// <summary>
        /// Applies god rank colors to every OutGolw component under the demon, inactive ones
        /// included, and activates them. When mIsShowOut is false nothing changes. Requires a demon
        /// object.
        /// </summary>
        public void SetGodForEffect(GodRankInfo info)
        {
            if (info.mIsShowOut)
            {
                OutGolw[] list = m_DemonGameObject.GetComponentsInChildren<OutGolw>(true);
                for (int i = 0; i < list.Length; i++)
                {
                    list[i].SetGodForEffect(info.mOutColor);
                    list[i].gameObject.SetActive(info.mIsShowOut);
                }
            }
        }

        /// <summary>
        /// Adds the buff named by the current demon's mgbuffid attribute, using the Replace repeat
        /// mode; 0 and uint.MaxValue mean no buff. CurrentDemon must not be null.
        /// </summary>
        private void AddMGBuff()
        {
            DynamicAttribute kAttribute = this.m_player.PlayerDemonMgr.CurrentDemon.GetAttribute("mgbuffid");
            if (kAttribute != null)
            {
                PlayerData kPlayerData = this.m_player.Data;
                uint mgBuffID = kAttribute.AttributeValue.AsUInt();
                if(mgBuffID != 0 && mgBuffID != uint.MaxValue)
                kPlayerData.p_kBuffSystem.p_kBuffSet.AddBuff(mgBuffID, this.m_player, this.m_player, BERepeatAddOperate.Replace);
            }
        }
        /// <summary>
        /// Mirrors AddMGBuff: the same attribute and the same 0 and uint.MaxValue exclusions decide
        /// which buff id is removed.
        /// </summary>
        private void RemoveMGBuff()
        {
            DynamicAttribute kAttribute = this.m_player.PlayerDemonMgr.CurrentDemon.GetAttribute("mgbuffid");
            if (kAttribute != null)
            {
                PlayerData kPlayerData = this.m_player.Data;
                uint mgBuffID = kAttribute.AttributeValue.AsUInt();
                if(mgBuffID != 0 && mgBuffID != uint.MaxValue)
                kPlayerData.p_kBuffSystem.p_kBuffSet.RemoveBuff(mgBuffID);
            }
        }

        /// <summary>
        /// Fills the precache table for the local player only. Keys are written with the indexer,
        /// so a resource already present just has its operation overwritten with DELETE. In the
        /// novice dungeon it first puts a starter demon in the bag and asks PlayerDemonMgr to
        /// recheck, before the dungeon branch below reads CurrentDemon.
        /// </summary>
        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            if (!IsSelfPlayer())
            {
                return;
            }



            if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
            {
                // The ALL page is created when missing and then fetched again, so page is set
                // before AddItem.
                KitBagPage page = m_player.Data.KitBagSys.GetPage((uint)KitBagType.ALL);
                if (page == null)
                {
                    m_player.Data.KitBagSys.CreatePage((uint)KitBagType.ALL);
                    page = m_player.Data.KitBagSys.GetPage((uint)KitBagType.ALL);
                }
                // Kept in m_FreshPlayerDemon so OnDungoneFinished can take the same item back out
                // of the bag.
                m_FreshPlayerDemon = Singleton<ItemFactory>.Instance.CreateItem(140001500);
                page.AddItem(m_FreshPlayerDemon);
                m_player.PlayerDemonMgr.CheckDemonChange();
            }

			kPrecacheResourceTable[GameConfig.EFFECT_HUAMO_FOG] = AfterPrecacheOperateType.DELETE;
            kPrecacheResourceTable[GameConfig.EFFECT_HUAMO_FOG1] = AfterPrecacheOperateType.DELETE;

            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                if (m_player.PlayerDemonMgr.CurrentDemon != null)
                {
                    // These dungeon-only effects match what OnInstanceEntityTemplateAfter
                    // instantiates, and the demon template adds its own resources to the same
                    // table.
                    kPrecacheResourceTable[GameConfig.EFFECT_HUAMO] = AfterPrecacheOperateType.DELETE;
                    kPrecacheResourceTable[GameConfig.EFFECT_JIAODI] = AfterPrecacheOperateType.DELETE;
                    string sEntityTemplate = m_player.PlayerDemonMgr.CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                    List<string> kList = new List<string>();
                    EntityTemplateTable kEntityTemplate = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                    EntityTemplate kTemplate = kEntityTemplate.GetEntityTemplate(sEntityTemplate);
                    if (kTemplate == null)
                    {
                        DebugConsole.LogError("not found EntityTemplate Name:" + sEntityTemplate);
                    }
                    Dictionary<string, AfterPrecacheOperateType> kPrecacheEntityTemplateTable = new Dictionary<string,AfterPrecacheOperateType>();
                    kTemplate.GetPrecacheResource(kPrecacheResourceTable);
                }
            }
        }
        /// <summary>
        /// 当GameClient创建场景之前，需要调用这个函数，这样可以把魔幻所需要的RoleTemplate加载到场景里了。
        /// </summary>
        public void OnInstanceEntityTemplateBefore(List<string> templateList)
        {
            // Adds the current demon's template name only in a dungeon where the player has a
            // demon, so the scene build loads that model.
            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                if (m_player.PlayerDemonMgr.CurrentDemon != null)
                {
                    string sEntityTemplate = m_player.PlayerDemonMgr.CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                    templateList.Add(sEntityTemplate);
                }

            }
        }
        /// <summary>
        /// 当GameClient创建场景之后，需要调用这个函数，这样可以把魔幻所需要的Effect加载到场景里了。
        /// </summary>
        public void OnInstanceEntityTemplateAfter()
        {
            // Both fog effects are instantiated in every world because both directions of the swap
            // play them.
            EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_HUAMO_FOG, false);
            EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_HUAMO_FOG1, false);

            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON && m_player.PlayerDemonMgr.CurrentDemon != null)
            {
                EffectManager.instance.InstantiateEffect(GameConfig.EFFECT_HUAMO, false);
            }
        }

        /// <summary>
        /// Completes a dungeon demon swap when its effect ends. Any state other than DemonChanging
        /// is left alone, so a late callback cannot overwrite a newer state.
        /// </summary>
        public void OnPlayToMemonEffectFinished()
        {
            if (m_DemonState != EDemonState.DemonChanging)
            {
                return;
            }

            m_DemonState = EDemonState.Demon;
        }

        /// <summary>
        /// Only a full demon can start the switch back; every transient state refuses.
        /// </summary>
        public bool CheckToHuman()
        {
            
            if (m_DemonState != EDemonState.Demon)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// First step back to human, built like PreToDemon: idle, a zeroed timer, effects and a
        /// DelayToHuman coroutine.
        /// </summary>
        public void PreToHuman()
        {
            m_player.p_kPerformerController.Idle();
            m_ChangeTime = 0f;
            OnPreToHuman();
            GameClient.Instance.StartCoroutine(DelayToHuman());
        }

        /// <summary>
        /// Local player only: plays the fog and sound and disables combat input. The fog's
        /// completion callback sets Human only if the state is still HumanChanging. Needs a current
        /// demon, whose template name is read.
        /// </summary>
        void OnPreToHuman()
        {
            if (IsSelfPlayer())
            {
                string sEntityTemplate = m_player.PlayerDemonMgr.CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                EntityTemplateTable kEntityTemplate = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                EntityTemplate kTemplate = kEntityTemplate.GetEntityTemplate(sEntityTemplate);
                EffectManager.instance.PlayEffect(m_player.p_uID, GameConfig.EFFECT_HUAMO_FOG, false, 1f
                                , false, EFFECT_SCALE
                                , Vector3.zero
                                , EffectManager.EffectMode.EM_POS, string.Empty
                                , m_player.p_kEntityObject.p_kCameraTarget.position
                                , true
                                , EffectManager.EffectType.ET_DEFAULT, 1f
                                , delegate()           
                                    {
                                        if (m_DemonState != DemonStateMgr.EDemonState.HumanChanging)
                                        {
                                            return;
                                        }

                                        m_DemonState = DemonStateMgr.EDemonState.Human;
                                    }
                               );
                SoundManager.instance.PlaySoundEffect("MagicBackSound");

                InputMgr.Instance.DisableCombatButtons();
            }
        }

		/// <summary>
		/// Places the human model where the demon stands, copies the demon's facing and shows the
		/// human. It also restores the demon's materials, loops the idle animation and marks the
		/// player data as non-demon. It must run before ToHuman, which clears
		/// kPlayerObject.DemonGameObject, the source of the facing.
		/// </summary>
		public void TransferToHuman(System.Action dOver = null)
		{
			if(m_player.p_bAlive){
				m_player.p_kPerformerController.Idle();
			}
			EventCenter.Instance.OnInProcessDemonEvent(false);
			this.m_player.Data.Demon = false;
			PlayerObject kPlayerObject = (PlayerObject)m_player.p_kEntityObject;
			
        	if ((int)GameClient.Instance.p_eWorldType==(int)WorldType.TOWN)
			{
				kPlayerObject.gameObject().transform.position = new Vector3(
					m_DemonGameObject.transform.position.x, 
					m_DemonGameObject.transform.position.y, 
					m_DemonGameObject.transform.position.z);
			}
			else 
			{
				kPlayerObject.gameObject().transform.position = new Vector3(
					m_DemonGameObject.transform.position.x, 
					m_DemonGameObject.transform.position.y, 
					m_DemonGameObject.transform.position.z);				
			}
				
            
			
            // 设置方向与角度
			Vector3 scale = kPlayerObject.DemonGameObject.transform.localScale;
			// iScale is +1 when the demon's z scale is positive and -1 otherwise, zero included.
			// Example: demon z -0.8 and human z 1.2 give a human z of -1.2.
			int iScale = 1;
			iScale = scale.z > 0 ? iScale : -iScale;
			kPlayerObject.gameObject().transform.localScale = new Vector3(
				kPlayerObject.gameObject().transform.localScale.x, 
				kPlayerObject.gameObject().transform.localScale.y,	
				Math.Abs(kPlayerObject.gameObject().transform.localScale.z) * iScale);                   
						
            kPlayerObject.gameObject().transform.eulerAngles = kPlayerObject.DemonGameObject.transform.eulerAngles;
            kPlayerObject.gameObject().SetActive(true);


			RestoreDemonMaterial();
			
			// 还原待机动作为idle
			Transform trans = GameObjectHelper.GetNode(kPlayerObject.gameObject().transform, "Bip01");
            if (trans != null)
            {
                Animation kAnimation = trans.parent.animation;
                if (kAnimation != null)
                {
									if(GameClient.Instance.p_eWorldType == WorldType.TOWN)
					{
							kAnimation["idle_c"].wrapMode = WrapMode.Loop;
							kAnimation.Play("idle_c");
					}
					else
					{
						kAnimation["idle"].wrapMode = WrapMode.Loop;
		            	kAnimation.Play("idle");
					}
                }
            }
		}
		
		/// <summary>
		/// Waits 0.05 s so the first fog can start, then plays the second fog and sets PreToDemon
		/// for Update to pick up. If the state already reached Demon meanwhile, nothing happens.
		/// </summary>
		IEnumerator DelayToDemon()
        {
        	yield return new WaitForSeconds(0.05f);
            if (m_DemonState != EDemonState.Demon)
            {
                EffectManager.instance.PlayEffect(m_player.p_uID, GameConfig.EFFECT_HUAMO_FOG1, false, 1f
                                , false, EFFECT_SCALE
                                , Vector3.zero
                                , EffectManager.EffectMode.EM_POS, string.Empty
                                , m_player.p_kEntityObject.p_kCameraTarget.position
                                , true
                                , EffectManager.EffectType.ET_DEFAULT, 1f
                                , delegate()
                                {
                    
                                }
                               );
                m_DemonState = EDemonState.PreToDemon;
            }
        }

        /// <summary>
        /// Same delay for the return: after 0.05 s, unless the state is already Human, it plays the
        /// second fog and sets PreToHuman.
        /// </summary>
        IEnumerator DelayToHuman()
        {
            yield return new WaitForSeconds(0.05f);
            if (m_DemonState != EDemonState.Human)
            {
                EffectManager.instance.PlayEffect(m_player.p_uID, GameConfig.EFFECT_HUAMO_FOG1, false, 1f
                                , false, EFFECT_SCALE
                                , Vector3.zero
                                , EffectManager.EffectMode.EM_POS, string.Empty
                                , m_player.p_kEntityObject.p_kCameraTarget.position
                                , true
                                , EffectManager.EffectType.ET_DEFAULT, 1f
                                , delegate()
                                {
                                    
                                }
                               );
                m_DemonState = EDemonState.PreToHuman;
            }
        }

        /// <summary>
        /// Swaps back to the human model: it hides and detaches the demon object, then places the
        /// human object at the demon's position and shows it. The local player outside town also
        /// restores illumination. The state goes to HumanChanging for OnToHumanAfter, and to Human
        /// at once only in town. Requires m_DemonGameObject to still exist.
        /// </summary>
        public void ToHuman()
        {
			if(m_player.p_bAlive){	
        		m_player.p_kPerformerController.Idle();
			}
            
            this.m_player.Data.Demon = false;
            PlayerObject kPlayerObject = (PlayerObject)m_player.p_kEntityObject;
            if (null != kPlayerObject.DemonGameObject)
            {
                kPlayerObject.DemonGameObject.SetActive(false);
            }            
            kPlayerObject.DemonGameObject = null;

            if (IsSelfPlayer())
            {      
                if ((int)GameClient.Instance.p_eWorldType == (int)WorldType.TOWN)
                {
                    // 从模型根节点设置位置
                    kPlayerObject.gameObject().transform.position = new Vector3(
                        m_DemonGameObject.transform.position.x, 
                        m_DemonGameObject.transform.position.y, 
                        m_DemonGameObject.transform.position.z);
                    kPlayerObject.gameObject().SetActive(true);
                }
                else
                {
                    m_player.p_kEntityObject.gameObject().transform.position = new Vector3(
                        m_DemonGameObject.transform.position.x,
                        m_DemonGameObject.transform.position.y,
                        m_DemonGameObject.transform.position.z);
                    m_player.p_kEntityObject.gameObject().SetActive(true);

                    (m_player.p_kEntityObject as PlayerObject).RestoreIllumin();
                }
            }
            else
            {
                // 从模型根节点设置位置
                kPlayerObject.gameObject().transform.position = new Vector3(
                    m_DemonGameObject.transform.position.x,
                    m_DemonGameObject.transform.position.y,
                    m_DemonGameObject.transform.position.z);
                kPlayerObject.gameObject().SetActive(true); 
            }

            m_DemonState = EDemonState.HumanChanging;
            OnToHumanAfter();

            if (GameClient.Instance.p_eWorldType == WorldType.TOWN)
            {
                m_DemonState = EDemonState.Human;
            }

        }

        /// <summary>
        /// Dungeon counterpart of the town shortcut in ToHuman: only HumanChanging becomes Human.
        /// </summary>
        public void OnPlayToHumanEffectFinished()
        {
            if (m_DemonState != EDemonState.HumanChanging)
            {
                return;
            }

            m_DemonState = EDemonState.Human;
        }


        /// <summary>
        /// Finishes the demon swap: refreshes the model and camera nodes, loops the idle animation
        /// and plays the ground shadow effect in town. For the local player it also retargets the
        /// camera to the bone root at ground height.
        /// </summary>
        public void OnToDemonAfter()
        {
            m_player.p_kEntityObject.RefreshModelNode();
            m_player.p_kEntityObject.RefreshCameraTargetNode();
            Animation kAnimation = m_player.p_kPerformerObject.p_kPerformerGameObject.animation;
            string sAnimName = GetIdleAnimName();
            kAnimation[sAnimName].wrapMode = WrapMode.Loop;
            kAnimation.Play(sAnimName);

            if (GameClient.Instance.p_eWorldType == WorldType.TOWN)
            {
                EffectManager.instance.PlayEffect(m_player.p_uID, GameConfig.EFFECT_JIAODI, true, -1, false, m_DemonEntityTemplate.m_fShadowScale
                            , Vector3.zero, EffectManager.EffectMode.EM_NODE, m_player.p_kEntityObject.p_kCameraTarget.name, new Vector3(0, 0, 0)
                            , false, EffectManager.EffectType.ET_DEFAULT, 1f);
            }

            if (IsSelfPlayer())
            {
                Vector3 v = GameClient.Instance.SelfPlayer.p_kPerformerObject.BONEROOT().transform.localPosition;
                v.y = 0f;
                GameClient.Instance.SelfPlayer.p_kEntityObject.p_kCameraTarget.localPosition = v;
                CameraMgr.instance.camCtrl.target = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kCameraTarget;

                if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
                {
                    //战斗状态下魔化
                    m_player.SetBeatenReactState(false);

                    // Only the first swap after dungeon entry creates the looping effect, and its
                    // root is kept so UpdateEffect can track the collider.
                    if (m_bFirst == true)
                    {
                        m_uEffectID = EffectManager.instance.PlayEffect(m_player.p_uID, GameConfig.EFFECT_HUAMO, true, -1, false, m_DemonEntityTemplate.m_fShadowScale
                           , Vector3.zero, EffectManager.EffectMode.EM_NODE, m_player.p_kEntityObject.gameObject().name, new Vector3(0f, 0, 0)
                           , false, EffectManager.EffectType.ET_DEFAULT, 1f);
                        m_DemonEffectGameObject = EffectManager.instance.GetEffect(m_uEffectID).effectRoot;
                        m_bFirst = false;
                    }

                    // The buff applies only to the local player in a dungeon; RemoveMGBuff in
                    // Update takes it off again.
                    AddMGBuff();
                }
            }
            if (m_player.IOrnamentMgr != null)
            {
                m_player.IOrnamentMgr.OnToDemon();
            }
            
            if(GameClient.Instance.p_eWorldType == WorldType.TOWN)
            {
                UIMgr.instance.SendMessage<UICity>("UpdatePlayerPortrait");
            }

            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                UIMgr.instance.SendMessage<UIDungeonCombat>("UpdatePlayerPortrait");
            }
            // Raises demon success true and then in-process true, closing the
            // OnInProcessDemonEvent(false) from TransferToDemon. In between, the local AutoCtrl,
            // paused by Switch, is reset.
            EventCenter.Instance.OnDemonSucceedEvent(true);
			if(GameClient.Instance.SelfPlayer.AutoCtrl!=null)
			{
				GameClient.Instance.SelfPlayer.AutoCtrl.Reset();
			}
			EventCenter.Instance.OnInProcessDemonEvent(true);
        }

        /// <summary>
        /// Finishes the human swap as the mirror of OnToDemonAfter. In town it also destroys the
        /// demon model and its effect, so the next town transformation needs a new object from
        /// SetDemonGameObject.
        /// </summary>
        public void OnToHumanAfter()
        {

            m_player.p_kEntityObject.RefreshModelNode();
            m_player.p_kEntityObject.RefreshCameraTargetNode();
            if (IsSelfPlayer())
            {
                Vector3 v = GameClient.Instance.SelfPlayer.p_kPerformerObject.BONEROOT().transform.localPosition;
                v.y = 0f;
                GameClient.Instance.SelfPlayer.p_kEntityObject.p_kCameraTarget.localPosition = v;
                CameraMgr.instance.camCtrl.target = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kCameraTarget;

                if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
                {
                    // Restores the beaten reactions that OnToDemonAfter turned off in a dungeon.
                    m_player.SetBeatenReactState(true);
                }
            }
            if (GameClient.Instance.p_eWorldType == WorldType.TOWN)
            {
                UnityEngine.Object.Destroy(m_DemonGameObject);
                if (null != m_DemonEffectGameObject)
                {
                    UnityEngine.Object.Destroy(m_DemonEffectGameObject);
                }

                m_DemonGameObject = null;
                m_DemonEffectGameObject = null;
            }


            Animation kAnimation = m_player.p_kPerformerObject.p_kPerformerGameObject.animation;
            string sAnimName = GetIdleAnimName();
            kAnimation[sAnimName].wrapMode = WrapMode.Loop;
            kAnimation.Play(sAnimName);
            if (m_player.IOrnamentMgr != null)
            {
                m_player.IOrnamentMgr.OnToHunman();
            }

            if (GameClient.Instance.p_eWorldType == WorldType.TOWN)
            {
                UIMgr.instance.SendMessage<UICity>("UpdatePlayerPortrait");
            }

            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                UIMgr.instance.SendMessage<UIDungeonCombat>("UpdatePlayerPortrait");
            }
            EventCenter.Instance.OnDemonSucceedEvent(false);
            this.m_player.Data.Demon = false;

			if(GameClient.Instance.SelfPlayer.AutoCtrl!=null)
			{
				GameClient.Instance.SelfPlayer.AutoCtrl.Reset();
			}
			EventCenter.Instance.OnInProcessDemonEvent(true);
			// Shows the wing gear that TransferToDemon hid.
			m_player.ShowOrHiteGear(GearType.Wing, true);
        }

        /// <summary>
        /// Toggles form with demon first: a Human player goes demon and a Demon player goes human.
        /// Both paths pause the local AutoCtrl until the After methods reset it. In any other state
        /// it returns false and does nothing.
        /// </summary>
        public bool Switch()
        {
            if (CheckToDemon())
            {
				if(GameClient.Instance.SelfPlayer.AutoCtrl!=null)
				{
					GameClient.Instance.SelfPlayer.AutoCtrl.Pause();
				}
                PreToDemon();
                return true;
            }
            else if (CheckToHuman())
            {
				if(GameClient.Instance.SelfPlayer.AutoCtrl!=null)
				{
					GameClient.Instance.SelfPlayer.AutoCtrl.Pause();
				}
                PreToHuman();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the local player's demon model. It resolves the template through SetDemonInfo,
        /// then clones a matching object from the template set or builds one from style components
        /// or the asset bundle. Finally it adds a collider, a rigidbody and a link back to the
        /// player. Returns null when there is no current demon.
        /// </summary>
        public GameObject CreateSelfPlayerDemonGameObject()
        {
            if (m_player.PlayerDemonMgr.CurrentDemon == null)
            {
                return null;
            }

            SetDemonInfo(m_player.PlayerDemonMgr.CurrentDemon.ID);

            GameObject kGameObject = null;
            GameObject kExistGameObject = null;
            Transform ETSTrans = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");
            if (ETSTrans != null)
            {
                int num = ETSTrans.childCount;
                // The first child whose name equals the template name is used.
                for (int i = 0; i < num; i++)
                {
                    Transform trans = ETSTrans.GetChild(i);
                    if (trans.name == m_DemonEntityTemplate.m_sName)
                    {
                        kExistGameObject = trans.gameObject;
                        break;
                    }
                }
            }

            GameClient.Instance.p_kWorld.GenerateEntityGameObjectInstance(m_DemonEntityTemplate);
            if (kExistGameObject != null)
            {
                kGameObject = UnityEngine.Object.Instantiate(kExistGameObject) as GameObject;
            }
            else
            {

                List<uint> styles = m_DemonEntityTemplate.m_aStyleComponentID;
                if (styles.Count > 0)
                {
                    StyleGenerator kStyleGenerator = new StyleGenerator();
                    kGameObject = kStyleGenerator.GenerateStyleGameObject(m_DemonEntityTemplate.m_sModelFile, styles);
                }
                else
                {
                    AssetBundle samples = ResMgr.instance.GetBundle(m_DemonEntityTemplate.m_sModelFile);
                    kGameObject = UnityEngine.Object.Instantiate(samples.mainAsset) as GameObject;
                }
            }

            kGameObject.transform.parent = GameClient.Transform.Find("Scene");
            GameObjectValue kGameObjectValue = kGameObject.AddComponent<GameObjectValue>();
            kGameObjectValue.m_kEntity = m_player;
            kGameObjectValue.m_kEntityObject = m_player.p_kEntityObject;

            BoxCollider kBoxCollider = kGameObject.AddComponent<BoxCollider>();
            kBoxCollider.size = m_DemonEntityTemplate.m_kColliderSize;
            // The collider's center is raised half its height so it stands on the ground. Example:
            // size y 2 and offset (0, 0.1, 0) give center (0, 1.1, 0).
            kBoxCollider.center = new Vector3(0, m_DemonEntityTemplate.m_kColliderSize.y / 2.0f, 0) + m_DemonEntityTemplate.m_kColliderOffset;

            // A trigger collider with gravity off, so the model detects overlaps without physical
            // collisions or falling.
            var rigBody = kGameObject.AddComponent<Rigidbody>();
            rigBody.useGravity = false;
            kGameObject.collider.isTrigger = true;
            // Parked far above the scene until TransferToDemon or ToDemon places it.
            kGameObject.transform.position = new Vector3(0, 9999, 0);
            kGameObject.transform.localScale = Vector3.one * m_DemonEntityTemplate.m_fScale;
            // Child 0 is the same child whose renderers ChangeDemonSceneEffect recolors; it gets
            // an AudioSource here.
            GameObject kDemonEffectGameObject = kGameObject.transform.GetChild(0).gameObject;
            kDemonEffectGameObject.AddComponent<AudioSource>();
            NGUITools.SetLayer(kGameObject, (int)UI.CLayer.Player);

            return kGameObject;
        }

        /// <summary>
        /// Reverts a living player by stage. In PreToDemon only the state resets, while
        /// DemonChanging, Demon and TRANSFER swap the model back. Other states are left as they
        /// are.
        /// </summary>
        public void ForceToHuman()
        {
            if (m_player.p_bAlive)
            {
                if (m_DemonState == DemonStateMgr.EDemonState.PreToDemon)
                {
                    // ToDemon has not run yet, so only the state needs resetting.
                    m_DemonState = DemonStateMgr.EDemonState.Human;
                }
                else if (m_DemonState == DemonStateMgr.EDemonState.DemonChanging
                    || m_DemonState == DemonStateMgr.EDemonState.Demon
                    || m_DemonState == DemonStateMgr.EDemonState.TRANSFER)
                {
                    ToHuman();
                    if (UIMgr.instance.IsOpen<UISkillButton>())
                    {
                        UIMgr.instance.SendMessage<UISkillButton>("RefreshAllButtons");
                    }
                    m_DemonState = DemonStateMgr.EDemonState.Human;
                }
            }
        }

        /// <summary>
        /// Town uses idle_c and every other world uses idle.
        /// </summary>
        string GetIdleAnimName()
        {
            if ((int)GameClient.Instance.p_eWorldType == (int)WorldType.TOWN)
            {
                return "idle_c";
            }
            else
            {
                return "idle";
            }
        }
        /// <summary>
        /// On dungeon end it reverts and blocks further transformation. In the novice dungeon it
        /// also takes the starter demon back out of the bag and then calls CheckEquipDemonDelay.
        /// </summary>
        public void OnDungoneFinished()
        {
            ForceToHuman();
            m_CanToDemonInDungeon = false;
            if (m_FreshPlayerDemon == null) return;
                
            if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
            {
                KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)KitBagType.ALL);
                if (page != null)
                {
                    page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage((uint)KitBagType.ALL);
                    page.RemoveItem(m_FreshPlayerDemon);
                    m_FreshPlayerDemon = null;
                    m_player.PlayerDemonMgr.CheckEquipDemonDelay();
                }
            }
        }

        /// <summary>
        /// Tree and sword results end transformation like a dungeon end, without the starter-demon
        /// cleanup.
        /// </summary>
        void OnImmortalTreeResult()
        {
            ForceToHuman();
            m_CanToDemonInDungeon = false;
        }

        /// <summary>
        /// On the first entry, or when the world type changes, it runs OnEnterTown or
        /// OnEnterDungeon, treating every non-town type as a dungeon. Re-entering the same type
        /// matters only for dungeons: a demon re-applies its model through ToDemon, otherwise
        /// dungeon setup runs again. Example: town then dungeon runs OnEnterDungeon, and dungeon
        /// then dungeon as a demon runs ToDemon.
        /// </summary>
        public void OnEnterWorldReady()
        {
            m_strBackGroundMusicName = SoundManager.instance.GetBackgroundMusicName();

            WorldValue worldvalue = GameClient.Instance.p_kWorld.p_kWorldValue;
            if (m_LastEnterWorldType == uint.MaxValue
                || m_LastEnterWorldType != (uint)worldvalue.m_eWorldType)
            {
                // 上次没进过副本
                // 上次进的是与这次不一样的场景
                if (worldvalue.m_eWorldType == WorldType.TOWN)
                {
                    OnEnterTown();
                }
                else
                {
                    OnEnterDungeon();
                }

                m_LastEnterWorldType = (uint)worldvalue.m_eWorldType;
            }
            else if (worldvalue.m_eWorldType == WorldType.DUNGEON)
            {
                if (DemonState == DemonStateMgr.EDemonState.Demon)
                {
                    ToDemon();
                    // ToDemon leaves DemonChanging outside town, so Demon is restored explicitly.
                    m_DemonState = DemonStateMgr.EDemonState.Demon;
                }
                else
                {
                    OnEnterDungeon();
                }
            }
        }

        /// <summary>
        /// Leaving a dungeon as a full demon swaps back at once; transient states are not handled
        /// here.
        /// </summary>
        public void OnExitDungeon()
        {
            if (DemonState == DemonStateMgr.EDemonState.Demon)
            {
                ToHuman();
                m_DemonState = DemonStateMgr.EDemonState.Human;
            }
        }

        /// <summary>
        /// After the last monster dies no new transformation can start, but an active demon keeps
        /// its form because CheckToHuman ignores this flag.
        /// </summary>
        public void OnLastMonsterDie()
        {
            m_CanToDemonInDungeon = false;
        }

        /// <summary>
        /// Town disables transformation and discards the demon model after swapping back, so the
        /// next OnEnterDungeon builds a fresh one.
        /// </summary>
        public void OnEnterTown()
        {
            m_CanToDemonInDungeon = false;
            if (m_DemonGameObject != null)
            {
                if (m_DemonState != DemonStateMgr.EDemonState.Human)
                {
                    ToHuman();
                }
                m_DemonState = DemonStateMgr.EDemonState.Human;
                // Stops the stored dungeon effect and clears its id.
                EffectManager.instance.StopEffect(m_uEffectID);
                m_uEffectID = uint.MaxValue;
                UnityEngine.Object.Destroy(m_DemonGameObject);
                m_DemonGameObject = null;
            }
        }

        /// <summary>
        /// Arms transformation for a dungeon with a full timer and marks the next swap as the
        /// first, so it creates the looping effect.
        /// </summary>
        public void OnEnterDungeon()
        {
            m_CanToDemonInDungeon = true;
            m_DemonStateTime = GlobalVars.MONSTER_TRIGGER_TIME;

            if(GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.NOVICE_DUNGEON_ID)
            {
                // Subtracting a frame's delta from float.MaxValue leaves it unchanged, so in the
                // novice dungeon the demon timer never runs out.
                m_DemonStateTime = float.MaxValue;
            }
            
            m_bFirst = true;

            if (IsSelfPlayer())
            {
                SetSelfPlayerDemonGameObject();
            }
        }

        void SetSelfPlayerDemonGameObject()
        {
            if(this.m_player.PlayerDemonMgr.CurrentDemon == null)
                return;
            // CreateSelfPlayerDemonGameObject can return null, which SetDemonGameObject ignores.
            SetDemonGameObject(CreateSelfPlayerDemonGameObject());
        }

        /// <summary>
        /// Adopts a demon model once; an existing object or a null argument is ignored. It records
        /// the renderers, their shader names in a parallel array and their illumination values. It
        /// then applies the scene tint and god rank color and leaves the object inactive until a
        /// swap shows it.
        /// </summary>
        public void SetDemonGameObject(GameObject demonGameObject)
        {
            if (null != m_DemonGameObject)
            {
                return;
            }

            if (null == demonGameObject)
            {
                return;
            }

            m_DemonGameObject = demonGameObject;

            PlayerObject kPlayerObject = (PlayerObject)m_player.p_kEntityObject;
            kPlayerObject.DemonRenderer = m_DemonGameObject.GetComponentsInChildren<Renderer>();
            //添加打深拷贝图层
            Dictionary<string, Illumin> newIllumins = new Dictionary<string, Illumin>();
            int num = kPlayerObject.DemonRenderer.Length;
            kPlayerObject.DemonShaderList = new string[num];
            for (int i = 0; i < num; i++)
            {
                kPlayerObject.DemonShaderList[i] = kPlayerObject.DemonRenderer[i].material.shader.name;
                // Illumination is keyed by transform name and taken only from Character or
                // CharacterEx shaders, and the first qualifying renderer for each name wins.
                if (!newIllumins.ContainsKey(kPlayerObject.DemonRenderer[i].transform.name))
                {
                    if (kPlayerObject.DemonRenderer[i].material.shader.name != "Character" && kPlayerObject.DemonRenderer[i].material.shader.name != "CharacterEx")
                        continue;
                    Illumin illumin;
                    illumin.color = kPlayerObject.DemonRenderer[i].material.GetColor("_IlluminColor");
                    illumin.factor = kPlayerObject.DemonRenderer[i].material.GetFloat("_IlluminFactor");
                    newIllumins.Add(kPlayerObject.DemonRenderer[i].transform.name, illumin);
                }
            }
            kPlayerObject.DemonIlluminDic = newIllumins;


            // Runs once. Each break skips the scene tint when the template ignores scene color or
            // when the world, scene or effect setting is missing.
            while (true)
            {
                if (p_DemonEntityTemplate.m_IgnoreSceneColor)
                {
                    break;
                }
                if (GameClient.Instance.p_kWorld == null)
                {
                    break;
                }
                if(GameClient.Instance.p_kWorld.p_kScene == null)
                {
                    break;
                }

                if (GameClient.Instance.p_kWorld.p_kScene.p_kEntitySceneEffectSetting == null)
                {
                    break;
                }

                ChangeDemonSceneEffect(m_DemonGameObject, GameClient.Instance.p_kWorld.p_kScene.p_kEntitySceneEffectSetting);
                break;
            }
            
            GodTable godTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
            // The god rank is read from the local player's data, whichever player this manager
            // belongs to.
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank") != null)
            {
                uint rank = GameClient.Instance.SelfPlayer.Data.GetAttribute("godrank").AttributeValue.AsUInt();
                GodRankInfo info = godTable.GetGodRankInfo(rank);
                SetGodForEffect(info);
                      
            }
            m_DemonGameObject.SetActive(false);
        }

        /// <summary>
        /// Tints only renderers under the first child that use Character or CharacterEx shaders,
        /// using the scene's self light color; material gives each renderer its own instance to
        /// change.
        /// </summary>
        public void ChangeDemonSceneEffect(UnityEngine.GameObject go, EntitySceneEffectSetting effectSetting)
        {
            Renderer[] array1 = go.transform.GetChild(0).GetComponentsInChildren<Renderer>();
            for (int i = 0, count = array1.Length; i < count; ++i)
            {
                if (array1[i].material.shader.name != "Character" && array1[i].material.shader.name != "CharacterEx")
                    continue;
                array1[i].material.color = effectSetting.m_kSelfLightColor;
            }
        }

        public void OnPlayerDie(uint uEntityID)
        {

        }

        /// <summary>
        /// Reverts a demon, or a demon mid-swap, and the state then follows ToHuman: HumanChanging
        /// in a dungeon, Human in town.
        /// </summary>
        public void PlayerFuHuo()
        {
            if (DemonState == DemonStateMgr.EDemonState.Demon || DemonState == DemonStateMgr.EDemonState.DemonChanging)
            {
                ToHuman();
            }
        }

        /// <summary>
        /// Acts only for this manager's player: it refills the timer, reverts a demon, re-enables
        /// combat input and forces Human.
        /// </summary>
        public void OnPlayerResurgence(uint uEntityID)
        {
            if (m_player.p_uID == uEntityID)
            {
                m_DemonStateTime = GlobalVars.MONSTER_TRIGGER_TIME;
                if (DemonState == DemonStateMgr.EDemonState.Demon || DemonState == DemonStateMgr.EDemonState.DemonChanging)
                {
                    ToHuman();
                }
                UIMgr.instance.SendMessage<UISkillButton>("RefreshAllButtons");
                InputMgr.Instance.EnableCombatButtons();
                m_DemonState = EDemonState.Human;
            }
        }

		/// <summary>
		/// Routes logic events to handlers. PlayerDied and PlayerResurgence unbox Args[0] as uint,
		/// so that argument must be a boxed uint or the cast throws.
		/// </summary>
		public void OnLogicEvent(LogicEvent logicEvent)
		{
			switch(logicEvent.Type)
			{
				// Won and failed dungeons share one handler, as do ImmortalTreeResult and
				// NineSwordResult below.
				case LogicEventType.DungoneWon:
				case LogicEventType.DungoneFailed:
					OnDungoneFinished();
					break;
				case LogicEventType.ImmortalTreeResult:
				case LogicEventType.NineSwordResult:
					OnImmortalTreeResult();
					break;			
				case LogicEventType.ReadyEnterWorld:
					OnEnterWorldReady();
					break;
				case LogicEventType.PlayerDied:
					OnPlayerDie((uint)logicEvent.Args[0]);
					break;
				case LogicEventType.PlayerResurgence:
					OnPlayerResurgence((uint)logicEvent.Args[0]);
					break;
                case LogicEventType.ExitDungeon:
                    OnExitDungeon();
                    break;
                case LogicEventType.LastMonsterDie:
                    OnLastMonsterDie();
                    break;
				default:
					break;
			}
		}		
	}
}
