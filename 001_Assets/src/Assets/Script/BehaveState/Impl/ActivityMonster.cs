/*
 * Monster for activity levels that heads toward a target point and raises events when it gets
 * close. Each Update checks two latched conditions against p_kTargetPos. Within 3.5 in the escort
 * dungeon, it fires the escort win. Within 0.5 in any world, it fires OnMoveToTarget. Each fires
 * once until its flag is cleared. Transfer replaces this monster with a newly generated one of
 * another template, carrying over its data, HP, place, target and event center.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ActivityMonster : Monster
    {
		private Vector3		m_vTartgetPos;
		public	bool		m_bMoveToTarget = false;
		public	bool		m_bIsWin = false;

		public	ActivityMonster(string sTemplate)
			: base(sTemplate)
        {
			
        }

		public Vector3 p_kTargetPos
		{
			get{return m_vTartgetPos;}
			set{m_vTartgetPos = value;}
		}

		public override void InitData()
		{
			base.InitData();
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		protected override void InitHeadBoard()
		{
			base.InitHeadBoard();
		}

		public override void Update(float fDeltaTime)
        {
			base.Update(fDeltaTime);
			//是否胜利
			if( GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.ESCORT_DUNGEON_ID
			    && m_bIsWin == false
				&& p_bAlive == true
				&& Vector3.Distance(p_kTargetPos, p_kEntityObject.p_kPlace) < 3.5)
			{
				p_kEventCenter.OnEscortActivityWin();
				m_bIsWin = true;
			}
			//是否移动到目的点
			if(m_bMoveToTarget == false && p_bAlive == true
			   && Vector3.Distance(p_kTargetPos, p_kEntityObject.p_kPlace) < 0.5)
			{
				p_kEventCenter.OnMoveToTarget(p_uID);
				m_bMoveToTarget = true;
			}
        }

		public override void OnEnterScene()
		{
			base.OnEnterScene();
		}

		public override void Transfer(string sEntityTemplate)
        {
			// The transfer flag is set and damage disabled even when HP is below 0; in that case
			// nothing is generated.
			m_bTransfer = true;
			m_bAbleDamage = false;
            if (m_fHP < 0)
            {
                return;
            }

			GameClient.Instance.p_kWorld.GenerateClientEntity(sEntityTemplate, "ActivityMonster", GenerateGameObjectMode.CLONE, null,
               delegate(Entity t_kEntity)
               {					
					ActivityMonster activity = t_kEntity as ActivityMonster;
					activity.m_sAIName = p_kEntityTemplate.m_sAiName;
					// The new template's school type, name and skill set are read before Data is
					// replaced with a clone of the old data, then written back. The result is a
					// monster with the old stats but the new identity and skills.
					DynamicAttribute kNewSchoolType = t_kEntity.Data.GetAttribute("schooltype");
					DynamicAttribute kNewEntityName = t_kEntity.Data.GetAttribute("name");
					MonsterData kOldMonsterData = Data as MonsterData;
					MonsterData kNewMonsterData = t_kEntity.Data as MonsterData;

					if(null != kOldMonsterData && null != kNewMonsterData)
					{
						SkillSet skillSet = kNewMonsterData.SkillSet;

						t_kEntity.Data = kOldMonsterData.Clone(false);

						DynamicAttribute kOldSchoolType =  t_kEntity.Data.GetAttribute("schooltype");
						if (kOldSchoolType != null && kNewSchoolType != null)
						{
							kOldSchoolType.AttributeValue = kNewSchoolType.AttributeValue;
						}
						DynamicAttribute kOldEntityName =  t_kEntity.Data.GetAttribute("name");
						if (kNewEntityName != null && kOldEntityName != null)
						{
							kOldEntityName.AttributeValue = kNewEntityName.AttributeValue;
						}
						MonsterData oldMonsterData = t_kEntity.Data as MonsterData;
						if (oldMonsterData != null)
			            {
			                oldMonsterData.SkillSet = skillSet;
			            }
						activity.RecoverHP();
					}
                },
               //切换内建行为
               delegate(Entity t_kEntity)
               {
					// HP can drop below 0 while the entity is being generated; in that case the
					// new entity is destroyed next frame.
					if (m_fHP < 0)
					{
						GameClient.Instance.p_kWorld.DestroyEntityNextFrame(t_kEntity.p_uID);
						return;
					}
					GameClient.Instance.p_kWorld.p_kEntityManager.AlterEntityID(this, t_kEntity);

					ActivityMonster kBeatener = t_kEntity as ActivityMonster;
					kBeatener.p_fHP = m_fHP;
					t_kEntity.p_kEntityObject.p_kPlace = p_kEntityObject.p_kPlace;

                    kBeatener.m_bTransfer = true;

					// Until the transfer completes, the target is the monster's current spot. The
					// completion callback copies the real target and event center and clears both
					// latches so the win and arrival events can fire again.
					kBeatener.p_kTargetPos = p_kEntityObject.p_kPlace;

                    Transfer(t_kEntity, delegate()
                    {
                        //销毁临时实体
                        GameClient.Instance.p_kWorld.DestroyEntityNextFrame(p_uID);
						
						kBeatener.p_kTargetPos = p_kTargetPos;
						kBeatener.p_kEventCenter = p_kEventCenter;
						kBeatener.m_bMoveToTarget = false;
						kBeatener.m_bIsWin = false;
                    });
                });
        }
    }
}
