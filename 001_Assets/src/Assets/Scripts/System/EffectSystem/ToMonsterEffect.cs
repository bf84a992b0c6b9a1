/*
 * Defines an init-parameter type holding two players and a texture effect that uses them. Init
 * stores both players, lets the base class set up, and then plays a fog effect at the first
 * player's place. It then resets the lifetime counter to 0 with a 1.7 second maximum. Update and
 * Release only defer to the base class.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class TEToMonsterInitPara:TEInitParaBase
    {
        public Player player;
        public Player otherPlayer;
    }

    public class ToMonsterEffect:TextureEffect
    {
        protected Player m_player;
        protected Player m_otherPlayer;

        protected Transform m_firstTransform;
        protected Transform m_secondTransform;

        protected Light m_light;

        public ToMonsterEffect()
        {

        }

        public override void Init(TEInitParaBase para)
        {
            m_effectName = GameConfig.EFFECT_HUAMO;
            // A para of any other TEInitParaBase subtype makes this cast throw. A null para casts
            // to null, and then the next line throws.
            TEToMonsterInitPara initPara = (TEToMonsterInitPara)para;
            m_player = initPara.player;
            m_otherPlayer = initPara.otherPlayer;
            base.Init(para);

            EffectManager.instance.PlayEffect(m_player.p_uID, GameConfig.EFFECT_HUAMO_FOG,false,1,false,2.6f,Vector3.zero,EffectManager.EffectMode.EM_POS,string.Empty, m_player.p_kEntityObject.p_kPlace,true,EffectManager.EffectType.ET_DEFAULT,1f);

            // These are assigned after base.Init, so they overwrite anything the base put in these
            // fields.
            m_flifeTime = 0;
            m_fMaxLifeTime = 1.7f;
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Release()
        {
            base.Release();
        }
    }
}
