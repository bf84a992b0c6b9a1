/*
 * Reveals text at a fractional rate. Update adds m_fCharsPerSecond times the frame time to a float
 * count and shows that many leading characters. Over jumps to the end, and BeOver reports
 * completion.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 打字效果：挂在 UILabel 上，把一句话逐字显示出来
    /// </summary>
    public class AutoType : MonoBehaviour
    {
        /// <summary>
        /// 每秒显示的字数
        /// </summary>
        public float m_fCharsPerSecond = 20f;

        private string m_sContent = string.Empty;
        private float m_fShownChars;
        private UILabel m_kLabel;

        /// <summary>
        /// 从头开始逐字显示一句话
        /// </summary>
        public void Reset(string sContent)
        {
            m_sContent = sContent == null ? string.Empty : sContent;
            m_fShownChars = 0f;
            ShowText(0);
        }

        /// <summary>
        /// 这句话是否已全部显示
        /// </summary>
        public bool BeOver()
        {
            // Truncates the count, so 3.9 shown characters counts as 3. An empty string is over at
            // once.
            return (int)m_fShownChars >= m_sContent.Length;
        }

        /// <summary>
        /// 立即显示整句话
        /// </summary>
        public void Over()
        {
            m_fShownChars = m_sContent.Length;
            ShowText(m_sContent.Length);
        }

        private void Update()
        {
            if (BeOver())
            {
                return;
            }
            // At 20 per second and 0.05 seconds a frame, one character appears per frame. Min
            // keeps the count from passing the text length.
            m_fShownChars = Mathf.Min(m_fShownChars + m_fCharsPerSecond * Time.deltaTime, m_sContent.Length);
            ShowText((int)m_fShownChars);
        }

        private void ShowText(int nLength)
        {
            if (m_kLabel == null)
            {
                m_kLabel = GetComponent<UILabel>();
            }
            if (m_kLabel != null)
            {
                m_kLabel.text = m_sContent.Substring(0, nLength);
            }
        }
    }
}
