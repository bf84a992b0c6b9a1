/*
 * Dropped item on the client that animates, flies to the local player and reports its pickup.
 * Deserialize reads the host entity and item type, then sets up either a coin toss or an MG effect
 * sequence. Each Update then runs the drop animation, the pick check, the position update and the
 * range check in that order, and each of these branches on the item type. Coins go through a
 * physics toss, a 0.3 s settle delay and an accelerating Slerp toward the player's Bip01 node,
 * while MG items step through MGEffectState. Both paths end in PickupItem, which notifies
 * GameClient and sends the pickup request to the server.
 */
using UnityEngine;
using vallerel;
using System;

/// <summary>
/// Steps of the MG item sequence. Each entry's integer value is also an index into
/// m_MGDropAnimData, so the order and count here must match that array.
/// </summary>
public enum MGEffectState
{
	WAIT_PLAY,
	PLAY_EFFECT,
	SHOW_ENTITY,
	PICKABLE,
	PICKING,
	PICKED,
}

public class MGDropAnim
{
	/// <summary>
	/// Countdown in seconds for most states. In the PICKING slot it is instead added to each frame
	/// and used as a growing Slerp speed.
	/// </summary>
	public float LifeTime;
}

namespace AssemblyCSharp
{
    public class ItemEntity : Entity
    {
		private struct DropAnimInfo
		{
			public Vector2 kInitSpeed;	//x方向位移，y方向初始初速度
			public float fGravity;		//重力加速度
			public bool  bIsDropping;	//是否正在掉落
		}

		private uint		m_uDropMoneyCount;			//掉落的铜钱数
		private uint		m_uHostEntityId;			//掉落铜钱的怪物id
		private ItemEnityType m_eItemEntityType;		//物品实体类型
		private ItemEnityMoveState m_eItemEnityMoveState;//铜钱物品状态：是落地，消失还是正常显示
		/// <summary>
		/// Starts at 1 and is set back to 1 whenever the coin is out of range or not yet pickable,
		/// so every approach accelerates from the same speed.
		/// </summary>
		private float		m_fAccElapsTime = 1.0f;		//当玩家靠近瞬时改变物品位置计时
		private float       m_fAccPickAnmiElapsTime = 0;//当玩家靠近后捡起物品动画计时
		private bool		m_bIsPicked;				//玩家是否捡起物品
		private bool		m_bIsCanPick;				//玩家是否处于可捡起状态
		private bool		m_bIsMoveInPickRange;		//玩家是否移动在捡起物体的范围
		/// <summary>
		/// Holds Time.time at landing, then is zeroed once the coin starts moving so the 0.3 s
		/// delay test keeps passing on later frames.
		/// </summary>
		private float		m_fDelayPickTime;			//延迟用户捡起铜钱的时间，让掉到地面上的铜钱先动一动
		private bool        m_bIsPlayPickSoundOnce;		//捡起铜钱的音效只播一次
		private DropAnimInfo m_kDropAnimInfo;			//掉落动画的基本信息
		private uint	    m_mgItemID;					//磨合精华id
		private MGEffectState m_MGEffectState;			//磨合精华当前状态
		private MGDropAnim[] m_MGDropAnimData;			//磨合精华在是个状态中需要的数据
		private bool		m_bMGAutoPick;				//自动拾取巽卦磨合精华
		/// <summary>
		/// uint.MaxValue means no effect is held; Dispose stops only IDs that differ from it.
		/// </summary>
		private uint		m_EffectID_1 = uint.MaxValue;
		private uint		m_EffectID_2 = uint.MaxValue;
		
		public ItemEntity(string sTemplate)
			: base(sTemplate)
        {
			this.p_eAllianceType = AllianceType.NEUTRAL;
        }
		public uint MGItemID
		{
			get {return m_mgItemID;}
		}
		public bool MGAutoPick
		{
			set{ m_bMGAutoPick = value; }
		}

