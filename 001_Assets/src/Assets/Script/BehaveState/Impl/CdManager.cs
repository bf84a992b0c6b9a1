/*
 * Tracks remaining cooldown per skill ID. StartSkillCd loads the time from the skill table, and
 * Tick counts every entry down and drops the ones that finish. A skill is on cooldown exactly
 * while it has an entry.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 技能冷却管理: 技能发动后按技能信息表的冷却时间计时
    /// </summary>
    public class CdManager
    {
        private Dictionary<uint, float> m_kRemainCdTimeTable = new Dictionary<uint, float>();   //技能剩余冷却时间
        private List<uint> m_aOverSkill = new List<uint>();

        public CdManager(Attacker kAttacker)
        {
        }

        public void Tick(float fDeltaTime)
        {
            if (m_kRemainCdTimeTable.Count == 0)
            {
                return;
            }
            // Loops over a copy of the keys so the table itself can be updated during the pass.
            List<uint> aSkillID = new List<uint>(m_kRemainCdTimeTable.Keys);
            for (int i = 0; i < aSkillID.Count; i++)
            {
                float fRemainTime = m_kRemainCdTimeTable[aSkillID[i]] - fDeltaTime;
                // An entry with 0.3 left and a 0.5 step reaches -0.2 and is removed rather than
                // kept at a negative value.
                if (fRemainTime <= 0f)
                {
                    m_aOverSkill.Add(aSkillID[i]);
                }
                else
                {
                    m_kRemainCdTimeTable[aSkillID[i]] = fRemainTime;
                }
            }
            for (int i = 0; i < m_aOverSkill.Count; i++)
            {
                // Removal waits until after the pass, collected in m_aOverSkill, which is then
                // cleared for reuse.
                m_kRemainCdTimeTable.Remove(m_aOverSkill[i]);
            }
            m_aOverSkill.Clear();
        }

        public bool IsSkillOnCd(uint uSkillID)
        {
            return m_kRemainCdTimeTable.ContainsKey(uSkillID);
        }

        //开始技能冷却
        public void StartSkillCd(uint uSkillID)
        {
            SkillInfo kSkillInfo = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(uSkillID);
            if (kSkillInfo == null)
            {
                return;
            }
            float fCdTime = kSkillInfo.m_cdTime;
            // A missing skill or a zero cooldown adds nothing and leaves any running entry
            // untouched. A positive cooldown restarts the full time.
            if (fCdTime > 0f)
            {
                m_kRemainCdTimeTable[uSkillID] = fCdTime;
            }
        }

        public float GetSkillRemainCdTime(uint uSkillID)
        {
            float fRemainTime = 0f;
            m_kRemainCdTimeTable.TryGetValue(uSkillID, out fRemainTime);
            return fRemainTime;
        }

        //清除所有技能冷却(复活时)
        public void ClearCdSkills()
        {
            m_kRemainCdTimeTable.Clear();
        }
    }
}
