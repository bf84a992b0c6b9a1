/*
 * Presents an NPC model with a task-guide effect anchored to it, plus shadow and lightmap shading.
 * Applying scene settings plays the effect and keeps its id. TaskRoot lazily resolves and caches
 * the effect's root, SetTask positions it relative to the character controller and the bone root,
 * and RestoreIllumin reapplies the shadow and the task position after any tint.
 */
using UnityEngine;


namespace AssemblyCSharp
{
	public class NPCObject : PerformerObject
	{
		//TaskGuideID
		protected uint m_uTaskID;
		private Transform m_TaskRoot;

		// NPCObject
		public NPCObject()
			: base()
		{
		}

		// SetEntitySceneEffectSetting
		public override void SetEntitySceneEffectSetting(EntitySceneEffectSetting kEntitySceneEffectSetting)
		{
			base.SetEntitySceneEffectSetting(kEntitySceneEffectSetting);

			// The returned id is kept so TaskRoot can find the effect later.
			m_uTaskID = EffectManager.instance.PlayEffect(m_kEntity.p_uID, GameConfig.EFFECT_RENWU,
				true, -1f, false,
				m_kEntity.p_kEntityTemplate.m_fShadowScale, 
				new Vector3(5f, 0.015f, 5f), 
				EffectManager.EffectMode.EM_NODE, 
				gameObject().name, 
				new Vector3(0f, 0f, 0f), false, EffectManager.EffectType.ET_DEFAULT);

			this.SetShadow(true);
			this.SetTask();

			if (m_bUseLightMap)
			{
				ComputeActorShadowColor();
			}
		}
		
		// 重置亮度
		public override void RestoreIllumin()
		{
			base.RestoreIllumin();

			if (m_bUseLightMap)
			{
				ComputeActorShadowColor();
			}

			this.SetShadow(true);
			this.SetTask();
		}

		//获取TaskGuide的父对象
		public Transform TaskRoot
		{
			get
			{
				// Cached after the first successful lookup. While the effect is missing it stays
				// null, so SetTask does nothing.
				if (m_TaskRoot == null)
				{
					var effect = EffectManager.instance.GetEffect(m_uTaskID);
					if (effect != null)
					{
						m_TaskRoot = effect.effectRoot.transform;
					}
				}
				return m_TaskRoot;
			}
		}

		//设置TaskGuide的位置
		public void SetTask()
		{
			if (this.TaskRoot == null)
			{
				return;
			}

			if ( this.BONEROOT() != null)
			{
				// x and z subtract the bone root's local offset from the controller center, plus
				// the template's x offset; y is the place height plus the template's y offset.
				TaskRoot.localPosition = new Vector3(m_charCtrl.center.x - BONEROOT().localPosition.x + m_kEntity.p_kEntityTemplate.m_fNPCTaskOffsetX, 
					m_kEntity.p_kEntityObject.p_kPlace.y + m_kEntity.p_kEntityTemplate.m_fNPCTaskOffsetY,
					m_charCtrl.center.z - BONEROOT().localPosition.z);
			}
		}

		public override Vector3 p_kModelPlace
		{
			get
			{	
				// The model place is the entity place shifted by the template's collider offset.
				return p_kPlace + this.m_kEntity.p_kEntityTemplate.m_kColliderOffset;
			}
		}
	};
}
