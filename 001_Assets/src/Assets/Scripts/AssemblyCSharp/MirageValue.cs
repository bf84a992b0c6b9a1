/*
 * Holds fade start and end times, a tint and an alpha value.
 */
using UnityEngine;

public class MirageValue
{
	public float m_fBeginFadeTime;

	public float m_fEndFadeTime;

	public Color m_kTint = Color.white;

	public float m_fAlpha = 1f;
}
