/*
 * Drives the three-opponent challenge screen. Awake caches nodes and wires buttons. Start then
 * subscribes to player attribute changes, builds the exchange grid, fills the labels and asks
 * NineSwordMgr for a fresh opponent list. The manager later calls SetOpponentsInfo when a list
 * arrives and SetEntityInfo for each opponent model it builds, and Update shows the refresh
 * cooldown every frame. Remaining challenges are the table's free maximum minus the jiutiancount
 * attribute. Challenging or destroying the screen stops model creation and destroys the models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
    /// <summary>
    /// 九剑寰天（梦幻仙境）界面：三个对手（名字、等级、职业、模型）及挑战，刷新对手（有冷却），
    /// 剩余挑战次数、连胜数、连斩奖励，积分兑换物品。数据与请求经NineSwordMgr。
    /// 界面节点（Camera/Anchor下）：
    ///   Opponent1..3（Label_Name, Label_Level, Sprite_Zhiye, Button_TiaoZhan），Panel_Model（对手模型）
    ///   Label_Count, Label_ShengLi, Button_ShuaXin（Label）, Button_LianZhan,
    ///   Panel_DuiHuan/Grid/Item（兑换物品模板：Sprite_Icon, Sprite_Kuang, Label_Need, Button），Button_Close
    /// </summary>
    public class UINineSword : UILogicBase
    {
        public static string assetUrl = "UI/UIJiuJianHuanTian.zwres";

        /// <summary>
        /// Number of Opponent nodes; slots beyond the opponent list's length are hidden.
        /// </summary>
        private const int OPPONENT_COUNT = 3;
        /// <summary>
        /// Uniform local scale given to every opponent model placed under Panel_Model.
        /// </summary>
        private const float MODEL_SCALE = 150f;

        private NineSwordMgr m_kNineSwordMgr;
        private NineSwordTable m_kNineSwordTable;
        private StringTable m_kStringTable;
        private Transform m_kAnchor;
        private Transform[] m_aOpponentNode = new Transform[OPPONENT_COUNT];
        private Transform m_kModelPanel;
        private UILabel m_kCountLabel;
        private UILabel m_kWinLabel;
        private UILabel m_kRefreshLabel;
        private GameObject m_kAllKillButton;
        private Transform m_kExchangeGrid;
        private GameObject m_kExchangeTemplate;
        /// <summary>
        /// Refresh caption read in Awake, shown again by Update once the cooldown reaches zero.
        /// </summary>
        private string m_sRefreshText;

        void Awake()
        {
            ChangeUi(typeof(UINineSword));
            m_kNineSwordMgr = GameClient.Instance.SelfPlayer.INineSwordMgr;
            m_kNineSwordTable = Singleton<DataTableMgr>.Instance.GetDataTable<NineSwordTable>(DataTableName.NINE_SWORD_TABLE);
            m_kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);

            m_kAnchor = transform.FindChild("Camera/Anchor");
            for (int i = 0; i < OPPONENT_COUNT; i++)
            {
                m_aOpponentNode[i] = m_kAnchor.FindChild("Opponent" + (i + 1));
                // All three challenge buttons share one handler, which recovers the slot from the
                // button's parent node.
                UIEventListener.Get(m_aOpponentNode[i].FindChild("Button_TiaoZhan").gameObject).onClick = OnChallengeClick;
            }
            m_kModelPanel = m_kAnchor.FindChild("Panel_Model");
            m_kCountLabel = m_kAnchor.FindChild("Label_Count").GetComponent<UILabel>();
            m_kWinLabel = m_kAnchor.FindChild("Label_ShengLi").GetComponent<UILabel>();
            Transform kRefresh = m_kAnchor.FindChild("Button_ShuaXin");
            m_kRefreshLabel = kRefresh.FindChild("Label").GetComponent<UILabel>();
            // Saved before Update starts overwriting the label with countdown numbers.
            m_sRefreshText = m_kRefreshLabel.text;
            UIEventListener.Get(kRefresh.gameObject).onClick = OnRefreshClick;
            m_kAllKillButton = m_kAnchor.FindChild("Button_LianZhan").gameObject;
            UIEventListener.Get(m_kAllKillButton).onClick = OnAllKillRewardClick;
            m_kExchangeGrid = m_kAnchor.FindChild("Panel_DuiHuan/Grid");
            m_kExchangeTemplate = m_kExchangeGrid.FindChild("Item").gameObject;
            // The template stays hidden; LoadExchangeItems activates each clone itself.
            m_kExchangeTemplate.SetActive(false);
            UIEventListener.Get(m_kAnchor.FindChild("Button_Close").gameObject).onClick = OnCloseClick;

            BeginUi(gameObject);
        }

        void Start()
        {
            // Removed again in OnDestroy.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += OnAttributeChanged;
            LoadExchangeItems();
            RefreshPlayerInfo();
            // Fills slots from whatever list the manager already holds, before the refresh reply
            // arrives.
            SetOpponentsInfo();
            //打开界面时取一次对手
            m_kNineSwordMgr.m_IsFirst = true;
            m_kNineSwordMgr.SendRefreshOpponentMsg();
        }

        void Update()
        {
            if (m_kNineSwordMgr.m_LimitTime > 0)
            {
                // The cooldown shows as whole seconds plus one, so 4.3 shows 5 and 0.2 shows 1,
                // and zero never appears while it runs.
                m_kRefreshLabel.text = ((int)m_kNineSwordMgr.m_LimitTime + 1).ToString();
            }
            else
            {
                m_kRefreshLabel.text = m_sRefreshText;
            }
        }

        void OnDestroy()
        {
            // Without a player both the unsubscribe and the model cleanup are skipped.
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= OnAttributeChanged;
                m_kNineSwordMgr.StopCreatPlayer();
                m_kNineSwordMgr.DestroyOpponentModels();
            }
        }

        private void OnAttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Only these three attributes change what RefreshPlayerInfo shows; all others are
            // ignored.
            switch (attribute.GetAttributeName())
            {
                case "jiutiancount":
                case "jiutianrewardstate":
                case "jiutianwinrecord":
                    RefreshPlayerInfo();
                    break;
            }
        }

        private void RefreshPlayerInfo()
        {
            PlayerData kData = GameClient.Instance.SelfPlayer.Data;
            // A missing attribute counts as zero challenges used.
            int nUsed = kData.GetAttribute("jiutiancount") == null ? 0 : kData.GetAttribute("jiutiancount").AttributeValue.AsInt();
            // Clamped at zero: with a maximum of 5 and 7 used, the label reads 0/5.
            int nLeft = Math.Max(0, (int)m_kNineSwordTable.FreeChallengeCountMax - nUsed);
            m_kCountLabel.text = string.Format("{0}/{1}", nLeft, m_kNineSwordTable.FreeChallengeCountMax);
            // The win streak comes from the manager's counter, not from an attribute, though a
            // jiutianwinrecord change triggers this refresh.
            m_kWinLabel.text = m_kNineSwordMgr.m_ChallengeSuccessCount.ToString();
            DynamicAttribute kRewardState = kData.GetAttribute("jiutianrewardstate");
            // The all-kill reward button shows only when the state is exactly 1; a missing
            // attribute hides it.
            m_kAllKillButton.SetActive(kRewardState != null && kRewardState.AttributeValue.AsUInt() == 1u);
        }

        private void LoadExchangeItems()
        {
            // One cell per table entry, in the dictionary's enumeration order.
            foreach (KeyValuePair<uint, NineSwordTargetItemInfo> pair in m_kNineSwordTable.GetNineSwordTargetItemDic())
            {
                NineSwordTargetItemInfo kInfo = pair.Value;
                Item item = Singleton<ItemFactory>.Instance.GetItemTemplet(kInfo.TargetItemID);
                GameObject kCell = UnityEngine.Object.Instantiate(m_kExchangeTemplate) as GameObject;
                // The cell name carries Location so OnExchangeClick can parse it back as an
                // unsigned integer.
                kCell.name = kInfo.Location.ToString();
                kCell.transform.parent = m_kExchangeGrid;
                // Setting parent keeps the world transform, so local position and scale are reset
                // to sit in the grid.
                kCell.transform.localPosition = Vector3.zero;
                kCell.transform.localScale = Vector3.one;
                kCell.SetActive(true);
                // Without an item template the icon and frame keep the template's sprites.
                if (item != null)
                {
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(
                        kCell.transform.FindChild("Sprite_Icon").GetComponent<UISprite>(),
                        kCell.transform.FindChild("Sprite_Kuang").GetComponent<UISprite>(), item);
                }
                kCell.transform.FindChild("Label_Need").GetComponent<UILabel>().text = kInfo.PointCount.ToString();
                UIEventListener.Get(kCell.transform.FindChild("Button").gameObject).onClick = OnExchangeClick;
            }
            // Lays out the cells once, after all of them are added.
            m_kExchangeGrid.GetComponent<UIGrid>().Reposition();
        }

        #region NineSwordMgr发来的消息
        /// <summary>
        /// 对手列表到了
        /// </summary>
        public void SetOpponentsInfo()
        {
            // The list may hold fewer than three opponents, or none.
            List<JiuTianLunJianOpponent> kOpponentList = m_kNineSwordMgr.RefreshOpponentList;
            for (int i = 0; i < OPPONENT_COUNT; i++)
            {
                Transform kNode = m_aOpponentNode[i];
                if (i >= kOpponentList.Count)
                {
                    kNode.gameObject.SetActive(false);
                    continue;
                }
                JiuTianLunJianOpponent kOpponent = kOpponentList[i];
                kNode.gameObject.SetActive(true);
                kNode.FindChild("Label_Name").GetComponent<UILabel>().text = kOpponent.sOpponentName;
                kNode.FindChild("Label_Level").GetComponent<UILabel>().text = kOpponent.uOpponentLevel.ToString();
                UISprite kSchool = kNode.FindChild("Sprite_Zhiye").GetComponent<UISprite>();
                // Atlas is set before the sprite name so the name resolves in the town atlas.
                kSchool.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
                kSchool.spriteName = GetSchoolIcon(kOpponent.uSchoolType);
            }
        }

        /// <summary>
        /// 对手模型生成好了：{模型, 职业, 位置, 序号}
        /// </summary>
        public void SetEntityInfo(object[] aArgument)
        {
            // Only slot 0 (the model) and slot 2 (its local position) are read; a non-GameObject
            // in slot 0 is ignored.
            GameObject kModel = aArgument[0] as GameObject;
            if (kModel == null)
            {
                return;
            }
            // Unboxing requires slot 2 to hold a Vector3, otherwise it throws.
            Vector3 vPos = (Vector3)aArgument[2];
            kModel.transform.parent = m_kModelPanel;
            kModel.transform.localPosition = vPos;
            kModel.transform.localScale = Vector3.one * MODEL_SCALE;
            // Turned 180 degrees about Y.
            kModel.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
            // Moves the model and all its children onto this screen's layer.
            TransformHelper.ChangeLayersRecursively(kModel.transform, gameObject.layer);
            kModel.SetActive(true);
        }

        /// <summary>
        /// 从九剑寰天副本回城后弹出：刷新次数与连胜
        /// </summary>
        public void PopupUI(DungoneState eDungoneState)
        {
            RefreshPlayerInfo();
            // Info is refreshed for any result, but the reward sound plays only on success.
            if (eDungoneState == DungoneState.Success)
            {
                SoundManager.instance.PlaySoundEffect("GetReward");
            }
        }
        #endregion

        private string GetSchoolIcon(uint uSchoolType)
        {
            // Any class code not matched, including unknown numbers, falls back to the fencer
            // icon.
            switch ((PlayerType)uSchoolType)
            {
                case PlayerType.ALCHEMIST:
                    return IconName.ALCHEMIST_ICO;
                case PlayerType.ASSASSIN:
                    return IconName.ASSASSIN_ICO;
                default:
                    return IconName.FENCER_ICO;
            }
        }

        #region 点击
        private void OnChallengeClick(GameObject kButton)
        {
            // A button whose parent is not one of the opponent nodes gives -1.
            int nIndex = Array.IndexOf(m_aOpponentNode, kButton.transform.parent);
            List<JiuTianLunJianOpponent> kOpponentList = m_kNineSwordMgr.RefreshOpponentList;
            // Ignores clicks on slots the current list no longer covers.
            if (nIndex < 0 || nIndex >= kOpponentList.Count)
            {
                return;
            }
            PlayerData kData = GameClient.Instance.SelfPlayer.Data;
            int nUsed = kData.GetAttribute("jiutiancount") == null ? 0 : kData.GetAttribute("jiutiancount").AttributeValue.AsInt();
            // Same count rule as RefreshPlayerInfo; with none left a toast is shown and nothing is
            // sent.
            if (nUsed >= m_kNineSwordTable.FreeChallengeCountMax)
            {
                UIMgr.instance.ShowToast(m_kStringTable.GetString(LocalStringIndex.TIMES_NOT_ENOUGH));
                return;
            }
            // Model creation is stopped and models destroyed before the screen closes and the
            // chosen opponent is sent.
            m_kNineSwordMgr.StopCreatPlayer();
            m_kNineSwordMgr.DestroyOpponentModels();
            UIMgr.instance.CloseUi<UINineSword>();
            m_kNineSwordMgr.SendChooseOpponentMsg(kOpponentList[nIndex]);
        }

        private void OnRefreshClick(GameObject kButton)
        {
            // No request is sent while the cooldown runs.
            if (m_kNineSwordMgr.m_LimitTime > 0)
            {
                return;
            }
            m_kNineSwordMgr.SendRefreshOpponentMsg();
        }

        private void OnAllKillRewardClick(GameObject kButton)
        {
            m_kNineSwordMgr.SendGetAllKillRewardMsg();
        }

        private void OnExchangeClick(GameObject kButton)
        {
            // Parses the Location name given to the cell in LoadExchangeItems.
            m_kNineSwordMgr.SendJiuTianLunJianExchangeItem(uint.Parse(kButton.transform.parent.name));
        }

        private void OnCloseClick(GameObject kButton)
        {
            UIMgr.instance.CloseUi<UINineSword>();
        }
        #endregion
    }
}
