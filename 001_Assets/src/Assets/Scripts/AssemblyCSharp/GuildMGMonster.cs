/*
 * Guild variant of the MG boss monster: it builds a GuildMGMonsterObject, reads its skill set from
 * the archive after the base data, and clears buffs on disposal. On entering a scene it restarts
 * the flag effect, then a coroutine applies the template's buffs one second later.
 */
namespace AssemblyCSharp
{
	public class GuildMGMonster : MGMonster
	{
		public GuildMGMonster(string sTemplate)
			: base(sTemplate)
		{
		}

		protected override void NewEntityObject()
		{
			m_kEntityObject = new GuildMGMonsterObject();
		}

		public override bool Deserialize(MemoryArchive kMemoryArchive)
		{
			// The base reads first; the skill set is then cleared and read from the same archive,
			// and true is returned whatever the base reported.
			bool result = base.Deserialize(kMemoryArchive);
			(Data as MonsterData).SkillSet.ClearSkills();
			(Data as MonsterData).SkillSet.Deserialize(kMemoryArchive);
			return true;
		}

		public override void InitData()
		{
			base.InitData();
			p_eMonsterType = MonsterType.BOSS;
		}

		public override void Dispose()
		{
			base.Dispose();
			ActorData actorData = Data as ActorData;
			if (actorData != null && actorData.p_kBuffSystem != null)
			{
				actorData.p_kBuffSystem.p_kBuffSet.ClearBuff();
			}
		}

		protected override void OnAlterLifeState(bool bAlive)
		{
			base.OnAlterLifeState(bAlive);
		}

		protected override void InitHeadBoard()
		{
			base.InitHeadBoard();
		}

		public void UpdateHeadBoardPosition()
		{
			float num = 0f;
			// Mirrors the X offset when facing left: an offset of 0.5 at x 10 puts the board at
			// 9.5, otherwise at 10.5.
			num = ((p_kEntityObject.p_eDirection != Direction.LEFT) ? p_kEntityTemplate.m_fHeadBoardOffsetX : (0f - p_kEntityTemplate.m_fHeadBoardOffsetX));
			if (m_headBoard != null)
			{
				m_headBoard.SetPosition(new UnityEngine.Vector3(p_kEntityObject.p_kPlace.x + num, p_kEntityObject.p_kPlace.y + p_kEntityTemplate.m_fHeadBoardOffsetY, p_kEntityObject.p_kPlace.z), CameraMgr.instance.SceneCamera);
			}
		}

		/// <summary>
		/// Replaces Monster.UpdateHeadBoard without calling it, so the range effect icon helper is
		/// not updated here.
		/// </summary>
		public override void UpdateHeadBoard()
		{
			UpdateHeadBoardPosition();
		}

		protected override void ReleaseHeadBoard()
		{
			base.ReleaseHeadBoard();
			if (m_headBoard != null)
			{
				UIMgr.instance.ReleaseHeadBoard(m_headBoard);
			}
			m_headBoard = null;
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
		}

		public override void OnEnterScene()
		{
			base.OnEnterScene();
			ShowHeadBoard(true);
			// Stops the effect the base OnEnterScene just started, so only the one started next is
			// held in m_uMGFlagEffectID.
			ReleaseMGEffect();
			m_uMGFlagEffectID = EffectManager.instance.PlayEffect(p_uID, GameConfig.EFFECT_HUAMO, true, -1f, false, p_kEntityTemplate.m_fShadowScale, UnityEngine.Vector3.zero, EffectManager.EffectMode.EM_NODE, p_kEntityObject.gameObject().name, new UnityEngine.Vector3(0f, 0f, 0f), false, EffectManager.EffectType.ET_DEFAULT, 1f);
			GameClient.Instance.StartCoroutine(OnEnterSceneAfter());
		}

		public System.Collections.IEnumerator OnEnterSceneAfter()
		{
			// Buffs wait one second after entering the scene; BERepeatAddOperate.Ignore is passed
			// for each template buff ID.
			yield return new UnityEngine.WaitForSeconds(1f);
			for (int i = 0; i < p_kEntityTemplate.m_uBuffIDList.Count; i++)
			{
				AddBuff(p_kEntityTemplate.m_uBuffIDList[i], this, BERepeatAddOperate.Ignore);
			}
		}
	}
}
