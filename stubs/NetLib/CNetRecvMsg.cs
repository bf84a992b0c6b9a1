// Replacement for the network library: one received message, its type name and protobuf bytes.
namespace TorteVia_Mobile_NETLIB
{
    public class CNetRecvMsg
    {
        private string m_sName;
        private byte[] m_aBody;

        public CNetRecvMsg(string sName, byte[] aBody)
        {
            m_sName = sName;
            m_aBody = aBody;
        }

        /// <summary>The message type's full name, e.g. "vallerel.LS2CLoginResult".</summary>
        public string p_sName
        {
            get { return m_sName; }
        }

        /// <summary>The protobuf bytes.</summary>
        public byte[] p_aBody
        {
            get { return m_aBody; }
        }

        public T DeSerializeProtocol<T>()
        {
            return (T)NetFrame.Deserialize(typeof(T), m_aBody);
        }
    }
}
