/*
 * Routes decoded server messages of a networked game client to the subsystems that act on them.
 * The constructor binds each protocol type name to a handler in the inherited m_MsgHandleMap. A
 * typical handler decodes its payload with DeSerializeProtocol<T> and forwards the fields to one
 * of four places: a manager on GameClient.Instance.SelfPlayer, the current world in p_kWorld, a
 * singleton, or a UI panel called by method name through UIMgr.instance. Many handlers dereference
 * SelfPlayer or p_kWorld without a check, so they rely on the world and self player already
 * existing when their message arrives. The one piece of state kept here, m_EntityState, ties the
 * asynchronous creation of other players in OnSyncOtherPlayer to the leave notices handled in
 * OnOtherPlayerLeaveScene.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorteVia_Mobile_NETLIB;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// Handler table for in-game server messages, layered over CClientHandleMessage. Its methods
    /// are bound as delegates into the inherited map by the constructor, and each takes the
    /// received CNetRecvMsg.
    /// </summary>
    public class CGameHandleMessage : CClientHandleMessage
    {
        /// <summary>
        /// Cap on other players kept in the town scene by OnSyncOtherPlayer. The count leaves out
        /// the self player and any player flagged m_bLeaving.
        /// </summary>
        private const int MAX_OHTER_PLAYER_SIZE = 4;
        /// <summary>
        /// Pending other-player creations, keyed by entity ID. OnSyncOtherPlayer sets an entry to
        /// true when it requests generation, and OnOtherPlayerLeaveScene flips an existing entry to
        /// false. The ready callback reads the flag to show or destroy the entity, then removes the
        /// key. A key exists only between the generation request and the ready callback.
        /// </summary>
        private Dictionary<uint, bool> m_EntityState = new Dictionary<uint, bool>() ;
        
        /// <summary>
        /// Each key is the namespace-qualified name of a vallerel protocol type, mapped to the
        /// handler for that message. S2C_MentalPractice_Respond and S2C_MentalRefinement_Respond
        /// both map to OnMentalPracticeResult.
        /// </summary>
        public CGameHandleMessage()
        {
            m_MsgHandleMap.Add("vallerel.S2C_ChangeWorld", OnChangeWorld);
            m_MsgHandleMap.Add("vallerel.S2C_SyncGameInfo", OnSyncGameInfo);
            m_MsgHandleMap.Add("vallerel.S2C_CtrlKickedNotify", OnCtrlKicked);
            m_MsgHandleMap.Add("vallerel.S2C_NotifyOtherLeaveScene", OnOtherPlayerLeaveScene);
            m_MsgHandleMap.Add("vallerel.S2C_SyncSrDataTime", OnSyncSrDataTime);
            m_MsgHandleMap.Add("vallerel.S2C_ReturnSelectRoleStateResult", OnReturnSelectRole);

            m_MsgHandleMap.Add("vallerel.S2C_ActionCommand", OnActionCommand);
            m_MsgHandleMap.Add("vallerel.S2C_ChangeAIManager", OnChangeAIManager);
            m_MsgHandleMap.Add("vallerel.S2C_DamageInfo", OnHandleDamage);
            m_MsgHandleMap.Add("vallerel.S2C_AICommand", OnAICommand);
            m_MsgHandleMap.Add("vallerel.S2C_FBPass", OnSectorPass);
            m_MsgHandleMap.Add("vallerel.S2C_DungeonFaild", OnDungeonFaild);
            m_MsgHandleMap.Add("vallerel.S2C_DungeonFinsh", OnDungeonFinsh);
            m_MsgHandleMap.Add("vallerel.S2C_TurnUpAward", OnReceiveFanPaiInfo);

            m_MsgHandleMap.Add("vallerel.S2C_TurnUpSuccess", OnTurnCardSuccess);

            m_MsgHandleMap.Add("vallerel.S2C_TakeTask", OnTakeTask);
            m_MsgHandleMap.Add("vallerel.S2C_SubmitTask", OnSubmitTask);
            m_MsgHandleMap.Add("vallerel.S2C_TaskProgress", OnSyncTaskProgress);
            m_MsgHandleMap.Add("vallerel.S2C_TaskCompleted", OnTaskCompleted);
            m_MsgHandleMap.Add("vallerel.S2C_GiveupTask", OnGiveupTask);
            m_MsgHandleMap.Add("vallerel.S2C_RefreshDaliyTaskStar", OnRefreshDaliyTaskStar);
            m_MsgHandleMap.Add("vallerel.S2C_CheckTaskState", OnCheckTaskStateRet);



            m_MsgHandleMap.Add("vallerel.S2C_StudySkill_Respond", StudySkillSuccess);
            m_MsgHandleMap.Add("vallerel.S2C_Streng_Equipment_Success", StrengthSuccess);
            m_MsgHandleMap.Add("vallerel.S2C_Onekey_StrengthenEquipment_Success", OneKeyStrengthSuccess);
            m_MsgHandleMap.Add("vallerel.S2C_ItemRefine_Respond", ItemRefineRespond);
            m_MsgHandleMap.Add("vallerel.S2C_Build_Stone_Respond", GemMadeSc);
            m_MsgHandleMap.Add("vallerel.S2C_Stone_Teardown_Respond", GemXiexiaSc);
            m_MsgHandleMap.Add("vallerel.S2C_Stone_Enchase_Respond", GemInlaySc);
            m_MsgHandleMap.Add("vallerel.S2C_Open_Enchase_Station_Respond", GemOpenSc);
            m_MsgHandleMap.Add("vallerel.S2C_Stone_Resonance_Respond", GemResonSc);
            m_MsgHandleMap.Add("vallerel.S2C_Sell_Stone_Respond", SaleGemSc);
            m_MsgHandleMap.Add("vallerel.S2C_Stone_AutoResonance_Respond", GemResonResultSc);
            m_MsgHandleMap.Add("vallerel.S2C_BuildEquipment_Respond", BuildEquipmentSc);
            m_MsgHandleMap.Add("vallerel.S2C_OpenPacket_Respond", OpenPacketResult);
            m_MsgHandleMap.Add("vallerel.S2C_UseSkillBook_Respond", UseSkillBookResult);
            m_MsgHandleMap.Add("vallerel.S2C_UseSkillCanjuan_Respond", BuildSkillBookResult);
            m_MsgHandleMap.Add("vallerel.S2C_ArriveSririt_Respond", JiangLingOver);
            m_MsgHandleMap.Add("vallerel.S2C_OneKey_ArriveSririt_MoneyNotEnough_Respond", OnekeyJiangLingOver_1);
            m_MsgHandleMap.Add("vallerel.S2C_OneKey_ArriveSririt_Full_Respond", OnekeyJiangLingOver_2);

            m_MsgHandleMap.Add("vallerel.S2C_Refresh_ShopItem_Respond", RefreshOnSaleItemSc);
            m_MsgHandleMap.Add("vallerel.S2C_Buy_ShopItem_Respond", BuyShopItemSc);
            m_MsgHandleMap.Add("vallerel.S2C_SyncPlayerInfo", OnSyncPlayerData);
            m_MsgHandleMap.Add("vallerel.S2C_SyncOtherPlayer", OnSyncOtherPlayer);
            // Shares OnOtherPlayerLeaveScene with S2C_NotifyOtherLeaveScene registered above, so
            // either notice marks the player as leaving.
            m_MsgHandleMap.Add("vallerel.S2C_OtherPlayerLeaveScene", OnOtherPlayerLeaveScene);
            m_MsgHandleMap.Add("vallerel.S2C_SyncOtherPlayerPlace", OnSyncOtherPlayerPlace);

            m_MsgHandleMap.Add("vallerel.S2C_GoToDungeonResult", OnGoToDungeonResult);
            m_MsgHandleMap.Add("vallerel.S2C_GameWorldValue", HandleGameWorldValueMessage);
            m_MsgHandleMap.Add("vallerel.S2C_TeleportToScene", HandleTeleportToSceneMessage);
            m_MsgHandleMap.Add("vallerel.S2C_MoveToScene", HandleMoveToSceneMessage);
            m_MsgHandleMap.Add("vallerel.S2C_DestroyEntity", HandleDestroyEntity);
            m_MsgHandleMap.Add("vallerel.S2C_DungeonOver", HandleDungeonOver);
            m_MsgHandleMap.Add("vallerel.S2C_ClearNPEInScene", HandleClearNPEInScene);
            m_MsgHandleMap.Add("vallerel.S2C_Promote_Magic_Respond", HandleMGPromoteQuality);
            m_MsgHandleMap.Add("vallerel.S2C_SpawnEnity_Notice", HandleSpawnEntityNotice);
            m_MsgHandleMap.Add("vallerel.S2C_LifeStateNotice", HandleLifeStateNotice);
            m_MsgHandleMap.Add("vallerel.S2C_LoseDungeon", HandleLoseDungeon);
            m_MsgHandleMap.Add("vallerel.S2C_HPChange", HandleHPChange);
            m_MsgHandleMap.Add("vallerel.S2C_ServerSceneReady", HandleServerSceneReady);

            m_MsgHandleMap.Add("vallerel.S2C_SyncImmortalTreeData", OnSyncImmortalTreeData);
            m_MsgHandleMap.Add("vallerel.S2C_ImmortalTreeUnLock", OnImmortalTreeUnlock);
            m_MsgHandleMap.Add("vallerel.S2C_GetImmortalTreeMoney", OnImmortalTreeCollectMoneyResult);
            m_MsgHandleMap.Add("vallerel.S2C_GrowImmortalTree", OnImmortalTreeUpgradeResult);
            m_MsgHandleMap.Add("vallerel.S2C_RefreshImmortalTreeOpponent", OnImmortalTreeFindOpponentResult);
            m_MsgHandleMap.Add("vallerel.S2C_ImmortalTreePlunderResult", OnImmortalTreePlunderResult);
            m_MsgHandleMap.Add("vallerel.S2C_ImmortalTreeAvenge", OnImmortalTreeRevenge);
            m_MsgHandleMap.Add("vallerel.S2C_GoldIslandOpponentData", OnImmortalTreeOpponentData);
            m_MsgHandleMap.Add("vallerel.S2C_Refresh_RankingList_Respond", OnGainRankingResult);
            m_MsgHandleMap.Add("vallerel.S2C_TerminateEnemy", OnTerminateEnemy);
            m_MsgHandleMap.Add("vallerel.S2C_PracticeGod_Respond", OnPracticeGodResult);
            m_MsgHandleMap.Add("vallerel.S2C_BreedGod_Respond", OnBreedGodResult);

            m_MsgHandleMap.Add("vallerel.S2C_AddFriendResult", OnAddFriendResult);
            m_MsgHandleMap.Add("vallerel.S2C_DeleteFriendResult", OnDeleteFriendResult);
            m_MsgHandleMap.Add("vallerel.S2C_FriendDetailInfo", OnFriendDetailInfoResult);
            m_MsgHandleMap.Add("vallerel.S2C_FriendList", OnFriendListResult);
            m_MsgHandleMap.Add("vallerel.S2C_NearPlayer", OnNearPlayerListResult);
            m_MsgHandleMap.Add("vallerel.S2C_MentalPractice_Respond", OnMentalPracticeResult);
            m_MsgHandleMap.Add("vallerel.S2C_MentalRefinement_Respond", OnMentalPracticeResult);

            m_MsgHandleMap.Add("vallerel.S2C_Exchange_Respond", OnExchangeResult);
            m_MsgHandleMap.Add("vallerel.S2C_Receive_FullStar_Respond", OnFullStartResult);
            m_MsgHandleMap.Add("vallerel.S2C_SyncActivitySwitch", OnSyncActivitySwitch);
            m_MsgHandleMap.Add("vallerel.S2C_Guchen_Clearance_Respond", OnGuchen_Clearance_Respond);
            m_MsgHandleMap.Add("vallerel.S2C_Yabiao_Clearance_Respond", OnS2C_Yabiao_Clearance_Respond);
            m_MsgHandleMap.Add("vallerel.S2C_SecretSpace_Clearance_Respond", S2C_SecretSpace_Clearance_Respond);

            m_MsgHandleMap.Add("vallerel.S2C_Get_Mail_List_Respond", OnGet_Mail_List_Respond);
            m_MsgHandleMap.Add("vallerel.S2C_Delete_Mail_Respond", OnDelete_Mail_Request);
            m_MsgHandleMap.Add("vallerel.S2C_Get_Mail_Attach_Respond", OnGet_Mail_Attach_Request);
            m_MsgHandleMap.Add("vallerel.S2C_New_Mail_Notify", OnGet_New_Mail_Notify);

            m_MsgHandleMap.Add("vallerel.S2C_NetTest", OnNetTest);

            m_MsgHandleMap.Add("vallerel.S2C_Group_Create_Respond", OnCreateGuildRespond);
            m_MsgHandleMap.Add("vallerel.S2C_GroupMember_OptResult_Notice", OnGuildMemberOptRetNotice);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Opt_Respond", OnGuildOptRet);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Broadcast_Notice", OnGuildBroadcastNotice);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Query_List_Respond", OnQueryGuildListRet);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Query_Info_Respond", OnQueryGuildInfoRet);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Query_Apply_List_Respond", OnQueryApplyListRet);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Query_Member_List_Respond", OnQueryMemberListRet);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Pray_Respond", OnGuildPrayRet);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Search_Respond", OnSearchGuildRet);
            m_MsgHandleMap.Add("vallerel.S2C_Group_Pray_List_Respond", OnPrayListRet);
            m_MsgHandleMap.Add("vallerel.S2C_Get_Apply_Group_List_Respond", OnApplyedGuildListRet);

            m_MsgHandleMap.Add("vallerel.S2C_Upgrade_GroupMagic_Skill_Respond", OnGuildMGSkillUpgradeRet);

            m_MsgHandleMap.Add("vallerel.S2C_Clear_GroupBossCD_Respond", OnClearGroupBossCDRespond);
            m_MsgHandleMap.Add("vallerel.S2C_Finish_GroupBoss_Dungeon_Respond", OnFnishGroupBossDungeonRespond);
            m_MsgHandleMap.Add("vallerel.S2C_GroupBoss_HarmInfo_Respond", OnGroupBossHarmInfoRespond);
            m_MsgHandleMap.Add("vallerel.S2C_Enter_GroupBoss_Dungeon_Respond", OnEnterGroupBossDungeonRespond);
            m_MsgHandleMap.Add("vallerel.S2C_Get_GroupBoss_RemainHp_Respond", OnGetGroupBossRemainHp);
            m_MsgHandleMap.Add("vallerel.S2C_RequestRewardUIDataResult", OnQueryRewardDataRet);
            m_MsgHandleMap.Add("vallerel.S2C_FourPhase_TurnUpCard_Respond", OnFourPhaseTurnUpCardRespond);
            m_MsgHandleMap.Add("vallerel.S2C_FourPhase_Exchange_Respond", OnFourPhaseExchangeRespond);
            m_MsgHandleMap.Add("vallerel.S2C_FourPhase_SellAll_Respond", OnFourPhaseSellAllRespond);

            m_MsgHandleMap.Add("vallerel.S2C_RefreshJiuTianLunJianOpponent", OnRefreshJiuTianLunJianOpponentResult);
            m_MsgHandleMap.Add("vallerel.S2C_JiuTianLunJianOpponentData", OnJiuTianLunJianOpponentDataResult);

            m_MsgHandleMap.Add("vallerel.S2C_DungeonSweep_Respond", OnDungeonSweepRespond);

            m_MsgHandleMap.Add("vallerel.S2C_Use_Serialcode_Respond", OnUseSerialcodeRespond);
            m_MsgHandleMap.Add("vallerel.S2C_HeartBeatResult",OnHeartBeatResult);
        }

        /// <summary>
        /// Reacts to the server kicking this client. It closes the novice guide, idles the self
        /// player if one exists, disables input, records the reason on the current CGameState, and
        /// hands off to the SDK logout with a message for the user. The localized reason text built
        /// by the switch is only written to the log.
        /// </summary>
        private void OnCtrlKicked(CNetRecvMsg msg)
        {        
            S2C_CtrlKickedNotify proto = msg.DeSerializeProtocol<S2C_CtrlKickedNotify>();

            Singleton<ZwNoviceGuideMng>.Instance.Close();

            // SelfPlayer is checked here, unlike in most handlers in this class, so a kick is
            // handled even when no self player exists.
            if (GameClient.Instance.SelfPlayer != null)
                GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();

            // The reason arrives as a number and is cast through int to KickReason. A value that
            // matches no case below leaves sTemp null, so a null is logged and the rest of the
            // method runs unchanged.
            KickReason enmKickReason = (KickReason)(int)proto.uReason;
            string sTemp = null;
            switch (enmKickReason)
            {
                case KickReason.KR_UNKNOWN:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_UNKNOWN);
                    }
                    break;
                case KickReason.KR_TIMEOUT:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_TIMEOUT);
                    }
                    break;
                case KickReason.KR_RELOGIN:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
                    }
                    break;
                case KickReason.KR_CHEAT:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_CHEAT);
                    }
                    break;
                case KickReason.KR_SERVER_FAIL:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_FAIL);
                    }
                    break;
                case KickReason.KR_HEART_BEAT:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_HEART_BEAT);
                    }
                    break;
                case KickReason.KR_GMTOOL:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_GMTOOL);
                    }
                    break;
                case KickReason.KR_SERVER_FULL:
                    { 
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_FULL);
                    }
                    break;
                case KickReason.KR_GM_FREEZE:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_GM_FREEZE);
                    }
                    break;
                case KickReason.KR_TAKE_OVER_ACCOUNT:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_TAKE_OVER_ACCOUNT);
                    }
                    break;
                case KickReason.KR_DELETE_ROLE:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_DELETE_ROLE);
                    }
                    break;
                case KickReason.KR_HEART_SPEED_ABNORMAL:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_HEART_SPEED_ABNORMAL);
                    }
                    break;
                case KickReason.KR_SERVER_CLOSE:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_SERVER_CLOSE);
                    }
                    break;
                case KickReason.KR_CHANGE_SCENE_ERROR:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_CHANGE_SCENE_ERROR);
                    }
                    break;
                case KickReason.KR_INFORM_DATA_ADD_AUCTION_TIMEOUT:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_INFORM_DATA_ADD_AUCTION_TIMEOUT);
                    }
                    break;
                case KickReason.KR_ILLEGALITY_DESTROY_SWSRPLAYER:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_ILLEGALITY_DESTROY_SWSRPLAYER);
                    }
                    break;
                case KickReason.KR_ORDER_CHECK_WRONG:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_ORDER_CHECK_WRONG);
                    }
                    break;
                case KickReason.KR_CONNECTED_STATE_TIMEOUT:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_CONNECTED_STATE_TIMEOUT);
                    }
                    break;
                case KickReason.KR_ACCOUNT_NORMAL_STATE_TIMEOUT:
                    {
                        sTemp = StringTable.instance.GetString(LocalStringIndex.KR_ACCOUNT_NORMAL_STATE_TIMEOUT);
                    }
                    break;
            }

            Debug.Log(sTemp);
            // Input is switched off before logout starts, so no further player input reaches the
            // game from this point on.
            InputMgr.Instance.Disable();
            // The kick reason is stored only when the FSM's current state is a CGameState. In any
            // other state the cast yields null and the reason is not recorded.
            CGameState kCGameState = GameClient.Instance.ClientFSM.CUR_STATE as CGameState;
            if (kCGameState != null)
            {
                kCGameState.m_eKickReason = enmKickReason;
            }

            // The user sees the generic connection-failed text for every reason except KR_RELOGIN.
            // For example, KR_TIMEOUT logs the timeout text but shows CONNECTION_FAILED, while
            // KR_RELOGIN shows its own text both in the log and to the user.
            string sShowMessage = StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED);
            if (enmKickReason == KickReason.KR_RELOGIN)
            {
                sShowMessage = StringTable.instance.GetString(LocalStringIndex.KR_RELOGIN);
            }      
            ZwSdkFunc.Logout4SDK(sShowMessage);
        }


        /// <summary>
        /// This message is treated as unexpected: the handler only logs an error and changes
        /// nothing.
        /// </summary>
        private void OnChangeWorld(CNetRecvMsg msg)
		{
            Debug.LogError("不应出现此消息");
        }

        private void OnSyncGameInfo(CNetRecvMsg msg)
        {
            S2C_SyncGameInfo proto = msg.DeSerializeProtocol<S2C_SyncGameInfo>();
        }

        private void OnSyncSceneInfo(CNetRecvMsg msg)
        {            
        }

        private void OnChangeScene(CNetRecvMsg msg)
        {                      
        }

        private void OnCreatePlayerOther(CNetRecvMsg msg)
        {   
        }

        private void OnActionCommand(CNetRecvMsg msg)
        {
        }

        private void OnChangeAIManager(CNetRecvMsg msg)
        {
        }

        private void OnHandleDamage(CNetRecvMsg msg)
        {
        }

        private void OnAICommand(CNetRecvMsg msg)
        {
        }

        private void OnSectorPass(CNetRecvMsg msg)
        { 
        }

        private void OnSpawnMonster(CNetRecvMsg msg)
        {            
        }

        private void OnDungeonFaild(CNetRecvMsg msg)
        {
        }

        private void DungeonFaildBackTown()
        {
            GameClient.Instance.RequestChangeWorld(GlobalVars.TOWN_ID);
        }

        /// <summary>
        /// Passes the decoded dungeon-finish payload whole to GameClient, which owns the finish
        /// flow.
        /// </summary>
        private void OnDungeonFinsh(CNetRecvMsg msg)
        {
            S2C_DungeonFinsh proto = msg.DeSerializeProtocol<S2C_DungeonFinsh>();
            GameClient.Instance.OnDungeonFinish(proto);
        }

        /// <summary>
        /// The turn-up reward list is forwarded as List&lt;RewardInfo&gt; to the method named
        /// HandleRewardInfo on UIFinishDungeon.
        /// </summary>
        private void OnReceiveFanPaiInfo(CNetRecvMsg msg)
        {
            S2C_TurnUpAward proto = msg.DeSerializeProtocol<S2C_TurnUpAward>();
            UIMgr.instance.SendMessage<UIFinishDungeon, List<RewardInfo>>("HandleRewardInfo", proto.RewardList);
        }

        private void OnTurnCardSuccess(CNetRecvMsg msg)
        {        
        }

        /// <summary>
        /// The task handlers share one pattern. Each decodes the message, passes the task ID and
        /// result flag to the self player's TaskSystem, then sends a SystemType.RenWu red-point
        /// message.
        /// </summary>
        private void OnTakeTask(CNetRecvMsg msg)
        {
            S2C_TakeTask proto = msg.DeSerializeProtocol<S2C_TakeTask>();
            GameClient.Instance.SelfPlayer.Data.TaskSystem.OnTakeTaskRet(proto.uTaskID, proto.bCanTake);

            // The red-point message is sent after the TaskSystem call, so its listeners see the
            // updated task state.
            Singleton<RedPointEvent>.Instance.SendMessage(SystemType.RenWu);
        }

        private void OnSubmitTask(CNetRecvMsg msg)
        {
            S2C_SubmitTask proto = msg.DeSerializeProtocol<S2C_SubmitTask>();
            GameClient.Instance.SelfPlayer.Data.TaskSystem.OnSubmitTaskRet(proto.uTaskID, proto.bSubmit);

            Singleton<RedPointEvent>.Instance.SendMessage(SystemType.RenWu);
        }

        private void OnSyncTaskProgress(CNetRecvMsg msg)
        {
        }

        private void OnTaskCompleted(CNetRecvMsg msg)
        {
            S2C_TaskCompleted proto = msg.DeSerializeProtocol<S2C_TaskCompleted>();
            GameClient.Instance.SelfPlayer.Data.TaskSystem.OnCompleteTaskRet(proto.uTaskID);

            Singleton<RedPointEvent>.Instance.SendMessage(SystemType.RenWu);
        }

        private void OnGiveupTask(CNetRecvMsg msg)
        {
            S2C_GiveupTask proto = msg.DeSerializeProtocol<S2C_GiveupTask>();
            GameClient.Instance.SelfPlayer.Data.TaskSystem.OnGiveupTaskRet(proto.uTaskID, proto.bGiveup);

            Singleton<RedPointEvent>.Instance.SendMessage(SystemType.RenWu);
        }

        /// <summary>
        /// Star refresh and task state checks update TaskSystem but, unlike take, submit, complete
        /// and give-up, send no red-point message.
        /// </summary>
        private void OnRefreshDaliyTaskStar(CNetRecvMsg msg)
        {
            S2C_RefreshDaliyTaskStar proto = msg.DeSerializeProtocol<S2C_RefreshDaliyTaskStar>();
            GameClient.Instance.SelfPlayer.Data.TaskSystem.OnRefreshDaliyTaskStarRet(proto.uStar);
        }

        private void OnCheckTaskStateRet(CNetRecvMsg msg)
        {
            S2C_CheckTaskState proto = msg.DeSerializeProtocol<S2C_CheckTaskState>();
            GameClient.Instance.SelfPlayer.Data.TaskSystem.OnCheckTaskState(proto.taskid, proto.complete);
        }


        /// <summary>
        /// Server reply to the heartbeat. It resets the heartbeat receive time on the current
        /// CGameState; in any other FSM state the reply is ignored.
        /// </summary>
        public void OnHeartBeatResult( CNetRecvMsg msg )
        {
            CGameState kCGameState = GameClient.Instance.ClientFSM.CUR_STATE as CGameState;
            if( kCGameState != null)
            {
                kCGameState.ResetReceiveHeartMsgTime() ;
            }
        }


        /// <summary>
        /// The playerinfo bytes are wrapped in a MemoryArchive and read by the self player's data
        /// object. The byte layout is defined by SyncData, not here.
        /// </summary>
        public void OnSyncPlayerData(CNetRecvMsg msg)
        {
            S2C_SyncPlayerInfo proto = msg.DeSerializeProtocol<S2C_SyncPlayerInfo>();
            byte[] dsf = proto.playerinfo;
            MemoryArchive ma = new MemoryArchive(proto.playerinfo);
            GameClient.Instance.SelfPlayer.Data.SyncData(ma);
        }

        /// <summary>
        /// Carries no fields read here; it only tells the skill manager that studying succeeded.
        /// </summary>
        public void StudySkillSuccess(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerSkillMgr.StudySkillSuccess();
        }


        /// <summary>
        /// Strengthen results carry no fields read here. Each one triggers a named method on the
        /// UIQiangHua panel.
        /// </summary>
        public void StrengthSuccess(CNetRecvMsg msg)
        {
            UIMgr.instance.SendMessage<UIQiangHua>("StrengthenSuccess");
        }

        public void OneKeyStrengthSuccess(CNetRecvMsg msg)
        {
            UIMgr.instance.SendMessage<UIQiangHua>("OneStrengthenSuccess");
        }

        /// <summary>
        /// The refine result is forwarded only while UIQiangHua is open. If the panel is closed,
        /// the result is decoded and then dropped.
        /// </summary>
        public void ItemRefineRespond( CNetRecvMsg msg )
        {
            S2C_ItemRefine_Respond proto = msg.DeSerializeProtocol<S2C_ItemRefine_Respond>();
            if( UIMgr.instance.IsOpen<UIQiangHua>() )
            {
                bool bIsSuccess = proto.bSuccess;
                UIMgr.instance.SendMessage<UIQiangHua,bool>("ItemRefineRespond",bIsSuccess);
            }
        }

        /// <summary>
        /// Gem responses are routed to PlayerGemMgr. Only GemInlaySc passes the raw message on; the
        /// other gem calls take no arguments.
        /// </summary>
        public void GemMadeSc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerGemMgr.GemMadeSc();
        }

        public void GemXiexiaSc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerGemMgr.GemXiexiaSc();
        }

        public void GemInlaySc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerGemMgr.GemInlaySc(msg);
        }

        public void GemOpenSc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerGemMgr.GemOpenSc();
        }

        public void GemResonSc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerGemMgr.GemResonSc();
        }

        /// <summary>
        /// Selling gems only shows a success toast; the response payload is not read.
        /// </summary>
        public void SaleGemSc(CNetRecvMsg msg)
        {
            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.CHUSHOU_SUCCESS));
        }

        /// <summary>
        /// Auto-resonance results are broadcast as an EquipGemReson logic event rather than sent to
        /// a panel. The resonance type is pushed as the first argument and the level as the second.
        /// </summary>
        public void GemResonResultSc(CNetRecvMsg msg)
        {
            S2C_Stone_AutoResonance_Respond proto = msg.DeSerializeProtocol<S2C_Stone_AutoResonance_Respond>();
            LogicEvent evt = new LogicEvent();
            evt.Type = LogicEventType.EquipGemReson;
            evt.PushArg(proto.ResonanceType);
            evt.PushArg(proto.ResonanceLevel);
            Singleton<LogicEventSystem>.Instance.FireLogicEvent(evt);
        }

        /// <summary>
        /// Shop and kit bag responses hand the raw CNetRecvMsg to the manager instead of a decoded
        /// proto.
        /// </summary>
        public void RefreshOnSaleItemSc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerShopMgr.RefreshOnSaleItemSc(msg);
        }

        public void BuyShopItemSc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerShopMgr.BuyShopItemSc(msg);
        }

        public void BuildEquipmentSc(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerKitBagMgr.BuildEquipmentSc(msg);
        }

        public void OpenPacketResult(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerKitBagMgr.OpenPacketResult(msg);
        }

        public void UseSkillBookResult(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerKitBagMgr.UseSkillBookResult(msg);
        }

        public void BuildSkillBookResult(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.PlayerKitBagMgr.BuildSkillBookResult(msg);
        }

        public void JiangLingOver(CNetRecvMsg msg)
        {
        }

        /// <summary>
        /// Handles the money-not-enough variant of the one-key spirit response. Every spirit in the
        /// list is queued on UIYuanLing first, and StartJLAnimation is sent once after the loop, so
        /// the start comes after all entries are queued. With an empty list nothing is queued, but
        /// the start message is still sent.
        /// </summary>
        public void OnekeyJiangLingOver_1(CNetRecvMsg msg)
        {
            S2C_OneKey_ArriveSririt_MoneyNotEnough_Respond proto = msg.DeSerializeProtocol<S2C_OneKey_ArriveSririt_MoneyNotEnough_Respond>();

            List<vallerel.SpiritInfo> list = proto.spiritlist;
            foreach (vallerel.SpiritInfo spirit in list)
            {
                uint temp = spirit.MessagerType;
                ulong temp1 = spirit.SpiritGuid;
                UIMgr.instance.SendMessage<UIYuanLing, vallerel.SpiritInfo>("AddAnimationDataToQueue", spirit); 
            }
            UIMgr.instance.SendMessage<UIYuanLing>("StartJLAnimation"); 
        }

        /// <summary>
        /// Same flow as OnekeyJiangLingOver_1, for the bag-full variant of the one-key response.
        /// </summary>
        public void OnekeyJiangLingOver_2(CNetRecvMsg msg)
        {
            S2C_OneKey_ArriveSririt_Full_Respond proto = msg.DeSerializeProtocol<S2C_OneKey_ArriveSririt_Full_Respond>();

            List<vallerel.SpiritInfo> list = proto.spiritlist;
            foreach (vallerel.SpiritInfo spirit in list)
            {
                uint temp = spirit.MessagerType;
                ulong temp1 = spirit.SpiritGuid;
                UIMgr.instance.SendMessage<UIYuanLing, vallerel.SpiritInfo>("AddAnimationDataToQueue", spirit);
            }
            UIMgr.instance.SendMessage<UIYuanLing>("StartJLAnimation"); 
        }

        public void OnekeySell(CNetRecvMsg msg)
        {
        }

        public void OnekeyPick(CNetRecvMsg msg)
        {
        }

        public void EquipmentSpirit(CNetRecvMsg msg)
        {
        }

        private void OnGoToDungeonResult(CNetRecvMsg kMessage)
        {
            S2C_GoToDungeonResult proto = kMessage.DeSerializeProtocol<S2C_GoToDungeonResult>();

            if (proto.go_to_dungeon_resul_type == vallerel.S2C_GoToDungeonResult.Type.GTDR_CD_TIME)
            {
            }
        }

        /// <summary>
        /// Teleport and move payloads are handed whole to the current world, so p_kWorld must
        /// already exist when these arrive.
        /// </summary>
        private void HandleTeleportToSceneMessage(CNetRecvMsg kMessage)
        {
            vallerel.S2C_TeleportToScene proto = kMessage.DeSerializeProtocol<S2C_TeleportToScene>();
            GameClient.Instance.p_kWorld.TeleportToScene(proto);
        }


        private void HandleMoveToSceneMessage(CNetRecvMsg kMessage)
        {
            S2C_MoveToScene proto = kMessage.DeSerializeProtocol<S2C_MoveToScene>();
            GameClient.Instance.p_kWorld.MoveToScene(proto);
        }


        /// <summary>
        /// Handles the server naming the world the client should build. The resource thread
        /// priority is raised to High first, then the world is generated, and only after
        /// GenerateWorld returns is the self player's ID set from the message.
        /// </summary>
        private void HandleGameWorldValueMessage(CNetRecvMsg kCNetRecvMsg)
        {
            ResMgr.threadPriority = ThreadPriority.High;

            S2C_GameWorldValue proto = kCNetRecvMsg.DeSerializeProtocol<S2C_GameWorldValue>();
            uint uWorldID = proto.world_id;
            // UIAnnouncement.Debut is queued on the delayed scene-ready event under three
            // conditions: no world exists yet (p_kWorld is null), the target is not the novice
            // dungeon, and the novice guide is not active. If p_kWorld is already set, or the
            // world ID is NOVICE_DUNGEON_ID, nothing is subscribed.
            if (GameClient.Instance.p_kWorld == null && uWorldID != GlobalVars.NOVICE_DUNGEON_ID && !Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide)
            {
                EventCenter.Instance.m_dDelaySceneReadyEvent += UIAnnouncement.Debut;
            }
            GameClient.Instance.GenerateWorld(uWorldID);

            GameClient.Instance.SelfPlayer.p_uID = proto.self_player_id;
        }

        /// <summary>
        /// Unknown entity IDs are logged and ignored. The lookup comes before the dungeon check, so
        /// an unknown ID is logged even when it would have been a monster.
        /// </summary>
        private void HandleDestroyEntity(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_DestroyEntity proto = kCNetRecvMsg.DeSerializeProtocol<S2C_DestroyEntity>();
            uint uEntityID = proto.entity_id;

            Entity kEntity = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(uEntityID);
            if (kEntity == null)
            {
                Debug.Log(string.Format("实体{0:D},销毁异常", uEntityID));

                return;
            }

            // Inside a DUNGEON world, monsters are left in place by this message. Every other
            // entity, and any entity outside a dungeon, goes on to DestroyEntity.
            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON && kEntity is Monster)
                return;

            GameClient.Instance.p_kWorld.DestroyEntity(uEntityID);
        }

        private void HandleDungeonOver(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_DungeonOver proto = kCNetRecvMsg.DeSerializeProtocol<S2C_DungeonOver>();
        }

        /// <summary>
        /// The scene ID is cast to int for the world's clear call.
        /// </summary>
        private void HandleClearNPEInScene(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_ClearNPEInScene proto = kCNetRecvMsg.DeSerializeProtocol<S2C_ClearNPEInScene>();
            GameClient.Instance.p_kWorld.OnClearNPEInScene((int)proto.scene_id);
        }

        /// <summary>
        /// Only the success flag of the quality promotion reaches the magic ghost manager.
        /// </summary>
        private void HandleMGPromoteQuality(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_Promote_Magic_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_Promote_Magic_Respond>();

            GameClient.Instance.SelfPlayer.IMagicGhostMgr.HandleMGPromoteQuality( proto.bSuccess );
        }

        private void HandleLifeStateNotice(CNetRecvMsg kCNetRecvMsg)//处理生命状态通知
        {
            S2C_LifeStateNotice proto = kCNetRecvMsg.DeSerializeProtocol<S2C_LifeStateNotice>();
            uint uEntityID = proto.entity_id;
            bool bAlive = proto.alive;

            // The world's life state is updated before the event is posted, and the entity ID is
            // the event's argument. Alive posts PlayerResurgence; dead posts PlayerDied.
            GameClient.Instance.p_kWorld.SetEntityLifeState(uEntityID, bAlive);

            if (bAlive == true)
            {
                Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.PlayerResurgence, uEntityID);
            }
            else
            {
                Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.PlayerDied, uEntityID);                                                            
            }                
        }

        /// <summary>
        /// Only sets the current world's server-ready flag.
        /// </summary>
        private void HandleServerSceneReady(CNetRecvMsg kCNetRecvMsg)
        {
            GameClient.Instance.p_kWorld.p_bServerSceneReady = true;
        }

        /// <summary>
        /// Passes the entity ID, then the current HP, then the HP before the change, in that order.
        /// </summary>
        private void HandleHPChange( CNetRecvMsg kCNetRecvMsg )
        {
            S2C_HPChange proto = kCNetRecvMsg.DeSerializeProtocol<S2C_HPChange>();
            GameClient.Instance.p_kWorld.OnEntityHPChange( proto.entity_id , proto.current_hp , proto.before_hp );
        }

        /// <summary>
        /// Loss notices are ignored once the world's state is DUNGEON_OVER, and this check runs
        /// before decoding. Otherwise the server's reason goes to GameClient.LoseDungeon.
        /// </summary>
        private void HandleLoseDungeon( CNetRecvMsg kCNetRecvMsg )
        {
            if (GameClient.Instance.p_kWorld.p_eGameStateType == GameStateType.DUNGEON_OVER)
            {
                return;
            }
            S2C_LoseDungeon proto = kCNetRecvMsg.DeSerializeProtocol<S2C_LoseDungeon>();
            GameClient.Instance.LoseDungeon(proto.reason);
        }

        /// <summary>
        /// Spawns an entity announced by the server. The MemoryArchive is built from the message
        /// bytes up front and captured by the ready callback, which the world calls with the
        /// created entity. That callback places item entities, loads every entity's state from the
        /// archive, enters monsters into the scene, and posts a SpawnEntity event.
        /// </summary>
        private void HandleSpawnEntityNotice( CNetRecvMsg kCNetRecvMsg )
        {
            S2C_SpawnEnity_Notice proto = kCNetRecvMsg.DeSerializeProtocol<S2C_SpawnEnity_Notice>();
            uint uEntityID = proto.uEntityId;
            string sEntityName = proto.sEntityName;
            string sEntityType = proto.sEntityType;
            MemoryArchive kMemoryArchive = new MemoryArchive( proto.sEntityData );

            ItemEntity pZwItemEntity = null;
            Monster pMonsterEntity = null;
            GameClient.Instance.p_kWorld.GenerateServerEntity( sEntityName, sEntityType, uEntityID, EntityReadyEventHandler: delegate(Entity kEntity)
            {
                #region 含有掉落物单独逻辑
                // Item entities are placed at the self player's current position, and this
                // placement is set before Deserialize runs.
                pZwItemEntity = kEntity as ItemEntity;
                if (pZwItemEntity != null)
                {
                    pZwItemEntity.p_kEntityObject.p_kPlace = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kPlace;
                }
                #endregion

                // Every generated entity, item or not, reads its state from the archive, and the
                // archive is read only here.
                kEntity.Deserialize(kMemoryArchive);

                pMonsterEntity = kEntity as Monster;
                if (pMonsterEntity != null)
                {
                    //此处是为了处理服务器时序带来的问题，正常不应出现
                    pMonsterEntity.OnEnterScene();
                }

                //发射怪物出生事件
                LogicEvent kLE = new LogicEvent();
                // The event is posted after Deserialize and OnEnterScene, so listeners receive the
                // entity with its state already loaded. The entity itself is the event argument.
                kLE.Type = LogicEventType.SpawnEntity;
                kLE.PushArg(kEntity);
                Singleton<LogicEventSystem>.Instance.PostLogicEvent(kLE);
            });
        }



        //同步其他玩家信息
        private void OnSyncOtherPlayer(CNetRecvMsg kCNetRecvMsg)
        { 
            // Acted on only in TOWN_NETGAME worlds. For each listed player, the world's players
            // are rescanned: leaving ones are cleaned up, the rest are counted against the cap,
            // and a name clash skips the entry. Otherwise creation is requested, with a pre-ready
            // callback that fills in the player's data and a ready callback that shows or discards
            // it.
            if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.TOWN_NETGAME)
            {
                S2C_SyncOtherPlayer proto = kCNetRecvMsg.DeSerializeProtocol<S2C_SyncOtherPlayer>();
                
                // With nothing to create, no ready callback would ever end the progress scene, so
                // it is ended here.
                if(proto.PlayerOtherInfoList == null || proto.PlayerOtherInfoList.Count <= 0)
                {
                    ProgressScene.INSTANCE.End();
                    return;
                }
                
                foreach (PlayerOtherInfo kPlayerOtherInfo in proto.PlayerOtherInfoList)
                {
                    Vector3 playerPlace;
                    bool bCreatingThisPlayerImmediately = false;
                    // The player list is queried again for every entry, so the count reflects the
                    // players present at that point.
                    List<Player> playerList = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntityExact<Player>();
                    int nPlayerCount = 0;
                    foreach (Player player in playerList)
                    { 
                        // Leaving players other than self are queued for destruction on the next
                        // frame. They are also left out of nPlayerCount below.
                        if (player.m_bLeaving)
                        {
                            if (player != GameClient.Instance.SelfPlayer)
                            {
                                GameClient.Instance.p_kWorld.DestroyEntityNextFrame(player.p_uID);
                            }
                        }

                        // A name match with any existing player, the self player included, counts
                        // as the player already existing. The entry is logged as an error and
                        // skipped instead of being created twice.
                        DynamicAttribute kAttribute = player.Data.GetAttribute("name");
                        string name = kAttribute.AttributeValue.AsString();
                        if (name == kPlayerOtherInfo.sRoleName )
                        {
                            bCreatingThisPlayerImmediately = true;
                            Debug.LogError(string.Format("角色{0}同步异常,ID为{1},{2}", name, kPlayerOtherInfo.uEntityID, player.p_uID));
                        }

                        if(player.m_bLeaving == false && player != GameClient.Instance.SelfPlayer)
                            ++nPlayerCount;
                    }

                    // Example with the cap at 4: if four non-leaving other players exist, the loop
                    // breaks and the remaining entries in this message are not processed. With
                    // three, creation continues.
                    if (nPlayerCount >= MAX_OHTER_PLAYER_SIZE)
                    {
                        Debug.LogError("角色同步过多");
                        break;
                    }

                    if (bCreatingThisPlayerImmediately)
                        continue;

                    // The player type from the message selects the entity template, and that
                    // template's name is what GenerateServerEntity is asked to build.
                    EntityTemplateTable kEntityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                    PlayerType enmPlayerType = (PlayerType)kPlayerOtherInfo.uPlayerType;                    
                    EntityTemplate kEntityTemplate = kEntityTemplateTable.p_kPlayerTemplateTable[enmPlayerType];

                    // The position lies on the ground plane with Y fixed at 0. It is captured by
                    // the ready callback and applied only once the entity is ready.
                    playerPlace = new Vector3(kPlayerOtherInfo.fPosX, 0, kPlayerOtherInfo.fPosZ);
                    // The entry is marked true before generation is requested, so a leave notice
                    // that arrives while the entity is still being built can flip it to false.
                    m_EntityState[kPlayerOtherInfo.uEntityID] = true;

                    // The pre-ready callback copies level, name, VIP level and title level into
                    // the new player's attributes before the ready callback runs.
                    GameClient.Instance.p_kWorld.GenerateServerEntity(kEntityTemplate.m_sName, string.Empty, kPlayerOtherInfo.uEntityID, GenerateGameObjectMode.UNIQUE, EntityPreReadyEventHandler:(Entity kEntity) =>
                    {
                        Player pkPlayer = kEntity as Player;
                        DynamicAttribute kAttribute = pkPlayer.Data.GetAttribute("level");
                        kAttribute.AttributeValue.Value = kPlayerOtherInfo.uLevel;

                        kAttribute = pkPlayer.Data.GetAttribute("name");
                        kAttribute.AttributeValue.Value = kPlayerOtherInfo.sRoleName;

                        kAttribute = pkPlayer.Data.GetAttribute("viplevel");
                        kAttribute.AttributeValue.Value = kPlayerOtherInfo.vip_level;

                        kAttribute = pkPlayer.Data.GetAttribute("titlelv");
                        kAttribute.AttributeValue.Value = kPlayerOtherInfo.uTitleLevel;

                        // godrank is written only when the message specifies it. If the player has
                        // no such attribute, one is created through AttributeFactory and added;
                        // otherwise the existing value is overwritten.
                        if (kPlayerOtherInfo.uGodRankSpecified)
                        {
                            kAttribute = pkPlayer.Data.GetAttribute("godrank");
                            if (kAttribute == null)
                            {
                                DynamicAttribute kAttribute1 = Singleton<AttributeFactory>.Instance.CreateAttribute("godrank");
                                kAttribute1.AttributeValue.Value = kPlayerOtherInfo.uGodRank;
                                pkPlayer.Data.AddAttribute(kAttribute1);
                            }
                            else
                            {
                                kAttribute.AttributeValue.Value = kPlayerOtherInfo.uGodRank;
                            }
                        }

                        // Every worn item's ID is mapped to strength level 1, and a repeated ID
                        // just overwrites the same key.
                        Dictionary<uint, int> dicStyleComponentIDToStrengthLv = new Dictionary<uint, int>();

                        foreach (EquipmentStrengthLv kEquipmentStrengthLv in kPlayerOtherInfo.WearingEuipment)
                        {
                            dicStyleComponentIDToStrengthLv[kEquipmentStrengthLv.ItemID] = 1;
                        }
                        pkPlayer.SetStyleComponentWithLevel(dicStyleComponentIDToStrengthLv);
                        uint uResonStyleItemID = kPlayerOtherInfo.uStoneResonanceLevel;
                        pkPlayer.SetResonStyle(uResonStyleItemID);

                        // Fresh demon state and auto-demon helper objects are created for this
                        // player. A zero item ID is passed to both as uint.MaxValue; any other ID
                        // is passed as is.
                        pkPlayer.IDemonStateMgr = new DemonStateMgr(pkPlayer);
                        pkPlayer.IAutoToDemonHelper = new AutoToDemonHelper(pkPlayer);
                        if (kPlayerOtherInfo.uHuamoItemID == 0)
                        {
                            pkPlayer.IDemonStateMgr.SetDemonInfo(uint.MaxValue);
                            pkPlayer.IAutoToDemonHelper.SetDemonInfo(uint.MaxValue);
                        }
                        else
                        {
                            pkPlayer.IDemonStateMgr.SetDemonInfo(kPlayerOtherInfo.uHuamoItemID);
                            pkPlayer.IAutoToDemonHelper.SetDemonInfo(kPlayerOtherInfo.uHuamoItemID);
                        }

                    }, EntityReadyEventHandler: (Entity kEntity) =>
                    {
                        // The object starts hidden. If the pending flag is still true, the entity
                        // is shown, moved to the synced position and entered into the scene. If a
                        // leave notice cleared the flag or the key is gone, it is destroyed next
                        // frame. The key is removed in either case.
                        kEntity.p_kEntityObject.GetGameObject().SetActive(false);

                        if(m_EntityState.ContainsKey(kEntity.p_uID) && m_EntityState[kEntity.p_uID])
                        {
                            kEntity.p_kEntityObject.GetGameObject().SetActive(true);
                            kEntity.p_kEntityObject.p_kPlace = playerPlace;
                            Player pkPlayer = kEntity as Player;
                            pkPlayer.OnEnterScene();
                        }
                        else
                        {
                            GameClient.Instance.p_kWorld.DestroyEntityNextFrame(kEntity.p_uID);
                        }

                        m_EntityState.Remove(kEntity.p_uID);

                        // Example: a message with two players adds two keys, and the progress
                        // scene ends only after the second ready callback removes the last key.
                        if (m_EntityState.Count == 0)
                        {
                            ProgressScene.INSTANCE.End();
                        }
                    });
                }
            }
        }

        //同步其他玩家位置
        private void OnSyncOtherPlayerPlace(CNetRecvMsg kCNetRecvMsg)
        {
            // Moves an existing other player toward the synced X/Z position with Y at 0, in
            // TOWN_NETGAME worlds only. Positions for players still being generated are dropped,
            // not queued. A missing or non-player entity is logged as an error.
            if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.TOWN_NETGAME)
            {
                S2C_SyncOtherPlayerPlace proto = kCNetRecvMsg.DeSerializeProtocol<S2C_SyncOtherPlayerPlace>();
                uint uPlayerID = proto.player_id;

                //如果该玩家还没同步，则退出
                if(GameClient.Instance.p_kWorld.BeEntityGenerating(uPlayerID))
                {
                    return;
                }
                
                Entity ent = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(uPlayerID);
                if( ent == null)
                {               
                    Debug.LogError( "玩家获取异常" );
                    return;
                }

                Player player = ent as Player;
                if( player == null)
                {
                    Debug.LogError("玩家获取异常");
                    return;
                }

                Vector3 kPlace = new Vector3(proto.x, 0, proto.z);

                player.p_kPerformerController.MoveToPlace(kPlace);
            }
        }        

        //其他玩家离开场景
        private void OnOtherPlayerLeaveScene(CNetRecvMsg kCNetRecvMsg)
        {

            // Acted on only in TOWN_NETGAME worlds. A creation that is still pending is flagged
            // false, so its ready callback destroys the entity instead of showing it. An existing
            // player is flagged m_bLeaving and destroyed next frame.
            if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.TOWN_NETGAME)
            {
                S2C_OtherPlayerLeaveScene proto = kCNetRecvMsg.DeSerializeProtocol<S2C_OtherPlayerLeaveScene>();
                uint uPlayerID = proto.player_id;
                // The flag changes only if the key exists; removing the pending entry is left to
                // the ready callback.
                if (m_EntityState.ContainsKey(uPlayerID))
                {
                    m_EntityState[uPlayerID] = false;
                }

                Entity ent = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(uPlayerID);
                if (ent == null)
                {
                    Debug.Log("玩家获取异常");
                    return;
                }

                Player player = ent as Player;
                if (player == null)
                {
                    Debug.Log("玩家获取异常");
                    return;
                }

                // m_bLeaving is set before the destroy is queued, so a player sync handled in the
                // meantime leaves this player out of the cap and queues its destroy again.
                player.m_bLeaving = true;
                GameClient.Instance.p_kWorld.DestroyEntityNextFrame(uPlayerID);
            }
        }


		/// <summary>
		/// Applies a partial update to the self player's immortal tree manager. Each field is
		/// copied only if the message marks it as specified, so omitted fields keep their current
		/// values.
		/// </summary>
		private void OnSyncImmortalTreeData(CNetRecvMsg msg)
		{
			S2C_SyncImmortalTreeData proto = msg.DeSerializeProtocol<S2C_SyncImmortalTreeData>();

			ImmortalTreeMgr kImmortalTreeMgr = GameClient.Instance.SelfPlayer.ITreeMgr;
			if(proto.ImmortalTreeLockSpecified)
			{
				kImmortalTreeMgr.LockOn = proto.ImmortalTreeLock;
			}
			if(proto.ImmortalTreeMoneySpecified)
			{
				kImmortalTreeMgr.Money = proto.ImmortalTreeMoney;
			}
			if(proto.ImmortalTreeLastTimeSpecified)
			{
				kImmortalTreeMgr.LastCollectTime = proto.ImmortalTreeLastTime;
			}
			if(proto.ImmortalTreeProtectTimeSpecified)
			{
				kImmortalTreeMgr.ProtectTime = proto.ImmortalTreeProtectTime;
			}
			// Unlike the other fields, battle records are gated by the record boolean rather than
			// a Specified flag. When it is set, the whole record list is handed over.
			if(proto.record)
			{
				kImmortalTreeMgr.SetBattleRecordsFromServer(proto.ImmortalTreeRecordList);
			}
			if (proto.ImmortalTreeFreeCountSpecified)// 免费掠夺次数
			{
				kImmortalTreeMgr.FreePlunderCount = proto.ImmortalTreeFreeCount;
			}
			if (proto.ImmortalTreeBuyCountSpecified)// 购买掠夺次数 
			{
				kImmortalTreeMgr.BuyPlunderCount = proto.ImmortalTreeBuyCount;
			}
		}

		private void OnImmortalTreeUnlock(CNetRecvMsg msg)
		{

		}

		/// <summary>
		/// Failed collect responses are decoded and ignored; only a success reaches the tree
		/// manager.
		/// </summary>
		private void OnImmortalTreeCollectMoneyResult(CNetRecvMsg msg)
		{
			S2C_GetImmortalTreeMoney proto = msg.DeSerializeProtocol<S2C_GetImmortalTreeMoney>();
			if(proto.success)
			{
				GameClient.Instance.SelfPlayer.ITreeMgr.HandleCollectMoneyResult(proto);
			}
		}

		/// <summary>
		/// On success, the collect effect may be shown, money and last-collect time are updated
		/// when specified, and then the panel redraws the tree and its model. A failed upgrade
		/// changes nothing.
		/// </summary>
		private void OnImmortalTreeUpgradeResult(CNetRecvMsg msg)
		{
			S2C_GrowImmortalTree proto = msg.DeSerializeProtocol<S2C_GrowImmortalTree>();
			if(proto.success)
			{
				ImmortalTreeMgr kImmortalTreeMgr = GameClient.Instance.SelfPlayer.ITreeMgr;
				// The profit check runs on the state held before this response's money and time
				// fields are applied.
				if(kImmortalTreeMgr.GetCurrentProfit() > 0)
				{
					UIMgr.instance.SendMessage<UIImmortalTree>("ShowCollectMoneyEffect");
				}
				if(proto.ImmortalTreeMoneySpecified)
				{
					kImmortalTreeMgr.Money = proto.ImmortalTreeMoney;
				}
				if(proto.ImmortalTreeLastTimeSpecified)
				{
					kImmortalTreeMgr.LastCollectTime = proto.ImmortalTreeLastTime;
				}

				UIMgr.instance.SendMessage<UIImmortalTree>("SetMyTree");
				UIMgr.instance.SendMessage<UIImmortalTree>("UpgradeTreeModel");
			}
		}

		/// <summary>
		/// Opponent refresh, plunder, revenge and opponent data responses all go decoded to the
		/// tree manager.
		/// </summary>
		private void OnImmortalTreeFindOpponentResult(CNetRecvMsg msg)
		{
			S2C_RefreshImmortalTreeOpponent proto = msg.DeSerializeProtocol<S2C_RefreshImmortalTreeOpponent>();

			GameClient.Instance.SelfPlayer.ITreeMgr.SetOppoent(proto);
		}

		private void OnImmortalTreePlunderResult(CNetRecvMsg msg)
		{

			S2C_ImmortalTreePlunderResult proto = msg.DeSerializeProtocol<S2C_ImmortalTreePlunderResult>();

			GameClient.Instance.SelfPlayer.ITreeMgr.HandleChallengeResult(proto);
		}
		private void OnImmortalTreeRevenge(CNetRecvMsg msg)
		{
			S2C_ImmortalTreeAvenge proto = msg.DeSerializeProtocol<S2C_ImmortalTreeAvenge>();

			GameClient.Instance.SelfPlayer.ITreeMgr.HandleRevengeResult(proto);
		}

		private void OnImmortalTreeOpponentData(CNetRecvMsg msg)
		{
			S2C_GoldIslandOpponentData proto = msg.DeSerializeProtocol<S2C_GoldIslandOpponentData>();

			GameClient.Instance.SelfPlayer.ITreeMgr.SpawnOpponentPlayer(proto);
		}

		/// <summary>
		/// RankingTitle receives every ranking response as the raw message. The ranking panel is
		/// updated only when uRequesterID is 1 and UIPaiHangBang is open. In that case the return
		/// code, ranking ID, count and role list are bundled into a RankingMsgData.
		/// </summary>
		private void OnGainRankingResult(CNetRecvMsg msg)
		{
			S2C_Refresh_RankingList_Respond proto = msg.DeSerializeProtocol<S2C_Refresh_RankingList_Respond>();

            RankingTitle.instance.GetRankingInfoResult(msg);

            if (proto.uRequesterID == 1)
            {
                if(UIMgr.instance.IsOpen<UIPaiHangBang>())
                {
                    RankingMsgData data = new RankingMsgData(proto.uRetCode, proto.uRankingID, proto.uNumber, proto.RankingRoles);
                    UIMgr.instance.SendMessage<UIPaiHangBang, RankingMsgData>("ShowRankingMessage", data);
                }
            }
		}

		/// <summary>
		/// The world handles the terminated enemy by its entity ID.
		/// </summary>
		private void OnTerminateEnemy(CNetRecvMsg msg)
		{
			S2C_TerminateEnemy proto = msg.DeSerializeProtocol<S2C_TerminateEnemy>();

			GameClient.Instance.p_kWorld.OnTerminateEnemy(proto.entity_id);
		}

		/// <summary>
		/// God practice and breed responses pass the raw message to the god manager.
		/// </summary>
		private void OnPracticeGodResult(CNetRecvMsg msg)
		{
            GameClient.Instance.SelfPlayer.IGodMgr.OnPracticeResult( msg );
		}

        private void OnBreedGodResult(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.IGodMgr.OnBreedResult(msg);
        }

		/// <summary>
		/// Friend responses pass the raw message to PlayerFriendMgr unchanged.
		/// </summary>
		private void OnAddFriendResult(CNetRecvMsg msg)
		{
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.OnAddFriendResult(msg);
		}

		private void OnDeleteFriendResult(CNetRecvMsg msg)
		{
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.OnDeleteFriendResult(msg);
		}

		private void OnFriendDetailInfoResult(CNetRecvMsg msg)
		{
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.OnFriendDetailInfoResult(msg);
		}

		private void OnFriendListResult(CNetRecvMsg msg)
		{
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.OnFriendListResult(msg);
		}

		private void OnNearPlayerListResult(CNetRecvMsg msg)
		{
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.OnNearPlayerListResult(msg);
		}

        /// <summary>
        /// Both branches send the same bResult to UIXinFa's UpdateImageState, so success and
        /// failure take the same path.
        /// </summary>
        private void OnMentalPracticeResult(CNetRecvMsg msg)
        {
            S2C_MentalPractice_Respond proto = msg.DeSerializeProtocol<S2C_MentalPractice_Respond>();

            if (proto.bResult)
            {
                UIMgr.instance.SendMessage<UIXinFa, bool>("UpdateImageState", proto.bResult);
                
            }else
            {
                UIMgr.instance.SendMessage<UIXinFa, bool>("UpdateImageState", proto.bResult);
            }
        }

		private void OnExchangeResult(CNetRecvMsg msg)
		{
			GameClient.Instance.SelfPlayer.PlayerKitBagMgr.OnExchangeResult(msg);
		}

        /// <summary>
        /// Guild handlers return early, without decoding, when there is no self player or no guild
        /// manager, so a guild message arriving before either exists is dropped. Return codes are
        /// converted from the wire value through int to GuildRetCode.
        /// </summary>
        private void OnCreateGuildRespond(CNetRecvMsg msg)
        {
            if(GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Create_Respond proto = msg.DeSerializeProtocol<S2C_Group_Create_Respond>();

            // The group GUID is cast to uint before being passed on.
            GameClient.Instance.SelfPlayer.IGuildMgr.OnCreateGuildRespond((GuildRetCode)(int)proto.uRetCode, proto.sGroupName, (uint)proto.uGuid);
        }

        private void OnGuildMemberOptRetNotice(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_GroupMember_OptResult_Notice proto = msg.DeSerializeProtocol<S2C_GroupMember_OptResult_Notice>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnGuildMemberOptRetNotice(proto.sNotice);
        }

        private void OnGuildOptRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Opt_Respond proto = msg.DeSerializeProtocol<S2C_Group_Opt_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnGuildOptRet(proto.uTYPE, (GuildRetCode)(int)proto.uRetCode);
        }

        private void OnGuildBroadcastNotice(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Broadcast_Notice proto = msg.DeSerializeProtocol<S2C_Group_Broadcast_Notice>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnGuildBroadcastNotice(proto.sNotice);
        }

        private void OnQueryGuildListRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Query_List_Respond proto = msg.DeSerializeProtocol<S2C_Group_Query_List_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnQueryGuildListRet((GuildRetCode)proto.uRetCode, proto.uPageCount, proto.groupList);
        }

        private void OnQueryGuildInfoRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Query_Info_Respond proto = msg.DeSerializeProtocol<S2C_Group_Query_Info_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnQueryGuildInfoRet((GuildRetCode)(int)proto.uRetCode, proto.groupInfo, proto.uCurHonor, proto.tGroupBossCDTime, proto.memberList);
        }

        private void OnQueryApplyListRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Query_Apply_List_Respond proto = msg.DeSerializeProtocol<S2C_Group_Query_Apply_List_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnQueryApplyListRet((GuildRetCode)(int)proto.uRetCode, proto.memberList);
        }

        private void OnQueryMemberListRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Query_Member_List_Respond proto = msg.DeSerializeProtocol<S2C_Group_Query_Member_List_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnQueryMemberListRet((GuildRetCode)(int)proto.uRetCode, proto.memberList);
        }

        private void OnGuildPrayRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Pray_Respond proto = msg.DeSerializeProtocol<S2C_Group_Pray_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnGuildPrayRet((GuildRetCode)(int)proto.uRetCode);
        }

        private void OnSearchGuildRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Search_Respond proto = msg.DeSerializeProtocol<S2C_Group_Search_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnSearchGuildRet((GuildRetCode)(int)proto.uRetCode, proto.groupInfo);
        }

        private void OnPrayListRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Group_Pray_List_Respond proto = msg.DeSerializeProtocol<S2C_Group_Pray_List_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnPrayListRet((GuildRetCode)(int)proto.uRetCode, proto.prayList);
        }

        private void OnApplyedGuildListRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Get_Apply_Group_List_Respond proto = msg.DeSerializeProtocol<S2C_Get_Apply_Group_List_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnApplyedGuildListRet((GuildRetCode)(int)proto.uRetCode, proto.memberList);
        }

        private void OnGuildMGSkillUpgradeRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if(GameClient.Instance.SelfPlayer.IGuildMgr == null)
            {
                return;
            }
            S2C_Upgrade_GroupMagic_Skill_Respond proto = msg.DeSerializeProtocol<S2C_Upgrade_GroupMagic_Skill_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnGuildMGSkillUpgradeRet(proto.bResult);
        }

        /// <summary>
        /// These group boss handlers call IGuildMgr directly, so they expect both the self player
        /// and its guild manager to exist.
        /// </summary>
        private void OnClearGroupBossCDRespond(CNetRecvMsg msg)
        {
            GameClient.Instance.SelfPlayer.IGuildMgr.OnClearGroupBossCDRespond();
        }

        private void OnFnishGroupBossDungeonRespond(CNetRecvMsg msg)
        {
            S2C_Finish_GroupBoss_Dungeon_Respond proto = msg.DeSerializeProtocol<S2C_Finish_GroupBoss_Dungeon_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnFnishGroupBossDungeonRespond(proto.uHonor, proto.uRank);
        }

        /// <summary>
        /// Normalizes the harm report before handing it on. A null boss name becomes empty, and a
        /// rank or harm of 0 becomes uint.MaxValue. Example: uMyRank 0 gives myRank uint.MaxValue,
        /// while uMyRank 3 stays 3. The harm list is passed as received.
        /// </summary>
        private void OnGroupBossHarmInfoRespond(CNetRecvMsg msg)
        {
            S2C_GroupBoss_HarmInfo_Respond proto = msg.DeSerializeProtocol<S2C_GroupBoss_HarmInfo_Respond>();

            string killBossName = string.Empty;
            uint myRank = uint.MaxValue;
            uint myHarm = uint.MaxValue;
            List<GroupBossHarmInfo> harmList = new List<GroupBossHarmInfo>();

            if(proto.uKillBossName != null)
            {
                killBossName = proto.uKillBossName;
            }
            if(proto.uMyRank != 0)
            {
                myRank = proto.uMyRank;
            }
            if(proto.uMyHarm != 0)
            {
                myHarm = proto.uMyHarm;
            }
            harmList = proto.kHarmList;

            GameClient.Instance.SelfPlayer.IGuildMgr.OnGroupBossHarmInfoRespond(killBossName, myRank, myHarm, harmList);
        }

        /// <summary>
        /// Forwards only the boss's remaining HP from the enter response.
        /// </summary>
        private void OnEnterGroupBossDungeonRespond(CNetRecvMsg msg)
        {
            S2C_Enter_GroupBoss_Dungeon_Respond proto = msg.DeSerializeProtocol<S2C_Enter_GroupBoss_Dungeon_Respond>();

            GameClient.Instance.SelfPlayer.IGuildMgr.OnEnterGroupBossDungeonRespond( proto.uRemainHp );
        }

        private void OnGetGroupBossRemainHp(CNetRecvMsg msg)
        {
            S2C_Enter_GroupBoss_Dungeon_Respond proto = msg.DeSerializeProtocol<S2C_Enter_GroupBoss_Dungeon_Respond>();
            
            GameClient.Instance.SelfPlayer.IGuildMgr.OnGetGroupBossRemainHp(proto.uRemainHp);
        }

        /// <summary>
        /// Dropped when the self player or its daily reward manager is missing. Otherwise the whole
        /// decoded message goes to OnQueryRewardDataRet.
        /// </summary>
        private void OnQueryRewardDataRet(CNetRecvMsg msg)
        {
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            if (GameClient.Instance.SelfPlayer.IDailyRewardMgr == null)
            {
                return;
            }
            S2C_RequestRewardUIDataResult proto = msg.DeSerializeProtocol<S2C_RequestRewardUIDataResult>();

            GameClient.Instance.SelfPlayer.IDailyRewardMgr.OnQueryRewardDataRet(proto);
        }

        /// <summary>
        /// The full-star result code is forwarded as a uint to the dungeon panel's
        /// ShowSuccessMessage.
        /// </summary>
        private void OnFullStartResult(CNetRecvMsg msg)
        {
            S2C_Receive_FullStar_Respond proto = msg.DeSerializeProtocol<S2C_Receive_FullStar_Respond>();

            UIMgr.instance.SendMessage<UISelectDungeonPanel , uint>("ShowSuccessMessage", proto.uResult);
        }

        /// <summary>
        /// Server time is stored in BtDateTime first. Only then, if HomeKeyMgr has a world refresh
        /// pending, is the refresh scheduled through DelayRefreshWorld.
        /// </summary>
        private void OnSyncSrDataTime(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_SyncSrDataTime proto = kCNetRecvMsg.DeSerializeProtocol<S2C_SyncSrDataTime>();
            long lSrDataTime = proto.lSrDataTime;
            BtDateTime.SetSyncDateTime(lSrDataTime);
            if (Singleton<HomeKeyMgr>.Instance.IsRefreshWorld)
            {
                Singleton<HomeKeyMgr>.Instance.DelayRefreshWorld(); 
            }
        }

        /// <summary>
        /// Two error codes keep the player in the current state and only turn off the center
        /// indicator with SetCenterFlower(false). Every other code is treated as success: the role
        /// list is stored in GameInfo before GameClient.OnReturnSelectRole is called.
        /// </summary>
        private void OnReturnSelectRole(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_ReturnSelectRoleStateResult proto = kCNetRecvMsg.DeSerializeProtocol<S2C_ReturnSelectRoleStateResult>();
            if (proto.uRetCode == (uint)ErrorCode.ACC_HAS_DELETING_ROLE_ERROR
                    || proto.uRetCode == (uint)ErrorCode.NOT_INVALID_SERIAL_NUMBER_ERROR)
            {
                UIMgr.instance.SetCenterFlower(false);               
            }
            else
            {
                Singleton<GameInfo>.Instance.RoleList = proto.RoleList;
                GameClient.Instance.OnReturnSelectRole();
            }
        }

        /// <summary>
        /// Activity switches are delegated whole, as the raw message, to ActivityMgr.
        /// </summary>
        private void OnSyncActivitySwitch(CNetRecvMsg kCNetRecvMsg)
        {
            Singleton<ActivityMgr>.Instance.OnSyncActivitySwitch(kCNetRecvMsg);
            return;
        }

		/// <summary>
		/// Flattens the reward list into one object array of ItemID, Count pairs for
		/// UIFinishDungeon's SecretSpaceResult. Example: rewards (A,5) and (B,1) give four slots
		/// [A,5,B,1]. An empty list yields an empty array.
		/// </summary>
		private void S2C_SecretSpace_Clearance_Respond(CNetRecvMsg kCNetRecvMsg)
		{
			S2C_SecretSpace_Clearance_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_SecretSpace_Clearance_Respond>();
			object[] args = new object[proto.SecretSpaceRewardList.Count * 2];
			int nArgIndex = 0;
			foreach(SecretSpaceRewardInfo rw in proto.SecretSpaceRewardList)
			{
				args[nArgIndex] = rw.ItemID;
				++nArgIndex;
				args[nArgIndex] = rw.Count;
				++nArgIndex;
			}
			UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("SecretSpaceResult", args);	
		}

        /// <summary>
        /// Uses the same ItemID, Count pair layout for escort rewards, sent to EscortResult.
        /// </summary>
        private void OnS2C_Yabiao_Clearance_Respond(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_Yabiao_Clearance_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_Yabiao_Clearance_Respond>();
			object[] args = new object[proto.YabiaoRewardList.Count * 2];
			int nArgIndex = 0;
			foreach(YabiaoRewardInfo rw in proto.YabiaoRewardList)
			{
				args[nArgIndex] = rw.ItemID;
				++nArgIndex;
				args[nArgIndex] = rw.Count;
				++nArgIndex;
			}
            UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("EscortResult", args);
        }

		/// <summary>
		/// Uses triples instead of pairs: ItemID, Count, RewardType, so the array is three times
		/// the list length. Two rewards give six slots.
		/// </summary>
		private void OnGuchen_Clearance_Respond(CNetRecvMsg kCNetRecvMsg)
		{
			S2C_Guchen_Clearance_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_Guchen_Clearance_Respond>();
			object[] args = new object[proto.GuchenRewardList.Count * 3];
			int nArgIndex = 0;
			foreach (GuchenRewardInfo rw in proto.GuchenRewardList)
			{
				args[nArgIndex] = rw.ItemID;
				++nArgIndex;
				args[nArgIndex] = rw.Count;
				++nArgIndex;
			    args[nArgIndex] = rw.RewardType;
			    ++nArgIndex;
			}
			UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("ZombieCounterAttackResult", args);	
		}

        /// <summary>
        /// The four-phase handlers act only while UIFourPhaseTurnCard is open; otherwise the
        /// response is dropped. This one forwards the card's item ID as a uint.
        /// </summary>
        private void OnFourPhaseTurnUpCardRespond(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_FourPhase_TurnUpCard_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_FourPhase_TurnUpCard_Respond>();
            if (UIMgr.instance.IsOpen<UIFourPhaseTurnCard>())
            {
                UIMgr.instance.SendMessage<UIFourPhaseTurnCard, uint>("OnFourPhaseTurnUpCardRespond", proto.CardItemID);
            }
        }

        private void OnFourPhaseExchangeRespond(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_FourPhase_Exchange_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_FourPhase_Exchange_Respond>();
            if (UIMgr.instance.IsOpen<UIFourPhaseTurnCard>())
            {
                List<FourPhaseReward> RewardList = proto.FourPhaseRewardList;
                UIMgr.instance.SendMessage<UIFourPhaseTurnCard, List<FourPhaseReward>>("OnFourPhaseExchangeRespond", RewardList);
            }
        }

        /// <summary>
        /// The sell-all response payload is not decoded; it only signals the panel.
        /// </summary>
        private void OnFourPhaseSellAllRespond(CNetRecvMsg kCNetRecvMsg)
        {
            if (UIMgr.instance.IsOpen<UIFourPhaseTurnCard>())
            {
                UIMgr.instance.SendMessage<UIFourPhaseTurnCard>("AllSellRespond");
            }
        }

        /// <summary>
        /// Nine-sword opponent refresh and opponent data responses go decoded to INineSwordMgr.
        /// </summary>
        private void OnRefreshJiuTianLunJianOpponentResult(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_RefreshJiuTianLunJianOpponent proto = kCNetRecvMsg.DeSerializeProtocol<S2C_RefreshJiuTianLunJianOpponent>();
            GameClient.Instance.SelfPlayer.INineSwordMgr.OnRefreshJiuTianLunJianOpponentResult(proto);
        }

        private void OnJiuTianLunJianOpponentDataResult(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_JiuTianLunJianOpponentData proto = kCNetRecvMsg.DeSerializeProtocol<S2C_JiuTianLunJianOpponentData>();
            GameClient.Instance.SelfPlayer.INineSwordMgr.OnJiuTianLunJianOpponentDataResult(proto);
        }

        /// <summary>
        /// Only logs the test message's id to the debug console.
        /// </summary>
        private void OnNetTest(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_NetTest proto = kCNetRecvMsg.DeSerializeProtocol<S2C_NetTest>();
            DebugConsole.Log(string.Format("网络测试:{0:D}", proto.id));
        }

        /// <summary>
        /// While UISelectDungeonPanel is open, sweep rewards go to MopUpFeedBack as a four-element
        /// array in this order: EXP, money, SP, item list. If the panel is closed, the result is
        /// dropped.
        /// </summary>
        private void OnDungeonSweepRespond(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_DungeonSweep_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_DungeonSweep_Respond>();

            if (UIMgr.instance.IsOpen<UISelectDungeonPanel>())
            {
                UIMgr.instance.SendMessage<UISelectDungeonPanel, object[]>("MopUpFeedBack", new object[] { proto.DungeonEXP, proto.DungeonMoney, proto.DungeonSP, proto.itemlist });
            }
        }

        /// <summary>
        /// Mail handlers pass the raw message to the MailboxMgr singleton.
        /// </summary>
        private void OnGet_Mail_List_Respond(CNetRecvMsg kCNetRecvMsg)
        {
            Singleton<MailboxMgr>.Instance.OnMailListResult(kCNetRecvMsg);
        }

        private void OnDelete_Mail_Request(CNetRecvMsg kCNetRecvMsg)
        {
            Singleton<MailboxMgr>.Instance.OnDeleteMailResult(kCNetRecvMsg);
        }

        private void OnGet_Mail_Attach_Request(CNetRecvMsg kCNetRecvMsg)
        {
            Singleton<MailboxMgr>.Instance.OnReceiveMailResult(kCNetRecvMsg);
        }

        private void OnGet_New_Mail_Notify(CNetRecvMsg kCNetRecvMsg)
        {
            Singleton<MailboxMgr>.Instance.OnNewMailNotify(kCNetRecvMsg);
        }

        /// <summary>
        /// The return code is cast to uint and sent only while UIJiangLi is open; otherwise the
        /// response is dropped.
        /// </summary>
        private void OnUseSerialcodeRespond(CNetRecvMsg kCNetRecvMsg)
        {
            S2C_Use_Serialcode_Respond proto = kCNetRecvMsg.DeSerializeProtocol<S2C_Use_Serialcode_Respond>();
            if (UIMgr.instance.IsOpen<UIJiangLi>())
            {
                //先放在激活码页签
                UIMgr.instance.SendMessage<UIJiangLi, uint>("OnUseSerialcodeRespond", (uint)proto.uRetCode);
            }
        }

    }
}
