/*
 * Carries the result of one damage calculation: a final amount and a Damage_Type outcome, plus two
 * public crit and exposure flags.
 */
namespace AssemblyCSharp
{
    public class DamageInfo
    {
        // 最终伤害值
        private float m_finalDamage;
        // 伤害类型
        private Damage_Type m_damageType;
        // 是否暴击
        public bool m_bCrited = false;
        // 是否暴露护甲
        public bool m_bExposeAmor = false;

        /// <summary>
        /// The parameterless form leaves damage at 0 and the type at its default. GetDamageInfo
        /// fills both through the properties and leaves the flags false.
        /// </summary>
        public DamageInfo()
        {

        }

        public DamageInfo(float finalDamageNum, Damage_Type damageType)
        {
            m_finalDamage = finalDamageNum;
            m_damageType = damageType;
        }

        /// <summary>
        /// 最终伤害值
        /// </summary>
        public float FinalDamage
        {
            get { return m_finalDamage; }
            set { this.m_finalDamage = value; }
        }

        /// <summary>
        /// 伤害类型
        /// </summary>
        public Damage_Type DamageType
        {
            get { return m_damageType; }
            set { this.m_damageType = value; }
        }
    }
}
