/*
 * Holds one skill's table data plus its sequences, grouped by the skill level from which they
 * apply. AddSequence and AddSequenceName append into per-level lists. The getters pick the highest
 * start level not above the requested level through FindLevelKey, so levels between keys inherit
 * the lower entry. GetPrecacheResource resolves each chosen sequence through SequenceTable for a
 * given entity and collects its resources into the caller's dictionary.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 技能信息（SkillInfo 表的一项）：名字、图标、类型、冷却、范围，以及按技能等级划分的序列列表
    /// </summary>
    public class SkillInfo
    {
        public uint m_skillId;
        public uint m_skillType;
        public string m_skillName;
        public uint m_skillLevel;
        public string m_skillIcon;
        public string m_Describe = string.Empty;
        public BeatOperateType m_eOperateType;
        public float m_cdTime;
        public bool m_bAbleContinue;
        public float Range_X_Min;
        public float Range_X_Max;
        public float Range_Z;
        public bool m_interrupt;
        public float m_box_x;
        public float m_box_z;
        public float m_offset_x;
        public float m_offset_z;

        /// <summary>
        /// 开始使用的技能等级 -> 该等级起使用的序列（按 Order 排序）
        /// </summary>
        public Dictionary<uint, List<SeqInfo>> m_dicSequenceMap = new Dictionary<uint, List<SeqInfo>>();
        /// <summary>
        /// Parallel map of sequence names by start level. It is filled only by AddSequenceName,
        /// separately from m_dicSequenceMap, so its keys and lists can differ from that map's.
        /// </summary>
        private Dictionary<uint, List<string>> m_dicSequenceNameMap = new Dictionary<uint, List<string>>();

        public void AddSequence(SeqInfo kSeqInfo, uint uLevel)
        {
            // The first entry for a level creates its list; later ones append in call order, with
            // no sorting here.
            if (!m_dicSequenceMap.ContainsKey(uLevel))
            {
                m_dicSequenceMap.Add(uLevel, new List<SeqInfo>());
            }
            m_dicSequenceMap[uLevel].Add(kSeqInfo);
        }

        public void AddSequenceName(string sName, uint uLevel)
        {
            if (!m_dicSequenceNameMap.ContainsKey(uLevel))
            {
                m_dicSequenceNameMap.Add(uLevel, new List<string>());
            }
            m_dicSequenceNameMap[uLevel].Add(sName);
        }

        /// <summary>
        /// 技能等级使用的序列：不超过该等级的最高起始等级的序列
        /// </summary>
        public List<SeqInfo> GetSequenceList(uint uLevel)
        {
            uint uKey;
            if (FindLevelKey(m_dicSequenceMap.Keys, uLevel, out uKey))
            {
                // Returns the stored list itself, so a caller that edits it changes this skill's
                // data.
                return m_dicSequenceMap[uKey];
            }
            // No start level at or below uLevel gives a fresh empty list; for example, keys {2, 5}
            // with level 1.
            return new List<SeqInfo>();
        }

        public List<string> GetSequenceNameList(uint uLevel)
        {
            uint uKey;
            if (FindLevelKey(m_dicSequenceNameMap.Keys, uLevel, out uKey))
            {
                return m_dicSequenceNameMap[uKey];
            }
            return new List<string>();
        }

        /// <summary>
        /// 序列列表中当前序列的下一个序列，没有则为空串
        /// </summary>
        public string GetNextSequenceName(List<string> kSequenceNameList, string sCurrentSequenceName)
        {
            // IndexOf takes the first match. A name that is absent or last in the list yields an
            // empty string; for example, [A, B] with B.
            int nIndex = kSequenceNameList.IndexOf(sCurrentSequenceName);
            if (nIndex >= 0 && nIndex + 1 < kSequenceNameList.Count)
            {
                return kSequenceNameList[nIndex + 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// 技能该等级的序列要预加载的资源
        /// </summary>
        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, EntityData kEntityData, Type kEntityType, uint uLevel)
        {
            SequenceTable kSequenceTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            List<SeqInfo> kSeqList = GetSequenceList(uLevel);
            for (int i = 0; i < kSeqList.Count; i++)
            {
                SequenceValue kValue = kSequenceTable.GetSequenceValue(kSeqList[i].m_seqName, kEntityData, kEntityType);
                // Sequences with no value in SequenceTable for this entity are skipped.
                if (kValue != null)
                {
                    kValue.GetPrecacheResource(kPrecacheResourceTable);
                }
            }
        }

        private static bool FindLevelKey(IEnumerable<uint> kKeys, uint uLevel, out uint uKey)
        {
            bool bFound = false;
            // uKey stays 0 when nothing matches; callers go by the returned bool, since 0 can also
            // be a real start level.
            uKey = 0;
            foreach (uint uStartLevel in kKeys)
            {
                // Worked case: keys {1, 5, 10} and level 7. Key 1 is taken, 5 replaces it, and 10
                // is above 7, so the result is 5. Dictionary order does not matter, because each
                // key is compared with the best so far.
                if (uStartLevel <= uLevel && (!bFound || uStartLevel > uKey))
                {
                    uKey = uStartLevel;
                    bFound = true;
                }
            }
            return bFound;
        }
    }
}
