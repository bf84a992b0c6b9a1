/*
 * Shows a speech bubble and plays a voice for monsters in attack or chase, limited by one cooldown
 * shared by every monster. Initialize subscribes OnBubbleTiming to both AI states' events and
 * reads the cooldown bounds from the bubble table. Each event then fires the bubble only once the
 * cooldown has passed, restarting it with a new random length. Text and voice are looked up by the
 * monster's schooltype attribute and sent to the UIMonsterBubble screen and the sound manager.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class MonsterBubbleMng
    {
        /// <summary>
        /// Created at once and shared; Initialize must still be called once, and calling it again
        /// would add the handler twice.
        /// </summary>
        public static MonsterBubbleMng Instance = new MonsterBubbleMng();

        float m_fBeforeTime = 0f;
        /// <summary>
        /// These defaults apply only until Initialize overwrites them from the table.
        /// </summary>
        float m_fDurationTime = 35f;
        float m_fMaxDuration = 50f;
        float m_fMinDuration = 20f;

        public void Initialize()
        {
            AIAttackState.MonsterBubble += OnBubbleTiming;
            AIChaseState.MonsterBubble += OnBubbleTiming;

            MonsterBubbleTable stBubbleTable = Singleton<DataTableMgr>.Instance.GetDataTable<MonsterBubbleTable>(DataTableName.MONSTER_BUBBLE_TABLE);
            m_fMaxDuration = stBubbleTable.m_fMaxDuration;
            m_fMinDuration = stBubbleTable.m_fMinDuration;

            m_fDurationTime = UnityEngine.Random.Range(m_fMaxDuration, m_fMinDuration);
        }

        public void OnBubbleTiming(Monster kEntity)
        {
            // m_fBeforeTime starts at 0, so with a 35 s duration the first bubble can appear only
            // after Time.time passes 35.
            if(Time.time - m_fBeforeTime > m_fDurationTime)
            {
                m_fBeforeTime = Time.time;
                m_fDurationTime = UnityEngine.Random.Range(m_fMaxDuration, m_fMinDuration);

                string strSchoolType = string.Empty;
                // Monsters without the attribute use an empty school type for both lookups.
                DynamicAttribute kAttributeType = kEntity.Data.GetAttribute("schooltype");
                if (kAttributeType != null)
                {
                    strSchoolType = kAttributeType.AttributeValue.AsString();
                }

                MonsterBubbleTable stBubbleTable = Singleton<DataTableMgr>.Instance.GetDataTable<MonsterBubbleTable>(DataTableName.MONSTER_BUBBLE_TABLE);

                string strTalkText = stBubbleTable.GetMonsterBubbleText(strSchoolType);
                // Text and voice are independent: an empty text skips only the UI and an empty
                // voice skips only the sound; the UI gets the text, then the ID, then the popup
                // call.
                if (strTalkText != string.Empty)
                {
                    UIMgr.instance.SendMessage<UIMonsterBubble, string>("SetText", strTalkText);
                    UIMgr.instance.SendMessage<UIMonsterBubble, uint>("SetID", kEntity.p_uID);
                    UIMgr.instance.SendMessage<UIMonsterBubble>("Popup");
                }

                string strVoice = stBubbleTable.GetMonsterVoice(strSchoolType);
                if (strVoice != string.Empty)
                {
                    SoundManager.instance.PlayCategorySoundEffect(strVoice, null);
                }
            }
        }
    }
}
