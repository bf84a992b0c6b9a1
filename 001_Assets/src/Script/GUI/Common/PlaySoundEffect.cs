/*
 * Plays the named sound effect, ClickSound unless changed, when the object receives its OnClick
 * message.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 挂在可点击的界面物体上：点击时播放按钮音效
    /// </summary>
    public class PlaySoundEffect : MonoBehaviour
    {
        public string m_sSoundName = "ClickSound";

        void OnClick()
        {
            SoundManager.instance.PlaySoundEffect(m_sSoundName);
        }
    }
}
