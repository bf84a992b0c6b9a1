/*
 * Caches one inactive template GameObject per effect resource name, loading it from a bundle first
 * and then from Resources. Each play clones that template and attaches the clone to an entity
 * node, to a UI node under GameClient, or to SceneEffectSet at a world position. It then records
 * the clone under a new increasing id. A non-looping effect with a positive lifetime is ended by a
 * coroutine that can also drop the template and then calls the finish callback. Any other effect
 * lives until StopEffect is called with its id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 特效管理: 特效模板按资源名实例化一次, 播放时复制模板挂到实体节点、场景位置或UI节点上
	/// </summary>
	public class EffectManager
	{
		/// <summary>
		/// EM_NODE and EM_UI fall back to the SceneEffectSet placement when their node cannot be
		/// found.
		/// </summary>
		public enum EffectMode
		{
			EM_NODE,	// 挂在实体的节点上
			EM_POS,		// 放在场景中的位置
			EM_UI,		// 挂在UI节点上
		}

		public enum EffectType
		{
			ET_DEFAULT,
		}

		/// <summary>
		/// 播放中的特效
		/// </summary>
		public class effectObj
		{
			public uint effectID;
			public string effectName;
			public GameObject effectRoot;
			public bool loop;
			/// <summary>
			/// Called only when a timed, non-looping effect ends; StopEffect never calls it.
			/// </summary>
			public Action onFinish;
		}

		/// <summary>
		/// Created eagerly with the class, so instance is never null.
		/// </summary>
		private static EffectManager m_kInstance = new EffectManager();
		public static EffectManager instance
		{
			get
			{
				return m_kInstance;
			}
		}

		/// <summary>
		/// The first played effect gets id 1 and the next gets 2, so 0 is not handed out by the
		/// numbering.
		/// </summary>
		private uint m_uNextEffectID = 1u;
		/// <summary>
		/// Entries are removed by StopEffect, or by GetEffect once their GameObject has been
		/// destroyed elsewhere.
		/// </summary>
		private Dictionary<uint, effectObj> m_kEffectTable = new Dictionary<uint, effectObj>();
		/// <summary>
		/// A template stays cached until a timed stop with bUnloadAfterPlay removes and destroys
		/// it.
		/// </summary>
		private Dictionary<string, GameObject> m_kEffectTemplateTable = new Dictionary<string, GameObject>();

		/// <summary>
		/// 实例化特效模板(模板放在GameClient/Effect下)
		/// </summary>
		/// <param name="sEffectName">特效资源</param>
		/// <param name="bActive">模板是否激活</param>
		public GameObject InstantiateEffect(string sEffectName, bool bActive)
		{
			GameObject kTemplate = null;
			m_kEffectTemplateTable.TryGetValue(sEffectName, out kTemplate);
			// Also true for a cached template that has since been destroyed, because Unity
			// compares destroyed objects equal to null, so it is built again.
			if (kTemplate == null)
			{
				UnityEngine.Object kAsset = ResMgr.instance.LoadResourceFromBundle(sEffectName, string.Empty, true, typeof(GameObject));
				if (kAsset == null)
				{
					kAsset = Resources.Load(sEffectName);
				}
				if (kAsset != null)
				{
					kTemplate = UnityEngine.Object.Instantiate(kAsset) as GameObject;
				}
				if (kTemplate == null)
				{
					// When neither source yields a GameObject, an empty object is cached in its
					// place, so callers always get a non-null template and the load is not retried
					// for this name.
					kTemplate = new GameObject();
				}
				// For example, "fx/hit_01.prefab" gives a template named "hit_01(Clone)".
				kTemplate.name = Path.GetFileNameWithoutExtension(sEffectName) + "(Clone)";
				kTemplate.transform.parent = GameClient.Transform.Find("Effect");     // UINpcDialogue, UISelectDungeonPanel find them there
				m_kEffectTemplateTable[sEffectName] = kTemplate;
			}
			// The active state is applied on every call, including when the template comes from
			// the cache.
			kTemplate.SetActive(bActive);
			return kTemplate;
		}

		/// <summary>
		/// 在实体上播放特效
		/// </summary>
		/// <param name="uEntityID">实体</param>
		/// <param name="sEffectName">特效资源</param>
		/// <param name="bLoop">是否循环(循环特效要StopEffect)</param>
		/// <param name="fLifeTime">非循环特效的持续时间</param>
		/// <param name="bIgnoreTimeScale">持续时间不受时间缩放影响</param>
		/// <param name="fScale">缩放</param>
		/// <param name="kOffset">相对节点的偏移</param>
		/// <param name="eMode">放置方式</param>
		/// <param name="sNodeName">节点名(EM_NODE实体上的节点, EM_UI界面上的节点)</param>
		/// <param name="kPlace">场景位置(EM_POS)</param>
		/// <param name="bUnloadAfterPlay">结束后卸载特效资源</param>
		/// <param name="eType">类型</param>
		/// <param name="fSpeed">播放速度</param>
		/// <param name="dOnFinish">结束回调</param>
		public uint PlayEffect(uint uEntityID, string sEffectName, bool bLoop, float fLifeTime, bool bIgnoreTimeScale,
		                       float fScale, Vector3 kOffset, EffectMode eMode, string sNodeName,
		                       Vector3 kPlace = default(Vector3), bool bUnloadAfterPlay = false, EffectType eType = EffectType.ET_DEFAULT,
		                       float fSpeed = 1f, Action dOnFinish = null)
		{
			Transform kNode = null;
			// Only EM_NODE resolves an entity; the other modes reach Play with a null node.
			if (eMode == EffectMode.EM_NODE)
			{
				Entity kEntity = null;
				if (GameClient.Instance.p_kWorld != null && GameClient.Instance.p_kWorld.p_kScene != null)
				{
					kEntity = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(uEntityID);
				}
				// Falls back to the local player when the world has no such entity or no scene is
				// loaded.
				if (kEntity == null && GameClient.Instance.SelfPlayer != null && GameClient.Instance.SelfPlayer.p_uID == uEntityID)
				{
					kEntity = GameClient.Instance.SelfPlayer;
				}
				if (kEntity != null && kEntity.p_kEntityObject != null)
				{
					kNode = kEntity.p_kEntityObject.GetNode(sNodeName);
				}
			}
			return Play(kNode, sEffectName, bLoop, fLifeTime, bIgnoreTimeScale, fScale, kOffset, eMode, sNodeName, kPlace, bUnloadAfterPlay, fSpeed, dOnFinish);
		}

		/// <summary>
		/// 在GameObject上播放特效(界面上的模型)
		/// </summary>
		public uint PlayEffect(GameObject kGameObject, string sEffectName, bool bLoop, float fLifeTime, bool bIgnoreTimeScale,
		                       float fScale, Vector3 kOffset, EffectMode eMode, string sNodeName,
		                       Vector3 kPlace = default(Vector3), bool bUnloadAfterPlay = false, EffectType eType = EffectType.ET_DEFAULT,
		                       float fSpeed = 1f, Action dOnFinish = null)
		{
			Transform kNode = null;
			if (eMode == EffectMode.EM_NODE && kGameObject != null)
			{
				kNode = GameObjectHelper.GetNode(kGameObject.transform, sNodeName);
			}
			return Play(kNode, sEffectName, bLoop, fLifeTime, bIgnoreTimeScale, fScale, kOffset, eMode, sNodeName, kPlace, bUnloadAfterPlay, fSpeed, dOnFinish);
		}

		private uint Play(Transform kNode, string sEffectName, bool bLoop, float fLifeTime, bool bIgnoreTimeScale,
		                  float fScale, Vector3 kOffset, EffectMode eMode, string sNodeName,
		                  Vector3 kPlace, bool bUnloadAfterPlay, float fSpeed, Action dOnFinish)
		{
			// The template is inactive, and Unity clones keep that state, so the copy stays
			// dormant until it has been parented, placed, scaled and sped up, and is then
			// activated below.
			GameObject kTemplate = InstantiateEffect(sEffectName, false);
			GameObject kEffect = UnityEngine.Object.Instantiate(kTemplate) as GameObject;
			// Instantiate already adds "(Clone)", so this yields a name such as
			// "hit_01(Clone)(Clone)".
			kEffect.name = kTemplate.name + "(Clone)";

			if (eMode == EffectMode.EM_UI)
			{
				kNode = GameClient.Transform.Find(sNodeName);     // the start scene's UIEffectSet, beside SceneEffectSet (UI holds only screens)
			}

			// EM_POS always takes the else branch. A missing node sends the other modes there too,
			// where the default kPlace of zero puts an effect with offset (0,1,0) at world
			// (0,1,0).
			if (eMode != EffectMode.EM_POS && kNode != null)
			{
				kEffect.transform.parent = kNode;
				kEffect.transform.localPosition = kOffset;
			}
			else
			{
				kEffect.transform.parent = GameClient.Transform.Find("SceneEffectSet");
				kEffect.transform.position = kPlace + kOffset;
			}
			// This replaces the prefab root's own scale, so fScale 2 gives (2,2,2) relative to the
			// parent.
			kEffect.transform.localScale = Vector3.one * fScale;
			if (fSpeed != 1f)
			{
				GameObjectHelper.SetGameObjectAnimateSpeed(kEffect, fSpeed);
			}
			kEffect.SetActive(true);

			effectObj kEffectObj = new effectObj();
			kEffectObj.effectID = m_uNextEffectID++;
			kEffectObj.effectName = sEffectName;
			kEffectObj.effectRoot = kEffect;
			kEffectObj.loop = bLoop;
			kEffectObj.onFinish = dOnFinish;
			// The effect is registered before the coroutine starts, so the timed stop can find it
			// by id.
			m_kEffectTable[kEffectObj.effectID] = kEffectObj;

			// A looping effect, or one with a lifetime of zero or less, is never stopped here; the
			// caller must pass the returned id to StopEffect.
			if (!bLoop && fLifeTime > 0f)
			{
				GameClient.Instance.StartCoroutine(StopEffectInTime(kEffectObj.effectID, fLifeTime, bIgnoreTimeScale, bUnloadAfterPlay));
			}
			return kEffectObj.effectID;
		}

		// 非循环特效到时结束
		private IEnumerator StopEffectInTime(uint uEffectID, float fLifeTime, bool bIgnoreTimeScale, bool bUnloadAfterPlay)
		{
			float fElapse = 0f;
			while (fElapse < fLifeTime)
			{
				// The coroutine yields before adding any time, so even a tiny lifetime lasts at
				// least one frame. With scaled time and a timeScale of 0, deltaTime is 0 and the
				// wait does not end.
				yield return null;
				float fDeltaTime = Time.deltaTime;
				if (bIgnoreTimeScale)
				{
					fDeltaTime = Time.unscaledDeltaTime;
				}
				fElapse += fDeltaTime;
			}

			// A null here means the effect was already stopped or destroyed, so neither the unload
			// nor the callback runs.
			effectObj kEffectObj = GetEffect(uEffectID);
			if (kEffectObj == null)
			{
				yield break;
			}
			StopEffect(uEffectID);
			if (bUnloadAfterPlay)
			{
				GameObject kTemplate = null;
				// Removing the cache entry makes the next InstantiateEffect for this name load the
				// resource again.
				if (m_kEffectTemplateTable.TryGetValue(kEffectObj.effectName, out kTemplate))
				{
					m_kEffectTemplateTable.Remove(kEffectObj.effectName);
					if (kTemplate != null)
					{
						UnityEngine.Object.Destroy(kTemplate);
					}
				}
			}
			if (kEffectObj.onFinish != null)
			{
				kEffectObj.onFinish();
			}
		}

		/// <summary>
		/// Returns null for an unknown id.
		/// </summary>
		public effectObj GetEffect(uint uEffectID)
		{
			effectObj kEffectObj = null;
			if (!m_kEffectTable.TryGetValue(uEffectID, out kEffectObj))
			{
				return null;
			}
			// 挂载节点已销毁时特效随之销毁
			if (kEffectObj.effectRoot == null)
			{
				m_kEffectTable.Remove(uEffectID);
				return null;
			}
			return kEffectObj;
		}

		/// <summary>
		/// An unknown or already stopped id is ignored. This path neither calls onFinish nor
		/// unloads the template.
		/// </summary>
		public void StopEffect(uint uEffectID)
		{
			effectObj kEffectObj = null;
			if (!m_kEffectTable.TryGetValue(uEffectID, out kEffectObj))
			{
				return;
			}
			m_kEffectTable.Remove(uEffectID);
			if (kEffectObj.effectRoot != null)
			{
				UnityEngine.Object.Destroy(kEffectObj.effectRoot);
			}
		}
	}
}