		public ItemEnityType ItemEntityType
		{
			get {return m_eItemEntityType;}
		}
		/// <summary>
		/// CheckPickRange runs last, so an m_bIsCanPick set during this frame only affects the next
		/// frame's UpdatePosition.
		/// </summary>
		public override void  Update(float fDeltaTime)
        {
 			base.Update(fDeltaTime);

			UpdateDroppingAnim(fDeltaTime);
			UpdatePickAnim(fDeltaTime);
			UpdatePosition(fDeltaTime);
			CheckPickRange();
		}
        /// <summary>
        /// Reads in stream order: a count, the host entity ID and the item type, then fields for
        /// that type. Money reads its coin count; MG reads a string and the item ID. Other types
        /// read nothing more. The method returns true in every case.
        /// </summary>
        public override bool Deserialize(MemoryArchive kMemoryArchive)
        {
			uint uCount = kMemoryArchive.GetUInt();
			m_uHostEntityId = kMemoryArchive.GetUInt();
			m_eItemEntityType = (ItemEnityType)(kMemoryArchive.GetInt());
			if(m_eItemEntityType == ItemEnityType.IET_MONEY)
			{
				m_uDropMoneyCount = kMemoryArchive.GetUInt();
				InitMoneyDropAnim(m_uHostEntityId);
			}
			else if(m_eItemEntityType == ItemEnityType.IET_MG)
			{
				string Name = kMemoryArchive.GetString();
				m_mgItemID = kMemoryArchive.GetUInt();
				InitMGDropAnim(m_uHostEntityId);
			}
			// A non-unit x scale, e.g. 1.5, gives an offset of 0.5, which exceeds epsilon. That
			// adds a ParticleScaler set to 1.5 with object scaling turned off; a scale of exactly
			// 1 adds nothing.
			float fScaleOffset = p_kEntityObject.gameObject().transform.localScale.x - 1f;
			if(fScaleOffset < -float.Epsilon || fScaleOffset > float.Epsilon)
			{
				ParticleScaler scaler = p_kEntityObject.gameObject().AddComponent<ParticleScaler>();
				if(scaler != null)
				{
					scaler.particleScale = p_kEntityObject.gameObject().transform.localScale.x;
					scaler.alsoScaleGameobject = false;
				}
			}
				
			m_kEntityObject.p_bIgnoreSceneRegion = true;
			
            return (true);
        }

		//告诉服务器拾取了哪些捡起物
		private void			PickupItem()
		{
			// The local client is notified first, then the request carrying this entity's ID is
			// sent.
			GameClient.Instance.OnPickItem(this);
			SendMsgPickUpItem();
		}
		private void SendMsgPickUpItem()
		{
			C2S_PickUpItem_Request request = new C2S_PickUpItem_Request();
			request.uItemEntityId = this.p_uID;
			NetWorkMgr.NetWork.SendNetMessage<C2S_PickUpItem_Request>(request);
		}

		private void UpdateDroppingAnim(float fElapsed)
		{
			if(m_eItemEntityType == ItemEnityType.IET_MONEY)
			{
				UpdateMoneyDropingAnim(fElapsed);
			}
			else if(m_eItemEntityType == ItemEnityType.IET_MG)
			{
				UpdateMGDropingAnim(fElapsed);
			}
		}
		private void UpdatePosition(float fElapsed)
		{
			if(m_eItemEntityType == ItemEnityType.IET_MONEY)
			{
				UpdateMoneyPosition(fElapsed);
			}
			else if(m_eItemEntityType == ItemEnityType.IET_MG)
			{
				UpdateMGPosition(fElapsed);
			}
		}
		private void UpdatePickAnim(float fElapsed)
		{
			if(m_eItemEntityType == ItemEnityType.IET_MONEY)
			{
				UpdateMoneyPickAnim(fElapsed);
			}
			else if(m_eItemEntityType == ItemEnityType.IET_MG)
			{
				UpdateMGPickAnim(fElapsed);
			}
		}
		private void CheckPickRange()
		{
			// Coins check the player's move type only after UpdateMoneyPosition has found the
			// player within 2 units.
			if(m_eItemEntityType == ItemEnityType.IET_MONEY)
			{
				if(m_bIsMoveInPickRange == true)
				{
					UpdateIsPlayerMoveType();
				}
			}
			else if(m_eItemEntityType == ItemEnityType.IET_MG)
			{
				CheckMGPickRange();
			}
		}

