/*
 * Drives the name, title level, ranking and VIP title sprites, and area-effect icon shown above a
 * character. Init activates the child panel for the chosen style and caches that panel's widgets.
 * SetTopMenu turns per-slot values into ordered lists of sprite names, and ShowTopMenu lays these
 * onto the seven cached sprites. SetPosition projects a world point through the given camera into
 * the UI camera so the board follows its owner.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
public class UIHeadBoard : MonoBehaviour,IHeadBoard
{	
	HeadBoardCallBack mOwenrCallback = null;

	UILabel m_kName = null;
	UILabel m_kStep = null;
    UISprite m_kTitle = null;
	UISprite[]m_kTopMenu = null;
	UISprite m_kRangeEffectIcon = null;

	/// <summary>
	/// RGB 255, 207, 61 scaled to 0..1, used for the local player's name.
	/// </summary>
	Color m_kPlayerSelfColor = new Color(255.0f/255.0f, 207.0f / 255.0f, 61.0f / 255.0f, 255.0f / 255.0f);
	HeadBoardStyle m_kStyle;
	Transform m_kStylePanel;
	Transform[] StylePanelList;

	RangeEffectTable m_RangeEffectTable;
	Transform m_TopMenuBase;

	Vector2 m_kTopMenuSize=new Vector2(95.0f,30.0f);
	Vector2 m_kVipSize = new Vector2(37.0f, 17.0f);

	List<string> m_sTopMenu = new List<string>();
	List<string> m_sVip = new List<string>();
	/// <summary>
	/// Indexes 0 to 5 are title slots and the last index is the VIP slot, both in the arrays passed
	/// to SetTopMenu and in the Sprite_1 to Sprite_7 children.
	/// </summary>
	static int SPRITE_COUNT = 7;
	void Awake()
	{
	}

	/// <summary>
	/// Each style's panel is a child named after its enum value, so every value below COUNT needs a
	/// matching child; all panels are hidden and only the chosen one is shown again.
	/// </summary>
	public void Init(HeadBoardStyle style)
	{		
		StylePanelList = new Transform[(int)HeadBoardStyle.COUNT];
		for (int i = 0; i < StylePanelList.Length;i++ )
		{
			StylePanelList[i] = transform.FindChild(((HeadBoardStyle)i).ToString());
			if ((int)style == i)
			{
				m_kStylePanel = StylePanelList[i];
			}
			StylePanelList[i].gameObject.SetActive(false);
		}
		m_kStyle = style;
		ClearMember();
		m_kStylePanel.gameObject.SetActive(true);
		FindMemberByName();
		m_RangeEffectTable = Singleton<DataTableMgr>.Instance.GetDataTable<RangeEffectTable>(DataTableName.RANGE_EFFECT_TABLE);
	}

	void ClearMember()
	{
		m_kName = null;
		m_kStep = null;
		m_kTopMenu = null;
	}

	/// <summary>
	/// Searches only inside the active style panel; widgets missing from it stay null, and the
	/// setters that use them would then fail.
	/// </summary>
	void FindMemberByName()
	{
		Transform trans = m_kStylePanel.FindChild("Name");
		if (null != trans)
		{
			m_kName = trans.gameObject.GetComponent<UILabel>();
			m_kName.text = string.Empty;
		}
		trans = m_kStylePanel.FindChild("Title");
		if (null != trans)
		{
			m_kTitle = trans.gameObject.GetComponent<UISprite>();
			m_kTitle.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			m_kStep = trans.FindChild("Step").gameObject.GetComponent<UILabel>();
			m_kStep.text = string.Empty;
		}
		m_kTopMenu = new UISprite[SPRITE_COUNT];
		m_TopMenuBase = m_kStylePanel.FindChild("Sprite");
		for (int i = 0; i < SPRITE_COUNT; i++)
		{
			trans = m_kStylePanel.FindChild("Sprite/Sprite_" + (i + 1));
			if (null != trans)
			{
				m_kTopMenu[i] = trans.gameObject.GetComponent<UISprite>();
				m_kTopMenu[i].atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			}
		}
		trans = m_kStylePanel.FindChild("BuffIcon");
		if (null != trans)
		{
			m_kRangeEffectIcon = trans.GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// Showing or hiding always clears the area-effect icon, so it has to be set again afterwards.
	/// </summary>
	public void Show(bool bShow)
	{
		this.gameObject.SetActive(bShow);
		HideRangeEffectIcon();
	}
	public void SetName(string strName, bool bIsSelfPlayer)
	{
		if (true == bIsSelfPlayer)
		{
			m_kName.color = m_kPlayerSelfColor;
		}
		m_kName.text = strName;
	}
	public void ShowName(bool bShow)
	{
		m_kName.enabled = bShow;
	}
	public void SetTitle(uint uPlayerTitleLevel, bool bIsSelfPlayer)
	{
		m_kStep.text = uPlayerTitleLevel.ToString();
	}
    public void ShowTitle(bool bTitle)
    {
        m_kTitle.gameObject.SetActive(bTitle);
    }
	/// <summary>
	/// Both arrays need at least seven entries. Titles not flagged in bIsOneNum are listed before
	/// flagged ones, each name once, and the VIP slot goes to its own list. For example, values
	/// {3,0,1,0,0,0,1} with only index 2 flagged give the names for 0 and then 2, plus the VIP
	/// sprite.
	/// </summary>
	public void SetTopMenu(uint[] value,bool []bIsOneNum)
	{
		m_sTopMenu.Clear();
		m_sVip.Clear();
		for(int i=0;i<SPRITE_COUNT;i++)
		{			
			if(value[i]!=0
				&& !bIsOneNum[i]
				&& i!=SPRITE_COUNT-1
				&& !m_sTopMenu.Contains(GetNameExtans(i, bIsOneNum[i])))
			{
				m_sTopMenu.Add(GetNameExtans(i, bIsOneNum[i]));
			}
		}
		for (int i = 0; i < SPRITE_COUNT; i++)
		{						
			if (value[i] != 0 
				&& bIsOneNum[i]
				&& i != SPRITE_COUNT - 1
				&& !m_sTopMenu.Contains(GetNameExtans(i, bIsOneNum[i])))
			{
				m_sTopMenu.Add(GetNameExtans(i, bIsOneNum[i]));
			}
		}
		for (int i = 0; i < SPRITE_COUNT; i++)
		{
			if (value[i] != 0 
				&& i == SPRITE_COUNT - 1
				&& !m_sVip.Contains(GetNameExtans(i, bIsOneNum[i])))
			{
				m_sVip.Add(GetNameExtans(i, bIsOneNum[i]));
			}
		}
	}

	public void SetTopMenuLocalPos(bool bIsSet)
	{
		m_TopMenuBase.localPosition = bIsSet ? Vector3.zero : new Vector3(15, 0, 0);
	}
	public void ShowRangeEffectIcon(uint kBuffID)
	{
		// uint.MaxValue means no effect and leaves the icon as it is.
		if (uint.MaxValue == kBuffID)
		{
			return;
		}
		if (null != m_kRangeEffectIcon)
		{
			m_kRangeEffectIcon.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			string strBuffIconName = GetRangeEffectIconName(kBuffID);
			m_kRangeEffectIcon.spriteName = strBuffIconName;
			m_kRangeEffectIcon.gameObject.SetActive(true);
		}
	}
	public string GetRangeEffectIconName(uint kBuffID)
	{
		return m_RangeEffectTable.GetRangeEffectIconName(kBuffID);
	}
	public void HideRangeEffectIcon()
	{
		if (null != m_kRangeEffectIcon)
		{
			m_kRangeEffectIcon.atlas = null;
			m_kRangeEffectIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Flagged slots map to a fixed sprite per index, and unflagged ones build a name from the
	/// index. Index 6 gives the VIP sprite in both cases, and a flagged index outside 0..6 returns
	/// null.
	/// </summary>
	public string GetNameExtans(int nIndex, bool bIsOneNum)
	{
		if (bIsOneNum)
		{
			switch (nIndex)
			{
				case 0:
					return "SW_toudingchenghao_06gaishiyingxiong";
				case 1:
					return "SW_toudingchenghao_05mingdongtianxia";
				case 2:
					return "SW_toudingchenghao_04wushuangzhanshen";
				case 3:
					return "SW_toudingchenghao_03tianzhujinshen";
				case 4:
					return "SW_toudingchenghao_02changshouzhixing";
				case 5:
					return "SW_toudingchenghao_01zaishizhenxian";
				case 6:
					return "SW_touding_VIP";
			}
		}
		else
		{
			if (nIndex == 6)
			{
				return "SW_touding_VIP";
			}
			else
			{
				return "ZW_touding_" + nIndex.ToString();
			}
		}
		return null;
	}

	/// <summary>
	/// All seven sprites are first hidden at title size. The listed titles then fill slots from the
	/// first, and the VIP sprite takes the next free slot at its smaller size. At most six titles
	/// can be listed, so that slot is never past the last one.
	/// </summary>
	public void ShowTopMenu(bool bTopMenu)
	{ 
		for(int i=0;i<SPRITE_COUNT;i++)
		{
			m_kTopMenu[i].enabled = false;
			m_kTopMenu[i].width = (int)m_kTopMenuSize.x;
			m_kTopMenu[i].height = (int)m_kTopMenuSize.y;
		}
		for (int i = 0; i < m_sTopMenu.Count; i++)
		{
			m_kTopMenu[i].spriteName = m_sTopMenu[i];
			m_kTopMenu[i].enabled = bTopMenu;
			m_kTopMenu[i].width = (int)m_kTopMenuSize.x;
			m_kTopMenu[i].height = (int)m_kTopMenuSize.y;
		}
		if (m_sVip.Count > 0)
		{
			m_kTopMenu[m_sTopMenu.Count].spriteName = m_sVip[0];
			m_kTopMenu[m_sTopMenu.Count].enabled = bTopMenu;
			m_kTopMenu[m_sTopMenu.Count].width = (int)m_kVipSize.x;
			m_kTopMenu[m_sTopMenu.Count].height = (int)m_kVipSize.y;
		}
	}
	
	public void SetPosition(Vector3 pos, Camera useCamera)
	{
		if (null == useCamera)
		{
			return;
		}
		// The depth is dropped and set to 0 for the UI camera, so only the screen x and y carry
		// over.
		Vector2 Pos = useCamera.WorldToScreenPoint(new Vector3(pos.x, pos.y, pos.z));
		Vector3 newPos = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(Pos.x, Pos.y, 0));
		this.gameObject.transform.position = newPos;
	}
	
	public void SetCallBack(HeadBoardCallBack callback)
	{
		mOwenrCallback = callback;
	}	
}
}
