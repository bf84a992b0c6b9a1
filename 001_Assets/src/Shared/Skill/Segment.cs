/*
 * An attribute set that also lists buffs by id and level. Clone builds a new Segment with fresh
 * BuffInfo entries and a clone of each attribute, so the copy shares no BuffInfo with the source.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class Segment : AttributeSet
	{
		private List<BuffInfo> m_buffList = new List<BuffInfo>();
		public Segment()
		{
		}
		public void AddBuff(uint buffId, uint level)
		{
			BuffInfo aBuffInfo = new BuffInfo(buffId, level);
			m_buffList.Add(aBuffInfo);
		}
		public BuffInfo GetBuffByBuffId(uint buffId)
		{
			BuffInfo aBuffInfo = null;
			// The loop does not stop at a match, so with duplicate ids the last matching entry is
			// returned. When no entry matches, the result is null.
			for (int i = 0; i < m_buffList.Count; i++)
			{
				if (m_buffList[i].BuffId == buffId)
				{
					aBuffInfo = m_buffList[i];
				}
			}
			return aBuffInfo;
		}
		public int GetBuffCount()
		{
			return m_buffList.Count;
		}
		public Segment Clone()
		{
			Segment seg = new Segment();
			for(int i=0; i<m_buffList.Count; ++i)
			{
				seg.AddBuff(m_buffList[i].BuffId, m_buffList[i].Level);
			}
			var ie = this.AttributeDict.GetEnumerator();
			while (ie.MoveNext())
			{
				seg.AddAttribute(ie.Current.Value.Clone());
			}
			return seg;
		}
	}
}