		//铜钱相关
		private void			InitMoneyDropAnim(uint uHostEntityId)
		{
			//获得掉落铜钱的怪物实体
			WorldBase kWorldBase = GameClient.Instance.p_kWorld;
			EntityManager kEntityMgr = kWorldBase.p_kEntityManager;
			Entity hostEntity =  kEntityMgr.GetEntity(uHostEntityId);
			if(hostEntity == null)
				return;
			//计算掉落铜钱的初速度等初始信息
			Vector3 kEntityPlace = hostEntity.p_kEntityObject.p_kPlace;
			// The toss starts on the ground directly under the host, with height forced to 0. If
			// the host is not found, nothing is set up and the coin never drops or moves.
			kEntityPlace.y = 0;
			p_kEntityObject.p_kPlace = kEntityPlace;

			int nPlaceX = GameClient.Instance.p_kWorld.p_kScene.GetDitectionOfGold(kEntityPlace);
			// Horizontal speed is a random 0.5 to 1.3 multiplied by the scene's direction value.
			// Vertical speed starts at 7 and gravity is -13, so the coin lands after roughly
			// 2·7/13 ≈ 1.1 s.
			m_kDropAnimInfo.kInitSpeed = new Vector2(UnityEngine.Random.Range(0.5f, 1.3f) * nPlaceX,7f);
			m_kDropAnimInfo.fGravity = -13f;
			m_kDropAnimInfo.bIsDropping = true;

			//播放音效：掉铜钱
			SoundManager.instance.PlaySoundEffect("CoinDropSound");
		}
		private void UpdateMoneyDropingAnim(float fElapsed)
		{
			if(m_kDropAnimInfo.bIsDropping == false)
				return;
			Vector3 kEntityPlace = p_kEntityObject.p_kPlace;
			kEntityPlace.x += m_kDropAnimInfo.kInitSpeed.x * fElapsed;
			// Velocity is updated before position. At fElapsed 0.02 the first frame gives vy = 7 -
			// 0.26 = 6.74, and y rises by about 0.135.
			m_kDropAnimInfo.kInitSpeed.y += m_kDropAnimInfo.fGravity* fElapsed;
			kEntityPlace.y += m_kDropAnimInfo.kInitSpeed.y* fElapsed;
			// On landing, y is clamped to 0, the toss stops, the coin is marked as on the ground,
			// and the landing time is recorded for the pick delay.
			if(kEntityPlace.y <= 0)
			{
				kEntityPlace.y = 0;
				m_kDropAnimInfo.bIsDropping = false;
				m_eItemEnityMoveState = ItemEnityMoveState.GOLD_OVERGROUND;
				m_fDelayPickTime = Time.time;
			}
			p_kEntityObject.p_kPlace = kEntityPlace;
		}
		private void UpdateMoneyPosition(float fElapsed)
		{
			// Does nothing once the normal pickup path in UpdateMoneyPickAnim has set m_bIsPicked.
			if(m_bIsPicked == true && m_kDropAnimInfo.bIsDropping == false)
				return;
			Vector3 kLiftItemPlace = p_kEntityObject.p_kPlace;
			Vector3 kSelfPlace = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode("Bip01").position;
			float fDistance = Vector3.Distance(kSelfPlace,kLiftItemPlace);
			if(GameClient.Instance.p_kWorld.m_bIsDungeonOver == false)
			{
				// Movement waits until at least 0.3 s after landing.
				if(m_eItemEnityMoveState == ItemEnityMoveState.GOLD_OVERGROUND && Time.time - m_fDelayPickTime >= 0.3f)
				{
					// The Slerp factor grows every frame. At fElapsed 0.02, m_fAccElapsTime goes 1
					// → 4 → 7, so t is 0.08 and then 0.14, pulling the coin in faster the longer
					// it stays in range.
					m_fAccElapsTime += fElapsed * 150f;
					// Being within 2 units sets m_bIsMoveInPickRange, which lets CheckPickRange
					// grant m_bIsCanPick by move type. The coin only moves once that grant has
					// happened.
					if(fDistance <= 2.0f)
					{
						m_bIsMoveInPickRange = true;
						if(m_bIsCanPick == true)
						{
							if(m_bIsPlayPickSoundOnce == false)
							{
								m_bIsPlayPickSoundOnce = true;
								SoundManager.instance.PlaySoundEffect("CoinPickSound");
							}
							m_fDelayPickTime = 0;
							p_kEntityObject.p_kPlace = Vector3.Slerp(kLiftItemPlace,kSelfPlace,(float)(fElapsed * m_fAccElapsTime));
						}
						else
						{
							m_fAccElapsTime = 1.0f;
						}
					}
					else
					{
						m_fAccElapsTime = 1.0f;
					}

				}
			}
			else
			{
				// After the dungeon ends, every landed coin flies to the player from any distance.
				// It accelerates at 50 instead of 150 and needs no range or move-type check.
				if(m_eItemEnityMoveState == ItemEnityMoveState.GOLD_OVERGROUND && Time.time - m_fDelayPickTime >= 0.3f)
				{
					m_fAccElapsTime += fElapsed * 50f;
					if(m_bIsPlayPickSoundOnce == false)
					{
						m_bIsPlayPickSoundOnce = true;
						SoundManager.instance.PlaySoundEffect("CoinPickSound");
					}
					m_fDelayPickTime = 0;
					p_kEntityObject.p_kPlace = Vector3.Slerp(kLiftItemPlace,kSelfPlace,(float)(fElapsed * m_fAccElapsTime));
				}
			}

		}
		//判断玩家可否够得上铜钱
		private void UpdateIsPlayerMoveType()
		{
			// Only the DIRECTION and TARGET move types make the coin pickable. The flag is never
			// cleared here, only by a pickup.
			if(GameClient.Instance.SelfPlayer.MOVETYPE == Player.MoveType.DIRECTION
				|| GameClient.Instance.SelfPlayer.MOVETYPE == Player.MoveType.TARGET)
			{
				m_bIsCanPick = true;
			}
		}
		private void UpdateMoneyPickAnim(float fElapsed)
		{
			if(m_bIsPicked == true && m_kDropAnimInfo.bIsDropping == false)
				return;
			// Throttles the pickup test: it runs only once more than 0.1 s has accumulated, after
			// which the counter restarts from 0.
			if(m_fAccPickAnmiElapsTime <= 0.1f)
			{
				m_fAccPickAnmiElapsTime += fElapsed;
				return;
			}
			m_fAccPickAnmiElapsTime = 0;
			Vector3 kLiftItemPlace = p_kEntityObject.p_kPlace;
			Vector3 kSelfPlace = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode("Bip01").position;
			float fDistance = Vector3.Distance(kSelfPlace,kLiftItemPlace);

			// A normal pickup needs the coin landed, pickable and within 0.7 of the Bip01 node. It
			// then hides the coin, sets GOLD_MISS so neither branch fires again, clears the pick
			// flags and reports the coin count.
			if(m_eItemEnityMoveState == ItemEnityMoveState.GOLD_OVERGROUND 
				&& m_bIsCanPick == true
				&& fDistance <= 0.7)
			{
				p_kEntityObject.gameObject().SetActive(false);
				m_eItemEnityMoveState = ItemEnityMoveState.GOLD_MISS;
				m_bIsPicked = true;
				m_bIsCanPick = false;
				m_bIsMoveInPickRange = false;
				PickupItem();
				EventCenter.Instance.OnPickDropGold(m_uDropMoneyCount);
			}
			// The dungeon-over path does not require m_bIsCanPick. Because the first branch has
			// already set GOLD_MISS, each coin is reported only once.
			if(m_eItemEnityMoveState == ItemEnityMoveState.GOLD_OVERGROUND 
				&& GameClient.Instance.p_kWorld.m_bIsDungeonOver == true
				&& fDistance <= 0.7)
			{
				p_kEntityObject.gameObject().SetActive(false);
				m_eItemEnityMoveState = ItemEnityMoveState.GOLD_MISS;
				PickupItem();
				EventCenter.Instance.OnPickDropGold(m_uDropMoneyCount);
			}

		}

