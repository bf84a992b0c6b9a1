/*
 * Keeps one lazily created, shared list of running texture effects. Play initialises an effect
 * with its parameters and then adds it to the list. Update ticks every listed effect once per
 * call, in list order. RemoveTextEffect takes an effect out of the list before calling its
 * Release, so a released effect is no longer ticked.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class TextureEffectHelper
    {
        private static TextureEffectHelper _singleton;

        private List<TextureEffect> m_TextureEffectList = new List<TextureEffect>();

        public static TextureEffectHelper Instance
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new TextureEffectHelper();
                }
                return _singleton;
            }
        }

        public TextureEffectHelper()
        {
        }

        public void RemoveTextEffect(TextureEffect eff)
        {
            m_TextureEffectList.Remove(eff);
            eff.Release();
        }

        public void Update()
        {
            if (m_TextureEffectList.Count > 0)
            {
                int i = 0;
                // Count is read again on each pass, so an effect added to the list during this
                // loop is ticked in the same pass.
                for (; i < m_TextureEffectList.Count; i++)
                {
                    m_TextureEffectList[i].Update();
                }
            }
        }

        public void Play(TextureEffect eff, TEInitParaBase para = null)
        {
            // Init runs before Add, so Play never puts an effect into the list before it has been
            // set up.
            eff.Init(para);
            m_TextureEffectList.Add(eff);
        }
    }
}
