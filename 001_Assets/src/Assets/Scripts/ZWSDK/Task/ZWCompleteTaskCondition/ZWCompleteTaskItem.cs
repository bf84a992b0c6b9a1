/*
 * Tracks a condition that is met when the player owns at least "itemCount" of the item with id
 * "itemID". On an ItemChganged event whose item has that id, the current count is replaced by the
 * kitbag's total for the id, so it can go down as well as up. DeSerialize reads two uints and
 * keeps the second as the current count. Clone copies the id, target and current values through
 * the public properties onto a factory-made instance.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskItem : CompleteTaskCondition
    {
        uint m_itemId;
        uint m_itemCount;
        uint m_currentCount;

        public ZWCompleteTaskItem(uint completeTaskType)
        {
            this.m_taskCompleteConditionType = completeTaskType;
        }

        public uint ItemId
        {
            get{return m_itemId;}
            set { m_itemId = value; }
        }

        public uint ItemCount
        {
            get{return m_itemCount;}
            set { m_itemCount = value; }
        }

        public uint CurrentCount
        {
            get { return m_currentCount; }
            set { m_currentCount = value; }
        }
        
        public override bool IsConditionComplete(ref int errorCode)
        {
            return m_currentCount >= m_itemCount;
        }
        
        public override void SetAttribute(string attributeName, string attributeValue)
        {
            if (attributeName == "itemID")
            {
                m_itemId = uint.Parse(attributeValue);
            } 
            else if (attributeName == "itemCount")
            {
                m_itemCount = uint.Parse(attributeValue);
            }
            else
            {
                base.SetAttribute(attributeName, attributeValue);
            }
        }

        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            // The archive is read in order, an id and then the count. The id read here is not
            // stored; the id to match comes only from SetAttribute.
            uint itemId = memoryArchive.GetUInt();
            this.m_currentCount = memoryArchive.GetUInt();
        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskItem(this.m_taskCompleteConditionType);
        }


        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskItem compleTaskCondition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(this.m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskItem;
            compleTaskCondition.CompleteConditionBrief = CompleteConditionBrief;
            // ZWCompleteTaskItem特殊属性
            compleTaskCondition.ItemId = this.ItemId;
            compleTaskCondition.ItemCount = this.ItemCount;
            compleTaskCondition.CurrentCount = this.CurrentCount;

            return compleTaskCondition;
        }


        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            if (logicEvent.Type == LogicEventType.ItemChganged)
            {
                Item item = logicEvent.Args[0] as Item;
                // Every change kind triggers a recount. Args[0] must be an Item, and Args[2] must
                // be the PlayerData whose kitbag is totalled.
                if (item.ID == ItemId)
                {
                    PlayerData selfPlayer = logicEvent.Args[2] as PlayerData;
                    // The stored value is replaced, not incremented. Example: with a target of 10,
                    // a total of 11 completes the condition, and a later total of 6 makes
                    // IsConditionComplete false again.
                    CurrentCount = selfPlayer.KitBagSys.GetItemTotalCount(ItemId);
                    // Returns true for every change to this item, whether the total rose, fell or
                    // passed the target.
                    return true;
                }
            }
            return false;
        }


        public override UInt32 GetCompleteConditionCurrentValue()
        {
            return CurrentCount;
        }

        
        public override UInt32 GetCompleteConditionTargetValue()
        {
            return ItemCount;
        }
    }

}
