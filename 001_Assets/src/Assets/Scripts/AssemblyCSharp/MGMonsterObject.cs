/*
 * Monster object that deactivates its game object once an alpha change finishes.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class MGMonsterObject : MonsterObject
	{
		public MGMonsterObject()
		{
		}

		protected override void OnChangeAlphaFinished()
		{
			gameObject().SetActive(false);
		}
	}
}
