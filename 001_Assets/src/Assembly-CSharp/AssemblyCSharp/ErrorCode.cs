/*
 * Values start at 1, so NOT_INVALID_SERIAL_NUMBER_ERROR is 2.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 服务器错误码
    /// </summary>
    public enum ErrorCode
    {
        ACC_HAS_DELETING_ROLE_ERROR = 1,
        NOT_INVALID_SERIAL_NUMBER_ERROR,
    }
}
