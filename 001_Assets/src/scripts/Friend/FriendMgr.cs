/*
 * Keeps the client's friend data and exchanges it with the server. Each Send method builds one
 * request and sends it. The On handlers decode the matching replies, show toasts or play sounds,
 * and pass data to whichever UIFriend, UIBangPai or UIChat window is open. A successful add or
 * delete asks for a new friend list, and that reply rebuilds the sorted list and both lookups from
 * scratch. The near-player reply reads the id lookup and changes the state flag of friends it
 * finds nearby, so it depends on a friend list having arrived first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorteVia_Mobile_NETLIB;
using vallerel;

namespace AssemblyCSharp
{
    public class FriendMgr
    {
        //Fields
        private List<FriendSimpleInfo> m_FriendSimpleInfoList = new List<FriendSimpleInfo>();
        /// <summary>
        /// Lookup from friend_id to the same FriendSimpleInfo objects held in the list. In this
        /// class only OnFriendListResult fills it, so a flag changed through it also shows in the
        /// list.
        /// </summary>
        private Dictionary<ulong, FriendSimpleInfo> m_FriendSimpleInfoDic = new Dictionary<ulong, FriendSimpleInfo>();
        /// <summary>
        /// Maps friend_name to friend_id and is rebuilt together with the id lookup. Keys match
        /// only on the exact name string.
        /// </summary>
        private Dictionary<string, ulong> m_FriendNamesDic = new Dictionary<string, ulong>();
        /// <summary>
        /// Each near-player reply replaces this list as a whole instead of merging into it.
        /// </summary>
        private List<NearPlayer> m_NearPlayerInfoList = new List<NearPlayer>();

        //Properties
        public List<NearPlayer> NearPlayerInfoList { get { return this.m_NearPlayerInfoList; } }

        public Dictionary<string, ulong> FriendNamesDic { get { return this.m_FriendNamesDic; } }

        /// <summary>
        /// Each friend-list reply replaces the list object, so a reference kept from an earlier
        /// call still points at the old list. The two dictionaries, by contrast, are cleared and
        /// refilled in place.
        /// </summary>
        public List<FriendSimpleInfo> FriendSimpleInfoList { get { return this.m_FriendSimpleInfoList; } }

        public Dictionary<ulong, FriendSimpleInfo> FriendSimpleInfoDic { get { return this.m_FriendSimpleInfoDic; } }

        //Functions
        #region 发送消息协议
        //发送添加好友协议
        public void SendAddFriendMsg(string name)
        {
            // Empty input and the player's own name are caught here with a toast. Any other string
            // goes to the server unchanged. The own-name test is an exact, case-sensitive match
            // against the self player's name attribute.
            if (name != string.Empty)//0.如果输入不为空
            {
                if (name == GameClient.Instance.SelfPlayer.Data.GetAttribute("name").AttributeValue.AsString())//1.如果是本人
                {
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.CANNOT_ADDSELF));//提示
                }
                else//2.如果不是本人
                {
                    C2S_AddFriend req = new C2S_AddFriend();
                    req.friend_name = name;
                    NetWorkMgr.NetWork.SendNetMessage<C2S_AddFriend>(req);//发送
                }
            }
            else//3.如果输入为空
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.INPUT_FRIEND_NAME));//提示
            }
        }

        //发送删除好友协议
        public void SendDeleteFriendMsg(ulong FriendGuid)
        {
            C2S_DeleteFriend req = new C2S_DeleteFriend();
            req.friend_id = FriendGuid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_DeleteFriend>(req);
        }

        //发送请求好友详细信息协议
        public void SendRequestFriendInfoMsg(ulong FriendGuid)
        {
            C2S_RequestFriendInfo req = new C2S_RequestFriendInfo();
            req.friend_id = FriendGuid;
            NetWorkMgr.NetWork.SendNetMessage<C2S_RequestFriendInfo>(req);
        }

        //发送请求好友列表协议
        public void SendRequestFriendListMsg()
        {
            C2S_RequestFriendList req = new C2S_RequestFriendList();
            NetWorkMgr.NetWork.SendNetMessage<C2S_RequestFriendList>(req);
        }

        //发送请求附近玩家列表协议
        public void SendRequestNearPlayerListMsg()
        {
            C2S_NearPlayer req = new C2S_NearPlayer();
            NetWorkMgr.NetWork.SendNetMessage<C2S_NearPlayer>(req);
        }
        #endregion

        #region 处理消息协议
        //处理添加好友结果协议
        public void OnAddFriendResult(CNetRecvMsg msg)
        {
            S2C_AddFriendResult S2C_AddFriendResult = msg.DeSerializeProtocol<S2C_AddFriendResult>();

            string strFriendName = S2C_AddFriendResult.friend_name;
            // The wire value goes through int into FriendOper_Result. Values that match no case
            // fall to default and are dropped with no toast or sound.
            FriendOper_Result result = (FriendOper_Result)(int)S2C_AddFriendResult.result;
            switch (result)
            {
                case FriendOper_Result.FRIEND_OPER_RESULT_FAILED:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.ADDFRIEND_FAIL));//提示
                    SoundManager.instance.PlaySoundEffect("HaoYouShiBai");
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_COUNTLIMIT:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.FRIEND_COUNT_LIMIT));
                    SoundManager.instance.PlaySoundEffect("HaoYouShiBai");
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_PLAYER_NOTLIVE:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PLAYER_NOTLIVE));
                    SoundManager.instance.PlaySoundEffect("HaoYouShiBai");
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_PLAYER_NOTONLINE:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PLAYER_NOTONLINE));
                    SoundManager.instance.PlaySoundEffect("HaoYouShiBai");
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_ISFRIEND:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PLAYER_ISYOUR_FRIEND));
                    SoundManager.instance.PlaySoundEffect("HaoYouShiBai");
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_SUCCESS:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.ADDFRIEND_SUCCESS));//提示
                    SoundManager.instance.PlaySoundEffect("HaoYouChengGong");
                    // The local cache is not edited on success. A fresh list is requested instead,
                    // and OnFriendListResult rebuilds the cache when that reply arrives.
                    this.SendRequestFriendListMsg();
                    break;
                default:
                    break;
            }
        }

        //处理删除好友结果协议
        public void OnDeleteFriendResult(CNetRecvMsg msg)
        {
            S2C_DeleteFriendResult S2C_DeleteFriendResult = msg.DeSerializeProtocol<S2C_DeleteFriendResult>();

            // Uses the same result codes as adding a friend, but plays no sounds.
            FriendOper_Result result = (FriendOper_Result)(int)S2C_DeleteFriendResult.result;
            switch (result)
            {
                case FriendOper_Result.FRIEND_OPER_RESULT_FAILED:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.DELETEFRIEND_FAIL));//提示
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_COUNTLIMIT:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.FRIEND_COUNT_LIMIT));
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_PLAYER_NOTLIVE:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PLAYER_NOTLIVE));
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_PLAYER_NOTONLINE:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PLAYER_NOTONLINE));
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_ISFRIEND:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.PLAYER_ISYOUR_FRIEND));
                    break;
                case FriendOper_Result.FRIEND_OPER_RESULT_SUCCESS:
                    UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.DELETEFRIEND_SUCCESS));//提示
                    // As with adding, the cache is refreshed only through a new list request.
                    this.SendRequestFriendListMsg();
                    break;
                default:
                    break;
            }
        }

        //处理好友详细信息结果协议
        public void OnFriendDetailInfoResult(CNetRecvMsg msg)
        {
            S2C_FriendDetailInfo S2C_FriendDetailInfo = msg.DeSerializeProtocol<S2C_FriendDetailInfo>();
            // Only a true result carries usable detail. Otherwise a lookup-failed toast is shown.
            if (S2C_FriendDetailInfo.result)
            {
                ulong friend_id = S2C_FriendDetailInfo.friend_id;
                FriendDetailInfo info = S2C_FriendDetailInfo.friend_detail_info;

                object[] args = new object[3];
                // Goes to the first open window, checked in the order UIFriend, UIBangPai, UIChat.
                // If none of them is open, the detail is dropped.
                if(UIMgr.instance.IsOpen<UIFriend>())
                {
                    // UIFriend and UIBangPai take the argument layout [null, detail, id].
                    args[0] = null;
                    args[1] = info;
                    args[2] = friend_id;
                    UIMgr.instance.SendMessage<UIFriend,object[]>("ShowDetailInfo", args);
                }else if(UIMgr.instance.IsOpen<UIBangPai>())
                {
                    args[0] = null;
                    args[1] = info;
                    args[2] = friend_id;
                    UIMgr.instance.SendMessage<UIBangPai,object[]>("ShowDetailInfo", args);
                }
                else if (UIMgr.instance.IsOpen<UIChat>())
                {
                    // UIChat takes a different layout, [detail, id, null], for its
                    // ShowOtherPlayerInfo handler.
                    args[0] = info;
                    args[1] = friend_id;
                    args[2] = null;
                    UIMgr.instance.SendMessage<UIChat, object[]>("ShowOtherPlayerInfo", args);
                }
            }
            else
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.REFER_FAIL));
            }
        }

        //处理附近玩家结果协议
        public void OnNearPlayerListResult(CNetRecvMsg msg)
        {
            S2C_NearPlayer S2C_NearPlayer = msg.DeSerializeProtocol<S2C_NearPlayer>();
            // The received list replaces the stored one before the UIFriend reload below, so that
            // reload reads the new data.
            this.m_NearPlayerInfoList = S2C_NearPlayer.NearPlayerList;
            if (UIMgr.instance.IsOpen<UIFriend>())
            {
                UIMgr.instance.SendMessage<UIFriend>("LoadNearPlayerList");
            }
		   // Collects friends who appear nearby but are flagged offline. The loop sets their state
		   // to true on the shared objects. Until the next friend-list reply replaces those
		   // objects, SortFriendList would group them as online.
		   List<FriendSimpleInfo> _temp = new List<FriendSimpleInfo>();
		    for(int i=0;i<m_NearPlayerInfoList.Count;i++)
		    {
			    // Example: for nearby guids {5, 9} where friend 5 is offline and friend 9 is
			    // online, only friend 5 is collected and set online. A guid that repeats in the
			    // nearby list is taken once, because the first match already set its state. Guids
			    // that are not friends fail ContainsKey and are skipped.
			    if(m_FriendSimpleInfoDic.ContainsKey(m_NearPlayerInfoList[i].guid)&&!m_FriendSimpleInfoDic[m_NearPlayerInfoList[i].guid].state)
			    {
				    _temp.Add(m_FriendSimpleInfoDic[m_NearPlayerInfoList[i].guid]);
				    m_FriendSimpleInfoDic[m_NearPlayerInfoList[i].guid].state= true;
			    }
		    }

		    // Sent without the IsOpen check used above, and sent even when the collected list is
		    // empty.
		    UIMgr.instance.SendMessage<UIFriend,List<FriendSimpleInfo>>("RefreshInfoGo",_temp);
			
        }

        //处理好友列表结果协议
        public void OnFriendListResult(CNetRecvMsg msg)
        {
            // Both lookups are emptied before the new list is read, so they never mix entries from
            // two replies.
            m_FriendSimpleInfoDic.Clear();
            m_FriendNamesDic.Clear();
            S2C_FriendList S2C_FriendList = msg.DeSerializeProtocol<S2C_FriendList>();
            this.m_FriendSimpleInfoList = S2C_FriendList.friend_simple_info;

            // Sorting happens in place before the lookups are filled. The lookups hold the same
            // objects, so their contents do not depend on the order.
            this.SortFriendList();//把好友列表进行排序
            for (int i = 0; i < m_FriendSimpleInfoList.Count; i++)
            {
                // Dictionary.Add throws ArgumentException on a repeated friend_id or friend_name.
                // That would stop the loop with the lookups only partly filled, and LoadFriends
                // would not be sent.
                m_FriendSimpleInfoDic.Add(m_FriendSimpleInfoList[i].friend_id, m_FriendSimpleInfoList[i]);
                m_FriendNamesDic.Add(m_FriendSimpleInfoList[i].friend_name, m_FriendSimpleInfoList[i].friend_id);
            }

            // UIFriend is told to reload only after both lookups are complete.
            UIMgr.instance.SendMessage<UIFriend>("LoadFriends");
        }

        //把好友列表进行排序，排序规则：该列表中的玩家，分为在线与不在线两种情况，状态为在线的按从等级高到低进行排序，不在线依然遵循这样的排序优先级
        private void SortFriendList()
        {
            // Splits friends by state and orders each group by level from high to low. It then
            // writes the online friends first and the offline friends after them into the same
            // list slots.
            List<FriendSimpleInfo> onlineList = new List<FriendSimpleInfo>();//定义一个在线玩家列表
            List<FriendSimpleInfo> outlineList = new List<FriendSimpleInfo>();//定义一个离线玩家列表

            for (int i = 0; i < m_FriendSimpleInfoList.Count; i++)//归类出在线玩家列表和离线玩家列表
            {
                if (m_FriendSimpleInfoList[i].state)//0.是在线则将其放入在线玩家列表
                {
                    onlineList.Add(m_FriendSimpleInfoList[i]);
                }
                else//1.不在线则放入离线玩家列表
                {
                    outlineList.Add(m_FriendSimpleInfoList[i]);
                }
            }

            // Exchange sort: slot i is compared with every later slot and swapped whenever the
            // later level is higher, so after pass i slot i holds the highest remaining level.
            // Example with levels [30, 50, 40]: at i=0, swapping with 50 gives [50, 30, 40]; at
            // i=1, swapping with 40 gives [50, 40, 30].
            for (int i = 0; i < onlineList.Count;i++ )
            {
                for (int j = i + 1; j < onlineList.Count; j++)
                {
                    if(onlineList[i].level < onlineList[j].level)
                    {
                        FriendSimpleInfo temp = new FriendSimpleInfo() ;
                        temp = onlineList[i];
                        onlineList[i] = onlineList[j];
                        onlineList[j] = temp;
                    }
                }
            }

            // Same descending order by level for the offline group.
            for (int i = 0; i < outlineList.Count; i++)
            {
                for (int j = i + 1; j < outlineList.Count; j++)
                {
                    if (outlineList[i].level < outlineList[j].level)
                    {
                        FriendSimpleInfo temp = new FriendSimpleInfo();
                        temp = outlineList[i];
                        outlineList[i] = outlineList[j];
                        outlineList[j] = temp;
                    }
                }
            }

            //把排好序的玩家列表重写到好友列表中
            for (int i = 0; i < m_FriendSimpleInfoList.Count;i++ )
            {
                // The two groups together hold exactly Count entries, so slot i takes the online
                // entry i and then offline entry i minus the online count. With 2 online and 3
                // offline, slot 3 takes offline entry 1.
                if(i<onlineList.Count)
                {
                    m_FriendSimpleInfoList[i] = onlineList[i];
                }
                else
                {
                    m_FriendSimpleInfoList[i] = outlineList[i - onlineList.Count];
                }
            }

        }
        #endregion
    }
}
