/*
 * Declares a client state that adds nothing to the base defaults.
 */
using TorteVia_Mobile_NETLIB;
namespace AssemblyCSharp
{
	public class ClientUpdateState : ClientStateBase
	{
		public ClientUpdateState()
		{
		}
	}
}
