/*
 * Shows a ranking screen with six category toggles, a player summary block and ten result rows
 * split into an upper and a lower group of five. Awake caches the ranking manager, string table
 * and the two panels. Start finds the rows and toggles, wires the clicks and requests category 1.
 * Picking a category stores its number in m_uIndex and sends a refresh request.
 * ShowRankingMessage, given the reply data, then rewrites the summary labels and fills or blanks
 * each row. Start must finish before ShowRankingMessage runs, because the row arrays are created
 * there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using vallerel;

namespace AssemblyCSharp
{
	public class UIPaiHangBang : UILogicBase
	{
		public static string assetUrl = "UI/UIPaiHangBang.zwres";

		/// <summary>
		/// Ranking manager of the local player; it sends refresh requests and stores each reply
		/// passed to it.
		/// </summary>
		private RankingMgr m_RankingMgr;
		private Transform m_kDiBanPanel;
		private Transform m_kGridPanel;
		private	UIToggle[] m_kAttributeRanking;
		/// <summary>
		/// Upper five result rows (list positions 0-4); m_kToggleDown holds the lower five
		/// (positions 5-9).
		/// </summary>
		private GameObject[] m_kToggleUp;
		private GameObject[] m_kToggleDown;
		private	UISprite m_kTittleSprite;
		/// <summary>
		/// Currently selected category number (1-6), parsed from the toggle name; it also picks the
		/// "DATATYPE_" label prefix and whether the title sprite shows.
		/// </summary>
		private	uint m_uIndex;
		private StringTable m_sStringTable;
	
		private void Awake()
		{
			m_RankingMgr = GameClient.Instance.SelfPlayer.IRankingMgr;

			m_sStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable> (DataTableName.STRING_TABLE);

			m_kDiBanPanel = transform.FindChild("Camera/Anchor/Panel_Di");

			m_kGridPanel = transform.FindChild("Camera/Anchor/Panel_Pang");
		}


		
		/// <summary>
		/// Uses m_kGridPanel, which Awake assigns, so Awake must have run first.
		/// </summary>
		private void Start()
		{
			ChangeUi (typeof(UIPaiHangBang));
			m_kDiBanPanel = transform.FindChild("Camera/Anchor/Panel_Di");
			
			UIEventListener.Get(m_kDiBanPanel.FindChild("Sprite_PiDaiZuo/Sprite_Bangzhu").gameObject).onClick += delegate(GameObject go)
			{
				transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(true);
			};
			
			UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Bangzhu/Button").gameObject).onClick += delegate(GameObject go)
			{
				transform.FindChild("Camera/Anchor/Panel_Bangzhu").gameObject.SetActive(false);
			};
			
			// Both row groups are built in one loop, so index i in each array is the same visual
			// column, Toggle1 to Toggle5.
			m_kToggleUp = new GameObject[5];
			m_kToggleDown = new GameObject[5];
			for(int i=0; i<m_kToggleUp.Length; i++)
			{
				m_kToggleUp[i] = m_kGridPanel.FindChild("GameObject/GameObject1/Toggle"+ (i+1)).gameObject;
				m_kToggleUp[i].GetComponent<UIToggle>().optionCanBeNone = true;

				m_kToggleDown[i] = m_kGridPanel.FindChild("GameObject/GameObject2/Toggle" + (i+1)).gameObject;
				m_kToggleDown[i].GetComponent<UIToggle>().optionCanBeNone = true;
			}



			// Category toggles are named "Toggle_1" to "Toggle_6"; OnToggleClicked depends on that
			// naming to recover the category number.
			m_kAttributeRanking = new UIToggle[6];
			for(int i=0; i<m_kAttributeRanking.Length; i++)
			{
				m_kAttributeRanking[i] = m_kDiBanPanel.transform.FindChild("Toggle_"+(i+1)).GetComponent<UIToggle>();
				m_kAttributeRanking[i].optionCanBeNone = true;
				UIEventListener.Get(m_kAttributeRanking[i].gameObject).onClick += OnToggleClicked;
			}

			UIEventListener.Get (m_kDiBanPanel.FindChild ("Image Button_X").gameObject).onClick += OnCloseClick;


			m_kTittleSprite = m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_WoDeXX/Sprite").GetComponent<UISprite> ();
			m_kTittleSprite.atlas = Singleton<FontAndAtlasMgr>.Instance.m_TownAtlas;
			m_kTittleSprite.gameObject.SetActive(false);
			// Runs only after the row arrays above exist, because ClearRankingData walks them.
			ClearRankingData ();

			// Opens on category 1 with the first toggle selected, matching the request just sent.
			m_uIndex = 1;
			m_RankingMgr.SendRefreshRankingRequestMsg(m_uIndex);
			m_kAttributeRanking[0].value = true;

			BeginUi (gameObject);
		}

		private void OnDestroy ()
		{
		}

		private void OnCloseClick(GameObject btn)
		{
			UIMgr.instance.CloseUi<UIPaiHangBang> ();
		}

		/// <summary>
		/// Forces the clicked toggle on, because optionCanBeNone would otherwise let a second click
		/// clear the selection.
		/// </summary>
		private void OnToggleClicked(GameObject kTooggle)
		{
			kTooggle.GetComponent<UIToggle> ().value = true;
			// Substring(7) skips the seven characters of "Toggle_", so "Toggle_4" gives 4; a name
			// without a numeric suffix would make uint.Parse throw.
			m_uIndex = uint.Parse(kTooggle.name.Substring(7));
			m_RankingMgr.SendRefreshRankingRequestMsg(m_uIndex);
			// Springs the grid panel back to its top position with strength 13 so the new list
			// starts at the top.
			SpringPanel.Begin (m_kGridPanel.gameObject, new Vector3(0,1,0), 13f);

		}

		/// <summary>
		/// Reply handler. It blanks every row first so stale entries from the previous category do
		/// not remain.
		/// </summary>
		public void ShowRankingMessage(RankingMsgData kRankingMsgData)
		{
			ClearRankingData ();
			// Uses the locally selected m_uIndex, not the reply's ranking ID, to decide whether
			// the title block shows.
			if(m_uIndex == 2uL)
			{
				PlayerTitleTable playerTile = Singleton<DataTableMgr>.Instance.GetDataTable<
					PlayerTitleTable>(DataTableName.PLAYER_TITLE_TABLE);
				uint titleLvl = GameClient.Instance.SelfPlayer.Data.GetAttribute(
						"titlelv").AttributeValue.AsUInt();
				PlayerTitle nextTitle = playerTile.GetTitleByLevel(titleLvl);
				m_kTittleSprite.gameObject.SetActive(true);
				m_kTittleSprite.gameObject.transform.FindChild("Label").GetComponent<UILabel>().text = nextTitle.Step;
				m_kTittleSprite.spriteName = nextTitle.Icon;
			}
			else
			{
				m_kTittleSprite.gameObject.SetActive(false);
			}

		

			// String keys are built from the reply's ranking ID, e.g. ID 3 gives "RANKING_03",
			// "RANKING_Two_03" and "RANKING_STTRIBUTE_03".
			m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_Chenghao").GetComponent<UILabel>().text = 
				m_sStringTable.GetString ("RANKING_0" + (uint)kRankingMsgData.m_uRankingID);
			m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_Chenghao2").GetComponent<UILabel>().text = 
				m_sStringTable.GetString ("RANKING_Two_0" + (uint)kRankingMsgData.m_uRankingID);
			m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_WoDeXX").GetComponent<UILabel>().text = 
				m_sStringTable.GetString ("RANKING_STTRIBUTE_0" + (uint)kRankingMsgData.m_uRankingID);
			m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_XX").GetComponent<UILabel>().text = 
				GetSelfAttribute((int)kRankingMsgData.m_uRankingID).ToString();

			m_RankingMgr.SaveAndAddRankingMassage(kRankingMsgData.m_uRetCode,
			                                      kRankingMsgData.m_uRankingID,
			                                      kRankingMsgData.m_uNumber,
			                                      kRankingMsgData.m_kRankingRoles);

			// A rank number of 0 means the player is not ranked, so the rank value label is
			// hidden.
			if(kRankingMsgData.m_uNumber == 0)
			{
				m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_WoDePaiMing").GetComponent<UILabel>().text = 
					m_sStringTable.GetString ("SORRY_NOT_IN_RANKING");
				m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_PaiMing").gameObject.SetActive(false);
			}
			else
			{
				m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_WoDePaiMing").GetComponent<UILabel>().text = 
					m_sStringTable.GetString ("MY_RANKING");
				m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_PaiMing").gameObject.SetActive(true);
				m_kDiBanPanel.FindChild("Sprite_DiBan_XianShi/Label_PaiMing").GetComponent<UILabel>().text = kRankingMsgData.m_uNumber.ToString();
			}

			// Ten positions map to two groups of five. Positions 0-4 go to the upper row i, and
			// positions 5-9 go to the lower row i-5. With 7 roles, upper rows 0-4 and lower rows
			// 0-1 are filled, and lower rows 2-4 are blanked.
			for(int i=0; i<10; i++)
			{
				if(i < m_kToggleUp.Length)
				{
					if(i >=  kRankingMsgData.m_kRankingRoles.Count)
					{
						WriteNull(i, m_kToggleUp);
						continue;
					}
				
					WriteRankingData(kRankingMsgData.m_kRankingRoles, i, m_kToggleUp,i);
					continue;
				}
				if(i >= kRankingMsgData.m_kRankingRoles.Count )
				{
					WriteNull(i - m_kToggleUp.Length, m_kToggleDown);
					continue;
				}
				WriteRankingData(kRankingMsgData.m_kRankingRoles, i - m_kToggleUp.Length, m_kToggleDown,i);
			}
		}

		/// <summary>
		/// Returns the player's own value for a category. 1 is combat power, 2 is title experience,
		/// 3 and 4 are sums of floored attack or defence values, 5 is max HP, and 6 is the sum of
		/// the three god stats. Any other index returns 0.
		/// </summary>
		private double GetSelfAttribute(int nIndex)
		{
			ZWPlayerData playerData = GameClient.Instance.SelfPlayer.Data as ZWPlayerData;
			double dAttribute = 0;
			switch(nIndex)
			{
			case 1:
				dAttribute = GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.NowPlayerCombatPower;
				break;
			case 2:
				dAttribute = GameClient.Instance.SelfPlayer.Data.GetAttribute(
					"titleexp").AttributeValue.AsUInt();
				break;
			case 3:
				double oPhyAtt = Math.Floor(playerData.GetFinalCompoundAttribute(
						"phyatk").AsFloat());
				double oPeerAtt = Math.Floor(playerData.GetFinalCompoundAttribute(
					"peeratk").AsFloat());
				double oMagAtt = Math.Floor(playerData.GetFinalCompoundAttribute(
					"magatk").AsFloat());

				dAttribute = oPhyAtt + oPeerAtt + oMagAtt;
				break;
			case 4:
				double oPhyDef = Math.Floor(playerData.GetFinalCompoundAttribute(
						"phydef").AsFloat());
				double oPeerDef = Math.Floor(playerData.GetFinalCompoundAttribute(
					"peerdef").AsFloat());
				double oMagDef = Math.Floor(playerData.GetFinalCompoundAttribute(
					"magdef").AsFloat());

				dAttribute = oPhyDef + oPeerDef + oMagDef;
				break;
			case 5:
				// Unlike the other cases, this reads GetCompoundAttribute rather than
				// GetFinalCompoundAttribute.
				dAttribute = Math.Floor(playerData.GetCompoundAttribute("hpmax").AsFloat());
				break;
			case 6:
				// Below the system's opening level, category 6 reports 0 instead of reading the
				// god attributes.
				if(GameClient.Instance.SelfPlayer.Data.GetAttribute(
					"level").AttributeValue.AsInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
				{
					double oPeerless = Math.Floor(playerData.GetFinalCompoundAttribute(
						"godpeerless").AsFloat());
					double oStrength = Math.Floor(playerData.GetFinalCompoundAttribute(
						"godstrength").AsFloat());
					double oIntellect = Math.Floor(playerData.GetFinalCompoundAttribute(
						"godintellect").AsFloat());
					dAttribute = oPeerless + oStrength + oIntellect;
				}
				else
					dAttribute = 0;
				break;
			}
			return dAttribute;

		}

		/// <summary>
		/// nIndex selects the row inside kGameObject, and nCount selects the role in the full list,
		/// e.g. position 7 writes role 7 into lower row 2.
		/// </summary>
		private void WriteRankingData(List<RankingRole> rankingRoles, int nIndex, GameObject[] kGameObject, int nCount)
		{
			kGameObject[nIndex].transform.FindChild("Label_JueSeMingCheng").GetComponent<UILabel>().text = rankingRoles[nCount].sRoleName.ToString();
			kGameObject[nIndex].transform.FindChild("Label_LV").GetComponent<UILabel>().text = 
							m_sStringTable.GetString ( "DATATYPE_"+ m_uIndex) + rankingRoles[nCount].uRankingProp.ToString();
			kGameObject[nIndex].transform.FindChild("Label_1").GetComponent<UILabel>().text = rankingRoles[nCount].uNumber.ToString();
			kGameObject[nIndex].transform.FindChild("Sprite").GetComponent<UISprite>().atlas = Singleton<FontAndAtlasMgr>.Instance.m_TownAtlas;

			kGameObject[nIndex].transform.FindChild("Sprite_Di").gameObject.SetActive(true);
			kGameObject[nIndex].transform.FindChild("Sprite").gameObject.SetActive(true);

			// Only three school types set an icon; any other type keeps whatever sprite name the
			// row already had.
			if(rankingRoles[nCount].uSchoolType == (uint)SchoolType.ALCHEMIST)
              kGameObject[nIndex].transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = IconName.ALCHEMIST_ICO;
			else if(rankingRoles[nCount].uSchoolType == (uint)SchoolType.BLADEMASTER)
							
			  kGameObject[nIndex].transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = IconName.ASSASSIN_ICO;
			else if(rankingRoles[nCount].uSchoolType == (uint)SchoolType.FENCER)
			
              kGameObject[nIndex].transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = IconName.FENCER_ICO;

		}

		/// <summary>
		/// Empties one row's labels and hides its icon and backing sprite for positions with no
		/// role.
		/// </summary>
		private void WriteNull(int nIndex, GameObject[] kGameObject)
		{
			kGameObject[nIndex].transform.FindChild("Label_JueSeMingCheng").GetComponent<UILabel>().text = String.Empty;
			kGameObject[nIndex].transform.FindChild("Label_LV").GetComponent<UILabel>().text = String.Empty;
			kGameObject[nIndex].transform.FindChild("Label_1").GetComponent<UILabel>().text = String.Empty;
			kGameObject[nIndex].transform.FindChild("Sprite").gameObject.SetActive(false);
			kGameObject[nIndex].transform.FindChild("Sprite_Di").gameObject.SetActive(false);
		}

		/// <summary>
		/// Hides every child named "Sprite" that has a UISprite and empties every UILabel in both
		/// groups. The loop counts the upper row's children but also indexes the lower row, so each
		/// lower row needs at least as many children as its upper pair.
		/// </summary>
		private void ClearRankingData()
		{
			for(int i=0; i<m_kToggleUp.Length; i++)
			{
				for(int j=0; j<m_kToggleUp[i].transform.childCount; j++)
				{
					if(m_kToggleUp[i].transform.GetChild(j).gameObject.GetComponent<UISprite>() != null && m_kToggleUp[i].transform.GetChild(j).gameObject.name == "Sprite")
						m_kToggleUp[i].transform.GetChild(j).gameObject.SetActive(false);
					
					if(m_kToggleDown[i].transform.GetChild(j).gameObject.GetComponent<UISprite>() != null && m_kToggleDown[i].transform.GetChild(j).gameObject.name == "Sprite")
						m_kToggleDown[i].transform.GetChild(j).gameObject.SetActive(false);
					
					if(m_kToggleUp[i].transform.GetChild(j).gameObject.GetComponent<UILabel>() != null)
						m_kToggleUp[i].transform.GetChild(j).gameObject.GetComponent<UILabel>().text = String.Empty;
					
					if(m_kToggleDown[i].transform.GetChild(j).gameObject.GetComponent<UILabel>() != null)
						m_kToggleDown[i].transform.GetChild(j).gameObject.GetComponent<UILabel>().text = String.Empty;
				}
				
			}
		}
	}
}
