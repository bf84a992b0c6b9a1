/*
 * Client-side names for task completion conditions. Each is pinned through an int cast to the
 * numeric value of the matching MainTaskCompleteConditions member, so a value converts between the
 * two enums by casting, without any lookup table.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 完成任务条件类型（与 MainTaskCompleteConditions 同值）
    /// </summary>
    public enum CompleteTaskType
    {
        /// <summary>
        /// Every value follows the other enum when it is rebuilt, so renumbering there changes the
        /// numbers here as well. Comparing the two types still needs a cast to int on both sides.
        /// </summary>
        GETITEM = (int)MainTaskCompleteConditions.Clientitem,
        KILLMONSTER = (int)MainTaskCompleteConditions.Clientkillmonster,
        PASSDUNGEON = (int)MainTaskCompleteConditions.Clientpassdungeon,
        STRENGTHENSKILL = (int)MainTaskCompleteConditions.Clientstrengthenskill,
        CHALLENGEIMMORTALTREE = (int)MainTaskCompleteConditions.ClientChallengeImmortalTree,
        CHALLENGEMAGICGHOST = (int)MainTaskCompleteConditions.ClientChallengeMagicGhost,
        DECOMPOSEMAGICGHOST = (int)MainTaskCompleteConditions.ClientDecomposeMagicGhost,
        /// <summary>
        /// Names here do not follow the source names (GETITEM pairs with Clientitem, GIVETIRE with
        /// ClientGiveTire), so match members by the source member they cast, not by spelling.
        /// </summary>
        GIVETIRE = (int)MainTaskCompleteConditions.ClientGiveTire,
        OBTAINMAGICGHOST = (int)MainTaskCompleteConditions.ClientObtainMagicGhost,
        OBTAINSPIRIT = (int)MainTaskCompleteConditions.ClientObtainSpirit,
        OBTAINTIRE = (int)MainTaskCompleteConditions.ClientObtainTire,
        PASSRANDOMDUNGEON = (int)MainTaskCompleteConditions.ClientPassRandomDungeon,
        PROMOTEMAGICGHOST = (int)MainTaskCompleteConditions.ClientPromoteMagicGhost,
        STRENGTHENEQUIPMENT = (int)MainTaskCompleteConditions.ClientStrengthenEquipment,
        UPGRADEACTIVESKILL = (int)MainTaskCompleteConditions.ClientUpgradeActiveSkill,
        UPGRADEMAGICGHOST = (int)MainTaskCompleteConditions.ClientUpgradeMagicGhost,
        UPGRADEPASSIVESKILL = (int)MainTaskCompleteConditions.ClientUpgradePassiveSkill,
        UPGRADEYUANSHENSKILL = (int)MainTaskCompleteConditions.ClientUpgradeYuanShenSkill,
        XILIANEQUIPMENT = (int)MainTaskCompleteConditions.ClientXiLianEquipment,
        XINFAJINGXIU = (int)MainTaskCompleteConditions.ClientXinFaJingXiu,
        XINFAXIULIAN = (int)MainTaskCompleteConditions.ClientXinFaXiuLian,
        YUANSHENPEIYU = (int)MainTaskCompleteConditions.ClientYuanShenPeiYu,
        YUANSHENZHULING = (int)MainTaskCompleteConditions.ClientYuanShenZhuLing,
    }
}
