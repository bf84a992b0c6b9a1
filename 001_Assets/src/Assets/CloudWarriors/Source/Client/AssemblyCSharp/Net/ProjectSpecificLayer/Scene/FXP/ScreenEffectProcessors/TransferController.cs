/*
 * Drives the _Progress shader float on every renderer under this object, and zeroes it together
 * with Ready when the effect ends.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 挂在转换(转生)双方模型上: 设置转换进度, 结束时还原
	/// </summary>
	public class TransferController : ShaderProcessor
	{
		public ShaderEffectMode m_eShaderEffectMode = ShaderEffectMode.EXPLODE_ROTATE;

		public void SetProgress(float fProgress)
		{
			TraverseRenderer(delegate(Renderer kRenderer)
			{
				if (kRenderer.sharedMaterial != null)
				{
					// sharedMaterial is written, so every other renderer using the same material
					// changes too.
					kRenderer.sharedMaterial.SetFloat("_Progress", fProgress);
				}
			});
		}

		public override void End()
		{
			base.End();
			TraverseRenderer(delegate(Renderer kRenderer)
			{
				if (kRenderer.sharedMaterial != null)
				{
					kRenderer.sharedMaterial.SetFloat("Ready", 0);
					kRenderer.sharedMaterial.SetFloat("_Progress", 0);
				}
			});
		}
	}
}
