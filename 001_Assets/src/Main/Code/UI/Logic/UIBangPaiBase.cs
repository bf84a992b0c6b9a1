/*
 * Base for the guild tab pages: Init records the host window and panel, and Show and Hide toggle
 * that panel before calling the OnShow and OnHide hooks that subclasses override.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	public class BangPaiPageBase
	{
		protected GameObject m_PanelParent;
		protected GameObject m_Panel;
		protected BangPaiPages m_ID;
		protected UIBangPai m_PanelLogicObject;

		/// <summary>
		/// panelParent must carry the UIBangPai component, or m_PanelLogicObject stays null.
		/// </summary>
		public virtual void Init(GameObject panelParent, GameObject panel)
		{
			m_PanelLogicObject = panelParent.GetComponent<UIBangPai>();
			m_PanelParent = panelParent;
			m_Panel = panel;
		}

		public virtual void Start()
		{

		}

		public virtual void Update()
		{

		}

		public virtual void Show()
		{
			m_Panel.SetActive(true);
			OnShow();
		}

		public virtual void Hide()
		{
			m_Panel.SetActive(false);
			OnHide();
		}

		public virtual bool IsShow()
		{
			// A page counts as hidden while any ancestor is inactive.
			return m_Panel.activeInHierarchy;
		}

		public virtual void OnShow()
		{

		}

		public virtual void OnHide()
		{

		}

		public virtual void OnParentClose()
		{

		}

		public virtual void Refresh()
		{

		}

		/// <summary>
		/// 1 gives orange, 2 orange-yellow, -1 gray, and any other value green.
		/// </summary>
		public Color GetListItemBgSpriteName(int nSortNum)
		{
			if (nSortNum == 1)
			{
				return ListItemBgSpriteName.Orange;
			}
			else if (nSortNum == 2)
			{
				return ListItemBgSpriteName.OrangeYellow;
			}
			else if (nSortNum == -1)
			{
				return ListItemBgSpriteName.Gray;
			}
			else
			{
				return ListItemBgSpriteName.Green;
			}
		}

		public virtual GameObject CurPanel
		{
			get { return m_Panel; }
		}

		/// <summary>
		/// Rounds only values whose text has a point: 3.14159 with 2 digits gives 3.14, while 5
		/// stays 5.
		/// </summary>
		public static string FloatToString(float fValue, int digitsCount)
		{
			if (fValue.ToString().Contains("."))
			{
				return fValue.ToString(string.Format("f{0}", digitsCount));
			}
			return fValue.ToString();
		}
	}
}
