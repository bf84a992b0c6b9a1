/*
 * Carries one logic event through LogicEventSystem: its type, an ordered list of boxed arguments,
 * and three flags. Processed and ProcessedAfterDelete together stop dispatch to later listeners.
 * SameTickDel makes a post be dropped while an event of the same type is already queued.
 */
using System;
using System.Collections.Generic;
namespace AssemblyCSharp
{
	public class LogicEvent
	{
		private LogicEventType m_Type;
		private bool m_Processed;
		private bool m_ProcessedAfterDelete;
		private bool m_SameTickDel;
		/// <summary>
		/// Value-type arguments are boxed. The LogicEventSystem overloads that take arguments push
		/// two, so listeners read Args[0] and Args[1], while the type-only post pushes none.
		/// </summary>
		private List<object> m_Args = new List<object>();
		public LogicEvent()
		{
			m_SameTickDel = false;
			m_Processed = false;
			m_ProcessedAfterDelete = false;
		}
        public bool Processed
        {
            get
            {
                return m_Processed;
            }
            set
            {
                m_Processed = value;
            }
        }
        public bool ProcessedAfterDelete
        {
            get
            {
                return m_ProcessedAfterDelete;
            }
            set
            {
                m_ProcessedAfterDelete = value;
            }
        }
        public bool SameTickDel
        {
            get
            {
                return m_SameTickDel;
            }
            set
            {
                m_SameTickDel = value;
            }
        }
        public LogicEventType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        public List<object> Args
        {
            get
            {
                return m_Args;
            }
        }
        public void PushArg(object arg)
        {
            m_Args.Add(arg);
        }
	}
}
