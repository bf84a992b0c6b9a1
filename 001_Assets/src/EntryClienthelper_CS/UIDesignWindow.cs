/*
 * Shows a popup announcing a newly obtained drawing, equipment piece, magic-ghost item or unlocked
 * skill, and on confirm routes the player to the matching screen. A caller first invokes one of
 * the Show methods, which fills the title, description and icon widgets resolved in Awake and
 * records a ShowType in m_showtype. OnQueDingClick later reads that mode, plus m_GetItem or
 * m_SkillID, to decide which UI to open and what to send it. Both buttons end the same way: they
 * finish the pending novice-guide step if it belongs to this window, then close it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace AssemblyCSharp
{
    public class UIGetItemWindow : UILogicBase
    {
        public UIGetItemWindow()
        {

        }

        public static string assetUrl = "UI/UIGetEquipment.zwres";

        /// <summary>
        /// Defaults to DRAWING and is overwritten by each Show method except when ShowGetItem meets
        /// an unlisted item sort, in which case the previous mode survives.
        /// </summary>
        private ShowType m_showtype = ShowType.DRAWING;
        private Transform m_MainPanel;
        /// <summary>
        /// Holds the item passed to ShowGetItem or, for drawings and magic ghosts, the matching
        /// instance found in the player's bag page.
        /// </summary>
        private Item m_GetItem;
        private UISprite m_GetItemIco;
        private UISprite m_GetItemQualityIco;
        private UILabel m_GetItemMiaoShu;
        private UILabel m_Title;
        /// <summary>
        /// Set only by ShowUnlockSkill and read only by the SKILL branch of OnQueDingClick.
        /// </summary>
        private uint m_SkillID;

        /// <summary>
        /// Widgets are resolved by fixed child paths, so renaming a child in the prefab makes
        /// FindChild return null and the following GetComponent call throw. ChangeUi runs before
        /// any lookup and BeginUi runs last, after every button has its handler.
        /// </summary>
        void Awake()
        {
            ChangeUi(typeof(UIGetItemWindow));
            m_MainPanel = transform.FindChild("Camera/Anchor/Panel");
            m_GetItemIco = m_MainPanel.FindChild("Sprite_Di5").GetComponent<UISprite>();
            m_GetItemQualityIco = m_MainPanel.FindChild("Sprite_Di6").GetComponent<UISprite>();
            m_GetItemMiaoShu = m_MainPanel.FindChild("Label_TiShi1").GetComponent<UILabel>();
            m_Title = m_MainPanel.FindChild("Label_1").GetComponent<UILabel>();
            GameObject closeBtn = m_MainPanel.FindChild("Panel/BottonPanel/Button_Close").gameObject;
            closeBtn.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(closeBtn).onClick += OnCloseClick;
            UIEventListener.Get(m_MainPanel.FindChild("Button_QueDing").gameObject).onClick += OnQueDingClick;
            UIMgr.instance.DestroyUIGuard(transform.parent.gameObject);
            BeginUi(gameObject);
        }

        /// <summary>
        /// The guide step is completed only when the novice-guide manager reports that this
        /// window's GameObject name is the button it expects; the window closes either way.
        /// </summary>
        private void OnCloseClick(GameObject btn)
        {
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
            UIMgr.instance.CloseUi<UIGetItemWindow>();
        }

        /// <summary>
        /// Routes by the mode recorded by the last Show call, then repeats the guide check and
        /// close from OnCloseClick.
        /// </summary>
        private void OnQueDingClick(GameObject btn)
        {
            switch (m_showtype)
            {
                case ShowType.DRAWING:
                    UIMgr.instance.CreateAndSendMessage<UIBuildEquipment, uint>("ShowDrawingInfo", m_GetItem.ID);
                    break;
                case ShowType.EQUIP:
                    // The leading 1 marks ordinary equipment; the GODEQUIP branch sends 2 with the
                    // same guid, so ShowItemClick receives {1, guid} or {2, guid}.
                    object[] equipargs = new object[2]
                    {
                        1,
                        m_GetItem.ItemGuid
                    };
                    DebugConsole.Log("获得装备ID：" + m_GetItem.ItemGuid);
                    UIMgr.instance.CreateAndSendMessage<UIQiangHua, object[]>("ShowItemClick", equipargs);
                    break;
                case ShowType.GODEQUIP:
                    object[] godequipargs = new object[2]
                    {
                        2,
                        m_GetItem.ItemGuid
                    };
                    DebugConsole.Log("获得装备ID：" + m_GetItem.ItemGuid);
                    UIMgr.instance.CreateAndSendMessage<UIQiangHua, object[]>("ShowItemClick", godequipargs);
                    break;
                case ShowType.SKILL:
                    // Sends the id saved by ShowUnlockSkill so the skill screen can highlight that
                    // skill.
                    UIMgr.instance.CreateAndSendMessage<UISkill, uint>("LinghtUpToggleFromSkillId", m_SkillID);
                    break;
                case ShowType.Mag:
                    UIMgr.instance.ShowUi<UIMoHun>();
                    break;
            }
            if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck(gameObject.name))
            {
                Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver(string.Empty);
            }
            UIMgr.instance.CloseUi<UIGetItemWindow>();
        }

        /// <summary>
        /// Reads the itemtype attribute as an ItemSort and, per sort, sets title, mode and a
        /// description made of a colour prefix plus the item name. The icon and quality frame are
        /// set for every sort, including the default one.
        /// </summary>
        public void ShowGetItem(Item getitem)
        {
            m_GetItem = getitem;
            string itemcolorstr = null;
            ItemSort itemsort = (ItemSort)getitem.GetAttribute("itemtype").AttributeValue.AsInt();
            switch (itemsort)
            {
                // Scans bag page 1 for an item with the same ID and keeps the first match; if none
                // is found, m_GetItem stays the item passed in. The colour and name text still
                // come from getitem.
                case ItemSort.ITEM_DRAWING:
                    //图纸从背包中取以拿到背包里的图纸道具
                    KitBagPage page = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(1u);
                    List<Item> itemlist = page.GetPageItems();
                    for (int i = 0; i < itemlist.Count; i++)
                    {
                        Item item = itemlist[i];
                        if (item.ID == getitem.ID)
                        {
                            m_GetItem = item;
                            break;
                        }
                    }
                    m_Title.text = StringTable.instance.GetString(LocalStringIndex.OBTAIN_DRAWING);
                    m_showtype = ShowType.DRAWING;
                    LabelColor drawingqualityenum = (LabelColor)getitem.GetAttribute("itemcolor").AttributeValue.AsInt();
                    itemcolorstr = LabelColorType.GetLabelColorValue(drawingqualityenum);
                    m_GetItemMiaoShu.text = itemcolorstr + getitem.GetAttribute("name").AttributeValue.AsString();
                    break;
                case ItemSort.ITEM_EQUIP:
                    m_Title.text = StringTable.instance.GetString(LocalStringIndex.OBTAIN_EQUIP);

                    // An itemtargettype of 2 selects GODEQUIP; any other value, such as 0 or 1,
                    // selects EQUIP.
                    if (getitem.GetAttribute("itemtargettype").AttributeValue.AsInt() == 2)
                    {
                        m_showtype = ShowType.GODEQUIP;
                    }
                    else
                    {
                        m_showtype = ShowType.EQUIP;
                    }

                    LabelColor equipqualityenum = (LabelColor)getitem.GetAttribute("itemcolor").AttributeValue.AsInt();
                    itemcolorstr = LabelColorType.GetLabelColorValue(equipqualityenum);
                    m_GetItemMiaoShu.text = itemcolorstr + getitem.GetAttribute("name").AttributeValue.AsString();
                    break;

                case ItemSort.ITEM_MAGICGHOST:
                    //魔魂从背包中取以拿到背包里的魔魂道具
                    KitBagPage zwpage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(3u);
                    List<Item> zwitemlist = zwpage.GetPageItems();
                    for (int i = 0; i < zwitemlist.Count; i++)
                    {
                        Item item = zwitemlist[i];
                        if (item.ID == getitem.ID)
                        {
                            m_GetItem = item;
                            break;
                        }
                    }
                    m_Title.text = StringTable.instance.GetString("获得魔魂");
                    m_showtype = ShowType.Mag;                   
                    // The colour prefix is always WHITE here rather than the itemcolor attribute
                    // used by the other sorts.
                    itemcolorstr = LabelColorType.GetLabelColorValue(LabelColor.WHITE);
                    m_GetItemMiaoShu.text = itemcolorstr + getitem.GetAttribute("name").AttributeValue.AsString();
                    break;

                // Title, description and mode keep whatever an earlier call left in them.
                default:
                    break;
            }
            Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(m_GetItemIco, m_GetItemQualityIco, getitem);
        }

        /// <summary>
        /// Same display as ShowGetItem, followed by the build effect.
        /// </summary>
        public void ShowBuildEquip(Item getitem)
        {
            ShowGetItem(getitem);
            PlayBuildEffect();
        }

        public void PlayBuildEffect()
        {
            // The loaded effect is attached under the named child of the main panel, and the
            // callback activates the GameObject it receives.
            LoadEffect(GameConfig.Effect_UI_BuildEquipment, m_MainPanel.FindChild("Effect_UI_ZhuangBeiHeCheng_001").gameObject,
                (go) =>
                {
                    go.SetActive(true);
                });
        }

        /// <summary>
        /// Hides the quality frame and switches the icon atlas to the skill atlas before setting
        /// the sprite name, because the icon comes from the SkillInfo table rather than an item.
        /// The name comes from the skill template built by SkillFactory.
        /// </summary>
        public void ShowUnlockSkill(uint unlockshillid)
        {
            m_SkillID = unlockshillid;
            SkillInfoTable sit = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
            Skill skillinfo = Singleton<SkillFactory>.Instance.GetSkillTemplet(unlockshillid);
            SkillInfo skillinfo2 = sit.Find(unlockshillid);
            m_GetItemQualityIco.gameObject.SetActive(false);
            m_GetItemIco.atlas = Singleton<FontAndAtlasMgr>.Instance.m_SkillAtlas;            
            m_GetItemIco.spriteName = skillinfo2.m_skillIcon;
            m_Title.text = StringTable.instance.GetString(LocalStringIndex.OBTAIN_SKILL);
            m_GetItemMiaoShu.text = skillinfo.GetAttribute("name").AttributeValue.AsString();
            m_showtype = ShowType.SKILL;
        }

        /// <summary>
        /// Values start at 1, so no member equals the enum's default of 0; the field is therefore
        /// initialised to DRAWING explicitly.
        /// </summary>
        private enum ShowType
        {
            DRAWING = 1,
            EQUIP = 2,
            SKILL = 3,
            GODEQUIP = 4,
            Mag=5,
        }
    }
}
