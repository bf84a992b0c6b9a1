/*
 * Works out the result of one attack by an attacker on a target and returns it as a DamageInfo.
 * GetDamageInfo makes three separate random checks in order: hit, armour exposure and crit. Each
 * check compares a clamped rate, built from the two actors' attributes, against a Unity random
 * roll. A miss returns at once. Otherwise the base damage from CalBaseDamage is replaced by the
 * CalExposeArmorDamage result when armour is exposed, multiplied by 1.75 on a crit, and finally
 * scaled by the selfdamagescale attribute of kBeatenerSkill when present. The only instance state
 * written is the last exposure damage, which each exposing call overwrites.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class CalculateDamage
    {
        // 最小暴露率
        private const float MIN_EXPOSE_ARMOR_RATE = 0.005f;
        // 最小暴击率
        private const float MIN_CRIT_RATE = 0.005f;

        // 暴击伤害值
        private float m_critDamage = 0.0f;
        // 暴露伤害值
        private float m_exposeArmorDamage = 0.0f;

        public CalculateDamage()
        {
        }

        /// <summary>
        /// 获取选定目标伤害值
        /// </summary>
        /// <returns></returns>
        public DamageInfo GetDamageInfo(ActorData hitActor, ActorData onbeatenActor, Skill skillInfo, SkillType skillType, Skill kBeatenerSkill)
        {
            // 最终伤害信息
            DamageInfo finalDamageInfo = new DamageInfo();

            // 判断是否命中
            if (!IsHitTarget(hitActor, onbeatenActor, skillType))
            {
                // A miss skips all damage work, including the selfdamagescale step below, and
                // reports zero damage.
                finalDamageInfo.DamageType = Damage_Type.MISS;
                finalDamageInfo.FinalDamage = 0;
                return finalDamageInfo;
            }

            // 计算伤害基数
            float baseDamageNum = CalBaseDamage(hitActor, onbeatenActor, skillType, skillInfo);

            // 是否暴露护甲
            bool bExposeArmor = IsExposeArmor(hitActor, onbeatenActor);

            // 是否暴击
            bool bCrit = IsCrit(hitActor, onbeatenActor, skillType);
            // The four branches cover every pair of roll results. Exposure replaces the base value
            // with a separately computed one rather than adding to it. A crit multiplies whichever
            // value applies by 1.75, so a value of 200 becomes 350.
            if (!bExposeArmor && !bCrit)//不暴露不暴击
            {
                finalDamageInfo.DamageType = Damage_Type.NORMAL;
                finalDamageInfo.FinalDamage = baseDamageNum;
            }
            else if (bExposeArmor && !bCrit)//暴露不暴击
            {
                // Exposure damage is worked out again with its own random factors, so it is not
                // derived from baseDamageNum. It also lacks the buff damage scale that
                // CalBaseDamage applies.
                m_exposeArmorDamage = CalExposeArmorDamage(hitActor, onbeatenActor, skillType, skillInfo);
                finalDamageInfo.DamageType = Damage_Type.EXPOSEARMOR;
                finalDamageInfo.FinalDamage = m_exposeArmorDamage;
            }
            else if (!bExposeArmor && bCrit)//不暴露暴击
            {
                finalDamageInfo.DamageType = Damage_Type.CRIT;
                finalDamageInfo.FinalDamage = baseDamageNum * 1.75f;
            }
            else if (bExposeArmor && bCrit)//暴露且暴击
            {
                m_exposeArmorDamage = CalExposeArmorDamage(hitActor, onbeatenActor, skillType, skillInfo);
                finalDamageInfo.DamageType = Damage_Type.EXPOSEARMORANDCRIT;
                finalDamageInfo.FinalDamage = m_exposeArmorDamage * 1.75f;
            }

            // The scale comes from the skill passed as kBeatenerSkill, not from skillInfo. For
            // example, a FinalDamage of 350 with selfdamagescale 0.5 ends at 175. Without that
            // skill or attribute the damage is left unchanged.
            if(kBeatenerSkill != null)
            {
                DynamicAttribute scaleDynAttr = kBeatenerSkill.GetAttribute("selfdamagescale");
                if (scaleDynAttr != null)
                {
                    float fSelfDamageScale = scaleDynAttr.AttributeValue.AsFloat();
                    finalDamageInfo.FinalDamage = finalDamageInfo.FinalDamage * fSelfDamageScale;
                }
            }

            return finalDamageInfo;
        }


        /// <summary>
        /// 是否命中
        /// </summary>
        /// <param name="hitActor"></param>
        /// <param name="onbeatenActor"></param>
        /// <returns></returns>
        private bool IsHitTarget(ActorData hitActor, ActorData onbeatenActor, SkillType skillType)
        {
            // 取随机0-1
            float probability = UnityEngine.Random.value;

            // 取命中值
            float valueHit = (float)hitActor.GetFinalCompoundAttribute("hit").AsFloat();
            // Both levels are read on every call, but only the SKILL_ATTACK formula uses them.
            uint u32ValueAttackerLevel = hitActor.GetAttribute("level").AttributeValue.AsUInt();
            // 取闪避值
            float valueJouk = (float)onbeatenActor.GetFinalCompoundAttribute("jouk").AsFloat();
            uint u32ValueTargetLevel = onbeatenActor.GetAttribute("level").AttributeValue.AsUInt();

            // 计算命中率
            float valueHitRate = 0;
            // Basic attacks use the level-aware attack formula, and the three listed skill types
            // use the skill formula from hit and dodge alone. Any other skill type gets a rate of
            // 1, which always passes because Random.value never exceeds 1.
            if (skillType == SkillType.SKILL_ATTACK)
            {
                valueHitRate = (float)ZWCalculateExpression.CalculateAttackHitrate(valueHit,valueJouk,u32ValueAttackerLevel,u32ValueTargetLevel);
            }
            else if(skillType == SkillType.SKILL_COMMON || skillType == SkillType.SKILL_MOVE || skillType == SkillType.SKILL_RANGE)
            {
                valueHitRate = (float)ZWCalculateExpression.CalculateSkillHitrate(valueHit, valueJouk);
            }
            else
            {
                valueHitRate = 1;
            }
           
            // 判断是否命中
            return valueHitRate >= probability;
        }

        /// <summary>
        /// 是否暴露护甲
        /// </summary>
        /// <param name="hitActor"></param>
        /// <param name="onbeatenActor"></param>
        /// <returns></returns>
        private bool IsExposeArmor(ActorData hitActor, ActorData onbeatenActor)
        {
            // 取随机0-1
            float probability = UnityEngine.Random.value;

            // 取等级差bouns(策划可调)
            uint valueLevelBouns = 150;
            // 取破甲
            float valueBreakArmor = (float)hitActor.GetFinalCompoundAttribute("penetration").AsFloat();
            // 取装甲
            float valueArmor = onbeatenActor.GetFinalCompoundAttribute("shield").AsFloat();
            // 取攻击者等级
            uint u32ValueAttackerLevel = hitActor.GetAttribute("level").AttributeValue.AsUInt();
            // 取承受者等级
            uint u32ValueTargetLevel = onbeatenActor.GetAttribute("level").AttributeValue.AsUInt();
            // 计算暴露护甲率
            float valueExActorRate = (valueBreakArmor - valueArmor + (int)((u32ValueAttackerLevel - u32ValueTargetLevel) * valueLevelBouns)) / 10000;
            // 修正
            float fExActorRate = (valueExActorRate > MIN_EXPOSE_ARMOR_RATE) ? valueExActorRate : MIN_EXPOSE_ARMOR_RATE;
            // The rate is (penetration - shield + level difference × 150) / 10000, held within
            // 0.005 to 1. Example: penetration 300, shield 100 and an attacker two levels above
            // the target give (300 - 100 + 300) / 10000 = 0.05, a 5% chance. A negative result
            // still leaves a 0.5% chance.
            float fValidExactRate = (1 <= fExActorRate) ? 1 : fExActorRate;
            // 判断是否暴露护甲
            return fValidExactRate >= probability;
        }

        /// <summary>
        /// 是否暴击
        /// </summary>
        /// <param name="hitActor"></param>
        /// <param name="onbeatenActor"></param>
        /// <returns></returns>
        private bool IsCrit(ActorData hitActor, ActorData onbeatenActor, SkillType skillType)
        {
            // 取0-1随机
            float proBability = UnityEngine.Random.Range(0f, 1f);

            // 取爆发
            float valueErupt = hitActor.GetFinalCompoundAttribute("erupt").AsFloat();
            // 取攻击者等级
            uint u32ValueAttackerLevel = hitActor.GetAttribute("level").AttributeValue.AsUInt();
            // 取坚韧
            float valueTenacity = onbeatenActor.GetFinalCompoundAttribute("tenacity").AsFloat();
            // 取承受者等级
            uint u32ValueTargetLevel = onbeatenActor.GetAttribute("level").AttributeValue.AsUInt();

            // 计算暴击率
            float valueExposeProbability = 0;

            // 物理技能
            if (skillType == SkillType.SKILL_ATTACK)
            {
                // 等级差bouns(策划设定可调节)
                uint valueLevelBouns = 80;
                // Same shape as the exposure rate, but using erupt against tenacity and 80 per
                // level. Erupt 500, tenacity 200 and one level above the target give (300 + 80) /
                // 10000 = 0.038, held at least at 0.005.
                float valueTmp = (valueErupt - valueTenacity + (int)((u32ValueAttackerLevel - u32ValueTargetLevel) * valueLevelBouns)) / 10000 < 0.005f ? 0.005f : (valueErupt - valueTenacity + (int)((u32ValueAttackerLevel - u32ValueTargetLevel) * valueLevelBouns)) / 10000;
                // valueTmp is already at least 0.005, so this only caps it at 1.
                valueExposeProbability = valueTmp >= 1 ? 1 : valueTmp;
            }
            // 法术技能
            else if (skillType == SkillType.SKILL_COMMON || skillType == SkillType.SKILL_MOVE || skillType == SkillType.SKILL_RANGE)
            {
                // 等级差bouns(策划设定可调节)
                uint valueLevelBouns = 80;
                // The spell branch repeats the same formula and bonus. Skill types outside both
                // branches leave the rate at 0, so they crit only when the inclusive Random.Range
                // roll is exactly 0.
                float valueTmp = (valueErupt - valueTenacity + (int)((u32ValueAttackerLevel - u32ValueTargetLevel) * valueLevelBouns)) / 10000 < 0.005f ? 0.005f : (valueErupt - valueTenacity + (int)((u32ValueAttackerLevel - u32ValueTargetLevel) * valueLevelBouns)) / 10000;
                valueExposeProbability = valueTmp >= 1 ? 1 : valueTmp;
            }

            // 判断是否暴击
            return valueExposeProbability >= proBability;
        }

        
        /// <summary>
        /// 计算伤害基数
        /// </summary>
        /// <param name="hitActor"></param>
        /// <param name="onbeatenActor"></param>
        /// <returns></returns>
        private float CalBaseDamage(ActorData hitActor, ActorData onbeatenActor, SkillType skillType, Skill skillInfo)
        {
            // The formula base is rolled once with a ±5% factor. It acts as a floor, because the
            // method keeps the larger of it and the attribute-based levelDamage.
            uint hitActorLevel = hitActor.GetAttribute("level").AttributeValue.AsUInt();
            uint hitActorSchoolType = hitActor.GetAttribute("schooltype").AttributeValue.AsUInt();
            float baseDamageNum = (float)ZWCalculateExpression.CalculateBaseDamage(hitActorLevel,hitActorSchoolType,skillType) * UnityEngine.Random.Range(0.95f, 1.05f);

            // 根据攻击者的职业类型攻击力判断
            float attackPower = 0;// 攻击者攻击力
            float defendePower = 0;// 承受者防御力
            // School types 101 and 103 use physical attack and defence, and 102 uses magical. Any
            // other school type falls back to the skill's skilldamagetype attribute.
            if (hitActor.GetAttribute("schooltype").AttributeValue.AsUInt() == 101 // 战士
                || hitActor.GetAttribute("schooltype").AttributeValue.AsUInt() == 103) // 杀手
            {
                attackPower = (float)hitActor.GetFinalCompoundAttribute("phyatk").AsFloat();
                defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("phydef").AsFloat();
            }
            else if (hitActor.GetAttribute("schooltype").AttributeValue.AsUInt() == 102) // 法师
            {
                attackPower = (float)hitActor.GetFinalCompoundAttribute("magatk").AsFloat();
                defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("magdef").AsFloat();
            }
            else
            {
                // The skill attribute is read here only for school types other than 101, 102 and
                // 103.
                SkillDamageType attackSkillType = (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt();
                // The PHY and MAG branches treat a missing attack or defence attribute as 0.
                if (attackSkillType == SkillDamageType.PHY)
                {
                    Variable v = hitActor.GetFinalCompoundAttribute("phyatk");
                    if (v != null)
                    {
                        attackPower = (float)hitActor.GetFinalCompoundAttribute("phyatk").AsFloat();
                    }
                    else
                    {
                        attackPower = 0;
                    }
                    Variable v2 = onbeatenActor.GetFinalCompoundAttribute("phydef");
                    if (v2 != null)
                    {
                        defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("phydef").AsFloat();
                    }
                    else
                    {
                        defendePower = 0;
                    }

                }
                if(attackSkillType == SkillDamageType.MAG)
                {
                    Variable v = hitActor.GetFinalCompoundAttribute("magatk");
                    if (v != null)
                    {
                        attackPower = (float)hitActor.GetFinalCompoundAttribute("magatk").AsFloat();
                    }
                    else
                    {
                        attackPower = 0;
                    }
                    Variable v2 = onbeatenActor.GetFinalCompoundAttribute("magdef");
                    if (v2 != null)
                    {
                        defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("magdef").AsFloat();
                    }
                    else
                    {
                        defendePower = 0;
                    }
                }
                // PEE takes magical attack if it is non-zero, otherwise physical attack. Its
                // defence stays 0, and attackPower stays 0 when both attacks are zero.
                if (attackSkillType == SkillDamageType.PEE)
                {
                    float magpower = (float)hitActor.GetFinalCompoundAttribute("magatk").AsFloat();
                    if (magpower != 0)
                    {
                        attackPower = magpower;
                    }
                    else
                    {
                        float phypower = (float)hitActor.GetFinalCompoundAttribute("phyatk").AsFloat();
                        if (phypower != 0)
                        {
                            attackPower = phypower;
                        }
                    }
                }
            }

            // 攻击者共鸣每回合增加伤害比
            float resonnanceAddHmPer = 0;
            // The attacker's resoaddhm_per raises damage as a (1 + x) factor, and an absent
            // attribute counts as 0.
            DynamicAttribute resonnanceAddHmAttr = hitActor.GetAttribute("resoaddhm_per");
            if (resonnanceAddHmAttr != null)
            {
                resonnanceAddHmPer = resonnanceAddHmAttr.AttributeValue.AsFloat();
            }
            // 承受者减少伤害比
            float resonanceDucHmPer = 0;
            // The target's resoducehm_per is capped at 0.6 wherever it is used, so the reduction
            // factor never drops below 0.4. For example, 0.8 gives 0.4 and 0.3 gives 0.7.
            DynamicAttribute resonanceDucHmAttr = onbeatenActor.GetAttribute("resoducehm_per");
            if (resonanceDucHmAttr != null)
            {
                resonanceDucHmPer = resonanceDucHmAttr.AttributeValue.AsFloat();
            }

            // 计算伤害值
            float levelDamage = 0;

            // 玩家之间
            if (hitActor is PlayerData && onbeatenActor is PlayerData)
            {
                // Player-versus-player is checked before skill type, so any attack between two
                // PlayerData actors uses this formula whatever the skill.
                float attackerPeerAtk = hitActor.GetFinalCompoundAttribute("peeratk").AsFloat();

                float defenderPeerDef = onbeatenActor.GetFinalCompoundAttribute("peerdef").AsFloat();

                float attackerSkillFixPeerAtk = 0;// 技能增减天赋值
                // Missing skill attributes default to 0. A missing skillpeeratk_per therefore
                // zeroes the whole peer term, leaving only half the attack power.
                DynamicAttribute skilldamageAttr = skillInfo.GetAttribute("skillfixpeeratk");
                if (skilldamageAttr != null)
                {
                    attackerSkillFixPeerAtk = skilldamageAttr.AttributeValue.AsFloat();
                }

                float attackerSkillHurtRate = 0;// 技能伤害增减比率
                skilldamageAttr = skillInfo.GetAttribute("skillpeeratk_per");
                if (skilldamageAttr != null)
                {
                    attackerSkillHurtRate = skilldamageAttr.AttributeValue.AsFloat();
                }

                var defenderSkillResistRate = 1 - (resonanceDucHmPer >= 0.6f ? 0.6f : resonanceDucHmPer);

                // The result is half the randomised attack power plus (peeratk × random +
                // skillfixpeeratk - peerdef) × skillpeeratk_per / 100, scaled by both resonance
                // factors. Example with random 1 and no resonance: attack 1000, peeratk 400, fix
                // 50, peerdef 150 and per 120 give 500 + 300 × 1.2 = 860.
                levelDamage = attackPower * UnityEngine.Random.Range(0.95f, 1.05f) / 2 + (attackerPeerAtk * UnityEngine.Random.Range(0.95f, 1.05f) + attackerSkillFixPeerAtk - defenderPeerDef) * attackerSkillHurtRate / 100 *
                             (1 + resonnanceAddHmPer) * defenderSkillResistRate;
            }
            // 技能攻击
            else if(skillType == SkillType.SKILL_ATTACK
                || (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt() == SkillDamageType.PHY
                || (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt() == SkillDamageType.MAG)
            {
                // Basic attacks and PHY or MAG skills subtract defence from randomised attack
                // power and scale by skillpeeratk_per / 100. Attack 1000, defence 400 and per 100
                // give 600. If the skill lacks skillpeeratk_per, the rate is 0, levelDamage is 0
                // and the formula base wins.
                float defenderResistance = defendePower;

                float attackerSkillHurtRate = 0;// 技能伤害增减比率
                DynamicAttribute skilldamageAttr = skillInfo.GetAttribute("skillpeeratk_per");
                if (skilldamageAttr != null)
                {
                    attackerSkillHurtRate = skilldamageAttr.AttributeValue.AsFloat();
                }

                levelDamage = (attackPower * UnityEngine.Random.Range(0.95f, 1.05f) - defenderResistance) * (1 + resonnanceAddHmPer) * attackerSkillHurtRate / 100 * (1 - (resonanceDucHmPer >= 0.6f ? 0.6f : resonanceDucHmPer));
            }
            // 法术
            else if(skillType == SkillType.SKILL_COMMON || skillType == SkillType.SKILL_MOVE || skillType == SkillType.SKILL_RANGE
                || (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt() == SkillDamageType.PEE)
            {
                // This branch is reached for the three listed spell types, or a PEE skill, when
                // neither earlier branch matched. Any other combination leaves levelDamage at 0.
                float attackerPeerAtk = hitActor.GetFinalCompoundAttribute("peeratk").AsFloat();

                float defenderPeerDef = onbeatenActor.GetFinalCompoundAttribute("peerdef").AsFloat();

                float attackerSkillFixPeerAtk = 0;// 技能增减天赋值
                DynamicAttribute skilldamageAttr = skillInfo.GetAttribute("skillfixpeeratk");
                if(skilldamageAttr != null)
                {
                    attackerSkillFixPeerAtk = skilldamageAttr.AttributeValue.AsFloat();
                }

                float attackerSkillHurtRate = 0;// 技能伤害增减比率
                skilldamageAttr = skillInfo.GetAttribute("skillpeeratk_per");
                if(skilldamageAttr != null)
                {
                    attackerSkillHurtRate = skilldamageAttr.AttributeValue.AsFloat();
                }

                var defenderSkillResistRate = 1 - (resonanceDucHmPer >= 0.6f ? 0.6f : resonanceDucHmPer);

                // Unlike the player formula, skillpeeratk_per scales only peeratk, skillfixpeeratk
                // is added unscaled, and peerdef counts 1.5 times. With random 1 and no resonance,
                // attack 1000, peeratk 400, per 100, fix 50 and peerdef 100 give 500 + (400 + 50 -
                // 150) = 800.
                levelDamage = attackPower * UnityEngine.Random.Range(0.95f, 1.05f) / 2 + (attackerPeerAtk * UnityEngine.Random.Range(0.95f, 1.05f) * attackerSkillHurtRate / 100 + attackerSkillFixPeerAtk - defenderPeerDef * 1.5f) *
                             (1 + resonnanceAddHmPer) * defenderSkillResistRate;
            }
            //机制伤害取最大值
            float damage = (float)((baseDamageNum <= levelDamage) ? levelDamage : baseDamageNum);

            // 计算伤害影响buff
            float buffAffectScale = onbeatenActor.p_kBuffSystem.p_kBuffSet.GetDamageScale(hitActor);
            // The target's buff set supplies a multiplier for hits from this attacker. It applies
            // after the max, so it can take the result below the formula base.
            damage *= buffAffectScale;

            return damage;
        }

        /// <summary>
        /// 暴露护甲伤害
        /// </summary>
        /// <param name="hitActor"></param>
        /// <param name="onbeatenActor"></param>
        /// <returns></returns>
        private float CalExposeArmorDamage(ActorData hitActor, ActorData onbeatenActor, SkillType skillType, Skill skillInfo)
        {
            // Mirrors CalBaseDamage with its own random rolls, but has no player-versus-player
            // branch and no buff scale. Defence counts for less here: it is halved in the physical
            // formula, and the 1.5 × peerdef term is halved in the spell formula.
            uint hitActorLevel = hitActor.GetAttribute("level").AttributeValue.AsUInt();
            uint hitActorSchoolType = hitActor.GetAttribute("schooltype").AttributeValue.AsUInt();
            float baseDamageNum = (float)ZWCalculateExpression.CalculateBaseDamage(hitActorLevel, hitActorSchoolType,skillType) * UnityEngine.Random.Range(0.95f, 1.05f);


            // 根据攻击者的职业类型攻击力判断
            float attackPower = 0;// 攻击者攻击力
            float defendePower = 0;// 承受者防御力
            if (hitActor.GetAttribute("schooltype").AttributeValue.AsUInt() == 101 // 战士
                || hitActor.GetAttribute("schooltype").AttributeValue.AsUInt() == 103) // 杀手
            {
                attackPower = (float)hitActor.GetFinalCompoundAttribute("phyatk").AsFloat();
                defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("phydef").AsFloat();
            }
            else if (hitActor.GetAttribute("schooltype").AttributeValue.AsUInt() == 102) // 法师
            {
                attackPower = (float)hitActor.GetFinalCompoundAttribute("magatk").AsFloat();
                defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("magdef").AsFloat();
            }
            else
            {
                SkillDamageType attackSkillType = (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt();
                if (attackSkillType == SkillDamageType.PHY)
                {
                    Variable v = hitActor.GetFinalCompoundAttribute("phyatk");
                    if (v != null)
                    {
                        attackPower = (float)hitActor.GetFinalCompoundAttribute("phyatk").AsFloat();
                    }
                    else
                    {
                        attackPower = 0;
                    }
                    Variable v2 = onbeatenActor.GetFinalCompoundAttribute("phydef");
                    if (v2 != null)
                    {
                        defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("phydef").AsFloat();
                    }
                    else
                    {
                        defendePower = 0;
                    }

                }
                if (attackSkillType == SkillDamageType.MAG)
                {
                    Variable v = hitActor.GetFinalCompoundAttribute("magatk");
                    if (v != null)
                    {
                        attackPower = (float)hitActor.GetFinalCompoundAttribute("magatk").AsFloat();
                    }
                    else
                    {
                        attackPower = 0;
                    }
                    Variable v2 = onbeatenActor.GetFinalCompoundAttribute("magdef");
                    if (v2 != null)
                    {
                        defendePower = (float)onbeatenActor.GetFinalCompoundAttribute("magdef").AsFloat();
                    }
                    else
                    {
                        defendePower = 0;
                    }
                }
                if (attackSkillType == SkillDamageType.PEE)
                {
                    float magpower = (float)hitActor.GetFinalCompoundAttribute("magatk").AsFloat();
                    if (magpower != 0)
                    {
                        attackPower = magpower;
                    }
                    else
                    {
                        float phypower = (float)hitActor.GetFinalCompoundAttribute("phyatk").AsFloat();
                        if (phypower != 0)
                        {
                            attackPower = phypower;
                        }
                    }
                }
            }

            // 攻击者共鸣每回合增加伤害比
            float resonnanceAddHmPer = 0;
            DynamicAttribute resonnanceAddHmAttr = hitActor.GetAttribute("resoaddhm_per");
            if (resonnanceAddHmAttr != null)
            {
                resonnanceAddHmPer = resonnanceAddHmAttr.AttributeValue.AsFloat();
            }
            // 承受者减少伤害比
            float resonanceDucHmPer = 0;
            DynamicAttribute resonanceDucHmAttr = onbeatenActor.GetAttribute("resoducehm_per");
            if (resonanceDucHmAttr != null)
            {
                resonanceDucHmPer = resonanceDucHmAttr.AttributeValue.AsFloat();
            }
            // 计算伤害值
            float levelDamage = 0;
            // 技能攻击
            if (skillType == SkillType.SKILL_ATTACK
                || (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt() == SkillDamageType.PHY
                || (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt() == SkillDamageType.MAG)
            {
                float defenderResistance = defendePower;
                // Example with random 1 and no resonance: attack 1000 and defence 400 give 1000 -
                // 200 = 800, against 600 from the normal formula at per 100. skillpeeratk_per is
                // not applied here.
                levelDamage = (attackPower * UnityEngine.Random.Range(0.95f, 1.05f) - (defenderResistance / 2)) * (1 + resonnanceAddHmPer) * (1 - (resonanceDucHmPer >= 0.6f ? 0.6f : resonanceDucHmPer));
            }
            // 法术
            else if (skillType == SkillType.SKILL_COMMON || skillType == SkillType.SKILL_MOVE || skillType == SkillType.SKILL_RANGE
                || (SkillDamageType)skillInfo.GetAttribute("skilldamagetype").AttributeValue.AsInt() == SkillDamageType.PEE)
            {
                // 攻击者天赋攻击力
                float attackerPeerAtk = 0;
                // Missing peeratk or peerdef attributes count as 0 in this spell formula.
                Variable v = hitActor.GetFinalCompoundAttribute("peeratk");
                if(v != null)
                {
                    attackerPeerAtk = (float)v.AsFloat();
                }
                    

                float attackerSkillHurtRate = 0;// 技能伤害增减比率
                DynamicAttribute skilldamageAttr = skillInfo.GetAttribute("skillpeeratk_per");
                if(skilldamageAttr != null)
                {
                    attackerSkillHurtRate = skilldamageAttr.AttributeValue.AsFloat();
                }
                float attackerSkillFixPeerAtk = 0;
                skilldamageAttr = skillInfo.GetAttribute("skillfixpeeratk");
                if (skilldamageAttr != null)
                {
                    attackerSkillFixPeerAtk = skilldamageAttr.AttributeValue.AsFloat();
                }

                // 承受者天赋防御力
                float defenderPeerDef = 0;
                v = onbeatenActor.GetFinalCompoundAttribute("peerdef");
                if (v != null)
                {
                    defenderPeerDef = (float)v.AsFloat();
                }
                    

                // 计算技能伤害
                levelDamage = attackPower * UnityEngine.Random.Range(0.95f, 1.05f) / 2 + (attackerPeerAtk * UnityEngine.Random.Range(0.95f, 1.05f) * attackerSkillHurtRate / 100 + attackerSkillFixPeerAtk - defenderPeerDef * 1.5f / 2) *
                                    (1 + resonnanceAddHmPer) * (1 - (0.6f <= resonanceDucHmPer ? 0.6f : resonanceDucHmPer)); 
            }
            // 取最大值
            float maxDamage = (float)((baseDamageNum <= levelDamage) ? levelDamage : baseDamageNum);

            // As in CalBaseDamage, the formula base is the floor for the returned value.
            return maxDamage;
        }

        /// <summary>
        /// 暴击伤害
        /// </summary>
        /// <param name="hitActor"></param>
        /// <param name="onbeatenActor"></param>
        /// <returns></returns>
        private float CalCritDamage(ActorData hitActor, ActorData onbeatenActor, SkillType skillType, Skill skillInfo)
        {
            return 0;
        }

        /// <summary>
        /// 技能伤害类型
        /// </summary>
        private enum SkillDamageType
        {
            /// <summary>
            /// Values match the integer in a skill's skilldamagetype attribute, which is cast
            /// straight to this enum. Any other value matches none of the PHY, MAG or PEE checks.
            /// </summary>
            PHY = 1,
            MAG = 2,
            PEE = 3
        }

    }
}
