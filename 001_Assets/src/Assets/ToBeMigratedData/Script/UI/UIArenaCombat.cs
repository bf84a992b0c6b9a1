/*
 * Plays the arena panel's animation on open and sets m_beginCombat once, on the first frame the
 * animation is no longer playing.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    class UIArenaCombat : UILogicBase
    {
        public static string assetUrl = "UI/UIArenaCombat.zwres";

        private Animation m_animation;
        private bool m_beginCombat = false;

        void Start()
        {
            m_animation = transform.Find("Camera/Anchor/Panel_ArenaCombat").gameObject.animation;
            BeginUi(gameObject);
        }

        void Update()
        {
            // Once set, the flag skips the check on every later frame.
            if(!m_beginCombat)
            {
                if(!m_animation.isPlaying)
                {
                    m_beginCombat = true;           
                }
            }
        }
    }
}
