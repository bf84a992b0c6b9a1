/*
 * A process-wide publish/subscribe hub. One EventCenter, reached through Instance, holds one
 * multicast delegate event per game notification. Other code subscribes with += and -=. Because C#
 * lets an event be invoked only inside the class that declares it, publishers must call the
 * matching raise method here. Each raise method checks its event for null, so raising with no
 * subscribers does nothing. Otherwise it calls every handler synchronously on the caller's thread,
 * in subscription order, and a handler that throws stops the rest and passes the exception to the
 * publisher.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	public class EventCenter
	{
		/// <summary>
		/// Built by the static field initialiser, so Instance always returns this same object. The
		/// class has only the implicit public constructor, so an instance made with new would keep
		/// its own separate subscriber lists.
		/// </summary>
		private static EventCenter m_kInstance = new EventCenter();

		/// <summary>
		/// 是否在杀魔王过程中触发事件
		/// </summary>
		public event Action<bool> m_dInProcessDemonEvent;

		/// <summary>
		/// 魔王被魔法师斩杀成功事件
		/// </summary>
		public event Action<bool> m_dDemonSucceedEvent;

		/// <summary>
		/// 生成gameObject实例后，触发的事件
		/// </summary>
		public event Action<string> m_dAfterGenerateEntityGameObjectInstanceEvent;
		
		/// <summary>
		/// Entity放置位置更新时，触发的事件
		/// </summary>
		public event Action<Entity> m_dEntityPlaceUpdateEvent;
		
		/// <summary>
		/// 生成Entity对象后，触发的事件
		/// </summary>
		public event Action<Entity> m_dAfterGenerateEntityObject;
		
		/// <summary>
		/// 场景已经准备好
		/// </summary>
		public event Action<bool> m_dSceneReadyEvent;
		
		/// <summary>
		/// 延迟场景已经准备好
		/// </summary>
		public event Action m_dDelaySceneReadyEvent;

		/// <summary>
		/// HP变化时，触发的事件。fCurrentHP：当前血量，fBeforeHP：血量变化前
		/// </summary>
		public event Action<Entity, float, float, float> m_dEntityHPChangeEvent;
		
		/// <summary>
		/// 鼠标按下
		/// </summary>
		public event Action<GameObject> m_dPressScreenEvent;

		/// <summary>
		/// 动作序列处理中断时触发的事件
		/// </summary>
		public event Action<Entity, string> m_dSequenceDeactiveEvent;
		
		/// <summary>
		/// 动作序列中时间结束时触发的事件
		/// </summary>
		public event Action<Entity, string> m_dSequenceTimeOverEvent;
		
		/// <summary>
		/// 受到伤害时，触发的事件
		/// </summary>
		public event Action<DamageInfo, Vector3, Beatener, Attacker> m_dOnDamage;
		
		/// <summary>
		/// 拾取掉落金币，触发的事件
		/// </summary>
		public event Action<uint> m_dPickDropGold;
		
		/// <summary>
		/// 玩家触发双倍攻击时，触发的事件
		/// </summary>
		public event Action<uint> m_dPlayerDoubleHit;

		/// <summary>
		/// 游戏状态机状态发生改变时，触发的事件
		/// </summary>
		public event Action<GameStateType, GameStateType> m_dGameWorldStateChange;

		/// <summary>
		/// 生成UI
		/// </summary>
		public event Action<string> m_dGenerateUI;
		
		/// <summary>
		/// 进入副本
		/// </summary>
		public event Action<int> m_dEnterScene;
		
		/// <summary>
		/// 清除场景
		/// </summary>
		public event Action<int> m_dClearScene;
		
		/// <summary>
		/// Raised with no arguments by AfterClearDungeonEffect, one of the raise methods without
		/// the On prefix.
		/// </summary>
		public event Action m_dAfterClearDungeonEffect;
		
		/// <summary>
		/// 回复劲气事件
		/// </summary>
		public event Action<float, Vector3, Beatener> m_dRecoverHPInDose;
		
		/// <summary>
		/// 玩家职业属性改变
		/// </summary>
		public event Action<CombatPowerType> m_dPlayerCombatPowerChangedEvent;

		/// <summary>
		/// Carries the activity ID and whether it is now active; raised by OnActivityActiveEvent.
		/// </summary>
		public event Action<ActivityID, bool> m_dActivityActiveEvent;

		public event Action m_dGemResonChangedEvent;

		/// <summary>
		/// No lazy creation or locking is needed, because the static initialiser has already built
		/// the instance.
		/// </summary>
		public static EventCenter Instance
		{
			get
			{
				return m_kInstance;
			}
		}
		

		public void OnInProcessDemonEvent(bool bIsInProcessDemon)
		{
			// An event with no subscribers is null, and invoking it directly would throw
			// NullReferenceException; every raise method below guards the same way.
			if(this.m_dInProcessDemonEvent != null)
			{
				this.m_dInProcessDemonEvent(bIsInProcessDemon);;
			}
		}
		
		public void OnDemonSucceedEvent(bool bIsSucceed)
		{
			if(this.m_dDemonSucceedEvent != null)
			{
				this.m_dDemonSucceedEvent(bIsSucceed);;
			}
		}

		public void OnGemResonChangedEvent() {
			if(this.m_dGemResonChangedEvent != null) {
				this.m_dGemResonChangedEvent();
			}
		}

		public void OnActivityActiveEvent(ActivityID eActivityID, bool bActive) {
			if(this.m_dActivityActiveEvent != null) {
				this.m_dActivityActiveEvent(eActivityID, bActive);
			}
		}

		public void OnAfterGenerateEntityGameObjectInstance(string sEntityGameObjectInstanceName)
		{
			if(this.m_dAfterGenerateEntityGameObjectInstanceEvent != null)
			{
				this.m_dAfterGenerateEntityGameObjectInstanceEvent(sEntityGameObjectInstanceName);;
			}
		}

		public void OnEnterScene(int nSceneID)
		{
			if(this.m_dEnterScene != null)
			{
				this.m_dEnterScene(nSceneID);;
			}	
		}
	
		public void OnClearScene(int nSceneID)
		{
			if(this.m_dClearScene != null)
			{
				this.m_dClearScene(nSceneID);;
			}	
		}
		
		public void AfterClearDungeonEffect()
		{
			if(this.m_dAfterClearDungeonEffect != null)
			{
				this.m_dAfterClearDungeonEffect();
			}
		}
		
		public void OnPressScreen(GameObject kGameObject)
		{
			if(m_dPressScreenEvent != null)
			{
				m_dPressScreenEvent(kGameObject);;
			}
		}

		/// <summary>
		/// Forwards entity, current HP, previous HP, then fMaxHP. All three values are floats, so a
		/// swapped argument order would compile and silently mislabel the values.
		/// </summary>
		public void OnEntityHPChange(Entity kEntity, float fCurrentHP, float fBeforeHP, float fMaxHP)
		{
			if(m_dEntityHPChangeEvent != null)
			{
				m_dEntityHPChangeEvent(kEntity, fCurrentHP, fBeforeHP, fMaxHP);
			}
		}
		
		public void OnSceneReady(bool bBeginScene)
		{
			if(m_dSceneReadyEvent != null)
			{
				m_dSceneReadyEvent(bBeginScene);;
			}
		}

		public void OnDelaySceneReady()
		{
			// The priority is lowered on every call, even when nobody is subscribed to the event.
			ResMgr.threadPriority = ThreadPriority.Low;
			if(m_dDelaySceneReadyEvent != null)
			{
				m_dDelaySceneReadyEvent();
			}
		}
		
		public void OnGameWorldStateChange(GameStateType eBeforeStateType, GameStateType eAfterStateType)
		{
			if(this.m_dGameWorldStateChange != null)
			{
				this.m_dGameWorldStateChange(eBeforeStateType, eAfterStateType);
			}
		}
		
		public void OnEntityPlaceUpdate(Entity kEntity)
		{
			if(m_dEntityPlaceUpdateEvent != null )
			{
				m_dEntityPlaceUpdateEvent(kEntity);;
			}
		}
		
		public void OnAfterGenerateEntityObject(Entity kEntity)
		{
			if(m_dAfterGenerateEntityObject != null )
			{
				m_dAfterGenerateEntityObject(kEntity);;
			}
		}
		
		public void OnSequenceDeactive(Entity kEntity, string sSequenceName)
		{
			if(m_dSequenceDeactiveEvent != null)
			{
				m_dSequenceDeactiveEvent(kEntity, sSequenceName);;
			}
		}
		
		public void OnSequenceTimeOver(Entity kEntity, string sSequenceName)
		{
			if(m_dSequenceTimeOverEvent != null)
			{
				m_dSequenceTimeOverEvent(kEntity, sSequenceName);
			}
		}
		
		/// <summary>
		/// Raises m_dOnDamage, passing the damage info, hit position, target and attacker in that
		/// order.
		/// </summary>
		public void OnShowDamageInfo(DamageInfo kDamageInfo, Vector3 kBeatingPlace, Beatener kBeatener, Attacker kAttacker)
		{
			if(m_dOnDamage != null)
			{
				m_dOnDamage(kDamageInfo, kBeatingPlace, kBeatener, kAttacker);
			}
		}

		public void OnPickDropGold(uint uDropGoldCount)
		{
			if(m_dPickDropGold != null)
			{
				m_dPickDropGold(uDropGoldCount);
			}
		}
		
		public void OnPlayerDoubleHit(uint uHitCount)
		{
			if(m_dPlayerDoubleHit != null)
			{
				m_dPlayerDoubleHit(uHitCount);
			}
		}

		public void OnGenerateUI(string sUIName)
		{
			if(m_dGenerateUI != null)
			{
				m_dGenerateUI(sUIName);
			}
		}
		
		/// <summary>
		/// Forwards the amount, position and target unchanged; no clamping or validation happens
		/// here.
		/// </summary>
		public void RecoverHPInDose(float fHP, Vector3 kPlace, Beatener kBeatener)
		{
			if(m_dRecoverHPInDose != null)
			{
				m_dRecoverHPInDose(fHP, kPlace, kBeatener);
			}
		}
		
		public void OnPlayerCombatPowerChangedEvent(CombatPowerType eCombatPowerType)
		{
			if(m_dPlayerCombatPowerChangedEvent != null)
			{
				m_dPlayerCombatPowerChangedEvent(eCombatPowerType);
			}
		}
	}
}
