/*
 * Parses the shop XML into items grouped by type and indexed by item ID. Each Item element gives a
 * type, and every ItemInfo under it becomes a ShopItem. That ShopItem goes into its type's list
 * and into one of two ID maps: the on-sale map when the type is 5, the normal map otherwise. The
 * getters index these maps directly and throw when a key is absent, so callers of GetNomalItem can
 * check IsExistNomalItem first.
 */
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    class ShopItemsTable : DataTableBase
    {
        public struct ShopItem
        {
            public uint ItemType;
            public uint ItemID;
            public float OriginalPrice;
            public float PresentPrice;
            public uint MoneyType;
            public uint VipLevelLimit;
            public uint RoleLevelLimit;
            public uint PlayerTypeLimit;

            /// <summary>
            /// Filled only for type 5 items. It stays 0 for every other type.
            /// </summary>
            public uint ItemProportion;
        }

        /// <summary>
        /// Lists per type, in file order. A type with no Item element has no entry.
        /// </summary>
        private Dictionary<uint, List<ShopItem>> m_ShopItemDict = new Dictionary<uint, List<ShopItem>>();
        private Dictionary<uint, ShopItem> m_NomalShopItem = new Dictionary<uint, ShopItem>();
        private Dictionary<uint, ShopItem> m_OnSaleShopItem = new Dictionary<uint, ShopItem>();
        public ShopItemsTable()
        {

        }
        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            XmlNodeList rootNodeList = xmlRoot.ChildNodes;
            if (xmlRoot.Name != "ShopItemsTable")
            {
                throw new System.Exception("根元素配置错误");
            }
            for (int i = 0; i < rootNodeList.Count; i++)
            {
                XmlElement xmlItem = rootNodeList[i] as XmlElement;
                if (xmlItem == null || xmlItem.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xmlItem.Name == "Item")
                {
                    uint itemtype = System.Convert.ToUInt32(xmlItem.GetAttribute("type"));
                    // Add throws if two Item elements share a type, so each type must appear only
                    // once.
                    m_ShopItemDict.Add(itemtype, new List<ShopItem>());

                    XmlNodeList itemNodeList = xmlItem.ChildNodes;
                    // Children are matched by name and then cast. Every attribute is required: a
                    // missing or non-numeric one makes the conversion throw and stops Init.
                    for (int j = 0; j < itemNodeList.Count; j++)
                    {
                        if (itemNodeList[j].Name == "ItemInfo")
                        {
                            ShopItem shopItem = new ShopItem();
                            XmlElement item = (XmlElement)itemNodeList[j];
                            shopItem.ItemType = itemtype;
                            shopItem.ItemID = System.Convert.ToUInt32(item.GetAttribute("itemID"));
                            shopItem.OriginalPrice = float.Parse(item.GetAttribute("originalprice"), System.Globalization.CultureInfo.InvariantCulture);
                            shopItem.PresentPrice = float.Parse(item.GetAttribute("presentprice"), System.Globalization.CultureInfo.InvariantCulture);
                            shopItem.MoneyType = System.Convert.ToUInt32(item.GetAttribute("moneytype"));
                            shopItem.VipLevelLimit = System.Convert.ToUInt32(item.GetAttribute("viplevellimit"));
                            shopItem.RoleLevelLimit = System.Convert.ToUInt32(item.GetAttribute("rolelevellimit"));
                            shopItem.PlayerTypeLimit = System.Convert.ToUInt32(item.GetAttribute("playertypelimit"));
                                                        
                            // Item IDs must be unique within their map, so a repeat in either map
                            // makes Add throw. The same ID may still appear once in each map.
                            if (itemtype == 5u)
                            {
                                shopItem.ItemProportion = System.Convert.ToUInt32(item.GetAttribute("itemproportion"));
                                m_OnSaleShopItem.Add(shopItem.ItemID, shopItem);
                            }
                            else
                            {
                                m_NomalShopItem.Add(shopItem.ItemID, shopItem);
                            }
                          
                            m_ShopItemDict[itemtype].Add(shopItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type the file never listed. Otherwise it returns the
        /// stored list itself, not a copy.
        /// </summary>
        public List<ShopItem> GetItemList(uint itemtype)
        {
            var ItemList = m_ShopItemDict[itemtype];
            return ItemList;
        }

        public ShopItem GetNomalItem(uint itemID)
        {
            var item = m_NomalShopItem[itemID];
            return item;
        }

        public ShopItem GetOnSaleItem(uint itemID)
        {
            var item = m_OnSaleShopItem[itemID];
            return item;
        }

        public bool IsExistNomalItem(uint itemID)
        {
            return m_NomalShopItem.ContainsKey(itemID);
        }

    }
}
