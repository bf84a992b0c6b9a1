/*
 * A time-limited effect. Init stores the parameters, zeroes the elapsed time and, when
 * m_effectName is set, asks EffectManager to instantiate that effect. Update adds the frame time
 * and asks TextureEffectHelper to remove this effect once m_fMaxLifeTime is reached.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 纹理特效的初始化参数
    /// </summary>
    public class TEInitParaBase
    {
    }

    /// <summary>
    /// 纹理特效: 由TextureEffectHelper每帧更新, 到达最长时间后移除
    /// </summary>
    public class TextureEffect
    {
        protected string m_effectName = string.Empty;
        protected float m_flifeTime = 0f;
        protected float m_fMaxLifeTime = 0f;
        protected TEInitParaBase m_kInitPara;

        public TextureEffect()
        {
        }

        public virtual void Init(TEInitParaBase para)
        {
            m_kInitPara = para;
            m_flifeTime = 0f;
            if (!string.IsNullOrEmpty(m_effectName))
            {
                EffectManager.instance.InstantiateEffect(m_effectName, false);
            }
        }

        public virtual void Update()
        {
            m_flifeTime += BtDateTime.DeltaTime;
            // A max lifetime of 0 or less never expires. Example: with a max of 1.0 and a delta of
            // 0.25 per frame, removal is requested on the fourth Update.
            if (m_fMaxLifeTime > 0f && m_flifeTime >= m_fMaxLifeTime)
            {
                TextureEffectHelper.Instance.RemoveTextEffect(this);
            }
        }

        public virtual void Release()
        {
            m_kInitPara = null;
        }
    }
}
