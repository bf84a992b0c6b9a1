/*
 * Holds the configuration of a wave-based level activity, parsed from one XML element. The outer
 * AnalysisTable reads optional root attributes for two floats and an int, then builds one
 * LevelData per level child and stores it under its value attribute. LevelData collects spawn
 * entries, each parsed by SpawnData into a delay, a wave type and a list of entity templates with
 * counts and reward points. It also flattens its reward table into score-range keys with
 * descriptions and an item-to-count map. GetLevelData is the read side and returns null for levels
 * that were never loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class GuChenNiXiConfig
    {
        /// <summary>
        /// NONE is the first member, so a SpawnData without a WaveType attribute keeps NONE.
        /// </summary>
        public enum WaveType
        {
            NONE,
            WAVE,
            BOSS
        }

        /// <summary>
        /// One entitydata row: template name, count and reward point, copied from the attributes
        /// with no range checks.
        /// </summary>
        public class EntityData
        {
            public string m_strEntityTemplate;
            public uint m_uCount;
            public int m_nRewardPoint;
        }


        public class SpawnData
        {
            public List<EntityData> m_EntityDataList;
            public float m_fDelayTime;
            public WaveType m_eWaveType;
            
            public SpawnData()
            {
                m_EntityDataList = new List<EntityData>();
                m_fDelayTime = 0.0f;
            }


            /// <summary>
            /// Reads delaytime and WaveType only when present, so the constructor default of 0 and
            /// the NONE default survive an absent attribute. Enum.Parse is case-sensitive here and
            /// throws for text that is not a member name: 'Boss' fails while 'BOSS' parses. Each
            /// entitydata child needs numeric count and rewardpoint attributes; children with other
            /// names are ignored.
            /// </summary>
            public void AnalysisTable(System.Xml.XmlElement element)
            {
                if (element.HasAttribute("delaytime"))
                {
                    m_fDelayTime = float.Parse(element.GetAttribute("delaytime"));
                }

                if (element.HasAttribute("WaveType"))
                {
                    string _waveType = element.GetAttribute("WaveType");
                    m_eWaveType = (WaveType)Enum.Parse(typeof(WaveType), _waveType);
                }
                
                System.Xml.XmlNodeList childNodes = element.ChildNodes;
                for (int i = 0; i < childNodes.Count; ++i)
                {
                    System.Xml.XmlNode curNode = childNodes[i];
                    if (curNode.NodeType != System.Xml.XmlNodeType.Element)
                    {
                        continue;
                    }


                    System.Xml.XmlElement xmlElement2 = (System.Xml.XmlElement)childNodes[i];
                    if (xmlElement2.Name == "entitydata")
                    {
                        EntityData entityData = new EntityData();
                        entityData.m_strEntityTemplate = xmlElement2.GetAttribute("entitytemplate");
                        entityData.m_uCount = uint.Parse(xmlElement2.GetAttribute("count"));
                        entityData.m_nRewardPoint = int.Parse(xmlElement2.GetAttribute("rewardpoint"));
                        m_EntityDataList.Add(entityData);
                    }
                }
            }
        }

        public class LevelData
        {
            /// <summary>
            /// Spawn entries in document order, gathered from every spawnList child of the level.
            /// </summary>
            public List<SpawnData> m_SpawnList;
            /// <summary>
            /// One (key, describe) pair per element in the reward table, in document order. Score
            /// rows use a 'min-max' key, and the rows after them use the most recent max.
            /// </summary>
            public List<KeyValuePair<string, string>> m_kPrizeTable = new List<KeyValuePair<string, string>>();
            /// <summary>
            /// Item ID to count, merged from every non-score row of every rewardtable in the level;
            /// a later row with the same item ID overwrites the earlier count.
            /// </summary>
            public Dictionary<int, int> m_kPrizeTable2 = new Dictionary<int, int>();
            
            public LevelData()
            {
                m_SpawnList = new List<SpawnData>();
            }

            /// <summary>
            /// Only spawnList and rewardtable children are read; other names are ignored, and a
            /// level may hold several of each.
            /// </summary>
            public void AnalysisTable(System.Xml.XmlElement element)
            {
                System.Xml.XmlNodeList childNodes = element.ChildNodes;
                for (int i = 0; i < childNodes.Count; ++i)
                {
                    System.Xml.XmlNode curNode = childNodes[i];
                    if (curNode.NodeType != System.Xml.XmlNodeType.Element)
                    {
                        continue;
                    }


                    System.Xml.XmlElement xmlElement2 = (System.Xml.XmlElement)childNodes[i];
                    if (xmlElement2.Name == "spawnList")
                    {
                        System.Xml.XmlNodeList spawnChildNodes = xmlElement2.ChildNodes;
                        for (int k = 0; k < spawnChildNodes.Count; ++k)
                        {
                            System.Xml.XmlNode spawnCurNode = spawnChildNodes[k];
                            if (spawnCurNode.NodeType != System.Xml.XmlNodeType.Element)
                            {
                                continue;
                            }


                            System.Xml.XmlElement spawnXmlElement = (System.Xml.XmlElement)spawnChildNodes[k];
                            if (spawnXmlElement.Name == "spawndata")
                            {
                                SpawnData spawndata = new SpawnData();
                                spawndata.AnalysisTable(spawnXmlElement);
                                m_SpawnList.Add(spawndata);
                            }
                        }
                    }
                    else if (xmlElement2.Name == "rewardtable")
                    {
                        System.Xml.XmlNodeList rewardtableNodes = xmlElement2.ChildNodes;
                        // Carries the max of the most recent score row to the rows that follow. It
                        // starts at 0, so a reward row placed before any score row gets the key
                        // '0'.
                        int maxScore = 0;
                        for (int rn = 0; rn < rewardtableNodes.Count; ++rn)
                        {
                            System.Xml.XmlElement rewardtableXmlElement = rewardtableNodes[rn] as System.Xml.XmlElement;
                            if (null != rewardtableXmlElement)
                            {
                                string _scoreKey = string.Empty;
                                // Example: a score element with min 0 and max 100 yields the key
                                // '0-100' and sets maxScore to 100, and a following non-score row
                                // yields the key '100'. Only max must be numeric, because min is
                                // copied as text.
                                if (rewardtableXmlElement.Name == "score")
                                {
                                    _scoreKey += rewardtableXmlElement.GetAttribute("min");
                                    _scoreKey += "-";
                                    _scoreKey += rewardtableXmlElement.GetAttribute("max");
                                    maxScore = int.Parse(rewardtableXmlElement.GetAttribute("max"));
                                }
                                else
                                {
                                    _scoreKey += maxScore.ToString();
                                    Dictionary<int, int> _temp = new Dictionary<int, int>();                                   
                                    // Every element child must carry numeric itemid and count
                                    // attributes. Its count lands in the level-wide
                                    // m_kPrizeTable2, not in a per-row map.
                                    for (int id = 0; id < rewardtableXmlElement.ChildNodes.Count; ++id)
                                    {
                                        System.Xml.XmlElement item = rewardtableXmlElement.ChildNodes[id] as System.Xml.XmlElement;
                                        if (null != item)
                                        {
                                            string itemid = item.GetAttribute("itemid");
                                            int itemidValue = int.Parse(itemid);
                                            itemid = item.GetAttribute("count");
                                            int count = int.Parse(itemid);
                                            m_kPrizeTable2[itemidValue] = count;
                                        }                                       
                                    }
                                }

                                // describe is optional, so the pair is added for every element
                                // whether or not it has one.
                                string describeStr = string.Empty;
                                if (rewardtableXmlElement.HasAttribute("describe"))
                                {
                                    describeStr = rewardtableXmlElement.GetAttribute("describe");
                                }
                                m_kPrizeTable.Add(new KeyValuePair<string, string>(_scoreKey, describeStr));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Level value to parsed LevelData; filled only by AnalysisTable.
        /// </summary>
        public Dictionary<uint, LevelData> m_kLevelDataMap;
        /// <summary>
        /// These defaults apply when the root element lacks the matching attribute.
        /// </summary>
        public float m_fBeginX = 0.0f;
        public float m_fEndX = -40.0f;
        public int LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE = 40;


        public GuChenNiXiConfig()
        {
            m_kLevelDataMap = new Dictionary<uint, LevelData>();
        }


        /// <summary>
        /// Returns null rather than throwing for a level that was not loaded, so callers must check
        /// the result.
        /// </summary>
        public LevelData GetLevelData(uint uLevel)
        {
            if (m_kLevelDataMap.ContainsKey(uLevel))
            {
                return m_kLevelDataMap[uLevel];
            }


            return null;
        }


        /// <summary>
        /// Root attributes are optional and overwrite the defaults only when present. Each level
        /// child needs a numeric value attribute and is stored with Add, so two level elements with
        /// the same value throw an ArgumentException, and so does a second call that meets an
        /// already loaded level.
        /// </summary>
        public void AnalysisTable(System.Xml.XmlElement element)
        {
            if (element.HasAttribute("BeginX"))
            {
                string _str = element.GetAttribute("BeginX");
                m_fBeginX = float.Parse(_str);
            }


            if (element.HasAttribute("EndX"))
            {
                string _str = element.GetAttribute("EndX");
                m_fEndX = float.Parse(_str);
            }

            if (element.HasAttribute("LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE"))
            {
                string _str = element.GetAttribute("LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE");
                LOSE_DUNGEON_TERM_SURVIVE_ZOMBIE_SIZE = int.Parse(_str);
            }


            System.Xml.XmlNodeList childNodes = element.ChildNodes;
            for (int i = 0; i < childNodes.Count; ++i)
            {
                System.Xml.XmlNode curNode = childNodes[i];
                if (curNode.NodeType != System.Xml.XmlNodeType.Element)
                {
                    continue;
                }


                System.Xml.XmlElement xmlElement2 = (System.Xml.XmlElement)childNodes[i];
                if (xmlElement2.Name == "level")
                {
                    uint level = uint.Parse(xmlElement2.GetAttribute("value"));
                    LevelData _levelData = new LevelData();
                    // The level element itself is passed down, so LevelData reads its spawnList
                    // and rewardtable children.
                    _levelData.AnalysisTable(xmlElement2);
                    this.m_kLevelDataMap.Add(level, _levelData);
                }
            }
        }
    }
}
