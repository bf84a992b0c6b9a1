/*
 * Tracks a timed hunt activity for the local player. It derives a DuduState from three player
 * attributes (hunt reward, hunt type, hunt start time) and a per-type duration from the activity
 * table, then raises m_OnDuduStateChange when the result changes. Most re-evaluations go through
 * GetDuduState: from OnStateChanged, from Update when the local countdown reaches zero, and after
 * a reward attribute change. A reward that changes from empty sets Hunting directly. The countdown
 * in m_RemainTime is cached per player GUID. Start and collect requests only go to the server, and
 * its attribute updates drive the next state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using vallerel;

namespace AssemblyCSharp
{
    public class ActivitySleepyDudu : Activity
    {
        public struct RewardInfo
        {
            public PacketAwardType type;
            public uint count;
        }

        public enum DuduState
        {
            None            = 0, //无效状态
            Close           = 1, //活动关闭（活动未开放、服务器未到开启动时间、服务器到开启时间，但该角色并不满足开启条件）
            Opening_Waiting = 2, //活动开启（活动未开始）
            Opening_Return  = 3, //活动开启（开始回合、且奖励都没被领取）
            Hunting         = 4, //奖励时间轴行进中！！(排除领奖情况
        }

        /// <summary>
        /// Invoked synchronously with the new state. GetDuduState fires it only on a real change,
        /// while DelaySetDuduState fires it without comparing.
        /// </summary>
        public event Action<DuduState> m_OnDuduStateChange;
        
        /// <summary>
        /// Seconds left in the current hunt. A value of 0 means nothing is cached, so
        /// GetHuntRemainTime recomputes it.
        /// </summary>
        private float m_RemainTime;
        /// <summary>
        /// Default duration of 28800 seconds. It is replaced by the table value for the current
        /// hunt type whenever CalculateRemainTime or DelaySetDuduState runs.
        /// </summary>
        private float m_HuntTime = 8 * 60 * 60f;
        private uint m_HuntType = 1;
        private DuduState      m_kDuduState;
        private ulong          m_MainPlayerID;
        private TanShuiDuDu m_kTable;
        
        /// <summary>
        /// Starts as ActivityState.None and inactive, so Update does nothing until
        /// OnSelfPlayerInitialized calls SetActive(true).
        /// </summary>
        public ActivitySleepyDudu() : base(ActivityID.SleepyDudu)
        {
            State = ActivityState.None;
            SetActive(false);
            
            ActivityTables activityTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            m_kTable = activityTable.TanShuiDuDuCfg;
        }
        public override void Update()
        {
            if (!IsActive())
                return;

            // Only Hunting counts down. At zero the value is clamped and GetDuduState runs, which
            // recalculates from server attributes because a zero cache forces CalculateRemainTime.
            if (m_kDuduState == DuduState.Hunting)
            {
                m_RemainTime -= BtDateTime.DeltaTime;
      
                if (m_RemainTime <= 0)
                {
                    m_RemainTime = 0;
                    GetDuduState();
                }
            }
        }

        public override void OnSelfPlayerInitialized()
        {
            SetActive(true);
            // Each call adds one more subscription unless Release has removed the handler in
            // between.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;        
        }

        public override void OnStateChanged()
        {
            GetDuduState();
        }
        
        public ulong StartTime
        {
            get
            {
                var hutTime = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhunttime").AttributeValue
                    .AsULong();
                return hutTime;
            }
        }

        public float RemainTime
        {
            get
            {
                return m_RemainTime;
            }
            set
            {
                m_RemainTime = value;
            }
        }

        /// <summary>
        /// Returns the cache when it belongs to the current GUID and is non-zero. Otherwise it
        /// recomputes and records the GUID. A cached 0 counts as unknown, so an expired hunt is
        /// recalculated on every call.
        /// </summary>
        public float GetHuntRemainTime()
        {
            if (m_MainPlayerID == 0)
            {
                m_MainPlayerID = GameClient.Instance.SelfPlayer.p_kGUID;
                m_RemainTime = CalculateRemainTime();
                return m_RemainTime;
            }
            
            if (m_MainPlayerID == GameClient.Instance.SelfPlayer.p_kGUID)
            {
                if (m_RemainTime != 0)
                    return m_RemainTime;

                m_RemainTime = CalculateRemainTime();
                return m_RemainTime;
            }
            else
            {
                m_RemainTime = CalculateRemainTime();
                m_MainPlayerID = GameClient.Instance.SelfPlayer.p_kGUID;
                return m_RemainTime;
            }
        }
        
        public float CalculateRemainTime()
        {
            m_HuntType = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhunttype").AttributeValue.AsUInt();
            m_HuntTime = (float)m_kTable.GetHuntTime(m_HuntType);
            ulong startTime = StartTime;
            ulong curTime = (ulong) BtDateTime.GetNowTime_t();
            // The ulong difference is cast to long. In the default unchecked context, a start time
            // later than now becomes a negative elapsed value, which pushes the remaining time
            // above m_HuntTime.
            long cutTime = (long) (curTime -startTime);
            m_RemainTime = ((long)m_HuntTime) - cutTime;
            
            // With a 28800 s hunt, start 1000 and now 8200 give elapsed 7200 and 21600 remaining.
            // Now 30000 gives -200, which is clamped to 0. A start up to 10 s ahead is kept, and
            // anything further is clamped to 0.
            if (m_RemainTime > m_HuntTime + 10 || m_RemainTime <= 0)
            {
                m_RemainTime = 0;
            }
            return m_RemainTime;
        }

        /// <summary>
        /// An empty reward means Waiting. A reward with no time left means Return, and time within
        /// the duration means Hunting. The remaining slice above m_HuntTime (a start up to 10 s
        /// ahead) falls back to Waiting.
        /// </summary>
        public DuduState GetDuduState()
        {
            SetActivityState();
            var str = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhuntreward").AttributeValue.AsString();
            float remainTime = GetHuntRemainTime();
            
            DuduState state = DuduState.None;
            if (State == ActivityState.Opening)
            {
                if (string.IsNullOrEmpty(str))
                {
                    state = DuduState.Opening_Waiting;
                }
                else if (remainTime <= 0)
                {
                    state = DuduState.Opening_Return;
                }
                else if (remainTime <= m_HuntTime)
                {
                    state = DuduState.Hunting;
                }
                else
                {
                    state = DuduState.Opening_Waiting;
                }
            }

            if (state != m_kDuduState)
            {
                m_kDuduState = state;
                if(m_OnDuduStateChange != null)
                    m_OnDuduStateChange(m_kDuduState);
            }
            return m_kDuduState;
        }

        public void SetActivityState()
        {
            State = ActivityState.Opening;
        }

        /// <summary>
        /// Changes no local state. The client reacts only when the server updates the reward
        /// attribute and AttributeChanged runs.
        /// </summary>
        public void SendHuntRequest(uint type)
        {
            var msg =  new C2S_SleepDudu_Hunt_Request();
            msg.HuntType = type;
            NetWorkMgr.NetWork.SendNetMessage(msg);
        }

        public void SendReceiveRewardRequest()
        {
            var msg =  new C2S_SleepDudu_ReceiveReward_Request();
            NetWorkMgr.NetWork.SendNetMessage(msg);
            
            // Plays right after sending, before any server reply.
            SoundManager.instance.PlaySoundEffect("jiangli");
        }

        /// <summary>
        /// Parses 'x;type:count,type:count' and ignores the part before ';'. For example,
        /// '3;1:100,2:5' yields (1,100) and (2,5). Returns null, not an empty list, when the
        /// attribute is empty. A missing ';' or a non-numeric field makes the indexing or
        /// uint.Parse throw.
        /// </summary>
        public List<RewardInfo> GetHuntRewardList()
        {
            List<RewardInfo> La_DuduRewardList = new List<RewardInfo>();
            var str = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhuntreward").AttributeValue.AsString();
            if (!string.IsNullOrEmpty(str))
            {
                string[] sArray = str.Split(';');
                string[] sArray2 = sArray[1].Split(',');
                for (int i = 0; i < sArray2.Length; i++)
                {
                    RewardInfo awardinfo;
                    awardinfo = new RewardInfo();
                    string[] singleArray = sArray2[i].Split(':');
                    awardinfo.type = (PacketAwardType)uint.Parse(singleArray[0]);
                    awardinfo.count = uint.Parse(singleArray[1]);
                    La_DuduRewardList.Add(awardinfo);
                }
                return La_DuduRewardList;
            }
            return null;
        }

        /// <summary>
        /// Passes the number before ';' and the current hunt type to the table. For '3;1:100' that
        /// number is 3. Returns null on an empty attribute.
        /// </summary>
        public string GetHuntRewardStr()
        {
            uint hutType = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhunttype").AttributeValue.AsUInt();
            var str = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhuntreward").AttributeValue.AsString();
            if (!string.IsNullOrEmpty(str))
            {
                string[] sArray = str.Split(';');
                uint count = uint.Parse(sArray[0]);

                string rewardStr = m_kTable.GetRewardDescribeStr(hutType, count);

                return rewardStr;
            }
            return null;
        }
     
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "sleepduduhuntreward":
                    string preValue = preVariable.AsString();
                    GameClient.Instance.StartCoroutine(DelaySetDuduState(preValue));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The hunt type is read after the 0.1 s wait, so updates landing in that window are seen.
        /// An empty previous value means a hunt just began, so the full table duration is loaded.
        /// Other transitions go through GetDuduState.
        /// </summary>
        IEnumerator DelaySetDuduState(string prevalue)
        {
            yield return new UnityEngine.WaitForSeconds(0.1f);
            if (string.IsNullOrEmpty(prevalue))
            {
                m_kDuduState = DuduState.Hunting;
                m_HuntType = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhunttype").AttributeValue.AsUInt();
                m_RemainTime = (float)m_kTable.GetHuntTime(m_HuntType);
                m_HuntTime = (float)m_kTable.GetHuntTime(m_HuntType);
                if (m_OnDuduStateChange != null)
                    m_OnDuduStateChange(m_kDuduState);
            }
            else
            {
                GetDuduState();
            }
        }

        public override void Release()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
            }
        }

        /// <summary>
        /// Resets to None without raising the event. The cache and GUID are kept, and the GUID
        /// check in GetHuntRemainTime discards the cache if a different player enters.
        /// </summary>
        public override void OnExitGameState()
        {
            SetActive(false);
            m_kDuduState = DuduState.None;
        }
    }
}
