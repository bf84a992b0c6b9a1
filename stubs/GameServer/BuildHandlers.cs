// The game server's plain stand-in: building equipment from a drawing (UIBuildEquipment uses the drawing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// Using a drawing builds its equipment (BuildEquipmentConsume.zwres): the drawing, the needed equipment and the
    /// materials are spent, the built equipment takes the needed one's page, and its strengthen level follows the
    /// client's rule (UIBuildEquipment.ShowBuildEquipInfo: five levels fewer, at least 1; 0 stays 0), with the values that
    /// level gives as strengthening computes them.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string BUILD_TABLE = "DataTable/GameLogic/Global/BuildEquipmentConsume.zwres";
        private const uint ITEM_DRAWING = 2;                // ItemSort.ITEM_DRAWING
        private const uint BUILD_FAILED = 1;

        // the drawing kit of the setting role_drawings: item id, count, page
        private static readonly uint[,] DRAWING_ITEMS =
        {
            { 120100101, 1, PAGE_BAG },                     // the drawing of a 玄铁剑 (the worn sword, 2 玄铁, 3 兽骨)
            { 120200101, 2, PAGE_BAG },                     // 玄铁
            { 120200102, 3, PAGE_BAG },                     // 兽骨
        };

        private void GiveDrawings(Role kRole)
        {
            for (int i = 0; i < DRAWING_ITEMS.GetLength(0); i++)
            {
                NewItem(kRole, DRAWING_ITEMS[i, 0], DRAWING_ITEMS[i, 1], DRAWING_ITEMS[i, 2]);
            }
        }

        private void BuildFromDrawing(Session s, BagItem kDrawing)
        {
            Role kRole = s.m_kRole;
            S2C_BuildEquipment_Respond kRespond = new S2C_BuildEquipment_Respond();
            XmlElement kPaper = FindPaper(kDrawing.m_uItemId);
            if (kPaper == null || kRole.m_uLevel < ItemValue(kDrawing.m_uItemId, "level"))
            {
                kRespond.uRetCode = BUILD_FAILED;
                s.Send(kRespond);
                return;
            }
            // each need: the items it takes (the needed equipment first, as the client shows it)
            List<KeyValuePair<BagItem, uint>> aNeeds = new List<KeyValuePair<BagItem, uint>>();
            uint uBuiltId = 0;
            foreach (XmlNode kNode in ElementsOf(kPaper))
            {
                XmlElement kChild = (XmlElement)kNode;
                if (kChild.Name == "BuildEquipmentID")
                {
                    uBuiltId = uint.Parse(kChild.InnerText, CultureInfo.InvariantCulture);
                    continue;
                }
                uint uId = uint.Parse(kChild.GetAttribute("ItemID"), CultureInfo.InvariantCulture);
                uint uCount = uint.Parse(kChild.GetAttribute("Count"), CultureInfo.InvariantCulture);
                BagItem kHave = kRole.m_aBag.Find(kItem => kItem.m_uItemId == uId && kItem.m_uCount >= uCount);
                if (kHave == null)
                {
                    kRespond.uRetCode = BUILD_FAILED;
                    s.Send(kRespond);
                    return;
                }
                aNeeds.Add(new KeyValuePair<BagItem, uint>(kHave, uCount));
            }
            uint uPage = PAGE_BAG;
            int nStrength = 0;
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(kRole, kDrawing));
            for (int i = 0; i < aNeeds.Count; i++)
            {
                BagItem kItem = aNeeds[i].Key;
                if (ItemValue(kItem.m_uItemId, "itemtype") == 1)
                {
                    uPage = kItem.m_uPage;
                    nStrength = ItemInt(kItem, "itemstrenlv");
                }
                KeyValuePair<byte, BagItem> kChange = new KeyValuePair<byte, BagItem>();
                for (uint n = 0; n < aNeeds[i].Value; n++)
                {
                    kChange = TakeOne(kRole, kItem);
                }
                aItems.Add(kChange);
            }
            BagItem kBuilt = NewItem(kRole, uBuiltId, 1, uPage);
            if (nStrength > 0)
            {
                SetStrengthenLevel(kBuilt, nStrength > 5 ? nStrength - 5 : 1);
            }
            aItems.Add(new KeyValuePair<byte, BagItem>(PlayerValue.ITEM_ADD, kBuilt));
            SendSync(s, new List<KeyValuePair<string, object>>(), aItems);
            kRespond.uRetCode = 0;
            kRespond.uItemGuid = kBuilt.m_uGuid;
            s.Send(kRespond);
        }

        private XmlElement FindPaper(uint uDrawingId)
        {
            XmlDocument kTable = LoadData(BUILD_TABLE);
            if (kTable == null)
            {
                return null;
            }
            foreach (XmlNode kNode in ElementsOf(kTable.DocumentElement))
            {
                if (((XmlElement)kNode).GetAttribute("PaperItemID") == uDrawingId.ToString(CultureInfo.InvariantCulture))
                {
                    return (XmlElement)kNode;
                }
            }
            return null;
        }
    }
}
