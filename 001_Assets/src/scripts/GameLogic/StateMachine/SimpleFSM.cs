/*
 * Maps integer IDs to state objects and keeps one current state. AddState stamps each state with
 * its ID and owner. GotoState ends the old state with the new ID, then begins the new one with the
 * old ID, or -1 when no state was current. Tick forwards only to the current state.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 简单状态机: 状态按编号登记, 切换时结束旧状态并开始新状态, 每帧驱动当前状态
    /// </summary>
    public class SimpleFSM
    {
        private Dictionary<int, SimpleFSMStateBase> m_kStateTable = new Dictionary<int, SimpleFSMStateBase>();
        private SimpleFSMStateBase m_kCurState = null;

        public SimpleFSM()
        {
        }

        /// <summary>
        /// 登记状态
        /// </summary>
        /// <param name="nState">状态编号</param>
        /// <param name="kState">状态</param>
        /// <param name="kUserData">状态的使用者</param>
        public void AddState(int nState, SimpleFSMStateBase kState, object kUserData)
        {
            kState.STATE = nState;
            kState.USER_DATA = kUserData;
            // Indexer assignment, so adding an existing ID overwrites the old state instead of
            // throwing.
            m_kStateTable[nState] = kState;
        }

        /// <summary>
        /// 切换状态: 未登记的状态不切换
        /// </summary>
        public virtual bool GotoState(int nState)
        {
            SimpleFSMStateBase kNextState = null;
            // Unknown IDs leave the current state running and return false.
            if (!m_kStateTable.TryGetValue(nState, out kNextState))
            {
                return false;
            }

            int nPreState = -1;
            SimpleFSMStateBase kPreState = m_kCurState;
            if (kPreState != null)
            {
                nPreState = kPreState.STATE;
                kPreState.End(nState);
            }

            // The current state is switched before Begin, so a Begin that calls GotoState again
            // ends this new state, not the old one; going to the current ID ends and restarts it.
            m_kCurState = kNextState;
            kNextState.Begin(nPreState);
            return true;
        }

        public SimpleFSMStateBase CUR_STATE
        {
            get
            {
                return m_kCurState;
            }
        }

        public void Tick(float fElaps)
        {
            if (m_kCurState != null)
            {
                m_kCurState.Tick(fElaps);
            }
        }
    }
}
