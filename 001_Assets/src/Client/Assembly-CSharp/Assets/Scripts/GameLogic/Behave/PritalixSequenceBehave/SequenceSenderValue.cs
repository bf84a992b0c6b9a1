/*
 * Describes when a sequence variant applies, by scope, school genres and entity type, and picks
 * the best-matching variant from a table keyed by these descriptions. A lone entry is returned as
 * it is. Otherwise each key is scored against the sender's school, the current world's scope and
 * the entity type, and the value of the highest-scoring key is returned.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace AssemblyCSharp
{
    public class SequenceSenderValue
    {
        public SequenceSenderValue()
        {   
        }

        public ScopeType m_eSenderInScopeType;

        public List<string> m_aGenreType = new List<string>();

        public Type m_kType;

        public static T GetEligibleSequenceValue<T>(Dictionary<SequenceSenderValue, T> kSequenceValueTable,EntityData kSenderData, Type kEntityType)
        {
            // A single entry is returned without checking any condition or reading the world.
            if (kSequenceValueTable.Count == 1)
            {
                Dictionary<SequenceSenderValue, T>.Enumerator kIter = kSequenceValueTable.GetEnumerator();

                while (kIter.MoveNext())
                {
                    return kIter.Current.Value;
                }
            }

           string sSchoolType = string.Empty;
           if (null != kSenderData)
           {           
                // For a player in demon form with a demon manager, the school comes from that
                // manager and matching uses Monster as the entity type.
                if (kSenderData.m_kEntity != null && kSenderData.m_kEntity is Player)
                {
                    Player player  = kSenderData.m_kEntity as Player;
                    if (player.Data.Demon && player.PlayerDemonMgr!=null)
                    {
                        sSchoolType = player.PlayerDemonMgr.m_sSchoolType;
                        kEntityType = typeof (Monster);
                    }
                }
                // Otherwise the school comes from the sender's schooltype attribute, and stays
                // empty when that is absent.
                if (sSchoolType == string.Empty)
                {
                    DynamicAttribute kCurrHpAttribute = kSenderData.GetAttribute("schooltype");
                    if (null != kCurrHpAttribute)
                    {
                         sSchoolType = kCurrHpAttribute.AttributeValue.AsString();
                    }
                }               
            }
            ScopeType eScopeType = ScopeType.EVERYWHERE;
            WorldType eWorldType = GameClient.Instance.p_kWorld.p_eWorldType;

            // The SCHOOL_PANDORA world counts as PEACE scope; every other world counts as BATTLE.
            switch (eWorldType)
            {
                case WorldType.SCHOOL_PANDORA:
                    eScopeType = ScopeType.PEACE;
                    break;

                default:
                    eScopeType = ScopeType.BATTLE;
                    break;
            }

            // Scope scores 1 for EVERYWHERE and 10 for a match; genres score 1 when empty and 2 on
            // a match; type scores 1 when null and 2 when equal. For example, a PEACE key in
            // Pandora with no genres and no type scores 12, beating an EVERYWHERE key with
            // matching genre and type at 5. Ties keep the key met first in enumeration, and since
            // the best starts at −1, any non-empty table yields a winner.
            int nHighestScore = -1;
            SequenceSenderValue kHighestScoreSequenceSenderValue = null;

            Dictionary<SequenceSenderValue, T>.Enumerator iter = kSequenceValueTable.GetEnumerator();

            while (iter.MoveNext())
            {
                int nScore = 0;

                if (iter.Current.Key.m_eSenderInScopeType == ScopeType.EVERYWHERE)
                {
                    nScore += 1;
                }

                else if (iter.Current.Key.m_eSenderInScopeType == eScopeType)
                {
                    nScore += 10;
                }

                if (iter.Current.Key.m_aGenreType.Count == 0)
                {
                    nScore += 1;
                }

                else if (iter.Current.Key.m_aGenreType.Contains(sSchoolType))
                {
                    nScore += 2;
                }

                if (iter.Current.Key.m_kType == null)
                {
                    nScore += 1;
                }
                
                else if (iter.Current.Key.m_kType.Equals(kEntityType))
                {
                    nScore += 2;
                }

                if (nScore > nHighestScore)
                {
                    kHighestScoreSequenceSenderValue = iter.Current.Key;
                    nHighestScore = nScore;
                }
            }

            if (kHighestScoreSequenceSenderValue != null)
            {
                T kProcedure = kSequenceValueTable[kHighestScoreSequenceSenderValue];
                return kProcedure;
            }

            // Reached only for an empty table.
            return default(T);
        }
    }
}
