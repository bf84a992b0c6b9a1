/*
 * Lets the player choose one of their magic ghosts other than the equipped one and send an inherit
 * request from it to the equipped ghost. Init caches the ghost tables and the player's ghost
 * manager. Start finds the panel's children, hides the list row template and points both card
 * previews at the card atlas. OnShow clears the selection and calls Refresh, which waits one frame
 * and then rebuilds the choice list, the equipped card and the selected card with its cost.
 * Clicking a row selects by the index in the row's name; the button sends Inherit, and the
 * MG_INHERIT reply plays effects and redraws everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UIMoHunChuanCheng : MoHunWindowBase
	{
		/// <summary>
		/// Used to map quality experience to a quality id and to look up the inherit cost for a
		/// pair of qualities.
		/// </summary>
		MagicGhostTables m_mgTables;
		MagicGhostMgr m_mgMgr;

		/// <summary>
		/// Left card, filled from m_SelectItem; the right card below is filled from the equipped
		/// ghost.
		/// </summary>
		Transform m_ChuanChengCard;
		Transform m_BeChuanChengCard;

		GameObject m_btnInherit;
		GameObject m_EffectLeft;
		GameObject m_EffectRight;
		GameObject m_EffectBorder_1;
		GameObject m_EffectBorder_2;

		UILabel m_LabelCost;
		
		/// <summary>
		/// Hidden template that every list row is cloned from; rows start at its local position and
		/// step downward by m_fSpacing.
		/// </summary>
		GameObject m_ListItemTemplate;
		Transform m_ListParent;
		List<Transform> m_uiMGItemList;
		Vector2 m_vStartPos;
		float m_fSpacing;
		
		/// <summary>
		/// Row i in m_uiMGItemList shows m_ItemList[i], so the index parsed from a row name is
		/// valid for this list.
		/// </summary>
		List<Item> m_ItemList;
		/// <summary>
		/// Survives list rebuilds so the row's toggle can be restored; OnShow resets it to null.
		/// </summary>
		Item m_SelectItem;

		public UIMoHunChuanCheng()
		{
		}

		public override void Init(GameObject panelParent, GameObject panel)
		{
			base.Init(panelParent, panel);
			m_mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			m_mgMgr = GameClient.Instance.SelfPlayer.IMagicGhostMgr;
			m_uiMGItemList = new List<Transform>();
			// Stays null until the first list rebuild, and RefreshInheritCardInfo returns early
			// while it is null.
			m_ItemList = null;
		}

		public override void Start ()
		{
			m_ListParent = m_Panel.transform.FindChild("Panel_Mohunliebiao");
			m_ListItemTemplate = m_ListParent.FindChild("Toggle").gameObject;
			m_vStartPos = new Vector2(m_ListItemTemplate.transform.localPosition.x, m_ListItemTemplate.transform.localPosition.y);
			// Spacing equals the row background's height, so rows touch; with height 80, row 2
			// sits 160 below row 0.
			m_fSpacing = m_ListItemTemplate.transform.FindChild("Background").GetComponent<UISprite>().height;
			// Hidden after its position is read so that only the clones are visible.
			m_ListItemTemplate.SetActive(false);

			m_ChuanChengCard = m_Panel.transform.FindChild("Sprite_Touxiangzuo/GameObject1");
			m_BeChuanChengCard = m_Panel.transform.FindChild("Sprite_Touxiangyou/GameObject1");
			m_LabelCost = m_Panel.transform.FindChild("Label").GetComponent<UILabel>();
			m_EffectLeft = m_Panel.transform.FindChild("Effect_UI_JianTou_Root_001").gameObject;
			m_EffectRight = m_Panel.transform.FindChild("Effect_UI_JianTou_Root_002").gameObject;
			m_EffectBorder_1 = m_Panel.transform.FindChild("Effect_UI_ShuaXin_Root_001").gameObject;
			m_EffectBorder_2 = m_Panel.transform.FindChild("Effect_UI_ShuaXin_Root_002").gameObject;
			m_btnInherit = m_Panel.transform.FindChild("Button").gameObject;
			UIEventListener.Get(m_btnInherit).onClick = OnChuanChengClick;

			m_LabelCost.text = "0";

			// Load Atlas
            UIAtlas atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
            // Passing true includes inactive sprites, so children that are hidden now also get the
            // card atlas.
            UISprite[] sps = m_ChuanChengCard.GetComponentsInChildren<UISprite>(true);
			for(int i = 0; i < sps.Length; i++)
				sps[i].atlas = atlas;
			sps = m_BeChuanChengCard.GetComponentsInChildren<UISprite>(true);
			for(int i = 0; i < sps.Length; i++)
				sps[i].atlas = atlas;
		}

		public override void Update ()
		{
			
		}

		public override void OnShow()
		{
			m_SelectItem = null;
			Refresh();
		}

		public override void OnHide()
		{
			
		}

		/// <summary>
		/// Only the inherit reply is handled; every other event ID is ignored here.
		/// </summary>
		public override void ProcessCareEvent (MGNetEventID networkEventID, ToggleNetworkEventData eventData)
		{
			switch (networkEventID)
			{
			case MGNetEventID.MG_INHERIT:
				OnRetInherit(eventData);
				break;
			}
		}

		public void ClearList()
		{
			// DestroyImmediate removes old rows at once, so they do not coexist with the new rows
			// that reuse the same names.
			for(int i = 0; i < m_uiMGItemList.Count; i++)
				GameObject.DestroyImmediate(m_uiMGItemList[i].gameObject);
			m_uiMGItemList.Clear();
		}

		public void Show()
		{
			base.Show();
		}

		public override void Refresh()
		{
			base.Refresh();
			// Scroll view goes back to its start before the rows are rebuilt one frame later.
			m_ListParent.GetComponent<UIScrollView>().ResetPosition();

			// The coroutine runs on the parent's UIMoHun component.
			m_PanelParent.GetComponent<UIMoHun>().StartCoroutine(DelayRefresh());
			UIMoHun mh = m_PanelParent.GetComponent<UIMoHun>();
			mh.PlayEffect("Effects/UI/UIFengmo/Effect_ChuanCheng_YouJianTou.zwres", m_EffectRight, false);
			mh.PlayEffect("Effects/UI/UIFengmo/Effect_ChuanCheng_ZuoJianTou.zwres", m_EffectLeft, false);
			mh.PlayEffect(GameConfig.EFFECT_SHUAXIN_PATH, m_EffectBorder_1, false);
			mh.PlayEffect(GameConfig.EFFECT_SHUAXIN_PATH, m_EffectBorder_2, false);
		}

		IEnumerator DelayRefresh()
		{
			// Waits one frame, then rebuilds the list before the two cards.
			yield return 1;
			RefreshChioceList();
			RefreshEquipedMG();
			RefreshInheritCardInfo();
		}
		
		public void RefreshChioceList()
		{
			ClearList();
			
			m_ItemList = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetMGList();
			EntityTemplateTable entityoffice = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
			// Drops the first entry that is the equipped ghost, so it never appears as a choice.
			for(int i = 0; i < m_ItemList.Count; i++)
			{
				if(m_ItemList[i] == GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG)
				{
					m_ItemList.RemoveAt(i);
					break;
				}
			}
			
			Transform trans = null;
			for(int i = 0; i < m_ItemList.Count; i++)
			{
				GameObject cloneObj = GameObject.Instantiate(m_ListItemTemplate) as GameObject;
				// The suffix after the underscore is the row index that OnChoicItem parses, so
				// this name format must stay as it is.
				cloneObj.name = "ListItem_"+i;
				cloneObj.transform.parent = m_ListParent;
				cloneObj.transform.localScale = Vector3.one;
				cloneObj.transform.localPosition = new Vector3(m_vStartPos.x, m_vStartPos.y-i*m_fSpacing, 0);
				cloneObj.SetActive(true);
				BoxCollider btnCollider = cloneObj.GetComponent<BoxCollider>();
				// Only rows that carry a BoxCollider get a click handler.
				if(null != btnCollider)
					UIEventListener.Get(cloneObj).onClick = OnChoicItem;
				
				// Quality experience is mapped to a quality id, and the colour string for that id
				// wraps the name and quality labels in NGUI colour tags.
				float quality = m_ItemList[i].GetAttribute("mgqualityexp").AttributeValue.AsFloat();
				int Qualityid = m_mgTables.GetQualityID(quality);
				string idqualitysprite=QualityColorValue.GetQualityColorValue((ItemColor)Qualityid);
				
				trans = cloneObj.transform.FindChild("Background");
				if(trans != null)
					trans.GetComponent<UISprite>().color = GetBackgroundSpriteName(i);
				
				trans = cloneObj.transform.FindChild("Background/Label");
				if(trans != null)
				{
					string s = m_ItemList[i].GetAttribute("name").AttributeValue.AsString();
					s = string.Format("[{0}]{1}[-]", idqualitysprite, s);
					trans.GetComponent<UILabel>().text = s;
				}
				
				trans = cloneObj.transform.FindChild("Background/Sprite/Label");
				if(trans != null)
				{
					int lv = m_ItemList[i].GetAttribute("level").AttributeValue.AsInt();
					trans.GetComponent<UILabel>().text = lv.ToString();
				}
				
				trans = cloneObj.transform.FindChild("Background/Sprite_Pinzhi/Label");
				if(trans != null)
				{
					string str =FloatToString(quality,1);
					trans.GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]", idqualitysprite, str);
				}
				
				trans = cloneObj.transform.FindChild("Background/Sprite_Touxiangdi");
				if(trans != null)
				{
					UISprite icon = (trans.Find("Sprite")).GetComponent<UISprite>();
					UISprite qua = trans.GetComponent<UISprite>();
					Singleton<UIAuxiliaryFunction>.Instance.SetMGPortraitAndQualityBox(icon, qua, m_ItemList[i]);
				}

				trans = cloneObj.transform.FindChild("Background/Sprite");
				if(trans != null)
				{
					string monsterid = m_ItemList[i].GetAttribute("mgmonsterhag").AttributeValue.AsString();
					EntityTemplate tmp = entityoffice.GetEntityTemplate(monsterid);
					// Boss marker shows only when the ghost's entity template exists and its post
					// is Boss.
					trans.gameObject.SetActive(tmp!=null && tmp.m_ePost==MPost.Boss);
				}

				// Restores the toggle on the previously selected ghost after the rebuild.
				if(m_SelectItem != null && m_SelectItem == m_ItemList[i])
				{
					cloneObj.GetComponent<UIToggle>().value = true;
				}

				m_uiMGItemList.Add(cloneObj.transform);
			}
		}
		
		public void RefreshEquipedMG()
		{
			Item item = m_mgMgr.CurrentEquipMG;
			SetCardInfo(m_BeChuanChengCard, item);
		}

		public void RefreshInheritCardInfo()
		{
			// Hides the card and zeroes the cost first, so every early return below leaves no card
			// and a cost of 0.
			ClearCardInfo(m_ChuanChengCard);

			if(m_ItemList == null)
				return;
			if(m_SelectItem == null)
				return;

			// The selection must still be in the current list; if it has been removed after an
			// inherit, the card stays hidden.
			bool bFind = false;
			for(int i=0;i<m_ItemList.Count;i++) {
				if(m_ItemList[i] == m_SelectItem) {
					bFind = true;
				}
			}
			if(!bFind) {
				return;
			}

			SetCardInfo(m_ChuanChengCard, m_SelectItem);

			// The cost uses the mgquality attribute of both ghosts, not the mgqualityexp value
			// shown in the list.
			uint q1 = m_SelectItem.GetAttribute("mgquality").AttributeValue.AsUInt();
			uint q2 = m_mgMgr.CurrentEquipMG.GetAttribute("mgquality").AttributeValue.AsUInt();
			uint cost = m_mgTables.GetMGInheritConsume(q1, q2);
			m_LabelCost.text = cost.ToString();
		}
		
		/// <summary>
		/// Expects the card to have children named Label_Name, Label_Lv, Sprite_Touxiang,
		/// Sprite_Kuang and Sprite_Boss, and shows the card again.
		/// </summary>
		public void SetCardInfo(Transform cardTransform, Item item)
		{
			UILabel nameLabel = cardTransform.FindChild("Label_Name").GetComponent<UILabel>();
			UILabel lvLabel = cardTransform.FindChild("Label_Lv").GetComponent<UILabel>();
			UISprite icon = cardTransform.FindChild("Sprite_Touxiang").GetComponent<UISprite>();
			UISprite qua = cardTransform.FindChild("Sprite_Kuang").GetComponent<UISprite>();
			Transform exOfficeFlag = cardTransform.FindChild("Sprite_Boss");

			cardTransform.gameObject.SetActive(true);
			nameLabel.text = item.GetAttribute("name").AttributeValue.AsString();
			int lv = item.GetAttribute("level").AttributeValue.AsInt();
			lvLabel.text = lv.ToString();
			Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(icon, qua, item);
			
			EntityTemplateTable entityoffice = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
			string monsterid = item.GetAttribute("mgmonsterhag").AttributeValue.AsString();
			EntityTemplate tmp = entityoffice.GetEntityTemplate(monsterid);
			exOfficeFlag.gameObject.SetActive(tmp!=null && tmp.m_ePost==MPost.Boss);
		}

		public void ClearCardInfo(Transform cardTransform)
		{
			// Also resets the shared cost label, so clearing either card zeroes the cost.
			cardTransform.gameObject.SetActive(false);
			m_LabelCost.text = "0";
		}
		
		/// <summary>
		/// Runs after an inherit reply, between EnableZheDang and DisableZheDang: the arrow effects
		/// and sound play, then half a second later the border effects play and the cards and list
		/// are redrawn.
		/// </summary>
		IEnumerator PlayEffect()
		{
			UIMoHun mh = m_PanelParent.GetComponent<UIMoHun>();
			mh.EnableZheDang();
			SoundManager.instance.PlaySoundEffect("PinZhiChuanCheng");
			mh.PlayEffect("Effects/UI/UIFengmo/Effect_ChuanCheng_YouJianTou.zwres", m_EffectRight, true);
			mh.PlayEffect("Effects/UI/UIFengmo/Effect_ChuanCheng_ZuoJianTou.zwres", m_EffectLeft, true);
			yield return new WaitForSeconds(0.5f);
			mh.PlayEffect(GameConfig.EFFECT_SHUAXIN_PATH, m_EffectBorder_1, true);
			mh.PlayEffect(GameConfig.EFFECT_SHUAXIN_PATH, m_EffectBorder_2, true);
			// The equipped card is redrawn before the selected card, and the list is rebuilt last.
			RefreshEquipedMG();
			RefreshInheritCardInfo();
			RefreshChioceList();
			mh.DisableZheDang();
		}
		
		public void OnChoicItem(GameObject btnObj)
		{
			// Row "ListItem_3" gives index 3; an index past the end of the current list is
			// ignored.
			string[] strName = btnObj.name.Split('_');
			int index = int.Parse(strName[1]);
			if(index>=m_ItemList.Count)
				return;
			
			m_SelectItem = m_ItemList[index];
			RefreshInheritCardInfo();
		}
		
		public override void OnParentClose()
		{
			
		}
		
		public void OnChuanChengClick(GameObject btn)
		{
			// Sends the selected ghost and the equipped ghost; the display updates only when the
			// MG_INHERIT reply arrives.
			m_mgMgr.Inherit(m_SelectItem, m_mgMgr.CurrentEquipMG);
		}
		
		public void OnRetInherit(ToggleNetworkEventData eventData)
		{
			// The event data is not read; the coroutine runs on the parent's UIMoHun component.
			m_PanelParent.GetComponent<UIMoHun>().StartCoroutine(PlayEffect());
		}	
	}
}
