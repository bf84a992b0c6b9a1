/*
 * Holds a named size definition: an X length and a Y range.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class EffectSizeDefine
	{
		public float m_fXLength;
		public Vector2 m_kYRange = Vector2.zero;

		public EffectSizeDefine()
		{
		}
	}
}
