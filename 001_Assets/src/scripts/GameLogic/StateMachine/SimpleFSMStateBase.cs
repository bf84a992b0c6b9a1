/*
 * Base class for states driven by SimpleFSM. It holds the ID and owner that AddState assigns and
 * offers empty Begin, End and Tick hooks for subclasses to override. A plain instance is therefore
 * a state that does nothing.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 简单状态机的状态基类
    /// </summary>
    public class SimpleFSMStateBase
    {
        /// <summary>
        /// -1 until registered, the same value GotoState passes to Begin when there was no previous
        /// state.
        /// </summary>
        private int m_nState = -1;
        private object m_kUserData = null;

        public SimpleFSMStateBase()
        {
        }

        /// <summary>
        /// 状态编号(登记时由状态机设置)
        /// </summary>
        public int STATE
        {
            get
            {
                return m_nState;
            }
            set
            {
                m_nState = value;
            }
        }

        /// <summary>
        /// 状态的使用者
        /// </summary>
        public object USER_DATA
        {
            get
            {
                return m_kUserData;
            }
            set
            {
                m_kUserData = value;
            }
        }

        //进入状态
        public virtual void Begin(int nPreState)
        {
        }

        //状态退出
        public virtual void End(int nNextState)
        {
        }

        //状态逻辑
        public virtual void Tick(float fElaps)
        {
        }
    }
}
