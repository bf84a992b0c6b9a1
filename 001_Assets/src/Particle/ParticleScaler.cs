/*
 * Each frame the component compares particleScale with the scale it last applied. When the two
 * differ, it multiplies the start size and start speed of every child particle system by their
 * ratio, and the transform too when alsoScaleGameobject is set, so repeated changes compound
 * instead of restarting from the prefab values.
 */
using UnityEngine;

/// <summary>
/// 特效缩放: particleScale改变时按比例缩放粒子特效, alsoScaleGameobject时同时缩放GameObject
/// </summary>
public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1.0f;
	public bool alsoScaleGameobject = true;

	private float m_fAppliedScale = 1.0f;

	void Start()
	{
		ApplyScale();
	}

	void Update()
	{
		if (particleScale != m_fAppliedScale)
		{
			ApplyScale();
		}
	}

	private void ApplyScale()
	{
		// A zero applied scale cannot be divided by, so the new scale is only recorded and nothing
		// is resized.
		if (m_fAppliedScale == 0f)
		{
			m_fAppliedScale = particleScale;
			return;
		}
		// For example, going from 2 to 3 gives a ratio of 1.5, so a start size of 4 becomes 6.
		float fRatio = particleScale / m_fAppliedScale;
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].startSize *= fRatio;
			particles[i].startSpeed *= fRatio;
		}
		if (alsoScaleGameobject)
		{
			transform.localScale = transform.localScale * fRatio;
		}
		m_fAppliedScale = particleScale;
	}
}
