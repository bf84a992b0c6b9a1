/*
 * Client FSM that raises deactivate, change and activate events before handing each transition to
 * SimpleFSM.
 */
using System;
namespace AssemblyCSharp
{
	public class ClientFSM : SimpleFSM
	{
		public event Action<int> OnStateActive;

		public event Action<int, int> OnStateChanged;

		public event Action<int> OnStateDeactive;

		public ClientStateBase CUR_STATE
		{
			get
			{
				return (ClientStateBase)base.CUR_STATE;
			}
		}

		public override bool GotoState(int nState)
		{
			// -1 stands for no previous state. The events fire in the order Deactive(old),
			// Changed(old, new), Active(new), all before base.GotoState. Handlers therefore still
			// see the old CUR_STATE, and the events fire whatever the transition returns.
			int arg = -1;
			if (this.CUR_STATE != null)
			{
				arg = this.CUR_STATE.STATE;
			}
			if (this.OnStateDeactive != null)
			{
				this.OnStateDeactive(arg);
			}
			if (this.OnStateChanged != null)
			{
				this.OnStateChanged(arg, nState);
			}
			if (this.OnStateActive != null)
			{
				this.OnStateActive(nState);
			}
			return base.GotoState(nState);
		}
	}
}
