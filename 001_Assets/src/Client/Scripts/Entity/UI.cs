namespace AssemblyCSharp
{
    /// <summary>
    /// 界面显示用的常量
    /// </summary>
    public static class UI
    {
        /// <summary>
        /// 渲染层：角色模型所在的层
        /// </summary>
        public enum CLayer
        {
            Player = 9,
        }
    }
}
