/*
 * Extends entity data with actor fields such as skills, move speed and collider values, and gives
 * each actor its own buff system. Init copies fields through the base and then resets MoveSpeed.
 * Update also advances the buffs. GetCompoundAttribute clones an attribute's stored value and lets
 * the buff set fold its effects into that copy, so the stored attribute is left unchanged.
 */
using System.Collections.Generic;

using UnityEngine;

namespace AssemblyCSharp
{
    //角色的属性信息，HP/等级
    //角色的基础信息: 外形，场景表现信息
    public class ActorData : EntityData
    {
        public uint ActorTemplateID;
        public uint ActorType;
        public string AiName;
        public float Height;
        public List<uint> SkillList;
        public float DefaultMoveSpeed;
        public float MoveSpeed;
        public float ShadowScale;
        public string OnBeatenSound;
        public Vector3 ColliderSize;
        public float ColliderLocationX;
        public FootstepInfo Footstep;
        public uint CommonAttack;
        public List<uint> EquitedSkills;
        public List<uint> EquitedGears;

        private BuffSystem m_kBuffSystem = new BuffSystem();

        public BuffSystem p_kBuffSystem
        {
            get { return m_kBuffSystem; }
            set { m_kBuffSystem = value; }
        }

        public override void Init(object dtContent)
        {
            base.Init(dtContent);
            // This runs after base.Init, so DefaultMoveSpeed already holds the copied value and
            // every actor starts at its default speed.
            MoveSpeed = DefaultMoveSpeed;
        }

        public override void Update(float fTimeElapse)
        {
            base.Update(fTimeElapse);
            m_kBuffSystem.Update(fTimeElapse);
        }


        /// <summary>
        /// 获取Actor的属性，合成表达式属性为最终值
        /// 属性 = 属性原始值+Buff属性
        /// </summary>
        public virtual Variable GetCompoundAttribute(string attributeName)
        {
            DynamicAttribute attribute = GetAttribute(attributeName);
            if (attribute == null)
            {

                // An unknown attribute name gives null rather than an error, so callers must check
                // the result.
                return null;
            }
            Variable compoundVariable = attribute.AttributeValue.Clone();

            if (p_kBuffSystem != null)
                p_kBuffSystem.p_kBuffSet.GetCompoundAttribute(attributeName, compoundVariable);

            return compoundVariable;
        }

        /// <summary>
        /// Returns exactly what GetCompoundAttribute returns. Because it is virtual, a subclass can
        /// add further terms.
        /// </summary>
        public virtual Variable GetFinalCompoundAttribute(string name)
        {
            Variable var = GetCompoundAttribute(name);
            return var;
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the lists and the buff system are shared
            // between the copy and the source.
            return MemberwiseClone();
        }
    }
}
