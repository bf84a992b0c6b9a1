/*
 * Tracks the local player's skill cooldown lengths and decides whether a selected skill can be
 * upgraded. UseSkill passes presses and releases to the player's performer controller, and after a
 * successful trigger it stores the skill's table cooldown in m_SkillCDMap, which GetSkillMaxCDTime
 * reads back. SkillUpgradeCondition checks a skill against the player's level, money, skill points
 * and "godlevel", and sets or clears one reason per check in a shared list. IsCanUpgrade only
 * reports whether that list is empty, so it reflects the most recent SkillUpgradeCondition call.
 * Study and equip requests raise a combat-power-changed event and then go to the server through
 * NetWorkMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using vallerel;
using TorteVia_Mobile_NETLIB;

namespace AssemblyCSharp
{
	public class SkillMgr
	{
        /// <summary>
        /// Keyed by skill ID. The value is the full cooldown length from the skill info table, not
        /// a remaining time. An entry is only added when absent, so the first recorded value stays.
        /// </summary>
        public Dictionary<uint, float> m_SkillCDMap;               // 技能cd时间                    
        /// <summary>
        /// The list persists between calls, so each check in SkillUpgradeCondition has to set or
        /// clear its own reason. SetCannotUpgradeSet keeps it free of duplicates.
        /// </summary>
        public List<SKILL_CANNOT_LEARN_TYPE> m_SkillCannotLearnSet;// 技能不能升级的原因集合
        /// <summary>
        /// OnWindowShow runs this and OnWindowHide drops it, so a caller has to set it again after
        /// each hide.
        /// </summary>
        public Action m_funcShowCallback;

		float m_fElapse;
        int m_nCurrentSkillLevel = 0;          // 当前技能等级
        bool m_bIsShowRedPoint;

		public SkillMgr ()
		{
            m_SkillCannotLearnSet = new List<SKILL_CANNOT_LEARN_TYPE>();                           
            m_SkillCDMap = new Dictionary<uint, float>();
            m_fElapse = 0f;
            m_nCurrentSkillLevel = 0;
            m_bIsShowRedPoint = false;
		}

        public void OnWindowShow()
        {
            if (m_funcShowCallback != null)
            {
                m_funcShowCallback();
            }
        }

        public void OnWindowHide()
        {
            m_funcShowCallback = null;
        }

        /// <summary>
        /// A press triggers the skill at its current "level" attribute and returns the trigger
        /// result. A release returns true. The skill is found by scanning the equipped skills'
        /// values for a matching SkillId rather than by a key lookup.
        /// </summary>
        public bool UseSkill(uint uSkillID, bool bPress)
        {
			if(true == bPress) {
				Dictionary<uint, Skill> EquipedSkillList = GameClient.Instance.SelfPlayer.EquipSkillList();
				Skill skill = null;

                foreach ( Skill skTmp in EquipedSkillList.Values )
                {
                    if (skTmp.SkillId == uSkillID)
                    {
                        skill = skTmp;
                        break;
                    }
                }

				uint uSkillLevel = skill.GetAttribute("level").AttributeValue.AsUInt();
				bool bRet = GameClient.Instance.SelfPlayer.p_kPerformerController.TriggerBeat (uSkillID, uSkillLevel);

				// A cooldown is recorded only when the trigger succeeded and the player's
				// m_bSkillNoCd flag is off.
				if (bRet == true && GameClient.Instance.SelfPlayer.m_bSkillNoCd == false) {
					AddSkillMaxCDTime(uSkillID);
				}
				return bRet;
			} else if (false == bPress) {
				GameClient.Instance.SelfPlayer.p_kPerformerController.ReleaseBeat(uSkillID);
				return true;
			}

			return false;
        }

        /// <summary>
        /// 添加最大cd时间
        /// </summary>
        /// <param name="uSkillID"></param>
        public void AddSkillMaxCDTime(uint uSkillID)
        {
            // The table is read on every call, but an existing entry is left as it is.
            float fCDTime = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(uSkillID).m_cdTime;
            if (!m_SkillCDMap.ContainsKey(uSkillID))
            {
                m_SkillCDMap.Add(uSkillID, fCDTime);
            }
        }

        /// <summary>
        /// Before the skill's first recorded use, this reads the table directly without adding a
        /// map entry.
        /// </summary>
        public float GetSkillMaxCDTime(uint uSkillID)
        {
            if (m_SkillCDMap.ContainsKey(uSkillID))
            {
                return m_SkillCDMap[uSkillID];
            }
            else
            {
                return Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE).Find(uSkillID).m_cdTime;
            }
        }

        public void SendStudySkillMsg(uint skillID)
        {
            Skill skill = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(skillID);
            uint type = skill.GetAttribute("skilltype").AttributeValue.AsUInt();
            // "skilltype" 2 or 3 raises MoHunSkillUp and any other type raises ZhuDongSkillUp. The
            // event fires before the request is sent, so it does not wait for the server's answer.
            if (type == 2 || type == 3)
                EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.MoHunSkillUp);
            else
                EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.ZhuDongSkillUp);

            C2S_StudySkill kSendMsg = new C2S_StudySkill();
            kSendMsg.SkillID = skillID;
            NetWorkMgr.NetWork.SendNetMessage<C2S_StudySkill>(kSendMsg);

            // The red-point flag is cleared as soon as the request is sent.
            m_bIsShowRedPoint = false;
        }

        public void SendEquipSkillMsg(uint skillID, uint equipPosition)
        {
            // The combat-power event is raised before sending, whatever the server later replies.
            EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.SkillZhuangBei);
            C2S_EquipSkill kSendMsg = new C2S_EquipSkill();
            kSendMsg.SkillID = skillID;
            kSendMsg.position = equipPosition;
            NetWorkMgr.NetWork.SendNetMessage<C2S_EquipSkill>(kSendMsg);
        }

        /// <summary>
        /// 技能是否可以提升
        /// </summary>
        /// <param name="passiveSkills"></param>
        /// <param name="skillObj"></param>
        public void SkillUpgradeCondition(UIToggle[] passiveSkills, GameObject skillObj)
        {
            // The GameObject's name carries the skill ID as text. A null object returns early and
            // leaves the reason list as the previous call left it.
            if (skillObj == null)
                return;
            
            /*********************技能升级条件检查********************/
            Skill skillTmp;
            // 技能是否已经学习
            if (IsExistSkill(skillObj.name))
            {
                // A learned skill comes from the player's skill set and so has the current level.
                // Otherwise the SkillFactory template is used.
                skillTmp = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(Convert.ToUInt32(skillObj.name));
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.SKILL_NONE_LEARN, false);
            }
            else
            {
                // 技能还没学习
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.SKILL_NONE_LEARN, true);
                skillTmp = Singleton<SkillFactory>.Instance.GetSkillTemplet(uint.Parse(skillObj.name));
            }

            uint skID = skillTmp.SkillId;
            int skLevel = skillTmp.GetAttribute("level").AttributeValue.AsInt();
            int skType = skillTmp.GetAttribute("skilltype").AttributeValue.AsInt();
            uint playerAlreadyLv = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            // Costs come from GetSkillUpgardeNeed for the skill's present level, including the
            // derived player-level requirement.
            SkillUpgardeNeed skillNeed = GetSkillUpgardeNeed(skID, skLevel);

            // 玩家等级是否超过化魔技能开放等级
            bool bIsHuaMoLvlOpen;
            // The YuanShenOpenInfo opening level decides whether the "godlevel" check runs at all.
            if (SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl <= playerAlreadyLv)
                bIsHuaMoLvlOpen = true;
            else
                bIsHuaMoLvlOpen = false;

            int nPlayerLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            uint nMoney = GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsUInt();
            int nSkillPoint = GameClient.Instance.SelfPlayer.Data.GetAttribute("skillpoint").AttributeValue.AsInt();
            int nHuamoLevel = 0;

            // 检查化魔等级只在玩家超过化魔开放等级的时候进行
            if (bIsHuaMoLvlOpen)
            {
                DynamicAttribute dAttr = GameClient.Instance.SelfPlayer.Data.GetAttribute("godlevel");
                if (dAttr != null)
                {
                    nHuamoLevel = dAttr.AttributeValue.AsInt();
                }
                else
                {
                    // Without a "godlevel" attribute the check is turned off, so
                    // SKILL_HUAMO_LEVEL_NOT_ENOUGH is neither set nor cleared below and keeps its
                    // earlier state.
                    bIsHuaMoLvlOpen = false;
                }

            }

            // 技能是否达到最大等级
            if (skillNeed.needMoney == 0u && skillNeed.needSkillPoint == 0u)
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.SKILL_LEVEL_MAX, true);
            }
            else
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.SKILL_LEVEL_MAX, false);
            }

            // 金币检查
            if (nMoney < skillNeed.needMoney)
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.MONEY_NOT_ENOUGH, true);
            }
            else
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.MONEY_NOT_ENOUGH, false);
            }

            // 技能点检查
            if (nSkillPoint < skillNeed.needSkillPoint)
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.ATTAINMENTS_NOT_ENOUGH, true);
            }
            else
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.ATTAINMENTS_NOT_ENOUGH, false);
            }


            // 玩家等级是否足够
            if (nPlayerLevel < skillNeed.needPlayerLevel)
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.LEVEL_NOT_ENOUGH, true);
            }
            else
            {
                SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.LEVEL_NOT_ENOUGH, false);
            }


            // 化魔技能检查
            if (bIsHuaMoLvlOpen)
            {
                // Only skilltype 3 is tested, and needPlayerLevel is used as the "godlevel"
                // threshold. For example, godlevel 4 with need 5 adds the reason, while other
                // skill types clear it.
                if (skType == 3 && nHuamoLevel < skillNeed.needPlayerLevel)
                {
                    SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.SKILL_HUAMO_LEVEL_NOT_ENOUGH, true);
                }
                else
                {
                    SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE.SKILL_HUAMO_LEVEL_NOT_ENOUGH, false);
                }
            }
        }

        /// <summary>
        /// 技能是否可以提升
        /// </summary>
        /// <param name="skillObj"></param>
        public void SkillUpgradeCondition(GameObject skillObj)
        {
            // The other overload never reads passiveSkills, so passing null does not change the
            // result.
            SkillUpgradeCondition(null, skillObj);
        }

        /// <summary>
        /// 获取技能的提升所需要的资源
        /// </summary>
        /// <param name="skID"></param>
        /// <param name="skLevel"></param>
        /// <returns></returns>
        public SkillUpgardeNeed GetSkillUpgardeNeed(uint skID, int skLevel)
        {
            SkillConfigTable skTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillConfigTable>(DataTableName.SKILL_CONFIG_TABLE);
            SkillUpgardeNeed skillNeed;
            // The template is fetched on every call, but it is only used for the "skillopenLv"
            // fallback.
            Skill skillTmp = Singleton<SkillFactory>.Instance.GetSkillTemplet(skID);
            skillNeed = skTable.GetSkillUpgardeNeed(skID, Convert.ToInt32(skLevel));


            // When the regular config gives zero for all three needs, the special config is asked
            // with the same ID and level.
            if (skillNeed.needMoney == 0u && skillNeed.needSkillPoint == 0u && skillNeed.needPlayerLevel == 0u)
                skillNeed = skTable.GetSpecialSkillUpgardeNeed(skID, Convert.ToInt32(skLevel));

            // A missing level requirement is derived here. A learned skill at level 4 needs player
            // level 5, and an unlearned skill uses its template's "skillopenLv".
            if (skillNeed.needPlayerLevel == 0u)
            {
                // 技能已经学习
                if (IsExistSkill(skID))
                {
                    skillNeed.needPlayerLevel = (uint)(skLevel + 1);
                }
                else
                {
                    // 还没学习
                    skillNeed.needPlayerLevel = skillTmp.GetAttribute("skillopenLv").AttributeValue.AsUInt();
                }
            }
            return skillNeed;
        }

        /// <summary>
        /// 通过技能ID，返回技能的类型,没有额外创建技能模块
        /// </summary>
        /// <param name="skID"></param>
        /// <returns></returns>
        public int GetSkillTypeFromID(uint skID)
        {
            // Only learned skills are looked up here. No template is created.
            Skill skillTmp = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(Convert.ToUInt32(skID));
            int skType = skillTmp.GetAttribute("skilltype").AttributeValue.AsInt();
            return skType;
        }

        /// <summary>
        /// 技能是否已经学习
        /// </summary>
        /// <param name="skID"></param>
        /// <returns></returns>
        public bool IsExistSkill(uint skID)
        {
            // GetSkill returning null means the skill has not been learned.
            if (GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(skID) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 技能是否已经学习
        /// </summary>
        /// <param name="skIDStr"></param>
        /// <returns></returns>
        public bool IsExistSkill(string skIDStr)
        {
            uint skID;
            try
            {
                // uint.Parse throws on text that is not a number, is negative or overflows. Each
                // of those cases is caught and reported as not learned.
                skID = uint.Parse(skIDStr);
            }
            catch (Exception)
            {
                return false;
            }
            return IsExistSkill(skID);
        }

        public void SetCurrentSkillLevel(int nCurrentSkillLevel)
        {
            m_nCurrentSkillLevel = nCurrentSkillLevel;
        }

        public void StudySkillSuccess()
        {
        }

        public bool IsCanUpgrade()
        {
            // This returns true before any check has run, because the list starts empty.
            return m_SkillCannotLearnSet.Count > 0 ? false : true;
        }

        /// <summary>
        /// 添加或者移除限制条件项目
        /// </summary>
        /// <param name="skCannot"></param>
        /// <param name="isAdd"></param>
        void SetCannotUpgradeSet(SKILL_CANNOT_LEARN_TYPE skCannot, bool isAdd)
        {
            // Adding only when absent and removing only when present keeps at most one copy of
            // each reason.
            if (isAdd)
            {
                if (!m_SkillCannotLearnSet.Contains(skCannot))
                    m_SkillCannotLearnSet.Add(skCannot);
            }
            else
            {
                if (m_SkillCannotLearnSet.Contains(skCannot))
                    m_SkillCannotLearnSet.Remove(skCannot);
            }
        }

        bool PreSkillState(UIToggle[] skillTogs, Skill skill)
        {
            for (int i = 0; i < skillTogs.Length; i++)
            {
                // Toggles named with a "Tog" prefix are skipped. Every other toggle name has to
                // parse as a uint.
                if (skillTogs[i].name.Substring(0, 3) == "Tog") continue;
                uint tainID = Convert.ToUInt32(skillTogs[i].name);

                if (tainID == skill.SkillId)
                {
                    // A matching skill at an odd index depends on the toggle just before it. For
                    // example, a match at index 3 requires the skill at index 2 to have a level
                    // above 0. A match at an even index, or no match at all, returns true.
                    if (i % 2 == 1)
                    {
                        Skill tskill;
                        if (IsExistSkill(skillTogs[i - 1].name))
                        {
                            tskill = GameClient.Instance.SelfPlayer.Data.SkillSys.SkillSet.GetSkill(Convert.ToUInt32(skillTogs[i - 1].name));
                        }
                        else
                        {
                            tskill = Singleton<SkillFactory>.Instance.GetSkillTemplet(Convert.ToUInt32(skillTogs[i - 1].name));
                        }
                        int skLevel = tskill.GetAttribute("level").AttributeValue.AsInt();
                        if (skLevel > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                        return true;
                }
            }
            return true;
        }

        public bool IsShowRedPoint
        {
            get
            {
                // SendStudySkillMsg clears this. The setter lets other code turn it on or off.
                return m_bIsShowRedPoint;
            }
            set
            {
                m_bIsShowRedPoint = value;
            }
        }
    }
}
