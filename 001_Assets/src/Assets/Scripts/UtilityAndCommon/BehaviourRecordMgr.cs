/*
 * Records player behaviour per feature type; the dungeon recorder keeps a list of DungeonRecord
 * entries where each start appends a new entry and each stop stamps the newest one with the
 * current time. A start while already running first stops the open entry, so only the last entry
 * can be open. Start and stop counts are compared so that unpaired calls log a warning.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public abstract class BehaviourRecordBase
    {
        //行为记录管理器列表
        protected List<BehaviourRecordBase> m_BehaviourRecordMgrList = null;
        protected BehaviourRecordType m_RecordType;

        protected bool m_RecorderIsRun = false;
        protected int m_StartCount = 0;
        protected int m_StopCount = 0;

        protected abstract bool AddBehaviourRecord();
        public abstract void StartBehaviourRecord(BehaviourRecordType brType);
        public abstract void StopBehaviourRecord(BehaviourRecordType brType);
        public BehaviourRecordBase() { }
        protected BehaviourRecordBase(BehaviourRecordType brType)
        {
            m_RecordType = brType;
        }
        public BehaviourRecordType RecordType
        {
            get { return m_RecordType; }
        }

        public bool IsRun
        {
            get { return m_RecorderIsRun; }
        }
        protected virtual void Init(BehaviourRecordType brType, bool bRunState)
        {
            m_RecordType = brType;
            m_RecorderIsRun = bRunState;
            m_StartCount = 0;
            m_StopCount = 0;
        }


    }

    public class BehaviourRecordDungeon : BehaviourRecordBase
    {
        private List<vallerel.DungeonRecord> m_BehaviourRecordList = null;
        /// <summary>
        /// The dungeon recorder keeps its own running flag and IsRun, which hide the base members
        /// of the same names; Start and Stop update only these.
        /// </summary>
        private bool m_RecorderIsRun = false;
        private BehaviourRecordType m_BehaviourRecordType;

        public BehaviourRecordDungeon(BehaviourRecordType brType)
        {
            m_BehaviourRecordList = new List<vallerel.DungeonRecord>();
            m_BehaviourRecordType = brType;
            Init(brType, m_RecorderIsRun);
        }

        public bool IsRun
        {
            get { return m_RecorderIsRun; }
        }

        /// <summary>
        /// Returns the newest entry, which is the open one while running; with no entries it logs
        /// and returns a new DungeonRecord that is not in the list, so writes to it are not kept.
        /// </summary>
        public vallerel.DungeonRecord SetRecordData
        {
            get 
            {
                if (m_BehaviourRecordList.Count == 0)
                {
                    DebugConsole.Log("副本行为记录器未开启");
                    return new vallerel.DungeonRecord();
                }
                else
                {
                    return m_BehaviourRecordList[m_BehaviourRecordList.Count - 1];
                }
               
            }
           
        }

        public List<vallerel.DungeonRecord> BehaviourRecordList
        {
            get { return m_BehaviourRecordList; }
        }

        

        protected override bool AddBehaviourRecord()
        {
            if (!m_RecorderIsRun)
            {
                vallerel.DungeonRecord bRecord = new vallerel.DungeonRecord();
                m_BehaviourRecordList.Add(bRecord);
                return true;
            }
            else
            {
                // While running, the open entry is closed first and then this method recurses
                // once; the flag is now false, so the second call takes the first branch and
                // appends.
                StopBehaviourRecord(BehaviourRecordType.BR_DUNGEON);
                AddBehaviourRecord();
                return true;
            }
         }

        protected override void Init(BehaviourRecordType brType, bool bRunState)
        {
            base.Init(brType, bRunState);
        }

        /// <summary>
        /// 开启行为记录器
        /// </summary>
        /// <param name="brType">功能行为记录器类型</param>
        public override void StartBehaviourRecord(BehaviourRecordType brType)
        {
            if (AddBehaviourRecord())
            {
                m_RecorderIsRun = true;
                // The count goes from 0 to 1 on a start; a restart while running drops it to 0 in
                // Stop and brings it back to 1 here.
                m_StartCount++;
            }
        }

        /// <summary>
        /// 关闭行为记录器
        /// </summary>
        /// <param name="brType">功能行为记录器类型</param>
        public override void StopBehaviourRecord(BehaviourRecordType brType)
        {
            if (m_RecorderIsRun)
            {
                // The timestamp from BtDateTime.GetNowTime_t is stored as ulong on the newest
                // entry.
                SetRecordData.uRecorddate = (ulong)BtDateTime.GetNowTime_t();
                m_RecorderIsRun = false;
                m_StartCount--;
                //与开启次数不匹配
                if (m_StartCount != 0)
                {
                    DebugConsole.LogWarning("玩家行为记录器开启与停止不匹配!");
                }
            }
        }
    }

}
