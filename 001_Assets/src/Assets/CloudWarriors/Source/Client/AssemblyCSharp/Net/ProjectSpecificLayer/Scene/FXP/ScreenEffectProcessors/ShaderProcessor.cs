/*
 * Base for shader effect components. Start marks the effect ready and runs the ready callback.
 * Subclasses such as TransferController change materials through TraverseRenderer, and End drops
 * the callback.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 着色特效处理基类: 持有特效参数, 就绪后回调, 可遍历节点下的渲染器
	/// </summary>
	public class ShaderProcessor : MonoBehaviour
	{
		public EffectValue m_kEffectValue = new EffectValue(true);

		public EffectSizeDefine m_kEffectSize = null;

		// 着色转换就绪后的处理
		public Action m_dProcessAfterTranslateReady;

		/// <summary>
		/// Set on the first OnTranslateReady, so the callback runs at most once, and a callback
		/// assigned after that point never runs.
		/// </summary>
		private bool m_bTranslateReady = false;

		protected virtual void Start()
		{
			OnTranslateReady();
		}

		protected void OnTranslateReady()
		{
			if (m_bTranslateReady)
			{
				return;
			}
			m_bTranslateReady = true;
			if (m_dProcessAfterTranslateReady != null)
			{
				m_dProcessAfterTranslateReady();
			}
		}

		public void TraverseRenderer(Action<Renderer> dProcessRenderer)
		{
			Renderer[] aRenderer = gameObject.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < aRenderer.Length; i++)
			{
				dProcessRenderer(aRenderer[i]);
			}
		}

		public virtual void End()
		{
			m_dProcessAfterTranslateReady = null;
		}

		public virtual void OnDestroy()
		{
		}
	}
}
