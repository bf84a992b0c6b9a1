/*
 * Checks whether a player may learn or level up a skill, reading the template from SkillFactory
 * and the player's skills and attributes from PlayerData. StudySkill returns true only when every
 * study condition passes. SkillLevelUp returns a message from the string table, or an empty string
 * when the level-up is allowed. The shown code only checks conditions and changes no data, and
 * OnEquipSkill returns false for any input.
 */
namespace AssemblyCSharp
{
    public class SkillLogic : Singleton<SkillLogic>
    {
        
        public bool OnEquipSkill(uint skillId, PlayerData playerData, uint equipPos)
        {
            return false;
        }

        public bool StudySkill(uint skillId, PlayerData playerData)
        {
            var canLearn = CheckStudySkillCondition(skillId, playerData);
            if (canLearn != SKILL_CANNOT_LEARN_TYPE.NONE)
            {
                return false;
            }
            
            return true;
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure decides the result: missing template,
        /// skill already learned, school type differing from skillprf, player level below
        /// skillopenLv, then missing prerequisites for passive skills. The template must define
        /// skillprf, skillopenLv and skilltype, and the player must have schooltype and level,
        /// because each GetAttribute result is used without a null check.
        /// </summary>
        private SKILL_CANNOT_LEARN_TYPE CheckStudySkillCondition(uint skillId, PlayerData playerData)
        {
            Skill skillTplt = SkillFactory.Instance.GetSkillTemplet(skillId);
            if (skillTplt == null)
            {
                return SKILL_CANNOT_LEARN_TYPE.SKILL_NOT_EXIST;
            }

            //检查是否已经存在对应技能
            if (playerData.SkillSys.SkillSet.GetSkill(skillId) != null)
            {
                return SKILL_CANNOT_LEARN_TYPE.SKILL_STUDYED;
            }
            //检查职业是否与技能所需职业一致
            uint templetSkillProf = skillTplt.GetAttribute("skillprf").AttributeValue.AsUInt();
            if (playerData.GetAttribute("schooltype").AttributeValue.AsUInt() != templetSkillProf)
            {
                return SKILL_CANNOT_LEARN_TYPE.SKILL_TYPE_ERROR;
            }
            //检查等级是否满足是否满足
            
            uint playerLv = playerData.GetAttribute("level").AttributeValue.AsUInt();
            uint templetSkillopenLv = skillTplt.GetAttribute("skillopenLv").AttributeValue.AsUInt();
            // A player at level 9 facing a skillopenLv of 10 gets LEVEL_NOT_ENOUGH; equal levels
            // pass.
            if (playerLv < templetSkillopenLv)
            {
                return SKILL_CANNOT_LEARN_TYPE.LEVEL_NOT_ENOUGH;
            }

            //是否是被动技能，被动技能这里要检查前置技能
            uint skilltype = skillTplt.GetAttribute("skilltype").AttributeValue.AsUInt();
            // Only skill type 20 checks prerequisites; other types ignore DependSkillList. An
            // empty list passes.
            if (skilltype == 20)//被动技能
            {
                var dependSkillList = skillTplt.DependSkillList;
                for (int i = 0; i < dependSkillList.Count; i++)
                {
                    uint depSkillId = dependSkillList[i];
                    //未学习前置技能，不能学习该被动技能
                    if (playerData.SkillSys.SkillSet.GetSkill(depSkillId) == null)
                    {
                        return SKILL_CANNOT_LEARN_TYPE.DEPENDSKILL_NOT_ENOUGH;
                    }
                }
            }
            
            return SKILL_CANNOT_LEARN_TYPE.NONE;
        }

        public string SkillLevelUp(uint skillId, PlayerData playerData)
        {
            var strLevelUpResult = CheckSkillLevelUpCondition(skillId, playerData);
            if (!string.IsNullOrEmpty(strLevelUpResult))
            {
                return strLevelUpResult;
            }

            return string.Empty;
        }

        private string CheckSkillLevelUpCondition(uint skillId, PlayerData playerData)
        {
            // The string table is fetched first, even when every check passes.
            var sTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			Skill skill = playerData.SkillSys.SkillSet.GetSkill(skillId);
			if (skill == null)
			{
                return sTable.GetString("SKILL_NOT_FOUND");
			}
			uint skillLevel = skill.GetAttribute("level").AttributeValue.AsUInt();
			// The next skill level may not exceed the player's level. A skill at level 5 fails
			// with the player at level 5 (6 > 5) and passes with the player at level 6.
			if (skillLevel+1 > playerData.GetAttribute("level").AttributeValue.AsUInt())
			{
                return sTable.GetString("LEVEL_NOT_ENOUGH");
			}
            return string.Empty;
        }
    }
}
