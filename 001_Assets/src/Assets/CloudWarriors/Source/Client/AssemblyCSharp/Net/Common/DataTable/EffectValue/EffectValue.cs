/*
 * Holds the settings for one screen-effect step. The constructor sets every field to a default,
 * and EffectValueTable then overrides each field whose XML attribute is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public struct EffectValue
	{
		public ShaderEffectMode m_eShaderEffectMode;
		public float m_fTimeLength;
		public Vector4 m_kDivideSize;
		public float m_fNoiseScale;
		public float m_fWaveAmplitude;
		public float m_fWaveFrequency;
		public float m_fAngle;
		public float m_fAlterOverlapTime;
		public float m_fSliderScale;
		public float m_fExplodeLength;

		public bool m_bEffective;

		public SortedDictionary<float, float> m_kProgressTable;

		public float m_fXCenterOffset;

		public float m_fYCenterOffset;

		/// <summary>
		/// Only m_bEffective comes from the caller. A null m_kProgressTable makes
		/// OrganizerProcessor fall back to linear progress, elapsed time divided by lifetime.
		/// </summary>
		public EffectValue(bool bEffective)
		{
			m_bEffective = bEffective;
			m_eShaderEffectMode = ShaderEffectMode.ALTER_EXPLODE;
			m_fTimeLength = 2.0f;
			m_kDivideSize = new Vector4(20, 20, 10, 10);
			m_fNoiseScale = 10;
			m_fWaveAmplitude = 0.2f;
			m_fWaveFrequency = 10;
			m_fAngle = 1.6f;
			m_fAlterOverlapTime = 0.1f;
			m_fSliderScale = 0.2f;
			m_fExplodeLength = 1.0f;
			m_kProgressTable = null;
			m_fXCenterOffset = 0.0f;
			m_fYCenterOffset = 0.0f;
		}
	}
}
