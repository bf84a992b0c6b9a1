/*
 * Dungeon outcome; only Success plays the reward sound in UINineSword.PopupUI.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 副本结果
    /// </summary>
    public enum DungoneState
    {
        None = 0,
        Success,
        Fail,
    }
}
