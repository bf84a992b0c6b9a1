/*
 * Holds the combat arithmetic: table-weighted additions for compound attributes, level-based base
 * damage, and hit rates. CompoundDependAttribute reads per-attribute weights from a compound table
 * kept in a static field. It adds weight times dependency value for each weight entry.
 * CalculateBaseDamage picks one of eight private curve functions by actor type and skill type.
 * Each curve evaluates a quadratic in level, scales it, floors it at a minimum and truncates it to
 * a whole number. The two hit-rate functions turn hit minus Jouk into a rate clamped to 0.05–0.98.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public static class ZWCalculateExpression
    {
        /// <summary>
        /// Set by the static initializer before the class is first used, so DataTableMgr must
        /// already hold the compound table by then; all later calls read this one instance.
        /// </summary>
        public static CompoundDataTable configDataTable = Singleton<DataTableMgr>.Instance.GetDataTable<CompoundDataTable>(DataTableName.COMPOUND_DATE_TABLE);

        //一级合成属性
        public static void CompoundDependAttribute(string attributeName, Variable baseVariable, Dictionary<string, Variable> dependParamList)
        {
            // When no entry comes back (null), baseVariable is left as it is.
            CompoundAttribute attr = configDataTable.GetCompoundAttribute(attributeName);
            if (attr != null)
            {
                foreach (KeyValuePair<string, float> ParamKeyValue in attr.DependParamDict)
                {
                    // A key missing from dependParamList makes the indexer throw
                    // KeyNotFoundException; a key present with a null value reaches the exception
                    // below.
                    if (dependParamList[ParamKeyValue.Key] == null)
                    {
                        throw new System.Exception("计算合成属性失败,依赖参数不存在");
                    }
                    else
                    {
                        float dependValue = dependParamList[ParamKeyValue.Key].AsFloat();
                        // Example: a weight of 0.5 for strength and a strength of 40 add 20 to
                        // baseVariable.
                        baseVariable += ParamKeyValue.Value * dependValue;
                    }
                }

            }
        }

        /// <summary>
        /// 102u goes to the CalMagician functions, 101u to CalSwordsmen, 103u to CalAssassin, and
        /// any other value to CalMonster.
        /// </summary>
        public static float CalculateBaseDamage(uint actorLevel, uint actorType, SkillType skillType)
        {
            // Skill types other than SKILL_ATTACK, SKILL_RANGE, SKILL_COMMON and SKILL_MOVE match
            // neither branch and return this 0.
            float CurEnergyHurt = 0.0f;
            //基础技能伤害
            if (skillType == SkillType.SKILL_ATTACK)
            {
                if (actorType == 102u)
                {
                    CurEnergyHurt = CalMagicianAttackDamage(actorLevel);
                }
                else if (actorType == 101u)
                {
                    CurEnergyHurt = CalSwordsmenAttackDamage(actorLevel);
                }
                else if (actorType == 103u)
                {
                    CurEnergyHurt = CalAssassinAttackDamage(actorLevel);
                }
                else
                {
                    CurEnergyHurt = CalMonsterAttackDamage(actorLevel);
                }
            }
            //技能伤害
            else if (skillType == SkillType.SKILL_RANGE
                || skillType == SkillType.SKILL_COMMON
                || skillType == SkillType.SKILL_MOVE
                )
            {
                if (actorType == 102u)
                {
                    CurEnergyHurt = CalMagicianSkillDamage(actorLevel);
                }
                else if (actorType == 101u)
                {
                    CurEnergyHurt = CalSwordsmenSkillDamage(actorLevel);
                }
                else if (actorType == 103u)
                {
                    CurEnergyHurt = CalAssassinSkillDamage(actorLevel);
                }
                else
                {
                    CurEnergyHurt = CalMonsterSkillDamage(actorLevel);
                }
            }


            return CurEnergyHurt;
        }

        //计算普通攻击伤害值
        static float CalSwordsmenAttackDamage(uint actorLevel)
        {
            // Two quadratics split at level 20. Level 10 gives (25.15 + 44.561 + 10.292) / 3 ≈
            // 26.67, returned as 26. Level 21 gives (54.90 + 412.10 - 244.33) / 3 ≈ 74.23,
            // returned as 74. Level 1 gives about 5.0, which is raised to the floor of 10.
            if (actorLevel > 20)
            {
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) / 3.0);
                // The int cast truncates, so the float result is always a whole number; anything
                // below 10 becomes 10.
                return (int)(value >= 10.0f ? value : 10.0f);
            }
            else
            {
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) / 3.0);
                return (int)(value >= 10.0f ? value : 10.0f);
            }
        }

        //战士技能攻击力
        static float CalSwordsmenSkillDamage(uint actorLevel)
        {
            if (actorLevel > 20)
            {
                // Skill variant: the same curve times 0.9 with a floor of 9; level 10 gives 80.003
                // * 0.9 / 3 ≈ 24.0, returned as 24.
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) * 0.9 / 3.0);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
            else
            {
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) * 0.9 / 3.0);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
        }

        // 法师普通攻击力
        static float CalMagicianAttackDamage(uint actorLevel)
        {
            if (actorLevel > 20)
            {
                // Scales the swordsman curve by 1.5 / 1.8; at level 10, 80.003 / 1.8 * 1.5 / 3 ≈
                // 22.22, returned as 22.
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) / 1.8 * 1.5 / 3.0);
                return (int)(value >= 10.0f ? value : 10.0f);
            }
            else
            {
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) / 1.8 * 1.5 / 3.0);
                return (int)(value >= 10.0f ? value : 10.0f);
            }
        }
        //法师技能攻击力
        static float CalMagicianSkillDamage(uint actorLevel)
        {
            if (actorLevel > 20)
            {
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) / 1.8 * 1.5 * 0.9 / 3.0);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
            else
            {
                // Same factors as the upper branch in another order; the product matches up to
                // floating-point rounding.
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) / 1.8 * 1.5 / 3.0 * 0.9);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
        }

        //刺客普通攻击力
        static float CalAssassinAttackDamage(uint actorLevel)
        {
            if (actorLevel > 20)
            {
                // Uses 1.5 / 2.0 of the base curve; level 10 gives 80.003 / 2 * 1.5 / 3 ≈ 20.0,
                // returned as 20.
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) / 2.0 * 1.5 / 3.0);
                return (int)(value >= 10.0f ? value : 10.0f);
            }
            else
            {
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) / 2.0 * 1.5 / 3.0);
                return (int)(value >= 10.0f ? value : 10.0f);
            }
        }
        //刺客技能攻击力
        static float CalAssassinSkillDamage(uint actorLevel)
        {
            if (actorLevel > 20)
            {
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) / 2.0 * 1.5 * 0.9 / 3.0);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
            else
            {
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) / 2.0 * 1.5 / 3.0 * 0.9);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
        }
        //怪物普通攻击力
        static float CalMonsterAttackDamage(uint actorLevel)
        {
            if (actorLevel > 20)
            {
                // Divides the curve by 6, half the swordsman value; level 10 gives 80.003 / 6 ≈
                // 13.33, returned as 13.
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) / 6.0);
                return (int)(value >= 10.0f ? value : 10.0f);
            }
            else
            {
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) / 6.0);
                return (int)(value >= 10.0f ? value : 10.0f);
            }
        }

        //怪物技能攻击力
        static float CalMonsterSkillDamage(uint actorLevel)
        {
            if (actorLevel > 20)
            {
                // Takes 0.15 of the curve (/ 2 * 0.9 / 3); level 10 gives ≈ 12.0, returned as 12,
                // with a floor of 9.
                float value = (float)((0.1245 * actorLevel * actorLevel + 19.624 * actorLevel - 244.33) / 2.0 * 0.9 / 3.0);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
            else
            {
                float value = (float)((0.2515 * actorLevel * actorLevel + 4.4561 * actorLevel + 10.292) / 2.0 * 0.9 / 3.0);
                return (int)(value >= 9.0f ? value : 9.0f);
            }
        }

        public static float CalculateAttackHitrate(float actorHit, float beatenActorJouk, uint actorLevel, uint beatenActorLevel)
        {
            int highlevel = 200;
            // Only a level advantage counts: each level above the target adds 200, and a level
            // deficit adds 0. The int casts let the difference go negative instead of wrapping as
            // uint.
            float addhit =  ((((int)actorLevel - (int)beatenActorLevel) * highlevel) >= 0 ? ((int)actorLevel - (int)beatenActorLevel) * highlevel : 0);

            // A 100% base plus (hit - Jouk + level bonus) in units of 1/10000. With hit 500, Jouk
            // 3000 and levels 12 vs 10, this is 1 + (500 - 3000 + 400) / 10000 = 0.79.
            float value = 1 + (actorHit - beatenActorJouk + addhit) / 10000.0f;
            float maxvalue = 0.05f >= value ? 0.05f : value;   //最低命中5%

            float Max = 0.98f;
            // Applied after the 0.05 floor, so the result lies in [0.05, 0.98]; equal hit and Jouk
            // give 1.0, which becomes 0.98.
            float minvalue = Max <= maxvalue ? Max : maxvalue; //最大命中98%

            return minvalue;
        }

        /// <summary>
        /// Same formula and clamp without the level bonus; hit 1000 against Jouk 10000 gives 1 -
        /// 0.9 = 0.1.
        /// </summary>
        public static float CalculateSkillHitrate(float actorHit, float beatenJouk)
        {
            float value = 1 + ((actorHit - beatenJouk) / 10000.0f);
            float maxvalue = 0.05f >= value ? 0.05f : value;   //最低命中5%

            float Max = 0.98f;
            float minvalue = Max <= maxvalue ? Max : maxvalue; //最大命中98%
            return minvalue;
        }
    }
}
