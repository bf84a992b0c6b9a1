/*
 * Item reward for a task, filled from the itemID, itemCount and occID attributes; any other key is
 * ignored. CreateObject returns a blank instance with the same award type, so parsed values are
 * not carried over.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ZWTaskAwardItem : TaskAward
    {
        public ZWTaskAwardItem(uint awardType)
        {
            m_awardType = awardType;
        }

        private uint m_awardItemId;
        public uint AwardItemId
        {
            get { return m_awardItemId; }
        }

        private uint m_awardItemCount;
        public uint AwardItemCount
        {
            get { return m_awardItemCount; }
        }


        /// <summary>
        /// Stays uint.MaxValue when the occID attribute is absent.
        /// </summary>
        private uint m_occID = uint.MaxValue;
        public uint OccID
        {
            get { return m_occID; }
        }


        public override void  SetAttribute(string attributeName, string attributeValue)
        {

            // Each call sets at most one field; uint.Parse throws on non-numeric text.
            if (attributeName == "itemID")
            {
                m_awardItemId = uint.Parse(attributeValue);
            }
            else if (attributeName == "itemCount")
            {
                m_awardItemCount = uint.Parse(attributeValue);
            }
            else if (attributeName == "occID")
            {
                m_occID = uint.Parse(attributeValue);
            }


        }

        public override TaskAward CreateObject()
        {
            return new ZWTaskAwardItem(m_awardType);
        }
    }
}
