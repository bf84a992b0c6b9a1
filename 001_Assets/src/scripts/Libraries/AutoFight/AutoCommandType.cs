/*
 * Auto-fight command kinds, numbered from 0; AutoDecisionState routes only SKILL, CHASE, WALK,
 * BEATEN and STUN.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 自动战斗的命令类型
    /// </summary>
    public enum AutoCommandType
    {
        AUTOC_STAND = 0,
        AUTOC_WALK,
        AUTOC_PATROL,
        AUTOC_CHASE,
        AUTOC_SKILL,
        AUTOC_BEATEN,
        AUTOC_STUN,
        AUTOC_PICK,
    }
}
