/*
 * Activation-code check results; RET_SUCCESS is zero and the failure codes count upward from one.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 激活码验证结果
    /// </summary>
    public enum ActiveResult
    {
        RET_SUCCESS = 0,
        RET_CODE_NOT_EXIST,
        RET_CODE_USED,
        RET_PARA_WRONG,
        RET_NOT_TAKE_PARA,
        RET_NOT_POST,
    }
}
