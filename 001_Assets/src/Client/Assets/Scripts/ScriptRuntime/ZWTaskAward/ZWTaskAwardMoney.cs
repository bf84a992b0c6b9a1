/*
 * Money reward for a task: SetAttribute parses the money attribute into the amount and skips other
 * keys. CreateObject makes a new instance of the same award type with the amount left at zero.
 */
using UnityEngine;


namespace AssemblyCSharp
{
    public class ZWTaskAwardMoney : TaskAward
    {

        public ZWTaskAwardMoney(uint awardType)
        {
            m_awardType = awardType;
        }

        private uint m_awardMoney;
        public uint AwardMoney
        {
            get { return m_awardMoney; }
        }


        public override void SetAttribute(string attributeName, string attributeValue)
        {

            if (attributeName == "money")
            {
                m_awardMoney = uint.Parse(attributeValue);
            }

        }


        public override TaskAward CreateObject()
        {
            return new ZWTaskAwardMoney(m_awardType);
        }
    }
}
