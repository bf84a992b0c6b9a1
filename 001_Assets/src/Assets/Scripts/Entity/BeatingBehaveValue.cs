/*
 * Holds the per-hit reaction settings that Beatener.OnBeaten reads, and a lookup key that chooses
 * a table value by attacker type and damage type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class BeatingBehaveValue
    {
		public float m_fImpulseDistance = 0;
		public float m_fImpulseSpeed = 0;
		public float m_fAttackerPauseTime = 0;
		public float m_fBeatenerPauseTime = 0;
		public uint m_nShakeCameraTimes = 0;
		public float m_fShakeBeatenerTimeLength = 0;
		public float m_fShakeCameraAmplitude = 0.05f;
        public BeatenerBehaveType m_eBeatenBehaveType = BeatenerBehaveType.NORMAL;
        public SequenceSpeedOperateType m_eBeatenerSequenceSpeedOperateType = SequenceSpeedOperateType.NONE;
		public string m_sWave = string.Empty;
		public List<string> m_aBuffBeatenerSchoolType = new List<string>();
		/// <summary>
		/// 1 or more means the listed buffs always apply; below 1 it is the chance OnBeaten rolls
		/// against.
		/// </summary>
		public float m_fBuffRate = 1.0f;
		
		// buff id列表
		public List<uint> m_aBuffID = new List<uint>();
		
		#region 受击爆点
		public string m_sBeatingExplodeEffectType = string.Empty;
		public string m_sCritBeatingExplodeEffectType = string.Empty;
		#endregion
        
	}

    /// <summary>
    /// 受击发出者类型
    /// </summary>
    public class BeatingSenderTypeValue
    {
        public System.Type m_kAttackerType;
		public List<Damage_Type> m_eDamageType =new List<Damage_Type>();
		
		/// <summary>
		/// Scores each key: +2 if its damage list contains eDamageType, or +1 if the list is empty;
		/// +2 if the attacker type equals or derives from the key's type, or +1 if the key's type
		/// is null. The highest score wins and a tie keeps the key visited first. Any key beats the
		/// starting -1, so only an empty table returns default(T). E.g. for a Monster attacker with
		/// CRIT damage, key (Monster, no types) and key (no type, CRIT) both score 3.
		/// </summary>
		public static T GetEligibleValue<T>(Dictionary<BeatingSenderTypeValue, T> kBeatingValueTable, System.Type kAttackerEntityType, Damage_Type eDamageType )
		{	
			int nEligibleIndex = -1;
            BeatingSenderTypeValue kEligibleBeatingSenderTypeValue = null;
			foreach(BeatingSenderTypeValue kBeatingSenderTypeValue in kBeatingValueTable.Keys)
			{
				int nTempIndex = 0;
				if(kBeatingSenderTypeValue.m_eDamageType.Contains(eDamageType))
				{
					nTempIndex += 2;
				}
				else if(kBeatingSenderTypeValue.m_eDamageType.Count == 0)
				{
					nTempIndex++;
				}
				if(kAttackerEntityType.Equals(kBeatingSenderTypeValue.m_kAttackerType) 
					|| ((kBeatingSenderTypeValue.m_kAttackerType != null) && kAttackerEntityType.IsSubclassOf(kBeatingSenderTypeValue.m_kAttackerType)) )
				{
					nTempIndex += 2;
				}
				else if(kBeatingSenderTypeValue.m_kAttackerType == null)
				{
					nTempIndex++;
				}
				
				if(nTempIndex > nEligibleIndex)
				{
					kEligibleBeatingSenderTypeValue = kBeatingSenderTypeValue;
					nEligibleIndex = nTempIndex;
				}
			}
			if(kEligibleBeatingSenderTypeValue != null && kBeatingValueTable.ContainsKey(kEligibleBeatingSenderTypeValue))
			{
				return kBeatingValueTable[kEligibleBeatingSenderTypeValue];
			}
			return default(T);
		}
    }
}
