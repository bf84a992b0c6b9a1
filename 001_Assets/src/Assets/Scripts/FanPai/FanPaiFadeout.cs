/*
 * Adds no behavior to FanPaiEffect: Update only calls the base version, and Start skips it.
 */
using UnityEngine;
using UnityEngine.UI;
namespace AssemblyCSharp
{
	public class FanPaiFadeoutEffect :	FanPaiEffect
	{
		public FanPaiFadeoutEffect ()
		{
		}
		public override void Update()
		{
			base.Update ();
		}
		public override void Start()
		{
		}
	}
}
