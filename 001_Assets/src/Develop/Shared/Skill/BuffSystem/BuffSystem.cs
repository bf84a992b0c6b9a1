/*
 * Wraps one BuffSet, forwards the per-frame tick to it, and derives combined actor state from
 * every live buff. Any DISABLE buff blocks control, any INVISIBLE buff hides the entity, any
 * confusing buff confuses, and alpha is the lowest among all buffs. With no buffs, the results are
 * controllable, visible, not confused, alpha 1 and effect type NONE.
 */
using System;

namespace AssemblyCSharp
{
    public class BuffSystem
    {
        BuffSet m_kBuffSet = new BuffSet();            

        public BuffSet p_kBuffSet           
        {
            get { return m_kBuffSet; }
        }
        
        public void Update(float fTimeElapse)
        {
            m_kBuffSet.Update(fTimeElapse);
        }

        //是否正处于控制状态
        public bool BeAbleControl()
        {
            foreach (var buffs in m_kBuffSet.p_kBuffTable)
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    // Returns false on the first buff whose control state is DISABLE, however many
                    // other buffs allow control.
                    if (kBuff.p_eBuffControlState == BuffControlState.DISABLE)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        //表现上是否可见
        public bool BeVisibleInEntityView()
        {
            foreach (var buffs in m_kBuffSet.p_kBuffTable)
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    if (kBuff.p_eVisibleInEntityViewState == VisibleInEntityViewState.INVISIBLE)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        //获取各BUFF混合后透明度
        public float GetAlpha()
        {
            // Starting at 1 means a buff alpha above 1 can never raise the result. For example,
            // buffs at 0.6 and 0.3 give 0.3.
            float fAlpha = 1;           
            foreach (var buffs in m_kBuffSet.p_kBuffTable)
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    if(kBuff.p_fAlpha< fAlpha)
                    {
                        fAlpha = kBuff.p_fAlpha;
                    }
                }
            }

            return fAlpha;
        }

        // 是否处于混乱状态
        public bool BeConfused()
        {
            foreach (var buffs in m_kBuffSet.p_kBuffTable)
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    if (kBuff.m_bConfused)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

		public BUFFEffectType GetBuffEffectType()
		{
			// Takes the value from the first buff holding "buffeffecttype" in dictionary
			// enumeration order. Enum.Parse is case-sensitive and throws ArgumentException if the
			// string names no BUFFEffectType member.
			DynamicAttribute kAttribute = m_kBuffSet.GetOneAttribute("buffeffecttype");
			if (kAttribute != null)
			{
				string sValue = kAttribute.AttributeValue.AsString();
				BUFFEffectType type = (BUFFEffectType)Enum.Parse(typeof(BUFFEffectType), sValue);
				return type;
			}
			return BUFFEffectType.NONE;
		}
    }
}