		//磨合精华相关
		private void InitMGDropAnim(uint uHostEntityId)
		{
			//获得怪物坐标
			WorldBase kWorldBase = GameClient.Instance.p_kWorld;
			EntityManager kEntityMgr = kWorldBase.p_kEntityManager;
			Entity hostEntity =  kEntityMgr.GetEntity(uHostEntityId);
			// If the host is gone, the item keeps its current place. Otherwise it sits 0.5 above
			// the ground at the host's x and z.
			if(hostEntity != null)
			{
				Vector3 kEntityPlace = hostEntity.p_kEntityObject.p_kPlace;
				p_kEntityObject.p_kPlace = new Vector3(kEntityPlace.x, 0.5f , kEntityPlace.z);
			}
			// One slot per MGEffectState, in enum order. WAIT_PLAY waits 0.1 s before the effect,
			// PLAY_EFFECT waits 0.4 s before the item is shown, SHOW_ENTITY waits 1 s before
			// auto-pick, and PICKING starts at 0 because it accumulates speed.
			m_MGDropAnimData = new MGDropAnim[6];

			m_MGDropAnimData[0] = new MGDropAnim();
			m_MGDropAnimData[0].LifeTime = 0.1f;
			m_MGDropAnimData[1] = new MGDropAnim();
			m_MGDropAnimData[1].LifeTime = 0.4f;
			m_MGDropAnimData[2] = new MGDropAnim();
			m_MGDropAnimData[2].LifeTime = 1f;
			m_MGDropAnimData[3] = new MGDropAnim();
			m_MGDropAnimData[3].LifeTime = 2f;
			m_MGDropAnimData[4] = new MGDropAnim();
			m_MGDropAnimData[4].LifeTime = 0f;
			m_MGDropAnimData[5] = new MGDropAnim();
			m_MGDropAnimData[5].LifeTime = 0f;
			
			m_MGEffectState = MGEffectState.WAIT_PLAY;

			SetMGItemColor();

		}
		//改变精华颜色
		private void SetMGItemColor()
		{
			// The color comes from the template's mgqualityexp attribute, which the MG table maps
			// to a quality ID and then to a color config.
			Item kMGItem = Singleton<ItemFactory>.Instance.GetItemTemplet(m_mgItemID);
			MagicGhostTables kMGTable = (Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE)) as MagicGhostTables;
			float qualityExp = kMGItem.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
			int qualityID = kMGTable.GetQualityID(qualityExp);
			MGItemColorConfig colorConfig = kMGTable.GetMGItemColor(qualityID);
			
