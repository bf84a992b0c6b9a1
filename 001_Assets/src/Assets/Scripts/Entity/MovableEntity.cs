/*
 * Moves an attacking entity each frame in one of four modes: idle, toward a target point, along a
 * fixed direction, or knocked back after a hit. MoveToPlace and MoveToDirection choose the mode,
 * capture the current speed and turn the entity left or right. Update then advances the position
 * through MoveToDirectionInTime and MoveInVelocityInTime, which place the object in the scene and
 * report real position changes to OnPositionChanged. Arriving at the target, being stopped on the
 * way, or calling TerminateMoveToTarget drops the entity to IDLE and runs the stored callback.
 * OnBeaten switches to BEATEN and starts a per-frame smooth knockback that Update runs down; the
 * AI controller is ticked after movement and before the base update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace AssemblyCSharp
{
	public class MovableEntity : Attacker
	{
		public enum MoveType
		{
			IDLE,
			TARGET,
			DIRECTION,
			BEATEN
		}

		/// <summary>
		/// Starts as IDLE, so Update moves nothing until MoveToPlace, MoveToDirection or OnBeaten
		/// sets another mode.
		/// </summary>
		private MoveType m_eMoveType = MoveType.IDLE;

		private Vector3 m_kTargetPlace = new Vector3();  // 目标位置
		private Vector3 m_kDirection = new Vector3();  // 目标方向
		/// <summary>
		/// Read once when a move starts, so a later change to p_fEffectSpeed only counts from the
		/// next move call. Idle zeroes it and OnBeaten overwrites it with the impulse speed.
		/// </summary>
		private float m_fSpeed = 10.0f;  // 速度 m/s
		/// <summary>
		/// Added to the template speed in p_fMoveSpeed. For example, a base of 10 and an effect of
		/// -3 give 7 m/s.
		/// </summary>
		private float m_kEffectSpeed = 0;

		/// <summary>
		/// When false, OnBeaten does no facing and no knockback, but the hit effects and the AI
		/// notification still run.
		/// </summary>
		public bool m_bBeatenMove = true;

		protected AIController mAICtrl;

		/// <summary>
		/// Stored by MoveToPlace and run on arrival, on a blocked step or by TerminateMoveToTarget.
		/// Nothing here clears it, so each MoveToPlace replaces the previous one.
		/// </summary>
		private event AfterMoveToTargetDelegate m_dAfterMoveToTargetEvent;

		public AIController AICONTROLLER
		{
			get { return mAICtrl; }
		}

		public MoveType MOVETYPE
		{
			get { return m_eMoveType; }
		}

		public Vector3 TargetPlace
		{
			get
			{
				return m_kTargetPlace;
			}
		}

		/// <summary>
		/// Sum of the template speed and the effect speed; it is only read when a move starts.
		/// </summary>
		public virtual float p_fMoveSpeed()
		{
			return (this.p_fOriginalMoveSpeed + this.p_fEffectSpeed);
		}

		public float p_fOriginalMoveSpeed
		{
			get
			{
				float fMoveSpeed = 10.0f; // m/s
				// Without a Speed attribute, the speed falls back to 10 m/s and an error naming
				// the entity id is logged.
				DynamicAttribute kAttribute = this.Data.GetAttribute("Speed");
				if (kAttribute != null)
				{
					fMoveSpeed = kAttribute.AttributeValue.AsFloat();
				}
				else
				{
					Debug.LogError(string.Format("{0:D}号实体无速度属性", this.m_uID));
				}
				return fMoveSpeed;
			}
		}

		public float p_fEffectSpeed
		{
			get
			{
				return m_kEffectSpeed;
			}
			set
			{
				m_kEffectSpeed = value;
			}
		}

		public MovableEntity( string sTemplate ) : base( sTemplate )
		{
			
		}

		/// <summary>
		/// Adds the resources of this entity's "move" sequence to the table after the base class
		/// has added its own.
		/// </summary>
		public override void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
		{
			base.GetPrecacheResource(kPrecacheResourceTable);

			SequenceTable kSequenceTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
			SequenceValue kMoveValue = kSequenceTable.GetSequenceValue("move", this);
			kMoveValue.GetPrecacheResource(kPrecacheResourceTable);
		}

		// MoveToPlace
		/**
		 * 函数作用：朝向一个指定的点移动
		 */
		public void MoveToPlace(Vector3 kTargetPlace, AfterMoveToTargetDelegate dAfterMoveToTargetDelegate)
		{
			// The target is flattened to y = 0, so the distance Update measures includes any
			// height the entity currently has.
			kTargetPlace.y = 0;
			this.m_fSpeed = this.p_fMoveSpeed();
			this.m_kTargetPlace = kTargetPlace;
			this.m_eMoveType = MoveType.TARGET;
			// Facing is chosen once, from the horizontal offset at the moment the move starts.
			this.FaceToTarget(kTargetPlace);
			this.m_dAfterMoveToTargetEvent = dAfterMoveToTargetDelegate;
			// Debug logging only happens for the local player, and only while the console flag is
			// on.
			if (DebugConsole.Instance.m_bLogMoveTo && this == GameClient.Instance.SelfPlayer)
			{
				Debug.LogError("MoveTo");
			}
		}

		// MoveToDirection
		/**
		 * 函数作用：朝向一个指定的方向移动
		 * 参数：
		 *		kDirection：朝向
		 */
		public void MoveToDirection(Vector3 kDirection)
		{
			// The direction is not normalized here; MoveToDirectionInTime normalizes it every
			// frame, so only its orientation matters, and a zero vector produces no movement.
			this.m_fSpeed = this.p_fMoveSpeed();
			this.m_kDirection = kDirection;
			this.m_eMoveType = MoveType.DIRECTION;
			this.FaceToDirection(kDirection);
		}

		// FaceToTarget
		/**
		 * 函数作用：让角色朝向一个目标
		 */
		public void FaceToTarget(Vector3 kTargetPlace)
		{
			// Templates fixed to face left, and the GUILD_BOSS_HAG template, keep their current
			// facing.
			if ( this.p_kEntityObject.p_kEntity.p_kEntityTemplate.m_eFixedType == FixedType.FACE_LEFT ||
				this.p_kEntityObject.p_kEntity.p_sEntityTemplate  == GlobalVars.GUILD_BOSS_HAG )
			{
				return;
			}

			this.FaceToDirection(kTargetPlace - this.p_kEntityObject.p_kPlace);
		}

		// FaceToDirection
		/**
		 * 函数作用：让角色朝向一个方向
		 * 参数：
		 *		kDirection：朝向
		 * 备注：方向不要求单位化，只是用来表达面向方向
		 */
		public void FaceToDirection(Vector3 kDirection)
		{
			// Only the sign of x matters. When x is exactly 0 the facing is unchanged, so a pure
			// depth move does not flip the sprite.
			if (kDirection.x > 0.0f)
			{
				this.p_kEntityObject.p_eDirection = Direction.RIGHT;
			}
			else if (kDirection.x < 0.0f)
			{
				this.p_kEntityObject.p_eDirection = Direction.LEFT;
			}
		}

		// EndMove
		/**
		 * 函数作用：结束移动
		 */
		private void EndMove()
		{
			this.m_fSpeed = 0.0f;
			this.m_eMoveType = MoveType.IDLE;
		}

		// Idle
		public void Idle()
		{
			this.m_fSpeed = 0.0f;
			this.m_eMoveType = MoveType.IDLE;
		}

		/// <summary>
		/// 停止向目标移动
		/// </summary>
		public void TerminateMoveToTarget()
		{
			// Only acts during a TARGET move, so calling it while idle or moving in a direction
			// does nothing and runs no callback.
			if (m_eMoveType == MoveType.TARGET)
			{
				Idle();
				if (m_dAfterMoveToTargetEvent != null)
				{
					m_dAfterMoveToTargetEvent();
				}
			}
		}	

		// Update
		/**
		 * 函数作用：帧更新接口
		 * 参数：
		 *		fDeltaTime：距离上一帧过去的时间
		 */
		public override void Update(float fDeltaTime)
		{
			// The knockback is only advanced in BEATEN mode. The mode stays BEATEN after the
			// knockback ends, until another call changes it.
			if ( this.m_eMoveType == MoveType.BEATEN && m_onSmoothMove)
			{
				CheckSmoothMoveEnd( fDeltaTime );
			}

			if (this.m_eMoveType == MoveType.TARGET)
			{
				Vector3 kVelocity; 
				kVelocity = new Vector3();
				Vector3 kCurrentPlace = this.m_kEntityObject.p_kPlace;
				Vector3 kSubtract = this.m_kTargetPlace - kCurrentPlace;
				float fTargetDistance = kSubtract.magnitude;
				// Example: at 10 m/s and a delta of 0.02 s the step is 0.2 m. A target 0.15 m away
				// is snapped to, then the entity idles and runs the callback; a target farther
				// away gets one step along the normalized offset.
				float fMoveDistance = this.m_fSpeed * fDeltaTime;

				if (fTargetDistance <= fMoveDistance)
				{
					// Snapping to the exact target keeps the last step from overshooting.
					kVelocity = this.m_kTargetPlace;
					this.m_kEntityObject.SetPlaceInScene(kVelocity);
					Idle();
					if (this.m_dAfterMoveToTargetEvent != null)
					{
						m_dAfterMoveToTargetEvent();
					}
				}
				else
				{
					// When SetPlaceInScene reports an end for this step, the move ends early
					// through the same idle-and-callback path as arrival.
					bool bIsEnd = MoveToDirectionInTime(kSubtract, fDeltaTime);
					if (bIsEnd)
					{
						Idle();
						if (this.m_dAfterMoveToTargetEvent != null)
						{
							m_dAfterMoveToTargetEvent();
						}
					}
				}
			}
			else if (this.m_eMoveType == MoveType.DIRECTION)
			{
				// Direction mode ignores the end flag and keeps moving each frame until Idle or
				// another move call.
				bool bIsEnd = MoveToDirectionInTime(m_kDirection, fDeltaTime);
			}
			
			// The AI ticks after this frame's movement and before the base update.
			if (mAICtrl != null)
			{
				mAICtrl.Tick(fDeltaTime); 
			}
			
			base.Update(fDeltaTime);
		}

		// MoveToDirectionInTime
		private bool MoveToDirectionInTime(Vector3 kDirection, float fDeltaTime)
		{
			// Normalizing means only m_fSpeed decides the distance covered per second.
			Vector3 kUnitDirection = kDirection.normalized;
			Vector3 kVelocity = kUnitDirection * this.m_fSpeed;

			bool bIsEnd = MoveInVelocityInTime(kVelocity, fDeltaTime);
			return bIsEnd;
		}

		// OnPositionChanged
		public virtual void OnPositionChanged(Vector3 oldPos, Vector3 newPos)
		{ }
		
		/// <summary>
		/// State for the smooth knockback: m_distance is the total to cover, m_offset the amount
		/// covered so far, and m_smoothMoveSpeed the fixed step applied per frame.
		/// </summary>
		public bool m_onSmoothMove = false;
		private float m_distance = 0f;
		private float m_offset = 0f;
		private float m_smoothMoveSpeed = 0f;
		/// <summary>
		/// Each frame, this pushes x by one step using SmoothDamp, with a zero start velocity and
		/// the frame time as the smooth time, and adds the step to m_offset. Once m_offset reaches
		/// m_distance it clears all four fields. Example: a distance of 2 with a step of 0.2 takes
		/// about ten frames.
		/// </summary>
		private void CheckSmoothMoveEnd(float fElaps)
		{
			if (m_offset >= m_distance)
			{
				m_onSmoothMove = false;
				m_smoothMoveSpeed = 0;
				m_offset = 0f;
				m_distance = 0f;
			}
			else
			{
				Vector3 velocity = Vector3.zero;
				// The integer value of p_eDirection, negated, gives the sign of the push along x.
				Vector3 endpos = new Vector3(p_kEntityObject.p_kPlace.x + m_smoothMoveSpeed * (int)p_kEntityObject.p_eDirection * -1f,
					p_kEntityObject.p_kPlace.y,
					p_kEntityObject.p_kPlace.z);
				p_kEntityObject.p_kPlace = Vector3.SmoothDamp(p_kEntityObject.p_kPlace, endpos, ref velocity, fElaps);

				m_offset += m_smoothMoveSpeed;
			}
		}

		// OnAlterLifeState
		/**
		 * 函数说明：响应改变生死状态
		 * 参数说明：
		 *		bIsAlive：判断是不是活的
		 */
		protected override void OnAlterLifeState(bool bAlive)
		{
			base.OnAlterLifeState(bAlive);

			if (!bAlive)
			{
				// A dead entity stops any move it was making.
				Idle();
			}
		}

		// OnBeaten
		public override List<BeatenResultType> OnBeaten(DamageInfo kDamageInfo, BeatingBehaveValue kBeatingBehaveValue, Attacker kAttacker)
		{
			List<BeatenResultType> result = base.OnBeaten(kDamageInfo, kBeatingBehaveValue, kAttacker);
			
			// Dead entities get no knockback, hit effects or AI notification, only the base
			// result.
			if ( !this.m_bAlive )
			{
				return result;
			}

			// 行为结果
			if (result.Contains(BeatenResultType.BEHAVE) && this.m_bBeatenMove)
			{
				// The entity turns toward the attacker unless the behave type is NONE.
				if ( kBeatingBehaveValue.m_eBeatenBehaveType != BeatenerBehaveType.NONE )
				{
					this.FaceToTarget(kAttacker.p_kEntityObject.p_kPlace);
				}

				if (kBeatingBehaveValue != null)
				{
					if (kBeatingBehaveValue.m_fImpulseDistance != 0.0f)
					{
						this.m_eMoveType = MoveType.BEATEN;
						SmoothMove(kBeatingBehaveValue.m_fImpulseDistance, kBeatingBehaveValue.m_fImpulseSpeed);

						// dir becomes the sign of the x gap from the attacker. For example, self x
						// 5 and attacker x 3 give +1, so m_kTargetPlace.x becomes 5 plus the
						// impulse distance.
						float dir = this.p_kEntityObject.p_kPlace.x - kAttacker.p_kEntityObject.p_kPlace.x;

						dir /= Math.Abs(dir);
						this.m_kTargetPlace = this.p_kEntityObject.p_kPlace;
						this.m_kTargetPlace.x += kBeatingBehaveValue.m_fImpulseDistance * dir;
						this.m_fSpeed = kBeatingBehaveValue.m_fImpulseSpeed;
					}
					else
					{
						if ( kBeatingBehaveValue.m_eBeatenBehaveType != BeatenerBehaveType.NONE )
						{
							// With no impulse but a real behave type, the mode is set to IDLE
							// while m_fSpeed is left unchanged.
							this.m_eMoveType = MoveType.IDLE;
						}
					}
				}
			}

			// 震动屏幕
			if (result.Contains(BeatenResultType.EFFECT ) )
			{
				// An EFFECT result tints the model red at factor 0.5 for 0.2 s. The actor only
				// shakes when scene-region checks apply and the template allows shaking; a camera
				// shake is always requested.
				if (this.p_kEntityObject is MovableEntityObject )
				{
					(this.p_kEntityObject as MovableEntityObject).ChangeIllumin(Color.red, 0.5f, 0.2f);
					if (!m_kEntityObject.p_bIgnoreSceneRegion && p_kEntityTemplate.m_eShakeAbleType == ShakeAbleType.ABLE_SHAKE)
					{
						(this.p_kEntityObject as MovableEntityObject).ShakeActor(kBeatingBehaveValue.m_fShakeBeatenerTimeLength);
					}
					(this.p_kEntityObject as MovableEntityObject).ShakeCamera(kBeatingBehaveValue.m_fShakeCameraAmplitude, kBeatingBehaveValue.m_nShakeCameraTimes);
				}
			}

			// The AI only gets a beaten command when the entity is not stunned.
			if ( result.Contains( BeatenResultType.BEHAVE ) && !m_bInStunState)
			{
				if (mAICtrl != null)
				{
					AIBeatenCommand kCommand = new AIBeatenCommand();
					mAICtrl.HandleAICommand(kCommand);
				}
			}

			return result;
		}

		// MoveInVelocityInTime
		private bool MoveInVelocityInTime(Vector3 kVelocity, float fDeltaTime)
		{
			Vector3 kMoveDistance = kVelocity * fDeltaTime;

			// 进行一步移动

			Vector3 kDestPlace = this.m_kEntityObject.p_kPlace + kMoveDistance;

			Vector3 kOldPlace = this.m_kEntityObject.p_kPlace;
			bool bIsMoveToEnd = this.m_kEntityObject.SetPlaceInScene(kDestPlace);

			// OnPositionChanged only fires when the place actually changed, so a fully blocked
			// step reports nothing.
			if (!kOldPlace.Equals(this.m_kEntityObject.p_kPlace))
			{
				OnPositionChanged(kOldPlace, this.m_kEntityObject.p_kPlace);
			}

			return bIsMoveToEnd;
		}

		/// <summary>
		///smoothmove 移动速度	current speed m/s
		/// </summary>
		/// <param name="speed"></param>
		public void SmoothMove(float distance, float speed)
		{
			m_distance = distance;
			// The speed is turned into a per-frame step using the current Time.deltaTime. Example:
			// 10 m/s at 0.02 s gives 0.2 per frame, and later frame-time changes do not rescale
			// it.
			m_smoothMoveSpeed = speed * Time.deltaTime;
			m_onSmoothMove = true;
		}
		

	};
}
