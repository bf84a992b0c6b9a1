/*
 * Holds a camera-shake count, default 0, and amplitude, default 0.05.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class SequenceEffectValue
    {
        public int m_nShakeCameraTimes = 0;

        public float m_fShakeCameraAmplitude = 0.05f;
    }
}
