using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UIMoHunQuZhu : MoHunWindowBase
	{
		int m_Index;
		private Transform m_btnQuZhu;
		private Transform m_btnClose;

		private UILabel    m_LabelName;
		private UILabel    m_LabelSkillName;
		private UILabel    m_LabelSkillNameValue;
		private UILabel    m_LabelSkillDetailName;
		private UILabel    m_LabelSpecilName;
		private UISprite   m_SprBackground;
		private UILabel	   m_LabelMoney;
		private UISprite   m_YinYuanBao;
		private UISprite   m_JinYuanBao;

		private List<Transform>  m_ControlItems = new List<Transform>();
		private List<UILabel>	m_SkillDetails = new List<UILabel>();		
		private List<UILabel>	m_Specils = new List<UILabel>();		

		int NameHeight = 40;
		int SkillNameHeight = 30;
		int SkillDetailHeight = 30;
		int SpecialHeight = 30;
		int QuZhuHeight = 50;
		
		int SkillDetailPosX = -30;
		int CloseBtnPosX = 140;
		int SkillNamePosX = -120;
		int YuanBaoWidth = 25;
		
		public UIMoHunQuZhu()
		{
		}

		public override void Start()
		{
			base.Start();
			
			m_LabelName = m_Panel.transform.FindChild("Label_Name").GetComponent<UILabel>();
			m_LabelSkillName = m_Panel.transform.FindChild("Label_1").GetComponent<UILabel>();
			m_LabelSkillNameValue = m_Panel.transform.FindChild("Label_2").GetComponent<UILabel>();			
			m_LabelSkillDetailName = m_Panel.transform.FindChild("Label_3").GetComponent<UILabel>();		
			m_LabelSpecilName = m_Panel.transform.FindChild("Label_5").GetComponent<UILabel>();			
			m_Panel.transform.FindChild("Label_6").GetComponent<UILabel>();
			m_SprBackground = m_Panel.transform.FindChild("Sprite_Di").GetComponent<UISprite>();
			
			m_LabelMoney = m_Panel.transform.FindChild("Label_Money").GetComponent<UILabel>();		
			m_YinYuanBao = m_Panel.transform.FindChild("Sprite_YinYuanBao").GetComponent<UISprite>();		
			m_JinYuanBao = m_Panel.transform.FindChild("Sprite_JinYuanBao").GetComponent<UISprite>();		
			
			m_btnQuZhu = m_Panel.transform.FindChild("Button_QuZhu");
			UIEventListener.Get(m_btnQuZhu.gameObject).onClick += OnQuZhuClicked;
			m_btnClose = m_Panel.transform.FindChild("Button_Close");
			UIEventListener.Get(m_btnClose.gameObject).onClick += OnCloseClicked;
			BoxCollider c = m_Panel.AddComponent<BoxCollider>();
			c.size = new Vector3(2048f,2048f,1f);
		}

		public void SetOwenIndex(int nIndex)
		{
			m_Index = nIndex;
		}
			
		public override void OnShow()
		{
			base.OnShow();
			ClearDetail();
			List<Item> MagicGhostList = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRefreshMGList();
			if (m_Index >= 0 && m_Index < MagicGhostList.Count && MagicGhostList[m_Index] != null)
			{
				bool bQuZhu = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CanExtractMG() 
					&& GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurChallengeMG == null 
					&& GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRemoveCount() < 2;
				BuildDetailPanel(MagicGhostList[m_Index], bQuZhu);
			}
		}

		public void ClearDetail()
		{
			for (int i = 0; i < m_SkillDetails.Count; i++)
			{
				UnityEngine.Object.DestroyImmediate(m_SkillDetails[i].gameObject);
			}
			m_SkillDetails.Clear();

			for (int i = 0; i < m_Specils.Count; i++)
			{
				UnityEngine.Object.DestroyImmediate(m_Specils[i].gameObject);
			}
			m_Specils.Clear();

			m_btnQuZhu.FindChild("Background_1").gameObject.SetActive(false);
			m_btnQuZhu.FindChild("Background").gameObject.SetActive(false);
			m_btnQuZhu.GetComponent<UIImageButton>().enabled = false;
			m_YinYuanBao.gameObject.SetActive(false);
			m_JinYuanBao.gameObject.SetActive(false);
		}

		public void BuildDetailPanel(Item mg , bool bQuZhu)
		{
            MagicGhostTables magicghost_tbl = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
			int Height = 0;
			
			Height += NameHeight;			
			Height += SkillNameHeight;			
			
			List<MGSkillData> MGSkillDataList = magicghost_tbl.GetSkillData(mg.ID);
			float fQualityExp = mg.GetAttribute("mgqualityexp").AttributeValue.AsFloat(); 
			int QualityID = magicghost_tbl.GetQualityID(fQualityExp);
			string sColor = QualityColorValue.GetQualityColorValue((ItemColor)QualityID);
			string strName = mg.GetAttribute("name").AttributeValue.AsString();
			strName = string.Format("[{0}]{1}[-]",sColor,strName);
			m_LabelName.text = strName;
			int nSkillCount = 0;
			if (MGSkillDataList != null && MGSkillDataList.Count > 0)
			{
				MGQualityData qd = magicghost_tbl.GetMGQualityData(QualityID);
				for (int n = 0; n < (int)MGSkillProperty.MG_Property_End; n++)
				{
					if (nSkillCount > 3)
						break;
					MGSkillProperty p = (MGSkillProperty)n;
					DynamicAttribute attri = mg.GetAttribute(p.ToString());
					if (attri != null)
					{
						float fValue = attri.AttributeValue.AsFloat();
						string strAttri = magicghost_tbl.GetAttributeName(p);
						GameObject obj = UnityEngine.Object.Instantiate(m_LabelSkillNameValue.gameObject) as GameObject;
						obj.name = "SkillDesc-" + n;
						obj.transform.parent = m_LabelSkillNameValue.transform.parent;
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = Vector3.zero;
						obj.GetComponent<UILabel>().text = string.Format("[{0}]{1} + {2}[-]", sColor, strAttri, Mathf.Floor(fValue));
						m_SkillDetails.Add(obj.GetComponent<UILabel>());
						nSkillCount++;
					}
				}
				Height += SkillDetailHeight * (nSkillCount - 1);
				m_LabelSkillNameValue.text = string.Format("[{0}]{1}{2}[-]", sColor, qd.skillLevelDesc, MGSkillDataList[0].Name);
			}
			
			Height += SpecialHeight;	
			
			nSkillCount = 0;
			for (int i = 0; i < (int)MGSpecialProperty.MG_AdditionProperty_End; i++)
			{
				DynamicAttribute attri = mg.GetAttribute(((MGSpecialProperty)i).ToString());
				if (attri != null)
				{
					float nValue = attri.AttributeValue.AsFloat();
					if (nValue > 0.00f)
					{
						string strAttri = magicghost_tbl.GetSpecialAttributeName((MGSpecialProperty)i);
						GameObject obj = UnityEngine.Object.Instantiate(m_LabelSkillNameValue.gameObject) as GameObject;
						obj.name = "Special-" + i;
						obj.transform.parent = m_LabelSkillNameValue.transform.parent;
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = Vector3.zero;
						obj.GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]",sColor, strAttri);
						m_Specils.Add(obj.GetComponent<UILabel>());
						nSkillCount++;
					}
				}
			}
			
			if (nSkillCount < 1)
			{
				GameObject obj = UnityEngine.Object.Instantiate(m_LabelSkillNameValue.gameObject) as GameObject;
				obj.name = "Special-" + 0;
				obj.transform.parent = m_LabelSkillNameValue.transform.parent;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				obj.GetComponent<UILabel>().text = "无";
				m_Specils.Add(obj.GetComponent<UILabel>());
				nSkillCount++;
			}
			
			if (nSkillCount > 0)
				Height += (nSkillCount - 1) * SpecialHeight;
			
			Height += YuanBaoWidth;

			Height += QuZhuHeight;
			Height += 20;
			
			float fTotal = Height / 2f;
			m_LabelName.transform.localPosition = new Vector3(m_LabelName.transform.localPosition.x, fTotal, m_LabelName.transform.localPosition.z);
			fTotal -= NameHeight;
			
			m_LabelSkillName.transform.localPosition = new Vector3(m_LabelSkillName.transform.localPosition.x, fTotal, m_LabelSkillName.transform.localPosition.z);
			m_LabelSkillNameValue.transform.localPosition = new Vector3(m_LabelSkillNameValue.transform.localPosition.x, fTotal, m_LabelSkillNameValue.transform.localPosition.z);
			fTotal -= SkillNameHeight;
			
			m_LabelSkillDetailName.transform.localPosition = new Vector3(m_LabelSkillDetailName.transform.localPosition.x, fTotal, m_LabelSkillDetailName.transform.localPosition.z);
			
			for (int i = 0; i < m_SkillDetails.Count; i++)
			{
				m_SkillDetails[i].transform.localPosition = new Vector3(SkillDetailPosX, fTotal, m_SkillDetails[i].transform.localPosition.z);
				fTotal -= SkillDetailHeight;
			}
			
			m_LabelSpecilName.transform.localPosition = new Vector3(m_LabelSpecilName.transform.localPosition.x, fTotal, m_LabelSpecilName.transform.localPosition.z);
			
			for (int i = 0; i < m_Specils.Count; i++)
			{
				m_Specils[i].transform.localPosition = new Vector3(SkillDetailPosX, fTotal, m_Specils[i].transform.localPosition.z);
				fTotal -= SpecialHeight;
			}
			
			m_LabelMoney.transform.localPosition = new Vector3(m_LabelMoney.transform.localPosition.x, fTotal - 5, m_LabelMoney.transform.localPosition.z);
			m_YinYuanBao.transform.localPosition = new Vector3(m_YinYuanBao.transform.localPosition.x, fTotal - 5, m_YinYuanBao.transform.localPosition.z);
			m_JinYuanBao.transform.localPosition = new Vector3(m_JinYuanBao.transform.localPosition.x, fTotal - 5, m_JinYuanBao.transform.localPosition.z);
			if (GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRemoveCount() < 1)
			{
				m_YinYuanBao.gameObject.SetActive(true);
			}
			else
			{
				m_JinYuanBao.gameObject.SetActive(true);
			}
			m_LabelMoney.text = GameClient.Instance.SelfPlayer.IMagicGhostMgr.GetRemoveCost().ToString();
			fTotal -= YuanBaoWidth ;
			
			m_btnQuZhu.localPosition = new Vector3(m_btnQuZhu.localPosition.x, fTotal - 20, m_btnQuZhu.localPosition.z);
			m_SprBackground.height = Height + 80;
			m_SprBackground.transform.localPosition = new Vector3(m_SprBackground.transform.localPosition.x, 10, m_SprBackground.transform.localPosition.z);
			m_btnClose.localPosition = new Vector3(m_btnClose.localPosition.x, m_SprBackground.height / 2 - 10, m_btnClose.localPosition.z);
			
			m_btnQuZhu.FindChild("Background_1").gameObject.SetActive(!bQuZhu);
			m_btnQuZhu.FindChild("Background").gameObject.SetActive(bQuZhu);
			m_btnQuZhu.GetComponent<UIImageButton>().enabled = bQuZhu;
			m_btnQuZhu.GetComponent<BoxCollider>().enabled = bQuZhu ;
		}

		public override void Init(GameObject panelParent, GameObject panel)
		{
			base.Init(panelParent, panel);
		}

		public override void Show()
		{
			base.Show();
		}

		public override void Hide()
		{
			base.Hide();
		}
		
		public void OnQuZhuClicked(GameObject btn)
		{
			 Client.GameClient.Instance.SelfPlayer.IMagicGhostMgr.RemoveMG(m_Index);
		}
				
		public void OnCloseClicked(GameObject btn)
		{
			Hide();
		}
	}
}
