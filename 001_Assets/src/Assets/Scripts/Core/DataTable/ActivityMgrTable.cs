/*
 * Parses the activity list XML into ActivityInfo records keyed by id. ActivityMgrTable.Init walks
 * the root's Activity elements, reads each id, and lets ActivityInfo.AnalysisTable fill in the
 * name, notices, description and time windows before storing the result. GetActivityInfo looks
 * records up afterwards. ActivityMgrDefine supplies the element and attribute names that both
 * steps match exactly.
 */
using System.Xml;
using System.Collections.Generic;
/// <summary>
/// 活动表
/// </summary>
namespace AssemblyCSharp
{
	/// <summary>
	/// Names are compared case-sensitively. TIME ("Time") serves both as the container name and as
	/// the name of the entries inside it.
	/// </summary>
	public sealed class ActivityMgrDefine
	{
		public const string ROOT = "ActivityList";
        public const string ACTIVITY = "Activity";
		public const string ID = "id";
        public const string OPEN = "open";
        public const string NAME = "name";
        public const string BEGINNOTICE = "beginNotice";
        public const string ENDNOTICE = "endNotice";
        public const string DESCRIBE = "describe";
        public const string CONDITIONS = "Conditions";
        public const string TIME = "Time";
        public const string YEAR = "Year";
        public const string MONTH = "Month";
        public const string WEEKDAY = "WeekDay";
        public const string BEGIN = "begin";
        public const string END = "end";
        public const string EFFECTS = "Effects";
        public const string EXPMULTI = "ExpMulti";
        public const string MULTI = "multi";
        public const string WORLDID = "worldID";

        public const string TYPE = "type";
        public const string NOTICE = "Notice";
        public const string NOTICETYPE = "noticetype";
        public const string PARAM = "param";
        public const string DETAIL = "detail";
        public const string TIMES = "times";
        public const string INTERVALTIME = "intervalTime";
        public const string LEVEL = "level";
        public const string LIFTTIME = "liftTime";
	}

    public class ActivityTimeConditions
    {
        /// <summary>
        /// Raw begin and end text from the XML, not parsed into times. A missing attribute gives an
        /// empty string.
        /// </summary>
        public string m_kTimeBegin;
        public string m_kTimeEnd;

        public ActivityTimeConditions()
        {
            m_kTimeBegin = null;
            m_kTimeEnd = null;
        }
    }

    public class ActivityInfo
    {
        public uint m_kActivityID;
        public bool m_kOpen;
        public string m_kName;
        public string m_kBeginNotice;
        public string m_kEndNotice;
        public string m_kDescribe;
        public List<ActivityTimeConditions> m_kTimeConditionsList;

        public ActivityInfo()
        {
            m_kActivityID = 0;
            m_kName = null;
            m_kBeginNotice = null;
            m_kEndNotice = null;
            m_kDescribe = null;
            m_kTimeConditionsList = new List<ActivityTimeConditions>();
        }

        public void AnalysisTable(XmlElement element)
        {
            // uint.Parse throws on a missing, empty or negative id, and that stops the whole table
            // load.
            m_kActivityID = uint.Parse(element.GetAttribute(ActivityMgrDefine.ID));
            m_kName = element.GetAttribute(ActivityMgrDefine.NAME);
            m_kBeginNotice = element.GetAttribute(ActivityMgrDefine.BEGINNOTICE);
            m_kEndNotice = element.GetAttribute(ActivityMgrDefine.ENDNOTICE);
            m_kDescribe = element.GetAttribute(ActivityMgrDefine.DESCRIBE);

            // Only a Time element inside a Time element inside Conditions yields an entry. Other
            // children at any level are skipped.
            XmlNodeList list = element.ChildNodes;
            for (int i = 0; i < list.Count; i++ )
            {
                XmlNode node = list[i];
                // Text, comment and whitespace nodes are skipped before the cast to XmlElement,
                // which would fail on them.
                if( node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                XmlElement xmlnode = (XmlElement)list[i];
                if (xmlnode.Name == ActivityMgrDefine.CONDITIONS)
                {
                    XmlNodeList conditions_list = xmlnode.ChildNodes;
                    for (int j = 0; j < conditions_list.Count; j++)
                    {
                        XmlNode condition_node = conditions_list[j];
                        if (condition_node.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        XmlElement condition_xmlnode = (XmlElement)condition_node;

                        if (condition_xmlnode.Name == ActivityMgrDefine.TIME)
                        {
                            XmlNodeList time_list = condition_xmlnode.ChildNodes;
                            for (int k = 0; k < time_list.Count; k++)
                            {
                                XmlNode time_node = time_list[k];
                                if (time_node.NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }
                                XmlElement time_xmlnode = (XmlElement)time_node;
                                if (time_xmlnode.Name == ActivityMgrDefine.TIME)
                                {
                                    // Each call appends, so analysing the same info twice
                                    // duplicates its time windows.
                                    ActivityTimeConditions temp = new ActivityTimeConditions();
                                    temp.m_kTimeBegin = time_xmlnode.GetAttribute(ActivityMgrDefine.BEGIN);
                                    temp.m_kTimeEnd = time_xmlnode.GetAttribute(ActivityMgrDefine.END);   
                                    m_kTimeConditionsList.Add(temp);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
 
    class ActivityMgrTable : DataTableBase
    {
        /// <summary>
        /// Keyed by each activity's id attribute and filled by Init.
        /// </summary>
        Dictionary<uint, ActivityInfo> m_ActivityInfoDic;

        public ActivityMgrTable()
        {
            m_ActivityInfoDic = new Dictionary<uint, ActivityInfo>();
        }

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.LoadXml(content);


            XmlElement root = XmlDoc.DocumentElement;
            XmlNodeList list = root.ChildNodes;
            for (int i = 0; i < list.Count; ++i)
            {
                XmlNode node = list[i];
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                XmlElement xmlnode = (XmlElement)list[i];
                if (xmlnode.Name == ActivityMgrDefine.ACTIVITY)
                {
                        // The id is parsed here for the key and again inside AnalysisTable, so
                        // both see the same value.
                        uint id = uint.Parse(xmlnode.GetAttribute(ActivityMgrDefine.ID));
                        ActivityInfo temp = new ActivityInfo();
                        temp.AnalysisTable(xmlnode);
                        // Add throws on a repeated id. The dictionary is never cleared, so a
                        // second Init with the same content throws too.
                        m_ActivityInfoDic.Add(id, temp);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id, so callers must check the result.
        /// </summary>
        public ActivityInfo GetActivityInfo(uint activityid)
        {
            if (m_ActivityInfoDic.ContainsKey(activityid))
            {
                return m_ActivityInfoDic[activityid];
            }

            return null;
        }
    }
}
