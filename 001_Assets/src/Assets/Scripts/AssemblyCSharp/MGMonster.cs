/*
 * Boss-type monster that shows an MG-style head board and, while in a scene, a looping flag effect
 * whose ID it holds so the effect can be stopped on death or disposal.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class MGMonster : Monster
	{
		/// <summary>
		/// ID of the running flag effect; uint.MaxValue means none is held.
		/// </summary>
		protected uint m_uMGFlagEffectID;

		public MGMonster(string sTemplate)
			: base(sTemplate)
		{
		}

		protected override void NewEntityObject()
		{
			m_kEntityObject = new MGMonsterObject();
		}

		protected override void OnAfterGenerateEntityObject()
		{
			base.OnAfterGenerateEntityObject();
		}

		public override void InitData()
		{
			base.InitData();
			p_eMonsterType = MonsterType.BOSS;
		}

		public override void Dispose()
		{
			base.Dispose();
			ReleaseMGEffect();
		}

		protected override void OnAlterLifeState(bool bAlive)
		{
			base.OnAlterLifeState(bAlive);
			// On death the head board is hidden and the flag effect is stopped; revival restores
			// neither.
			if (!bAlive)
			{
				ShowHeadBoard(false);
				ReleaseMGEffect();
			}
		}

		public override void ShowName(bool bIsShow)
		{
			if (m_headBoard != null)
			{
				m_headBoard.ShowName(bIsShow);
			}
		}

		protected override void InitHeadBoard()
		{
			base.InitHeadBoard();
			// Replaces the Monster-style board the base created; the base's range effect helper is
			// kept.
			m_headBoard = UIMgr.instance.CreateHeadBoard(HeadBoardStyle.MGMonster);
			m_headBoard.SetName(base.Data.Name, false);
		}

		public void ReleaseMGEffect()
		{
			// The guard makes repeated calls harmless once the ID has been reset.
			if (m_uMGFlagEffectID != uint.MaxValue)
			{
				AssemblyCSharp.EffectManager.instance.StopEffect(m_uMGFlagEffectID);
				m_uMGFlagEffectID = uint.MaxValue;
			}
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
		}

		public override void OnEnterScene()
		{
			base.OnEnterScene();
			ShowHeadBoard(true);
			m_uMGFlagEffectID = AssemblyCSharp.EffectManager.instance.PlayEffect(p_uID, GameConfig.EFFECT_HUAMO, true, -1f, false, p_kEntityTemplate.m_fShadowScale, Vector3.zero, AssemblyCSharp.EffectManager.EffectMode.EM_NODE, p_kEntityObject.gameObject().name, new UnityEngine.Vector3(0f, 0f, 0f), false, AssemblyCSharp.EffectManager.EffectType.ET_DEFAULT, 1f);
		}
	}
}
