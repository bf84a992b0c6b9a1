/*
 * Handles the game server's reply to the role login request sent by RoleLoginingState.RoleLogin.
 * On SUCCESS it records the logon time, closes the role-selection and login UIs, stores the new
 * cookie and switches the FSM to the Game state. It then builds the local player: the player type
 * from the reply selects a template name, GameClient generates the player, and the serialized
 * player_value bytes fill its PlayerData and subsystems. Any other result is ignored.
 */
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// 角色登录服务器返回处理
    /// </summary>
    public class RoleLoginingHandleMessage : CClientHandleMessage
    {
        public RoleLoginingHandleMessage()
        {
            m_MsgHandleMap.Add("vallerel.S2C_PlayerLoginGameResult", new OnHandleOneMessage(PlayerLoginResultHandle));
        }

        private void PlayerLoginResultHandle(TorteVia_Mobile_NETLIB.CNetRecvMsg msg)
        {
            S2C_PlayerLoginGameResult netValue = msg.DeSerializeProtocol<S2C_PlayerLoginGameResult>();
            
            if (netValue.result == S2C_PlayerLoginGameResult.Type.SUCCESS)
            {
                Singleton<GameInfo>.Instance.LogonTime = BtDateTime.GetNowTime_t();
                UIMgr.instance.CloseUi<UISelectRole>();
                UIMgr.instance.CloseUi<UILogin>();

                // Replaces the cookie that came from the login server with the one issued by the
                // game server.
                Singleton<GameInfo>.Instance.Cookie = netValue.cookie_id;
                GameClient.Instance.GotoState(ClientState.Game);
                Singleton<FontAndAtlasMgr>.Instance.ClearLoginAtlas();

                S2C_PlayerValue playervalue = netValue.self_player_value;
                MemoryArchive archive = new MemoryArchive(playervalue.player_value);
                uint type = playervalue.player_type;

                EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                var playerTemplateTable = entityTemplateTable.p_kPlayerTemplateTable;
                // The same numeric type also selects the ActorDataTable entry that is passed to
                // playerData.Init below.
                PlayerType playerType = (PlayerType)((int)type);
                EntityTemplate playerTemplate = playerTemplateTable[playerType];
                string name = playerTemplate.m_sName;
                GameClient.Instance.GenerateSelfPlayer(name);
                GameClient.Instance.SelfPlayer.p_kGUID = playervalue.player_guid;
                GameClient.Instance.SelfPlayer.InitData();

                PlayerData playerData = GameClient.Instance.SelfPlayer.Data;
                if (archive != null)
                {
                    // All four readers get the same archive object built from player_value: first
                    // PlayerData.DeSerialize, then the KitBag, SkillSystem and TaskSystem
                    // constructors.
                    playerData.DeSerialize(archive);
                    playerData.KitBagSys = new KitBag(playerData, archive);
                    playerData.SkillSys = new SkillSystem(playerData, archive);
                    playerData.TaskSystem = new TaskSystem(playerData, archive);
                }

                // Init runs after the archive data is loaded, and OnSelfPlayerDataInitialized is
                // called only after Init.
                playerData.Init(Singleton<DataTableMgr>.Instance.GetDataTable<ActorDataTable>(DataTableName.ACTOR_DATA_TABLE).GetActorInfo(type));
                GameClient.Instance.OnSelfPlayerDataInitialized();

                // 如果是新手，并且未开启新手引导，需打开新手引导系统
                // 否则如果新手引导关闭，需进行相应处理
                Singleton<ZwNoviceGuideMng>.Instance.Open();
            }
        }
    }
}
