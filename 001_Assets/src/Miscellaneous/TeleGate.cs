/*
 * Neutral collision trigger that reports the local player's entry to the world by the gate's own
 * id. The gate id and destination ids come from the scene XML.
 */
using UnityEngine;
using System.Xml;

namespace AssemblyCSharp
{
    public class TeleGate : CollideDetector
    {
        //进入后，传送到指定地图
        public int    m_nGateID;
        public int    m_nToSceneID;
        public int    m_nToGateID;

        /// <summary>
        /// Set by the first Update and never cleared, so any entry reported before the gate has
        /// been updated once is ignored.
        /// </summary>
        private bool m_bReady = false;

        public TeleGate(string sTemplate):
            base(sTemplate)
        {
            p_eAllianceType = AllianceType.NEUTRAL;
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            m_bReady = true;
        }

        public override void ReadSceneFile(XmlElement kXmlElement)
        {
            base.ReadSceneFile(kXmlElement);

            // GetAttribute returns an empty string for a missing attribute, so a missing GateID or
            // ToSceneID throws in int.Parse. ToGateID is optional and stays 0 when absent.
            string sGateID = kXmlElement.GetAttribute("GateID");
            m_nGateID = int.Parse(sGateID);
            string sToSceneID = kXmlElement.GetAttribute("ToSceneID");
            m_nToSceneID = int.Parse(sToSceneID);

            if (kXmlElement.HasAttribute("ToGateID"))
            {
                string sToGateID = kXmlElement.GetAttribute("ToGateID");
                m_nToGateID = int.Parse(sToGateID);
            }
        }

        public override void OnEnter(Entity kOtherEntity)
        {
            if (m_bReady==false)
            {
                return;
            }

            if (kOtherEntity == GameClient.Instance.SelfPlayer)
            {
                GameClient.Instance.p_kWorld.OnSelfPlayerEnterTeleGate(m_uID);
            }
        }

    }
}
