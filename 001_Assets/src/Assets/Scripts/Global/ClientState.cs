namespace AssemblyCSharp
{
    /// <summary>
    /// 客户端状态机的状态（两套名字：ST_* 与状态名，同一状态同一值）
    /// </summary>
    public enum ClientState
    {
        // the decompiled states go to these by number: 0 login, 4 logining, 5 create role, 7 role logining
        ST_LOGIN = 0,
        ST_SEL_CHANNEL = 2,
        ST_LOGINSERVERING = 4,
        ST_CREATE_ROLE = 5,
        ST_CHANNEL_CONNECTED = 6,
        ST_ROLE_LOGINING = 7,
        ST_GAME = 8,
        Login = ST_LOGIN,
        SelectChannel = ST_SEL_CHANNEL,
        Channel = ST_CHANNEL_CONNECTED,
        SelectRole = ST_CHANNEL_CONNECTED,
        CreateRole = ST_CREATE_ROLE,
        RoleLogining = ST_ROLE_LOGINING,
        Game = ST_GAME,
    }
}
