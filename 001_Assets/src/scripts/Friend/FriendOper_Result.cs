/*
 * Friend operation outcomes: success is zero, and the members after it are numbered upward.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 好友操作的结果
    /// </summary>
    public enum FriendOper_Result
    {
        FRIEND_OPER_RESULT_SUCCESS = 0,
        FRIEND_OPER_RESULT_FAILED,
        FRIEND_OPER_RESULT_PLAYER_NOTONLINE,
        FRIEND_OPER_RESULT_PLAYER_NOTLIVE,
        FRIEND_OPER_RESULT_ISFRIEND,
        FRIEND_OPER_RESULT_COUNTLIMIT,
    }
}
