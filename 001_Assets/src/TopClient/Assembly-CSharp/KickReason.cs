/*
 * Reasons the server gives for disconnecting the client. Values count up from KR_UNKNOWN at 0 in
 * declaration order, so inserting a member shifts the number of every later one.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 被服务器踢下线的原因
    /// </summary>
    public enum KickReason
    {
        KR_UNKNOWN = 0,
        KR_TIMEOUT,
        KR_RELOGIN,
        KR_CHEAT,
        KR_SERVER_FAIL,
        KR_HEART_BEAT,
        KR_GMTOOL,
        KR_SERVER_FULL,
        KR_GM_FREEZE,
        KR_TAKE_OVER_ACCOUNT,
        KR_DELETE_ROLE,
        KR_HEART_SPEED_ABNORMAL,
        KR_SERVER_CLOSE,
        KR_CHANGE_SCENE_ERROR,
        KR_INFORM_DATA_ADD_AUCTION_TIMEOUT,
        KR_ILLEGALITY_DESTROY_SWSRPLAYER,
        KR_ORDER_CHECK_WRONG,
        KR_CONNECTED_STATE_TIMEOUT,
        KR_ACCOUNT_NORMAL_STATE_TIMEOUT,
    }
}
