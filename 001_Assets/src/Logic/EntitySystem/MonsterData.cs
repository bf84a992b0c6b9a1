/*
 * Monster entity data: a monster type and a skill set on top of actor data. Clone builds a fresh
 * instance through the factory's creator when one is registered, copies every attribute by cloning
 * it, and optionally clones the skill set. DeSerialize reads a count followed by that many
 * attribute records. It reuses attributes that already exist and creates missing ones through the
 * attribute factory.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class MonsterData : ActorData
    {
        #region Var

        public MONSTERTYPE MonsterType;

        private SkillSet m_skillSet = new SkillSet();

        #endregion

        public MonsterData()
        {

        }

        public MonsterData(uint id)
        {
            Id = id;
        }

        public MonsterData Clone(bool bCloneSkill = true)
        {
            MonsterData kMonsterData = null;
            // With no creator registered, the copy falls back to a plain MonsterData, so any
            // subclass type is not kept.
            if(Singleton<MonsterDataFactory>.Instance.Creator!=null)
                kMonsterData = Singleton<MonsterDataFactory>.Instance.Creator.CreateMonster(Id);
            else 
                kMonsterData = new MonsterData(Id);

            //属性
            Dictionary<string, DynamicAttribute>.Enumerator em = AttributeDict.GetEnumerator();
            while (em.MoveNext())
            {
                // Each attribute is cloned, so the copy and the source never share attribute
                // objects.
                kMonsterData.AddAttribute(em.Current.Value.Clone());
            }

            //技能
            if (bCloneSkill)
            {
				// When bCloneSkill is false, the copy keeps the skill set it was created with.
				kMonsterData.SkillSet = m_skillSet.Clone();
            }

            return kMonsterData;
        }

        #region 属性


        public SkillSet SkillSet
        {
            get { return m_skillSet; }
            set { m_skillSet = value; }
        }



        #endregion

        public override void ComputeFomulaAttributeResult()
        {
            base.ComputeFomulaAttributeResult();
            m_skillSet.ComputeFomulaAttributeResult();
        } 
        

        public override void DeSerialize(MemoryArchive stream)
        {
            // The stream holds a uint count, then for each attribute a uint id followed by that
            // attribute's own serialized data.
            uint ulCount = 0;
            ulCount = stream.GetUInt();
            for (int i = 0; i < ulCount; ++i)
            {
                uint ulAttributeID = stream.GetUInt();
                DynamicAttribute attrData = GetAttribute(ulAttributeID);
                if (attrData == null)
                {
                    // An id not yet present here is created and added before it is read, so later
                    // reads by id find it.
                    attrData = Singleton<AttributeFactory>.Instance.CreateAttribute(ulAttributeID);
                    AddAttribute(attrData);
                }
                attrData.DeSerialize(stream);
            }
        }
    }
}
