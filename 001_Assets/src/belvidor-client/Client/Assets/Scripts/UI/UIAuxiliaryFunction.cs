/*
 * A singleton of shared UI helpers that fill sprites from an item's dynamic attributes. The icon
 * comes from the item's atlas and ico attributes, card faces and portraits come from its
 * mgmonsterhag name, and the box tint comes from its itemcolor or mgquality. Each public setter
 * pairs one icon routine with one tint routine and tolerates a null item. The private routines
 * also skip a null sprite, so the caller may leave out either the icon or the box. The class also
 * places card tips beside a clicked slot, picks the bag-full message for a bag page, and clones
 * the player's own model under a UI parent.
 */
using UnityEngine;
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 界面辅助功能：物品/魔魂/化魔卡牌的图标与品质框，卡牌提示框的位置，背包已满的提示，界面中的自己角色模型
    /// </summary>
    public class UIAuxiliaryFunction : Singleton<UIAuxiliaryFunction>
    {
        #region 品质框
        /// <summary>
        /// 品质框颜色（品质色值见QualityColorValue）
        /// </summary>
        internal Color GetQualityBoxColor(ItemColor eItemColor, QualityBoxType eBoxType)
        {
            // The color string must begin with six hex digits and no prefix, two digits per
            // channel, each scaled from 0–255 to 0–1; for example "FF8000" gives (1, 0.502, 0)
            // with alpha 1. Any other form makes Substring or Convert.ToInt32 throw.
            string sHex = QualityColorValue.GetQualityColorValue(eItemColor);
            Color kColor = new Color(Convert.ToInt32(sHex.Substring(0, 2), 16) / 255f,
                                     Convert.ToInt32(sHex.Substring(2, 2), 16) / 255f,
                                     Convert.ToInt32(sHex.Substring(4, 2), 16) / 255f);
            // Only card boxes are overridden, and only for white; item boxes keep the white from
            // the color table.
            if (eBoxType == QualityBoxType.CardQualityBox && eItemColor == ItemColor.WHITE)
            {
                //白色卡牌框用灰色，与卡面区分
                kColor = Color.gray;
            }
            return kColor;
        }

        /// <summary>
        /// 魔魂品质框颜色（魔魂品质与物品品质色一一对应）
        /// </summary>
        public Color GetBoxNameByMGQuality(int nQuality)
        {
            // The quality is cast straight to ItemColor, so quality n takes the color of item
            // color n, and the card box rule turns white into gray.
            return GetQualityBoxColor((ItemColor)nQuality, QualityBoxType.CardQualityBox);
        }

        private void SetBoxColor(UISprite kBox, Item item, QualityBoxType eBoxType)
        {
            if (kBox == null)
            {
                return;
            }
            DynamicAttribute kColorAttribute = item.GetAttribute("itemcolor");
            // An item with no itemcolor attribute is treated as white.
            ItemColor eColor = kColorAttribute == null ? ItemColor.WHITE : (ItemColor)kColorAttribute.AttributeValue.AsInt();
            kBox.color = GetQualityBoxColor(eColor, eBoxType);
        }

        private void SetMGBoxColor(UISprite kBox, Item mgItem)
        {
            if (kBox == null)
            {
                return;
            }
            DynamicAttribute kQuality = mgItem.GetAttribute("mgquality");
            // With no mgquality attribute, white is used, and because this is a card box it shows
            // as gray.
            kBox.color = GetBoxNameByMGQuality(kQuality == null ? (int)ItemColor.WHITE : kQuality.AttributeValue.AsInt());
        }
        #endregion

        #region 图标
        private void SetItemIcon(UISprite kIcon, Item item)
        {
            if (kIcon == null || item == null)
            {
                return;
            }
            DynamicAttribute kAtlas = item.GetAttribute("atlas");
            DynamicAttribute kIco = item.GetAttribute("ico");
            // The atlas and the sprite name are set separately, so a missing attribute leaves the
            // sprite's current value, and a reused sprite can keep its previous atlas or name.
            if (kAtlas != null)
            {
                kIcon.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(kAtlas.AttributeValue.AsString());
            }
            if (kIco != null)
            {
                kIcon.spriteName = kIco.AttributeValue.AsString();
            }
        }

        private string GetMonsterHag(Item item)
        {
            DynamicAttribute kHag = item.GetAttribute("mgmonsterhag");
            // Returns an empty string when the attribute is absent, and that empty name is still
            // passed on to the lookups that use it.
            return kHag == null ? string.Empty : kHag.AttributeValue.AsString();
        }

        // 卡牌（魔魂、化魔）的卡面
        private void SetCardSprite(UISprite kIcon, Item item)
        {
            if (kIcon == null || item == null)
            {
                return;
            }
            ActorProfileTable profileTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActorProfileTable>(DataTableName.ACTOR_PROFILE_TABLE);
            // The actor profile table sets the card face from the name by itself.
            profileTable.SetNormalSprite(kIcon, GetMonsterHag(item));
        }

        // 卡牌（魔魂、化魔）的头像
        private void SetPortraitSprite(UISprite kIcon, Item item)
        {
            if (kIcon == null || item == null)
            {
                return;
            }
            EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            EntityTemplate entityTemplate = entityTemplateTable.GetEntityTemplate(GetMonsterHag(item));
            // An unknown name leaves the sprite untouched, so it keeps whatever it showed before.
            if (entityTemplate == null)
            {
                return;
            }
            // Portraits always come from the dungeon atlas, and the template's portrait field is
            // the sprite name within that atlas.
            kIcon.atlas = Singleton<FontAndAtlasMgr>.Instance.m_DungeonAtlas;
            kIcon.spriteName = entityTemplate.m_sPortrait;
        }

        /// <summary>
        /// 物品图标与品质框
        /// </summary>
        public void SetItemIconAndQualityBox(UISprite kIcon, UISprite kBox, Item item)
        {
            if (item == null)
            {
                return;
            }
            SetItemIcon(kIcon, item);
            SetBoxColor(kBox, item, QualityBoxType.ItemQualityBox);
        }

        /// <summary>
        /// 以卡牌形式显示的物品：图标与卡牌品质框
        /// </summary>
        public void SetCardIconAndQualityBox(UISprite kIcon, UISprite kBox, Item item)
        {
            if (item == null)
            {
                return;
            }
            SetItemIcon(kIcon, item);
            SetBoxColor(kBox, item, QualityBoxType.CardQualityBox);
        }

        /// <summary>
        /// 魔魂卡面
        /// </summary>
        public void SetMGCardIcon(UISprite kIcon, Item mgItem)
        {
            SetCardSprite(kIcon, mgItem);
        }

        /// <summary>
        /// 魔魂卡面与品质框
        /// </summary>
        public void SetMGCardIconAndQualityBox(UISprite kIcon, UISprite kBox, Item mgItem)
        {
            if (mgItem == null)
            {
                return;
            }
            SetCardSprite(kIcon, mgItem);
            SetMGBoxColor(kBox, mgItem);
        }

        /// <summary>
        /// 魔魂头像与品质框
        /// </summary>
        public void SetMGPortraitAndQualityBox(UISprite kIcon, UISprite kBox, Item mgItem)
        {
            if (mgItem == null)
            {
                return;
            }
            SetPortraitSprite(kIcon, mgItem);
            SetMGBoxColor(kBox, mgItem);
        }

        /// <summary>
        /// 化魔卡面与品质框
        /// </summary>
        public void SetDemonCardIconAndQualityBox(UISprite kIcon, UISprite kBox, Item demonItem)
        {
            if (demonItem == null)
            {
                return;
            }
            SetCardSprite(kIcon, demonItem);
            // Demon card faces use the card box, while the demon portrait setter below uses the
            // item box, so a white demon shows gray only on its card face.
            SetBoxColor(kBox, demonItem, QualityBoxType.CardQualityBox);
        }

        /// <summary>
        /// 化魔头像与品质框
        /// </summary>
        public void SetDemonCardPortIconAndQualityBox(UISprite kIcon, UISprite kBox, Item demonItem)
        {
            if (demonItem == null)
            {
                return;
            }
            SetPortraitSprite(kIcon, demonItem);
            SetBoxColor(kBox, demonItem, QualityBoxType.ItemQualityBox);
        }
        #endregion

        #region 提示框
        /// <summary>
        /// 把卡牌提示框放在点中的格子旁边：格子在屏幕左半边时放右边，否则放左边；
        /// 耳朵（指向格子的小角）放在靠格子的一边
        /// </summary>
        public void SetCardTipsPos(GameObject kTips, UISprite kBackground, UISprite kErDuoUp, UISprite kErDuoDown,
            Vector3 vTogglePos, Vector2 vOffset, float fErDuoTopY, float fErDuoBottomY, bool bLeft)
        {
            // The tip is activated first, then placed at the slot's world position so that its
            // local position can be read in the parent's space.
            kTips.SetActive(true);
            kTips.transform.position = vTogglePos;
            Vector3 vLocal = kTips.transform.localPosition;
            float fHalfWidth = kBackground.width / 2f;
            // The horizontal shift is half the background width plus half the horizontal offset;
            // for example, a width of 300 and an offset.x of 40 give 150 + 20 = 170.
            float fX = vOffset.x / 2f + fHalfWidth;
            // When bLeft is true the tip shifts right by fX, and when false it shifts left; y and
            // z stay at the slot's values.
            kTips.transform.localPosition = new Vector3(bLeft ? vLocal.x + fX : vLocal.x - fX, vLocal.y, vLocal.z);

            Vector3 vBgPos = kBackground.transform.localPosition;
            if (kErDuoUp != null)
            {
                kErDuoUp.gameObject.SetActive(bLeft);
                // The upper ear goes on the background's left edge at height fErDuoTopY and is
                // shown only when bLeft is true.
                kErDuoUp.transform.localPosition = new Vector3(vBgPos.x - fHalfWidth, vBgPos.y + fErDuoTopY, vBgPos.z);
            }
            if (kErDuoDown != null)
            {
                kErDuoDown.gameObject.SetActive(!bLeft);
                // The lower ear goes on the right edge and is shown only in the opposite case;
                // both ears are positioned even while hidden.
                kErDuoDown.transform.localPosition = new Vector3(vBgPos.x + fHalfWidth, vBgPos.y + fErDuoBottomY, vBgPos.z);
            }
        }
        #endregion

        #region 背包
        /// <summary>
        /// 包裹页已满的提示
        /// </summary>
        public string GetBagInfoStr(KitBagePageDefine ePage)
        {
            StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            // Four pages have their own message, and any other page gets the general bag-full
            // text.
            switch (ePage)
            {
                case KitBagePageDefine.GEM_KITBAG:
                    return stringTable.GetString(LocalStringIndex.AWARD_FAILD_GEM_KITBAG_FULL);
                case KitBagePageDefine.YUANLING_KITBAG:
                    return stringTable.GetString(LocalStringIndex.AWARD_FAILD_SPIRIT_KITBAG_FULL);
                case KitBagePageDefine.HUAMO_PART_KITBAG:
                    return stringTable.GetString(LocalStringIndex.AWARD_FAILD_HUAMO_PART_KITBAG_FULL);
                case KitBagePageDefine.MOHUN_KITBAG:
                    return stringTable.GetString(LocalStringIndex.MG_CHALLENGE_BAGFULL_NOT);
                default:
                    return stringTable.GetString(LocalStringIndex.AWARD_FAILD_KITBAG_FULL);
            }
        }
        #endregion

        #region 模型
        /// <summary>
        /// 在界面节点下生成自己角色的模型
        /// </summary>
        public void CreatSelfPlayerModel(float fScale, Transform kParent, Action<GameObject> dLoadFinished)
        {
            // The clone arrives through a callback, possibly after this method returns. It is
            // parented, centered and scaled evenly, and it and all its children are moved onto the
            // parent's layer.
            GameClient.Instance.SelfPlayer.CloneGameObject(delegate(GameObject kGameObject)
            {
                // If the clone or the parent is missing, no setup is done, but dLoadFinished still
                // runs, possibly with null.
                if (kGameObject != null && kParent != null)
                {
                    kGameObject.transform.parent = kParent;
                    kGameObject.transform.localPosition = Vector3.zero;
                    kGameObject.transform.localScale = new Vector3(fScale, fScale, fScale);
                    TransformHelper.ChangeLayersRecursively(kGameObject.transform, kParent.gameObject.layer);
                }
                if (dLoadFinished != null)
                {
                    dLoadFinished(kGameObject);
                }
            });
        }
        #endregion
    }
}
