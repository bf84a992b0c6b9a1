namespace AssemblyCSharp
{
	// 移动到目标点之后
	public delegate void AfterMoveToTargetDelegate();
}
