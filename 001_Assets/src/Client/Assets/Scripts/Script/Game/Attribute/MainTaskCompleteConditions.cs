/*
 * Task completion condition kinds. Values start at 1, and each later member takes the next
 * integer, so inserting or reordering members shifts every value after it.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 完成任务条件类型
    /// </summary>
    public enum MainTaskCompleteConditions
    {
        /// <summary>
        /// Numbering starts at 1, so no member has the value 0.
        /// </summary>
        Clientitem = 1,
        Clientkillmonster,
        Clientpassdungeon,
        Clientstrengthenskill,
        ClientTask,
        ClientChallengeImmortalTree,
        ClientChallengeMagicGhost,
        ClientDecomposeMagicGhost,
        ClientGiveTire,
        ClientObtainMagicGhost,
        ClientObtainSpirit,
        ClientObtainTire,
        ClientPassRandomDungeon,
        ClientPromoteMagicGhost,
        ClientStrengthenEquipment,
        ClientUpgradeActiveSkill,
        ClientUpgradeMagicGhost,
        ClientUpgradePassiveSkill,
        ClientUpgradeYuanShenSkill,
        ClientXiLianEquipment,
        ClientXinFaJingXiu,
        ClientXinFaXiuLian,
        ClientYuanShenPeiYu,
        ClientYuanShenZhuLing,
        ClientHaveLevelAndCount,
        ClientEquipGemReson,
        ClientHaveQualityMagicGhost,
        ClientEquipDemonAttributeTotal,
        ClientDemonQualityState,
        ClientStudySkill,
        ClientCombatPower,
        ClientEquipSkill,
        ClientFinishTask,
        ClientStrengthEquip,
        ClientImmortalTreeUpgrade,
        ClientXinFaXiuLianYuanMan,
        /// <summary>
        /// The last member has value 37: Clientitem is 1, and each member counts up by one.
        /// </summary>
        ClientXinFaXiuLianHighest,
    }
}
