/*
 * Reads the StoneResonanceMap XML into four lookups keyed by resonance level: added harm, harm
 * reduction, added coefficient and avatar ID. Init fills three of them from Resonance rows in
 * AddHarmValueTable, and fills the reduction map from rows in ReduceHarmValueTable. Each getter
 * returns the value for a level, or zero when that level was not loaded. The two sections are
 * independent, so a level can be present in one set of maps and absent from the other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
namespace AssemblyCSharp
{
    public class GemResonTable : DataTableBase
    {
        /// <summary>
        /// m_AddHarmValueDic, m_AddCoefficientValueDic and m_AvatarDic are filled from the same
        /// row, so they share one set of levels.
        /// </summary>
        private Dictionary<uint, float> m_AddHarmValueDic = new Dictionary<uint, float>();
        /// <summary>
        /// Holds only levels from ReduceHarmValueTable.
        /// </summary>
        private Dictionary<uint, float> m_ReduceHarmValueDic = new Dictionary<uint, float>();
        private Dictionary<uint, float> m_AddCoefficientValueDic = new Dictionary<uint, float>();
        private Dictionary<uint,uint> m_AvatarDic = new Dictionary<uint, uint>();

        public GemResonTable()
        {
        }

        public override void Init(String content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            if (root.Name != "StoneResonanceMap")
            {
                throw new Exception("根元素配置错误");
            }
            // The maps are never cleared, so a second Init that repeats a level throws on Add.
            XmlNodeList nodelist = root.ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement national = nodelist[i] as XmlElement;
                if (national == null || national.NodeType != XmlNodeType.Element)
                    continue;

                if (national.Name == "AddHarmValueTable")
                {
                    XmlNodeList AddHarmList = national.ChildNodes;
                    for (int j = 0; j < AddHarmList.Count; ++j)
                    {
                        // Rows are matched by name before the cast, so non-element nodes are
                        // skipped.
                        if (AddHarmList[j].Name == "Resonance")
                        {
                            XmlElement TemporaryList = (XmlElement)AddHarmList[j];
                            uint Level = Convert.ToUInt32(TemporaryList.GetAttribute("nLevel"));
                            // InvariantCulture makes "0.15" parse as 0.15 whatever the device's
                            // locale, where a comma-decimal locale would otherwise misread or
                            // reject it.
                            float fAddHarmValue = float.Parse(TemporaryList.GetAttribute("fAddHarmValue"), CultureInfo.InvariantCulture);
                            float fAddCoefficient = float.Parse(TemporaryList.GetAttribute("AddCoefficient"), CultureInfo.InvariantCulture);
                            uint AvatarID = uint.Parse(TemporaryList.GetAttribute("AvatarID"));
                            // Add throws on a repeated nLevel; because all three maps share their
                            // keys, this first Add rejects the row before any map is changed.
                            m_AddCoefficientValueDic.Add(Level, fAddCoefficient);
                            m_AvatarDic.Add(Level, AvatarID);
                            m_AddHarmValueDic.Add(Level, fAddHarmValue);
                        }
                    }


                }

                if (national.Name == "ReduceHarmValueTable")
                {
                    XmlNodeList ReduceHarmList = national.ChildNodes;
                    for (int j = 0; j < ReduceHarmList.Count; ++j)
                    {
                        if (ReduceHarmList[j].Name == "Resonance")
                        {
                            XmlElement TemporaryList = (XmlElement)ReduceHarmList[j];
                            uint Level = Convert.ToUInt32(TemporaryList.GetAttribute("nLevel"));
                            float fReduceHarmValue = float.Parse(TemporaryList.GetAttribute("fReduceHarmValue"), CultureInfo.InvariantCulture);
                            m_ReduceHarmValueDic.Add(Level, fReduceHarmValue);
                        }
                    }

                }

            }

        }

        public float GetAddHarmValue(uint level)
        {
            // Zero stands for an unknown level, so it cannot be told apart from a level whose
            // stored value is 0.
            float addHarmValue = 0f;

            if (m_AddHarmValueDic.ContainsKey(level))
            {
                addHarmValue = m_AddHarmValueDic[level];
            }
            return addHarmValue;
        }

        public float GetReduceHarmValue(uint level)
        {
            float reduceHarmValue = 0f;

            if (m_ReduceHarmValueDic.ContainsKey(level))
            {
                reduceHarmValue = m_ReduceHarmValueDic[level];
            }
            return reduceHarmValue;
        }

        public float GetAddCoefficientValue(uint level)
        {
            float AddCoefficientValue = 0f;

            if (m_AddCoefficientValueDic.ContainsKey(level))
            {
                AddCoefficientValue = m_AddCoefficientValueDic[level];
            }

            return AddCoefficientValue;
        }

        /// <summary>
        /// 0 is returned for unknown levels.
        /// </summary>
        public uint GetAvatarID(uint level)
        {
            uint avatarID = 0;

            if (m_AvatarDic.ContainsKey(level))
            {
                avatarID = m_AvatarDic[level];
            }

            return avatarID;
        }
    }

}
