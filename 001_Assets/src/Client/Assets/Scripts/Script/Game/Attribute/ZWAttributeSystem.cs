/*
 * Installs game-specific implementations into shared factory singletons: the ZW player and monster
 * data creators, plus task accept-condition, completion-condition and award handlers. Each handler
 * is constructed with the int value of one MainTaskAcceptConditions, MainTaskCompleteConditions or
 * MainTaskAwardConditions member, and this constructor argument is the only link this code makes
 * between a handler and its condition kind. Nothing is registered at construction; all of it
 * happens inside Init, in the order written.
 */
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// Holds no state of its own; the singleton only gives callers one place from which to run the
    /// registration in Init.
    /// </summary>
    public class ZWAttributeSystem:Singleton<ZWAttributeSystem>
    {
        /// <summary>
        /// Calling Init again assigns both creators afresh and repeats every Add call. What a
        /// second registration of the same id does is decided by the factories, not here.
        /// </summary>
        public void Init()
        {
            // Assigning Creator replaces whatever creator the player data factory held before, so
            // the value set here wins until something else assigns it.
            IPlayerCreator zwPlayerCreator = new ZWPlayerData();
            Singleton<PlayerDataFactory>.Instance.Creator = zwPlayerCreator;
  
            // The monster data factory gets its creator the same way, again replacing any earlier
            // one.
            IMonsterCreator zwMonsterCreator = new ZWMonsterData();
            Singleton<MonsterDataFactory>.Instance.Creator = zwMonsterCreator;

            // Four accept conditions are registered: level limit, opposed task, player type and
            // pre-task. Each gets the int value of its MainTaskAcceptConditions member.
            Singleton<TakeTaskConditionFactory>.Instance.AddTakeTaskCondition(new ZWTakeTaskLevellimit((int)MainTaskAcceptConditions.Takelevellimit));
            Singleton<TakeTaskConditionFactory>.Instance.AddTakeTaskCondition(new ZWTakeTaskOpposedtask((int)MainTaskAcceptConditions.Takeopposedtask));
            Singleton<TakeTaskConditionFactory>.Instance.AddTakeTaskCondition(new ZWTakeTaskPlayertype((int)MainTaskAcceptConditions.Takeplayertype));
            Singleton<TakeTaskConditionFactory>.Instance.AddTakeTaskCondition(new ZWTakeTaskPretask((int)MainTaskAcceptConditions.Takepretask));

            // Thirty-seven completion conditions follow, one per line through the
            // ClientXinFaXiuLianHighest entry. A MainTaskCompleteConditions kind with no line here
            // gets no handler from this method.
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskItem((int)MainTaskCompleteConditions.Clientitem));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskKillMonster((int)MainTaskCompleteConditions.Clientkillmonster));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskPassDungeon((int)MainTaskCompleteConditions.Clientpassdungeon));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskStrengthenSkill((int)MainTaskCompleteConditions.Clientstrengthenskill));
            // ClientTask is paired with ZWCompleteTaskClientTask. Like every line here, the
            // pairing lives only in this constructor call.
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskClientTask((int)MainTaskCompleteConditions.ClientTask));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskChallengeImmortalTree((int)MainTaskCompleteConditions.ClientChallengeImmortalTree));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskChallengeMagicGhost((int)MainTaskCompleteConditions.ClientChallengeMagicGhost));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskDecomposeMagicGhost((int)MainTaskCompleteConditions.ClientDecomposeMagicGhost));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskGiveTire((int)MainTaskCompleteConditions.ClientGiveTire));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskObtainMagicGhost((int)MainTaskCompleteConditions.ClientObtainMagicGhost));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskObtainSpirit((int)MainTaskCompleteConditions.ClientObtainSpirit));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskObtainTire((int)MainTaskCompleteConditions.ClientObtainTire));
            // The lines from here through ClientXinFaJingXiu pass the int value of a
            // MainTaskCompleteConditions member straight to the matching ZWCompleteTask type, with
            // no other arguments.
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskPassRandomDungeon((int)MainTaskCompleteConditions.ClientPassRandomDungeon));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskPromoteMagicGhost((int)MainTaskCompleteConditions.ClientPromoteMagicGhost));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskStrengthenEquipment((int)MainTaskCompleteConditions.ClientStrengthenEquipment));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskUpgradeActiveSkill((int)MainTaskCompleteConditions.ClientUpgradeActiveSkill));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskUpgradeMagicGhost((int)MainTaskCompleteConditions.ClientUpgradeMagicGhost));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskUpgradePassiveSkill((int)MainTaskCompleteConditions.ClientUpgradePassiveSkill));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskUpgradeYuanShenSkill((int)MainTaskCompleteConditions.ClientUpgradeYuanShenSkill));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskXiLianEquipment((int)MainTaskCompleteConditions.ClientXiLianEquipment));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskXinFaJingXiu((int)MainTaskCompleteConditions.ClientXinFaJingXiu));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskXinFaXiuLian((int)MainTaskCompleteConditions.ClientXinFaXiuLian));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskYuanShenPeiYu((int)MainTaskCompleteConditions.ClientYuanShenPeiYu));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskYuanShenZhuLing((int)MainTaskCompleteConditions.ClientYuanShenZhuLing));
            // The level-and-count, gem, quality and demon checks registered from here are further
            // handlers keyed the same way by their enum values.
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskHaveLevelAndCount((int)MainTaskCompleteConditions.ClientHaveLevelAndCount));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskEquipGemReson((int)MainTaskCompleteConditions.ClientEquipGemReson));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskHaveQualityMagicGhost((int)MainTaskCompleteConditions.ClientHaveQualityMagicGhost));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskEquipDemonAttributeTotal((int)MainTaskCompleteConditions.ClientEquipDemonAttributeTotal));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskDemonQualityState((int)MainTaskCompleteConditions.ClientDemonQualityState));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskStudySkill((int)MainTaskCompleteConditions.ClientStudySkill));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskEquipSkill((int)MainTaskCompleteConditions.ClientEquipSkill));
            // The finish-task, combat-power, strength-equip and immortal-tree handlers follow the
            // same single-argument pattern.
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskFinishTask((int)MainTaskCompleteConditions.ClientFinishTask));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskCombatPower((int)MainTaskCompleteConditions.ClientCombatPower));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskHaveStrengthEquip((int)MainTaskCompleteConditions.ClientStrengthEquip));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskImmortalTreeUpgrade((int)MainTaskCompleteConditions.ClientImmortalTreeUpgrade));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskXinFaXiuLianYuanMan((int)MainTaskCompleteConditions.ClientXinFaXiuLianYuanMan));
            Singleton<CompleteTaskConditionFactory>.Instance.AddCompleteTaskCondition(new ZWCompleteTaskXinFaJingXiuHighest((int)MainTaskCompleteConditions.ClientXinFaXiuLianHighest));
           
            // Three award handlers are registered: experience, item and gold, keyed by their
            // MainTaskAwardConditions values.
            Singleton<TaskAwardFactory>.Instance.AddTaskAward(new ZWTaskAwardExp((int)MainTaskAwardConditions.Awardexperience));
            Singleton<TaskAwardFactory>.Instance.AddTaskAward(new ZWTaskAwardItem((int)MainTaskAwardConditions.Awarditem));
            Singleton<TaskAwardFactory>.Instance.AddTaskAward(new ZWTaskAwardMoney((int)MainTaskAwardConditions.Awardgold));
        }
    }
}
