/*
 * Client-side logic for the immortal tree feature. It keeps banked money, last collection time,
 * protection end time, plunder counts and a queue of combat records, and turns UI actions into
 * network requests: collect, grow, refresh opponent, cancel protection and avenge. Methods that
 * take S2C messages write the replies back into this state and the UI. Current profit is worked
 * out locally from the time since the last collection and capped by the data table. A challenge
 * enters the challenge dungeon with mChallengeType set; SpawnOpponentPlayer builds the opponent,
 * tree and bird effect; death events lead to SendChallengeResult; HandleChallengeResult records
 * the fight and shows the outcome. The opponent fields are shared state, written by SetOppoent or
 * SetRevengeRecord and read when spawning and recording.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using vallerel;

namespace AssemblyCSharp
{
    public class ImmortalTreeMgr
    {
        /// <summary>
        /// Checked before a challenge starts; when it is zero, BuyPlunderCount decides between the
        /// "no challenge" toast and the buy dialog. Nothing in this class decrements either count.
        /// </summary>
        public uint FreePlunderCount;

        public uint BuyPlunderCount;

        /// <summary>
        /// Timestamp in the same units as BtDateTime.GetNowTime_t; profit accrues from this point
        /// in GetCurrentProfit.
        /// </summary>
        public ulong LastCollectTime;

        /// <summary>
        /// Money banked at the last collection; write it through Money so OnMoneyChange listeners
        /// run.
        /// </summary>
        private uint m_money;

        /// <summary>
        /// Absolute time at which protection ends; protection is active while this is later than
        /// now.
        /// </summary>
        public ulong ProtectTime;

        public bool LockOn;

        private Queue<ImmortalTreeRecord> mRecordList;

        /// <summary>
        /// Loaded once in the constructor; supplies costs, accrual interval, profit caps, templates
        /// and spawn spots.
        /// </summary>
        private ImmortalTreeDataTable mITreeDT;

        /// <summary>
        /// This and the next four opponent fields are set by SetOppoent or SetRevengeRecord, copied
        /// into new records, and used to build a robot opponent.
        /// </summary>
        private string mOpponentName;

        private ulong mOpponentMoney;

        private uint mOpponentTitleLv;

        private uint mOpponentClass;

        private uint mOpponentLevel;

        /// <summary>
        /// FightTime of the record being avenged; 0 means no revenge is pending. SetOppoent and
        /// SetRevengeRecord clear it.
        /// </summary>
        private ulong mRevengeTarget;

        /// <summary>
        /// Set to 1 for a normal challenge and 3 for a revenge. HasMessage looks for unread records
        /// of type 2, which only come from server-supplied records.
        /// </summary>
        private uint mChallengeType;

        /// <summary>
        /// This and mOpponentTreeDead are reset in SpawnOpponentPlayer and reported to the server
        /// in SendChallengeResult.
        /// </summary>
        private bool mOpponentPlayerDead;

        private Player mOpponentPlayer;

        private bool mOpponentTreeDead;

        private ImmortalTreeDungeon mOpponentTree;

        /// <summary>
        /// Created inactive when the opponent is spawned and switched on in ShowGoldenBird.
        /// </summary>
        private GameObject mBirdBirthEffect;

        /// <summary>
        /// Blocks repeat collect requests until HandleCollectMoneyResult clears it; if no reply
        /// arrives it stays set and collection is ignored.
        /// </summary>
        private bool mSendingCollectMoneyMsg;

        /// <summary>
        /// Root of the effect played on the self player when a challenge is entered; OnSceneReady
        /// destroys it on return to town.
        /// </summary>
        private GameObject m_EffectGameObject;

        /// <summary>
        /// Allows the guide-step collect request to be sent only once for the life of this manager.
        /// </summary>
        private bool m_bIsOnce;

        public event Action OnMoneyChange;

        /// <summary>
        /// Read from the player's attribute on every access, not cached; 0 means the feature is not
        /// open yet.
        /// </summary>
        public int Level
        {
            get
            {
                int result = GameClient.Instance.SelfPlayer.Data.GetAttribute("ImmortalTreeLevel").AttributeValue.AsInt();
                return result;
            }
        }

        public int TitleLevel
        {
            get
            {
                int result = GameClient.Instance.SelfPlayer.Data.GetAttribute("titlelv").AttributeValue.AsInt();
                return result;
            }
        }

        public uint Money
        {
            // The setter raises OnMoneyChange even when the value does not change.
            get
            {
                return this.m_money;
            }
            set
            {
                this.m_money = value;
                if (this.OnMoneyChange != null)
                {
                    this.OnMoneyChange();
                }
            }
        }

        public bool IsOpen()
        {
            return this.Level > 0;
        }

        public bool BeUnderAttack()
        {
            return this.LockOn;
        }

        public void Unlock()
        {
            UIMgr.instance.SendMessage<UIImmortalTree>("Unlock");
        }

        /// <summary>
        /// Three paths: guide step 61 sends one request regardless of profit; otherwise zero profit
        /// shows a toast and any profit sends a request.
        /// </summary>
        public void CollectMoney()
        {
            if (this.mSendingCollectMoneyMsg)
            {
                return;
            }
            if (Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 61u)
            {
                if (!this.m_bIsOnce)
                {
                    this.m_bIsOnce = true;
                    // The flag is raised before sending, so taps made while waiting for the reply
                    // return at the top.
                    this.mSendingCollectMoneyMsg = true;
                    C2S_GetImmortalTreeMoney message = new C2S_GetImmortalTreeMoney();
                    NetWorkMgr.NetWork.SendNetMessage<C2S_GetImmortalTreeMoney>(message);
                    if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UIImmortalTree"))
                    {
                        Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                    }
                }
            }
            else if (this.GetCurrentProfit() == 0u)
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString("ITREE_NO_PROFIT"));
            }
            else
            {
                // Raised before sending so taps made while waiting for the reply return early.
                this.mSendingCollectMoneyMsg = true;
                C2S_GetImmortalTreeMoney message2 = new C2S_GetImmortalTreeMoney();
                NetWorkMgr.NetWork.SendNetMessage<C2S_GetImmortalTreeMoney>(message2);
            }
        }

        /// <summary>
        /// Only fields marked as specified overwrite local state. The in-flight flag is cleared
        /// last, after the UI refresh and sound.
        /// </summary>
        public void HandleCollectMoneyResult(S2C_GetImmortalTreeMoney result)
        {
            if (result.ImmortalTreeMoneySpecified)
            {
                this.Money = result.ImmortalTreeMoney;
            }
            if (result.ImmortalTreeLastTimeSpecified)
            {
                this.LastCollectTime = result.ImmortalTreeLastTime;
            }
            UIMgr.instance.SendMessage<UIImmortalTree>("SetMyTree");
            UIMgr.instance.SendMessage<UIImmortalTree>("ShowCollectMoneyEffect");
            SoundManager.instance.PlaySoundEffect("GoldEgg");
            this.mSendingCollectMoneyMsg = false;
        }

        /// <summary>
        /// The next level needs a title level of at least Level + 1 and enough skill points. For
        /// example, a level 3 tree needs titlelv 4. The cost is looked up by the current level, and
        /// the upgrade runs only after the player confirms.
        /// </summary>
        public void UpgradeTree()
        {
            PlayerData data = GameClient.Instance.SelfPlayer.Data;
            uint upgradeSkillPoint = this.mITreeDT.GetUpgradeSkillPoint(this.Level);
            if (data.GetAttribute("titlelv").AttributeValue.AsInt() < this.Level + 1)
            {
                UIMgr.instance.ShowToast(string.Format(StringTable.instance.GetString("ITREE_INSUFFICIENT_TITLE"), this.Level + 1));
            }
            else if (data.GetAttribute("skillpoint").AttributeValue.AsInt() < (long)((ulong)upgradeSkillPoint))
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString("ITREE_INSUFFICIENT_ENERGY"));
            }
            else
            {
                UIMgr.instance.CallAlertWindow(string.Format(StringTable.instance.GetString("ITREE_UPGRADE_COMFIRM"), this.Level, upgradeSkillPoint), new Action(this.ConfirmUpgradeTree), null);
            }
        }

        /// <summary>
        /// Sends the grow request without waiting. Level changes only when the player's
        /// ImmortalTreeLevel attribute changes.
        /// </summary>
        public void ConfirmUpgradeTree()
        {
            C2S_GrowImmortalTree message = new C2S_GrowImmortalTree();
            NetWorkMgr.NetWork.SendNetMessage<C2S_GrowImmortalTree>(message);
            Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.ImmortalTreeUpgrade, null, null);
        }

        /// <summary>
        /// Returns null when the feature is closed, and also when no records have been loaded or
        /// added yet.
        /// </summary>
        public Queue<ImmortalTreeRecord> GetCombatRecords()
        {
            if (!this.IsOpen())
            {
                return null;
            }
            return this.mRecordList;
        }

        /// <summary>
        /// Builds a record from the current opponent fields and mChallengeType, stamped with local
        /// time. The reward is truncated to uint.
        /// </summary>
        private void AddCombatRecord(ulong reward, uint star)
        {
            if (!this.IsOpen())
            {
                return;
            }
            ImmortalTreeRecord immortalTreeRecord = new ImmortalTreeRecord();
            immortalTreeRecord.bRead = false;
            immortalTreeRecord.sName = this.mOpponentName;
            immortalTreeRecord.uMoney = (uint)reward;
            immortalTreeRecord.FightTime = (ulong)BtDateTime.GetNowTime_t();
            immortalTreeRecord.star = star;
            immortalTreeRecord.uChallengeType = this.mChallengeType;
            immortalTreeRecord.uTitleLevel = this.mOpponentTitleLv;
            immortalTreeRecord.uSchoolType = this.mOpponentClass;
            immortalTreeRecord.uLevel = this.mOpponentLevel;
            // Creates the queue on first use. Once the queue holds 10, the oldest record is
            // dropped before the new one goes in, so local adds keep it at 10.
            if (this.mRecordList == null)
            {
                this.mRecordList = new Queue<ImmortalTreeRecord>();
            }
            else if (this.mRecordList.Count == 10)
            {
                this.mRecordList.Dequeue();
            }
            this.mRecordList.Enqueue(immortalTreeRecord);
        }

        /// <summary>
        /// Marks every record read locally and notifies the server only if at least one record was
        /// unread, so a repeat call sends nothing.
        /// </summary>
        public void ClearUnreadCombatRecords()
        {
            if (!this.IsOpen())
            {
                return;
            }
            if (this.mRecordList == null)
            {
                return;
            }
            bool flag = false;
            foreach (ImmortalTreeRecord immortalTreeRecord in this.mRecordList)
            {
                if (!immortalTreeRecord.bRead)
                {
                    immortalTreeRecord.bRead = true;
                    flag = true;
                }
            }
            if (flag)
            {
                C2S_ReadFightRecord message = new C2S_ReadFightRecord();
                NetWorkMgr.NetWork.SendNetMessage<C2S_ReadFightRecord>(message);
            }
        }

        /// <summary>
        /// During guide step 61 the refresh is free and skips the money check. Otherwise, too
        /// little money opens quick buy and returns false. Money is not deducted locally.
        /// </summary>
        public bool RefreshOpponent()
        {
            if (Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide && Singleton<ZwNoviceGuideMng>.Instance.CurGuideID == 61u)
            {
                UIMgr.instance.SendMessage<UIImmortalTree>("ShowSearchOpponentEffect");
                C2S_RefreshImmortalTreeOpponent message = new C2S_RefreshImmortalTreeOpponent();
                NetWorkMgr.NetWork.SendNetMessage<C2S_RefreshImmortalTreeOpponent>(message);
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UIImmortalTree"))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
                return true;
            }
            if ((ulong)GameClient.Instance.SelfPlayer.Data.GetAttribute("money").AttributeValue.AsUInt() < (ulong)this.mITreeDT.RefreshOpponentCost)
            {
                QuickBuyMgr.instance.OpenQuickBuyWindow(QuickBuyType.MONEY);
                return false;
            }
            UIMgr.instance.SendMessage<UIImmortalTree>("ShowSearchOpponentEffect");
            C2S_RefreshImmortalTreeOpponent message2 = new C2S_RefreshImmortalTreeOpponent();
            NetWorkMgr.NetWork.SendNetMessage<C2S_RefreshImmortalTreeOpponent>(message2);
            return true;
        }

        /// <summary>
        /// Stores the new opponent and forwards the message to the UI. Clearing mRevengeTarget
        /// makes a later bought challenge count as a normal one.
        /// </summary>
        public void SetOppoent(S2C_RefreshImmortalTreeOpponent msg)
        {
            this.mOpponentName = msg.OpponentName;
            this.mOpponentMoney = msg.PlunderMoney;
            this.mOpponentTitleLv = msg.TitleLevel;
            this.mOpponentClass = msg.uSchoolType;
            this.mOpponentLevel = msg.OpponentLevel;
            UIMgr.instance.SendMessage<UIImmortalTree, S2C_RefreshImmortalTreeOpponent>("SetOpponentInfo", msg);
            this.mRevengeTarget = 0uL;
        }

        public void RenounceOpponent()
        {
        }

        /// <summary>
        /// Money plus whole check intervals elapsed times the unit profit for the title level,
        /// capped at GetMaxProfit. If the clock is behind LastCollectTime, elapsed time is treated
        /// as zero. Example: LastCollectTime 1000, now 1250, interval 60 gives 4 intervals (partial
        /// intervals are dropped); a unit profit of 5 gives Money + 20, then the cap applies.
        /// </summary>
        public uint GetCurrentProfit()
        {
            if (!this.IsOpen())
            {
                return 0u;
            }
            ulong nowTime_t = (ulong)BtDateTime.GetNowTime_t();
            if (nowTime_t < this.LastCollectTime)
            {
                nowTime_t = this.LastCollectTime;
            }
            uint checkInterval = (uint)this.mITreeDT.CheckInterval;
            uint num = (uint)(nowTime_t - this.LastCollectTime) / checkInterval;
            uint unitProfit = this.mITreeDT.GetUnitProfit(this.TitleLevel);
            uint num2 = this.Money + num * unitProfit;
            uint maxProfit = this.GetMaxProfit();
            if (num2 > maxProfit)
            {
                num2 = maxProfit;
            }
            return num2;
        }

        /// <summary>
        /// Falls back to the title level 1 cap when the feature is closed, so UI ratios still have
        /// a maximum.
        /// </summary>
        public uint GetMaxProfit()
        {
            if (!this.IsOpen())
            {
                return this.mITreeDT.GetMaxProfit(1);
            }
            uint maxProfit = this.mITreeDT.GetMaxProfit(this.TitleLevel);
            return maxProfit;
        }

        /// <summary>
        /// Seconds of protection left, floored at 0; also 0 when closed or unset. For example,
        /// ProtectTime 5000 at now 4800 returns 200.
        /// </summary>
        public long GetProtectTime()
        {
            if (!this.IsOpen())
            {
                return 0L;
            }
            if (this.ProtectTime <= 0uL)
            {
                return 0L;
            }
            long num = (long)this.ProtectTime - BtDateTime.GetNowTime_t();
            if (num < 0L)
            {
                num = 0L;
            }
            return num;
        }

        public bool BeUnderProtect()
        {
            if (!this.IsOpen())
            {
                return false;
            }
            if (this.ProtectTime > (ulong)BtDateTime.GetNowTime_t())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets ProtectTime to now locally, so BeUnderProtect is false at once, then tells the
        /// server. It does nothing if protection has already ended.
        /// </summary>
        public void CancelProtect()
        {
            if (!this.IsOpen())
            {
                return;
            }
            if (this.ProtectTime > (ulong)BtDateTime.GetNowTime_t())
            {
                this.ProtectTime = (ulong)BtDateTime.GetNowTime_t();
                C2S_CancelProtect message = new C2S_CancelProtect();
                NetWorkMgr.NetWork.SendNetMessage<C2S_CancelProtect>(message);
            }
        }

        /// <summary>
        /// With no free plunders, the buy dialog opens only if purchases remain. Otherwise the
        /// method finishes the guide step if one is active, closes the tree UI and requests entry
        /// to the challenge dungeon.
        /// </summary>
        public void ChallengeOponent()
        {
            if (this.FreePlunderCount <= 0u)
            {
                if (this.BuyPlunderCount <= 0u)
                {
                    UIMgr.instance.ShowToast(StringTable.instance.GetString("ITREE_DEVOID_OF_CHALLENGE"));
                }
                else
                {
                    UIMgr.instance.SendMessage<UIImmortalTree>("ShowBuyChallenge");
                }
            }
            else
            {
                if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck("UIImmortalTree"))
                {
                    Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
                }
                UIMgr.instance.CloseUi<UIImmortalTree>();
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.ChallengeImmortalTree, null, null);
                GameClient.Instance.RequestEnterDungeon(GlobalVars.ITREE_CHALLENGE_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
                // Set after the dungeon request; AddCombatRecord reads it when the result arrives.
                this.mChallengeType = 1u;
            }
        }

        /// <summary>
        /// Silver and gold count together against PlunderCost. A pending revenge target switches to
        /// a revenge challenge through SetRevengeRecord; otherwise the challenge is normal. No
        /// purchase message is sent here before entering the dungeon.
        /// </summary>
        public void ConfirmBuyChallenge()
        {
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsInt() + GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsInt() < (long)((ulong)this.mITreeDT.PlunderCost))
            {
                UIMgr.instance.ShowToast(StringTable.instance.GetString("SILVER_NOTENOUGH"));
            }
            else
            {
                if (this.mRevengeTarget != 0uL)
                {
                    this.SetRevengeRecord();
                }
                else
                {
                    this.mChallengeType = 1u;
                }
                GameClient.Instance.RequestEnterDungeon(GlobalVars.ITREE_CHALLENGE_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
            }
        }

        public uint GetAvatarUponProfit()
        {
            // Fill ratio of the tree. For example, 300 of 600 gives 0.5.
            float ratio = (float)this.GetCurrentProfit() / (float)this.GetMaxProfit();
            return ImmortalTreeMgr.GetAvatarUponProfit(ratio);
        }

        /// <summary>
        /// Returns the value of the first entry, in ProfitAvatars enumeration order, whose key is
        /// at least ratio, or 0 if none is. With keys 0.3, 0.6 and 1.0, a ratio of 0.5 picks the
        /// 0.6 entry.
        /// </summary>
        public static uint GetAvatarUponProfit(float ratio)
        {
            ImmortalTreeDataTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);
            foreach (KeyValuePair<float, uint> keyValuePair in dataTable.ProfitAvatars)
            {
                if (keyValuePair.Key >= ratio)
                {
                    return keyValuePair.Value;
                }
            }
            return 0u;
        }

        /// <summary>
        /// Freezes combat (player idle, AI paused, combat buttons off) and stores a record before
        /// showing any UI. A star count above zero is treated as a win; zero shows the
        /// failed-dungeon screen.
        /// </summary>
        public void HandleChallengeResult(S2C_ImmortalTreePlunderResult result)
        {
            GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
            GameClient.Instance.p_kWorld.PauseAI();
            Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.ImmortalTreeResult, null, null);
            InputMgr.Instance.DisableCombatButtons();
            UIMgr.instance.SendMessage<UIDungeonCombat>("HiteUIofPart");
            this.AddCombatRecord(result.PlunderMoney, result.star);
            if (result.star > 0u)
            {
                // Layout read by the result window: 0 success, 1 star, 2 plundered money, 3
                // opponent's money, 4 own title level, 5 own title exp. All are captured now,
                // before the window opens.
                object[] array = new object[6];
                array.SetValue(result.success, 0);
                array.SetValue(result.star, 1);
                array.SetValue(result.PlunderMoney, 2);
                array.SetValue(this.mOpponentMoney, 3);
                array.SetValue(GameClient.Instance.SelfPlayer.Data.GetAttribute("titlelv").AttributeValue.AsInt(), 4);
                array.SetValue(GameClient.Instance.SelfPlayer.Data.GetAttribute("titleexp").AttributeValue.AsUInt(), 5);
                GameClient.Instance.StartCoroutine(this.DelayWinPoseTime(array));
                LogicEvent logicEvent = new LogicEvent();
                logicEvent.Type = LogicEventType.ImmortalTreeUpgrade;
                // The upgrade event carries the title level from index 4 as its argument.
                logicEvent.PushArg(array[4]);
                Singleton<LogicEventSystem>.Instance.FireLogicEvent(logicEvent);
            }
            else
            {
                UIMgr.instance.CreateAndSendMessage<UIFinishDungeon>("DungeonFaild");
            }
        }

        /// <summary>
        /// The 2.5 second wait lets the win pose play before the result window opens.
        /// </summary>
        private IEnumerator<YieldInstruction> DelayWinPoseTime(object[] source)
        {
            yield return new WaitForSeconds(2.5f);
            UIMgr.instance.CreateAndSendMessage<UIFinishDungeon, object[]>("ImmortalTreeChallengeResult", source);
            yield break;
        }

        /// <summary>
        /// Returns 1 while the feature is closed, so callers always get a usable level.
        /// </summary>
        public int GetTreeLevel()
        {
            if (this.IsOpen())
            {
                return this.Level;
            }
            return 1;
        }

        /// <summary>
        /// True when the feature is open and any of these hold: free plunders left, profit to
        /// collect, or an unread record of challenge type 2.
        /// </summary>
        public bool HasMessage()
        {
            if (!this.IsOpen())
            {
                return false;
            }
            if (this.FreePlunderCount > 0u)
            {
                return true;
            }
            if (this.GetCurrentProfit() > 0u)
            {
                return true;
            }
            if (this.mRecordList == null)
            {
                return false;
            }
            foreach (ImmortalTreeRecord immortalTreeRecord in this.mRecordList)
            {
                if (!immortalTreeRecord.bRead && immortalTreeRecord.uChallengeType == 2u)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on every scene-ready event but only acts on a begin-scene in town, removing the
        /// challenge effect left over from the dungeon.
        /// </summary>
        private void OnSceneReady(bool bBeginScene)
        {
            if (bBeginScene && GameClient.Instance.p_kWorld.p_eWorldType == WorldType.TOWN && this.m_EffectGameObject != null)
            {
                UnityEngine.Object.DestroyImmediate(this.m_EffectGameObject);
                this.m_EffectGameObject = null;
            }
        }

        /// <summary>
        /// Drops the directory part and the last six characters. For example, "fx/bird.asset"
        /// becomes "bird". A name with fewer than six characters after the last slash makes
        /// Substring throw.
        /// </summary>
        private string GetAssetName(string ResName)
        {
            int num = ResName.LastIndexOf('/');
            return ResName.Substring(num + 1, ResName.Length - num - 7);
        }

        public uint OpponentPlayerTitleLevel
        {
            get
            {
                return this.mOpponentTitleLv;
            }
        }

        /// <summary>
        /// Subscribes to scene-ready events for the manager's lifetime and loads the data table
        /// that most methods read through mITreeDT.
        /// </summary>
        public ImmortalTreeMgr()
        {
            EventCenter.Instance.m_dSceneReadyEvent += this.OnSceneReady;
            this.mITreeDT = Singleton<DataTableMgr>.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);
        }

        /// <summary>
        /// Replaces the whole queue in the server's order. The 10-record limit applied in
        /// AddCombatRecord does not run here.
        /// </summary>
        public void SetBattleRecordsFromServer(List<ImmortalTreeRecord> recordList)
        {
            this.mRecordList = new Queue<ImmortalTreeRecord>();
            for (int i = 0; i < recordList.Count; i++)
            {
                this.mRecordList.Enqueue(recordList[i]);
            }
        }

        /// <summary>
        /// Avenging cancels protection, so under attack or protection the player must confirm
        /// first; otherwise the request goes out at once.
        /// </summary>
        public void Revenge(ulong fightTime)
        {
            this.mRevengeTarget = fightTime;
            if (this.BeUnderAttack() || this.BeUnderProtect())
            {
                UIMgr.instance.CallAlertWindow(StringTable.instance.GetString("ITREE_CANCEL_PROTECT"), new Action(this.ConfirmRevenge), null);
            }
            else
            {
                this.DoRevenge();
            }
        }

        /// <summary>
        /// Protection is cancelled before the avenge request is sent.
        /// </summary>
        private void ConfirmRevenge()
        {
            this.CancelProtect();
            this.DoRevenge();
        }

        /// <summary>
        /// The target record is identified to the server only by its FightTime.
        /// </summary>
        private void DoRevenge()
        {
            C2S_ImmortalTreeAvenge c2S_ImmortalTreeAvenge = new C2S_ImmortalTreeAvenge();
            c2S_ImmortalTreeAvenge.FightTime = this.mRevengeTarget;
            NetWorkMgr.NetWork.SendNetMessage<C2S_ImmortalTreeAvenge>(c2S_ImmortalTreeAvenge);
        }

        /// <summary>
        /// If avenging is refused, a toast shows. Without free plunders, the same buy or none logic
        /// as ChallengeOponent applies. Otherwise the revenge record is applied before the dungeon
        /// is entered.
        /// </summary>
        public void HandleRevengeResult(S2C_ImmortalTreeAvenge result)
        {
            if (!result.CanbeChallenge)
            {
                SoundManager.instance.PlaySoundEffect("Fuchou");
                UIMgr.instance.ShowToast(StringTable.instance.GetString("ITREE_CANT_REVENGE"));
            }
            else if (this.FreePlunderCount <= 0u)
            {
                if (this.BuyPlunderCount <= 0u)
                {
                    UIMgr.instance.ShowToast(StringTable.instance.GetString("ITREE_DEVOID_OF_CHALLENGE"));
                }
                else
                {
                    UIMgr.instance.SendMessage<UIImmortalTree>("ShowBuyChallenge");
                }
            }
            else
            {
                this.SetRevengeRecord();
                UIMgr.instance.CloseUi<UIImmortalTree>();
                GameClient.Instance.RequestEnterDungeon(GlobalVars.ITREE_CHALLENGE_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
            }
        }

        /// <summary>
        /// Finds the record whose FightTime matches the target, marks it avenged and loads its
        /// opponent data. If none matches, the previous opponent fields stay. It always clears the
        /// target and sets challenge type 3. mRecordList must not be null here.
        /// </summary>
        private void SetRevengeRecord()
        {
            using (Queue<ImmortalTreeRecord>.Enumerator enumerator = this.mRecordList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ImmortalTreeRecord immortalTreeRecord = enumerator.Current;
                    if (immortalTreeRecord.FightTime == this.mRevengeTarget)
                    {
                        immortalTreeRecord.bAvenge = true;
                        this.mOpponentName = immortalTreeRecord.sName;
                        this.mOpponentTitleLv = immortalTreeRecord.uTitleLevel;
                        this.mOpponentClass = immortalTreeRecord.uSchoolType;
                        this.mOpponentLevel = immortalTreeRecord.uLevel;
                        break;
                    }
                }
            }
            this.mRevengeTarget = 0uL;
            this.mChallengeType = 3u;
        }

        /// <summary>
        /// Loading is asynchronous; the effect is played in OnEffectLoaded once the bundle is
        /// ready.
        /// </summary>
        private void CreatEffect()
        {
            Player selfPlayer = GameClient.Instance.SelfPlayer;
            ResMgr.instance.StartLoadBundle(GameConfig.EFFECT_HUAMO, new ResMgr.OnLoadResFinished(this.OnEffectLoaded));
        }

        private void OnEffectLoaded()
        {
            Player selfPlayer = GameClient.Instance.SelfPlayer;
            uint value = EffectManager.instance.PlayEffect(selfPlayer.p_uID, GameConfig.EFFECT_HUAMO, true, -1f, false, 1.2f, Vector3.zero, EffectManager.EffectMode.EM_NODE, selfPlayer.p_kEntityObject.p_kCameraTarget.name, new Vector3(0f, 0f, 0f), false, EffectManager.EffectType.ET_DEFAULT, 1f);
            // The effect root is kept so OnSceneReady can destroy it later.
            this.m_EffectGameObject = EffectManager.instance.GetEffect(value).effectRoot;
        }

        private void UnLoadEffect()
        {
            ResMgr.instance.UnLoadBundle(GameConfig.EFFECT_HUAMO, false);
        }

        /// <summary>
        /// Must run after SpawnOpponentPlayer, since it scales mOpponentPlayer's HP. Input and
        /// skill buttons stay off until HandleChallengeStart.
        /// </summary>
        public void HandleEnterChallenge()
        {
            UISkillButton.p_bSkillButtonVisible = false;
            UIMgr.instance.SendMessage<UIDungeonCombat, bool>("HideHuaMoFunc", false);
            InputMgr.Instance.Disable();
            GameClient.Instance.SelfPlayer.ShowHeadBoard(true);
            GameClient.Instance.SelfPlayer.ShowName(true);
            GameClient.Instance.SelfPlayer.ShowTitle(true);
            this.CreatEffect();
            this.ScalePlayerHp(GameClient.Instance.SelfPlayer);
            this.ScalePlayerHp(this.mOpponentPlayer);
        }

        /// <summary>
        /// Gives control back to the player and starts the opponent's automatic combat.
        /// </summary>
        public void HandleChallengeStart()
        {
            UISkillButton.p_bSkillButtonVisible = true;
            InputMgr.Instance.Enable();
            this.mOpponentPlayer.IsAutoCombat = true;
        }

        /// <summary>
        /// Resets the death flags, then builds three things asynchronously: the opponent player
        /// from the template for mOpponentClass, the tree from the template for the opponent's tree
        /// level, and the bird effect. In each GenerateClientEntity call, the first callback fills
        /// data and the second places and initialises the entity.
        /// </summary>
        public void SpawnOpponentPlayer(S2C_GoldIslandOpponentData result)
        {
            this.mOpponentPlayerDead = false;
            this.mOpponentTreeDead = false;
            this.mOpponentTree = null;
            EntityTemplateTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            string dungoenTemplateWithLevel = this.mITreeDT.GetDungoenTemplateWithLevel((int)result.ImmortalTreeLevel);
            PlayerType playerType = (PlayerType)this.mOpponentClass;
            EntityTemplate playerTemplate = dataTable.p_kPlayerTemplateTable[playerType];
            GameClient.Instance.p_kWorld.GenerateClientEntity(playerTemplate.m_sName, string.Empty, GenerateGameObjectMode.UNIQUE, null, delegate(Entity kEntity)
            {
                this.mOpponentPlayer = (kEntity as Player);
                PlayerData data = this.mOpponentPlayer.Data;
                // A robot gets its data from a template keyed by class and level, each template
                // equipment at level 1, and a resonance style equal to the lower of its two
                // resonance levels.
                if (result.IsRobot)
                {
                    this.mOpponentPlayer.IsRobot = true;
                    RebotData rebotTemplet = Singleton<RebotDataFactory>.Instance.GetRebotTemplet(this.mOpponentClass, this.mOpponentLevel);
                    Singleton<RebotDataFactory>.Instance.CreateRebotData(this.mOpponentPlayer, rebotTemplet);
                    data.GetAttribute("name").AttributeValue.Value = this.mOpponentName;
                    Dictionary<uint, int> dictionary = new Dictionary<uint, int>();
                    foreach (uint key in rebotTemplet.RebotEquipments)
                    {
                        dictionary.Add(key, 1);
                    }
                    this.mOpponentPlayer.SetStyleComponentWithLevel(dictionary);
                    uint num = this.mOpponentPlayer.Data.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();
                    uint num2 = this.mOpponentPlayer.Data.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();
                    uint reson = (num > num2) ? num2 : num;
                    this.mOpponentPlayer.SetResonStyle(reson);
                }
                else
                {
                    // KitBag, SkillSystem and TaskSystem read from the same archive after
                    // DeSerialize, so their order must match how the data was written.
                    MemoryArchive kArchive = new MemoryArchive(result.OpponentData);
                    data.DeSerialize(kArchive);
                    data.KitBagSys = new KitBag(data, kArchive);
                    data.SkillSys = new SkillSystem(data, kArchive);
                    data.TaskSystem = new TaskSystem(data, kArchive);
                }
                ActorDataTable dataTable2 = Singleton<DataTableMgr>.Instance.GetDataTable<ActorDataTable>(DataTableName.ACTOR_DATA_TABLE);
                // Both paths then apply the actor info for the opponent's class.
                data.Init(dataTable2.GetActorInfo(this.mOpponentClass));
            }, delegate(Entity kEntity)
            {
                kEntity.p_kEntityObject.p_kPlace = this.mITreeDT.OpponentPlayerSpawnSpot;
                this.mOpponentPlayer.InitManagers();
                this.mOpponentPlayer.OnChangeWorld();
                this.mOpponentPlayer.OnEnterScene();
                // Set for real player data too, and the opponent is put on the EVIL side so it
                // fights the self player.
                this.mOpponentPlayer.IsRobot = true;
                this.mOpponentPlayer.p_eAllianceType = AllianceType.EVIL;
            });
            GameClient.Instance.p_kWorld.GenerateClientEntity(dungoenTemplateWithLevel, string.Empty, GenerateGameObjectMode.UNIQUE, null, delegate(Entity kEntity)
            {
            }, delegate(Entity kEntity)
            {
                kEntity.p_kEntityObject.p_kPlace = this.mITreeDT.OpponentTreeSpawnSpot;
                this.mOpponentTree = (kEntity as ImmortalTreeDungeon);
                // The tree stays hidden until ShowGoldenBird reveals it after the opponent player
                // dies.
                this.mOpponentTree.Hide();
            });
            ResMgr.instance.StartLoadBundle(GameConfig.EFFECT_BIRD_BIRTH, delegate
            {
                // Instantiated once loaded and kept inactive, then its bundle is unloaded.
                this.mBirdBirthEffect = (UnityEngine.Object.Instantiate(ResMgr.instance.LoadResourceFromBundle(GameConfig.EFFECT_BIRD_BIRTH, this.GetAssetName(GameConfig.EFFECT_BIRD_BIRTH), false, typeof(GameObject))) as GameObject);
                this.mBirdBirthEffect.SetActive(false);
                ResMgr.instance.UnLoadBundle(GameConfig.EFFECT_BIRD_BIRTH, false);
            });
        }

        /// <summary>
        /// Multiplies max HP by a scaler looked up from the player's level and passes it to
        /// SetHandleDamageSelf.
        /// </summary>
        private void ScalePlayerHp(Player kPlayer)
        {
            double num = this.mITreeDT.CalcHpScaler(kPlayer.Data.GetAttribute("level").AttributeValue.AsInt());
            kPlayer.SetHandleDamageSelf(kPlayer.p_fMaxHP * (float)num);
        }

        /// <summary>
        /// The self player's death ends the fight at once with the current flags. The opponent's
        /// death stops its auto combat and reveals the tree after 2 seconds. The tree's death
        /// removes it as an enemy, plays the win pose and sends a win.
        /// </summary>
        public void OnEntityDieInChallenge(Entity entity)
        {
            if (entity == GameClient.Instance.SelfPlayer)
            {
                this.SendChallengeResult();
            }
            else if (entity is Player)
            {
                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
                this.mOpponentPlayerDead = true;
                this.mOpponentPlayer.IsAutoCombat = false;
                GameClient.Instance.StartCoroutine(this.ShowGoldenBird());
            }
            else if (entity is ImmortalTreeDungeon)
            {
                Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
                GameClient.Instance.p_kWorld.OnTerminateEnemy(this.mOpponentTree.p_uID);
                GameClient.Instance.StartCoroutine(this.PlayWinPose());
                this.mOpponentTreeDead = true;
                this.SendChallengeResult();
            }
        }

        private IEnumerator<YieldInstruction> PlayWinPose()
        {
            // One second delay before the winning pose.
            yield return new WaitForSeconds(1f);
            GameClient.Instance.SelfPlayer.p_kPerformerController.PerformWinningPose();
            yield break;
        }

        private IEnumerator<YieldInstruction> ShowGoldenBird()
        {
            yield return new WaitForSeconds(2f);
            // Checks the world type because the player may have left the dungeon during the wait.
            if (GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
            {
                this.mOpponentTree.Show();
                this.mBirdBirthEffect.transform.localPosition = Vector3.zero;
                this.mBirdBirthEffect.SetActive(true);
            }
            yield break;
        }

        /// <summary>
        /// While the opponent player is alive the tree has not been revealed, so its HP is reported
        /// as full (1 of 1); otherwise the tree's real HP is sent. The combat UI is told to exit
        /// after sending.
        /// </summary>
        public void SendChallengeResult()
        {
            Singleton<HintUpgradeCombatMgr>.Instance.SetDungoneState(DungoneState.Success);
            C2S_GoldIslandfightResult c2S_GoldIslandfightResult = new C2S_GoldIslandfightResult();
            c2S_GoldIslandfightResult.OpponentDie = this.mOpponentPlayerDead;
            c2S_GoldIslandfightResult.BirdDie = this.mOpponentTreeDead;
            if (!this.mOpponentPlayerDead)
            {
                c2S_GoldIslandfightResult.BirdCurrentHP = 1f;
                c2S_GoldIslandfightResult.BirdTotalHP = 1f;
            }
            else
            {
                c2S_GoldIslandfightResult.BirdCurrentHP = this.mOpponentTree.p_fHP;
                c2S_GoldIslandfightResult.BirdTotalHP = this.mOpponentTree.p_fMaxHP;
            }
            NetWorkMgr.NetWork.SendNetMessage<C2S_GoldIslandfightResult>(c2S_GoldIslandfightResult);
            UIMgr.instance.SendMessage<UIDungeonCombat>("ExitImmortalTree");
        }
    }
}
