/*
 * Client-side manager for a player's god cultivation. It sends breed, practice, anima-injection,
 * success-rate and save-breed requests. It handles practice and breed replies with toasts, sounds
 * and UIGod updates. It also applies the rank-based god effect to the player's scene object. The
 * constructor calls Init, which registers with LogicEventSystem so that OnLogicEvent receives
 * EntityWorld events, and Release unregisters. OnPlayerDataInitialized must be called separately
 * to follow later godrank changes. Both paths look up the rank in the god table and push the
 * result to the PlayerObject.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorteVia_Mobile_NETLIB;

namespace AssemblyCSharp
{
    public class GodMgr : ILogicEventListener
    {
        /// <summary>
        /// The player whose scene object receives the god effect.
        /// </summary>
        Player m_player;
        private GodTable m_godTable = null;

        public GodMgr(Player player)
        {
            m_player = player;
            Init();
        }

        public void Init()
        {
            // Registration lets OnLogicEvent receive events until Release unregisters this
            // listener.
            Singleton<LogicEventSystem>.Instance.RegistEventProcess(this);            
            m_godTable = Singleton<DataTableMgr>.Instance.GetDataTable<GodTable>(DataTableName.GOD_TABLE);
        }

        public void Update()
        {

        }

        public void Release()
        {
            Singleton<LogicEventSystem>.Instance.UnRegistEventProcess(this);
        }

        #region 操作接口
        public void Breed(uint type)
        {
            // Posts YuanShenPeiYu to logic listeners before the request is sent, without waiting
            // for a reply.
            Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.YuanShenPeiYu);
            SendBreedMsg(type);
        }

        public void Practice()
        {
            // Unlike Breed and InjectAnima, practice posts no logic event.
            SendPracticeMsg();
        }

        public void InjectAnima(uint itemid)
        {
            Singleton<LogicEventSystem>.Instance.PostLogicEvent(LogicEventType.YuanShenZhuLing);
            SendInjectAnimaMsg(itemid);
        }
        #endregion

        #region 消息接口
        public void SendInjectAnimaMsg(uint itemid)
        {
            vallerel.C2S_InjectAnima_Request msg = new vallerel.C2S_InjectAnima_Request();
            msg.uItemID = itemid;

            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_InjectAnima_Request>(msg);
        }

        public void SendPracticeMsg()
        {
            vallerel.C2S_PracticeGod_Request msg = new vallerel.C2S_PracticeGod_Request();
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_PracticeGod_Request>(msg);
        }

        public void SendPromoteSuccessRateMsg()
        {
            vallerel.C2S_PromoteSuccessRate_Request msg = new vallerel.C2S_PromoteSuccessRate_Request();
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_PromoteSuccessRate_Request>(msg);
        }

        public void SendBreedMsg(uint type)
        {
            vallerel.C2S_BreedGod_Request msg = new vallerel.C2S_BreedGod_Request();
            msg.uBreedType = type;
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_BreedGod_Request>(msg);
        }

        public void SendSaveBreedResultMsg()
        {
            vallerel.C2S_SaveBreedResult_Request msg = new vallerel.C2S_SaveBreedResult_Request();
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_SaveBreedResult_Request>(msg);
            // The combat power event fires when the save request is sent, ahead of any server
            // reply.
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.HuaMoPeiYu);
        }
        #endregion

        #region 收消息做处理
        public void OnPracticeResult(CNetRecvMsg msg)
        {
            vallerel.S2C_PracticeGod_Respond respond = msg.DeSerializeProtocol<vallerel.S2C_PracticeGod_Respond>();
            // bSuccess only chooses the toast text and the sound.
            if (respond.bSuccess)
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PRACTICE_SUCCESS));
                SoundManager.instance.PlaySoundEffect("YSXL_Success");
            }
            else
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PRACTICE_FAIL));
                SoundManager.instance.PlaySoundEffect("YSXL_Fail");
            }
        }

        public  void OnBreedResult(CNetRecvMsg msg)
        {
            vallerel.S2C_BreedGod_Respond respond = msg.DeSerializeProtocol<vallerel.S2C_BreedGod_Respond>();

            int peerless = respond.DeltaPeerless;
            int strength = respond.DeltaStrength;
            int intellect = respond.DeltaIntellect;

            // Deltas are packed as strength, peerless, intellect at indexes 0, 1, 2 for
            // SetYuanShenShuXingAddInfo, an order that differs from the field reads above.
            int[] addInfo = new int[3];
            addInfo[0] = strength;
            addInfo[1] = peerless;
            addInfo[2] = intellect;

            UIMgr.instance.SendMessage<UIGod, int[]>("SetYuanShenShuXingAddInfo", addInfo);
        }
        #endregion

        #region 外观
        public void OnLogicEvent(LogicEvent logicEvent)
        {
            // Only EntityWorld is handled; other event types do nothing.
            switch (logicEvent.Type)
            {
                case LogicEventType.EntityWorld:
                    {
                        OnEntityWorld();
                        break;
                    }
            }
        }

        void OnEntityWorld()
        {
            // Without a godrank attribute nothing is applied. Otherwise the rank's table row goes
            // to the scene object, if that object is a PlayerObject.
            DynamicAttribute kGodRankAttr = m_player.Data.GetAttribute("godrank");
            if (kGodRankAttr != null)
            {
                uint uRank = kGodRankAttr.AttributeValue.AsUInt();
                GodRankInfo kGodRankInfo = m_godTable.GetGodRankInfo(uRank);

                PlayerObject playerGameObj = m_player.p_kEntityObject as PlayerObject;
                if (playerGameObj != null)
                {
                    playerGameObj.SetGodForEffect(kGodRankInfo);
					// The effect is turned toward the scene camera each time it is applied.
					playerGameObj.SetLookAtCamera (CameraMgr.instance.SceneCamera);
                }
            }
        }

        public void OnPlayerDataInitialized()
        {
            // Subscribes to the self player's attribute changes, while AttributeChanged applies
            // the effect to m_player.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
        }

        void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Reacts only to godrank, repeating OnEntityWorld's steps with the new value so the
            // effect follows rank changes during a scene.
            switch (attribute.GetAttributeName())
            {
                case "godrank":
                    uint rank = attribute.AttributeValue.AsUInt();
                    GodRankInfo kGodRankInfo = m_godTable.GetGodRankInfo(rank);
					
                    PlayerObject playerGameObj = m_player.p_kEntityObject as PlayerObject;
                    if (playerGameObj != null)
                    {
                        playerGameObj.SetGodForEffect(kGodRankInfo);
						playerGameObj.SetLookAtCamera (CameraMgr.instance.SceneCamera);
                    }
                    break;
            }
        }
        #endregion

        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {

        }
    }
}
