/*
 * Defers the local player's switch between human and demon form until the player is able to act.
 * SelfSwitch records the current demon's item ID and raises a request flag. Update, called each
 * frame, drops the request if no demon item is set, there is no demon state manager or the player
 * is dead. It keeps waiting while the state is neither Human nor Demon, or while movement is
 * blocked. Then it clears the flag and calls Switch, first creating the demon game object when
 * leaving Human form without one. Release clears both the request and the recorded item.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 化魔切换助手: 记录玩家装备的化魔魔魂; 主角点击头像请求切换人形/魔形,
    /// 在能够行动时交给化魔状态管理切换
    /// </summary>
    public class AutoToDemonHelper
    {
        private Player m_player;
        /// <summary>
        /// uint.MaxValue is the "no demon item" sentinel; while it holds, Update abandons any
        /// pending request.
        /// </summary>
        private uint m_uDemonItemID = uint.MaxValue;
        private bool m_bRequestSwitch = false;

        public AutoToDemonHelper(Player player)
        {
            m_player = player;
        }

        //化魔魔魂, uint.MaxValue为没有
        public void SetDemonInfo(uint uItemID)
        {
            m_uDemonItemID = uItemID;
        }

        //主角请求切换人形/魔形
        public void SelfSwitch()
        {
            // Only the helper of the locally controlled player accepts a request; helpers of other
            // players return at once.
            if (m_player != GameClient.Instance.SelfPlayer)
            {
                return;
            }
            if (m_player.PlayerDemonMgr == null || m_player.PlayerDemonMgr.CurrentDemon == null)
            {
                return;
            }
            m_uDemonItemID = m_player.PlayerDemonMgr.CurrentDemon.ID;
            m_bRequestSwitch = true;
        }

        public void Update()
        {
            if (!m_bRequestSwitch)
            {
                return;
            }
            if (m_uDemonItemID == uint.MaxValue || m_player.IDemonStateMgr == null || !m_player.p_bAlive)
            {
                m_bRequestSwitch = false;
                return;
            }
            //切换中或动作中时等待
            DemonStateMgr.EDemonState eState = m_player.IDemonStateMgr.DemonState;
            if (eState != DemonStateMgr.EDemonState.Human && eState != DemonStateMgr.EDemonState.Demon)
            {
                return;
            }
            if (!m_player.p_kPerformerController.BeAbleBehave(BehaveStateType.MOVE))
            {
                return;
            }

            // The flag is cleared before Switch, so one click causes at most one switch.
            m_bRequestSwitch = false;
            if (eState == DemonStateMgr.EDemonState.Human && m_player.IDemonStateMgr.p_DemonGameObject == null)
            {
                m_player.IDemonStateMgr.SetDemonGameObject(m_player.IDemonStateMgr.CreateSelfPlayerDemonGameObject());
            }
            m_player.IDemonStateMgr.Switch();
        }

        public void Release()
        {
            m_bRequestSwitch = false;
            m_uDemonItemID = uint.MaxValue;
        }
    }
}
