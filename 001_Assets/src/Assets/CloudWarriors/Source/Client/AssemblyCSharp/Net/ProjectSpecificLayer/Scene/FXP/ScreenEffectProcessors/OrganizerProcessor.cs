/*
 * Drives a shader-based screen effect over time. Initialize attaches a TransferController to
 * m_kNode2 and records the start time. Each Update measures elapsed time, calls the Refresh hook,
 * converts elapsed time into a progress value and passes it to the SetProgress hook, which
 * subclasses override. End and OnDestroy forward to whichever of the two transfer controllers
 * exist.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	public class OrganizerProcessor: ShaderProcessor 
	{
		public Transform m_kNode = null;
		public Transform m_kNode2 = null;

		public ShaderEffectMode m_eShaderEffectMode = ShaderEffectMode.EXPLODE_ROTATE;

		public float m_fLifeTime = 2.0f;

		public float m_fAlterOverlapTime = 0.1f;

		protected float m_fBeginTime = 0;

		public float m_fHeightOffset = 0f;

		protected TransferController m_kTransferController;
		protected TransferController m_kTransferController2;

		public EffectSizeDefine m_kEffectSize2 = null;

		public Action m_dOver;

		public virtual void Initialize()
		{
			m_kTransferController2 = m_kNode2.gameObject.AddComponent<TransferController>();
			m_kTransferController2.m_eShaderEffectMode = m_eShaderEffectMode;
			m_kTransferController2.m_dProcessAfterTranslateReady += delegate() {
				m_kTransferController2.TraverseRenderer(delegate(Renderer kRenderer) {
					// sharedMaterial changes the material shared by every renderer that uses it,
					// not a per-renderer copy.
					kRenderer.sharedMaterial.SetFloat("Ready", 1);
				});
			};

			// Call Initialize before the first Update that should count. Until it runs,
			// m_fBeginTime is 0 and elapsed time equals the game clock.
			m_fBeginTime = Time.time;
		}

		public override void End()
		{
			base.End();

			if (m_kTransferController != null) {
				m_kTransferController.End();
			}
			if (m_kTransferController2 != null) {
				m_kTransferController2.End();
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			if (m_kTransferController != null) {
				// Destroy removes only the component; the node's GameObject stays in place.
				GameObject.Destroy(m_kTransferController);
			}
			if (m_kTransferController2 != null) {
				GameObject.Destroy(m_kTransferController2);
			}
		}

		protected virtual void Refresh(float fLiveTime)
		{
		}

		void Update()
		{
			float fTimeElapse = Time.time - m_fBeginTime;

			Refresh(fTimeElapse);

			float fValue = 1.0f;
			// The table is read as points on a piecewise-linear curve that starts at an implied
			// (0, 0). With keys 1:0.5 and 2:1, elapsed 1.5 gives 0.5*0.5 + 1*0.5 = 0.75, and
			// elapsed 0.5 gives 0.25.
			if (m_kEffectValue.m_kProgressTable != null) {
				float fPreTime = 0;
				float fPreValue = 0;

				var kProgressTableEnumerator = m_kEffectValue.m_kProgressTable.GetEnumerator();
				while (kProgressTableEnumerator.MoveNext()) {
					// Past the last key no entry matches, so fValue keeps its initial 1.0.
					if (fTimeElapse < kProgressTableEnumerator.Current.Key) {
						float fTime = kProgressTableEnumerator.Current.Key;
						float fNextValue = kProgressTableEnumerator.Current.Value;

						float fLerpValue = (fTimeElapse - fPreTime) / (fTime - fPreTime);

						fValue = fPreValue * (1.0f - fLerpValue) + fNextValue * fLerpValue;
						break;
					}
					fPreTime = kProgressTableEnumerator.Current.Key;
					fPreValue = kProgressTableEnumerator.Current.Value;
				}
			}
			else {
				// Without a table, progress is linear and unclamped; for example, 3 s into a 2 s
				// lifetime gives 1.5.
				fValue = fTimeElapse / m_fLifeTime;
			}
			SetProgress(fValue);
		}

		protected virtual void SetProgress(float fProgress)
		{
		}
	}
}
