/*
 * Tracks a condition that is met when the page holding a changed item contains enough items of a
 * configured type whose "mgquality" is at least a configured value. It acts only on ItemChganged
 * events of the add-new or info-changed kinds. It recounts that page from zero and sets the
 * current value to the target once the "HaveItemCount" count is reached. The quality threshold
 * comes from the "ItemColor" key. DeSerialize restores the current count, Clone copies all four
 * fields onto a factory-made instance, and a completed condition ignores further events.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ZWCompleteTaskHaveQualityMagicGhost : CompleteTaskCondition
    {
        uint m_uMaxCount;
        uint m_uCurCount;
        uint m_uItemType;
        /// <summary>
        /// With the default of 0, every item of the configured type passes the quality check.
        /// </summary>
        uint m_uItemColor;


        public ZWCompleteTaskHaveQualityMagicGhost(uint completeTaskType)
        {
            this.m_taskCompleteConditionType = completeTaskType;
        }

        public uint ItemType
        {
            get { return m_uItemType; }
        }

        /// <summary>
        /// Exposes m_uItemColor, the quality threshold set from "ItemColor".
        /// </summary>
        public uint ItemLevel
        {
            get { return m_uItemColor; }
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

            if ("ItemType" == attributeName)
            {
                m_uItemType = UInt32.Parse(attributeValue);
            }
            if ("HaveItemCount" == attributeName)
            {
                m_uMaxCount = UInt32.Parse(attributeValue);
            }
            if ("ItemColor" == attributeName)
            {
                m_uItemColor = UInt32.Parse(attributeValue);
            }
        }

        public override void DeSerialize(MemoryArchive memoryArchive)
        {
            this.m_uCurCount = memoryArchive.GetUInt();
        }


        public override CompleteTaskCondition CreateObject()
        {
            return new ZWCompleteTaskHaveQualityMagicGhost(this.m_taskCompleteConditionType);
        }


        public override CompleteTaskCondition Clone()
        {
            ZWCompleteTaskHaveQualityMagicGhost compleTaskCondition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(this.m_taskCompleteConditionType).CreateObject() as ZWCompleteTaskHaveQualityMagicGhost;

            compleTaskCondition.CompleteConditionBrief = CompleteConditionBrief;
            // ZWCompleteTaskHaveQualityMagicGhost特殊属性
            compleTaskCondition.m_uCurCount = this.m_uCurCount;
            compleTaskCondition.m_uMaxCount = this.m_uMaxCount;
            compleTaskCondition.m_uItemColor = this.m_uItemColor;
            compleTaskCondition.m_uItemType = this.m_uItemType;

            return compleTaskCondition;
        }


        public override bool OnLogicEvent(LogicEvent logicEvent)
        {
            int errorCode = 0;
            if (IsConditionComplete(ref errorCode))
            {
                return false;
            }

            if (logicEvent.Type == LogicEventType.ItemChganged)
            {
                // 装备道具变化才检测
                if ((Int32)logicEvent.Args[1] == (Int32)ItemChangedType.ItemChangedType_AddNewItem || (Int32)logicEvent.Args[1] == (Int32)ItemChangedType.ItemChangedType_ItemInfoChg)
                {
                    Item item = logicEvent.Args[0] as Item;
                    PlayerData selfPlayer = logicEvent.Args[2] as PlayerData;

                    // Args[0] is the changed Item, whose "itempgid" selects the page; Args[2] is
                    // the PlayerData whose kitbag holds that page.
                    UInt32 uItemPg = item.GetAttribute("itempgid").AttributeValue.AsUInt();

                    

                    UInt32 curCount = 0;
                    KitBagPage addPage = selfPlayer.KitBagSys.GetPage(uItemPg);
                    List<Item> itemList = addPage.GetPageItems();
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        UInt32 itemType = itemList[i].GetAttribute("itemtype").AttributeValue.AsUInt();

                        UInt32 level = 0;
                        // An item without an "mgquality" attribute keeps a quality of 0, so it is
                        // counted only when the threshold is 0.
                        if (itemList[i].GetAttribute("mgquality") != null)
                        {
                            level = itemList[i].GetAttribute("mgquality").AttributeValue.AsUInt();
                        }
                        
                        // The type filter always applies: when m_uItemType is 0, only items whose
                        // "itemtype" is 0 are counted.
                        if (itemType == m_uItemType)
                        {
                            if (level >= m_uItemColor)
                            {
                                curCount++;
                            }
                            // Example: with a threshold of 3 and a target of 2, items of the type
                            // with qualities 2, 4 and 3 reach a count of 2 on the third item, and
                            // the method returns true.
                            if (curCount >= m_uMaxCount)
                            {
                                m_uCurCount = m_uMaxCount;
                                return true;
                            }

                        }
                        
                        
                    }
                    
                    
                }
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
