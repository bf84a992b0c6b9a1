namespace AssemblyCSharp
{
    /// <summary>
    /// 城镇功能按钮的排列：按UIGrid的格子排列激活的按钮，未开放（隐藏）的按钮不占位置
    /// </summary>
    public class UICityGrid : UIGrid
    {
    }
}
