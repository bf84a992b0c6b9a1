/*
 * Tracks a condition that is met when enough equipment items across kitbag pages 5 and 7 pass an
 * optional "itemtargettype" filter and an optional minimum "level". Each HaveStrengthEquip event
 * recounts both pages from zero for the local player, read from GameClient. The method returns
 * true only when the combined count reaches the "HaveEquipCount" target, and at that point the
 * current value is set to the target. DeSerialize restores the current count, Clone copies all
 * four fields onto a factory-made instance, and a completed condition ignores further events.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskHaveStrengthEquip : CompleteTaskCondition
    {
        uint m_uMaxCount;
        uint m_uCurCount;
        /// <summary>
        /// UInt32.MaxValue in either field disables that filter; SetAttribute replaces it when
        /// "StrengthLevel" or "EquipTarget" is configured.
        /// </summary>
        UInt32 m_uStrengthLevel = UInt32.MaxValue;
        UInt32 m_uEquipTarget =  UInt32.MaxValue;

        public ZWCompleteTaskHaveStrengthEquip(uint completeTaskType)
        {
            this.m_taskCompleteConditionType = completeTaskType;
        }

        public UInt32 EquipTarget
        {
            get { return m_uEquipTarget; }
        }
        
        public uint CurCount
        {
            get { return m_uCurCount; }
            set { m_uCurCount = value; }
        }

        public uint MaxCount
        {
            get { return m_uMaxCount; }
        }


        public override bool IsConditionComplete(ref int errorCode)
        {
            return m_uCurCount >= m_uMaxCount;
        }


        public override void SetAttribute(string attributeName, string attributeValue)
        {
            base.SetAttribute(attributeName, attributeValue);

            if ("HaveEquipCount" == attributeName)
            {
                m_uMaxCount = UInt32.Parse(attributeValue);
            }
            if ("StrengthLevel" == attributeName)
            {
                m_uStrengthLevel = UInt32.Parse(attributeValue);
            }
            if ("EquipTarget" == attributeName)
            {
                m_uEquipTarget = UInt32.Parse(attributeValue);
            }
        }

        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            this.m_uCurCount = memoryArchive.GetUInt();
        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskHaveStrengthEquip(this.m_taskCompleteConditionType);
        }


        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskHaveStrengthEquip compleTaskCondition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(this.m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskHaveStrengthEquip;

            compleTaskCondition.CompleteConditionBrief = CompleteConditionBrief;
            // ZWCompleteTaskHaveStrengthEquip特殊属性
            compleTaskCondition.m_uCurCount = this.m_uCurCount;
            compleTaskCondition.m_uMaxCount = this.m_uMaxCount;
            compleTaskCondition.m_uStrengthLevel = this.m_uStrengthLevel;
            compleTaskCondition.m_uEquipTarget = this.m_uEquipTarget;

            return compleTaskCondition;
        }


        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            int errorCode = 0;
            if (IsConditionComplete(ref errorCode))
            {
                return false;
            }

            if (logicEvent.Type == LogicEventType.HaveStrengthEquip)
            {
                KitBag kitBag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
                KitBagPage bagEquipPage = kitBag.GetPage(5);
                KitBagPage heroBodyPage = kitBag.GetPage(7);
                

                // Args[0] is unboxed as UInt64, so the event must carry exactly that type.
                UInt64 uItemID = (UInt64)logicEvent.Args[0];
                // A single counter spans both pages, so matching items from page 5 and page 7 add
                // together.
                UInt32 curCount = 0;
                bool isComplete = false;
                Item itEquip = kitBag.GetItem(uItemID);
                UInt32 itemTargetType = itEquip.GetAttribute("itemtargettype").AttributeValue.AsUInt();
                
              
                List<Item> bagEquipList = bagEquipPage.GetPageItems();
                for (int i = 0; i < bagEquipList.Count; i++)
                {
                    if (m_uEquipTarget != UInt32.MaxValue)
                    {
                        if (m_uEquipTarget != bagEquipList[i].GetAttribute("itemtargettype").AttributeValue.AsUInt())
                        {
                            continue;
                        }
                    }
                    UInt32 level = 0;
                    if (m_uStrengthLevel != UInt32.MaxValue)
                    {
                        level = bagEquipList[i].GetAttribute("level").AttributeValue.AsUInt();
                        if (level < m_uStrengthLevel)
                        {
                            continue;
                        }
                    }
                    
                    // For every item that gets past the filters above, this test holds, so each
                    // such item is counted.
                    if (m_uStrengthLevel == UInt32.MaxValue || level >= m_uStrengthLevel)
                    {
                        curCount++;
                    }
                    // The loop does not stop at the target: isComplete stays true and later items
                    // only raise the local count. Example: with a target of 3, two matching items
                    // on page 5 and one on page 7 reach 3 during the page 7 scan, and the method
                    // returns true.
                    if (curCount >= MaxCount)
                    {
                        m_uCurCount = m_uMaxCount;
                        isComplete = true;
                    }

                }
                // Page 7 is scanned with the same filters as page 5, continuing the same count.
                List<Item> heroBodyList = heroBodyPage.GetPageItems();
                for (int i = 0; i < heroBodyList.Count; i++)
                {
                    if (m_uEquipTarget != UInt32.MaxValue)
                    {
                        if (m_uEquipTarget != heroBodyList[i].GetAttribute("itemtargettype").AttributeValue.AsUInt())
                        {
                            continue;
                        }
                    }
                    UInt32 level = 0;
                    if (m_uStrengthLevel != UInt32.MaxValue)
                    {
                        level = heroBodyList[i].GetAttribute("level").AttributeValue.AsUInt();
                        if (level < m_uStrengthLevel)
                        {
                            continue;
                        }
                    }
                    if (m_uStrengthLevel == UInt32.MaxValue || level >= m_uStrengthLevel)
                    {
                        curCount++;
                    }
                    if (curCount >= MaxCount)
                    {
                        m_uCurCount = m_uMaxCount;
                        isComplete = true;
                    }
                }
               
                // Returns false when the combined count falls short, leaving the current value as
                // it was before the event.
                return isComplete;
            }
            return false;
        }


        public override UInt32 GetCompleteConditionCurrentValue()
        {
            return CurCount;
        }

        
        public override UInt32 GetCompleteConditionTargetValue()
        {
            return MaxCount;
        }
    }

}
