// Replacement of NGUI (EventDelegate): a callback kept in a widget's event list and run when the event happens.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private Callback m_kCallback;

    public EventDelegate(Callback call)
    {
        m_kCallback = call;
    }

    public void Execute()
    {
        if (m_kCallback != null)
        {
            m_kCallback();
        }
    }

    // Runs every delegate of the list; a callback may change the list meanwhile.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }

    // Adds the callback unless the list holds it already.
    public static void Add(List<EventDelegate> list, Callback callback)
    {
        // NGUI's Add returns the new EventDelegate and has a one-shot overload; this one returns
        // nothing and has neither.
        if (list != null && callback != null && list.FindIndex(d => d != null && callback.Equals(d.m_kCallback)) < 0)
        {
            list.Add(new EventDelegate(callback));
        }
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        int i = list == null ? -1 : list.FindIndex(d => d != null && callback.Equals(d.m_kCallback));
        if (i < 0)
        {
            return false;
        }
        list.RemoveAt(i);
        return true;
    }
}
