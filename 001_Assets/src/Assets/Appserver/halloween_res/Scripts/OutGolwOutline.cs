namespace AssemblyCSharp
{
	using UnityEngine;

	// 神位描边光效的参数(由神位品阶设置)
	public partial class OutGolw
	{
		public Color outlineColor = Color.white;	// 描边颜色
		public float LightStrength = 1f;			// 光强
		public int LightNum = 1;					// 光圈数
		public float BloomStrength = 1f;			// 泛光强度
		public float OutLineWidth = 1f;				// 描边宽度
		public float MaxDis = 1f;					// 最远距离
	}
}
