/*
 * Drives a town NPC whose model shows the local player's equipped magic ghost. The constructor
 * subscribes to equipped-ghost changes. On each change the old entity object is disposed, and then
 * either an empty placeholder is built or the new ghost's bundles are loaded. Once loading
 * finishes, the model is regenerated and the saved scene XML is read again. Dispose cancels the
 * bundle loads it recorded, unsubscribes and closes the info UI.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AssemblyCSharp
{
	public class MagicGhostTown : NPC
	{
		private MagicGhostMgr mMagicGhostMgr;

		private XmlElement mSceneXml;

		/// <summary>
		/// Holds the bundle names requested on ghost changes, so Dispose can cancel loads that are
		/// still running.
		/// </summary>
		private List<string> mLoadResList;
		public MagicGhostTown(string sTemplate)
			: base(sTemplate)
		{
			this.mLoadResList = new List<string>();
			this.mMagicGhostMgr = GameClient.Instance.SelfPlayer.IMagicGhostMgr;
			this.mMagicGhostMgr.m_OnEquipedChangedEvent += new Action<Item>(this.OnMagicGhostChange);
		}
		public override void Dispose()
		{
			base.Dispose();
			for (int i = 0; i < this.mLoadResList.Count; i++)
			{
				ResMgr.instance.CancelLoadBundle(this.mLoadResList[i]);
			}
			this.mMagicGhostMgr.m_OnEquipedChangedEvent -= new Action<Item>(this.OnMagicGhostChange);
			UIMgr.instance.CloseUi<UIMoHunInfo>();
		}
		public override void InitData()
		{
			Item currentEquipMG = this.mMagicGhostMgr.CurrentEquipMG;
			if (currentEquipMG == null)
			{
				return;
			}
			// The template comes from the ghost's mgmonsterhag attribute. With no ghost equipped,
			// the constructor's template stays.
			this.SetTemplate(currentEquipMG.GetAttribute("mgmonsterhag").AttributeValue.AsString());
		}
		private void SetTemplate(string template)
		{
			base.m_sTemplate = template;
			this.Data = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)this.p_kEntityTemplate.m_nPropertySetID);
			this.Data.m_kEntity = this;
		}
		public static string GetTemplateHag()
		{
			Item currentEquipMG = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;
			if (currentEquipMG == null)
			{
				return string.Empty;
			}
			return currentEquipMG.GetAttribute("mgmonsterhag").AttributeValue.AsString();
		}
		protected override void NewEntityObject()
		{
			base.m_kEntityObject = new MagicGhostTownObject();
		}
		private void OnMagicGhostChange(Item item)
		{
			base.p_kPerformerController.p_bNeedInitializeSequence = false;
			base.m_kEntityObject.Dispose();
			// With no ghost, the template name MagicGhostTown makes MagicGhostTownObject build an
			// empty, inactive placeholder.
			if (item == null)
			{
				base.m_sTemplate = "MagicGhostTown";
				base.GenerateEntityObject(GenerateGameObjectMode.CLONE);
			}
			else
			{
				this.SetTemplate(item.GetAttribute("mgmonsterhag").AttributeValue.AsString());
				Dictionary<string, AfterPrecacheOperateType> dictionary = new Dictionary<string, AfterPrecacheOperateType>();
				base.GetPrecacheResource(dictionary);
				string[] array = new string[dictionary.Count];
				dictionary.Keys.CopyTo(array, 0);
				this.mLoadResList.AddRange(dictionary.Keys);
				ResMgr.instance.StartLoadBundleList(array, delegate
				{
					// Skips rebuilding if the performer controller is gone by the time loading
					// completes.
					if (base.m_kPerformerController == null)
					{
						return;
					}
					GameClient.Instance.p_kWorld.GenerateEntityGameObjectInstance(this.p_kEntityTemplate);
					base.GenerateEntityObject(GenerateGameObjectMode.CLONE);
					// Reads the scene XML saved by ReadSceneFile again, so the new object gets the
					// scene settings read earlier.
					this.ReadSceneFile(this.mSceneXml);
					ResMgr.instance.UnLoadBundleList(array, false);
				});
			}
		}
		protected override void InitHeadBoard()
		{
		}
		public override void UpdateHeadBoard()
		{
		}
		public override void ReadSceneFile(XmlElement kXmlElement)
		{
			base.ReadSceneFile(kXmlElement);
			// A clone is kept so the element can be read again after a ghost change.
			this.mSceneXml = (kXmlElement.Clone() as XmlElement);
		}
		public override void ResetSelectedState()
		{
			// Acts only when this NPC is the world's selected entity, and then opens the info UI.
			if (GameClient.Instance.p_kWorld.SelectedEntity != this)
			{
				return;
			}
			base.ResetSelectedState();
			UIMgr.instance.ShowUi<UIMoHunInfo>();
		}
	}
}
