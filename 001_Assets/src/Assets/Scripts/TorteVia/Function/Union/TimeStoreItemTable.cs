/*
 * Reads every Item element under the root into TimeStoreItem objects and exposes the list through
 * TimeStoreItemList. The id, num, moneyType and price attributes are parsed as uint, and the name
 * is kept as text.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 限时商店的商品表：&lt;Item id="" name="" num="" moneyType="" price="" /&gt;
    /// </summary>
    public class TimeStoreItemTable : DataTableBase
    {
        /// <summary>
        /// Init appends to this list without clearing it, so loading twice duplicates entries. The
        /// property returns this same list, so changes made by a caller affect the table.
        /// </summary>
        private List<TimeStoreItem> m_kItemList = new List<TimeStoreItem>();

        public List<TimeStoreItem> TimeStoreItemList
        {
            get { return m_kItemList; }
        }

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlElement element = root.ChildNodes[i] as XmlElement;
                if (element == null || element.Name != "Item")
                {
                    continue;
                }
                TimeStoreItem item = new TimeStoreItem();
                // A missing or non-numeric attribute makes uint.Parse throw, and the items added
                // before it stay in the list.
                item.ItemID = uint.Parse(element.GetAttribute("id"));
                item.ItemName = element.GetAttribute("name");
                item.ItemNum = uint.Parse(element.GetAttribute("num"));
                item.MoneyType = uint.Parse(element.GetAttribute("moneyType"));
                item.ItemPrice = uint.Parse(element.GetAttribute("price"));
                m_kItemList.Add(item);
            }
        }
    }
}
