/*
 * Loads novice-guide definitions from an XML root named NoviceGuideInfoList and answers lookups by
 * main task ID. Init turns each child element into a NoviceGuideInfo key and records its next and
 * recover IDs, its OpenCondition and its SubTaskList of timed steps. Each step pairs a ConsumeTime
 * with a list of NoviceGuideReflect entries, each holding a function name and string parameters.
 * The three small wrapper classes only hold these nested collections. The getters scan the
 * dictionaries linearly and return a fixed value or null for an unknown ID.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// Maps a step's ConsumeTime to its reflect entries. Init creates one instance for each child
    /// element of a guide.
    /// </summary>
    public class NoviceGuideSubTaskList
    {
        public Dictionary<ConsumeTime, List<NoviceGuideReflect>> m_kNoviceGuideSubTaskList = new Dictionary<ConsumeTime, List<NoviceGuideReflect>>();
    }

    public class NoviceGuideInfoList
    {
        /// <summary>
        /// Maps an OpenCondition to its sub-task table. Init creates one per guide and stores it in
        /// m_kNoviceGuideTable.
        /// </summary>
        public Dictionary<OpenCondition, NoviceGuideSubTaskList> m_kNoviceGuideInfoList = new Dictionary<OpenCondition, NoviceGuideSubTaskList>();
    }

    public class SubTaskList
    {
        /// <summary>
        /// Ordered steps of one guide; each inner list holds the reflect entries of one SubTaskList
        /// child, in document order.
        /// </summary>
        public List<List<NoviceGuideReflect>> m_kListSubTask = new List<List<NoviceGuideReflect>>(); 
    }

    public class NovicGuideTable : DataTableBase
    {
        /// <summary>
        /// Count of all the root's child nodes, including comments and other non-element nodes,
        /// taken before the loop runs.
        /// </summary>
        private int m_uNoviceGuideCount;
        /// <summary>
        /// Keys are the NoviceGuideInfo objects built during Init, one per guide element. The
        /// getters find entries by comparing m_uMainTaskID rather than by looking up the key.
        /// </summary>
        public Dictionary<NoviceGuideInfo, NoviceGuideInfoList> m_kNoviceGuideTable = new Dictionary<NoviceGuideInfo, NoviceGuideInfoList>();
        public Dictionary<NoviceGuideInfo, OpenCondition> m_kOpenCondition = new Dictionary<NoviceGuideInfo, OpenCondition>();
        public Dictionary<NoviceGuideInfo, SubTaskList> m_kListSubTaskList = new Dictionary<NoviceGuideInfo, SubTaskList>();

        /// <summary>
        /// Next and recover IDs, keyed by main task ID.
        /// </summary>
        public Dictionary<uint, uint> m_kNextID = new Dictionary<uint, uint>();
        public Dictionary<uint, uint> m_kRecoverID = new Dictionary<uint, uint>();
        public NovicGuideTable()
            :base()
        {

        }


        public override void Init(string sFileName)
        {
            base.Init(sFileName);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(sFileName);
            XmlElement rootElement = xmlDoc.DocumentElement;
            if (rootElement.Name != "NoviceGuideInfoList")
            {
                throw new System.Exception("根元素配置错误");
            }
            this.m_uNoviceGuideCount = rootElement.ChildNodes.Count;
            for (int i = 0; i < rootElement.ChildNodes.Count; ++i)
            {
                XmlElement childElement = rootElement.ChildNodes[i] as XmlElement;
                if (childElement == null || childElement.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                NoviceGuideInfo temp = new NoviceGuideInfo();
                string uMainTaskID = childElement.GetAttribute("MainTaskId");
                // MainTaskId and RecoverId are required. A missing attribute reads as an empty
                // string, and uint.Parse then throws FormatException.
                temp.m_uMainTaskID = uint.Parse(uMainTaskID);
                
                string uRecoverID = childElement.GetAttribute("RecoverId");
                temp.m_uRecoverID = uint.Parse(uRecoverID);

                // Without NextId, m_uNextID keeps the value NoviceGuideInfo starts with, and that
                // value is still recorded in m_kNextID.
                if (childElement.HasAttribute("NextId"))
                {
                    string uNextID = childElement.GetAttribute("NextId");
                    temp.m_uNextID = uint.Parse(uNextID);
                }
                // A repeated MainTaskId throws ArgumentException here, after earlier guides have
                // already been stored.
                m_kNextID.Add(temp.m_uMainTaskID, temp.m_uNextID);
                m_kRecoverID.Add(temp.m_uMainTaskID, temp.m_uRecoverID);
                NoviceGuideInfoList noviceGuideInfoList = new NoviceGuideInfoList();
                m_kNoviceGuideTable[temp] = noviceGuideInfoList;
                for (int j = 0; j < childElement.ChildNodes.Count; ++j)
                {
                    XmlElement childChildElement = childElement.ChildNodes[j] as XmlElement;
                    if (childChildElement == null || childChildElement.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    // A new sub-task table is made for each child of the guide; the OpenCondition
                    // branch links it to its condition.
                    NoviceGuideSubTaskList noviceSubTaskList = new NoviceGuideSubTaskList();
                    if (childChildElement.Name == "OpenCondition")
                    {
                        OpenCondition openCondition = new OpenCondition();
                        if (childChildElement.HasAttribute("OpenConditionType"))
                        {
                            string conditiontypename = childChildElement.GetAttribute("OpenConditionType");
                            // Enum attributes are parsed as integers and cast as is, so a value
                            // that has no named member is still kept.
                            openCondition.m_eOpenConditionType = (OpenConditionType)int.Parse(conditiontypename);
                        }
                        if (childChildElement.HasAttribute("PlayerLevel"))
                        {
                            string playerlevelname = childChildElement.GetAttribute("PlayerLevel");
                            openCondition.m_uPlayerLevel = uint.Parse(playerlevelname);
                        }
                        if (childChildElement.HasAttribute("TakeOrCompleteTaskSysId"))
                        {
                            string taskid = childChildElement.GetAttribute("TakeOrCompleteTaskSysId");
                            openCondition.m_uTakeOrCompleteTaskSysID = uint.Parse(taskid);
                        }
                        if (childChildElement.HasAttribute("WorldId"))
                        {
                            string worldname = childChildElement.GetAttribute("WorldId");
                            openCondition.m_uWorldID = uint.Parse(worldname);
                        }
                        if (childChildElement.HasAttribute("ItemType"))
                        {
                            string itemname = childChildElement.GetAttribute("ItemType");
                            openCondition.m_eItemType = (ItemSort)int.Parse(itemname);
                        }
                        if (childChildElement.HasAttribute("BeforeNoviceGuideID"))
                        {
                            string uBeforeNoviceGuideID = childChildElement.GetAttribute("BeforeNoviceGuideID");
                            openCondition.m_uBeforeNoviceGuideID = uint.Parse(uBeforeNoviceGuideID);
                        }
                        if (childChildElement.HasAttribute("GuideType"))
                        {
                            string eGuideType = childChildElement.GetAttribute("GuideType");
                            openCondition.m_eGuideType = (GuideType)int.Parse(eGuideType);
                        }
                        if (childChildElement.HasAttribute("MagicGhostType"))
                        {
                            string magicGhostType = childChildElement.GetAttribute("MagicGhostType");
                            openCondition.m_eMagicGhostType = (MagicGhostType)int.Parse(magicGhostType);
                        }
                        // A second OpenCondition under the same guide throws, because temp is
                        // already a key.
                        m_kOpenCondition.Add(temp, openCondition);
                        noviceGuideInfoList.m_kNoviceGuideInfoList[openCondition] = noviceSubTaskList;
                    }
                    if (childChildElement.Name == "SubTaskList")
                    {
                        SubTaskList subTaskList = new SubTaskList();
                        for (int k = 0; k < childChildElement.ChildNodes.Count; ++k)
                        {
                            XmlElement childChildChildElement = childChildElement.ChildNodes[k] as XmlElement;
                            if (childChildChildElement == null || childChildChildElement.NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }
                            ConsumeTime consumeTime = new ConsumeTime();
                            string consumeName = childChildChildElement.GetAttribute("ConsumeTime");
                            // Every step needs ConsumeTime; float.Parse throws on a missing or
                            // non-numeric value.
                            consumeTime.m_fConsumeTime = float.Parse(consumeName);
                            List<NoviceGuideReflect> guideReflect = new List<NoviceGuideReflect>();
                            noviceSubTaskList.m_kNoviceGuideSubTaskList[consumeTime] = guideReflect;
                            for (int l = 0; l < childChildChildElement.ChildNodes.Count; ++l)
                            {
                                // When the element lacks FuncName or Parameter, that field keeps
                                // its default.
                                NoviceGuideReflect reflect = new NoviceGuideReflect();
                                XmlElement childChildChildChildElement = childChildChildElement.ChildNodes[l] as XmlElement;
                                if (childChildChildChildElement == null || childChildChildChildElement.NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }
                                if (childChildChildChildElement.HasAttribute("FuncName"))
                                {
                                    reflect.m_sFuncName = childChildChildChildElement.GetAttribute("FuncName");
                                }
                                if (childChildChildChildElement.HasAttribute("Parameter"))
                                {
                                    string sParamter = childChildChildChildElement.GetAttribute("Parameter");
                                    // Parameter "a,b" becomes ["a","b"]. An empty attribute gives
                                    // a single empty string, and spaces are not trimmed.
                                    string[] list = sParamter.Split(',');
                                    reflect.m_aParameter = new List<string>(list);
                                }
                                guideReflect.Add(reflect);
                            }
                            subTaskList.m_kListSubTask.Add(guideReflect);
                        }
                        // A second SubTaskList under the same guide throws ArgumentException.
                        m_kListSubTaskList.Add(temp, subTaskList);
                    }
                }
            }
        }
        public int GetNoviceGuideCount()
        {
            return m_uNoviceGuideCount;
        }

        /// <summary>
        /// Returns the stored next ID for the guide, which is the NoviceGuideInfo default when
        /// NextId was absent.
        /// </summary>
        public uint GetNextIDWithCurID(uint uCurNoviceGuideID)
        {
            foreach (var info in m_kNextID)
            {
                if(info.Key == uCurNoviceGuideID)
                {
                    return info.Value;
                }
            }
            return 9999; //代表没有下一步新手引导

        }

        public uint GetRecoverIDWithCurID(uint uCurNoviceGuideID)
        {
            foreach (var info in m_kRecoverID)
            {
                if (info.Key == uCurNoviceGuideID)
                {
                    return info.Value;
                }
            }
            return 9999; //代表没有新手引导

        }
        /// <summary>
        /// Returns the stored list itself, so any change a caller makes alters the table. Returns
        /// null when no guide with that main task ID had a SubTaskList.
        /// </summary>
        public List<List<NoviceGuideReflect>> GetReflectListWithCurID(uint uCurNoviceGuideID)
        {
            foreach(var info in m_kListSubTaskList)
            {
                if (info.Key.m_uMainTaskID == uCurNoviceGuideID)
                {
                    return m_kListSubTaskList[info.Key].m_kListSubTask;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when no guide with that main task ID had an OpenCondition.
        /// </summary>
        public OpenCondition GetOpenConditionWhitCurID(uint uCurNoviceGuideID)
        {
            foreach (var info in m_kOpenCondition)
            {
                if (info.Key.m_uMainTaskID == uCurNoviceGuideID)
                {
                    return m_kOpenCondition[info.Key];
                }
            }
            return null;
        }
    }
}
