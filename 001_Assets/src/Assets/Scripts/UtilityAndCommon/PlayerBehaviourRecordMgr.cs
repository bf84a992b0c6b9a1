/*
 * Holds one recorder per BehaviourRecordType, created in the constructor (only the dungeon one),
 * and forwards start and stop calls to it by type, ignoring types with no recorder.
 * SendDungeonRecordMsg sends finished dungeon records to the server and removes them, and the
 * timer methods schedule or cancel that send through GameClient.
 */
using System;
using System.Collections.Generic;


namespace AssemblyCSharp
{
    public class PlayerBehaviourRecordMgr:Singleton<PlayerBehaviourRecordMgr>
    {
        private Dictionary<BehaviourRecordType, BehaviourRecordBase> m_BehaviourRecordDic;

        public PlayerBehaviourRecordMgr()
        {
            m_BehaviourRecordDic = new Dictionary<BehaviourRecordType,BehaviourRecordBase>();
            AddBehaviourRecordType(new BehaviourRecordDungeon(BehaviourRecordType.BR_DUNGEON));
        }

        private void AddBehaviourRecordType(BehaviourRecordBase brBase)
        {
            // A second recorder of the same type is ignored, so the first one registered stays in
            // use.
            if (!m_BehaviourRecordDic.ContainsKey(brBase.RecordType))
            {
                m_BehaviourRecordDic.Add(brBase.RecordType, brBase);
            }

        }

        private BehaviourRecordBase GetBehaviourRecordObject(BehaviourRecordType brType)
        {
            if (m_BehaviourRecordDic.ContainsKey(brType))
            {
                return m_BehaviourRecordDic[brType];
            }
            else
            {
                return null;
            }
        }

        public void StartBehaviourRecord(BehaviourRecordType brType)
        {
            if (m_BehaviourRecordDic.ContainsKey(brType))
            {
                m_BehaviourRecordDic[brType].StartBehaviourRecord(brType);
            }
        }

        public void StopBehaviourRecord(BehaviourRecordType brType)
        {
            if (m_BehaviourRecordDic.ContainsKey(brType))
            {
                m_BehaviourRecordDic[brType].StopBehaviourRecord(brType);
            }
        }

        //获取副本行为记录对象
        public BehaviourRecordDungeon GetDungeonRecordObject()
        {
            return GetBehaviourRecordObject(BehaviourRecordType.BR_DUNGEON) as BehaviourRecordDungeon;
            
        }

        public void SendDungeonRecordMsg()
        {
            // The open entry is left out while recording: with 3 entries and the recorder running,
            // nCount is 2, so entries 0 and 1 are sent and the open one is kept.
            int nCount = GetDungeonRecordObject().BehaviourRecordList.Count - (GetDungeonRecordObject().IsRun ? 1 : 0);
            if (nCount <= 0)
            {
                return;
            }

            //发送副本行为记录
            vallerel.C2S_DungeonRecordList dRecordList = new vallerel.C2S_DungeonRecordList();
            dRecordList.DungeonRecordList.AddRange(GetDungeonRecordObject().BehaviourRecordList.GetRange(0, nCount));
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_DungeonRecordList>(dRecordList);

            // Removal follows the send so the list holds only unsent entries; any open entry
            // shifts to index 0.
            GetDungeonRecordObject().BehaviourRecordList.RemoveRange(0, nCount);
        }

        //发送行为记录器消息计时器
        public void StartBehaviourRecordTimer(float time)
        {
           // Unity's InvokeRepeating looks up the method by name on the GameClient behaviour,
           // calling it after time seconds and then every time seconds.
           GameClient.Instance.InvokeRepeating("SendDungeonRecordMsg", time, time);
        }

        public void StartBehaviourRecordTimer()
        {
            // Cancels the repeating invoke of that method name on GameClient started by the
            // overload above.
            GameClient.Instance.CancelInvoke("SendDungeonRecordMsg");
        }

        public void SendAll()
        {
            SendDungeonRecordMsg();
        }
    }
}
