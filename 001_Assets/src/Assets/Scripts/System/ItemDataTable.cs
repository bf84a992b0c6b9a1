/*
 * Reads the item XML table and registers one item template per item element with the ItemFactory
 * singleton. Each item is built from its itemID attribute: through the factory's Creator when one
 * is set, and as a plain Item otherwise. The item then receives every property child as a parsed
 * dynamic attribute. The nested ItemDataDefine class holds element and attribute name strings, and
 * Init reads the root, item, itemID and property names from it.
 */
using System.Xml;
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 道具表
    /// </summary>
    public class ItemDataTable : DataTableBase
    {
        /// <summary>
        /// 道具数据配置节点定义
        /// </summary>
        public sealed class ItemDataDefine
        {
            /// <summary>
            /// 根节点
            /// </summary>
            public const string ROOT_ELEMENT = "items";
            /// <summary>
            /// 每条记录的根节点
            /// </summary>
            public const string ELEMENT = "item";            

            /// <summary>
            /// 属性节点
            /// </summary>
			public const string ITEM_ID = "itemID";
			/// <summary>
			/// Name of the child elements under each item that Init turns into attributes.
			/// </summary>
			public const string ITEM_PROPERTY = "property";

			public const string ID              = "id";
            public const string NAME            = "name";
            public const string SORT            = "sort";
            public const string PAGEID          = "pageID";
            public const string MAXCOUNT        = "maxCount";
            public const string ICON            = "icon";
            public const string GEARID          = "gearId";
            public const string PHYSICALATTACK  = "physicalAttack";
            public const string PHYSICALDEFEND  = "physicalDefend";
            public const string MAGICATTACK     = "magicAttack";
            public const string MAGICDEFEND     = "magicDefend";
            public const string PEERLESSATTACK  = "peerlessAttack";
            public const string PEERLESSDEFEND  = "peerlessDefend";
            public const string ADDHP           = "addhp";
            public const string ITEMCOLOR       = "itemColor";
            public const string PROFESSION      = "profession";
            public const string ITEMUSELEVEL    = "itemUseLevel";
            public const string ITEMLEVEL       = "itemLevel";
            public const string SUBSORT         = "subSort";
            public const string ITEMPRICE       = "itemPrice";
        }

        public override void Init(string content)
        {
            base.Init(content);
            
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(content);
            XmlElement root = doc.DocumentElement;
            // A root other than items throws before any template is registered.
            if (root.Name != ItemDataDefine.ROOT_ELEMENT)
            {
                throw new Exception("物品配置表根元素配置错误");
            }

            XmlNodeList nodelist = root.ChildNodes;

            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement ele = nodelist[i] as XmlElement;
                if (ele == null || ele.NodeType != XmlNodeType.Element)
                    continue;
                if (ele.Name != ItemDataDefine.ELEMENT)
                    continue;
                //每条物品的id和属性集合
                XmlAttribute xa = ele.Attributes[ItemDataDefine.ITEM_ID];
                // An item element without itemID stops the load with an exception. Items
                // registered before it are not removed here.
                if (xa == null)
                {
                    throw new Exception("物品id配置为空");
                }

                // uint.Parse throws on an id that is not numeric or is negative.
                uint itemId = uint.Parse(xa.Value);
                Item item = null;
                //判断物品类型，来构造特定的物品类型
                if (Singleton<ItemFactory>.Instance.Creator != null)
                {
                    // When Creator is set, it decides what object to build for the id. The result
                    // is used directly, so the Creator is expected to return an item for every id.
                    item = Singleton<ItemFactory>.Instance.Creator.CreateItem(itemId);
                }
                else
                {
                    item = new Item(itemId);
                }
                
                //属性列表
                XmlNodeList chiledNodeList = ele.ChildNodes;
                for (int j = 0; j < chiledNodeList.Count; j++)
                {
                    // Only children named property are parsed, and their attributes are added in
                    // document order; comments and other elements are passed over.
                    if (chiledNodeList[j].Name == ItemDataDefine.ITEM_PROPERTY)
                    {
                        //每个子属性项
                        item.AddAttribute(DynamicAttributeHelper.ParseDynamicAttribtue(chiledNodeList[j]));
                    }
                }

                //将物品类型添加进工厂
                Singleton<ItemFactory>.Instance.AddItemTemplet(item);
            }

        }
    }

}
