namespace AssemblyCSharp
{
    /// <summary>
    /// 客户端状态机的状态（两套名字：ST_* 与状态名，同一状态同一值）
    /// </summary>
    public enum ClientState
    {
        ST_LOGIN = 0,
        ST_LOGINSERVERING,
        ST_SEL_CHANNEL,
        ST_CHANNEL_CONNECTED,
        ST_CREATE_ROLE,
        ST_ROLE_LOGINING,
        ST_GAME,
        Login = ST_LOGIN,
        SelectChannel = ST_SEL_CHANNEL,
        Channel = ST_CHANNEL_CONNECTED,
        SelectRole = ST_CHANNEL_CONNECTED,
        CreateRole = ST_CREATE_ROLE,
        RoleLogining = ST_ROLE_LOGINING,
        Game = ST_GAME,
    }
}
