/*
 * Experience reward for a task: SetAttribute reads the amount from the exp attribute and ignores
 * other keys. CreateObject returns a blank instance of the same award type without copying that
 * amount.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ZWTaskAwardExp : TaskAward
    {
        public ZWTaskAwardExp(uint awardType)
        {
            m_awardType = awardType;
        }

        private uint m_awardExp;
        public uint AwardExp
        {
            get { return m_awardExp; }
        }



        public override void  SetAttribute(string attributeName, string attributeValue)
        {

            if (attributeName == "exp")
            {
                m_awardExp = uint.Parse(attributeValue);
            }

        }

        public override TaskAward CreateObject()
        {
            return new ZWTaskAwardExp(m_awardType);
        }
    }
}
