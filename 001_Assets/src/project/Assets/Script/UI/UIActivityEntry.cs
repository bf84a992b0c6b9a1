/*
 * Fills the challenge window for one activity when UIMgr delivers PopupUI with an ActivityID. It
 * first reports back to UIActivity, then sets the title and remaining challenge count from the
 * activity's UI settings row and builds one row per difficulty level with its level, battle power,
 * description, up to three reward icons and a challenge button. Usable buttons carry the row's
 * level as their GameObject name, which OnClickButton parses after asking GameClient to enter the
 * activity's dungeon. Reward icons carry their item ID as their name, which OnClickItem parses to
 * fill and place the shared Panel_Tips; OnPressScreen, subscribed in PopupUI and removed in
 * OnDestroy, hides that panel on presses outside it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace AssemblyCSharp
{
    public class UIActivityEntry : UILogicBase
    {
        public static string assetUrl = "UI/UIYabiao.zwres";

        /// <summary>
        /// The activity PopupUI last showed; OnClickButton branches on it to pick the dungeon and
        /// the activity object.
        /// </summary>
        private ActivityID m_eActivityID = ActivityID.GuChenNiXi;

        /// <summary>
        /// Quality-frame sprites of the current row's reward icons, rebuilt per row so
        /// SetAllSpriteColor can grey a locked row without recolouring those frames.
        /// </summary>
        private List<UISprite> m_PinZhiKuangSprList = new List<UISprite>();

        public void PopupUI(ActivityID eActivityID)
        {
            // Sent first so UIActivity clears its opening flag and its close button works again.
            UIMgr.instance.SendMessage<UIActivity>("UIEntryOpened");

            m_eActivityID = eActivityID;

            ActivityTables kActivityTables = Module.Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
            ActivityUISetting kActivityUISetting = kActivityTables.m_kActivityUISettingTable[eActivityID];

            Transform kNode = GetNodeInUniqueLeafNodeName("Sprite_Biaoti");
            UISprite kSprite;

            kSprite = kNode.GetComponent<UISprite>();
            kSprite.spriteName = kActivityUISetting.m_sTitleImage;

            // Challenges already used, read from the activity's own player attribute; any other ID
            // leaves it at 0.
            int nTimes = 0;
            if (m_eActivityID == ActivityID.Escort)
            {
                nTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute("yabiaodungeontimes").AttributeValue.AsInt();
            }
            else if (m_eActivityID == ActivityID.GuChenNiXi)
            {
                nTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute("guchendungeontimes").AttributeValue.AsInt();
            }
            else if (m_eActivityID == ActivityID.SecretSpace)
            {
                nTimes = GameClient.Instance.SelfPlayer.Data.GetAttribute("mijingdungeontimes").AttributeValue.AsInt();
            }

            Transform kTimesNode = GetNodeInUniqueLeafNodeName("Panel/Label2/Label");
            UILabel kLabelTimes = kTimesNode.GetComponent<UILabel>();

            // Shows maximum minus used, prefixed with LabelColorType.RED when nothing is left;
            // e.g. maximum 3 with 1 used shows 2 in the default colour, while 3 used shows 0 in
            // red.
            if (kActivityUISetting.m_nMaxChallengeTimes - nTimes <= 0)
            {
                kLabelTimes.text = LabelColorType.RED + (kActivityUISetting.m_nMaxChallengeTimes - nTimes).ToString();
            }
            else
            {
                kLabelTimes.text = (kActivityUISetting.m_nMaxChallengeTimes - nTimes).ToString();
            }

            UInt32 uLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();

            // Row i fills the node named GameObject{i+1}, e.g. the third level entry fills
            // GameObject3.
            for (int i = 0; i < kActivityUISetting.m_aActivityUISettingLevel.Count; ++i)
            {
                // Cleared at the start of each row so only this row's frames are spared from the
                // grey tint further down.
                m_PinZhiKuangSprList.Clear();

                kNode = GetNodeInUniqueLeafNodeName(String.Format("GameObject{0:D}", i + 1));
                var kThisNode = kNode;

                Transform kLabelNode = GetNodeInUniqueLeafNodeName(kNode, "Sprite_Zhou/Label2");
                UILabel kLabel = kLabelNode.GetComponent<UILabel>();
                ActivityUISettingLevel kActivityUISettingLevel = kActivityUISetting.m_aActivityUISettingLevel[i];
                kLabel.text = String.Format("{0:D}级", kActivityUISettingLevel.m_nLevel);
                // The level label turns red when the player is below this row's level; nothing
                // here sets it back to another colour.
                if (uLevel < kActivityUISettingLevel.m_nLevel)
                {
                    kLabel.color = Color.red;
                }

                kLabelNode = GetNodeInUniqueLeafNodeName(kNode, "Sprite_Huangdi/Label2");
                kLabel = kLabelNode.GetComponent<UILabel>();
                kLabel.text = String.Format("{0:D}", kActivityUISettingLevel.m_nBattlePower);

                Transform kGoNode = GetNodeInUniqueLeafNodeName(kNode, "Sprite_Huangdi/Sprite_Toumingdi/Label");
                UILabel kGo = kGoNode.GetComponent<UILabel>();
                kGo.text = kActivityUISettingLevel.m_sDescribe;

                // Positions Sprite1 and Sprite2 for this row's item count before the icons are
                // filled.
                SetRewardPosition(kNode, kActivityUISettingLevel.m_aItemID.Count);

                int nIndex = 0;
                for (nIndex = 0; nIndex < kActivityUISettingLevel.m_aItemID.Count; ++nIndex)
                {
                    uint nItemID = kActivityUISettingLevel.m_aItemID[nIndex];
                    Item kItem = Module.Singleton<ItemFactory>.Instance.GetItemTemplet(nItemID);
                    string sTransName = String.Format("Sprite{0:D}", nIndex + 1);
                    Transform kItemNameTrans = GetNodeInUniqueLeafNodeName(kNode, sTransName);
                    // The handler is assigned with =, replacing any earlier one; the node is then
                    // renamed to the item ID, which OnClickItem parses back.
                    UIEventListener.Get(kItemNameTrans.gameObject).onClick = OnClickItem;
                    kItemNameTrans.name = nItemID.ToString();

                    UISprite kItemNameSprite = kItemNameTrans.GetComponent<UISprite>();

                    UISprite kItemSprite = kItemNameTrans.Find("Sprite").GetComponent<UISprite>();

                    Module.Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(kItemSprite, kItemNameSprite, kItem);

                    m_PinZhiKuangSprList.Add(kItemNameSprite);

                    kThisNode.gameObject.SetActive(true);
                }

                // Hides the unused slots up to Sprite3; e.g. with two reward items nIndex starts
                // at 2 and only Sprite3 is hidden, and with none all three are hidden.
                for (; nIndex <= 2; ++nIndex)
                {
                    string sTransName = String.Format("Sprite{0:D}", nIndex + 1);
                    Transform kItemNameTrans = GetNodeInUniqueLeafNodeName(kNode, sTransName);
                    kItemNameTrans.gameObject.SetActive(false);
                }

                Transform kButton = GetNodeInUniqueLeafNodeName(kNode, String.Format("Button"));

                // A row is playable only when the player has reached its level and used challenges
                // are below the maximum; e.g. maximum 3 with 3 used locks every row, even one
                // whose level the player has passed.
                bool bCanChallenage = uLevel >= kActivityUISettingLevel.m_nLevel && nTimes < kActivityUISetting.m_nMaxChallengeTimes;
                if (bCanChallenage)
                {
                    // The button's name carries this row's level for OnClickButton to parse.
                    kButton.gameObject.name = kActivityUISettingLevel.m_nLevel.ToString();
                    UIEventListener.Get(kButton.gameObject).onClick = OnClickButton;
                }
                else
                {
                    // A locked row is greyed throughout except for the reward quality frames, and
                    // its button only explains why; the count check comes first, so running out of
                    // challenges is reported even when the level is also too low.
                    SetAllSpriteColor(kThisNode, Color.gray);
                    UIEventListener.Get(kButton.gameObject).onClick = delegate (GameObject kGameObject)
                    {
                        if (nTimes >= kActivityUISetting.m_nMaxChallengeTimes)
                        {
                            UIMgr.instance.ShowToast("您的剩余次数不足，请明日再来");
                            SoundManager.instance.PlaySoundEffect("PassFailSound");

                        } 
                        else if (uLevel < kActivityUISettingLevel.m_nLevel)
                        {
                            UIMgr.instance.ShowToast("您的等级不足");
                            SoundManager.instance.PlaySoundEffect("PassFailSound");

                        }
                    };
                }
            }

            kNode = GetNodeInUniqueLeafNodeName("Panel/Button");
            UIEventListener.Get(kNode.gameObject).onClick = OnClickClose;

            // Pairs with the removal in OnDestroy.
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

            // The item tip starts hidden; OnClickItem shows it and OnPressScreen hides it.
            Transform kChildNode = GetNodeInUniqueLeafNodeName("Panel_Tips");
            kChildNode.gameObject.SetActive(false);

            BeginUi(gameObject);
        }

        /// <summary>
        /// One item moves Sprite1 onto Sprite2's spot; two items set x to -55 and 55, both keeping
        /// Sprite1's y and z; any other count leaves the authored layout unchanged.
        /// </summary>
        private void SetRewardPosition(Transform kNode, int count)
        {
            Transform mySprite1 = GetNodeInUniqueLeafNodeName(kNode, "Sprite1");
            Transform mySprite2 = GetNodeInUniqueLeafNodeName(kNode, "Sprite2");
            switch (count)
            {
                case 1:
                    mySprite1.localPosition = mySprite2.localPosition;
                    break;
                case 2:
                    mySprite1.localPosition = new UnityEngine.Vector3(-55, mySprite1.localPosition.y, mySprite1.localPosition.z);
                    mySprite2.localPosition = new UnityEngine.Vector3(55, mySprite1.localPosition.y, mySprite1.localPosition.z);
                    break;
            }
        }

        /// <summary>
        /// Tints every UISprite in the subtree depth first, including the node itself, skipping
        /// sprites listed in m_PinZhiKuangSprList.
        /// </summary>
        private void SetAllSpriteColor(Transform kNode, Color kColor)
        {
            UISprite kSprite = kNode.GetComponent<UISprite>();
            if (kSprite != null && !m_PinZhiKuangSprList.Contains(kSprite))
            {
                kSprite.color = kColor;
            }

            for (int i = 0; i < kNode.childCount; ++i)
            {
                Transform kChildNode = kNode.GetChild(i);
                SetAllSpriteColor(kChildNode, kColor);
            }
        }

        /// <summary>
        /// Hides Panel_Tips when the pressed object is neither the panel nor inside it; presses on
        /// the panel or its children keep it open, and a null object or transform does nothing.
        /// </summary>
        private void OnPressScreen(GameObject kGameObject)
        {
            if (kGameObject != null && kGameObject.transform != null && transform != null)
            {
                Transform kParent = GetNodeInUniqueLeafNodeName("Panel_Tips");
                bool bIsChildOf = kGameObject.transform.IsChildOf(kParent);
                bool bSelfMeshTrans = kGameObject == kParent.gameObject;
                if (!bIsChildOf && !bSelfMeshTrans)
                {
                    kParent.gameObject.SetActive(false);
                }
            }
        }

        void OnDestroy()
        {
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }

        void OnClickClose(GameObject btn)
        {
            UIMgr.instance.CloseUi<UIActivityEntry>();
        }

        /// <summary>
        /// Requests the dungeon for the current activity, then stores the row's level, parsed from
        /// the button name, on that activity object, as UInt32 for GuChenNiXi and as Int32 for the
        /// other two; a non-numeric name throws FormatException.
        /// </summary>
        void OnClickButton(GameObject btn)
        {
            if (m_eActivityID == ActivityID.GuChenNiXi)
            {
                GameClient.Instance.RequestEnterDungeon(GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
                ActivityGuChenNiXi kActivity = Module.Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi) as ActivityGuChenNiXi;
                kActivity.CurLevel = UInt32.Parse(btn.name);
            }
            else if (m_eActivityID == ActivityID.Escort)
            {
                GameClient.Instance.RequestEnterDungeon(GlobalVars.ESCORT_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
                EscortActivity escortActivity = Module.Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.Escort) as EscortActivity;
                escortActivity.m_nLevel = Int32.Parse(btn.name);
            }
            else if (m_eActivityID == ActivityID.SecretSpace)
            {
                GameClient.Instance.RequestEnterDungeon(GlobalVars.SECRET_SPACE_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
                SecretSpaceActivity kSecretSpaceActivity = Module.Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.SecretSpace) as SecretSpaceActivity;
                kSecretSpaceActivity.m_nLevel = Int32.Parse(btn.name);
            }
        }

        /// <summary>
        /// The item ID comes from the icon name set in PopupUI, and ID 0 does nothing. The tip text
        /// is itemtips1 plus itemtips2 on a new line when that attribute exists, and the name is
        /// wrapped in NGUI colour tags, [colour]name[-], for the item's quality.
        /// </summary>
        void OnClickItem(GameObject btn)
        {
            uint nItemID = UInt32.Parse(btn.name);
            if (nItemID != 0)
            {
                Item kItem = Module.Singleton<ItemFactory>.Instance.GetItemTemplet(nItemID);

                string sItemName = kItem.GetAttribute("name").AttributeValue.AsString();

                string sItemTip = kItem.GetAttribute("itemtips1").AttributeValue.AsString();
                if (kItem.GetAttribute("itemtips2") != null)
                {
                    sItemTip += "\n" + kItem.GetAttribute("itemtips2").AttributeValue.AsString();
                }

                Transform kParent = GetNodeInUniqueLeafNodeName("Panel_Tips");

                ItemColor eItemColor = (ItemColor)kItem.GetAttribute("itemcolor").AttributeValue.AsInt();
                string sColorValue = QualityColorValue.GetQualityColorValue(eItemColor);
                string sZhouQualityColor = String.Format("[{0}]{1}[-]", sColorValue, sItemName);
                GetNodeInUniqueLeafNodeName(kParent, "Label_Name").GetComponent<UILabel>().text = sZhouQualityColor;
                GetNodeInUniqueLeafNodeName(kParent, "Label_Tips").GetComponent<UILabel>().text = sItemTip;

                Vector3 vec = btn.transform.position;

                // Icons in the third row show the tip on their left with the Sprite2_You arrow;
                // the panel is parked at (1024, 1024, 1024) and SetTipsPlaceInTime moves it a
                // frame later. Icons in other rows get the tip on their right.
                if (btn.transform.parent.name == "GameObject3")
                {
                    GetNodeInUniqueLeafNodeName(kParent, "Sprite2_arrow").gameObject.SetActive(false);
                    GetNodeInUniqueLeafNodeName(kParent, "Sprite2_You").gameObject.SetActive(true);
                    kParent.position = new Vector3(1024f, 1024f, 1024f);

                    StartCoroutine(SetTipsPlaceInTime(btn));
                }
                else
                {
                    GetNodeInUniqueLeafNodeName(kParent, "Sprite2_arrow").gameObject.SetActive(true);
                    GetNodeInUniqueLeafNodeName(kParent, "Sprite2_You").gameObject.SetActive(false);
                    UISprite kBGNode = btn.GetComponent<UISprite>();
                    // Offset right by 0.53 of the icon width in world units, then raised 25 local
                    // units; e.g. width 100 and scale x 0.01 moves it 0.53 to the right.
                    kParent.position = new Vector3(vec.x + kBGNode.width * transform.localScale.x * 0.53f, btn.transform.position.y, btn.transform.position.z);
                    kParent.localPosition = new Vector3(kParent.localPosition.x, kParent.localPosition.y + 25, kParent.localPosition.z);
                }

                kParent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Yielding a plain value resumes on the next frame; the tip is then placed left of the
        /// icon by the background width plus 1.35 arrow widths, e.g. 200 and 20 give 227 scaled by
        /// localScale.x, and raised 25 local units.
        /// </summary>
        private System.Collections.IEnumerator SetTipsPlaceInTime(GameObject btn)
        {
            yield return 2;
            Vector3 vec = btn.transform.position;
            Transform kNode = GetNodeInUniqueLeafNodeName("Panel_Tips");
            Transform kBGNode = GetNodeInUniqueLeafNodeName(kNode, "Sprite1_bg");
            UISprite kBGSprite = kBGNode.GetComponent<UISprite>();
            Transform kArrowNode = GetNodeInUniqueLeafNodeName(kNode, "Sprite2_You");
            UISprite kArrowSprite = kArrowNode.GetComponent<UISprite>();
            kNode.position = new Vector3(vec.x - (kBGSprite.width + kArrowSprite.width * 1.35f) * transform.localScale.x, btn.transform.position.y, btn.transform.position.z);
            kNode.localPosition = new Vector3(kNode.localPosition.x, kNode.localPosition.y + 25, kNode.localPosition.z);
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}
