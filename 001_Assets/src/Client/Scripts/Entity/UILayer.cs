namespace AssemblyCSharp
{
	/// <summary>
	/// 渲染层
	/// </summary>
	public static class UI
	{
		public enum CLayer
		{
			Player = 9,		// 场景中的实体
		}
	}
}
