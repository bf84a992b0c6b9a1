/*
 * Tree monster for the plunder dungeon that can be switched between hidden and shown. Hide and
 * Show set the same three things (model active, collider active, AI active) to false or true, so
 * the tree cannot be hit while hidden.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 掠夺副本中的摇钱树（金鸟）：对手玩家被击败前隐藏，出现后才能被攻击
    /// </summary>
    public class ImmortalTreeDungeon : Monster
    {
        public ImmortalTreeDungeon(string sTemplate)
            : base(sTemplate)
        {
        }

        /// <summary>
        /// 隐藏模型并关闭碰撞、停下AI，不能被攻击
        /// </summary>
        public void Hide()
        {
            p_kEntityObject.p_bActive = false;
            p_kEntityObject.p_bColliderActive = false;
            AICONTROLLER.OnActive = false;
        }

        /// <summary>
        /// 显示模型并打开碰撞、开动AI（怪物的AI开着才受伤害）
        /// </summary>
        public void Show()
        {
            p_kEntityObject.p_bActive = true;
            p_kEntityObject.p_bColliderActive = true;
            AICONTROLLER.OnActive = true;
        }
    }
}
