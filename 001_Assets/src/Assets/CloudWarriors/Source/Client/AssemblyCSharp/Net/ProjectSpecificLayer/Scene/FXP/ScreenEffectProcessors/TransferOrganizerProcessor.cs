/*
 * Runs a two-model transfer effect. Initialize copies timing and size settings into a controller
 * it adds to the first node and into the second controller. SetProgress then feeds the clamped
 * progress to both in opposite directions and fires m_dOver once when progress completes.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 转生特效: 旧模型(m_kNode)消散, 新模型(m_kNode2)显现, 结束时回调m_dOver
	/// </summary>
	public class TransferOrganizerProcessor : OrganizerProcessor
	{
		private bool m_bOver = false;

		public override void Initialize()
		{
			if (m_kEffectValue.m_fTimeLength > 0f)
			{
				m_fLifeTime = m_kEffectValue.m_fTimeLength;
			}
			m_fAlterOverlapTime = m_kEffectValue.m_fAlterOverlapTime;

			base.Initialize();

			m_kTransferController = m_kNode.gameObject.AddComponent<TransferController>();
			m_kTransferController.m_eShaderEffectMode = m_eShaderEffectMode;
			m_kTransferController.m_kEffectValue = m_kEffectValue;
			m_kTransferController.m_kEffectSize = m_kEffectSize;
			m_kTransferController2.m_kEffectValue = m_kEffectValue;
			m_kTransferController2.m_kEffectSize = m_kEffectSize2;
		}

		protected override void SetProgress(float fProgress)
		{
			fProgress = Mathf.Clamp01(fProgress);
			if (m_kTransferController != null)
			{
				m_kTransferController.SetProgress(fProgress);
			}
			if (m_kTransferController2 != null)
			{
				// Mirrored progress: at 0.25 the first model gets 0.25 and the second gets 0.75.
				m_kTransferController2.SetProgress(1f - fProgress);
			}

			if (fProgress >= 1f && !m_bOver)
			{
				m_bOver = true;
				if (m_dOver != null)
				{
					m_dOver();
				}
			}
		}
	}
}
