// Replacement for the network library: base of the game's message handlers (global namespace, as its callers use it).
using System.Collections.Generic;
using TorteVia_Mobile_NETLIB;

public class CClientHandleMessage
{
    public delegate void OnHandleOneMessage(CNetRecvMsg msg);

    /// <summary>Message type full name ("vallerel.X") to its handler; the subclasses fill it.</summary>
    protected Dictionary<string, OnHandleOneMessage> m_MsgHandleMap = new Dictionary<string, OnHandleOneMessage>();

    /// <summary>Calls the handler registered for the message's name; false when there is none.</summary>
    public bool HandleMessage(CNetRecvMsg msg)
    {
        OnHandleOneMessage dHandle;
        if (!m_MsgHandleMap.TryGetValue(msg.p_sName, out dHandle))
        {
            return false;
        }
        dHandle(msg);
        return true;
    }
}
