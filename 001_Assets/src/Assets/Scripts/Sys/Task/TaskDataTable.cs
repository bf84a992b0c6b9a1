/*
 * Parses task XML into templates and registers each one with the TaskFactory singleton. Init walks
 * the root's task elements. Each one's id, name, type and describe attributes fill a new
 * TaskTemplet. Its child elements then become take conditions, complete conditions and awards
 * through their factory singletons, in document order, and each is configured by SetAttribute with
 * every attribute of its element. A template is registered only after all its children are parsed,
 * so a parse error leaves that task unregistered while the tasks before it stay registered.
 */
using System;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 任务表（tasksList）：每个任务模板注册到任务工厂。
    /// &lt;task id="" name="" type="TT_MAIN" describe=""&gt;
    ///     &lt;take type="接取条件类型" 条件属性="" /&gt;
    ///     &lt;complete type="完成条件类型" 条件属性="" /&gt;
    ///     &lt;award type="奖励类型" 奖励属性="" /&gt;
    /// &lt;/task&gt;
    /// 条件和奖励由各自的工厂按类型创建，其余属性交给它们的 SetAttribute
    /// </summary>
    public class TaskDataTable : DataTableBase
    {
        /// <summary>
        /// These are the element and attribute names matched against the XML, and the comparisons
        /// are case-sensitive.
        /// </summary>
        public const string TASK = "task";
        public const string TAKE = "take";
        public const string COMPLETE = "complete";
        public const string AWARD = "award";
        public const string ID = "id";
        public const string NAME = "name";
        public const string TYPE = "type";
        public const string DESCRIBE = "describe";

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlElement taskElement = root.ChildNodes[i] as XmlElement;
                // Comments, text and elements not named task are skipped.
                if (taskElement == null || taskElement.Name != TASK)
                {
                    continue;
                }
                // A missing or non-numeric id makes uint.Parse throw, which ends the whole load.
                TaskTemplet templet = new TaskTemplet(uint.Parse(taskElement.GetAttribute(ID)));
                templet.Name = taskElement.GetAttribute(NAME);
                // Enum.Parse is case-sensitive here and throws for a name TaskType lacks; a
                // numeric string is accepted as a value.
                templet.TaskType = (TaskType)Enum.Parse(typeof(TaskType), taskElement.GetAttribute(TYPE));
                templet.Describe = taskElement.GetAttribute(DESCRIBE);

                for (int j = 0; j < taskElement.ChildNodes.Count; j++)
                {
                    XmlElement element = taskElement.ChildNodes[j] as XmlElement;
                    if (element == null)
                    {
                        continue;
                    }
                    // The type is parsed before the element name is checked, so every element
                    // child needs a numeric type, even one that is not take, complete or award.
                    // Otherwise uint.Parse throws and the load stops.
                    uint uType = uint.Parse(element.GetAttribute(TYPE));
                    if (element.Name == TAKE)
                    {
                        TakeTaskCondition condition = Singleton<TakeTaskConditionFactory>.Instance.GetTakeTaskConditionByTakeTaskType(uType).CreateObject();
                        // Every attribute is passed, the type attribute included, so SetAttribute
                        // must accept or ignore names it does not use.
                        foreach (XmlAttribute attribute in element.Attributes)
                        {
                            condition.SetAttribute(attribute.Name, attribute.Value);
                        }
                        templet.AddTakeTaskCondition(condition);
                    }
                    else if (element.Name == COMPLETE)
                    {
                        CompleteTaskCondition condition = Singleton<CompleteTaskConditionFactory>.Instance.GetCompleteTaskConditionByCompleteTaskConditionType(uType).CreateObject();
                        foreach (XmlAttribute attribute in element.Attributes)
                        {
                            condition.SetAttribute(attribute.Name, attribute.Value);
                        }
                        templet.AddCompleteCondition(condition);
                    }
                    else if (element.Name == AWARD)
                    {
                        TaskAward award = Singleton<TaskAwardFactory>.Instance.GetTaskAwardByTaskAwardType(uType).CreateObject();
                        foreach (XmlAttribute attribute in element.Attributes)
                        {
                            award.SetAttribute(attribute.Name, attribute.Value);
                        }
                        templet.AddAward(award);
                    }
                }
                // Registration happens once per task element, after all its conditions and awards
                // have been added.
                Singleton<TaskFactory>.Instance.AddTaskTemplet(templet);
            }
        }
    }
}
