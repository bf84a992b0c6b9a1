/*
 * Shows the magic ghost bag as horizontally scrolled pages of 12 cards each. Page objects sit on a
 * stack whose bottom is the scene's first page. m_uiMGCardList holds every card slot across all
 * pages in page order. On each refresh, pages are added or removed to match the bag count, then
 * renamed, repositioned and filled, and bottom tabs are rebuilt. Button, tab and centering
 * callbacks locate pages by the number in their "GameObject_N" names. Clicking a card opens the
 * shared tips panel, whose decompose button leads to a confirmation panel and a manager request. A
 * decompose network event triggers a fresh refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UIMoHunBeiBao : MoHunWindowBase
	{
		private Transform m_SelectedObject;

		private Item m_SelectedItem;

		private Transform m_ButtonLeft;

		private Transform m_ButtonRight;

		private Transform m_YeQianBottomTemplate;

		private UICenterOnChild m_CenterPage;

		private UIScrollView m_ScrollView;

		private Transform m_FenJiePanel;

		public float m_erDuoTopY = -3f;

		public float m_erDuoBottomY = -3.5f;

		private GameObject m_BoxCollider;

		private Transform m_KapaiPanel;

		/// <summary>
		/// Bottom item is the scene's GameObject_1; each page added later is pushed on top, so the
		/// top is always the highest-numbered page.
		/// </summary>
		private Stack<Transform> m_MgCardBagStack = new Stack<Transform> ();

		/// <summary>
		/// Flat list of card slots: indices 0-11 belong to page 1, 12-23 to page 2, and so on,
		/// matching the order of the stack's pages.
		/// </summary>
		private List<Transform> m_uiMGCardList = new List<Transform> ();

		/// <summary>
		/// Read when the object is constructed, so the client's SelfPlayer must already exist at
		/// that point.
		/// </summary>
		private MagicGhostMgr m_mgMgr = GameClient.Instance.SelfPlayer.IMagicGhostMgr;

		/// <summary>
		/// Seconds the scroll spring has been running; -0.1 marks "not running".
		/// </summary>
		private float m_ColliderTime = -0.1f;

		public UIMoHunBeiBao ()
		{
		}

		public override void Init (UnityEngine.GameObject panelParent, UnityEngine.GameObject panel)
		{
			base.Init (panelParent, panel);
		}

		public override void Start ()
		{
			m_FenJiePanel = m_Panel.transform.parent.FindChild ("Panel_Fenjietips");

			m_BoxCollider = m_Panel.transform.parent.FindChild ("Panel_Zhedang/Sprite").gameObject;
			m_BoxCollider.SetActive (true);
			// The blocker sprite stays active, but only its collider is toggled, by Update, to
			// block input while the card panel springs.
			m_BoxCollider.collider.enabled = false;

			UIEventListener.Get (m_FenJiePanel.FindChild ("Button_Queding").gameObject).onClick = OnConfirmDecompose;
			UIEventListener.Get (m_FenJiePanel.FindChild ("Button_Quxiao").gameObject).onClick = delegate(GameObject go) {
				m_FenJiePanel.gameObject.SetActive(false);
			};

			// Only the first page exists at start; its children Kapai_1 through Kapai_12 become
			// the first 12 slots.
			m_MgCardBagStack.Push (m_Panel.transform.FindChild ("Panel_Kapai/GameObject/GameObject_1"));
			for (int i = 1; i <= 12; i++) {
				Transform item = m_MgCardBagStack.Peek ();
				m_uiMGCardList.Add (item.FindChild ("Kapai_" + i));
			}
			m_ButtonLeft = m_Panel.transform.FindChild ("Button_Zuo");
			m_ButtonRight = m_Panel.transform.FindChild ("Button_You");
			m_CenterPage = m_Panel.transform.FindChild ("Panel_Kapai/GameObject").GetComponent<UICenterOnChild> ();
			m_ScrollView = m_Panel.transform.FindChild ("Panel_Kapai").GetComponent<UIScrollView> ();
			m_KapaiPanel = m_Panel.transform.FindChild ("Panel_Kapai");
			m_YeQianBottomTemplate = m_Panel.transform.FindChild ("Panel_Dou/Toggle1");
			m_YeQianBottomTemplate.gameObject.SetActive (false);
			UIEventListener.Get (m_ButtonLeft.gameObject).onClick = OnClickChangePage;
			UIEventListener.Get (m_ButtonRight.gameObject).onClick = OnClickChangePage;
			// Recomputes the arrow buttons whenever centering finishes.
			m_CenterPage.onFinished = RefreshChangeButtonState;
			SetAtlas ();
		}

		private void SetAtlas ()
		{

		}

		public override void OnShow ()
		{
			if (m_MgCardBagStack.Count > 0) {
				// Stack.ToArray lists items from the top down, so the last element is the bottom
				// page, GameObject_1, which is centered on every show.
				Transform[] transStackArray = m_MgCardBagStack.ToArray ();
				Transform lastTrans = transStackArray [transStackArray.Length - 1];
				m_CenterPage.CenterOn (lastTrans);
			}
			// Hidden until RefreshDelay has rebuilt the pages one frame later, which reactivates
			// it.
			m_CenterPage.transform.gameObject.SetActive (false);
			Refresh ();
			// Routes the shared tips panel's decompose button to this page.
			m_MainMoHun.TongYongTips.OnBtnFenJie = Decompose;

		}

		public override void OnHide ()
		{
			base.OnHide ();
		}

		public override void Refresh ()
		{
			base.Refresh ();
			GameClient.Instance.StartCoroutine (RefreshDelay ());
		}

		IEnumerator RefreshDelay ()
		{
			// Waits one frame before rebuilding pages, tabs and buttons.
			yield return null;

			RefreshMagicGhostBag ();
			RefreshChangeButtonState ();
			RefreshBagBean ();
			m_CenterPage.transform.gameObject.SetActive (true);
		}

		public override void OnParentClose ()
		{
			base.OnParentClose ();
		}

		public override void Update ()
		{
			// Once the spring has run over 2 seconds it is forcibly stopped and the blocker
			// released on the following frame.
			if (m_ColliderTime > 2f) {
				m_BoxCollider.collider.enabled = false;
				m_KapaiPanel.GetComponent<SpringPanel> ().enabled = false;
				m_ColliderTime = -0.1f;
			}

			if (m_KapaiPanel.GetComponent<SpringPanel> () != null && m_KapaiPanel.GetComponent<SpringPanel> ().enabled) {
				// The collider is enabled on the first frames of a spring, while the timer is
				// still at or below zero.
				if (m_ColliderTime <= 0f) {
					m_BoxCollider.collider.enabled = true;
				}

				m_ColliderTime += Time.deltaTime;
			} else {
				m_BoxCollider.collider.enabled = false;
				m_ColliderTime = -0.1f;
			}
		}

		private void RefreshMagicGhostBag ()
		{
			KitBagPage bagPage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage (3u);
			IEnumerator<Item> mgItemEnumerator = bagPage.GetPageItems ().GetEnumerator ();
			int nMGItemCount = bagPage.GetPageItems ().Count;
			// Pages needed = ceil(count / 12); e.g. 25 items need 3 pages, 24 need 2.
			int nCardObjectCount = (int)(System.Math.Ceiling (nMGItemCount / 12f));
			int nAddCardObjectCount = m_MgCardBagStack.Count;

			if (nCardObjectCount > m_MgCardBagStack.Count) {
				for (int i = 0; i < nCardObjectCount - nAddCardObjectCount; i++) {
					AddCardBagObject ();
				}
			} else if ((nCardObjectCount < nAddCardObjectCount) && nMGItemCount > 0) {
				for (int i = 0; i < nAddCardObjectCount - nCardObjectCount; i++) {
					DeleteCardBagObject ();
				}
			}


			int nNameIndexCounter = m_MgCardBagStack.Count;
			// The stack enumerates from the top, so the top page becomes GameObject_Count at x =
			// (Count-1)*1200 and the bottom becomes GameObject_1 at x = 0.
			var iter = m_MgCardBagStack.GetEnumerator ();
			while (iter.MoveNext()) {
				var tmpPos = iter.Current.localPosition;
				iter.Current.localPosition = new Vector3 ((nNameIndexCounter - 1) * 1200, tmpPos.y, tmpPos.z);
				iter.Current.name = string.Format ("GameObject_{0}", nNameIndexCounter);
				nNameIndexCounter--;
			}

			int nBeadIndex = 0;
			for (int i = 0; i < m_uiMGCardList.Count; i ++) {
				if (mgItemEnumerator.MoveNext()) {
					// nBeadIndex advances together with i while items remain, so item k fills slot
					// k; its in-page position i % 12 + 1 is kept in the slot's name.
					SetCardInfo (m_uiMGCardList[nBeadIndex++], mgItemEnumerator.Current, i % 12 + 1);
				} else {
					// Slots past the last item have every child hidden except the empty-slot
					// sprite Sprite_Di, and their collider is disabled so they cannot be clicked.
					SetObjectChildActive (m_uiMGCardList[i], false);
					m_uiMGCardList[i].FindChild("Sprite_Di").gameObject.SetActive(true);
					m_uiMGCardList[i].gameObject.collider.enabled = false;
				}
			}
		}

		private void SetObjectChildActive(Transform parentObject, bool bActive)
		{
			for (int i = 0; i < parentObject.childCount; i++) {
				parentObject.GetChild(i).gameObject.SetActive(bActive);
			}
		}

		/// <summary>
		/// Drops one slot from the end of m_uiMGCardList per child of the popped page, i.e. the
		/// slots that page contributed.
		/// </summary>
		private void DeleteCardBagObject ()
		{
			Transform kabaiBag = m_MgCardBagStack.Pop ();
			for (int i = 0; i < kabaiBag.transform.childCount; i++) {
				m_uiMGCardList.RemoveAt (m_uiMGCardList.Count - 1);
			}
			UnityEngine.Object.Destroy (kabaiBag.gameObject);
		}

		private void AddCardBagObject ()
		{
			Transform lastKapaiObj = m_MgCardBagStack.Peek ();
			// The new page is a copy of the current top page under the same parent;
			// RefreshMagicGhostBag renames and positions it afterwards.
			GameObject newObj = NGUITools.AddChild (lastKapaiObj.parent.gameObject, lastKapaiObj.gameObject);

			m_MgCardBagStack.Push (newObj.transform);

			Dictionary<int, Transform> tmpList = new Dictionary<int, Transform> ();
			for (int i = 0; i < newObj.transform.childCount; i ++) {
				Transform tmpObj = newObj.transform.GetChild (i);
				// The number after the first underscore orders the copied slots, which works for
				// both "Kapai_n" and renamed "Kapai_n_guid" names. A child whose name lacks a
				// number, or a repeated number, makes int.Parse or Dictionary.Add throw.
				string[] nameArray = tmpObj.name.Split ('_');
				tmpList.Add (int.Parse (nameArray [1]), tmpObj);
			}
			for (int i = 1; i <= tmpList.Count; i ++) {
				m_uiMGCardList.Add (tmpList [i]);
			}
		}

		private void SetCardInfo (Transform kapai, Item mgItem, int nNameIndex)
		{
			UILabel mgName = kapai.FindChild ("Label_Name").GetComponent<UILabel> ();
			UILabel mgLevel = kapai.FindChild ("Label_Lv").GetComponent<UILabel> ();
			UISprite mgQualityCircle = kapai.FindChild ("Sprite_Dengjidi").GetComponent<UISprite> ();
			UISprite mgIcon = kapai.FindChild ("Sprite_Touxiang").GetComponent<UISprite> ();
			UISprite mgQualityRing = kapai.FindChild ("Sprite_Ditiao").GetComponent<UISprite> ();
			UISprite mgQualityBackGround = kapai.FindChild ("Sprite_Beijing").GetComponent<UISprite> ();
			UISprite mgQualityBox = kapai.FindChild ("Sprite_Kuang").GetComponent<UISprite> ();
			UISprite mgBossMark = kapai.FindChild ("Sprite_Boss").GetComponent<UISprite> ();

			UIAtlas kapaiAltlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType (AtlasType.KaPaiAtlas);
			mgQualityCircle.atlas = kapaiAltlas;
			mgQualityRing.atlas = kapaiAltlas;
			mgQualityBackGround.atlas = kapaiAltlas;
			mgBossMark.atlas = kapaiAltlas;

			string name = mgItem.GetAttribute ("name").AttributeValue.AsString ();
			string level = mgItem.GetAttribute ("level").AttributeValue.AsString ();
			bool isBossMG = mgItem.GetAttribute ("bebossmagic").AttributeValue.AsBool ();

			mgName.text = name;
			mgLevel.text = level;
			// The name carries the in-page index and the item GUID; OnClickedCard reads the GUID
			// back, and AddCardBagObject reads the index.
			kapai.name = string.Format ("Kapai_{0}_{1}", nNameIndex, mgItem.ItemGuid);

			Singleton<UIAuxiliaryFunction>.Instance.SetMGCardIconAndQualityBox (mgIcon, mgQualityBox, mgItem);
				
			kapai.gameObject.SetActive (true);
			UIEventListener.Get (kapai.gameObject).onClick = OnClickedCard;
			// Activates all children first and then hides Sprite_Di, reversing the empty-slot
			// state set in RefreshMagicGhostBag.
			SetObjectChildActive (kapai, true);
			kapai.FindChild ("Sprite_Di").gameObject.SetActive (false);
			kapai.gameObject.collider.enabled = true;
			mgBossMark.gameObject.SetActive (isBossMG);
		}

		private void OnClickedCard (GameObject go)
		{
			ulong instID = 0;
			string[] strs = go.name.Split ('_');
			// A name without a third part leaves instID at 0 for the lookup.
			if (strs.Length > 2) {
				ulong.TryParse (strs [2], out instID);
			}
			Item clickItem = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetItem (instID);


			m_SelectedItem = clickItem;

			Vector2 pos;
			pos.x = go.transform.FindChild ("Sprite_Kuang").GetComponent<UISprite> ().width;
			pos.y = go.transform.FindChild ("Sprite_Kuang").GetComponent<UISprite> ().height;
			// The tips side flag is true for cards with local x below 80.
			m_MainMoHun.TongYongTips.ShowTipsPanel (go.transform, clickItem, go.transform.position, pos, (go.transform.localPosition.x < 80f), TipsButtonType.Btn_FenJie);
		}

		void OnClickChangePage (GameObject go)
		{
			GameObject objSelected = m_CenterPage.centeredObject;
			Transform tempTrans = null;
			int nIndex = 0;
			if (objSelected != null) {
				string[] name = objSelected.name.Split ('_');

				// The page number is taken from the centered page's "GameObject_N" name; with
				// nothing centered the index starts at 0.
				nIndex = int.Parse (name [1]);
			}

			if (go.name == m_ButtonLeft.name) {
				nIndex -= 1;
			} else if (go.name == m_ButtonRight.name) {
				nIndex += 1;
			}

			tempTrans = m_Panel.transform.FindChild ("Panel_Kapai/GameObject/GameObject_" + nIndex);

			m_CenterPage.CenterOn (tempTrans);
			// With a single page the arrows are hidden and the scroll is reset to its start.
			if (m_MgCardBagStack.Count < 2) {
				m_ButtonLeft.gameObject.SetActive (false);
				m_ButtonRight.gameObject.SetActive (false);
				m_ScrollView.SetDragAmount (0f, 0f, false);
			} else {
				RefreshChangeButtonState ();
			}
		}

		private void RefreshChangeButtonState ()
		{
			if (m_CenterPage.centeredObject != null) {
				string[] centeredObjectName = m_CenterPage.centeredObject.name.Split ('_');
				int nCenterIndex = int.Parse (centeredObjectName [1]);
				// Each arrow is shown only when a page numbered one lower or one higher exists.
				Transform preObject = m_Panel.transform.FindChild ("Panel_Kapai/GameObject/GameObject_" + (nCenterIndex - 1));
				Transform nextObject = m_Panel.transform.FindChild ("Panel_Kapai/GameObject/GameObject_" + (nCenterIndex + 1));
				m_ButtonLeft.gameObject.SetActive (preObject != null);
				m_ButtonRight.gameObject.SetActive (nextObject != null);

				//修改页签状态
				Transform tempTran = m_YeQianBottomTemplate.parent.FindChild ("clone" + (nCenterIndex - 1));
				if (tempTran != null) {
					tempTran.GetComponent<UIToggle> ().value = true;
				}

				// When the centered page number exceeds the page count, centering moves to the
				// last page.
				if (m_MgCardBagStack.Count < nCenterIndex) {
					Transform tempTrans = m_Panel.transform.FindChild ("Panel_Kapai/GameObject/GameObject_" + m_MgCardBagStack.Count);

					if (tempTrans != null) {
						m_CenterPage.CenterOn (tempTrans);
					}
				}
			}
		}

		private void RefreshBagBean ()
		{
			//底部页签重置
			this.DestroyNewObj ();
			uint titleNum = (uint)m_MgCardBagStack.Count;
			GameObject[] bobj = new GameObject[titleNum];
			// Tabs are built only when there are at least two pages.
			if (titleNum != 1 && titleNum != 0) {
				//克隆新页签
				for (int i = 0; i < titleNum; i++) {
					bobj [i] = UnityEngine.Object.Instantiate (m_YeQianBottomTemplate.gameObject) as GameObject;
					bobj [i].transform.parent = m_YeQianBottomTemplate.transform.parent;
					bobj [i].transform.localScale = new Vector3 (1, 1, 1);
					bobj [i].transform.name = "clone" + i;
				}
			}

			//调整位置
			Vector3 localPos = m_YeQianBottomTemplate.transform.localPosition;
			// With an even count the row is shifted right 15 so it stays centered. E.g. 3 pages
			// give offsets -30, 0, 30, and 4 pages give (i-2)*30+15, i.e. -45, -15, 15, 45.
			if (titleNum % 2 == 0) {
				localPos = new Vector3 (localPos.x + 15, localPos.y, localPos.z);
			} else {
				localPos = m_YeQianBottomTemplate.transform.localPosition;
			}

			if (titleNum != 1) {
				for (int i = 0; i < titleNum; i ++) {
					bobj [i].transform.localPosition = new Vector3 (localPos.x + (i - titleNum / 2) * 30, localPos.y, localPos.z);
					bobj [i].SetActive (true);


					UIEventListener.Get (bobj [i].gameObject).onClick = OnMiddleYeQianClicked;
				}
				// The first tab starts selected.
				bobj [0].transform.GetComponent<UIToggle> ().value = true;
			}

		}

		private void DestroyNewObj ()
		{
			for (int i = 0; i < m_YeQianBottomTemplate.parent.childCount; ) {
				if (m_YeQianBottomTemplate.parent.GetChild (i).name.Contains ("clone")) {
					// DestroyImmediate removes the child at once, so the same index now holds the
					// next child; i advances only past children that are kept.
					UnityEngine.Object.DestroyImmediate (m_YeQianBottomTemplate.parent.GetChild (i).gameObject);
				} else {
					++i;
				}
			}
		}

		void OnMiddleYeQianClicked (GameObject tog)
		{
			// Skips the 5-character "clone" prefix; tab cloneK maps to page GameObject_(K+1).
			int nNameIndex = Convert.ToInt32 (tog.name.Substring (5)) + 1;
			Transform tempTrans = m_CenterPage.transform.FindChild ("GameObject_" + nNameIndex);
			m_CenterPage.CenterOn (tempTrans);
		}

		private void Decompose (UnityEngine.GameObject go)
		{
			if (m_SelectedItem == null) {
				return;
			}

			StringTable strTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable> (DataTableName.STRING_TABLE);
			// The equipped ghost cannot be decomposed; an alert is shown instead.
			if (m_SelectedItem == m_mgMgr.CurrentEquipMG) {
				UIMgr.instance.CallAlertWindow (strTable.GetString (LocalStringIndex.MG_DECOMPOSE_EQUIPED_NOT));
				return;
			}
			MagicGhostTables table = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables> (DataTableName.MAGICGHOST_TABLE);
			float qualityExp = m_SelectedItem.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
			int qualityId = table.GetQualityID (qualityExp);
			uint cowryId = table.GetMGQualityData (qualityId).decomposeItem;
			Item cowryItem = Singleton<ItemFactory>.Instance.CreateItem (cowryId);

			// The reward item is looked up from the ghost's quality, and decomposing requires a
			// free common-bag cell for it.
			if (m_mgMgr.OwnPlayer.Data.KitBagSys.GetBagCellFreeCount(KitBagePageDefine.COMMON_KITBAG, (int)cowryId) <= 0) {
				UIMgr.instance.CallAlertWindow (strTable.GetString (LocalStringIndex.MG_DECOMPOSE_BAGFULL_NOT));
				return;
			}

			int mgLevel = m_SelectedItem.GetAttribute("level").AttributeValue.AsInt();
			MGLevel levelInfo = table.GetMGLevelData(mgLevel);
			string notice = strTable.GetString(LocalStringIndex.MG_DECOMPOSE_NOTICE);
			// The cost shown is the level's dropmoney value, and the displayed reward count is
			// always "1".
			string cost = levelInfo.dropmoney.ToString();
			string number = "1";

			m_FenJiePanel.FindChild ("Label").GetComponent<UILabel> ().text = notice;
			m_FenJiePanel.FindChild ("Sprite/Label1").GetComponent<UILabel> ().text = cost;
			m_FenJiePanel.FindChild ("Sprite/Label2").GetComponent<UILabel> ().text = number;
			UISprite icon = m_FenJiePanel.FindChild ("Sprite/Sprite2").GetComponent<UISprite> ();
			icon.atlas = Singleton<AtlasMgr>.Instance.GetAtlas (cowryItem.GetAttribute ("atlas").AttributeValue.AsString ());
			icon.spriteName = cowryItem.GetAttribute ("ico").AttributeValue.AsString ();
			m_FenJiePanel.gameObject.SetActive (true);
			// The tips panel is closed once the confirmation panel is up.
			m_MainMoHun.TongYongTips.OnCloseBtnClick (null);
		}

		private void OnConfirmDecompose (GameObject go)
		{
			if (m_SelectedItem == null) {
				return;
			}

			// Only sends the request; the card view is rebuilt when the MG_DECOMPOSE event arrives
			// in ProcessCareEvent.
			GameClient.Instance.SelfPlayer.IMagicGhostMgr.Decompose (m_SelectedItem);
			m_FenJiePanel.gameObject.SetActive (false);
		}

		public override void ProcessCareEvent (MGNetEventID networkEventID, ToggleNetworkEventData eventData)
		{
			switch (networkEventID) {
			case MGNetEventID.MG_DECOMPOSE:
			{
				Refresh();
			} break;
			default:
				break;
			}
		}

	}
}
