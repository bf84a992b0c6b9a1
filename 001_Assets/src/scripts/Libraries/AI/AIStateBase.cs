/*
 * Base for AI states: it keeps the owning AIController in the FSM's USER_DATA slot as AI_PROXY,
 * and its HandleAICommand does nothing by default.
 */
using UnityEngine;
namespace AssemblyCSharp
{
	public class AIStateBase:SimpleFSMStateBase
	{
		public AIStateBase()
		{
		}
		~AIStateBase()
		{
			
		}

        public virtual void HandleAICommand(AICommand kAiCommand)
		{
		}
		public AIController AI_PROXY
		{
			get
			{
                return (AIController)USER_DATA;
			}
			set
			{
				USER_DATA = value;
			}
		}
	}
}
