/*
 * Decides which upgrade hint, if any, to show after the self player leaves a dungeon. OnSceneReady
 * drives it. Entering a dungeon scene calls Release, which clears the recorded outcome and picks
 * the hint type by whether the world id is listed in the table's HintCurrentSys section. Entering
 * any other scene calls Check. While the player is in the dungeon, SetPlayerLifeState and
 * SetDungoneState record the outcome that Check reads. Init must run first, because every path
 * reads the table and player it stores.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class HintUpgradeCombatMgr : Singleton<HintUpgradeCombatMgr>
    {
        /// <summary>
        /// Selects Check's branch: HintCombat shows the generic UIHint on failure, and
        /// HintCurrentSys shows the UI configured for the dungeon just left.
        /// </summary>
        private enum HINTTYPE
        {
            HintCombat = 0,
            HintCurrentSys = 1
        }
        /// <summary>
        /// Number of entries GetOpenSystem returns, drawn as distinct open levels, so the player
        /// must have unlocked at least this many.
        /// </summary>
        private const int HINT_NUM = 2;

        private HintUpgradeCombatSysTable m_HintUpgradeCombatSysTable;
        private Player m_SelfPlayer;
        private int m_nSystemOpenLv;
        /// <summary>
        /// Holds the row for the current dungeon when it is listed in HintCurrentSys, and null
        /// otherwise. Release sets it together with the HintCurrentSys type, so Check only
        /// dereferences it when it is set.
        /// </summary>
        private HintCurrentSysInfo m_HintCurrentSysInfo;
        private HINTTYPE m_eHintType;
        private DungoneState m_eDungoneState;

        public HintUpgradeCombatMgr() { }

        public void Init(Player kPlayer)
        {
            m_HintCurrentSysInfo = null;
            m_SelfPlayer = kPlayer;
            m_eHintType = HINTTYPE.HintCombat;
            m_eDungoneState = DungoneState.None;

            m_HintUpgradeCombatSysTable = Singleton<DataTableMgr>.instance.GetDataTable<HintUpgradeCombatSysTable>(DataTableName.HINT_COMBAT_TABLE);

            // Minimum role level for UIHint to appear, taken from the HintSystemOpenLv attribute
            // on the table's root.
            m_nSystemOpenLv = m_HintUpgradeCombatSysTable.GetHintCombatOpenLevel();
        }

        /// <summary>
        /// Runs on entry to a dungeon scene. It resets the outcome to None and chooses the hint
        /// type for this dungeon.
        /// </summary>
        private void Release(uint uWorldID)
        {
            m_HintCurrentSysInfo = null;
            m_eDungoneState = DungoneState.None;
            // The table fills the id list and the row dictionary together, so a true result here
            // always yields a non-null row.
            if (m_HintUpgradeCombatSysTable.CheckType(uWorldID))
            {
                m_eHintType = HINTTYPE.HintCurrentSys;
                m_HintCurrentSysInfo = m_HintUpgradeCombatSysTable.GetHintCurrentSysInfo(uWorldID);
            }
            else
            {
                m_eHintType = HINTTYPE.HintCombat;
            }
        }

        /// <summary>
        /// Only the self player counts. Death marks the dungeon Fail, and being alive resets it to
        /// None, discarding an earlier Fail.
        /// </summary>
        public void SetPlayerLifeState(Entity kEntity, bool bAlive)
        {
            if (kEntity as Player == GameClient.Instance.SelfPlayer)
            {
                m_eDungoneState = bAlive ? DungoneState.None : DungoneState.Fail;
            }
        }

        public void SetDungoneState(DungoneState eDungoneState)
        {
            m_eDungoneState = eDungoneState;
        }

        /// <summary>
        /// Shows at most one hint from the recorded outcome. Example: in a HintCurrentSys dungeon
        /// with bIsAlwaysHint false, Fail shows the generic hint and Success shows the configured
        /// UI. With bIsAlwaysHint true, the configured UI shows for any outcome other than None.
        /// </summary>
        private void Check()
        {
            if (m_eDungoneState == DungoneState.None)
            {
                return;
            }

            if (m_eHintType == HINTTYPE.HintCombat)
            {
                if (m_eDungoneState == DungoneState.Fail)
                {
                    HintCombatUI();
                }
            }
            else if (m_eHintType == HINTTYPE.HintCurrentSys)
            {
                if (m_HintCurrentSysInfo.bIsAlwaysHint)
                {
                    HintCurrentSysUI();
                }
                else if (m_eDungoneState == DungoneState.Fail)
                {
                    HintCombatUI();
                }
                else if (m_eDungoneState == DungoneState.Success)
                {
                    HintCurrentSysUI();
                }
            }

        }

        private void HintCombatUI()
        {
            // Below the table's open level nothing is shown.
            if (m_SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt() >= m_nSystemOpenLv)
            {
                UIMgr.instance.ShowUi<UIHint>();
            }
        }

        private void HintCurrentSysUI()
        {
            // Resolves the configured UI class by name in the AssemblyCSharp namespace. An unknown
            // name yields null, which skips the generic open, but the world-specific messages
            // below still run.
            Type kSysType = Type.GetType("AssemblyCSharp." + m_HintCurrentSysInfo.sUIName);
            // The nine-sword and guild-boss dungeons skip the generic open; their branches below
            // reach their UIs through CreateAndSendMessage instead.
            if (kSysType != null && m_HintCurrentSysInfo.uWorldID != GameClient.Instance.SelfPlayer.INineSwordMgr.DungeonID
                && m_HintCurrentSysInfo.uWorldID != GlobalVars.GUILD_BOSS_DUNGEON_ID)
            {
                // ShowUi is generic, so reflection builds ShowUi for the runtime type and invokes
                // it on the UIMgr instance with no arguments.
                typeof(UIMgr).GetMethod("ShowUi").MakeGenericMethod(kSysType).Invoke(UIMgr.instance, null);
            }
            // Dungeons chosen by world id also get a follow-up message; the nine-sword branch
            // forwards the recorded Success or Fail state.
            if (m_HintCurrentSysInfo.uWorldID == GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID)
            {
                UIMgr.instance.CreateAndSendMessage<UIActivityEntry, ActivityID>("PopupUI", ActivityID.GuChenNiXi);
            }
            else if (m_HintCurrentSysInfo.uWorldID == GlobalVars.ESCORT_DUNGEON_ID)
            {
                UIMgr.instance.CreateAndSendMessage<UIActivityEntry, ActivityID>("PopupUI", ActivityID.Escort);
            }
            else if (m_HintCurrentSysInfo.uWorldID == GlobalVars.SECRET_SPACE_ID)
            {
                UIMgr.instance.CreateAndSendMessage<UIActivityEntry, ActivityID>("PopupUI", ActivityID.SecretSpace);
            }
            else if (m_HintCurrentSysInfo.uWorldID == GameClient.Instance.SelfPlayer.INineSwordMgr.DungeonID)
            {
                UIMgr.instance.CreateAndSendMessage<UINineSword, DungoneState>("PopupUI", m_eDungoneState);
            }
            else if (m_HintCurrentSysInfo.uWorldID == GlobalVars.GUILD_BOSS_DUNGEON_ID)
            {
                UIMgr.instance.CreateAndSendMessage<UIBangPai, BangPaiPages>("InitWindowConfig", BangPaiPages.Boss);
            }
        }

        /// <summary>
        /// Calls with bBeginScene false are ignored.
        /// </summary>
        public void OnSceneReady(bool bBeginScene)
        {
            if (bBeginScene)
            {
                if (GameClient.Instance.p_kWorld.p_eWorldType == WorldType.DUNGEON)
                {
                    Release(GameClient.Instance.p_kWorld.p_uWorldID);
                }
                else
                {
                    Check();
                }
            }
        }
        public List<HintCombatInfo> GetOpenSystem()
        {
            List<int> kOpenLvList = m_HintUpgradeCombatSysTable.GetHintCombatOpenLv();
            int nRoleLv = m_SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt();
            // The filter builds a new list because the draw below removes items, and
            // GetHintCombatOpenLv returns the table's own list.
            List<int> kPlayerOpenLvList = new List<int>();
            for (int i = 0; i < kOpenLvList.Count; i++)
            {
                if (nRoleLv >= kOpenLvList[i])
                {
                    kPlayerOpenLvList.Add(kOpenLvList[i]);
                }
            }

            // The int cast and the 0xffff mask keep the seed in 0 to 65535.
            Random kRandom = new Random(((int)DateTime.Now.Ticks & 0xffff));
            List<HintCombatInfo> kSysTable = new List<HintCombatInfo>();
            for (int i = 0; i < HINT_NUM; i++)
            {
                // Picking and then removing by index draws without replacement. Example: open
                // levels 10, 20, 30 and role level 25 leave 10 and 20, so both entries come back
                // in random order.
                int index = kRandom.Next(kPlayerOpenLvList.Count);
                kSysTable.Add(m_HintUpgradeCombatSysTable.GetHintCombatInfo(kPlayerOpenLvList[index]));
                kPlayerOpenLvList.RemoveAt(index);
            }

            return kSysTable;
        }
    }
}
