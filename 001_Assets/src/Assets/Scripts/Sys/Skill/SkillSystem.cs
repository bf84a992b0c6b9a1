/*
 * Wraps a player's skill set with an index of equipped skills and change events. Only the archive
 * constructor builds the skill set. It reads every skill, then indexes each skill whose skillpos
 * attribute is above zero. Later update records go through Deserialize, which adds, removes or
 * re-reads skills. After each change it raises OnSkillAdded, OnSkillRemoved or OnSkillChanged.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    //技能系统
    public class SkillSystem
    {
        //技能集
        private SkillSet m_skillSet;

        // 技能逻辑类
        private SkillLogic m_skillLogic;

        // 技能拥有者
        private PlayerData m_playerData;

        // 装备技能列表（技能ID，技能）
        private Dictionary<uint, Skill> m_equipSkillList = new Dictionary<uint, Skill>();

        #region 构造函数
        /// <summary>
        /// With this and the next constructor the skill set stays null until assigned through the
        /// SkillSet property, and Deserialize needs it set.
        /// </summary>
        public SkillSystem()
        {
        }

        public SkillSystem(PlayerData playerData)
        {
            m_playerData = playerData;
        }

        public SkillSystem(PlayerData playerData, MemoryArchive memoryArchive)
        {
            //技能拥有者
            m_playerData = playerData;

            m_skillSet = new SkillSet();
	        m_skillLogic = new SkillLogic();
            m_skillSet.Deserialize(memoryArchive);

            Dictionary<uint, Skill>.Enumerator it = m_skillSet.SkillDict.GetEnumerator();
	        while (it.MoveNext()) {
	            DynamicAttribute attr = it.Current.Value.GetAttribute("skillpos");
	            //装备上的技能放进装备技能list
                if (attr != null && attr.AttributeValue.AsUInt() > 0) {
	                // Keyed by the skillpos value, not the skill id; two equipped skills with the
	                // same position make Dictionary.Add throw here.
	                m_equipSkillList.Add(attr.AttributeValue.AsUInt(), it.Current.Value);
	            }
	        }
	        m_skillLogic = Singleton<SkillLogic>.Instance;

        }
        #endregion

        public event Action<uint> OnSkillAdded;  //技能添加

        public event Action<uint> OnSkillRemoved;  //技能删除

        //技能更改的回调参数：技能ID，旧技能，新技能
        public event Action<uint, Skill, Skill> OnSkillChanged;  //技能改变	

        /// <summary>
        /// Reads the common attack from the client's own player, not from this instance's skills.
        /// </summary>
        public uint GetAttackSkillId() {
            // 获取玩家通用技能id
            return GameClient.Instance.SelfPlayer.Data.CommonAttack;
        }

        public void Deserialize(MemoryArchive memoryArchive)
        {
            uint skillcount = memoryArchive.GetUInt();
            // Each record is a change-type byte and a skill id; only ECT_ADD and ECT_CHANGED
            // records carry skill data after the id, and other types read nothing more.
            for (int i = 0; i < skillcount; i++)
            {
                byte type = memoryArchive.GetByte();
                EChangedType changetype = (EChangedType)type;

                uint skillid = memoryArchive.GetUInt();

                switch (changetype)
                {
                    case EChangedType.ECT_NONE: 
                        break;
                    case EChangedType.ECT_ADD:
                        {
                            Skill skill = Singleton<SkillFactory>.Instance.CreateSkill(skillid);
                            // The skill is added before it reads its data, so a duplicate id
                            // throws before its data is consumed.
                            this.SkillSet.AddSkill(skill);


                            skill.DeSerialize(memoryArchive);
                            
                                
                            if (OnSkillAdded != null)
                            {
                                OnSkillAdded(skillid);
                            }
							break;
                        }
                    case EChangedType.ECT_DELETE:
                        {
		                    this.SkillSet.RemoveSkill(skillid);
                            if(OnSkillRemoved!=null)
                            {
                                OnSkillRemoved(skillid);
                            }
						break;
                        }
                    case EChangedType.ECT_CHANGED:
                        {
                            // The skill must already be in the set, otherwise GetSkill returns
                            // null and Clone throws; cloning first lets handlers see the old state
                            // beside the updated object.
                            Skill oldSkill = m_skillSet.GetSkill(skillid).Clone();
                            Skill newSkill = (Skill)this.SkillSet.GetSkill(skillid);
		                    newSkill.DeSerialize(memoryArchive);
                            
		                    if (OnSkillChanged!=null) {
			                    OnSkillChanged(skillid, oldSkill, newSkill);
		                    }
						break;
                        }
                    default: break;
                }
            }   
        }
        public SkillSystem Clone()
        {
            // The copy gets only cloned player data and a cloned skill set; its equip list starts
            // empty, and it has no skill logic or event subscribers.
            SkillSystem skillsys = new SkillSystem();
            PlayerData copyOfPlayerData = m_playerData.Clone();
            skillsys.m_playerData = copyOfPlayerData;
            skillsys.m_skillSet = m_skillSet.Clone();
            return skillsys;
        }

        public Dictionary<uint, Skill> EquipSkillList
        {
            get { return m_equipSkillList; }
        }
        public SkillSet SkillSet
        {
            get { return m_skillSet; }
            set { m_skillSet = value; }
        }

        public Skill GetBaseSkill()
        {
            Dictionary<uint, Skill>.Enumerator it = this.SkillSet.SkillDict.GetEnumerator();
            while (it.MoveNext())
            {
                // Returns the first skill, in dictionary enumeration order, whose position is
                // above the defense-skill position.
                int skillpos = it.Current.Value.GetAttribute("skillpos").AttributeValue.AsInt();
                if (skillpos > (int)SkillPosType.SKILLPOS_TYPE_DEFENSESKILL)
                    return it.Current.Value; //return skill in base skill position
            }
            return null;
        }

    }
}
