/*
 * Result codes for guild operations: RET_SUCCESS is 0, and each later member counts up by one,
 * starting with RET_FAILURE at 1.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 帮派操作的返回码
    /// </summary>
    public enum GuildRetCode
    {
        RET_SUCCESS = 0,
        RET_FAILURE,
        GROUP_IN_PROTECT,
        GROUP_NAME_EXIST,
        GROUP_ROLE_LEVEL_LIMITE,
        GROUP_NAME_NOT_EXIST,
        GROUP_FAIL_PASS,
        GROUP_ROLE_HAS_TEAM,
        GROUP_MEMBER_LIMITE,
        GROUP_ROLE_NOT_EXIST,
        GROUP_ROLE_NOT_HAVE_RIGHT,
        GROUP_ROLE_IS_LEADER,
        GROUP_NOT_EXIST,
        GROUP_REPEAT_APPLY,
        GROUP_REPEAT_SIGN,
        GROUP_DEL_ROLE,
        LIST_IS_EMPTY,
        /// <summary>
        /// An alias of RET_SUCCESS with the value 0, so the two names compare equal.
        /// </summary>
        GroupRetCode_OK = RET_SUCCESS,
    }
}
