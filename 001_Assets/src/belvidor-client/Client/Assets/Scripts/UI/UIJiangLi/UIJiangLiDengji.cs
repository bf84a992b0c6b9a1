/*
 * Shows the level-gift reward page: up to twelve slots, each listing one level's gifts from the
 * level gift table, with a claim button whose state follows the player's level and the reward
 * manager. Start caches the slots, wires the claim buttons and subscribes to player attribute
 * changes, and it must run before OnShow, since Refresh and SetPosition index the slot array it
 * builds. OnShow fills the slots and scrolls to the first claimable level. A claim checks bag
 * space before asking the reward manager to open the gift, and a change to the "giftrewardrecord"
 * attribute refreshes the buttons, the scroll position and the tab's red point.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIJiangLiDengji : UIJiangLiPageBase
    {
        private int m_TogCount;

        /// <summary>
        /// Gift lists keyed by required level; Start replaces the empty Init dictionary with the
        /// table's own one, so slot order is its enumeration order.
        /// </summary>
        private Dictionary<uint, List<LevelGiftInfo>> m_LevelGiftDic;
        /// <summary>
        /// Tip text per reward sprite, written by ShowGiftInfo and read by OnRewardClick; a
        /// sprite's entry is added only once, so it keeps its first text.
        /// </summary>
        private Dictionary<Transform, string> m_DescribeDic;
        /// <summary>
        /// Twelve slot roots, filled in enumeration order; SetBtn renames each to its level so a
        /// click can find the level again.
        /// </summary>
        private Transform[] m_InfoTrans;
        /// <summary>
        /// Panel local position at Start, the base for scrolling.
        /// </summary>
        private Vector3 m_TopPosition;

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
            m_TogCount = 0;
            m_LevelGiftDic = new Dictionary<uint, List<LevelGiftInfo>>();
            m_DescribeDic = new Dictionary<Transform, string>();
            m_TopPosition = Vector3.zero;
        }

        public override void Start()
        {
            LevelGiftTable table = Singleton<DataTableMgr>.Instance.GetDataTable<LevelGiftTable>(DataTableName.LEVEL_GIFT_TABLE);
            m_LevelGiftDic = table.LevelGiftDic;
            m_TogCount = m_LevelGiftDic.Count;
            m_InfoTrans = new Transform[12];
            // Slots are found as GameObject1 to GameObject12, and each claim button is given its
            // handler once here rather than on every refresh.
            for (int i = 0; i < 12; i++)
            {
                m_InfoTrans[i] = m_Panel.transform.FindChild(string.Format("GameObject{0}", i + 1));
                UIEventListener.Get(m_InfoTrans[i].FindChild("Image Button").gameObject).onClick += OnTakeBtnClicked;
            }
            m_TopPosition = m_Panel.transform.localPosition;
            RefreshRedPoint(m_PanelLogicObject.IRewardMgr.IsShowDengJiRedPoint());
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
        }

        public override void OnParentClose()
        {
            // SelfPlayer may already be gone when the parent closes, and then there is nothing to
            // unsubscribe from.
            if (GameClient.Instance.SelfPlayer == null)
            {
                return;
            }
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
        }

        public override void OnShow()
        {
            base.OnShow();
            Refresh();
            SetPosition();
        }

        /// <summary>
        /// Scrolls to the first entry in enumeration order that the player's level reaches and that
        /// can still be claimed. i counts every entry from the top, skipped ones included. Below 10
        /// the target is top.y + i * 200, e.g. i = 3 gives top.y + 600. From 10 on, y is fixed at
        /// 200*9+100 = 1900 instead of being offset from the top. If no entry qualifies, the panel
        /// does not move.
        /// </summary>
        void SetPosition()
        {
            int i = 0;
            uint selfLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            foreach (var item in m_LevelGiftDic)
            {
                if (selfLevel >= item.Key && m_PanelLogicObject.IRewardMgr.IsCanReceive(item.Key))
                {
                    if (i >= 0 && i < 10)
                    {
                        Vector3 target = new Vector3(m_TopPosition.x, m_TopPosition.y + i * 200, m_TopPosition.z);
                        SpringPanel.Begin(m_Panel.gameObject, target, float.MaxValue);
                        break;
                    }
                    else if (i >= 10)
                    {

                        Vector3 target = new Vector3(m_TopPosition.x, 200 * 9 + 100, m_TopPosition.z);
                        SpringPanel.Begin(m_Panel.gameObject, target, float.MaxValue);
                        break;
                    }
                }
                ++i;
            }
        }

        /// <summary>
        /// Fills slots in dictionary order and stops after the twelfth entry, then hides slots past
        /// the entry count; e.g. 9 entries fill slots 0 to 8 and hide 9 to 11.
        /// </summary>
        public override void Refresh()
        {
            int i = 0;
            foreach (var item in m_LevelGiftDic)
            {
                SetBtn(m_InfoTrans[i], item.Key);
                ShowGiftInfo(m_InfoTrans[i], item.Key, item.Value);
                ++i;
                if (i == m_InfoTrans.Length)
                {
                    break;
                }
            }
            for (int j = m_LevelGiftDic.Count; j < m_InfoTrans.Length; j++)
            {
                m_InfoTrans[j].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Updates only the claim buttons. It has no stop at the slot count, so it relies on the
        /// table holding at most twelve levels.
        /// </summary>
        void RefreshBtn()
        {
            int i = 0;
            foreach (var item in m_LevelGiftDic)
            {
                SetBtn(m_InfoTrans[i], item.Key);
                ++i;
            }
        }

        /// <summary>
        /// Below the required level the button is disabled with the not-reached text. At or above
        /// it, the button is enabled if the reward manager allows a claim, and otherwise it is
        /// disabled with the already-drawn text. The enabled case leaves the label as it was.
        /// </summary>
        void SetBtn(Transform trans, uint level)
        {
            Transform btnTrans = trans.FindChild("Image Button");
            uint selfLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            bool bIsCanReceive = false;
            if (selfLevel < level)
            {
                SetBtnEnable(btnTrans.gameObject, false);
                btnTrans.FindChild("Label").GetComponent<UILabel>().text = StringTable.instance.GetString(LocalStringIndex.VIP_GIFT_UNDONE);
            }
            else
            {
                if (m_PanelLogicObject.IRewardMgr.IsCanReceive(level))
                {
                    SetBtnEnable(btnTrans.gameObject, true);
                    bIsCanReceive = true;
                }
                else
                {
                    SetBtnEnable(btnTrans.gameObject, false);
                    string strContent = StringTable.instance.GetString(LocalStringIndex.VIP_GIFT_DREW);
                    btnTrans.FindChild("Label").GetComponent<UILabel>().text = strContent;
                }
            }
            // OnTakeBtnClicked parses this name back with uint.Parse, so it must stay the plain
            // level number.
            trans.name = level.ToString();
            PlayEffect(trans.gameObject, bIsCanReceive);
        }

        /// <summary>
        /// Fills the five reward sprites of one slot; sprites are indexed by gift position, so the
        /// list must hold at most five gifts.
        /// </summary>
        void ShowGiftInfo(Transform trans, uint level, List<LevelGiftInfo> giftlist)
        {
            Transform[] sprites = new Transform[5];
            for (int i = 0; i < 5; i++)
            {
                sprites[i] = trans.FindChild("Sprite_Di/Sprite" + (i + 1));
                // Adding the handler only when none is set keeps repeated refreshes from stacking
                // click handlers.
                if (UIEventListener.Get(sprites[i].gameObject).onClick == null)
                {
                    UIEventListener.Get(sprites[i].gameObject).onClick += OnRewardClick;
                }
            }
            int j;
            for (j = 0; j < giftlist.Count; j++)
            {
                string spriteName = null;
                string strText = null;
                uint uCount = 0;
                PacketAwardType awardType = (PacketAwardType)giftlist[j].Type;
                // Every gift starts with the material atlas and a white frame, and only the item
                // branch replaces them.
                sprites[j].GetComponent<UISprite>().atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                UISprite qualityBox = sprites[j].FindChild("Sprite_Dikuang").GetComponent<UISprite>();
                qualityBox.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                // The four currency-like types get a fixed icon and a "name x count" tip; any
                // other type value is used as an item id.
                switch (awardType)
                {
                    case PacketAwardType.MONEY:
                        spriteName = IconName.Money;
                        strText = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_COIN) + "x" + giftlist[j].Count.ToString();
                        break;
                    case PacketAwardType.SILVER:
                        spriteName = IconName.GraySilver;
                        strText = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_SILVER) + "x" + giftlist[j].Count.ToString();
                        break;
                    case PacketAwardType.SKILLPOINT:
                        spriteName = IconName.SkillPoint;
                        strText = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_ENERGY) + "x" + giftlist[j].Count.ToString();
                        break;
                    case PacketAwardType.TIRE:
                        spriteName = IconName.Tire;
                        strText = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_TiRE) + "x" + giftlist[j].Count.ToString();
                        break;
                    default:
                        {
                            // A temporary item supplies the icon, colour, name, tip line and
                            // atlas; the colour code is closed by [-], so only the name is tinted.
                            Item tempItem = Singleton<ItemFactory>.Instance.CreateItem((uint)awardType);
                            spriteName = tempItem.GetAttribute("ico").AttributeValue.AsString();
                            uint itemColor = tempItem.GetAttribute("itemcolor").AttributeValue.AsUInt();
                            LabelColor color = (LabelColor)itemColor;
                            qualityBox = sprites[j].FindChild("Sprite_Dikuang").GetComponent<UISprite>();
                            string strColor = LabelColorType.GetLabelColorValue(color);
                            qualityBox.color = Singleton<UIAuxiliaryFunction>.Instance.GetQualityBoxColor((ItemColor)itemColor, QualityBoxType.ItemQualityBox);

                            strText = strColor + tempItem.GetAttribute("name").AttributeValue.AsString() + "[-]x" + giftlist[j].Count.ToString();
                            strText = strText + "\n" + tempItem.GetAttribute("itemtips1").AttributeValue.AsString();
                            sprites[j].GetComponent<UISprite>().atlas = Singleton<AtlasMgr>.Instance.GetAtlas(tempItem.GetAttribute("atlas").AttributeValue.AsString());
                        }
                        break;
                }
                uCount = giftlist[j].Count;
                sprites[j].GetComponent<UISprite>().spriteName = spriteName;
                sprites[j].FindChild("Label").GetComponent<UILabel>().text = MiscUtils.ProduceLargeNumberString(uCount);
                if (!m_DescribeDic.ContainsKey(sprites[j]))
                {
                    m_DescribeDic.Add(sprites[j], strText);
                }
                
            }
            // E.g. three gifts hide Sprite4 and Sprite5.
            for (int i = giftlist.Count; i < 5; ++i)
            {
                sprites[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Checks bag space for the level's item gifts. If they fit, it sends the open request and
        /// disables the button at once, without waiting for the attribute update.
        /// </summary>
        void OnTakeBtnClicked(GameObject btn)
        {
            StringTable table = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            // A background with this sprite name marks an award already taken, and only a toast is
            // shown.
            if (btn.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zw_bb_lanseanniuhui")
            {
                UIMgr.instance.ShowToast(table.GetString(LocalStringIndex.AWARD_ALREADY));
                return;
            }
            uint level = uint.Parse(btn.transform.parent.name);
            List<Item> tempList = new List<Item>();
            foreach (var item in m_LevelGiftDic[level])
            {
                // Only entries with Type above 4 are built as items and counted against bag space.
                if (item.Type > 4)
                {
                    Item tempItem = Singleton<ItemFactory>.Instance.CreateItem(item.Type);
                    tempList.Add(tempItem);
                }
            }

            KitBag bag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
            KitBagPageInfo kitBagInfo = bag.HaveFreeCountForItems(tempList);

            if (kitBagInfo.IsFree == true)
            {
                m_PanelLogicObject.IRewardMgr.SendOpenLevelGift(level);
                SetBtnEnable(btn, false);

            }
            else
            {
                string s = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr(kitBagInfo.Page);


                UIMgr.instance.ShowToast(s);
            }
        }

        /// <summary>
        /// With the collider off the button ignores clicks, and the colour gives the matching green
        /// or gray look.
        /// </summary>
        void SetBtnEnable(GameObject btn, bool bIsEnable)
        {
            btn.GetComponent<BoxCollider>().enabled = bIsEnable;
            btn.transform.FindChild("Background").GetComponent<UISprite>().color = bIsEnable ? ButtonBackgroundColor.Green : ButtonBackgroundColor.Gray;
        }

        /// <summary>
        /// Only a change to the gift reward record, as after a claim, triggers the refresh; other
        /// attributes are ignored.
        /// </summary>
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "giftrewardrecord":
                    RefreshBtn();
                    SetPosition();
                    RefreshRedPoint(m_PanelLogicObject.IRewardMgr.IsShowDengJiRedPoint());
                    SoundManager.instance.PlaySoundEffect("Gold");
                    break;
            }
        }

        private void RefreshRedPoint(bool bIsShow)
        {
            // The red point is a sprite under the parent UI's fourth tab, found by a fixed path.
            m_PanelParent.transform.FindChild("Camera/Anchor/Panel_Yeqian/GameObject_Yeqian/Toggle4/Sprite").gameObject.SetActive(bIsShow);
        }

        void OnRewardClick(GameObject btn)
        {
            // A sprite with no stored tip does nothing on click.
            if (m_DescribeDic.ContainsKey(btn.transform))
            {
                UIWidget iconSprite = btn.transform.GetComponent<UIWidget>();
                TipsMgr.instance.ShowTips(m_DescribeDic[btn.transform], btn.transform, iconSprite);
            }
        }
    }
}
