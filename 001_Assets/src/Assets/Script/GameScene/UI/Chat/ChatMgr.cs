/*
 * Keeps a network connection to the chat server. ConnectChat opens it and starts a coroutine that
 * pumps it each frame; a connected state triggers the login message, and server notifies flow
 * through OnChatNotify into AddText. AddText stores each line in its channel's capped history and
 * hands it to the chat panel if the panel is open; otherwise it raises the channel's unread flag.
 * These flags drive the dot on each channel toggle and the LiaoTian red point. InitPlayerInfo must
 * run once the self player exists, because it reads the player's class and resets per-character
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using TorteVia_Mobile_NETLIB;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// 聊天管理：连接聊天服务器（地址由选择频道时的回应给出），收发各频道（世界、仙盟、私聊、同屏）的聊天，
    /// 保存每个频道的消息供聊天界面显示，频道有新消息时闪烁（红点）。
    /// 一条消息的内容：发送者\r接收者\r内容\r发送者职业
    /// </summary>
    public class ChatMgr : Singleton<ChatMgr>
    {
        /// <summary>
        /// Per-channel history limit, enforced by AddText.
        /// </summary>
        private const int MAX_MESSAGE_COUNT = 100;     //每个频道保存的消息数

        /// <summary>
        /// 频道
        /// </summary>
        public class ChannelInfo
        {
            /// <summary>
            /// 一条消息
            /// </summary>
            public class MsgContent
            {
                public string Words;
                public bool IsSelfPlayerMsg;
            }

            public string ChannelName;
            public string TextColor;
            public UIToggle ChannelToggle;
            /// <summary>
            /// MessageContent is the stored history. MessageObject holds GameObjects that
            /// ClearAllMessage destroys, and the two lists are cleared separately.
            /// </summary>
            public List<MsgContent> MessageContent = new List<MsgContent>();
            public List<GameObject> MessageObject = new List<GameObject>();

            public ChannelInfo(string sChannelName, string sTextColor)
            {
                ChannelName = sChannelName;
                TextColor = sTextColor;
            }
        }

        /// <summary>
        /// 聊天服务器的消息处理
        /// </summary>
        private class ChatHandleMessage : CClientHandleMessage
        {
            public ChatHandleMessage(ChatMgr kChatMgr)
            {
                // Maps full protocol type names to handler methods of the given manager.
                m_MsgHandleMap.Add("vallerel.S2C_Chat_Notify", kChatMgr.OnChatNotify);
                m_MsgHandleMap.Add("vallerel.S2C_Chat_Respond", kChatMgr.OnChatRespond);
            }
        }

        public ChannelInfo m_WorldChannelInfo;
        public ChannelInfo m_BangpaiChannelInfo;
        public ChannelInfo m_SiliaoChannelInfo;
        public ChannelInfo m_CityChannelInfo;

        //打开聊天界面时的频道
        public ChatMode m_InitChatUIMode = ChatMode.WORLD;
        //自己的职业
        public uint m_PlayerType;
        //自己的仙盟名
        public string m_BangpaiName = string.Empty;

        private string m_sChatServerIP = string.Empty;
        private ushort m_uChatServerPort;
        private CNetWorkGlobal m_kNetWork;
        private bool m_bUpdating = false;
        /// <summary>
        /// Unread flag per mode; a mode with no entry counts as not winking.
        /// </summary>
        private Dictionary<ChatMode, bool> m_kWinkingDict = new Dictionary<ChatMode, bool>();
        //聊过天的玩家（名字，GUID），查看玩家信息用
        private Dictionary<string, ulong> m_kPlayerGuidDict = new Dictionary<string, ulong>();

        public ChatMgr()
        {
            // Channel display names are read from the string table once, here at construction.
            StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_WorldChannelInfo = new ChannelInfo(stringTable.GetString(LocalStringIndex.CHAT_MODE_WORLD), "[ffffff]");
            m_BangpaiChannelInfo = new ChannelInfo(stringTable.GetString(LocalStringIndex.CHAT_MODE_GUILD), "[16be52]");
            m_SiliaoChannelInfo = new ChannelInfo(stringTable.GetString(LocalStringIndex.CHAT_MODE_PRIVATE), "[a67ad2]");
            m_CityChannelInfo = new ChannelInfo(stringTable.GetString(LocalStringIndex.CHAT_MODE_CITY), "[3f8ac7]");
        }

        #region 连接
        public void SetChatIPAndPort(string sIP, ushort uPort)
        {
            m_sChatServerIP = sIP;
            m_uChatServerPort = uPort;
        }

        public void ConnectChat()
        {
            // Without an address from SetChatIPAndPort, connecting does nothing.
            if (string.IsNullOrEmpty(m_sChatServerIP))
            {
                return;
            }
            if (m_kNetWork == null)
            {
                // The network object and its handlers are created once and reused across
                // reconnects, so handlers are never registered twice.
                m_kNetWork = new CNetWorkGlobal(false);
                m_kNetWork.RegisterHandleMessageClient(new ChatHandleMessage(this));
                m_kNetWork.RegisterNetWorkStateLister(new dNetWorkStateCallBack(OnChatNetWorkState));
            }
            if (m_kNetWork.IsConnected())
            {
                // An existing connection is dropped before reconnecting to the stored address.
                m_kNetWork.DisConnect();
            }
            m_kNetWork.Connect(m_sChatServerIP, m_uChatServerPort);
            // While the flag is set, repeated ConnectChat calls reuse the running pump instead of
            // starting another.
            if (!m_bUpdating)
            {
                m_bUpdating = true;
                GameClient.Instance.StartCoroutine(UpdateNetWork());
            }
        }

        public void DisconnectChat()
        {
            if (m_kNetWork != null)
            {
                m_kNetWork.DisConnect();
            }
            // Clearing the flag ends the pump loop at its next frame check.
            m_bUpdating = false;
        }

        private IEnumerator UpdateNetWork()
        {
            while (m_bUpdating)
            {
                m_kNetWork.Update();
                yield return null;
            }
        }

        private void OnChatNetWorkState(EClientNetWorkState eState, string sIP, ushort uPort)
        {
            if (eState == EClientNetWorkState.eClient_Connected)
            {
                // Login is sent on every successful connect, including reconnects.
                SendLoginMsg();
            }
            else
            {
                // Every state other than connected, whatever it is, only logs a warning.
                DebugConsole.LogWarning(string.Format("聊天服务器{0}:{1}连接断开", sIP, uPort));
            }
        }

        //向聊天服务器报告自己的身份（名字、职业、仙盟）
        private void SendLoginMsg()
        {
            Player kSelfPlayer = GameClient.Instance.SelfPlayer;
            // Skipped silently when the self player or the connection is missing, so a later
            // connect or guild change has to send it again.
            if (kSelfPlayer == null || m_kNetWork == null || !m_kNetWork.IsConnected())
            {
                return;
            }
            C2S_ChatLogin_Request request = new C2S_ChatLogin_Request();
            request.uPlayerGuid = kSelfPlayer.p_kGUID;
            request.sPlayerName = kSelfPlayer.Data.GetAttribute("name").AttributeValue.AsString();
            // m_PlayerType stays 0 until InitPlayerInfo has run.
            request.uPlayerType = m_PlayerType;
            request.sGuildName = m_BangpaiName;
            m_kNetWork.SendNetMessage<C2S_ChatLogin_Request>(request);
        }
        #endregion

        #region 玩家信息
        /// <summary>
        /// 自己的玩家生成后：职业、仙盟，清空上个角色的聊天
        /// </summary>
        public void InitPlayerInfo()
        {
            // Requires the self player, since SelfPlayer is dereferenced here without a null
            // check.
            m_PlayerType = GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt();
            m_InitChatUIMode = ChatMode.WORLD;
            m_kWinkingDict.Clear();
            m_kPlayerGuidDict.Clear();
            // Only histories are cleared here; spawned objects in MessageObject are left for
            // ClearAllMessage.
            m_WorldChannelInfo.MessageContent.Clear();
            m_BangpaiChannelInfo.MessageContent.Clear();
            m_SiliaoChannelInfo.MessageContent.Clear();
            m_CityChannelInfo.MessageContent.Clear();
            SetGuildChatInfo();
        }

        /// <summary>
        /// 加入、退出仙盟后更新仙盟频道
        /// </summary>
        public void SetGuildChatInfo()
        {
            string sGuildName = string.Empty;
            Player kSelfPlayer = GameClient.Instance.SelfPlayer;
            // Any missing link in the guild chain means no guild, which gives an empty name.
            if (kSelfPlayer != null && kSelfPlayer.IGuildMgr != null && kSelfPlayer.IGuildMgr.GuildSys != null
                && kSelfPlayer.IGuildMgr.GuildSys.IGuild != null)
            {
                sGuildName = kSelfPlayer.IGuildMgr.GuildSys.IGuild.Name;
            }
            // Guild history survives a re-check that finds the same guild. Leaving guild A gives
            // an empty name, which clears it.
            if (sGuildName != m_BangpaiName)
            {
                m_BangpaiChannelInfo.MessageContent.Clear();
            }
            m_BangpaiName = sGuildName;
            // Resends login so the server learns the new guild name.
            SendLoginMsg();
        }

        /// <summary>
        /// 查看聊天中某个玩家的信息（回应S2C_FriendDetailInfo由聊天界面显示）
        /// </summary>
        public void SendRequestPlayerInfoMsg(string sPlayerName)
        {
            ulong ulGuid;
            Dictionary<string, ulong> friendNamesDic = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendNamesDic;
            // Names seen in chat are checked before the friend list. A name found in neither shows
            // the offline toast.
            if (!m_kPlayerGuidDict.TryGetValue(sPlayerName, out ulGuid) && !friendNamesDic.TryGetValue(sPlayerName, out ulGuid))
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PLAYER_NOTONLINE));
                return;
            }
            GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendRequestFriendInfoMsg(ulGuid);
        }
        #endregion

        #region 聊天
        /// <summary>
        /// 发送聊天，返回过滤脏字后的内容
        /// </summary>
        public string SendWord(string sWords, ChatMode eChatMode, string sToName)
        {
            FilterDirtyWordTable filterTable = Singleton<DataTableMgr>.Instance.GetDataTable<FilterDirtyWordTable>(DataTableName.FILTERDIRTYWORD_TABLE);
            // Filtering happens before the connection check, so the filtered text is returned even
            // when nothing is sent.
            string sFiltered = filterTable.FilterDirtyWord(sWords);
            if (m_kNetWork == null || !m_kNetWork.IsConnected())
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.CONNECTION_FAILED));
                return sFiltered;
            }
            C2S_Chat_Request request = new C2S_Chat_Request();
            request.uChatMode = (uint)eChatMode;
            request.sToName = sToName;
            request.sWords = sFiltered;
            // SendWord adds nothing to a channel; the line shows up when a notify for it comes
            // back from the server.
            m_kNetWork.SendNetMessage<C2S_Chat_Request>(request);
            return sFiltered;
        }

        /// <summary>
        /// 把一条消息加入频道，聊天界面打开时显示
        /// </summary>
        public void AddText(string sWords, uint uChatMode, string sFromName, string sToName, uint uPlayerType, bool bIsSelfPlayerMsg, bool bHideWinking)
        {
            // Modes outside the four channels map to null, and the message is dropped.
            ChannelInfo kChannel = GetChannelInfo((ChatMode)uChatMode);
            if (kChannel == null)
            {
                return;
            }
            ChannelInfo.MsgContent kContent = new ChannelInfo.MsgContent();
            // Fields are joined with carriage returns, e.g. 'A\rB\rhi\r2' for sender A, receiver
            // B, text hi and class 2.
            kContent.Words = sFromName + "\r" + sToName + "\r" + sWords + "\r" + uPlayerType;
            kContent.IsSelfPlayerMsg = bIsSelfPlayerMsg;
            kChannel.MessageContent.Add(kContent);
            // The cap is checked after adding, so a 101st message evicts the oldest one at index
            // 0.
            if (kChannel.MessageContent.Count > MAX_MESSAGE_COUNT)
            {
                kChannel.MessageContent.RemoveAt(0);
            }

            // The message is stored before the panel call, so it is kept even when the panel is
            // closed.
            if (!UIMgr.instance.SendMessage<UIChat, object[]>("AddTextToChatPanel", new object[] { uChatMode, kContent, bHideWinking }))
            {
                //聊天界面没打开：有别人的新消息时频道闪烁
                if (!bIsSelfPlayerMsg && !bHideWinking)
                {
                    SetChatButtonWinking((ChatMode)uChatMode, true);
                }
            }
        }

        public void ClearAllMessage(ChannelInfo kChannel)
        {
            for (int i = 0; i < kChannel.MessageObject.Count; i++)
            {
                // Entries are checked for null because Unity objects may already have been
                // destroyed.
                if (kChannel.MessageObject[i] != null)
                {
                    GameObject.Destroy(kChannel.MessageObject[i]);
                }
            }
            kChannel.MessageObject.Clear();
        }

        private ChannelInfo GetChannelInfo(ChatMode eChatMode)
        {
            switch (eChatMode)
            {
                case ChatMode.WORLD:
                    return m_WorldChannelInfo;
                case ChatMode.BANGPAI:
                    return m_BangpaiChannelInfo;
                case ChatMode.SILIAO:
                    return m_SiliaoChannelInfo;
                case ChatMode.CITY:
                    return m_CityChannelInfo;
                default:
                    return null;
            }
        }

        //聊天服务器转来的聊天（私聊也包括自己发出的）
        private void OnChatNotify(CNetRecvMsg msg)
        {
            // Whether the sender is the self player is decided by comparing names with the self
            // player's name attribute.
            S2C_Chat_Notify notify = msg.DeSerializeProtocol<S2C_Chat_Notify>();
            string sSelfName = GameClient.Instance.SelfPlayer.Data.GetAttribute("name").AttributeValue.AsString();
            bool bIsSelf = notify.sFromName == sSelfName;
            if (!bIsSelf)
            {
                // Own messages never enter the GUID table, so looking up your own name falls
                // through to the friend list.
                m_kPlayerGuidDict[notify.sFromName] = notify.uFromGuid;
            }
            AddText(notify.sWords, notify.uChatMode, notify.sFromName, notify.sToName, notify.uPlayerType, bIsSelf, false);
        }

        //发送失败（私聊对象不在线）
        private void OnChatRespond(CNetRecvMsg msg)
        {
            S2C_Chat_Respond respond = msg.DeSerializeProtocol<S2C_Chat_Respond>();
            // Any nonzero code shows the same offline toast; zero does nothing.
            if (respond.uRetCode != 0)
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.NOTONLINE_CANNOTCHAT));
            }
        }
        #endregion

        #region 红点
        public void SetChatButtonWinking(ChatMode eChatMode, bool bWinking)
        {
            // The flag is recorded even when the mode has no channel, and the red point event is
            // sent on every call.
            m_kWinkingDict[eChatMode] = bWinking;
            SetToggleWinking(GetChannelInfo(eChatMode), bWinking);
            Singleton<RedPointEvent>.Instance.SendMessage(SystemType.LiaoTian);
        }

        /// <summary>
        /// 聊天界面打开时：各频道按钮的红点
        /// </summary>
        public void InitChatButtonWinking()
        {
            // Reapplies the stored flags to the toggles, which may have been assigned after the
            // flags were set.
            SetToggleWinking(m_WorldChannelInfo, IsWinking(ChatMode.WORLD));
            SetToggleWinking(m_BangpaiChannelInfo, IsWinking(ChatMode.BANGPAI));
            SetToggleWinking(m_SiliaoChannelInfo, IsWinking(ChatMode.SILIAO));
            SetToggleWinking(m_CityChannelInfo, IsWinking(ChatMode.CITY));
        }

        private bool IsWinking(ChatMode eChatMode)
        {
            bool bWinking;
            return m_kWinkingDict.TryGetValue(eChatMode, out bWinking) && bWinking;
        }

        private void SetToggleWinking(ChannelInfo kChannel, bool bWinking)
        {
            if (kChannel == null || kChannel.ChannelToggle == null)
            {
                return;
            }
            // The dot is the toggle's direct child named Sprite_Dian; if that child is missing,
            // nothing happens.
            Transform kRedPoint = kChannel.ChannelToggle.transform.FindChild("Sprite_Dian");
            if (kRedPoint != null)
            {
                kRedPoint.gameObject.SetActive(bWinking);
            }
        }

        /// <summary>
        /// 有未读的聊天
        /// </summary>
        public bool IsShowRedPoint()
        {
            // True as soon as any mode's flag is set.
            foreach (KeyValuePair<ChatMode, bool> pair in m_kWinkingDict)
            {
                if (pair.Value)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
