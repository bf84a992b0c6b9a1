/*
 * Makes an NPC respond to input: pressing its model scales it up slightly and lights it, and
 * releasing restores it and, for a plain NPC, walks the local player to it and opens its dialogue.
 * The press and release handlers are subscribed in the constructor, added or removed by the
 * in-process-demon event, and removed in Dispose, which must run so the input manager drops them.
 */
using System;
using UnityEngine;


namespace AssemblyCSharp
{
	// NPC
	public class NPC : Performer
	{

		/// <summary>
		/// Example: an original scale of (1, 1, 1) tweens to (1.02, 1.02, 1.02) on press.
		/// </summary>
		protected float m_fScaleCoefficient = 1.02f;
		//原来的Scale值
		protected Vector3 m_kPrimitiveScale = Vector3.zero;
		//改变后的Scale
		protected Vector3 m_kAfterScale = Vector3.zero;



		// NPC
		public NPC(string sTemplate) : base(sTemplate)
		{
			InputMgr.Instance.onObjectPressed += OnDown;
			InputMgr.Instance.onObjectReleased += ResetSelectedState;
			EventCenter.Instance.m_dInProcessDemonEvent += OnInProcessDemon;
		}

		public override void Dispose()
		{
			base.Dispose();
			InputMgr.Instance.onObjectPressed -= OnDown;
			InputMgr.Instance.onObjectReleased -= ResetSelectedState;
			EventCenter.Instance.m_dInProcessDemonEvent -= OnInProcessDemon;
		}

		protected override void NewEntityObject()
		{
			this.m_kEntityObject = new NPCObject();
		}

		protected override void OnAfterGenerateEntityObject()
		{
			base.OnAfterGenerateEntityObject();
			// NPC models are never clamped to the scene region.
			this.m_kEntityObject.p_bIgnoreSceneRegion = true;
		}

		private void OnInProcessDemon(bool bIsInProcessDemon)
		{
			if (bIsInProcessDemon)
			{
				InputMgr.Instance.onObjectPressed += OnDown;
				InputMgr.Instance.onObjectReleased += ResetSelectedState;
			}
			else
			{
				InputMgr.Instance.onObjectPressed -= OnDown;
				InputMgr.Instance.onObjectReleased -= ResetSelectedState;
			}
		}

		public void ResetEffect()
		{
			(this.p_kEntityObject as NPCObject).RestoreIllumin();
			(this.p_kEntityObject as NPCObject).SetTweenScale(this.p_kEntityObject.gameObject(), m_kAfterScale, m_kPrimitiveScale);
		}

		public virtual void ResetSelectedState()
		{
			// Every NPC receives each release, so only the selected one reacts.
			if (GameClient.Instance.p_kWorld.SelectedEntity != this)
			{
				return;
			}
			GameClient.Instance.p_kWorld.SelectedEntity = null;
			(this.p_kEntityObject as NPCObject).RestoreIllumin();
			(this.p_kEntityObject as NPCObject).SetTweenScale(this.p_kEntityObject.gameObject(), m_kAfterScale, m_kPrimitiveScale);
			// Exact type check, so subclasses skip the walk and the dialogue.
			if (typeof(NPC) == this.GetType())
			{
				GameClient.Instance.SelfPlayer.p_kPerformerController.MoveToEntity(this.p_sEntityTemplate, delegate()
				{
					UIMgr.instance.CreateAndSendMessage<UINpcDialogue, string>("SetNPCEntityTemplate", this.p_sEntityTemplate);
				});
			}
		}

		public virtual void OnDown(GameObject kObject)
		{
			if (kObject == null)
			{
				return;
			}
			// GameObjectValue links the pressed object to its entity; presses on anything else are
			// ignored.
			GameObjectValue value2 = kObject.GetComponent<GameObjectValue>();
			if ((value2 == null) || (value2.m_kEntity != this))
			{
				return;
			}
			// A zero scale acts as "not yet captured", so the original scale is only recorded on
			// the first press.
			if (m_kPrimitiveScale.Equals(Vector3.zero))
			{
				m_kPrimitiveScale = this.p_kEntityObject.gameObject().transform.localScale;
			}
			m_kAfterScale = new Vector3(m_kPrimitiveScale.x * this.m_fScaleCoefficient, m_kPrimitiveScale.y * this.m_fScaleCoefficient, m_kPrimitiveScale.z * this.m_fScaleCoefficient);
			(this.p_kEntityObject as NPCObject).SetTweenScale(this.p_kEntityObject.gameObject(), m_kPrimitiveScale, m_kAfterScale);
			(this.p_kEntityObject as NPCObject).ChangeIllumin(Color.white, 0.5f);
			GameClient.Instance.p_kWorld.SelectedEntity = this;
		}

	};
}
