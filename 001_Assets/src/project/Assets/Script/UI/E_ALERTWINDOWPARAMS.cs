/*
 * Slot indexes into an alert window's parameter array, with content at zero and the icon type
 * last.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 提示框参数数组的下标
    /// </summary>
    public enum E_ALERTWINDOWPARAMS
    {
        ALERTWINDOWPARAMS_CONTENT = 0,
        ALERTWINDOWPARAMS_CONFIRMFUNC,
        ALERTWINDOWPARAMS_CANCELFUNC,
        ALERTWINDOWPARAMS_SINGLEBUTTON,
        ALERTWINDOWPARAMS_SPRTYPE,
    }
}
