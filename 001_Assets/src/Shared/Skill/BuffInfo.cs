/*
 * Pairs a buff id with a level, as listed by skills and segments; both are set at construction and
 * stay settable afterwards.
 */
using System;

namespace AssemblyCSharp
{
	public class BuffInfo
	{
		private UInt32 m_buffId;
		private UInt32 m_level;
		public BuffInfo(uint buffId, uint buffLevel)
		{
			m_buffId = buffId;
			m_level = buffLevel;
		}
        public UInt32 BuffId
        {
            get
            {
                return m_buffId;
            }
            set
            {
                m_buffId = value;
            }
        }
        public UInt32 Level
        {
            get
            {
                return m_level;
            }
            set
            {
                m_level = value;
            }
        }
	}
}
