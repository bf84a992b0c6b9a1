/*
 * Builds a reward panel that shows five gift slots from the level gift table, lets the player
 * close it or open the recharge screen, and pops up a tips panel for whichever slot is clicked.
 * Start finds the panels, loads the table and calls SetGiftInfo, which fills each toggle and
 * records it in m_kShouChongGift. ShowGiftTips reads that map to fill and place the shared tips
 * panel. OnPressScreen hides the panel again when a press lands outside it, and OnDestroy removes
 * that handler from the event center.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;
using System.Text;
using System;

namespace AssemblyCSharp
{
    public class UIShouChong : UILogicBase
    {
        public static string assetUrl = "UI/UIShouchong.zwres";

        private Transform m_kPanel;
        private Transform m_kTipsPanel;

        private LevelGiftTable m_kLevelGiftTable;

        /// <summary>
        /// Maps each slot toggle to its gift entry; SetGiftInfo fills it once and ShowGiftTips
        /// looks clicked objects up in it.
        /// </summary>
        private Dictionary<GameObject, ShouChongGiftInfo> m_kShouChongGift = new Dictionary<GameObject, ShouChongGiftInfo>();

        void Start()
        {
            ChangeUi(typeof(UIShouChong));

            m_kPanel = this.transform.FindChild("Camera/Anchor/Panel"); 

            UIEventListener.Get(m_kPanel.FindChild("Button_X").gameObject).onClick = delegate(GameObject go) 
            {
                UIMgr.instance.CloseUi<UIShouChong>();
            };

            // Opens the recharge screen only when it is not already open, so repeated clicks do
            // not stack it.
            UIEventListener.Get(m_kPanel.FindChild("Button_Chongzhi").gameObject).onClick = delegate(GameObject go) 
            {
                if (!UIMgr.instance.IsOpen<UIRecharge>())
                {
                    UIMgr.instance.ShowUi<UIRecharge>();
                }                
            };

            UIEventListener.Get(m_kPanel.FindChild("Button_Lingqu").gameObject).onClick += GetGift;

            // The tips panel is shared by every slot: ShowGiftTips fills and moves it, and
            // OnPressScreen hides it.
            m_kTipsPanel = this.transform.FindChild("Camera/Anchor/Panel_Tips"); 

            m_kLevelGiftTable = Singleton<DataTableMgr>.Instance.GetDataTable<LevelGiftTable>(DataTableName.LEVEL_GIFT_TABLE);

            // Needs m_kPanel and m_kLevelGiftTable, so it must run after both are set above.
            SetGiftInfo();

            // Subscribed here and removed in OnDestroy, so the event center stops calling this
            // handler once the UI is gone.
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;

            BeginUi(this.gameObject);
        }

        private void GetGift(GameObject go)
        {
           
        }

        private void SetGiftInfo()
        {
            List<ShouChongGiftInfo> kList = m_kLevelGiftTable.ShouChouGiftList;
            // Binds Toggle1 to Toggle5 to the first five list entries by position; the list needs
            // at least five entries, or kList[i] throws ArgumentOutOfRangeException.
            for (int i = 0; i < 5; ++i )
            {
                GameObject kToggle = m_kPanel.FindChild("Toggle" + (i + 1)).gameObject;

                // Dictionary.Add throws on a duplicate key, so this relies on each toggle being
                // registered only once.
                m_kShouChongGift.Add(kToggle, kList[i]);
                
                UIEventListener.Get(kToggle).onClick += ShowGiftTips;

                string strSpriteName = null;
                string strLabel = null;

                // Four award types are currencies with fixed icons; any other value is treated as
                // an item id and passed to the item factory.
                PacketAwardType kAwardType = (PacketAwardType)kList[i].Type;

                UISprite kSprite = kToggle.transform.FindChild("Sprite").GetComponent<UISprite>();
                //默认值
                kSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                UISprite kBgSprite = kToggle.transform.FindChild("Background").GetComponent<UISprite>();
                // The white quality box and the material atlas stay for the currency cases; the
                // default branch replaces both with the item's own.
                kBgSprite.color = ItemQualityBoxSpriteName.QualityBox_WHITE;

                switch (kAwardType)
                {
                    case PacketAwardType.MONEY:
                        {
                            strSpriteName = IconName.Money;
                            // Currency slots show "1" rather than the gift count.
                            strLabel = "1";//存一个基本类型值
                        }
                        break;

                    case PacketAwardType.SILVER:
                        {
                            strSpriteName = IconName.GraySilver;

                            strLabel = "1";//存一个基本类型值
                        }
                        break;

                    case PacketAwardType.SKILLPOINT:
                        {
                            strSpriteName = IconName.SkillPoint;

                            strLabel = "1";//存一个基本类型值
                        }
                        break;

                    case PacketAwardType.TIRE:
                        {
                            strSpriteName = IconName.Tire;
                            strLabel = "1";//存一个基本类型值
                        }
                        break;

                    default:
                        {
                            Item kItem = Singleton<ItemFactory>.Instance.CreateItem((uint)kAwardType);
                            
                            strSpriteName = kItem.GetAttribute("ico").AttributeValue.AsString();

                            uint nColor = kItem.GetAttribute("itemcolor").AttributeValue.AsUInt();
                            LabelColor kLabelColor = (LabelColor)nColor;
                            string strColor = LabelColorType.GetLabelColorValue(kLabelColor);

                            kBgSprite.color = Singleton<UIAuxiliaryFunction>.Instance.GetQualityBoxColor((ItemColor)nColor, QualityBoxType.ItemQualityBox);

                            // The label is the quality color prefix followed by the count, for
                            // example the prefix for a given itemcolor plus "3" when Count is 3.
                            strLabel = strColor + kList[i].Count;

                            kSprite.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(kItem.GetAttribute("atlas").AttributeValue.AsString());
                        }
                        break;
                }

                kSprite.spriteName = strSpriteName;
                kToggle.transform.FindChild("Label").GetComponent<UILabel>().text = strLabel;
            }
        }

        private void ShowGiftTips(GameObject go)
        {
            // Clicks on objects that SetGiftInfo did not register do nothing.
            if (m_kShouChongGift.ContainsKey(go))
            {
                string strNmae = null;
                string strTips = null;

                ShouChongGiftInfo kGiftInfo = m_kShouChongGift[go];
                PacketAwardType kAwardType = (PacketAwardType)kGiftInfo.Type;

                switch (kAwardType)
                {
                    case PacketAwardType.MONEY:
                        {
                            // Currency tips read as name, "x", count; with Count 500 the coin tip
                            // is the coin string followed by "x500".
                            strTips = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_COIN) + "x" + kGiftInfo.Count;
                            strNmae =  StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_COIN);
                        }
                        break;

                    case PacketAwardType.SILVER:
                        {
                            strTips = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_SILVER) + "x" + kGiftInfo.Count;
                            strNmae = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_SILVER);
                        }
                        break;

                    case PacketAwardType.SKILLPOINT:
                        {
                            strTips = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_ENERGY) + "x" + kGiftInfo.Count;
                            strNmae = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_ENERGY);
                        }
                        break;

                    case PacketAwardType.TIRE:
                        {
                            strTips = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_TiRE) + "x" + kGiftInfo.Count;
                            strNmae = StringTable.instance.GetString(LocalStringIndex.STR_GLOBAL_TiRE);
                        }
                        break;

                    default:
                        {

                            Item kItem = Singleton<ItemFactory>.Instance.CreateItem((uint)kAwardType);

                            uint nColor = kItem.GetAttribute("itemcolor").AttributeValue.AsUInt();
                            LabelColor kLabelColor = (LabelColor)nColor;
                            string strColor = LabelColorType.GetLabelColorValue(kLabelColor);

                            // The colored item name is closed with [-], which NGUI uses to end
                            // colored text, then followed by "x" and the count.
                            strNmae = strColor + kItem.GetAttribute("name").AttributeValue.AsString() + "[-]x" + kGiftInfo.Count;
                            // strTips is still null here, and appending to a null string in C#
                            // just yields the item's itemtips1 text.
                            strTips += kItem.GetAttribute("itemtips1").AttributeValue.AsString();
                            
                        }
                        break;
                }

                //调整Tips面板
                Bounds kBounds = NGUIMath.CalculateAbsoluteWidgetBounds(go.transform);
                Bounds kSelfBounds = NGUIMath.CalculateAbsoluteWidgetBounds(m_kTipsPanel, true);
                // Shifts the panel left by half the toggle's width and up by half the toggle's
                // height plus half its own height, so with toggle extents (0.1, 0.05) and panel y
                // extent 0.2 the offset is (-0.1, 0.25).
                m_kTipsPanel.position = go.transform.position + new Vector3(-kBounds.extents.x, kBounds.extents.y + kSelfBounds.extents.y, 0.0f);

                m_kTipsPanel.FindChild("Label_Name").GetComponent<UILabel>().text = strNmae;
                m_kTipsPanel.FindChild("Label_Tips").GetComponent<UILabel>().text = strTips;

                m_kTipsPanel.gameObject.SetActive(true);
            }
        }

        private void OnPressScreen(GameObject kGameObject ) 
        {
            // Does nothing for a null press target or before the tips panel has been found.
            if (kGameObject != null && m_kTipsPanel != null)
            {
                // Unity's IsChildOf also returns true when the transform is the panel itself, so
                // presses on the panel or any of its descendants keep it open.
                bool bIsChildOf = kGameObject.transform.IsChildOf ( m_kTipsPanel.transform);
                bool bIsSelf = kGameObject == m_kTipsPanel;
                if (!bIsChildOf && !bIsSelf)
                {
                    m_kTipsPanel.gameObject.SetActive (false);
                }
            }
        }

        void OnDestroy()
        {
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
        }
    }
}
