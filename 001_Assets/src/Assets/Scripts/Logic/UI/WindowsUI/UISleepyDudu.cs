/*
 * Runs the window for the sleepy Dudu hunting activity, showing one of three panels for its
 * waiting, hunting and return states. Start caches the panels, wires the buttons and maps each
 * state to its panel. It then subscribes to the activity's state change and the global
 * screen-press event before SetState shows the panel for the current state, and OnDestroy removes
 * both subscriptions. In the waiting panel a toggle sets the hunt type and opens a tip, and the
 * hunt button checks the gold-plus-silver total before sending the request. The return panel lists
 * rewards and checks bag space before claiming, and the hunting panel counts down every frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
namespace AssemblyCSharp
{
    public class UISleepyDudu : UILogicBase
    {
        public static string assetUrl = "UI/UISleepydudu.zwres";

        private Transform m_MainPanel;
        private Transform m_OpeningWaitingPanel;
        private Transform m_OpeningReturnPanel;
        private Transform m_HuntingPanel;
        private Transform m_TipsPanel;

        private UIToggle[] m_HuntTypeTog;
        private UILabel m_RemainTimeLab;
        private Transform[] m_TipsRewardSpr;

        /// <summary>
        /// Indexed by hunt type minus one, so types 1 to 3 pick entries 0 to 2.
        /// </summary>
        private static string[] m_DuduHuntTypeIco = {"zw_hd_dd_jinjiao","zw_hd_dd_dong","zw_hd_dd_haiyu"};
        /// <summary>
        /// Zero until a toggle is clicked; OnHuntClick treats zero as no choice made.
        /// </summary>
        private uint m_ChooseHuntType;

        /// <summary>
        /// Only these three states have panels, and a state missing from here leaves panel
        /// visibility untouched in SetStatePanel.
        /// </summary>
        private Dictionary<ActivitySleepyDudu.DuduState, Transform> m_StatePanelDic = new Dictionary<ActivitySleepyDudu.DuduState, Transform>();

        private ActivitySleepyDudu.DuduState m_kDuduState;
        private ActivitySleepyDudu m_DuduActivity;
        private ActivityTables lActivityTable;
        private TanShuiDuDu m_kTable;

        /// <summary>
        /// Atlas of the third tip sprite as loaded; ShowTips puts it back on the tip icon before
        /// each fill.
        /// </summary>
        private UIAtlas m_BeforeAtlas;

        private void Start()
        {
            lActivityTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            m_kTable = lActivityTable.TanShuiDuDuCfg;

            ChangeUi(typeof(UISleepyDudu));
            m_MainPanel = transform.FindChild("Camera/Anchor/Panel");

            m_OpeningWaitingPanel = m_MainPanel.FindChild("GameObject3");
            m_OpeningReturnPanel = m_MainPanel.FindChild("GameObject2");
            m_HuntingPanel = m_MainPanel.FindChild("GameObject1");
            m_TipsPanel = m_MainPanel.FindChild("GameObject_Tips");

            // The link between each state and its GameObject name exists only in these three
            // lines; the panel names carry no state.
            m_StatePanelDic.Add(ActivitySleepyDudu.DuduState.Hunting, m_HuntingPanel);
            m_StatePanelDic.Add(ActivitySleepyDudu.DuduState.Opening_Return, m_OpeningReturnPanel);
            m_StatePanelDic.Add(ActivitySleepyDudu.DuduState.Opening_Waiting, m_OpeningWaitingPanel);

            UIEventListener.Get(m_HuntingPanel.FindChild("Button_Guanbi").gameObject).onClick += OnCloseClick;
            UIEventListener.Get(m_OpeningReturnPanel.FindChild("Button_Guanbi").gameObject).onClick += OnCloseClick;
            UIEventListener.Get(m_OpeningWaitingPanel.FindChild("Button_Guanbi").gameObject).onClick += OnCloseClick;
            
            // Three toggles named Toggle1 to Toggle3, and OnChooseHuntTypeClick reads the hunt
            // type back from that name.
            m_HuntTypeTog = new UIToggle[3];
            for (int i = 0; i < 3; i++)
            {
                m_HuntTypeTog[i] = m_OpeningWaitingPanel.FindChild("Toggle" + (i+1)).GetComponent<UIToggle>();
                UIEventListener.Get(m_HuntTypeTog[i].gameObject).onClick += OnChooseHuntTypeClick;
            }

            m_RemainTimeLab = m_HuntingPanel.FindChild("Label_Time").GetComponent<UILabel>();

            m_TipsRewardSpr = new Transform[3];
            m_TipsRewardSpr[0] = m_TipsPanel.FindChild("Sprite_Di/GameObject/Sprite_Dijinbi");
            m_TipsRewardSpr[1] = m_TipsPanel.FindChild("Sprite_Di/GameObject/Sprite_Dixiuwei");
            m_TipsRewardSpr[2] = m_TipsPanel.FindChild("Sprite_Di/GameObject/Sprite_Dicanjuan");
            // Captured here, before any tip fill can change the atlases.
            m_BeforeAtlas = m_TipsRewardSpr[2].GetComponent<UISprite>().atlas;

            UIEventListener.Get(m_HuntingPanel.FindChild("Button").gameObject).onClick += OnCloseClick;
            UIEventListener.Get(m_OpeningReturnPanel.FindChild("Button").gameObject).onClick += OnReceiveRewardClick;
            UIEventListener.Get(m_OpeningWaitingPanel.FindChild("Button").gameObject).onClick += OnHuntClick;
            // The help handlers are assigned with = rather than +=, so each replaces any earlier
            // handler; each opens the help panel and scrolls its text back to the start.
            UIEventListener.Get(m_OpeningWaitingPanel.FindChild("Sprite_Bangzhu").gameObject).onClick = (go) =>
            {
                m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
                m_MainPanel.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
            };
            UIEventListener.Get(m_OpeningReturnPanel.FindChild("Sprite_Bangzhu").gameObject).onClick = (go) =>
            {
                m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
                m_MainPanel.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
            };
            UIEventListener.Get(m_HuntingPanel.FindChild("Sprite_Bangzhu").gameObject).onClick = (go) =>
            {
                m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(true);
                m_MainPanel.FindChild("Panel_Bangzhu/Panel_Label").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
            };
            UIEventListener.Get(m_MainPanel.FindChild("Panel_Bangzhu/Button").gameObject).onClick = (go) =>
            {
                m_MainPanel.FindChild("Panel_Bangzhu").gameObject.SetActive(false);
            };

            // The cast expects the activity manager to return the SleepyDudu activity for this ID.
            m_DuduActivity = (ActivitySleepyDudu)Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SleepyDudu);
            m_kDuduState = m_DuduActivity.GetDuduState();

            // SetState below runs once with the state read above; later changes arrive through
            // OnDuduStateChanged.
            m_DuduActivity.m_OnDuduStateChange += OnDuduStateChanged;

            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

            SetState();

            BeginUi(this.gameObject);
        }

        void Update()
        {
            // The label is refreshed every frame, but only while hunting, so the countdown follows
            // RemainTime.
            if ((ActivitySleepyDudu.DuduState.Hunting == m_kDuduState))//正在打猎中，显示剩余时间
                SetRemainTimeLab();
        }
        
        //得到当前状态
        private void OnDuduStateChanged( ActivitySleepyDudu.DuduState dudustate)
        {
            m_kDuduState = dudustate;
            SetState();
        }

        //设置当前Panel与信息
        private void SetState()
        {
            // Panel first, then its contents; both info steps look up the panel of this same
            // state.
            SetStatePanel();
            SetStateInfo();
        }

        //根据当前状态设置相应Panel
        private void SetStatePanel()
        {
            // Exactly one of the three panels ends up active; a state not in the map leaves all
            // three as they were.
            if (m_StatePanelDic.ContainsKey(m_kDuduState))
            {
                foreach (var iter in m_StatePanelDic)
                {
                    if (iter.Key != m_kDuduState)
                    {
                        iter.Value.gameObject.SetActive(false);
                    }
                    else
                    {
                        iter.Value.gameObject.SetActive(true);
                    }
                }
            }
        }
        
        //根据当前状态设置相应信息
        private void SetStateInfo()
        {
            // SetHuntIco starts again on each entry into Hunting, and it reads the hunt type one
            // frame later.
            if (ActivitySleepyDudu.DuduState.Hunting == m_kDuduState)//显示当前打猎地点与倒计时
                StartCoroutine(SetHuntIco());

            if (ActivitySleepyDudu.DuduState.Opening_Return == m_kDuduState)//显示打到的奖励与奖励说明
            {
                ShowHuntRewardInfo();
                SetRewardStr();
            }
        }
        
        private IEnumerator SetHuntIco()
        {
            // Waits one frame before reading the attribute.
            yield return 1;
            // Attribute values 1 to 3 select the three icons.
            int hunttype = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhunttype").AttributeValue.AsInt();
            m_HuntingPanel.FindChild("Sprite_Dudutouxiang").GetComponent<UISprite>().spriteName =
                m_DuduHuntTypeIco[hunttype - 1];
        }

        //领取奖励。若背包空间不够，将发出提示
        private void OnReceiveRewardClick(GameObject btn)
        {
            // An empty reward attribute skips the claim, but the window still closes below.
            string rewardstr = GameClient.Instance.SelfPlayer.Data.GetAttribute("sleepduduhuntreward").AttributeValue.AsString();
            if (!string.IsNullOrEmpty(rewardstr))
            {
                List<Item> itemList = new List<Item>();
                List<ActivitySleepyDudu.RewardInfo> rewardinfo = m_DuduActivity.GetHuntRewardList();
                foreach (var iter in rewardinfo)
                {
                    // Reward types above 4 are treated as item IDs and turned into items for the
                    // bag check; the others add nothing to it.
                    if ((uint)iter.type > 4)
                    {
                        Item item = Singleton<ItemFactory>.Instance.CreateItem((uint)iter.type);
                        itemList.Add(item);
                    }
                }

                KitBag kitbag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
                // If the bag lacks room the request is not sent, and the toast names the full bag
                // page.
                KitBagPageInfo info = kitbag.HaveFreeCountForItems(itemList);

                if (info.IsFree)
                    m_DuduActivity.SendReceiveRewardRequest();
                else
                {
                    string tip = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr(info.Page);
                    UIMgr.instance.ShowToast(tip);
                }
            }
            
            // Runs on every path, including a full bag and an empty reward.
            CloseAll();
        }

        private void OnChooseHuntTypeClick(GameObject tog)
        {
            // Skips the six letters of "Toggle": "Toggle2" gives hunt type 2.
            uint type = uint.Parse(tog.name.Substring(6));
            m_ChooseHuntType = type;
            ShowTips();
        }

        /// <summary>
        /// Fills the tip panel for m_ChooseHuntType from the TanShuiDuDu config: the place name as
        /// the title, then the NecessaryRewardType as icon and label. It then moves the panel above
        /// the chosen toggle.
        /// </summary>
        private void ShowTips()
        {
            UILabel ItemName = m_TipsPanel.FindChild("Sprite_Di/GameObject/Label1").GetComponent<UILabel>();
            UILabel tempLab = m_TipsPanel.FindChild("Sprite_Di/GameObject/Label").GetComponent<UILabel>();
            UISprite quliatySpr = m_TipsPanel.FindChild("Sprite_Di/GameObject/Sprite_Kuang").GetComponent<UISprite>();
            UISprite itemIconSpr = m_TipsPanel.FindChild("Sprite_Di/GameObject/Sprite_Dijinbi").GetComponent<UISprite>();

            // Looked up twice with the same type, so both values come from one config entry.
            uint Typeid = m_kTable.GetHuntTypeUiInfo(m_ChooseHuntType).NecessaryRewardType;
            string PlaceName = m_kTable.GetHuntTypeUiInfo(m_ChooseHuntType).PlaceName;

            ItemName.text = PlaceName;
            // Quality box colour and atlas are reset first, so the currency cases below do not
            // keep what an earlier item tip set.
            quliatySpr.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
            itemIconSpr.atlas = m_BeforeAtlas;

            // The four listed types get fixed icons and localized names; any other value is
            // treated as an item ID and shown with its icon, quality box and name inside its
            // colour tag closed by [-].
            switch (Typeid)
            {
                case (int)PacketAwardType.MONEY:
                    itemIconSpr.spriteName = IconName.Money;
                    tempLab.text = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_COIN);
                    break;
                case (int)PacketAwardType.SILVER:
                    itemIconSpr.spriteName = IconName.Silver;
                    tempLab.text = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_SILVER);
                    break;
                case (int)PacketAwardType.SKILLPOINT:
                    itemIconSpr.spriteName = IconName.SkillPoint;
                    tempLab.text = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_ENERGY);
                    break;
                case (int)PacketAwardType.TIRE:
                    itemIconSpr.spriteName = IconName.Tire;
                    tempLab.text = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_TiRE);
                    break;
                default:
                    Item item = Singleton<ItemFactory>.Instance.CreateItem(Typeid);
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(itemIconSpr, quliatySpr, item);

                    LabelColor color = (LabelColor)item.GetAttribute("itemcolor").AttributeValue.AsInt();
                    string colorstr = LabelColorType.GetLabelColorValue(color);
                    tempLab.text = colorstr + item.GetAttribute("name").AttributeValue.AsString() + "[-]"; 
                    break;
            }

            // The tip is moved to x -230, 0 or 230 for the first, second or third hunt type; an
            // unknown type keeps the last position.
            switch (m_ChooseHuntType)
            {
                case (int)SleepyDuduHuntType.JINJIAO:
                    m_TipsPanel.localPosition = new Vector3(-230, 0, 0);
                    break;
                case (int)SleepyDuduHuntType.SANGHUATURMAI:
                    m_TipsPanel.localPosition = new Vector3(0, 0, 0);
                    break;
                case (int)SleepyDuduHuntType.HAIXIANSHOU:
                    m_TipsPanel.localPosition = new Vector3(230, 0, 0);
                    break;
                default:
                    break;
            }

            // Only the first reward sprite, the one filled above, is shown.
            for (int i = 0; i < 3; i++)
            {
                m_TipsRewardSpr[i].gameObject.SetActive(i == 0);
            }

            m_TipsPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// The cost check uses gold plus silver: with 30 gold and 40 silver (70), the second type
        /// passes its 50 check, while the third fails its 100 check, shows a toast and sends
        /// nothing. The first type has no check.
        /// </summary>
        private void OnHuntClick(GameObject btn)
        {
            if (m_ChooseHuntType != 0)
            {
                uint allyuanbao = GetAllYuanBao();

                switch (m_ChooseHuntType)
                {
                    case (int)SleepyDuduHuntType.JINJIAO:
                        break;
                    case (int)SleepyDuduHuntType.SANGHUATURMAI:
                        if (allyuanbao < 50)
                        {
                            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                            return;
                        }
                        break;
                    case (int)SleepyDuduHuntType.HAIXIANSHOU:
                        if (allyuanbao < 100)
                        {
                            UIMgr.instance.ShowToast(StringTable.instance.GetString(LocalStringIndex.SILVER_NOTENOUGH));
                            return;
                        }
                        break;
                    default:
                        break;
                }

                // The window closes right after the request is sent.
                m_DuduActivity.SendHuntRequest(m_ChooseHuntType);

                CloseAll();
            }
            else
            {
                UIMgr.instance.ShowToast("请选择一个寻宝地点！");
            }
        }

        //获取玩家可用的总元宝数
        public uint GetAllYuanBao()
        {
            uint gold = GameClient.Instance.SelfPlayer.Data.GetAttribute("gold").AttributeValue.AsUInt();
            uint silver = GameClient.Instance.SelfPlayer.Data.GetAttribute("silver").AttributeValue.AsUInt();
            // Both balances count toward the cost check in OnHuntClick.
            return gold+silver;
        }
        
        //关闭，并讲窗体销毁
        private void OnCloseClick(GameObject btn)
        {
            CloseAll();
        }
        
        //关闭，并讲窗体销毁
        private void CloseAll()
        {
            UIMgr.instance.CloseUi<UISleepyDudu>();
        }

        /// <summary>
        /// Adds the remaining seconds to a fixed midnight and formats the time of day, so 3725 s
        /// shows 01:02:05; from 86400 s on the hours wrap, and 90000 s shows 01:00:00.
        /// </summary>
        private void SetRemainTimeLab()
        {
            DateTime standarPoint = new DateTime(2014, 12, 12, 0, 0, 0);
            DateTime currenttime = standarPoint.AddSeconds(m_DuduActivity.RemainTime);
            m_RemainTimeLab.gameObject.SetActive(true);
            m_RemainTimeLab.text = currenttime.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Fills up to three reward slots, Sprite_Di1 to Sprite_Di3, in the current state's panel,
        /// then re-centres them: two rewards go to x -100 and 100, one goes to x 0, and three keep
        /// the prefab layout.
        /// </summary>
        private void ShowHuntRewardInfo()
        {
            Transform trans;
            if (m_StatePanelDic.ContainsKey(m_kDuduState))
                trans = m_StatePanelDic[m_kDuduState];
            else
                return;

            List<ActivitySleepyDudu.RewardInfo> rewardinfo = m_DuduActivity.GetHuntRewardList();
            for (int i = 0; i < rewardinfo.Count; i++)
            {
                Transform Spr = trans.FindChild("Sprite_Di" + (i + 1));
                // A missing slot ends the whole method and skips the layout and hiding steps
                // below.
                if (null == Spr)
                {
                    return;
                }
                UISprite preaward = Spr.GetComponent<UISprite>();
                UISprite awardIconSpr = Spr.FindChild("Sprite").GetComponent<UISprite>();
                UILabel rewardDesLab = Spr.FindChild("Label_Wupin").GetComponent<UILabel>();
                UILabel rewardCountLab = Spr.FindChild("Sprite_Shuliangdi/Label").GetComponent<UILabel>();

                string expr = null;
                // The inner sprite's colour is reset to white before the item case may set it.
                awardIconSpr.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                switch (rewardinfo[i].type)
                {
                    case PacketAwardType.MONEY:
                        preaward.spriteName = IconName.Money;
                        expr = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_COIN);
                        break;
                    case PacketAwardType.SILVER:
                        preaward.spriteName = IconName.Silver;
                        expr = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_SILVER);
                        break;
                    case PacketAwardType.SKILLPOINT:
                        preaward.spriteName = IconName.SkillPoint;
                        expr = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_ENERGY);
                        break;
                    case PacketAwardType.TIRE:
                        preaward.spriteName = IconName.Tire;
                        expr = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_TiRE);
                        break;
                    default:
                        // The reward type is used as the item ID here.
                        Item item = Singleton<ItemFactory>.Instance.CreateItem((uint)(rewardinfo[i].type));
                        Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(preaward, awardIconSpr, item);

                        LabelColor color = (LabelColor)item.GetAttribute("itemcolor").AttributeValue.AsInt();
                        string colorstr = LabelColorType.GetLabelColorValue(color);
                        expr = colorstr + item.GetAttribute("name").AttributeValue.AsString() + "[-]"; 
                        break;
                }

                // The label reads as name, then x, then the count, for example a name followed by
                // x5.
                rewardDesLab.text = expr + "x" +rewardinfo[i].count.ToString();
            }

            /*---------根据奖励数量调整渲染位置----------*/
            if (rewardinfo.Count == 2)
            {
                Transform Sprite1 = trans.FindChild("Sprite_Di1");
                Sprite1.localPosition = new Vector3(-100, Sprite1.localPosition.y, Sprite1.localPosition.z);

                Transform Sprite2 = trans.FindChild("Sprite_Di2");
                Sprite2.localPosition = new Vector3(100, Sprite2.localPosition.y, Sprite2.localPosition.z);
            }

            if (rewardinfo.Count == 1)
            {
                Transform Sprite1 = trans.FindChild("Sprite_Di1");
                Sprite1.localPosition = new Vector3(0, Sprite1.localPosition.y, Sprite1.localPosition.z);
            }

            // With one reward, Sprite_Di2 and Sprite_Di3 are hidden; with three, none are.
            for (int i = rewardinfo.Count; i < 3; i++)
            {
                Transform spr = trans.FindChild("Sprite_Di" + (i + 1));
                spr.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the activity's reward description in Label1 of the current state's panel.
        /// </summary>
        private void SetRewardStr()
        {
            Transform trans;

            if (m_StatePanelDic.ContainsKey(m_kDuduState))
                trans = m_StatePanelDic[m_kDuduState];
            else
                return;

            UILabel RewardstrLab = trans.FindChild("Label1").GetComponent<UILabel>();
            string rewardstr = m_DuduActivity.GetHuntRewardStr();
            RewardstrLab.text = rewardstr;
        }
        
        /// <summary>
        /// Closes the tip panel when a press lands outside it; a null object, or a tip panel not
        /// yet found, leaves it as it is.
        /// </summary>
        private void OnPressScreen(GameObject kGameObject)
        {
            if (null != kGameObject && null != kGameObject.transform && null != m_TipsPanel)
            {
                bool bIsChild = kGameObject.transform.IsChildOf(m_TipsPanel);
                bool bSelf = (kGameObject == m_TipsPanel.gameObject);
                if (!bIsChild && !bSelf)
                {
                    m_TipsPanel.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Undoes both subscriptions from Start, so the activity and EventCenter stop calling this
        /// window.
        /// </summary>
        public void OnDestroy()
        {
            m_DuduActivity.m_OnDuduStateChange -= OnDuduStateChanged;
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }
    }
}
