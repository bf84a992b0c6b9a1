/*
 * Adds skill casting to a beatable entity. Beat checks the skill table and the cooldown, records
 * the skill and level, starts the skill's first sequence at time 0 and notifies m_dBeat.
 * TriggerNextSequence then chains the remaining sequences of the recorded skill. p_uSkillID and
 * p_bBeating report that skill only while its sequences are playing. GetCurrentSkillLevel supplies
 * the level used in skill formulas. The CdManager is ticked every Update and cleared on revive,
 * and animation clips for skill sequences are loaded into the performer when missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class Attacker : Beatener
	{
		/// <summary>
		/// uint.MaxValue means no skill has been cast yet.
		/// </summary>
		private uint		    m_uSkillID = uint.MaxValue;			//上次成功Beat的SkillID
		private uint            m_uSkillLevel = 1;					//上次成功Beat的技能等级
		public	bool		    m_bSkillNoCd = false;				//技能无冷却
		private CdManager       m_cdManager = null;                 //冷却管理器
		private List<uint>      m_deletingList = new List<uint>();
		public Action<uint>     m_dBeat = null;						//Attacker使用技能时起作用

        public Attacker(string sTemplate)
			: base(sTemplate)
        {
			m_cdManager = new CdManager(this);
        }

		public ActorData p_kAttackerValue
		{
			get
			{
				ActorData value = m_entityData as ActorData;
				return value;
			}
		}
		
        public uint p_uSkillID
        {
            // Returns the recorded skill only while the performer's current sequence belongs to
            // that skill at the recorded level. Otherwise it returns uint.MaxValue, even if the
            // skill was cast earlier.
            get
            {
                SkillInfoTable skillTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
                SkillInfo info = skillTable.Find(m_uSkillID);
                if (info != null)
                {
                    string name = p_kPerformerObject.p_sCurrentSequenceName;
                    bool isContain = info.GetSequenceNameList(m_uSkillLevel).Contains(name);
                    if (isContain)
                    {
                        return m_uSkillID;
                    }
                }
                return uint.MaxValue;
            }
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            m_cdManager.Tick(fDeltaTime);
        }

		//发动一个技能：如果发动成功(即CD不成立），返回true
		public bool Beat(uint uSkillID, uint uLevel)
		{
			bool ret = false;

			SkillInfo info = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(uSkillID);
			if(info == null)
				return ret;
			
			// No-cooldown mode neither checks nor starts a cooldown.
			if (m_bSkillNoCd)
			{
				m_uSkillID = uSkillID;
				m_uSkillLevel = uLevel;
				// Always starts from the first sequence listed for that level.
				string seqName = info.GetSequenceList(uLevel)[0].m_seqName;
				PerformSequence(seqName, 0);
				ret = true;
			}
			else
			{
				bool isOnCd = m_cdManager.IsSkillOnCd(uSkillID);
				if (!isOnCd)
				{
					m_uSkillID = uSkillID;
					m_uSkillLevel = uLevel;
					// The cooldown starts before the sequence plays. A skill still on cooldown
					// returns false and leaves the recorded skill and level unchanged.
					m_cdManager.StartSkillCd(uSkillID);
					string seqName = info.GetSequenceList(uLevel)[0].m_seqName;
					PerformSequence(seqName,0);//当前时间0
					ret = true;
				}
			}
			// m_dBeat is called only for a successful cast.
			if (ret)
			{
				if (m_dBeat != null)
					m_dBeat(uSkillID);
			}
			return ret;
		}

        //技能：串连动画
        public override void TriggerNextSequence(string sCurrentSequenceName)
        {
			SkillInfo info = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(m_uSkillID);
			if (info == null)
				return;
			List<string> seqList = info.GetSequenceNameList(m_uSkillLevel);
			// An empty name ends the chain and starts nothing.
			string nextSeqName = info.GetNextSequenceName(seqList, sCurrentSequenceName);
            if (nextSeqName != string.Empty)
            {
                PerformSequence(nextSeqName,0);//当前时间0
            }
        }

        protected override void OnAfterGenerateEntityObject()
        {
            base.OnAfterGenerateEntityObject();
            // Runs once the entity object exists, so clips can be added to its performer. The base
            // MergeSequenceResource does nothing.
            MergeSequenceResource();
        }
		//得到技能跟等级相关的值(在表达式中查询变量"level")
        public float GetSkillRelativeValue(string sExpression)
        {
            // For example, "level*2+10" with a current level of 3 evaluates to 16.
            Formula formula = new Formula(sExpression);

            uint uLevel = GetCurrentSkillLevel();
            formula.SetParamValue("level", uLevel);

            double kValue = formula.CalculateExpression();
            return (float)kValue;
        }
		//得到技能等级("level")字段
        public uint GetCurrentSkillLevel()
        {
            const uint defaultLevel = 1;

            // Falls back to level 1 in four cases: no skill cast yet, an entity that is neither
            // Monster nor Player, a skill not found (which is logged), or a skill with no level
            // attribute.
            uint uSkillID = m_uSkillID;
            if (uSkillID == uint.MaxValue)
                return defaultLevel;

            Skill skill = null;
            if (this is Monster)
            {
                skill = (Data as MonsterData).SkillSet.GetSkill(uSkillID);
            }
            else if (this is Player)
            {
				Player pPlayer = this as Player;
				// Demon players read the level from the skill template; other players read it from
				// their own skill system.
				if(pPlayer.Data.Demon)
				{
					skill = Singleton<SkillFactory>.Instance.GetSkillTemplet(uSkillID);
				}
				else
				{
					skill = (Data as PlayerData).SkillSys.SkillSet.GetSkill(uSkillID);
				}
			}
            else
            {
                return defaultLevel;
            }

            if (skill == null)
            {
                Debug.LogError("获取技能等级异常");
                return defaultLevel;
            }
            DynamicAttribute levelAttr = skill.GetAttribute("level");
            if (levelAttr != null)
            {
                uint uLevel = levelAttr.AttributeValue.AsUInt();
                return uLevel;
            }

            return defaultLevel;
        }
		//技能合并资源
        public virtual void MergeSequenceResource()
        {
        }
        //局部接口：技能合并Ressource
        protected void MergeSkillResource(SkillInfo kSkillInfo, uint uLevel)
        {
            if (kSkillInfo == null)
            {
                Debug.LogError("技能信息不存在");
                return;
            }
			List<SeqInfo> seqinfolist = kSkillInfo.GetSequenceList(uLevel);
			for (int i = 0; i < seqinfolist.Count; i++)
            {
				string seqName = seqinfolist[i].m_seqName ;
                MergeSequenceAnimateResource(seqName);
            }
        }
        protected void MergeSequenceAnimateResource(string sSequenceName)
        {
            SequenceTable kSequenceTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            SequenceValue value = kSequenceTable.GetSequenceValue(sSequenceName, this);
            if (value == null)
                return;

            Animation kSequenceAnim = p_kPerformerObject.p_kPerformerGameObject.animation;
            // Only missing clips are loaded. The clip is taken from the configured bundle and
            // added under the sequence's animation name, and a missing bundle or missing resource
            // name is logged.
            if (kSequenceAnim.GetClip(value.m_sAnimation) == null)
            {
                if (value.m_sResource != string.Empty)
                {
                    Animation bundleResObject = ResMgr.instance.LoadResourceFromBundle(value.m_sResource, value.m_sAnimation, false, typeof(Animation)) as Animation;
                    if (bundleResObject != null)
                    {
                        kSequenceAnim.AddClip(bundleResObject.clip, value.m_sAnimation);
                    }
                    else
                    {
                        Debug.LogError(string.Format("Sequence{0}无对应动画文件{1}", sSequenceName, value.m_sAnimation));
                    }
                }
                else
                {
                    Debug.LogError(string.Format("Sequence{0}未配置对应动画文件{1}", sSequenceName, value.m_sAnimation));
                }
            }
        }
        //技能：预加载资源
        protected void GetSkillResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, uint uSkillID, uint uLevel)
        {
            SkillInfoTable skillInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
            SkillInfo info = skillInfoTable.Find(uSkillID);
            if (info != null)
            {
                // Fills the caller's precache table for this entity type and skill level.
                info.GetPrecacheResource(kPrecacheResourceTable,Data, this.GetType(), uLevel);
            }
            else
            {
                Debug.LogError("技能信息不存在");
            }
        }

		public CdManager CDManager
		{
			get { return m_cdManager; }
		}
        //局部接口：角色死亡
        protected override void OnAlterLifeState(bool bAlive)
        {
            base.OnAlterLifeState(bAlive);
            // Reviving clears every cooldown; dying resumes a paused performer.
            if (bAlive == true)
            {
                m_cdManager.ClearCdSkills();
            }
            else
            {
                p_kPerformerObject.ResumePauseEntity();
            }
        }
        //判断Beat状态
        public bool p_bBeating
        {
            get
            {
                // True only while a sequence of the recorded skill is playing, as p_uSkillID
                // reports.
                bool ret = (p_uSkillID != uint.MaxValue);
                return ret;
            }
        }
    }
}
