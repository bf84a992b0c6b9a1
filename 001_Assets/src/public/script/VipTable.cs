/*
 * Parses the VIP XML into VipDef records keyed by level, each holding its required experience,
 * privilege numbers and gift list. Each getter looks up one level and reads a single field. A
 * level missing from the table yields a fresh default record rather than null, so the getters
 * return zero limits, a discount of 1 and an empty gift list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 一级VIP：升到该级需要的VIP经验、特权和礼包
    /// </summary>
    public class VipDef
    {
        /// <summary>
        /// Used as the map key, so a later Vip element with the same level replaces an earlier one.
        /// </summary>
        public uint Level;
        public uint Exp;
        public VipPrivilege Privilege;
        /// <summary>
        /// Starts empty, so a level without Gift children still returns a usable list.
        /// </summary>
        public List<VipGift> Gifts = new List<VipGift>();
    }

    /// <summary>
    /// VIP表（VIPconfig）：
    /// &lt;Vip level="" exp="" buyHp="" buyITree="" buyIHuaMo="" dungeonExp="" discount=""&gt;&lt;Gift id="" count="" occupation="" /&gt;&lt;/Vip&gt;
    /// </summary>
    public class VipTable : DataTableBase
    {
        private Dictionary<uint, VipDef> m_kVipDefMap = new Dictionary<uint, VipDef>();

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities named in the
            // content.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlElement element = root.ChildNodes[i] as XmlElement;
                // Comments and text nodes cast to null and are skipped, as are elements with any
                // name other than Vip.
                if (element == null || element.Name != "Vip")
                {
                    continue;
                }
                VipDef def = new VipDef();
                // A missing or non-numeric attribute makes Parse throw, which aborts the rest of
                // Init.
                def.Level = uint.Parse(element.GetAttribute("level"));
                def.Exp = uint.Parse(element.GetAttribute("exp"));
                def.Privilege.buyHp = uint.Parse(element.GetAttribute("buyHp"));
                def.Privilege.buyITree = uint.Parse(element.GetAttribute("buyITree"));
                def.Privilege.buyIHuaMo = uint.Parse(element.GetAttribute("buyIHuaMo"));
                // InvariantCulture makes a value such as "0.5" parse the same way on devices whose
                // locale uses a comma for decimals.
                def.Privilege.dungeonExp = float.Parse(element.GetAttribute("dungeonExp"), CultureInfo.InvariantCulture);
                def.Privilege.discount = float.Parse(element.GetAttribute("discount"), CultureInfo.InvariantCulture);
                for (int j = 0; j < element.ChildNodes.Count; j++)
                {
                    XmlElement giftElement = element.ChildNodes[j] as XmlElement;
                    if (giftElement == null || giftElement.Name != "Gift")
                    {
                        continue;
                    }
                    VipGift gift = new VipGift();
                    gift.id = uint.Parse(giftElement.GetAttribute("id"));
                    gift.count = uint.Parse(giftElement.GetAttribute("count"));
                    // The occupation attribute is optional; when it is absent, the field keeps its
                    // default.
                    if (giftElement.HasAttribute("occupation"))
                    {
                        gift.occupation = uint.Parse(giftElement.GetAttribute("occupation"));
                    }
                    def.Gifts.Add(gift);
                }
                m_kVipDefMap[def.Level] = def;
            }
        }

        /// <summary>
        /// A miss creates a new record on every call without storing it, so changes made to that
        /// record are not kept.
        /// </summary>
        public VipDef GetVipDef(uint uLevel)
        {
            VipDef def = null;
            if (!m_kVipDefMap.TryGetValue(uLevel, out def))
            {
                def = new VipDef();
                def.Level = uLevel;
                def.Privilege.discount = 1f;
            }
            return def;
        }

        public List<VipGift> GetVipGift(uint uLevel)
        {
            return GetVipDef(uLevel).Gifts;
        }

        /// <summary>
        /// 每天可购买体力的次数
        /// </summary>
        public uint GetBuyHpLimit(uint uLevel)
        {
            return GetVipDef(uLevel).Privilege.buyHp;
        }

        /// <summary>
        /// 每天可重置修行塔的次数
        /// </summary>
        public uint GetBuyITreeLimit(uint uLevel)
        {
            return GetVipDef(uLevel).Privilege.buyITree;
        }

        /// <summary>
        /// 每天可重置幻魔殿的次数
        /// </summary>
        public uint GetBuyIHuaMoLimit(uint uLevel)
        {
            return GetVipDef(uLevel).Privilege.buyIHuaMo;
        }

        /// <summary>
        /// 副本经验加成比例
        /// </summary>
        public float GetDungeonExp(uint uLevel)
        {
            return GetVipDef(uLevel).Privilege.dungeonExp;
        }

        /// <summary>
        /// 商店折扣（1 为不打折）
        /// </summary>
        public float GetDiscount(uint uLevel)
        {
            return GetVipDef(uLevel).Privilege.discount;
        }
    }
}
