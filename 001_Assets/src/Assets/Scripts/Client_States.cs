namespace AssemblyCSharp
{
    /// <summary>
    /// 客户端状态号（与 ClientState 同值），用于和状态的 STATE 比较
    /// </summary>
    public static class Client_States
    {
        /// <summary>
        /// A const, so callers get ClientState's value fixed at compile time.
        /// </summary>
        public const int LOGIN = (int)ClientState.ST_LOGIN;
    }
}
