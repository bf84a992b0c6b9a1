/*
 * Chat channels, numbered like message channels; HIDE implicitly takes four.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 聊天频道（与聊天消息的频道号同值）
    /// </summary>
    public enum ChatMode
    {
        WORLD = 0,
        CITY = 1,
        SILIAO = 2,
        BANGPAI = 3,
        HIDE,
    }
}
