/*
 * Carries one sequence event's data: spawn definitions, buffs, sound tables, generated entities
 * and repeat timing. It also gathers the resources that data needs. GetPrecacheResource adds
 * entries to a table owned by the caller, and GetGenerateEntityTemplate lists the distinct entity
 * templates this event generates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class SequenceEvent
    {
        public List<System.Type> m_aEntityType;
        public TriggerSequenceValue m_kTriggerSequenceValue;
        public AbleBehaveStateSet m_kAbleBehaveStateSet;
        public ModelOperateValue m_kModelOperateValue;
        public MirageValue m_kMirageValue;
        public string[] Params;
        public ShareDamageValue m_kShareDamageValue;

        public List<GameObjectDefine> m_aGameObjectDefine = new List<GameObjectDefine>();
        public List<SequenceEffectValue> m_aSequenceEffectValue = new List<SequenceEffectValue>();

        public List<uint> m_aBuffID = new List<uint>();
        public Dictionary<string, uint> m_kToOtherBuffIDTable = new Dictionary<string, uint>(); 

        public string ClassName = String.Empty;
        public string FunctionName = String.Empty;

        public List<GenerateEntityValue> m_aGenerateEntityValue = new List<GenerateEntityValue>();

        public const string GENERIC_WAVE_KEY = "%GENERIC_WAVE_KEY%";

        public Dictionary<string, string> m_kWaveTable = new Dictionary<string, string>();

        public Dictionary<string, string> m_kVoiceTable = new Dictionary<string, string>();

        /// <summary>
        /// Fire time on the sequence timeline.
        /// </summary>
        public float m_fTime;

        /// <summary>
        /// A value above 0 makes the event repeat at this interval.
        /// </summary>
        public float m_fPeriod;

        /// <summary>
        /// Total firings when positive; zero or less with a positive period repeats without end.
        /// </summary>
        public float m_nTimes;

        public SequenceTargetOperateValue m_kSequenceTargetOperateValue;

        /// <summary>
        /// Later writes overwrite earlier ones for the same key. Definitions with an empty resource
        /// add no entry of their own but still pass the table to their nested resources. Sound
        /// names are converted first and marked RESERVE, and each buff template adds its own
        /// resources.
        /// </summary>
        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            for (int i=0;i<m_aGameObjectDefine.Count;i++)
            {
                if (m_aGameObjectDefine[i].m_sResource != string.Empty)
                {
                    kPrecacheResourceTable[m_aGameObjectDefine[i].m_sResource] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
                }
                m_aGameObjectDefine[i].GetPrecacheResource(kPrecacheResourceTable);
            }

            Dictionary<string, string>.Enumerator kWaveIter = m_kWaveTable.GetEnumerator();
            while (kWaveIter.MoveNext())
            {
                string key = SoundManager.ReplaceSoundNameOnPC(kWaveIter.Current.Value);
                kPrecacheResourceTable[key] = AfterPrecacheOperateType.RESERVE;
            }

            for (int i = 0; i < m_aBuffID.Count; ++i)
            {
                Buff kBuff = Singleton<BuffFactory>.Instance.GetBuffTemplet(m_aBuffID[i]);
                kBuff.GetPrecacheResource(kPrecacheResourceTable);
            }
        }

        /// <summary>
        /// Keeps the first occurrence of each template name, so repeated templates appear once, in
        /// first-seen order.
        /// </summary>
        public List<string> GetGenerateEntityTemplate()
        {
            List<string> aEntityTemplates = new List<string>();
            EntityTemplateTable kEntityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            for (int i = 0; i < m_aGenerateEntityValue.Count; i++)
            {
                if (!aEntityTemplates.Contains(m_aGenerateEntityValue[i].m_sEntityTemplate))
                {
                    aEntityTemplates.Add(m_aGenerateEntityValue[i].m_sEntityTemplate);
                }
            }

            return aEntityTemplates;
        }
    }
}
