/*
 * Fills the magic ghost equipment panel: a boss slot, four common slots (the boss's quality
 * decides how many are open), summed attribute labels and up to five attribute cards. Start caches
 * nodes, maps attribute keys to localized names and sets atlases. Refresh is called from OnShow
 * and on put-on, take-off and refresh events. It redraws a frame later: boss slot, then common
 * slots, then totals. Detail buttons are tracked in m_XiangXiMap, which the boss step clears
 * before cards register. Slot clicks open the list panel and detail clicks open the info panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UIMoHunZhuangBei:MoHunWindowBase
	{
		private UIMoHunMoChongList m_MoChongList;
		private UIMoHunXinXi m_XinXiPanel;
		private GameObject m_GameObjectPortrait;
		private Transform m_LabelParentObject;
		/// <summary>
		/// Field initializers run when the object is constructed, so the data table manager and
		/// GameClient.Instance.SelfPlayer must already exist at that point.
		/// </summary>
		private MagicGhostTables m_MgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
		private MagicGhostMgr m_MgManager = GameClient.Instance.SelfPlayer.IMagicGhostMgr;
		private UILabel m_LabelName;
		private UILabel m_LabelLevel;
		private UISprite m_SpritePortrait;
		private UISprite m_SpritePortraitBorder;
		private GameObject m_BossStamp;
		private Item m_CurSelected;
		private List<Item> m_EquippedGeneralMagicGhostList = new List<Item> ();
		/// <summary>
		/// Maps each localized attribute name to its Label_N node under Sprite_Di. It is filled in
		/// Start and read by RefreshTotalAttribute.
		/// </summary>
		private Dictionary<string, Transform> m_MgTotalAttribDic = new Dictionary<string, Transform> ();
		/// <summary>
		/// Maps an item attribute key to its localized short name. These seven keys are the
		/// attributes summed into the totals.
		/// </summary>
		private Dictionary<string,string> m_AttribNameDic = new Dictionary<string, string> ();
		/// <summary>
		/// Maps a detail button to the item its card shows. It is cleared on each boss refresh and
		/// filled by SetCardInfo.
		/// </summary>
		private Dictionary<GameObject, Item> m_XiangXiMap = new Dictionary<GameObject, Item> ();
		bool m_bTipShow = true;
		/// <summary>
		/// Per-instance flag. The first guided OnShow finishes the guide task with a UI path, and
		/// later ones pass an empty string.
		/// </summary>
		private bool m_bIsNoviceGuide = true;

		public override void Init (GameObject panelParent, GameObject panel)
		{
			base.Init (panelParent, panel);
        
		}

		public override void Start ()
		{
			m_GameObjectPortrait = m_Panel.transform.FindChild ("Sprite_Touxiang").gameObject;
			m_LabelName = m_GameObjectPortrait.transform.FindChild ("GameObject/Label_Name").GetComponent<UILabel> ();
			m_LabelLevel = m_GameObjectPortrait.transform.FindChild ("GameObject/Label_Lv").GetComponent<UILabel> ();
			m_SpritePortrait = m_GameObjectPortrait.transform.FindChild ("GameObject/Sprite_Touxiang").GetComponent<UISprite> ();
			m_SpritePortraitBorder = m_GameObjectPortrait.transform.FindChild ("GameObject/Sprite_Kuang").GetComponent<UISprite> ();
			m_BossStamp = m_GameObjectPortrait.transform.FindChild ("GameObject/Sprite_Boss").gameObject;
			m_LabelParentObject = m_Panel.transform.FindChild ("Sprite_Di");
			StringTable table = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			{
				Transform LabelParentObject = m_LabelParentObject;
				m_AttribNameDic.Add ("phyatk", table.GetString(LocalStringIndex.PHYATK_SHORT));
				m_AttribNameDic.Add ("phydef", table.GetString(LocalStringIndex.PHYDEF_SHORT));
				m_AttribNameDic.Add ("magatk", table.GetString(LocalStringIndex.MAGATK_SHORT));
				m_AttribNameDic.Add ("magdef", table.GetString(LocalStringIndex.MAGDEF_SHORT));
				m_AttribNameDic.Add ("peeratk", table.GetString(LocalStringIndex.PEERATK_SHORT));
				m_AttribNameDic.Add ("peerdef", table.GetString(LocalStringIndex.PEERDEF_SHORT));
				m_AttribNameDic.Add ("hpmax", table.GetString(LocalStringIndex.HP_INCREASE_SHORT));
				var enumerator = m_AttribNameDic.GetEnumerator ();
				int i = 1;
				// Binds Label_1, Label_2 and so on to the names in the dictionary's enumeration
				// order and sets their captions. Each localized name is used as a key, so two
				// attributes with the same localized text would share one label.
				while (enumerator.MoveNext()) {
					var TransformCounter = LabelParentObject.FindChild (string.Format ("Label_{0}", i++));
					m_MgTotalAttribDic [enumerator.Current.Value] = TransformCounter;
					m_MgTotalAttribDic [enumerator.Current.Value].GetComponent<UILabel> ().text = enumerator.Current.Value;
				}

				enumerator = m_AttribNameDic.GetEnumerator ();
				Transform LabelParentObject1 = m_LabelParentObject;
				// A second pass over all eleven label slots. Slots matched to an attribute get
				// their caption again, and the rest (eight to eleven with seven attributes) are
				// hidden.
				for (int b = 1; b <= 11; ++b) {
					var TransformCounter = LabelParentObject1.FindChild ("Label_" + b);
					if (enumerator.MoveNext ()) {
						TransformCounter.GetComponent<UILabel> ().text = enumerator.Current.Value;
					} else {
						TransformCounter.gameObject.SetActive (false);
					}
				}
			}
			SetAtlas ();
		}

		private void SetAtlas ()
		{
			UIAtlas atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType (AtlasType.KaPaiAtlas);
			m_GameObjectPortrait.transform.FindChild ("GameObject/Sprite_Dengjidi").GetComponent<UISprite> ().atlas = atlas;
			m_SpritePortrait.GetComponent<UISprite> ().atlas = atlas;
			m_GameObjectPortrait.transform.FindChild ("GameObject/Sprite_Ditiao").GetComponent<UISprite> ().atlas = atlas;
			m_GameObjectPortrait.transform.FindChild ("GameObject/Sprite_Beijing").GetComponent<UISprite> ().atlas = atlas;
			m_SpritePortraitBorder.GetComponent<UISprite> ().atlas = atlas;
			m_BossStamp.GetComponent<UISprite> ().atlas = atlas;

			// Gives every sprite under the five attribute cards, inactive ones included, the card
			// atlas.
			for (int i = 1; i <= 5; ++i) {
				UISprite[] has = m_LabelParentObject.FindChild (string.Format ("Sprite{0}/Kapai", i)).GetComponentsInChildren<UISprite> (true);
				for (int j = 0; j < has.Length; ++j) {
					has [j].atlas = atlas;
				}
			}

		}

		public override void OnShow ()
		{
			Refresh ();
			if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck ("UITiaoZHanMoHun")) {
				if (m_bIsNoviceGuide) {
					Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver ("UI/UIMoHun/Camera/Anchor");
					m_bIsNoviceGuide = false;
				} else {
					Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver (string.Empty);
				}
			}
		}

		public override void OnHide ()
		{
			base.OnHide ();
		}

		public override void Refresh ()
		{
			base.Refresh ();
			// The redraw runs in a coroutine started on GameClient, so it happens after this call
			// returns.
			GameClient.Instance.StartCoroutine(RefreshDelay());
		}

		private IEnumerator RefreshDelay()
		{
			// Waits one frame. The order below matters because the boss step clears m_XiangXiMap
			// before any card re-adds its detail button.
			yield return null;
			RefreshEquippedMagicGhostCardInfo ();
			RefreshCommonMagicGhostCardInfo ();
			RefreshTotalAttribute ();
		}

		public void SetMoChongList(UIMoHunMoChongList mochongList)
		{
			m_MoChongList = mochongList;
		}

		public void SetXinXiPanel(UIMoHunXinXi xinxiPanel)
		{
			m_XinXiPanel = xinxiPanel;
		}

		private void OnShowMoChongListPanel(GameObject go)
		{
			if (Singleton<ZwNoviceGuideMng>.Instance.OnButtonCheck ("UITiaoZHanMoHun")) {
				Singleton<ZwNoviceGuideMng>.Instance.OnTaskOver (string.Empty);
			}
			// Slot names are read from the tenth character on. The boss slot "GameObject" gives an
			// empty string and index -1, and "GameObject3" gives 3. Common slots open the list
			// only while a boss is equipped. A name shorter than ten characters would throw.
			string str = go.name.Substring (10);
			if (string.IsNullOrEmpty (str)) 
			{
				// 装备界面的魔宠位
				m_MoChongList.Show (-1, UIMoHunMoChongList.MoChongListType.ZhuangBei);
			} 
			else if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG != null)
			{
				m_MoChongList.Show(int.Parse(str), UIMoHunMoChongList.MoChongListType.ZhuangBei);
			}
		}

		private void OnShowMoHunXinXiPanel(GameObject go)
		{
			if (m_XiangXiMap.ContainsKey (go)) 
			{
				m_XinXiPanel.Show(m_XiangXiMap[go]);
			}
			else
			{
				DebugConsole.LogWarning("打开魔宠详细信息失败");
			}
		}

		/// <summary>
		/// 刷新被设定为boss的魔宠信息
		/// </summary>
		private void RefreshEquippedMagicGhostCardInfo()
		{
			ClearBossMGCardInfo ();
			Item itemMGCurEquip = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;
			Transform mgParent = m_GameObjectPortrait.transform.FindChild ("GameObject");
			// The boss slot stays clickable even when empty, so the list can be opened for it.
			UIEventListener.Get (mgParent.gameObject).onClick = OnShowMoChongListPanel;
			if (itemMGCurEquip != null) 
			{
				SetCardInfo (mgParent, itemMGCurEquip);
			}
		}
		/// <summary>
		/// 刷新历史公共魔宠
		/// </summary>
		private void RefreshCommonMagicGhostCardInfo()
		{
			ClearCommonMGCardInfo ();
			Item itemMGCurEquip = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;
			// Without a boss, the slots keep the locked state that ClearCommonMGCardInfo gave
			// them.
			if (itemMGCurEquip == null) 
			{
				return;
			}
			// The boss's quality experience picks a quality row, whose commonMagicNum is the
			// number of open common slots.
			int exp = itemMGCurEquip.GetAttribute ("mgqualityexp").AttributeValue.AsInt ();
			int qualityID = m_MgTables.GetQualityID (exp);
			MGQualityData qualityData = m_MgTables.GetMGQualityData (qualityID);
			int commonMgCount = qualityData.commonMagicNum;

			List<Item> equippedCommomMGList = m_MgManager.GetEquippedCommomMGList();
			// The first pass resets all four slots to open, empty and clickable. The second pass
			// then locks those above the quota.
			for (int i = 1; i <= 4; ++i) 
			{
				Transform commonMGParent = m_GameObjectPortrait.transform.FindChild("GameObject" + i);
				ClearCardInfo(commonMGParent.FindChild("Kapai"));
				commonMGParent.FindChild("Sprite_Suo").gameObject.SetActive(false);
				commonMGParent.FindChild ("Sprite_Di/Label").gameObject.SetActive(true);
				commonMGParent.gameObject.collider.enabled = true;
				UIEventListener.Get(commonMGParent.gameObject).onClick = OnShowMoChongListPanel;
			}

			for (int i = 1; i <= 4; ++i) 
			{
				Transform commonMGParent = m_GameObjectPortrait.transform.FindChild("GameObject" + i);
				if (i <= commonMgCount) {
					if (i <= equippedCommomMGList.Count) {
						// The card goes into the slot named by the item's magicindex, not by its
						// list position. With a quota of 2 and one item whose magicindex is 2,
						// slot 2 shows it and slot 1 stays open but empty. Items beyond the quota
						// are not drawn.
						int magicIndex = equippedCommomMGList [i - 1].GetAttribute ("magicindex").AttributeValue.AsInt();
						Transform curCommonMgParent = m_GameObjectPortrait.transform.FindChild("GameObject" + magicIndex);
						SetCardInfo (curCommonMgParent.FindChild("Kapai"), equippedCommomMGList [i - 1]);
					} 
				} else {
					commonMGParent.FindChild("Sprite_Suo").gameObject.SetActive(true);
					commonMGParent.FindChild("Sprite_Di/Label").gameObject.SetActive(false);
					ClearCardInfo (commonMGParent.FindChild ("Kapai"));
					commonMGParent.gameObject.collider.enabled = false;
					UIEventListener.Get(commonMGParent.gameObject).onClick = null;
				}
			}
		}

		private void RefreshTotalAttribute()
		{
			ClearTotalAttributeLabelInfo ();
			ClearAttributeCardInfo ();
			Item itemMGBoss = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;
			if (itemMGBoss == null) 
			{
				return;
			}
			// Totals are summed per localized name across the boss and every equipped common.
			Dictionary<string, uint> mgTotalAttribDic = new Dictionary<string, uint> ();
			Dictionary<string, uint> mgAttribDicN = new Dictionary<string, uint>();
			List<Item> mgList = new List<Item>();
			mgList.Add(itemMGBoss);
			mgList.AddRange(m_MgManager.GetEquippedCommomMGList());
			for(int i=0; i<mgList.Count; i++)
			{
				Item itemMG = mgList[i];
				var enumerator = m_AttribNameDic.GetEnumerator();
				while(enumerator.MoveNext())
				{
					DynamicAttribute attrib = itemMG.GetAttribute(enumerator.Current.Key);
					if(attrib != null)
					{
						// Each value is floored before summing. A phyatk of 12.7 on the boss and
						// 5.2 on a common show 12 + 5 = 17.
						uint attribValue = (uint)Math.Floor(attrib.AttributeValue.AsFloat());
						if(!mgTotalAttribDic.ContainsKey(enumerator.Current.Value))
						{
							mgTotalAttribDic.Add(enumerator.Current.Value, 0);
						}
						mgTotalAttribDic[enumerator.Current.Value] += attribValue;
						Transform attribkv = m_MgTotalAttribDic[enumerator.Current.Value];
						attribkv.FindChild("Label").GetComponent<UILabel>().text = mgTotalAttribDic[enumerator.Current.Value].ToString();
						attribkv.gameObject.SetActive(true);
					}
				}
			}
			// Attribute card j shows item j-1, so the boss takes Sprite1 and the commons follow in
			// list order. Only five cards are handled in the clear step.
			for (int j = 1; j <= mgList.Count; ++j) 
			{
				Item itemMG = mgList[j - 1];
				SetAttribuCardInfo(m_LabelParentObject.FindChild("Sprite" + j), itemMG);
			}
		}

		private void ClearTotalAttributeLabelInfo()
		{
			Transform labelParent = m_LabelParentObject;
			for (int i = 1; i <= 11; ++i) 
			{
				// Resets the value of all eleven labels to "0", hidden ones included.
				labelParent.FindChild (string.Format ("Label_{0}/Label", i)).GetComponent<UILabel> ().text = "0";
			}
		}

		/// <summary>
		/// 清空被设定为boss的魔宠信息
		/// </summary>
		private void ClearBossMGCardInfo()
		{
			Transform mgParent = m_GameObjectPortrait.transform.FindChild ("GameObject");
			// Hides every child of the boss slot, then shows only the lock.
			for (int i = 0; i < mgParent.childCount; ++i) 
			{
				mgParent.GetChild(i).gameObject.SetActive(false);
			}
			mgParent.FindChild ("Sprite_Suo").gameObject.SetActive (true);
			m_XiangXiMap.Clear ();
		}

		/// <summary>
		/// 清空公共魔宠信息
		/// </summary>
		private void ClearCommonMGCardInfo()
		{
			for (int i = 1; i <= 4; ++i) 
			{
				Transform commonMGParent = m_GameObjectPortrait.transform.FindChild ("GameObject" + i);
				commonMGParent.FindChild ("Kapai").gameObject.SetActive (false);
				commonMGParent.FindChild ("Sprite_Suo").gameObject.SetActive (true);
				commonMGParent.FindChild ("Sprite_Di/Label").gameObject.SetActive(false);
				commonMGParent.gameObject.collider.enabled = false;
			}
		}

		private void ClearCardInfo(Transform kapai)
		{
			kapai.gameObject.SetActive (false);
		}

		/// <summary>
		/// Serves both the boss slot, where kapai is the slot node itself, and the common slots,
		/// where kapai is their Kapai child. The collider, lock and level label are looked up on
		/// kapai first and then on its parent.
		/// </summary>
		private void SetCardInfo(Transform kapai, Item mgItem)
		{
			UILabel labelMgName = kapai.FindChild ("Label_Name").GetComponent<UILabel> ();
			UILabel labelMgLevel = kapai.FindChild ("Label_Lv").GetComponent<UILabel> ();
			UISprite spriteLevelBg = kapai.FindChild ("Sprite_Dengjidi").GetComponent<UISprite> ();
			UISprite spritePortrait = kapai.FindChild ("Sprite_Touxiang").GetComponent<UISprite> ();
			UISprite spriteRing = kapai.FindChild ("Sprite_Ditiao").GetComponent<UISprite> ();
			UISprite spriteBg = kapai.FindChild ("Sprite_Beijing").GetComponent<UISprite> ();
			UISprite spritePortraitBorder = kapai.FindChild ("Sprite_Kuang").GetComponent<UISprite> ();
			UISprite spriteBossStamp = kapai.FindChild ("Sprite_Boss").GetComponent<UISprite> ();

			UIAtlas atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType (AtlasType.KaPaiAtlas);
			spriteLevelBg.atlas = atlas;
			spriteRing.atlas = atlas;
			spriteBg.atlas = atlas;
			spriteBossStamp.atlas = atlas;

			string name = mgItem.GetAttribute ("name").AttributeValue.AsString();
			string level = mgItem.GetAttribute ("level").AttributeValue.AsString();
			bool bIsBoss = mgItem.GetAttribute ("bebossmagic").AttributeValue.AsBool();
            
			labelMgName.text = name;
			labelMgLevel.text = level;
			// Activates all children first, which also shows the boss stamp and the lock. The
			// stamp is then set from the attribute and the lock hidden at the end, so this order
			// matters.
			for(int i=0; i<kapai.childCount; ++i)
			{
				kapai.GetChild(i).gameObject.SetActive(true);
			}
			Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox (spritePortrait, spritePortraitBorder ,mgItem);
			spriteBossStamp.gameObject.SetActive (bIsBoss);

			kapai.gameObject.SetActive (true);
			if (kapai.gameObject.collider != null)
			{
				kapai.gameObject.collider.enabled = true;
			} else if (kapai.parent.gameObject.collider != null) {
				kapai.parent.gameObject.collider.enabled = true;
			}

			Transform spriteChildKapai = kapai.FindChild ("kapai");
			if(spriteChildKapai != null)
			{
				spriteChildKapai.gameObject.SetActive(true);
			}
			Transform spriteXiang = kapai.FindChild ("Sprite_Xiang");
			// A button already in the map keeps its first item and only logs a warning. The click
			// handler is set either way.
			if (!m_XiangXiMap.ContainsKey (spriteXiang.gameObject)) 
			{
				m_XiangXiMap.Add (spriteXiang.gameObject,mgItem);
			} 
			else
			{
				DebugConsole.LogWarning("添加魔宠详细按钮出错ID:"+mgItem.ID);
			}

			UIEventListener.Get (spriteXiang.gameObject).onClick = OnShowMoHunXinXiPanel;

			Transform spriteSuo = kapai.FindChild("Sprite_Suo");
			Transform labelDengJiXianZhi = kapai.FindChild("Sprite_Di/Label");
			if(spriteSuo == null)
			{
				spriteSuo = kapai.parent.FindChild("Sprite_Suo");
			}
			if(spriteSuo != null)
			{
				spriteSuo.gameObject.SetActive(false);
			}
			if(labelDengJiXianZhi == null)
			{
				labelDengJiXianZhi = kapai.parent.FindChild("Sprite_Di/Label");
			}
			if(labelDengJiXianZhi != null)
			{
				labelDengJiXianZhi.gameObject.SetActive(false);
			}
		}

		private void ClearAttributeCardInfo()
		{
			for (int i = 1; i <= 5; ++i) 
			{
				Transform attribCard = m_LabelParentObject.FindChild("Sprite" + i);
				attribCard.FindChild("Kapai").gameObject.SetActive(false);
				attribCard.FindChild("Label_Shuxing").gameObject.SetActive(false);
				attribCard.FindChild("Label").gameObject.SetActive(true);
			}
		}

		private void SetAttribuCardInfo(Transform attribCard, Item mgItem)
		{
			// Scans MGSkillProperty values 0 to 15 by name and shows only the first one the item
			// carries. If none is found, the card stays as cleared, with its plain Label visible.
			for (int i = 0; i < 16; ++i) 
			{
				MGSkillProperty attribName = (MGSkillProperty)i;
				DynamicAttribute itemAttrib = mgItem.GetAttribute(attribName.ToString());
				if(itemAttrib != null)
				{
					string name = m_MgTables.GetAttributeName(attribName);
					float value = itemAttrib.AttributeValue.AsFloat();
					bool bIsBoss = mgItem.GetAttribute ("bebossmagic").AttributeValue.AsBool();

					UISprite spritePortrait = attribCard.FindChild("Kapai/Sprite_Touxiang").GetComponent<UISprite>();
					UISprite spritePortraitBorder = attribCard.FindChild("Kapai/Sprite_Kuang").GetComponent<UISprite>();
					Transform bossStamp = attribCard.FindChild("Kapai/Sprite_Boss");
					
					Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox(spritePortrait, spritePortraitBorder ,mgItem);
					bossStamp.gameObject.SetActive(bIsBoss);
					attribCard.FindChild("Kapai").gameObject.SetActive(true);

					Transform Label_Shuxing = attribCard.FindChild("Label_Shuxing");
					Label_Shuxing.GetComponent<UILabel>().text = name;
					// The value is written with one decimal and a percent sign, so 4 becomes
					// "+4.0%". It follows the LIGHTBLUE colour prefix and precedes the closing
					// [-].
					Label_Shuxing.FindChild("Label").GetComponent<UILabel>().text = string.Format("{0}+{1:F1}%[-]", LabelColorType.LIGHTBLUE, value);
					Label_Shuxing.gameObject.SetActive(true);
					attribCard.FindChild("Label").gameObject.SetActive(false);
					break;
				}
			}
		}

		public override void ProcessCareEvent(MGNetEventID networkEventID, ToggleNetworkEventData eventData)
		{
			switch(networkEventID)
			{
				case MGNetEventID.MG_PUTON:
				case MGNetEventID.MG_TAKEOFF:
				case MGNetEventID.MG_REFRESH:
				Refresh();
				break;
			}
			// Every event, refreshing or not, is passed on to the list panel, so SetMoChongList
			// must have been called before events arrive.
			m_MoChongList.ProcessCareEvent (networkEventID, eventData);
		}
	}
}
