/*
 * Holds the buffs on one actor, keyed by buff id with a list per id, and answers queries by
 * scanning every list: the largest life-steal rate, summed attribute values and the lowest damage
 * scale. AddBuff creates a buff through BuffFactory, ends any buffs already under that id, then
 * begins the new one and raises the performer's remove and add events. Update ticks each buff,
 * then ends and drops the ones whose time is over. ClearBuff, RemoveBuff, AddBuff and Update all
 * call Buff.End on a buff before they drop it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class BuffSet
    {
        /// <summary>
        /// Maps a buff id to the live buffs of that id. AddBuff leaves exactly one buff in the list
        /// it touches, but Update can leave a list empty without removing its key.
        /// </summary>
        Dictionary<uint,List<Buff>> m_kBuffTable = new Dictionary<uint, List<Buff>>();        

        /// <summary>
        /// Returns the same dictionary instance, not a copy, so callers such as BuffSystem see the
        /// live table and can change it.
        /// </summary>
        public Dictionary<uint,List<Buff>> p_kBuffTable
        {
            get { return m_kBuffTable; }
        }
        /// 计算吸血比率，如果有多个吸血BUFF则取最大的吸血比率
        public float GetAbsorbHPRate(string sSchoolType)
        {
            // The rate starts at 0, so a set with no buffs, or with only zero or negative rates,
            // yields 0. For example, rates of 0.1 and 0.25 give 0.25.
            float fMaxRate = 0f;
            foreach (var buffs in m_kBuffTable) 
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    float fRate = buffs.Value[i].GetAbsorbHPRate(sSchoolType);
                    if (fRate > fMaxRate)
                    {
                        fMaxRate = fRate;
                    }
                }            
            }

            return fMaxRate;
        }
        //是否有吸血BUFF
        public bool BeAbsorbHP()
        {
            foreach (var buffs in m_kBuffTable)
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    if (kBuff.m_bAbsorbHP)
                    {
                        return true;
                    }
                }
            }

            return false;
        }   

        /// <summary>
        /// Adds each buff's sName value onto kVariable and sums each buff's ratio attribute into
        /// one ratio. That ratio then scales the whole accumulated value, including what kVariable
        /// held on entry. For example, starting from 0 with values 10 and 5 and ratios 0.2 and 0.1,
        /// the result is 15 + 15 * 0.3 = 19.5.
        /// </summary>
        public bool GetCompoundAttribute(string sName, Variable kVariable)
        {
            bool bExist = false;
            float fRatio = 0;

            foreach (var buffs in m_kBuffTable) 
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    DynamicAttribute kAttribute = kBuff.GetAttribute(sName);
                    if (kAttribute != null)
                    {
                        kVariable += kAttribute.AttributeValue;
                        bExist = true;
                    }

                    // The ratio attribute name is the base name with a "buffratio" prefix, so
                    // "attack" becomes "buffratioattack".
                    string sRatioName = "buffratio" + sName;

                    DynamicAttribute kRatioAttr = kBuff.GetAttribute(sRatioName);
                    if (kRatioAttr != null)
                    {
                        fRatio += kRatioAttr.AttributeValue.AsFloat();                        
                    }
                }
            }

            // Ratios that sum to exactly zero skip scaling and do not by themselves mark the
            // attribute as present.
            if (!fRatio.Equals(0f))
            {
                kVariable += kVariable.AsFloat() * fRatio;
                bExist = true;
            }            

            return bExist;
        }

        //效率极低，不要轻易叫用！！！        
        public Variable GetCompoundAttribute(string sName)
        {
            // Accumulates into a fresh zero Variable and returns null rather than zero when no
            // buff contributed, so callers can tell an absent attribute from a zero one.
            Variable kRet = new Variable(0f);
            bool bExist = GetCompoundAttribute(sName,kRet);

            if(bExist )
            {
                return kRet;
            }            
            return null;
        }

        // 效率极低，不要轻易叫用！！！
        public DynamicAttribute GetOneAttribute(string sName)
        { 
            // Returns the first match in dictionary enumeration order, which Dictionary does not
            // guarantee. When several buffs define sName, which one wins is therefore not fixed.
            foreach (var buffs in m_kBuffTable) 
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    DynamicAttribute kAttribute = kBuff.GetAttribute(sName);
                    if (kAttribute != null)
                    {
                        return kAttribute;                        
                    }
                }
            }

            return null;
        }

        public void ClearBuff()
        {
            // Every buff is ended before the table is emptied. No OnRemoveBuff event is raised
            // here.
            foreach (var kItem in m_kBuffTable)
            {
                for (int i = 0; i < kItem.Value.Count; i++)
                {
                    kItem.Value[i].End();
                }
            }
            m_kBuffTable.Clear();  
        }

        // 把因为进入场景而被移除的Buff
        public void RemoveScenarioForbiddenBuff()
        {
            // Keys are collected and removed after the loop, because removing from a Dictionary
            // while enumerating it with foreach throws InvalidOperationException.
            List<uint> forremovebuffId = new List<uint>();
            foreach (var kItem in m_kBuffTable)
            {
                bool bRemoved = false;
                for (int i = 0; i < kItem.Value.Count; i++)
                {
                    bRemoved = kItem.Value[i].m_bScenarioRemoveSelf; 
                    if (bRemoved) kItem.Value[i].End();
                }

                if (bRemoved)
                {
                    forremovebuffId.Add(kItem.Key);
                }
            }
            for (int i = 0; i < forremovebuffId.Count; i++)
            {
                m_kBuffTable.Remove(forremovebuffId[i]);
            }
        }
        public void RemoveBuff(uint uBuffID)
        {
            // An unknown id does nothing. For a known id, every buff under it is ended and the key
            // is dropped, without raising OnRemoveBuff.
            if (m_kBuffTable.ContainsKey(uBuffID))
            {
                List<Buff> Buffs = m_kBuffTable[uBuffID];
                for (int i = 0; i < Buffs.Count; i++)
                {
                    Buffs[i].End();
                }
                m_kBuffTable.Remove(uBuffID);
            }
        }

        public void AddBuff(uint uBuffID, Performer kPerformer, Entity kSender, BERepeatAddOperate eRepeatOperate = BERepeatAddOperate.Replace)
        {
            // Refuse keeps the existing buff only when its list is non-empty, so an empty list
            // left behind by Update counts as absent. Any other mode falls through to replacing.
            if (eRepeatOperate == BERepeatAddOperate.Refuse && m_kBuffTable.ContainsKey(uBuffID) && m_kBuffTable[uBuffID].Count > 0)
            {
                return;
            }

            // When the factory yields no buff for the id, the method returns before touching the
            // table or raising events.
            Buff kBuff = BuffFactory.Instance.CreateBuff(uBuffID);
            if (kBuff == null)
            {            
                return;
            }

            kBuff.Initialize();
            // kSender must be non-null, because its id is read here.
            kBuff.m_uSenderID = kSender.p_uID;

            if (!m_kBuffTable.ContainsKey(uBuffID))
            {
                m_kBuffTable[uBuffID] = new List<Buff>();
            }
           
            List<Buff> buffs = m_kBuffTable[uBuffID];
            // Existing buffs of this id are ended and cleared before the new one is added, so
            // adding the same id again restarts it rather than stacking it. OnRemoveBuff fires
            // here even when the list was already empty.
            for (int i = 0; i < buffs.Count; i++)
            {
                buffs[i].End();
            }
            buffs.Clear(); 
            kPerformer.p_kEventCenter.OnRemoveBuff();

            // Update later reaches the event center through this field when the buff expires.
            kBuff.p_kPerformer = kPerformer;
            buffs.Add(kBuff);
            kBuff.Begin();

            kPerformer.p_kEventCenter.OnAddBuff();
        }

        public float GetDamageScale(ActorData kAttackerData)
        {
            // The result is the lowest scale among buffs that have a damage-scale table, starting
            // from 1, so scales above 1 never raise it. For example, 0.8 and 0.5 give 0.5. Each
            // table is looked up by the attacker's school type, then by its "Generic" entry, and
            // otherwise counts as 1.
            float fScale = 1f;
            string sAttackerType = string.Empty;
            foreach (var buffs in m_kBuffTable)
            {
                for (int i = 0; i < buffs.Value.Count; i++)
                {
                    Buff kBuff = buffs.Value[i];
                    if (kBuff.m_kDamageScaleTable.Count > 0)
                    {
                        // The attacker's school type is read on the first buff that needs it. If
                        // the attacker has no such attribute, the string stays empty, the read
                        // repeats for later buffs, and the empty key is looked up before
                        // "Generic".
                        if (sAttackerType == string.Empty)
                        {
                            DynamicAttribute kAttr = kAttackerData.GetAttribute("schooltype");
                            if (kAttr != null)
                            {
                                sAttackerType = kAttr.AttributeValue.AsString();
                            }
                        }

                        float fWeakenScale = 1.0f;
                        if (kBuff.m_kDamageScaleTable.ContainsKey(sAttackerType))
                        {
                            fWeakenScale = kBuff.m_kDamageScaleTable[sAttackerType];
                        }
                        else if (kBuff.m_kDamageScaleTable.ContainsKey("Generic"))
                        {
                            fWeakenScale = kBuff.m_kDamageScaleTable["Generic"];
                        }

                        if (fWeakenScale < fScale)
                        {
                            fScale = fWeakenScale;
                        }
                    }
                }
            }

            return fScale;
        }

        public void Update(float fTimeElipase)
        {
            foreach (var buffs in m_kBuffTable)
            {
                // An index is used because expired buffs are removed from the list inside the
                // loop. The index only advances when the current buff stays, so the next buff
                // slides into the same slot. Removing from the inner list does not change the
                // dictionary, so the outer foreach stays valid.
                int buffIndex = 0;
                while(buffIndex < buffs.Value.Count)
                {
                    Buff kBuff = buffs.Value[buffIndex];
                    kBuff.Update(fTimeElipase);   
                    if (kBuff.BeTimeOver())
                    {
                        kBuff.End();
                        buffs.Value.Remove(kBuff);
                        // The remove event is raised through the expired buff's own performer
                        // after End.
                        kBuff.p_kPerformer.p_kEventCenter.OnRemoveBuff();
                    }
                    else
                    {
                        buffIndex += 1;
                    }
                }                
            }
        }
    }
}
