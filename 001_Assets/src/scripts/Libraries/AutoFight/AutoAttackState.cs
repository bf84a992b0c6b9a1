/*
 * Carries out one auto-fight skill for the player. An AUTOC_SKILL command looks up the skill's
 * level, from the current demon's monster data or from the player's own skill set, then casts it
 * with Beat and faces the target. A failed Beat is retried every Tick. When ActionEnd fires, the
 * state returns to deciding; if it is paused, that return waits for Resume. For the common attack,
 * p_bRequestingTriggerAfterSequence is set on cast, cleared in Tick once the target dies or leaves
 * range, and cleared again on exit.
 */
using UnityEngine;
namespace AssemblyCSharp
{
	public class AutoAttackState : AutoStateBase
	{
		uint mSkillId;
        /// <summary>
        /// Records that leaving was requested, so Resume can finish a return that was held back
        /// while paused.
        /// </summary>
        bool m_skillEnd = false;
		uint mSkillLevel = 1;
        /// <summary>
        /// The result of the last Beat; false makes Tick retry the same skill and level every tick.
        /// </summary>
        bool mCanBeat = true;
        bool mInPause = false;
		public AutoAttackState ()
		{
		}
		~AutoAttackState ()
		{
		}
		public override void Begin (int nPreState)
        {
            // The handler unsubscribes itself in GotoDecisioinState when it actually leaves.
            Auto_PROXY.ACTOR.ActionEnd += GotoDecisioinState;
            m_skillEnd = false;
            mInPause = false;
		}
		public override void Tick (float fElaps)
        {
            if (!mCanBeat)
            {
                mCanBeat = Auto_PROXY.ACTOR.Beat(mSkillId, mSkillLevel);
                Auto_PROXY.ACTOR.FaceToTarget(Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace);
            }
            else
            {
                if (mSkillId == Auto_PROXY.ACTOR.Data.CommonAttack)
                {
                    bool flag = false;
                    // flag means the follow-up should stop: either the target is dead or it is
                    // outside the box tested by IsNeedChase.
                    if (!Auto_PROXY.TARGETMONSTER.p_bAlive)
                        flag = true;
                    else
                        flag = AIHelp.IsNeedChase(
                            Auto_PROXY.ACTOR.p_kEntityObject.p_kPlace, 
                            Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace,
                            Auto_PROXY.SKILLRANGE);
                    if (flag)
                            Auto_PROXY.ACTOR.p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
                }
            }
		}
		public override void End (int nNextState)
		{
			// Clears the controller's chosen skill and sets Attacked to true.
			Auto_PROXY.SkillID = 0;
            Auto_PROXY.ACTOR.p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
            Auto_PROXY.Attacked = true;
		}

		public override void HandleAutoCommand (AutoCommand kAutoCommand)
		{
            if (kAutoCommand.TYPE == AutoCommandType.AUTOC_SKILL)
            {
                mSkillId = ((AutoSkillCommand)kAutoCommand).m_skill_id;
                Skill skill = null;
                // The level stays 1 unless a Skill object is found.
                mSkillLevel = 1u;
                if(Auto_PROXY.ACTOR.Data.Demon)
                {
                    // For a demon, the skill comes from monster data built from the template named
                    // by the demon's mgmonsterhag attribute. A skill at COMMON_SKILL_POSITION is
                    // treated like the common attack.
                    string monsterhag = Auto_PROXY.ACTOR.PlayerDemonMgr.CurrentDemon.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                    EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
                    EntityTemplate template = entityTemplateTable.GetEntityTemplate(monsterhag);
                    MonsterData monsterData = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)template.m_nPropertySetID);
                    skill = monsterData.SkillSet.GetSkill(mSkillId);
                    if (skill.GetAttribute("skillpos").AttributeValue.AsInt() == GlobalVars.COMMON_SKILL_POSITION)
                    {
                        Auto_PROXY.ACTOR.p_kPerformerController.p_bRequestingTriggerAfterSequence = true;
                    }
                }
                else
                {
                    if (Auto_PROXY.ACTOR.Data != null && Auto_PROXY.ACTOR.Data.SkillSys != null && Auto_PROXY.ACTOR.Data.SkillSys.SkillSet != null)
                    {
                    skill = Auto_PROXY.ACTOR.Data.SkillSys.SkillSet.GetSkill(mSkillId);
                    }
                    if (mSkillId == Auto_PROXY.ACTOR.Data.CommonAttack)
                    {
                        Auto_PROXY.ACTOR.p_kPerformerController.p_bRequestingTriggerAfterSequence = true;
                    }
                }
                if (skill != null)
                {
                    mSkillLevel = skill.GetAttribute("level").AttributeValue.AsUInt();
                }
                // The result is kept so that Tick can retry if Beat fails.
                mCanBeat = Auto_PROXY.ACTOR.Beat(mSkillId, mSkillLevel);
                Auto_PROXY.ACTOR.FaceToTarget(Auto_PROXY.TARGETMONSTER.p_kEntityObject.p_kPlace);
            }
            else if (kAutoCommand.TYPE == AutoCommandType.AUTOC_BEATEN)
            {
            }
            else
            {
                // AUTOC_BEATEN is ignored above; any other command leaves for decision and is
                // passed to the controller, which hands it to the FSM's current state.
                GotoDecisioinState();
                Auto_PROXY.HandleAutoCommand(kAutoCommand);
            }
		}

        public void GotoDecisioinState()
        {
            m_skillEnd = true;
            Auto_PROXY.ACTOR.p_kPerformerController.p_bRequestingTriggerAfterSequence = false;
            // While paused, only the flags are set; Resume sees m_skillEnd and calls this again.
            if (mInPause)
                return;
            Auto_PROXY.ACTOR.ActionEnd -= GotoDecisioinState;
            Auto_PROXY.FSM.GotoState(AUTO_STATE_ID.AUTO_STATE_DECISION);
        }
        public override void Pause()
        {
            mInPause = true;
        }
        public override void Resume()
        {
            mInPause = false;
            if (m_skillEnd)
                GotoDecisioinState();
        }
        public override string ToString()
        {
            return "攻击";
        }
	}
}
