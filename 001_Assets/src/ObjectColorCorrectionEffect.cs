/*
 * Animates colour-correction parameters on each child material that has an _AdjustColor property.
 * Start caches the renderers and calls Execute. Execute and Reverse set the direction and restart
 * the clock, and Update applies the interpolation until the ratio reaches 1. Forward runs from
 * neutral values (white, low 0, high 1, gamma 1) to TintColor, Low, High and Gamma, and Reverse
 * runs back.
 */
using UnityEngine;
namespace AssemblyCSharp
{
    public class ObjectColorCorrectionEffect : MonoBehaviour
    {
        public Color TintColor = Color.white;

        public float Low;
        public float High = 1.0f;
        public float Gamma = 1.0f;

        /// <summary>
        /// Seconds per run: with 2 and 0.5 seconds elapsed the ratio is 0.25, so forward _InLow is
        /// a quarter of Low.
        /// </summary>
        public float Duration = 1.0f;

        float startTime;

        bool reverse;
        bool running;

        /// <summary>
        /// Cached once in Start, so renderers added later are not affected.
        /// </summary>
        Renderer[] mRenderers;

        // Use this for initialization
        void Start()
        {
            mRenderers = GetComponentsInChildren<Renderer>();

            startTime = Time.time;
            Execute();
        }

        // Update is called once per frame
        void Update()
        {
            if (!running)
            {
                return;
            }

            float ratio = Mathf.Clamp01((Time.time - startTime) / Duration);

            SetColorRatio(ratio);

            // Clamp01 returns exactly 1 once Duration has passed, so this exact comparison ends
            // the run.
            if (ratio == 1)
            {
                running = false;
            }
        }

        /// <summary>
        /// Renderer.materials gives each renderer its own material instances, so shared material
        /// assets stay unchanged; materials without _AdjustColor are skipped.
        /// </summary>
        void SetColorRatio(float ratio)
        {
            for (int i = 0; i < mRenderers.Length; ++i)
            {
                for (int j = 0; j < mRenderers[i].materials.Length; ++j)
                {

                    if (!mRenderers[i].materials[j].HasProperty("_AdjustColor"))
                    {
                        continue;
                    }

                    if (!reverse)
                    {
                        mRenderers[i].materials[j].SetColor("_AdjustColor", Color.Lerp(Color.white, TintColor, ratio));
                        mRenderers[i].materials[j].SetFloat("_InLow", Mathf.Lerp(0, Low, ratio));
                        mRenderers[i].materials[j].SetFloat("_InHigh", Mathf.Lerp(1, High, ratio));
                        mRenderers[i].materials[j].SetFloat("_Gamma", Mathf.Lerp(1, Gamma, ratio));
                    }
                    else
                    {
                        mRenderers[i].materials[j].SetColor("_AdjustColor", Color.Lerp(TintColor, Color.white, ratio));
                        mRenderers[i].materials[j].SetFloat("_InLow", Mathf.Lerp(Low, 0, ratio));
                        mRenderers[i].materials[j].SetFloat("_InHigh", Mathf.Lerp(High, 1, ratio));
                        mRenderers[i].materials[j].SetFloat("_Gamma", Mathf.Lerp(Gamma, 1, ratio));
                    }
                }
            }
        }

        public void Execute()
        {
            reverse = false;
            startTime = Time.time;
            running = true;
        }

        public void Reverse()
        {
            reverse = true;
            startTime = Time.time;
            running = true;
        }

        void OnDestroy()
        {

        }
    }
}
