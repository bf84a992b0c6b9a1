/*
 * Empty class; its only member is a constructor that does nothing.
 */
using UnityEngine;


namespace AssemblyCSharp
{
	public class FanPaiEffectPlayer
	{
		public FanPaiEffectPlayer ()
		{
		}
	}
}
