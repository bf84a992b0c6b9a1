/*
 * Gives integer ids to the monster AI states and two aliases of them: AIState.IDLE is the decision
 * state and FSMState.DEAD is the state that stops all action. AICommandType lists its commands in
 * the same order as states 1 to 8, so each command's value is one less than its state's, for
 * example AIC_STAND is 0 while AI_STATE_STAND is 1.
 */
namespace AssemblyCSharp
{
    //怪物AI状态编号
    public static class AI_STATE_ID
    {
        public const int AI_STATE_DECISION = 0;     //决策
        public const int AI_STATE_STAND = 1;        //站立
        public const int AI_STATE_AROUND = 2;       //游走
        public const int AI_STATE_FOLLOW = 3;       //跟随
        public const int AI_STATE_BEATEN = 4;       //被击
        public const int AI_STATE_CHASE = 5;        //追击
        public const int AI_STATE_SKILL = 6;        //攻击
        public const int AI_STATE_TOPLACE = 7;      //移动到目标点
        public const int AI_STATE_STUN = 8;         //眩晕
        public const int AI_STATE_DEAD = 9;         //停止(不再行动)
    }

    //AI空闲: 重新开始决策
    public static class AIState
    {
        public const int IDLE = AI_STATE_ID.AI_STATE_DECISION;
    }

    //AI停止: 不再行动
    public static class FSMState
    {
        public const int DEAD = AI_STATE_ID.AI_STATE_DEAD;
    }

    //AI指令类型
    public enum AICommandType
    {
        AIC_STAND,
        AIC_AROUND,
        AIC_FOLLOW,
        AIC_BEATEN,
        AIC_CHASE,
        AIC_SKILL,
        AIC_TOPLACE,
        AIC_STUN,
    }
}
