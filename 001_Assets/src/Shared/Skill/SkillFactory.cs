/*
 * Singleton registry of skill templates keyed by SkillId, plus a list of persistent attribute ids.
 * CreateSkill looks up a template and returns its Clone, which in turn reads this factory's
 * Creator to choose the instance it fills. GetSkillTemplet returns the shared template itself,
 * which SkillLogic reads for its condition checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
    public class SkillFactory : Singleton<SkillFactory>
    {
        private ISkillCreator m_creator;
        Dictionary<UInt32, Skill> m_skillTemplet = new Dictionary<uint, Skill>();

        List<UInt32> m_persistenceList = new List<UInt32>();

        public void AddTemplet(Skill skillTemplet)
        {
            // The first template per id wins; a later one with the same id is ignored.
            if (!m_skillTemplet.Keys.Contains(skillTemplet.SkillId))
            {
                m_skillTemplet.Add(skillTemplet.SkillId, skillTemplet);
            }
        }

        public void Clear()
        {
            // Only the templates are dropped; persistence ids and Creator are kept.
            m_skillTemplet.Clear();
        }

        public bool IsPersistenceAttribute(uint attributeId)
        {
            for (int i = 0; i < m_persistenceList.Count; i++)
            {
                if (m_persistenceList[i] == attributeId)
                {
                    return true;
                }
            }
            return false;
        }

        public void RegisterPersistenceAttribute(uint attributeId)
        {
            m_persistenceList.Add(attributeId);
        }

        public Skill GetSkillTemplet(uint skillId)
        {

            if (m_skillTemplet.Keys.Contains(skillId))
            {
                return m_skillTemplet[skillId];
            }
            return null;
        }

        public Skill CreateSkill(uint skillId)
        {
            var skillTemplet = GetSkillTemplet(skillId);
            if (skillTemplet == null)
            {
                // An unknown id throws instead of returning null.
                throw new Exception(string.Format("技能{0}不存在,创建技能失败", skillId));
            }
            return skillTemplet.Clone();
        }
        public ISkillCreator Creator
        {
            get
            {
                return m_creator;
            }
            set
            {
                m_creator = value;
            }
        }
    }
}
