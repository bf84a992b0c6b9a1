/*
 * Base for client states: each carries a message handler and has empty connection hooks for
 * subclasses to override.
 */
namespace AssemblyCSharp
{
	public abstract class ClientStateBase : SimpleFSMStateBase
	{
		protected CClientHandleMessage m_messageHandler;

		public virtual void OnConnected(bool isSuccessed)
		{
		}

		public virtual void OnDisconnected()
		{
		}
	}
}
