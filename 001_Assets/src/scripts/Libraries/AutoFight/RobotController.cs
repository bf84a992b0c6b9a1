/*
 * Runs one decision per call for a robot player. It waits while a non-basic skill blocks movement,
 * keeps or reacquires the nearest live enemy, picks a skill, and then either chases the target or
 * casts.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 机器人对手的自动战斗: 不分副本与否, 始终攻击最近的敌方实体
    /// </summary>
    public class RobotController : AutoController
    {
        public RobotController(Player actor)
            : base(actor)
        {
        }

        public override void AutoAttackLogic()
        {
            //判断是否允许技能
            if ((ACTOR.p_uSkillID != uint.MaxValue) && (ACTOR.p_uSkillID != ACTOR.Data.CommonAttack))
            {
                // Applies while the current skill is neither uint.MaxValue nor the common attack,
                // and nothing happens until the performer may move again.
                if (!ACTOR.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
                    return;
            }
            //获得攻击目标
            if (m_target == null || !m_target.p_bAlive)
                m_target = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryNearestOtherSideEntity(ACTOR) as MovableEntity;
            // This is checked again after the query because no live enemy may exist, in which case
            // this call does nothing.
            if (m_target == null || !m_target.p_bAlive)
                return;
            //查询寻找技能
            SelectSkill();
            // A skill id of 0 means no usable skill was selected.
            if (m_skillID == 0)
                return;
            if (AIHelp.IsNeedChase(ACTOR.p_kEntityObject.p_kPlace, TARGETMONSTER.p_kEntityObject.p_kPlace, SKILLRANGE))
            {
                HandleAutoCommand(new AutoChaseCommand());
            }
            else
            {
                HandleAutoCommand(new AutoSkillCommand(m_skillID));
            }
        }
    }
}
