/*
 * Sends the two mental-practice requests to the server, and right after each send, without waiting
 * for a reply, raises the XinFa combat-power-changed event.
 */
using UnityEngine;
using AssemblyCSharp;
using vallerel;

public class XinFaMgr
{
    public void SendMentalPracticeRequestMsg(uint uAtlasIndex)
    {
        C2S_MentalPractice_Request msg = new C2S_MentalPractice_Request();
        msg.uAtlas = uAtlasIndex;
        NetWorkMgr.NetWork.SendNetMessage(msg);
        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.XinFa);
    }

    public void SendMentalRefinementRequestMsg(uint uAtlasIndex, uint uAcupointIndex)
    {
        C2S_MentalRefinement_Request msg = new C2S_MentalRefinement_Request();
        msg.uAtlas = uAtlasIndex;
        msg.uAcupoint = uAcupointIndex;
        NetWorkMgr.NetWork.SendNetMessage(msg);
        EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.XinFa);
    }
}
