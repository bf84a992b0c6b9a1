/*
 * Routes LogicEvent objects to registered listeners, either at once or deferred. FireLogicEvent
 * calls listeners in registration order. PostLogicEvent starts a coroutine on GameClient that
 * waits one frame and then queues the event, and the queue is dispatched and emptied on the next
 * Update. Events marked SameTickDel are dropped when an event of the same type is already queued,
 * checked both when posting and again after the wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class LogicEventSystem : Singleton<LogicEventSystem>
    {
        private List<LogicEvent> m_Events = new List<LogicEvent>();
        private List<ILogicEventListener> m_Listeners = new List<ILogicEventListener>();

        public void Update()
        {
            ProcessEvent();
        }

        public void ProcessEvent()
        {
            // Queued events are dispatched in order and the queue is then cleared. An event posted
            // by a listener during this loop reaches the queue only after its coroutine's wait, so
            // this Clear does not discard it.
            for (int i = 0; i < m_Events.Count; i++)
            {
                FireLogicEvent(m_Events[i]);
            }

            m_Events.Clear();
        }
        /// <summary>
        /// Both ints are boxed into Args. A call to FireLogicEvent with only a type cannot bind
        /// here, because para1 is required, so it binds to the string overload and pushes two
        /// nulls.
        /// </summary>
        public void FireLogicEvent(LogicEventType type, int para1, int para2 = 0)
        {
            LogicEvent logicEvent = new LogicEvent();
            logicEvent.Type = type;
            logicEvent.PushArg(para1);
            logicEvent.PushArg(para2);

            FireLogicEvent(logicEvent);
        }

        public void FireLogicEvent(LogicEventType type, string para1 = null, string para2 = null)
        {
            LogicEvent logicEvent = new LogicEvent();
            logicEvent.Type = type;
            logicEvent.PushArg(para1);
            logicEvent.PushArg(para2);

            FireLogicEvent(logicEvent);
        }
        public void FireLogicEvent(LogicEvent logicEvent)
        {
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                m_Listeners[i].OnLogicEvent(logicEvent);
                // A listener must set both flags to stop dispatch; with Processed alone, later
                // listeners still receive the event.
                if (logicEvent.Processed && logicEvent.ProcessedAfterDelete)
                {
                    break;
                }
            }
        }

        public void PostLogicEvent(LogicEvent logicEvent)
        {
            // This check sees only events already queued, not posts still waiting in their
            // coroutines. Two same-type posts in one frame therefore both pass here, and the
            // re-check after the wait drops the second once the first is queued.
            if (logicEvent.SameTickDel)
            {
                for (int i = 0; i < m_Events.Count; i++)
                {
                    if (m_Events[i].Type == logicEvent.Type)
                    {
                        return;
                    }
                }

            }

            GameClient.Instance.StartCoroutine(PostLogicEventDelay(logicEvent));
        }

        public IEnumerator PostLogicEventDelay(LogicEvent logicEvent)
        {
            // Unity treats a yielded value that is not a special instruction as a wait of one
            // frame; the value 1 itself is ignored.
            yield return 1;
            if (logicEvent.SameTickDel)
            {
                for (int i = 0; i < m_Events.Count; i++)
                {
                    if (m_Events[i].Type == logicEvent.Type)
                    {
                        yield break;
                    }
                }
            }
            m_Events.Add(logicEvent);

        }
        public void PostLogicEvent(LogicEventType type)
        {
            // This overload skips the pre-check and pushes no arguments. A new event has
            // SameTickDel false, so the check would not apply anyway.
            LogicEvent logicEvent = new LogicEvent();
            logicEvent.Type = type;
            GameClient.Instance.StartCoroutine(PostLogicEventDelay(logicEvent));
        }
        public void PostLogicEvent(LogicEventType type, uint para1, uint para2 = 0)
        {
            LogicEvent logicEvent = new LogicEvent();
            logicEvent.Type = type;
            logicEvent.PushArg(para1);
            logicEvent.PushArg(para2);
            PostLogicEvent(logicEvent);
        }

        public void RegistEventProcess(ILogicEventListener listener)
        {
            // Registration ignores a listener that is already present by reference. Each listener
            // is therefore held at most once, and the single removal in UnRegistEventProcess drops
            // it completely.
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                if (listener == m_Listeners[i])
                {
                    return;
                }
            }
            m_Listeners.Add(listener);
        }
        public void UnRegistEventProcess(ILogicEventListener listener)
        {
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                if (listener == m_Listeners[i])
                {
                    m_Listeners.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
