/*
 * Sets up the starting capability lists for an entity. The constructor fills three public lists:
 * two behave states (BEATEN, DIE), three beat operate types and three beaten result types. Callers
 * can read these lists or add to them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	//实体可以执行的BehaveState
    public class AbleBehaveStateSet
    {
		public AbleBehaveStateSet()
        {
			m_aAbleBehaveStateType.Add(BehaveStateType.BEATEN);
			m_aAbleBehaveStateType.Add(BehaveStateType.DIE);

			m_aBeatOperateType.Add(BeatOperateType.CONTINUE);
			m_aBeatOperateType.Add(BeatOperateType.INDEPENDENT);
			m_aBeatOperateType.Add(BeatOperateType.PERSIST);

			m_aBeatenResultType.Add(BeatenResultType.EFFECT);
			m_aBeatenResultType.Add(BeatenResultType.DAMAGE);
			m_aBeatenResultType.Add(BeatenResultType.BEHAVE);
        }

		public List<BehaveStateType> m_aAbleBehaveStateType = new List<BehaveStateType>();
		public List<BeatOperateType> m_aBeatOperateType = new List<BeatOperateType>();
		public List<BeatenResultType> m_aBeatenResultType = new List<BeatenResultType>();
    }
}
