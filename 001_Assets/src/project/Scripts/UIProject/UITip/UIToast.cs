/*
 * Shows short text toasts that fade out, timed each frame by m_StandTime and m_ChangeTime in
 * Update. ShowToast replaces the current text at once and drops any queued text. ShowGetItemToast
 * queues item messages, showing the first one at once with an effect; SetString later advances to
 * the next one. A toast stands for STAND_TIME1 seconds and then fades label and background to
 * clear over CHANGE_TIME. When more text is waiting, the fade starts after STAND_TIME2 instead.
 * When nothing is left, the UI is closed through UIMgr.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIToast : UILogicBase
    {
        public static string assetUrl = "UI/UIToast.zwres";
        private Transform m_MainPanel;
        private Transform m_bg;
        private UILabel   m_lblToast;

        private GameObject m_EffectGo;

        /// <summary>
        /// Cleared only by ShowGetItemToast; once false, later item texts are only queued and are
        /// shown when Update calls SetString.
        /// </summary>
        private uint m_Count;

        private float m_StandTime;
        private float m_ChangeTime;
        private const float STAND_TIME1 = 0.6f;
        private const float STAND_TIME2 = 0.4f;
        private const float CHANGE_TIME = 0.3f;

        private Color m_LabelColor;
        private Color m_SpriteColor;

        bool m_IsFirstStr = true;

        private System.Collections.Generic.List<string> m_StrList = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Caches the label and background colours as set in the prefab, so that every new toast
        /// can restore them after a fade.
        /// </summary>
        private void Awake()
        {
            m_MainPanel = transform.FindChild("Camera/Anchor/Panel");
            m_bg = transform.FindChild("Camera/Anchor/Panel/Spr_Notice");
            m_lblToast = transform.FindChild("Camera/Anchor/Panel/Label_Notice").GetComponent<UILabel>();
            m_LabelColor = m_lblToast.color;
            m_SpriteColor = m_bg.GetComponent<UISprite>().color;
            BeginUi(this.gameObject);
        }

        void Update()
        {
            m_StandTime += Time.deltaTime;

            // Example: 0.15 s into the fade, fDynamicC = 0.15 / 0.3 = 0.5, so both colours are
            // halfway to clear. Color.Lerp clamps any value beyond 1.
            if(m_StandTime > STAND_TIME1)
            {
                m_ChangeTime += Time.deltaTime;
                float fDynamicC = m_ChangeTime / CHANGE_TIME;
                Color kexpColor = Color.Lerp(m_LabelColor, Color.clear, fDynamicC);//颜色
                Color kexpSpriteColor = Color.Lerp(m_SpriteColor, Color.clear, fDynamicC);//背景

                SetColor(kexpColor, kexpSpriteColor);

                if (m_ChangeTime >= CHANGE_TIME && m_StrList.Count > 0)
                {
                    SetString();
                }
                if(m_ChangeTime >= CHANGE_TIME)
                {
                    if (m_StrList.Count <= 0)
                        Close();
                    else
                        SetString();
                }
            }

            // With text waiting, this faster path starts the fade at 0.4 s and switches to the
            // next string after only 0.1 s of fading.
            if(m_StandTime > STAND_TIME2 && m_StrList.Count > 0)
            {
                m_ChangeTime += Time.deltaTime;
                float fDynamicC = m_ChangeTime / CHANGE_TIME;
                Color kexpColor = Color.Lerp(m_LabelColor, Color.clear, fDynamicC);
                Color kexpSpriteColor = Color.Lerp(m_SpriteColor, Color.clear, fDynamicC);
                SetColor(kexpColor, kexpSpriteColor);

                if (m_ChangeTime >= 0.1f && m_StrList.Count > 0)
                {
                    SetString();
                }
                if(m_ChangeTime >= CHANGE_TIME)
                {
                    if (m_StrList.Count <= 0)
                        Close();
                    else
                        SetString();
                }
            }
        }

        /// <summary>
        /// The effect is loaded once, through a callback. After loading, its two quads get render
        /// queue 4300 and its animation plays; later calls reuse the loaded object and replay the
        /// animation.
        /// </summary>
        void PlayEffect(bool isShow)
        {
            if(isShow)
            {
                if(m_EffectGo == null)
                {
                    LoadEffect(GameConfig.EFFECT_JUEJI, m_MainPanel.FindChild("Effect_UI_WuPin_Root_001").gameObject, (go) =>{
                        m_EffectGo = go;
                        
                        UIRenderQueue kRenderQueue = go.transform.FindChild("Effect_UI_ZhanLi_001/Quad_01").GetComponent<UIRenderQueue>();
                        UIRenderQueue kRenderQueue2 = go.transform.FindChild("Effect_UI_ZhanLi_001/Quad_02").GetComponent<UIRenderQueue>();
                        kRenderQueue.renderQueue = 4300;
                        kRenderQueue2.renderQueue = 4300; 
                        m_EffectGo.SetActive(isShow);
                        go.transform.FindChild("Effect_UI_ZhanLi_001").GetComponent<Animation>().Play();
                    });
                }
                else
                {
                    m_EffectGo.SetActive(isShow);
                    m_EffectGo.transform.FindChild("Effect_UI_ZhanLi_001").GetComponent<Animation>().Play();
                }
            }
            else
            {
                if (m_EffectGo != null)
                {
                    m_EffectGo.SetActive(isShow);
                }
            }
        }

        /**
         * 拾取、战利品..弹窗 是必须显示的
         */
        public void ShowGetItemToast(string text)
        {
            // The text is appended and then removed again when it is shown at once, so the queue
            // holds only texts still waiting.
            m_StrList.Add(text);
            if(m_IsFirstStr)
            {
                PlayEffect(true);
                m_StandTime = 0;
                m_lblToast.text = text;
                m_StrList.Remove(text);
                m_IsFirstStr = false;
            }
        }
        
        //一般的toast，比如技能、buff、状态通知...
        public void ShowToast(string text)
        {
            // Hides the item effect and resets both timers and colours, so an item toast in
            // progress is replaced.
            PlayEffect(false);
            m_StrList.Clear();
            m_StandTime = 0f;
            m_ChangeTime = 0f;
            m_lblToast.text = text;
            m_lblToast.color = m_LabelColor;
            m_bg.GetComponent<UISprite>().color = m_SpriteColor;
        }
        /// <summary>
        /// 设置字符串
        /// </summary>
        public void SetString()
        {
            // Reads index 0, so the queue must not be empty; Update calls it only when items are
            // waiting. Resetting both timers starts the new text's stand phase.
            PlayEffect(true);
            m_ChangeTime = 0f;
            m_StandTime = 0f;
            m_lblToast.text = m_StrList[0];
            m_StrList.Remove(m_StrList[0]);
            m_lblToast.color = m_LabelColor;
            m_bg.GetComponent<UISprite>().color = m_SpriteColor;
        }
        /// <summary>
        /// 文本和背景图的颜色
        /// </summary>
        private void SetColor(Color LabelColor,Color SpriteColor)
        {
            m_lblToast.color = LabelColor;
            m_bg.GetComponent<UISprite>().color = SpriteColor;
        }

        private void Close()
        {
            UIMgr.instance.CloseUi<UIToast>();
        }
    }
}
