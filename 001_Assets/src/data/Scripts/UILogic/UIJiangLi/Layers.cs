namespace AssemblyCSharp
{
    /// <summary>
    /// 渲染层
    /// </summary>
    public enum Layers
    {
        vLAYER_2D_UI_EFFECT = 24,
    }
}
