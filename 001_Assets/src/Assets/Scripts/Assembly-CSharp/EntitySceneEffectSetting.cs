/*
 * Holds a scene's lighting settings for entities and owns the two light GameObjects it references;
 * Dispose destroys them and nulls the fields.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 场景对实体的光照设置(场景文件EntityEffectSetting节点)
	/// </summary>
	public class EntitySceneEffectSetting : IDisposable
	{
		public GameObject m_kDirectionLightGameObject;
		public GameObject m_kNodeLightGameObject;

		// 实体自发光颜色
		public Color m_kSelfLightColor = Color.white;

		// 角色点光源
		public bool m_bUseActorPointLight = false;
		public Color m_kActorPointLightColor = Color.white;
		public int m_nActorPointLightRange = 16;
		public float m_fActorPointLightIntensity = 1.2f;

		// 环境光照贴图
		public bool m_bUseLightMap = false;
		public float m_fLightMaptIntensity = 2.0f;

		public void Dispose()
		{
			if (m_kDirectionLightGameObject != null)
			{
				// Destroy takes effect later in the frame, and nulling the field makes a repeated
				// Dispose skip it.
				UnityEngine.Object.Destroy(m_kDirectionLightGameObject);
				m_kDirectionLightGameObject = null;
			}
			if (m_kNodeLightGameObject != null)
			{
				UnityEngine.Object.Destroy(m_kNodeLightGameObject);
				m_kNodeLightGameObject = null;
			}
		}
	}
}
