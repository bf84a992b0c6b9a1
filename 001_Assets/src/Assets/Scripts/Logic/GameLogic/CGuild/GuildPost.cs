/*
 * Guild ranks numbered from 1: Leader 1, AssistantLeader 2, Normal 3.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 帮派职位（数值小的排在成员列表前面）
    /// </summary>
    public enum GuildPost
    {
        Leader = 1,
        AssistantLeader,
        Normal,
    }
}
