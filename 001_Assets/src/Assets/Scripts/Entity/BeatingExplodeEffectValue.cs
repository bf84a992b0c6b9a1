/*
 * One effect entry from the beating explode table: resource path, angle and scale ranges,
 * lifetime, X offset and scale type.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class BeatingExplodeEffectValue
    {
		public string m_sResource;
		public float m_fMinAngle = 0;
		public float m_fMaxAngle = 0;
		public float m_fMinScale = 1;
		public float m_fMaxScale = 1;
		public float m_fLifeTime = 0;
		public float m_fXOffset = 0;
		public ScaleType m_eScaleType;
    }
}
