/*
 * Drives the immortal tree window, which shows the player's own tree, an opponent found by search
 * and a list of combat records. It forwards button clicks to the player's tree manager. Awake
 * caches the manager, the data table and the panel nodes, and wires the buttons. Start hides the
 * challenge button, fills the tree and record views, then clears the unread record marks. Update
 * refreshes profit and protection time once per second. The public methods receive results from
 * the manager; they refill the affected panel or play an effect that is destroyed after two
 * seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// 摇钱树（仙树、金岛）界面：自己的树（等级、当前收益/上限、保护时间、掠夺次数），收获、升级、取消保护；
    /// 搜索对手、挑战（掠夺）、购买挑战；战斗记录与复仇。数据与请求经ImmortalTreeMgr。
    /// 界面节点（Camera/Anchor下）：
    ///   Panel_MyTree（Label_Level, Label_Money, Label_Protect, Label_Count, Effect,
    ///                 Button_ShouHuo, Button_ShengJi, Button_QuXiaoBaoHu），Panel_Lock
    ///   Panel_Opponent（Label_Name, Label_Level, Label_Money, Sprite_Zhiye, Effect, Button_SouSuo, Button_TiaoZhan）
    ///   Panel_Record/Grid/Item（记录模板：Label_Name, Label_Money, Button_FuChou），Button_Close
    /// </summary>
    public class UIImmortalTree : UILogicBase
    {
        public static string assetUrl = "UI/UIXianshu.zwres";

        /// <summary>
        /// Seconds between profit and protection refreshes in Update.
        /// </summary>
        private const float REFRESH_PERIOD = 1f;

        private ImmortalTreeMgr m_kTreeMgr;
        private ImmortalTreeDataTable m_kTreeTable;
        private Transform m_kMyTree;
        private GameObject m_kLockPanel;
        private Transform m_kOpponent;
        private Transform m_kRecordGrid;
        private GameObject m_kRecordTemplate;
        /// <summary>
        /// Cells cloned from the record template; RefreshRecords destroys and rebuilds the whole
        /// list each time.
        /// </summary>
        private List<GameObject> m_kRecordCellList = new List<GameObject>();
        /// <summary>
        /// Time accumulated since the last refresh.
        /// </summary>
        private float m_fRefreshTime = 0f;

        void Awake()
        {
            ChangeUi(typeof(UIImmortalTree));
            // Read from the self player, so this window needs SelfPlayer to exist when Awake runs.
            m_kTreeMgr = GameClient.Instance.SelfPlayer.ITreeMgr;
            m_kTreeTable = Singleton<DataTableMgr>.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);

            Transform kAnchor = transform.FindChild("Camera/Anchor");
            m_kMyTree = kAnchor.FindChild("Panel_MyTree");
            m_kLockPanel = kAnchor.FindChild("Panel_Lock").gameObject;
            m_kOpponent = kAnchor.FindChild("Panel_Opponent");
            m_kRecordGrid = kAnchor.FindChild("Panel_Record/Grid");
            m_kRecordTemplate = m_kRecordGrid.FindChild("Item").gameObject;
            // The template is hidden so it never shows as a record; each clone is activated on its
            // own.
            m_kRecordTemplate.SetActive(false);

            UIEventListener.Get(m_kMyTree.FindChild("Button_ShouHuo").gameObject).onClick = OnCollectClick;
            UIEventListener.Get(m_kMyTree.FindChild("Button_ShengJi").gameObject).onClick = OnUpgradeClick;
            UIEventListener.Get(m_kMyTree.FindChild("Button_QuXiaoBaoHu").gameObject).onClick = OnCancelProtectClick;
            UIEventListener.Get(m_kOpponent.FindChild("Button_SouSuo").gameObject).onClick = OnSearchClick;
            UIEventListener.Get(m_kOpponent.FindChild("Button_TiaoZhan").gameObject).onClick = OnChallengeClick;
            UIEventListener.Get(kAnchor.FindChild("Button_Close").gameObject).onClick = OnCloseClick;

            // Called only after every node is found and every listener is set.
            BeginUi(gameObject);
        }

        void Start()
        {
            // The challenge button stays hidden until SetOpponentInfo shows it.
            m_kOpponent.FindChild("Button_TiaoZhan").gameObject.SetActive(false);   //搜到对手前不能挑战
            SetMyTree();
            RefreshRecords();
            // Unread records are cleared only after they have been drawn into the list.
            m_kTreeMgr.ClearUnreadCombatRecords();
            // When the novice guide's check on this window's name passes, the guide task for this
            // window path is reported finished.
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver("UI/UIImmortalTree/Camera/Anchor");
            }
        }

        void Update()
        {
            m_fRefreshTime += Time.deltaTime;
            if (m_fRefreshTime < REFRESH_PERIOD)
            {
                return;
            }
            // The timer resets to 0 instead of subtracting the period, so time past one second is
            // dropped; a 1.05 s frame still causes only one refresh.
            m_fRefreshTime = 0f;
            //收益和保护时间随时间变化
            RefreshProfit();
        }

        #region 显示
        private void RefreshProfit()
        {
            m_kMyTree.FindChild("Label_Money").GetComponent<UILabel>().text =
                string.Format("{0}/{1}", m_kTreeMgr.GetCurrentProfit(), m_kTreeMgr.GetMaxProfit());
            // Protection time is shown as minutes:seconds; for example, 125 gives "02:05". Zero or
            // a negative value leaves the label empty.
            long lProtect = m_kTreeMgr.GetProtectTime();
            m_kMyTree.FindChild("Label_Protect").GetComponent<UILabel>().text =
                lProtect > 0 ? string.Format("{0:D2}:{1:D2}", lProtect / 60, lProtect % 60) : string.Empty;
            // The cancel-protection button is shown only while the tree is under protection.
            m_kMyTree.FindChild("Button_QuXiaoBaoHu").gameObject.SetActive(m_kTreeMgr.BeUnderProtect());
        }

        private void RefreshRecords()
        {
            // Old cells are deactivated before Destroy so they stop showing at once, since Destroy
            // only takes effect after the current frame.
            for (int i = 0; i < m_kRecordCellList.Count; i++)
            {
                m_kRecordCellList[i].SetActive(false);
                UnityEngine.Object.Destroy(m_kRecordCellList[i]);
            }
            m_kRecordCellList.Clear();
            Queue<ImmortalTreeRecord> kRecords = m_kTreeMgr.GetCombatRecords();
            // With no record queue, the old cells are gone, no new ones are made and the grid is
            // not repositioned.
            if (kRecords == null)
            {
                return;
            }
            foreach (ImmortalTreeRecord kRecord in kRecords)
            {
                GameObject kCell = UnityEngine.Object.Instantiate(m_kRecordTemplate) as GameObject;
                // The cell's name holds the fight time; OnRevengeClick parses it back from the
                // button's parent to identify the record.
                kCell.name = kRecord.FightTime.ToString();
                kCell.transform.parent = m_kRecordGrid;
                kCell.transform.localPosition = Vector3.zero;
                kCell.transform.localScale = Vector3.one;
                kCell.SetActive(true);
                kCell.transform.FindChild("Label_Name").GetComponent<UILabel>().text = kRecord.sName;
                // Type 2 is the plundered-by-others case that revenge is for, and it uses the loss
                // string; every other type uses the gain string.
                string sMoneyKey = kRecord.uChallengeType == 2u ? "ITREE_LOSS" : "ITREE_GAIN";
                kCell.transform.FindChild("Label_Money").GetComponent<UILabel>().text =
                    string.Format(StringTable.instance.GetString(sMoneyKey), kRecord.uMoney);
                //被别人掠夺的记录可以复仇
                GameObject kRevenge = kCell.transform.FindChild("Button_FuChou").gameObject;
                // Revenge is shown only for a type 2 record not yet avenged; the click handler is
                // attached even when the button is hidden.
                kRevenge.SetActive(kRecord.uChallengeType == 2u && !kRecord.bAvenge);
                UIEventListener.Get(kRevenge).onClick = OnRevengeClick;
                m_kRecordCellList.Add(kCell);
            }
            // Repositioned once, after all cells are added.
            m_kRecordGrid.GetComponent<UIGrid>().Reposition();
        }

        private void PlayEffectAt(string sEffectPath, Transform kNode)
        {
            // The loaded effect is activated in the callback and destroyed two seconds later.
            LoadEffect(sEffectPath, kNode.gameObject, delegate(GameObject kEffect)
            {
                kEffect.SetActive(true);
                UnityEngine.Object.Destroy(kEffect, 2f);
            });
        }
        #endregion

        #region ImmortalTreeMgr发来的消息
        //摇钱树开放
        public void Unlock()
        {
            // Unlocking only re-runs SetMyTree, which swaps the lock panel for the tree panel once
            // the tree is open.
            SetMyTree();
        }

        //自己的树
        public void SetMyTree()
        {
            // The lock panel and the tree panel always take opposite visibility; the labels are
            // filled even while the tree is locked.
            bool bOpen = m_kTreeMgr.IsOpen();
            m_kLockPanel.SetActive(!bOpen);
            m_kMyTree.gameObject.SetActive(bOpen);
            m_kMyTree.FindChild("Label_Level").GetComponent<UILabel>().text = m_kTreeMgr.GetTreeLevel().ToString();
            m_kMyTree.FindChild("Label_Count").GetComponent<UILabel>().text = m_kTreeMgr.FreePlunderCount.ToString();
            RefreshProfit();
        }

        //树升级
        public void UpgradeTreeModel()
        {
            SetMyTree();
            PlayEffectAt(GameConfig.EFFECT_UI_LEVELUP, m_kMyTree.FindChild("Effect"));
        }

        public void ShowCollectMoneyEffect()
        {
            PlayEffectAt(GameConfig.EFFECT_UI_JINDAN_001, m_kMyTree.FindChild("Effect"));
        }

        public void ShowSearchOpponentEffect()
        {
            m_kOpponent.gameObject.SetActive(true);
            // During a search the opponent panel is shown with the searching effect; the challenge
            // button is not changed here.
            PlayEffectAt(GameConfig.EFFECT_ZHENGZAISHOUSUO, m_kOpponent.FindChild("Effect"));
        }

        //搜到的对手
        public void SetOpponentInfo(S2C_RefreshImmortalTreeOpponent kOpponent)
        {
            m_kOpponent.gameObject.SetActive(true);
            m_kOpponent.FindChild("Button_TiaoZhan").gameObject.SetActive(true);
            m_kOpponent.FindChild("Label_Name").GetComponent<UILabel>().text = kOpponent.OpponentName;
            m_kOpponent.FindChild("Label_Level").GetComponent<UILabel>().text = kOpponent.OpponentLevel.ToString();
            m_kOpponent.FindChild("Label_Money").GetComponent<UILabel>().text = kOpponent.PlunderMoney.ToString();
            UISprite kSchool = m_kOpponent.FindChild("Sprite_Zhiye").GetComponent<UISprite>();
            kSchool.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
            // The school value is cast to PlayerType: alchemist and assassin get their own icons,
            // and any other value gets the fencer icon.
            switch ((PlayerType)kOpponent.uSchoolType)
            {
                case PlayerType.ALCHEMIST:
                    kSchool.spriteName = IconName.ALCHEMIST_ICO;
                    break;
                case PlayerType.ASSASSIN:
                    kSchool.spriteName = IconName.ASSASSIN_ICO;
                    break;
                default:
                    kSchool.spriteName = IconName.FENCER_ICO;
                    break;
            }
        }

        //免费掠夺次数用完：购买挑战
        public void ShowBuyChallenge()
        {
            // The notice is formatted with the plunder cost as {0} and the bought plunder count as
            // {1}; confirming calls ConfirmBuyChallenge, and no action is given for cancel.
            string sNotice = string.Format(StringTable.instance.GetString("ITREE_PURCHASE_CHALLENGE"), m_kTreeTable.PlunderCost, m_kTreeMgr.BuyPlunderCount);
            UIMgr.instance.CallAlertWindow(sNotice, new Action(m_kTreeMgr.ConfirmBuyChallenge), null);
        }
        #endregion

        #region 点击
        private void OnCollectClick(GameObject kButton)
        {
            m_kTreeMgr.CollectMoney();
        }

        private void OnUpgradeClick(GameObject kButton)
        {
            m_kTreeMgr.UpgradeTree();
        }

        private void OnCancelProtectClick(GameObject kButton)
        {
            m_kTreeMgr.CancelProtect();
            // The display is refreshed right after the request instead of waiting up to a second
            // for Update.
            RefreshProfit();
        }

        private void OnSearchClick(GameObject kButton)
        {
            m_kTreeMgr.RefreshOpponent();
        }

        private void OnChallengeClick(GameObject kButton)
        {
            m_kTreeMgr.ChallengeOponent();
        }

        private void OnRevengeClick(GameObject kButton)
        {
            // The parent cell's name, set in RefreshRecords, is parsed back to the fight time and
            // passed to Revenge; a non-numeric name would make ulong.Parse throw.
            m_kTreeMgr.Revenge(ulong.Parse(kButton.transform.parent.name));
        }

        private void OnCloseClick(GameObject kButton)
        {
            UIMgr.instance.CloseUi<UIImmortalTree>();
        }
        #endregion
    }
}
