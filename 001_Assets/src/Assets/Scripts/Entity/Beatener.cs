/*
 * Gives a performing entity the ability to take hits: it tracks current and maximum HP, applies
 * damage, picks a reaction sequence and buffs for each blow, and stages death. HP changes locally
 * only after SetHandleDamageSelf, reached through RecoverHP, has enabled it. HandleDamage then
 * subtracts, fires HP-threshold actions once each, and starts Die when HP falls below zero. A
 * false life state runs the PerformDie coroutine, which plays sq_die, then calls Disappear and
 * later AfterDisappear.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using vallerel;
using AssemblyCSharp;

namespace AssemblyCSharp
{
    public class Beatener: Performer
    {
	    // 受击类型
        protected Damage_Type m_eDamageType;
		private bool m_bInSequenceSpeedTargetPauseState = false;
		
		const float RECOVER_HP_SUSTAINED_PERIOD = 2.0f;
		
		public float m_fHP;
		bool m_bHandleDamage = false;
		// 仇恨表
		public Dictionary<uint, float> m_kDamageShareTable = new Dictionary<uint, float>();
		/// <summary>
		/// HP threshold mapped to a one-shot action; HandleDamage runs and removes an entry the
		/// first time a hit takes HP from above its key to at or below it.
		/// </summary>
		Dictionary<float, System.Action> m_dHPBelowTable = new Dictionary<float, System.Action>();
		float m_fMAXHP;
		/// <summary>
		/// Result kinds this beatener accepts; EFFECT, DAMAGE and BEHAVE start enabled, and
		/// SetBeatenReactState toggles BEHAVE alone.
		/// </summary>
		List<BeatenResultType> m_aBeatenResultType = new List<BeatenResultType>();
		private float m_fBeforeRecoverHPTime;
		
		// 是否可以被伤害
		public bool m_bAbleDamage = true;
		
		public Beatener(string sTemplate):base(sTemplate)
		{
			m_aBeatenResultType.Add(BeatenResultType.EFFECT);
			m_aBeatenResultType.Add(BeatenResultType.DAMAGE);
			m_aBeatenResultType.Add(BeatenResultType.BEHAVE);
		}
		
		public Damage_Type p_eDamageType
		{
			get{ return m_eDamageType; }
			set{ m_eDamageType = value; }
		}
		
		public bool p_bInSequenceSpeedTargetPauseState
		{
			set{ m_bInSequenceSpeedTargetPauseState = value; }
			get{ return m_bInSequenceSpeedTargetPauseState; }
		}
		
		/// <summary>
		/// Only BEHAVE is toggled; the Contains checks keep it from being listed twice, and
		/// re-adding appends it after the other kinds.
		/// </summary>
		public void SetBeatenReactState( bool bReact )
		{
			if(bReact)
			{
				if(!m_aBeatenResultType.Contains(BeatenResultType.BEHAVE))
				{
					m_aBeatenResultType.Add(BeatenResultType.BEHAVE);
				}
			}
			else
			{
				if(m_aBeatenResultType.Contains(BeatenResultType.BEHAVE))
				{
					m_aBeatenResultType.Remove(BeatenResultType.BEHAVE);
				}
			}
		}
		
        public override void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            base.GetPrecacheResource(kPrecacheResourceTable);
            if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.TOWN_ID)
			{
				SequenceTable oSequenceTable = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
				SequenceValue oSequenceValue = oSequenceTable.GetSequenceValue("sq_beiji",this);
				oSequenceValue.GetPrecacheResource(kPrecacheResourceTable);
				oSequenceValue = oSequenceTable.GetSequenceValue("sq_daodi",this);
				oSequenceValue.GetPrecacheResource(kPrecacheResourceTable);
			}
        }
        /// <summary>
        /// Revival refills HP through RecoverHP and plays sq_daodiqishen; for ZWPlayerData it also
        /// calls PlayerFuHuo and adds buff 9906 on SelfPlayer. Death starts PerformDie on
        /// GameClient. The event center is notified either way.
        /// </summary>
        protected override void OnAlterLifeState(bool bAlive)
		{
            base.OnAlterLifeState(bAlive);
            if (bAlive)
            {
				RecoverHP();
                if (this.Data is ZWPlayerData)
                {
                    GameClient.Instance.SelfPlayer.IDemonStateMgr.PlayerFuHuo();
                    GameClient.Instance.SelfPlayer.Data.p_kBuffSystem.p_kBuffSet.AddBuff(9906, GameClient.Instance.SelfPlayer, GameClient.Instance.SelfPlayer, BERepeatAddOperate.Replace);
                }

				PerformSequence("sq_daodiqishen", 0.0f);
            }
            else
            {
				GameClient.Instance.StartCoroutine(PerformDie());
            }
			p_kEventCenter.OnAlterLifeState( bAlive);
        }
		
		/// <summary>
		/// Waits out any sq_daodi and plays sq_die. After 0.75 s it clears buffs, calls Disappear
		/// and plays the die sound, then after 1.5 s more calls AfterDisappear unless the template
		/// is GUILD_BOSS_HAG.
		/// </summary>
		IEnumerator PerformDie()
		{
			m_kPerformerObject.ClearAllSequenceGameObject();
			// Yields a frame at a time only while sq_daodi is within its animation time, so
			// sq_daodi finishes before sq_die replaces it.
			while(true)
			{
				string sSequenceName = string.Empty;
				if(m_kPerformerObject.p_sCurrentSequenceName != null && m_kPerformerObject.p_sCurrentSequenceName != string.Empty)
				{
					sSequenceName = m_kPerformerObject.p_sCurrentSequenceName;
				}
				bool bSequenceOverAnimateTime = m_kPerformerObject.BeSequenceOverAnimateTime();
				if(sSequenceName == "sq_daodi" && bSequenceOverAnimateTime == false)
				{
					yield return 1;
				}
				else
				{
					break;
				}
			}
			PerformSequence("sq_die", 0.0f);
			yield return new WaitForSeconds(0.75f);
			ActorData oActorData = Data as ActorData;
			if(oActorData != null)
			{
				oActorData.p_kBuffSystem.p_kBuffSet.ClearBuff();
			}
			Disappear();
			SoundManager.instance.PlayCategorySoundEffect("Die", this);

			yield return new WaitForSeconds(1.5f);
			if(m_kEntityObject != null)
			{
				if(m_kEntityObject.p_kEntity.p_sEntityTemplate != GlobalVars.GUILD_BOSS_HAG)
				{
					AfterDisappear();
				}				
			}			
		}
		
		/// <summary>
		/// Only non-boss monsters and players other than SelfPlayer get a death effect; everyone
		/// else just loses the shadow.
		/// </summary>
		protected virtual void Disappear()
		{
			if(m_kEntityObject == null)
			{
				return;
			}
			p_kPerformerObject.SetShadow( false );
			if(((this as Monster) != null && ((Monster)this).p_eMonsterType != MonsterType.BOSS)
				|| ((this as Player) != null && this != GameClient.Instance.SelfPlayer))
			{
				BeatingExplodeEffectTable oBeatingExplodeEffectTable = Singleton<DataTableMgr>.Instance.GetDataTable<BeatingExplodeEffectTable>(DataTableName.BEATING_EXPLODE_EFFECT_TABLE);
				// Only damage types with a die effect in the table take the explode branch, and
				// the loader registers only CRIT and EXPOSEARMORANDCRIT; all others fade out over
				// 1.5 s with the ghost effect.
				BeatingExplodeEffectValue oBeatingExplodeEffectValue = oBeatingExplodeEffectTable.GetDieExplodeEffect(m_eDamageType);
				if(oBeatingExplodeEffectValue != null)
				{
					string sResource = oBeatingExplodeEffectValue.m_sResource;
					m_kEntityObject.p_bActive = false;
					Transform oSceneEffectSet = GameClient.Transform.Find("GameObjectTemplateSet/GenericTemplateSet");
					// Transform.Find treats '/' as a hierarchy separator, so switching to '\'
					// makes the whole resource path match one child's name under
					// GenericTemplateSet.
					string sNewPath = sResource.Replace("/","\\"); 
					Transform oEffectTransform = oSceneEffectSet.Find(sNewPath);
					
					if(oEffectTransform != null)
					{
						GameObject effectObj = Object.Instantiate(oEffectTransform.gameObject) as GameObject;
						effectObj.transform.parent = GameClient.Transform.Find("SceneEffectSet");
						
						effectObj.transform.position = m_kEntityObject.GetNode("Bip01").position;
						Object.Destroy(effectObj, oBeatingExplodeEffectValue.m_fLifeTime);
					}
				}
				else
				{
					((MovableEntityObject)m_kEntityObject).ChangeAlpha(0.0f,1.5f);
					EffectManager.instance.PlayEffect(this.p_uID, GameConfig.EFFECT_GHOST, false, 
		                1, false, 1, Vector3.zero, EffectManager.EffectMode.EM_POS, string.Empty, p_kEntityObject.p_kPlace, true);
				}
			}
		}
		
		/// <summary>
		/// SelfPlayer is never destroyed here; any other entity is removed by the world on the next
		/// frame.
		/// </summary>
		protected virtual void AfterDisappear()
		{
			if(this != GameClient.Instance.SelfPlayer)
			{
				GameClient.Instance.p_kWorld.DestroyEntityNextFrame(m_uID);
			}
		}
		
        // 暂时通用
        public virtual List<BeatenResultType> OnBeaten(DamageInfo kDamageInfo, BeatingBehaveValue kBeatingBehaveValue, Attacker kAttacker)
        {
			List<BeatenResultType> aBeatenResultType =  p_aBeatenResultType;
			// A reaction sequence plays if reactions are allowed or if the hit pauses the target's
			// sequence speed.
			if( 	aBeatenResultType.Contains( BeatenResultType.BEHAVE ) ||
					kBeatingBehaveValue.m_eBeatenerSequenceSpeedOperateType == SequenceSpeedOperateType.PAUSE)
			{
				if(kBeatingBehaveValue != null )
				{
					string sCurrentSequenceName = m_kPerformerObject.p_sCurrentSequenceName;
					bool bSequenceOverAnimateTime = m_kPerformerObject.BeSequenceOverAnimateTime();
					bool bNormalDamage = kDamageInfo.DamageType == Damage_Type.NORMAL;
					Monster oMonster = this as Monster;
					// Bosses always play sq_beiji. A target already in sq_daodi hit by NORMAL
					// damage replays sq_daodi with 0.5 instead of 0. Otherwise NORMAL and FROZEN
					// play sq_beiji, LIE plays sq_daodi, and other behave types play nothing.
					if(oMonster != null && oMonster.p_eMonsterType == MonsterType.BOSS)
					{
						PerformSequence("sq_beiji", 0.0f);
					}
					else if(sCurrentSequenceName == "sq_daodi" && bNormalDamage == true)
					{
						PerformSequence("sq_daodi", 0.5f);
					}
					else if(kBeatingBehaveValue.m_eBeatenBehaveType == BeatenerBehaveType.NORMAL)
					{
						PerformSequence("sq_beiji", 0.0f);
					}
					else if(kBeatingBehaveValue.m_eBeatenBehaveType == BeatenerBehaveType.FROZEN)
					{
						PerformSequence("sq_beiji", 0.0f);
					}
					else if(kBeatingBehaveValue.m_eBeatenBehaveType == BeatenerBehaveType.LIE)
					{
						PerformSequence("sq_daodi", 0.0f);
					}
				}
			}
			
			if(kBeatingBehaveValue.m_aBuffID.Count != 0)
			{
				if ((this is Player) && p_kPerformerObject.p_sCurrentSequenceName.Equals("sq_daodi"))
				{
					
				}
				else
				{
					bool bAddBuff = true;
					// An empty school list means no restriction; otherwise the target's schooltype
					// attribute must appear in it.
					if(kBeatingBehaveValue.m_aBuffBeatenerSchoolType.Count > 0)
					{
						string sSchoolType = string.Empty;
						DynamicAttribute oDynamicAttribute = this.Data.GetAttribute("schooltype");
						if(oDynamicAttribute != null)
						{
							sSchoolType = oDynamicAttribute.AttributeValue.AsString();
						}
						if(!kBeatingBehaveValue.m_aBuffBeatenerSchoolType.Contains(sSchoolType))
						{
							bAddBuff = false;
						}
					}
					// Rates of 1 or more skip the roll. For example, with rate 0.3 a roll of 0.5
					// rejects the buffs and a roll of 0.2 keeps them.
					if(kBeatingBehaveValue.m_fBuffRate < 1.0f)
					{
						float fRate = Random.Range(0.0f,1.0f);
						if(fRate > kBeatingBehaveValue.m_fBuffRate)
						{
							bAddBuff = false;
						}
					}
					
					// 死亡无法加
					if(!m_bAlive)
					{
						bAddBuff = false;
					}
					
					if(bAddBuff)
					{
						ActorData oActorData = this.Data as ActorData;
						if(oActorData != null)
						{
							for(int i=0; i < kBeatingBehaveValue.m_aBuffID.Count; i++)
							{
								oActorData.p_kBuffSystem.p_kBuffSet.AddBuff(kBeatingBehaveValue.m_aBuffID[i],this,kAttacker,BERepeatAddOperate.Replace);
							}
						}
						// When m_bInStunState is set and BEHAVE is not allowed, the target is
						// switched to Idle and the idle sequence after the buffs are added.
						if(m_bInStunState && aBeatenResultType.Contains( BeatenResultType.BEHAVE ) == false )
						{
							MovableEntity me = this as MovableEntity;
							if(me != null)
							{
								me.Idle();
							}
							PerformSequence( "idle", 0.0f );
						}
					}
				}
			}
            return aBeatenResultType;
        }
		
		/// <summary>
		/// The getter builds a new list of this beatener's kinds that the performer object also
		/// allows, in this list's order; the setter replaces this list wholesale.
		/// </summary>
		public List<BeatenResultType> p_aBeatenResultType
		{
	        set{ m_aBeatenResultType = value; }
			get
			{
				List<BeatenResultType> aBeatenResultType = new List<BeatenResultType>();
				List<BeatenResultType> aResultType = p_kPerformerObject.p_aBeatenResultType;
				for(int i=0;i<m_aBeatenResultType.Count;i++)
				{
					if(aResultType.Contains(m_aBeatenResultType[i]))
					{
						aBeatenResultType.Add(m_aBeatenResultType[i]);
					}
				}
				return aBeatenResultType;
			}
		}
		
		public void RegisterHPBelowTable(float fHP,System.Action dAction)
		{
			m_dHPBelowTable[fHP] = dAction;
		}
		
		/// <summary>
		/// True means the hit was consumed, either applied or ignored. It is ignored while
		/// undamageable, after the dungeon ends, when dead or already below zero HP, or for a
		/// monster without active AI. False only when local damage was never enabled.
		/// </summary>
		public override bool HandleDamage(float fDamage,uint uAttackerID)
		{
			if(m_bAbleDamage == false)
			{
				return true;
			}
			if(GameClient.Instance.p_kWorld.p_eGameStateType == GameStateType.DUNGEON_OVER)
			{
				return true;
			}

			if(m_bHandleDamage)
			{
				if(m_bAlive)
				{
					if(m_fHP < 0)
					{
						return true;
					}
					
					Monster oMonster = this as Monster;
					if(oMonster != null)
					{
						if(oMonster.AICONTROLLER == null || oMonster.AICONTROLLER.OnActive == false)
						{
							return true;
						}
					}
					float fBeforeHP = m_fHP;
					m_fHP -= fDamage;
					
					// Only the first crossed threshold fires per hit, and breaking right after
					// Remove stops the loop over the changed dictionary. A would-be lethal hit is
					// held at the threshold: HP 100, threshold 50 and damage 150 gives -50, the
					// action runs, HP becomes 50 and no death follows.
					foreach(var kValuePair in m_dHPBelowTable)
					{
						float fHPKey = kValuePair.Key;
						if(fBeforeHP > fHPKey && m_fHP <= fHPKey)
						{
							if(kValuePair.Value != null)
							{
								kValuePair.Value();
							}
							m_dHPBelowTable.Remove(fHPKey);
							if(m_fHP < 0)
							{
								m_fHP = fHPKey;
							}
							break;
						}
					}
					// Death needs HP strictly below zero; a hit leaving exactly 0 does not start
					// Die.
					if(m_fHP < 0)
					{
						
						GameClient.Instance.StartCoroutine(Die(uAttackerID));
					}

					GameClient.Instance.p_kWorld.OnEntityHPChange(m_uID, m_fHP, fBeforeHP);
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Server-owned entities only send C2S_EntityDie with their ID; client-side entities set
		/// their own life state to dead through the world and yield one frame.
		/// </summary>
		public IEnumerator Die(uint uKillerID)
		{
			bool bIsClientEntity = GameClient.Instance.p_kWorld.p_kEntityManager.BeClientEntity(m_uID);
			if(bIsClientEntity == false)
			{
				vallerel.C2S_EntityDie kMessage = new vallerel.C2S_EntityDie();
				kMessage.entity_id = m_uID;
				NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_EntityDie>(kMessage);
			}
			else
			{
				GameClient.Instance.p_kWorld.SetEntityLifeState( m_uID,false );
				yield return 1;
			}
		}
		
		public float p_fHP
		{
			set { m_fHP = value; }
			get { return m_fHP; }
		}

		
		public float p_fMaxHP
		{
			get { return m_fMAXHP; }
		}



		
		/// <summary>
		/// Turns on local damage and starts at full health: both current and maximum HP become fHP.
		/// </summary>
		public void SetHandleDamageSelf(float fHP)
		{
			m_bHandleDamage = true;
			m_fHP = fHP;
			m_fMAXHP = fHP;
		}
		
		/// <summary>
		/// ZWPlayerData reads hpmax as a compound attribute and other data as a dynamic one;
		/// without an hpmax value nothing changes.
		/// </summary>
		public void RecoverHP()
		{
			if(this.Data is ZWPlayerData)
			{
				ZWPlayerData playerData = this.Data as ZWPlayerData;
				Variable hpmaxVar = playerData.GetCompoundAttribute("hpmax");
				if(hpmaxVar != null)
				{
					float hpmax = hpmaxVar.AsFloat();
					SetHandleDamageSelf( hpmax );
				}
			}
			else
			{
                DynamicAttribute oHPMaxDynamicAttribute = this.Data.GetAttribute("hpmax");
				if(oHPMaxDynamicAttribute != null)
				{
					float fHPMax = oHPMaxDynamicAttribute.AttributeValue.AsFloat();
					SetHandleDamageSelf( fHPMax );
				}
			}
		}

        public override void InitData()
        {
            base.InitData();
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
        }
		
		/// <summary>
		/// Only the upper bound is clamped, and the event and popup get the requested amount: with
		/// max 1000, HP 950 and +100, HP becomes 1000 while fHP stays 100.
		/// </summary>
		public void ChangeHPInDose(float fHP)
		{
			float fBeforeHP = m_fHP;
			this.m_fHP += fHP;
			if(this.m_fHP > this.m_fMAXHP)
			{
				this.m_fHP = this.m_fMAXHP;
			}
			EventCenter.Instance.OnEntityHPChange(this, this.m_fHP, fBeforeHP, this.m_fMAXHP);
			Transform oTransform = m_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
			if(oTransform != null)
			{
				Vector3 vPos = oTransform.position;
				EventCenter.Instance.RecoverHPInDose(fHP,vPos,this);
			}
		}
		
		public void RecoverHPRateInDose(float fHPRate)
		{
			float fIncrease = this.m_fMAXHP * fHPRate;
			ChangeHPInDose(fIncrease);
		}
		public void ReduceHPRateInDose(float fHPRate)
		{
			float fIncrease = this.m_fMAXHP * fHPRate;
			HandleDamage(-fIncrease, 0);
		}
		
		/// <summary>
		/// Multiplies rather than adds: factor 1.2 turns 1000 into 1200, and current HP is
		/// unchanged.
		/// </summary>
		public void AddMaxHP(float fHPRate)
		{
			this.m_fMAXHP = this.m_fMAXHP * fHPRate;
		}
		
    }
}
