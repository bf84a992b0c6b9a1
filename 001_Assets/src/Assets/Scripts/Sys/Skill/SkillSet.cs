/*
 * Holds a character's skills keyed by skill id and tracks which one is the common attack. Skills
 * enter through AddSkill in one of three ways: directly, by id through the skill factory, or while
 * reading an archive. Each addition looks the id up in the skill info table, and an attack-type
 * skill's id becomes CommonAttack. Lookups, position search, attribute totals and formula
 * recomputation all walk the same dictionary. Clone rebuilds a new set through AddSkill.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
    // 技能集
    public class SkillSet
    {
        private Dictionary<uint, Skill> m_SkillDict = new Dictionary<uint, Skill>();
        /// <summary>
        /// Id of the latest added skill whose table type is the attack type; 0 until one is added,
        /// and removing or clearing skills leaves it unchanged.
        /// </summary>
        private uint comAttack;
       
        public SkillSet()
        {
           
        }

        public uint CommonAttack
        {
            get { return comAttack;  }
        }

        public void AddSkill(Skill skill)
        {
            // A duplicate id throws before the table lookup, so the set never holds two skills
            // with the same id.
            if (m_SkillDict.Keys.Contains(skill.SkillId))
            {
                throw new Exception("技能已存在,对象重复添加");
            }
            // A skill with no table row is still added but leaves CommonAttack alone; when several
            // attack-type skills are added, the last one wins.
            SkillInfo skillinfo=Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(skill.SkillId);
            if (skillinfo != null)
            {
                SkillType skilltype=(SkillType)skillinfo.m_skillType;
                if (skilltype == SkillType.SKILL_ATTACK)
                {           
                    comAttack = skill.SkillId;
                }
            }
            m_SkillDict.Add(skill.SkillId, skill);
        }

        public void AddSkill(uint skillId)
        {
            // Checked before the factory call so no skill object is created for an id already
            // present.
            if (m_SkillDict.Keys.Contains(skillId))
            {
                throw new Exception("技能已存在,对象重复添加");
            }
            Skill skill = Singleton<SkillFactory>.Instance.CreateSkill(skillId);
            AddSkill(skill);
        }

        public void RemoveSkill(uint skillId)
        {
            if (m_SkillDict.Keys.Contains(skillId))
            {
                m_SkillDict.Remove(skillId);
            }
        }

        public Skill GetSkill(uint skillId)
        {
            if (m_SkillDict.Keys.Contains(skillId))
            {
                return m_SkillDict[skillId];
            }
            return null;
        }

        public uint GetSkillCount()
        {
            return (uint)m_SkillDict.Keys.Count;
        }

        public void ClearSkills()
        {
            m_SkillDict.Clear();
        }

        public void Deserialize(MemoryArchive memoryArchive)
        {
            // Each record is a change-type byte, a skill id, then the skill's own data; the byte
            // is read to keep later reads aligned but is not acted on.
            uint skillcont = memoryArchive.GetUInt();
            for (int i = 0; i < skillcont; i++)
            {
                byte changeType = memoryArchive.GetByte();
                uint skillid = memoryArchive.GetUInt();       
                Skill skill = Singleton<SkillFactory>.Instance.CreateSkill(skillid);
                skill.DeSerialize(memoryArchive);
                // A duplicate id in the archive throws here, leaving the earlier records already
                // added.
                AddSkill(skill);          
            }
        }

        public Skill GetSkillByPosition(uint equipPos)
        {
            Dictionary<uint, Skill>.Enumerator it = m_SkillDict.GetEnumerator();
            while (it.MoveNext())
            {
                // Returns the first skill in dictionary enumeration order whose position attribute
                // equals equipPos, or null if none matches.
                if (it.Current.Value.GetAttribute("position").AttributeValue.AsInt() == equipPos)
                {
                    return it.Current.Value;
                }
            }
            return null;
        }

        // 功能： 获得技能集中 被动技能 和 诅咒 的属性总值
        public void GetCompoundAttribute(string attributeName, Variable variable)
        {
            Dictionary<uint, Skill>.Enumerator it = m_SkillDict.GetEnumerator();
            while (it.MoveNext())
            {
                Skill curSkill = it.Current.Value;

                // Only passive and curse skills contribute; a skill without the named attribute is
                // skipped.
                if (curSkill.GetAttribute("skilltype").AttributeValue.AsUInt() == (uint)SkillType.SKILL_PASSIVE)
                {
                    // 获得技能属性值
                    DynamicAttribute skill = curSkill.GetAttribute(attributeName);
                    if(skill != null)
                        variable += skill.AttributeValue;
                }

                if (curSkill.GetAttribute("skilltype").AttributeValue.AsUInt() == (uint)SkillType.SKILL_Curse)     //被动 ，诅咒 都属于增益属性
                {
                    // 获得技能属性值
                    DynamicAttribute skill = curSkill.GetAttribute(attributeName);
                    if (skill != null)
                        variable += skill.AttributeValue;
                }
                
            }
        }

        // 为每个技能计算公式属性的结果
        public void ComputeFomulaAttributeResult()
        {
            Dictionary<uint, Skill>.Enumerator it = m_SkillDict.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.ComputeFomulaAttributeResult();
            }
        }

        public SkillSet Clone()
        {
            SkillSet skillSet = new SkillSet();
            Dictionary<uint, Skill>.Enumerator it = m_SkillDict.GetEnumerator();
            while (it.MoveNext())
            {
                Skill skill = it.Current.Value;
                // Going through AddSkill means the copy's CommonAttack is rederived from the skill
                // info table rather than copied.
                skillSet.AddSkill(skill.Clone());
            }
            return skillSet;
        }

        public Dictionary<uint, Skill> SkillDict
        {
            get { return m_SkillDict; }
            // Replacing the dictionary bypasses AddSkill, so CommonAttack is not recomputed for
            // the new contents.
            set { m_SkillDict = value; }
        }
    }
}
