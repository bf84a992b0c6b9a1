/*
 * Tints a particle glow: SetGodForEffect clones a material loaded from Resources, sets the clone's
 * _TintColor to the given colour and makes it the only material of this object's
 * ParticleSystemRenderer.
 */
namespace AssemblyCSharp
{
	using System;
	using UnityEngine;

	public partial class OutGolw :MonoBehaviour {
	#region MonoBehaviour
		void Start () {
		}

	void Update () {
	}
	#endregion

        #region 设置光效材质
        public void SetGodForEffect(Color outColor)
        {
            UnityEngine.Object testobj = Resources.Load("God/Effect_OutGolw_01");
            Material mat = UnityEngine.Object.Instantiate(testobj) as Material;
            mat.SetColor("_TintColor", outColor);
            ParticleSystemRenderer psr = GetComponent<ParticleSystemRenderer>();
            psr.materials = new Material[] { mat };
        }
        #endregion
	}
}
