/*
 * Builds the town's scene object: an empty, inactive placeholder for the MagicGhostTown template,
 * and otherwise the normal model looping its idle animation.
 */
using System;
using UnityEngine;
namespace AssemblyCSharp
{
	public class MagicGhostTownObject : NPCObject
	{
		protected override void GenerateGameObject(GenerateGameObjectMode eGenerateGameObjectMode)
		{
			if (this.m_kEntity.p_sEntityTemplate.Equals("MagicGhostTown"))
			{
				this.m_kGameObject = new GameObject("MagicGhostTown");
				this.m_kGameObject.SetActive(false);
				return;
			}
			base.GenerateGameObject(eGenerateGameObjectMode);
			base.Animate("idle", 1f, WrapMode.Loop, 0f, 0f);
		}
	}
}