			Transform eTransform = p_kEntityObject.gameObject().transform;
			for (int i = 0; i < colorConfig.MaterialList.Count; i++)
			{
				// Children named in the config that cannot be found are skipped. Particle entries
				// also need a particle system on the child.
				Transform subObject = TransformHelper.GetChild(eTransform, colorConfig.MaterialList[i].ObjectName);
				if(subObject)
				{
					subObject.renderer.material.SetColor(colorConfig.MaterialList[i].ColorChannel, colorConfig.MaterialList[i].Color);
				}
			}
			
			for(int i = 0; i < colorConfig.ParticleList.Count; i++)
			{
				Transform subObject = TransformHelper.GetChild(eTransform, colorConfig.ParticleList[i].ObjectName);
				if(subObject && subObject.particleSystem != null)
				{
					subObject.particleSystem.startColor = colorConfig.ParticleList[i].Color;
				}
			}
		}
		//播放特效.
		private void UpdateMGDropingAnim(float fElapsed)
		{
			switch (m_MGEffectState)
			{
			// The item stays hidden while waiting. When the 0.1 s slot runs out, the circle effect
			// plays at the item's place and its ID is kept so Dispose can stop it.
			case MGEffectState.WAIT_PLAY:
				p_kEntityObject.gameObject().SetActive(false);
				m_MGDropAnimData[(int)m_MGEffectState].LifeTime -= fElapsed;
				if(m_MGDropAnimData[(int)m_MGEffectState].LifeTime <= 0)
				{
					m_EffectID_1 = EffectManager.instance.PlayEffect(p_uID, GameConfig.EFFECT_SHOUHUN_GUANGQUAN,
					                                                   true, -1f, false, p_kEntityTemplate.m_fShadowScale, Vector3.zero, 
					                                                   EffectManager.EffectMode.EM_POS,
					                                                   p_kEntityObject.gameObject().name, p_kEntityObject.p_kPlace,
					                                                   false, EffectManager.EffectType.ET_DEFAULT, 1f);
					m_MGEffectState = MGEffectState.PLAY_EFFECT;
				}
				break;
			case MGEffectState.PLAY_EFFECT:
				m_MGDropAnimData[(int)m_MGEffectState].LifeTime -= fElapsed;
				if(m_MGDropAnimData[(int)m_MGEffectState].LifeTime <= 0)
				{
					m_MGEffectState = MGEffectState.SHOW_ENTITY;
				}
				break;
			case MGEffectState.SHOW_ENTITY:
				p_kEntityObject.gameObject().SetActive(true);
				// Auto-pick items wait out their 1 s slot. Otherwise the item becomes pickable at
				// once when the dungeon has ended or the player's move type is DIRECTION or
				// TARGET, and it stays in this state while neither holds.
				if(m_bMGAutoPick)
				{
					m_MGDropAnimData[(int)m_MGEffectState].LifeTime -= fElapsed;
					if(m_MGDropAnimData[(int)m_MGEffectState].LifeTime <= 0)
					{
						m_MGEffectState = MGEffectState.PICKABLE;
					}
				}
				else if(GameClient.Instance.p_kWorld.m_bIsDungeonOver == true)
				{
					m_MGEffectState = MGEffectState.PICKABLE;
				}
				else if(GameClient.Instance.SelfPlayer.MOVETYPE == Player.MoveType.DIRECTION
						|| GameClient.Instance.SelfPlayer.MOVETYPE == Player.MoveType.TARGET)
				{
					m_MGEffectState = MGEffectState.PICKABLE;
				}
				break;
			case MGEffectState.PICKABLE:
				Vector3 kLiftItemPlace = p_kEntityObject.p_kPlace;
				Vector3 kSelfPlace = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode("Bip01").position;
				float fDistance = Vector3.Distance(kSelfPlace,kLiftItemPlace);
				// The item starts flying toward the player when within 2 units of the Bip01 node,
				// after the dungeon ends, or when auto-pick is on.
				if( fDistance <= 2.0f
				   || GameClient.Instance.p_kWorld.m_bIsDungeonOver == true
				   || m_bMGAutoPick == true)
				{
					m_MGEffectState = MGEffectState.PICKING;
				}
				break;
			case MGEffectState.PICKING:
				// The slot grows by fElapsed*150 each frame, so at 0.02 s frames the Slerp t is
				// 0.06, then 0.12, then 0.18.
				m_MGDropAnimData[(int)m_MGEffectState].LifeTime += fElapsed * 150f;
				Vector3 kMGItemPlace = p_kEntityObject.p_kPlace;
				Vector3 kTargetPlace = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode("Bip01").position;

				p_kEntityObject.p_kPlace = Vector3.Slerp(kMGItemPlace,kTargetPlace,(float)(fElapsed * m_MGDropAnimData[(int)m_MGEffectState].LifeTime));
				// Distance is measured from the position before this frame's move. Under 0.7, the
				// pickup is sent once and the state advances.
				float dis = Vector3.Distance(kTargetPlace,kMGItemPlace);
				if(dis < 0.7f)
				{
					PickupItem();
					m_MGEffectState = MGEffectState.PICKED;
				}
				break;
			case MGEffectState.PICKED:
				// Kept inactive on every frame after the pickup.
				p_kEntityObject.gameObject().SetActive(false);
				break;
			}
			
		}
		private void UpdateMGPosition(float fElapsed)
		{
		}
		private void UpdateMGPickAnim(float fElapsed)
		{
		}
		private void CheckMGPickRange()
		{
		}
		public override void Dispose ()
		{
			if(m_EffectID_1 != uint.MaxValue)
			{
				EffectManager.instance.StopEffect(m_EffectID_1);
			}
			if(m_EffectID_2 != uint.MaxValue)
			{
				EffectManager.instance.StopEffect(m_EffectID_2);
			}
			base.Dispose ();
		}
    }
}
