/*
 * Base for the MoHun window's pages. It keeps a page's panel and parent objects, the owning
 * UIMoHun, and empty virtual lifecycle hooks for subclasses to override. Show and Hide switch the
 * panel on or off and then call OnShow or OnHide, so Init must have set m_Panel first. Shared
 * helpers build a vertical list of item rows from a template, filled from each item's attributes
 * and the data tables. Other helpers blank those rows again and format quality numbers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class MoHunWindowBase
	{
		protected GameObject m_PanelParent;

		protected GameObject m_Panel;

		public static UIAtlas m_oldIconAtlas;

		public static string m_nilIconName;

		protected MoHunPages m_ID;

		/// <summary>
		/// Set by InitMoHunObject; subclasses reach shared UI such as TongYongTips through it, so
		/// it must be set before their handlers run.
		/// </summary>
		protected UIMoHun m_MainMoHun;
		public MoHunWindowBase ()
		{

		}

		/// <summary>
		/// Must run before Show or Hide, which dereference m_Panel.
		/// </summary>
		public virtual void Init (GameObject panelParent, GameObject panel)
		{
			m_PanelParent = panelParent;
			m_Panel = panel;
		}

		public virtual void InitMoHunObject (UIMoHun moHunPageObject)
		{
			m_MainMoHun = moHunPageObject;
		}

		public virtual void Start ()
		{

		}

		public virtual void Update ()
		{

		}

		public virtual void Show ()
		{
			// The panel is activated before OnShow runs, so overrides work on an already visible
			// panel; Hide likewise deactivates before OnHide.
			m_Panel.SetActive (true);
			OnShow ();
		}

		public virtual void Hide ()
		{
			m_Panel.SetActive (false);
			OnHide ();
		}

		public virtual void Refresh ()
		{
		}

		public virtual void OnShow ()
		{

		}

		public virtual void OnHide ()
		{

		}

		public virtual void OnParentClose ()
		{

		}

		/// <summary>
		/// 加载邪魔列表 -- 公共接口
		/// </summary>
		public void LoadItemList (Vector2 vStartPos, float fSpacing, List<Item> itemList, List<Transform> uiItemList, GameObject goTemplate, Transform parent, UIEventListener.VoidDelegate itemClickedFunc = null, UIEventListener.VoidDelegate itemToggleClickedFunc = null)
		{
			// Both tables are fetched once per call rather than once per row.
			MagicGhostTables mgTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
			Transform inTrans = null;
			for (int i = 0; i < itemList.Count; i++) {
				// Each row is a fresh copy of goTemplate named ListItem_i and stacked downward: y
				// = vStartPos.y - i * fSpacing, e.g. start y 100 with spacing 80 puts rows at 100,
				// 20, -60.
				GameObject itemObj = UnityEngine.Object.Instantiate (goTemplate) as GameObject;
				itemObj.name = "ListItem_" + i;
				itemObj.transform.parent = parent;
				itemObj.transform.localScale = Vector3.one;
				itemObj.transform.localPosition = new Vector3 (vStartPos.x, vStartPos.y - i * fSpacing, 0f);
				BoxCollider col = itemObj.GetComponent<BoxCollider> ();
				// The click handler is attached only when the template carries a BoxCollider; with
				// no itemClickedFunc passed, onClick is set to null.
				if (null != col) {
					UIEventListener.Get (itemObj).onClick = itemClickedFunc;
				}

				// The quality experience value is mapped to a quality ID and then to a color code,
				// which wraps the name and quality text in [color]text[-] markup.
				float mgQualityExp = itemList[i].GetAttribute ("mgqualityexp").AttributeValue.AsFloat();
				int nMGQualityID = mgTable.GetQualityID(mgQualityExp);
				string colorValue = QualityColorValue.GetQualityColorValue((ItemColor)nMGQualityID);

				// 背景
				inTrans = itemObj.transform.FindChild ("Background");
				if (null != inTrans) {
					// Row 0 gets the violet color and every later row the pink one.
					inTrans.GetComponent<UISprite> ().color = GetBackgroundSpriteName (i);
				}

				//名称
				inTrans = itemObj.transform.FindChild ("Background/Label_Name");
				if (inTrans != null) {
					string name = itemList [i].GetAttribute ("name").AttributeValue.AsString ();
					name = string.Format ("[{0}]{1}[-]", colorValue, name);
					inTrans.GetComponent<UILabel> ().text = name;
				}

				//等级
				inTrans = itemObj.transform.FindChild ("Background/Label_Lv");
				if (inTrans != null) {
					int nLevel = itemList [i].GetAttribute ("level").AttributeValue.AsInt ();
					inTrans.GetComponent<UILabel> ().text = "Lv." + nLevel.ToString();
				}

				//品质
				inTrans = itemObj.transform.FindChild ("Background/Sprite_Pinzhi/Label");
				if (inTrans != null) {
					// Shown with one decimal when the value has a fractional part, e.g. 3.46
					// becomes "3.5".
					string quality = FloatToString(mgQualityExp, 1);
					inTrans.GetComponent<UILabel> ().text = string.Format ("[{0}]{1}[-]", colorValue, quality);
				}

				//头像
				inTrans = itemObj.transform.FindChild ("Background/Sprite_Touxiangdi");
				if (inTrans != null) {
					UISprite kapaiIcon = inTrans.Find("Sprite").GetComponent<UISprite>();
					UISprite kapaiQuality = inTrans.gameObject.GetComponent<UISprite>();
					Singleton<UIAuxiliaryFunction>.Instance.SetMGPortraitAndQualityBox(kapaiIcon, kapaiQuality, itemList[i]);
					// The card atlas is assigned after the helper call, so it replaces whatever
					// atlas the helper set on the icon.
					kapaiIcon.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);

				}


				inTrans = itemObj.transform.FindChild ("Label_JingYan");
				if (inTrans != null) {
					int nLevel = itemList[i].GetAttribute("level").AttributeValue.AsInt();
					// The figure shown is the drop experience the magic ghost manager gives for
					// this item's level.
					int exp = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetMGDropExp(nLevel);
					inTrans.GetComponent<UILabel>().text = exp.ToString();
				}
				//规则提示按钮
				inTrans = itemObj.transform.FindChild ("Toggle");
				if (null != inTrans) {
					UIEventListener.Get (inTrans.gameObject).onClick = itemToggleClickedFunc;
				}

				//装备标志
				inTrans = itemObj.transform.FindChild ("Sprite_XianShu");
				// The marker is only switched on here for the currently equipped item; turning it
				// off again is left to ClearList.
				if (null != inTrans && itemList[i] == GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG) {
					inTrans.gameObject.SetActive(true);
				}

				//星级
				inTrans = itemObj.transform.FindChild ("Sprite_Xing/Label_Level");
				if (null != inTrans) {
					// The parent sprite is activated together with its label, which shows the
					// item's level attribute.
					inTrans.parent.gameObject.SetActive(true);
					int nMGQuality = itemList[i].GetAttribute("level").AttributeValue.AsInt();
					inTrans.GetComponent<UILabel>().text = nMGQuality.ToString ();

				}

				//BOSS级
				inTrans = itemObj.transform.FindChild ("Background/Sprite");
				if (null != inTrans) {
					string monsterTemplateName = itemList[i].GetAttribute ("mgmonsterhag").AttributeValue.AsString ();
					EntityTemplate entityTemplate = entityTemplateTable.GetEntityTemplate(monsterTemplateName);
					// The boss sprite appears only when the item's monster template is found and
					// its post is Boss; otherwise the template's state is left as is.
					if (entityTemplate != null && entityTemplate.m_ePost == MPost.Boss) {
						inTrans.GetComponent<UISprite>().atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
						inTrans.gameObject.SetActive(true);
					}

				}
				

				itemObj.SetActive (true);
				// Rows are appended to the caller's list; existing entries are kept, so repeated
				// loads grow the list unless the caller empties it.
				uiItemList.Add (itemObj.transform);
			}
		}

		/// <summary>
		/// Returns a color, not a sprite name: violet for index 0, pink for any other index.
		/// </summary>
		public Color GetBackgroundSpriteName (int nIndex)
		{
			if (nIndex == 0) {
				return ListItemBgSpriteName.Violet;
			}

			return ListItemBgSpriteName.Pink;
		}

		/// <summary>
		/// Resets rows in place: labels are blanked and markers hidden, but nothing is destroyed or
		/// removed from uiItemList.
		/// </summary>
		public void ClearList (List<Transform> uiItemList)
		{
			Transform tempTrans = null;
			var nameArray = new string[] {
				"Label_Name",
				"Label_Level",
				"Label_PinZhi",
				"Label_JingYan"
			};

			for (int i = 0; i < uiItemList.Count; i ++) {
				for (int j = 0; j < nameArray.Length; j ++) {
					tempTrans = uiItemList [i].FindChild (nameArray [j]);
					if (null != tempTrans) {
						tempTrans.GetComponent<UILabel> ().text = string.Empty;
						tempTrans = null;
					}
				}

				tempTrans = uiItemList[i].FindChild("Sprite_TouXiangKuang");
				if (null != tempTrans) {
					tempTrans.gameObject.SetActive(false);
 				}

				// 规则显示按钮特殊处理
				tempTrans = uiItemList [i].FindChild ("Toggle");
				if (null != tempTrans) {
				}

				tempTrans = uiItemList[i].FindChild("Sprite_XianShu");
				if (null != tempTrans) {
					tempTrans.gameObject.SetActive(false);
				}

				tempTrans = uiItemList[i].transform.FindChild("Sprite_Xing/Label_Level");
				if (null != tempTrans) {
					// The star sprite is hidden along with clearing its label, undoing the
					// activation done in LoadItemList.
					tempTrans.parent.gameObject.SetActive(false);
					tempTrans.GetComponent<UILabel>().text = string.Empty;
				}

			}
		}

		/// <summary>
		/// 增强float的显示，格式化输出
		/// </summary>
		public static string FloatToString (float fValue, int digitsCount)
		{
			// Only values whose text has a decimal point are formatted, e.g. 2.345f with 1 digit
			// gives "2.3", while 5f stays "5" rather than "5.0".
			if (fValue.ToString ().Contains (".")) {
				return fValue.ToString (string.Format ("f{0}", digitsCount));
			}

			return fValue.ToString ();
		}

		public virtual void ProcessCareEvent (MGNetEventID networkEventID, ToggleNetworkEventData eventData)
		{

		}

	}
}
