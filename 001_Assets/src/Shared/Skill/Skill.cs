/*
 * Skill template data: an id, buffs, segments and the ids of prerequisite skills, plus attributes
 * from LogicObj. Clone, used by SkillFactory.CreateSkill, takes its new instance from
 * SkillFactory's Creator when one is set and otherwise constructs a plain Skill. It then adds new
 * BuffInfo entries, a clone of each segment and attribute, and the prerequisite ids into the new
 * skill's own list.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class Skill : LogicObj
    {
        private UInt32 m_skillId;

        private List<BuffInfo> m_skillBuffList = new List<BuffInfo>();

        private List<Segment> m_segmentList = new List<Segment>();

        private List<UInt32> m_dependSkillList = new List<uint>();

        public Skill(uint skillId)
        {
            this.SkillId = skillId;
        }

        public void AddBuff(BuffInfo buffInfo)
        {
            m_skillBuffList.Add(buffInfo);
        }

        public void AddBuff(uint id, uint level)
        {
            BuffInfo aBuffInfo = new BuffInfo(id, level);
            AddBuff(aBuffInfo);
        }

        public void AddSegment(Segment segment)
        {
            m_segmentList.Add(segment);
        }
        public int GetSegmentCount()
        {
            return m_segmentList.Count;
        }

        public void AddDependSkill(uint skillId)
        {
            m_dependSkillList.Add(skillId);
        }

        /// <summary>
        /// Ids are separated by colons, so "101:205" adds 101 and then 205. A null or empty string
        /// adds nothing. An empty or non-numeric token, as in "101::205", makes uint.Parse throw
        /// FormatException after the earlier ids were already added.
        /// </summary>
        public void ParseDependSkills(string dependSkillStr)
        {
            if (string.IsNullOrEmpty(dependSkillStr))
            {
                return;
            }
            string[] dependSkillArr = dependSkillStr.Split(':');
            if (dependSkillArr.Length > 0)
            {
                for (int i = 0; i < dependSkillArr.Length; i++)
                {
                    uint skillId = uint.Parse(dependSkillArr[i]);
                    this.AddDependSkill(skillId);
                }
            }
        }

        public Skill Clone()
        {
            Skill skill = null;
            if (SkillFactory.Instance.Creator != null)
            {
                // The creator's object receives all the copied data in place of a plain Skill.
                skill = SkillFactory.Instance.Creator.CreateObject(this.m_skillId);
            }
            else
            {
                skill = new Skill(this.m_skillId);
            }

            for (int i = 0; i < m_skillBuffList.Count; i++)
            {
                BuffInfo buffInfo = m_skillBuffList[i];
                skill.AddBuff(buffInfo.BuffId, buffInfo.Level);
            }
            for (int i = 0; i < m_segmentList.Count; i++)
            {
                Segment seg = m_segmentList[i];
                skill.AddSegment(seg.Clone());
            }

            for (int i = 0; i < m_dependSkillList.Count; i++)
            {
                skill.AddDependSkill(m_dependSkillList[i]);
            }

            //克隆属性
            var ie = this.AttributeDict.GetEnumerator();
            while (ie.MoveNext())
            {
                skill.AddAttribute(ie.Current.Value.Clone());
            }
            return skill;
        }

        public bool IsContainDependSkill(uint skillId)
        {
            for (int i = 0; i < m_dependSkillList.Count; i++)
            {
                if (m_dependSkillList[i] == skillId)
                {
                    return true;
                }
            }
            return false;
        }

        public UInt32 SkillId
        {
            get
            {
                return m_skillId;
            }
            set
            {
                m_skillId = value;
            }
        }

        /// <summary>
        /// The getter returns the live list. The setter replaces the list reference, so
        /// IsContainDependSkill and Clone read the new list from then on.
        /// </summary>
        public List<UInt32> DependSkillList
        {
            get
            {
                return m_dependSkillList;
            }
            set
            {
                m_dependSkillList = value;
            }
        }
    }
}
