/*
 * Numbers the auto-fight states, and gives AutoFSM a CUR_STATE typed as AutoStateBase so that
 * callers can reach its command, pause and resume hooks.
 */
namespace AssemblyCSharp
{
    //自动战斗状态编号
    public static class AUTO_STATE_ID
    {
        public const int AUTO_STATE_DECISION = 0;   //决策
        public const int AUTO_STATE_ATTACK = 1;     //攻击
        public const int AUTO_STATE_CHASE = 2;      //追击
        public const int AUTO_STATE_PASSIVE = 3;    //被击
        public const int AUTO_STATE_WALK = 4;       //行走
        public const int AUTO_STATE_STUN = 5;       //眩晕
    }

    public class AutoFSM : SimpleFSM
    {
        public AutoFSM()
        {
        }

        public new AutoStateBase CUR_STATE
        {
            get
            {
                // A current state that is not an AutoStateBase makes this cast throw, while no
                // state gives null.
                return (AutoStateBase)base.CUR_STATE;
            }
        }
    }
}
