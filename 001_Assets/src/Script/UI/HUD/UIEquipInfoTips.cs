/*
 * Fills a panel with one equipment item's details as a single multi-line label built from the
 * item's attributes. Awake caches the child transforms and labels and hides both sub-panels, so
 * ShowEquipInfoWindow must run after it. That method reveals the equipment sub-panel and
 * concatenates sections for tips, strengthen level, slot-specific stats, socketed gems, required
 * level, profession and sell price. Socketed gems are resolved through kit bag page 5, and
 * GemShuXingStr turns each one into a single stat line.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace AssemblyCSharp
{
	public class UIEquipInfoTips : UILogicBase
	{
		
		private Transform m_MainPanel;
		private Transform m_TiShiKuangPanel;
		private Transform m_EquipInfoPanel;
		private UILabel m_EquipNamelab;
		private UILabel m_EquipInfoLab;
		
		private UISprite m_ZheDangSpr;//遮挡，不让用户在弹出这个界面时操作其他界面
		
		
		public static string assetUrl = @"UI/UIAlertWindow.zwres";

		// Use this for initialization
	
		
		void Awake ()
		{
			base.transform.localPosition = new Vector3 (0, 0, 0.2f);
			
			
			m_MainPanel = base.transform.FindChild ("Camera/Anchor/Panel");
			// Depth 400 sets this panel's NGUI draw order; panels with a higher depth render above
			// those with a lower one.
			m_MainPanel.GetComponent<UIPanel>().depth = 400;
			m_MainPanel.gameObject.SetActive(true);
			
		
			m_TiShiKuangPanel = m_MainPanel.FindChild ("Object_1");
			m_EquipInfoPanel = m_MainPanel.FindChild ("Object_2");
			// Both sub-panels start hidden; only ShowEquipInfoWindow turns Object_2 on, and
			// nothing here ever shows Object_1.
			m_TiShiKuangPanel.gameObject.SetActive(false);
			m_EquipInfoPanel.gameObject.SetActive(false);
			
			// The labels live under Object_2, so these lookups must come after that transform is
			// assigned above.
			m_EquipNamelab = m_EquipInfoPanel.FindChild("Label_1").GetComponent<UILabel>();
			m_EquipInfoLab = m_EquipInfoPanel.FindChild("Label_2").GetComponent<UILabel>();
			
			// BeginUi is called only after every lookup, so all cached fields are set by the time
			// it runs.
			BeginUi (gameObject);
			
		}
		
		/// <summary>
		/// 显示装备信息的界面
		/// </summary>
		public void ShowEquipInfoWindow(Item equipitem)
		{
			m_EquipInfoPanel.gameObject.SetActive(true);
			// Gem ids stored in the hole attributes are looked up only on kit bag page 5.
			KitBagPage petemblempage = GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(5u);
			
			m_EquipNamelab.text = equipitem.GetAttribute( "name").AttributeValue.AsString();
			string strtips = equipitem.GetAttribute( "itemtips1").AttributeValue.AsString() + "\n";
			
			int strenlv = equipitem.GetAttribute( "itemstrenlv").AttributeValue.AsInt();
			String strlvstr = (string)StringTable.instance.GetString("STRENLEVEL")
							+ StringTable.instance.GetItemStrLvl(strenlv) + "\n";
			
			
			// Sections left null drop out of the final text, because C# string concatenation
			// treats null as empty.
			string strAttr1 = null;
			string strAttr2 = null;
			string gemeffecttips = null;
			string gemshuxing1 = null;
			string gemshuxing2 = null;
			string gemshuxing3 = null;

			string useleveltips = (string)StringTable.instance.GetString("NEED_LEVEL") + equipitem.GetAttribute( "itemuselv").AttributeValue.AsString()  + "\n";
			PlayerType itemplayertype = (PlayerType)equipitem.GetAttribute( "itemprf").AttributeValue.AsInt();
			// Stays null, and so is left out of the text, for any profession other than the three
			// checked below.
			string needplayertype = null;
			if (itemplayertype == PlayerType.FENCER)
			{
				needplayertype = (string)StringTable.instance.GetString("NEED_PLAYERTYPE") + "剑客\n";
			}
			if (itemplayertype == PlayerType.ALCHEMIST)
			{
				needplayertype = (string)StringTable.instance.GetString("NEED_PLAYERTYPE") + "术士\n";
			
			}
			if (itemplayertype == PlayerType.ASSASSIN)
			{
				needplayertype = (string)StringTable.instance.GetString("NEED_PLAYERTYPE") + "法师\n";
			}
			
			string sellpricetips = (string)StringTable.instance.GetString("SELL_PRICE") + equipitem.GetAttribute( "itemprice").AttributeValue.AsInt()  + "\n";
			
			// The subtype is read unsigned and cast through int to the enum; a subtype with no
			// case leaves both attribute lines null.
			EQUIP_SUBSORT equipwidget = (EQUIP_SUBSORT)(int)equipitem.GetAttribute("itemsubtype").AttributeValue.AsUInt();
			switch(equipwidget)
			{
			case EQUIP_SUBSORT.ITEM_NECKLACE:
				strAttr1 = (string)StringTable.instance.GetString("HP_INCREASE") + equipitem.GetAttribute( "hpmax").AttributeValue.AsFloat()  + "\n";
				break;
			case EQUIP_SUBSORT.ITEM_HELMET:
				strAttr1 = (string)StringTable.instance.GetString("magdef") + equipitem.GetAttribute( "magdef").AttributeValue.AsFloat()  + "\n";
				break;
			case EQUIP_SUBSORT.ITEM_CLOTHES:
				strAttr1 = (string)StringTable.instance.GetString("phydef") + equipitem.GetAttribute( "phydef").AttributeValue.AsFloat()  + "\n";
				break;
			// Weapons get two lines, but only for FENCER and ALCHEMIST items; a weapon for any
			// other profession shows no attack lines.
			case EQUIP_SUBSORT.ITEM_WEAPON:
				PlayerType playerType = itemplayertype;
				if( playerType == PlayerType.FENCER)
				{
					strAttr1 = (string)StringTable.instance.GetString("phyatk") + equipitem.GetAttribute( "phyatk").AttributeValue.AsFloat()  + "\n";
					strAttr2 = (string)StringTable.instance.GetString("peeratk") + equipitem.GetAttribute( "peeratk").AttributeValue.AsFloat()  + "\n";
				}
				if (playerType == PlayerType.ALCHEMIST)
				{
					strAttr1 = (string)StringTable.instance.GetString("magatk") + equipitem.GetAttribute( "magatk").AttributeValue.AsFloat()  + "\n";
					strAttr2 = (string)StringTable.instance.GetString("peeratk") + equipitem.GetAttribute( "peeratk").AttributeValue.AsFloat()  + "\n";
				}
				break;
			case EQUIP_SUBSORT.ITEM_RING:
				strAttr1 = (string)StringTable.instance.GetString("peeratk") + equipitem.GetAttribute( "peeratk").AttributeValue.AsFloat()  + "\n";
				break;
			case EQUIP_SUBSORT.ITEM_SHOE:
				strAttr1 = (string)StringTable.instance.GetString("peerdef") + equipitem.GetAttribute( "peerdef").AttributeValue.AsFloat()  + "\n";
				break;
			}
			
			// A hole counts as filled only when the attribute exists and holds a nonzero gem id.
			// The gem-effect heading is added only for hole 1, so gems in holes 2 or 3 alone
			// appear without it.
			if(equipitem.GetAttribute( "itemhole1") != null && equipitem.GetAttribute( "itemhole1").AttributeValue.AsULong() != 0)//返回宝石
			{
				Item gem1 = petemblempage.GetItem(equipitem.GetAttribute( "itemhole1").AttributeValue.AsULong());
				gemshuxing1 = GemShuXingStr(gem1) + "\n";
				gemeffecttips = (string)StringTable.instance.GetString("GEM_ADD_EFFECT") + "\n";
			}
			if(equipitem.GetAttribute( "itemhole2") != null && equipitem.GetAttribute( "itemhole2").AttributeValue.AsULong() != 0)
			{
				Item gem2 = petemblempage.GetItem(equipitem.GetAttribute( "itemhole2").AttributeValue.AsULong());
				gemshuxing2 = GemShuXingStr(gem2) + "\n";
			}
			if(equipitem.GetAttribute( "itemhole3") != null && equipitem.GetAttribute( "itemhole3").AttributeValue.AsULong() != 0)
			{
				Item gem3 = petemblempage.GetItem(equipitem.GetAttribute( "itemhole3").AttributeValue.AsULong());
				gemshuxing3 = GemShuXingStr(gem3) + "\n";
			}
			
			// Example: an unsocketed helmet for a FENCER gives tips, strengthen level, magic
			// defence, use level, profession and sell price lines, each ending in a newline.
			m_EquipInfoLab.text = strtips+strlvstr+strAttr1+strAttr2+gemeffecttips+gemshuxing1+gemshuxing2+gemshuxing3+useleveltips+needplayertype+sellpricetips;
			
			
			
		}
		
		
		 /// <summary>
		 /// Maps a gem's subtype, 1 to 7, onto one stat label plus its value, with no trailing
		 /// newline. Any other subtype returns null, which the caller's appended newline turns into
		 /// a bare empty line.
		 /// </summary>
		 string GemShuXingStr(Item showgem)
		{
			string gemattrstr = null;
			int subtype = showgem.GetAttribute( "itemsubtype").AttributeValue.AsInt();
			switch(subtype)
			{
			case 1:
				gemattrstr = (string)StringTable.instance.GetString("HP_INCREASE") + showgem.GetAttribute( "hpmax").AttributeValue.AsFloat() ;
				break;
			case 2:
				gemattrstr = (string)StringTable.instance.GetString("phyatk") + showgem.GetAttribute( "phyatk").AttributeValue.AsFloat();
				break;
			case 3:
				gemattrstr = (string)StringTable.instance.GetString("magatk") + showgem.GetAttribute( "magatk").AttributeValue.AsFloat();
				break;
			case 4:
				gemattrstr = (string)StringTable.instance.GetString("peeratk") + showgem.GetAttribute( "peeratk").AttributeValue.AsFloat();
				break;
			case 5:
				gemattrstr = (string)StringTable.instance.GetString("phydef") + showgem.GetAttribute( "phydef").AttributeValue.AsFloat();
				break;
			case 6:
				gemattrstr = (string)StringTable.instance.GetString("magdef") + showgem.GetAttribute( "magdef").AttributeValue.AsFloat();
				break;
			case 7:
				gemattrstr = (string)StringTable.instance.GetString("peerdef") + showgem.GetAttribute( "peerdef").AttributeValue.AsFloat();
				break;
			}
			return gemattrstr;
		}
		
		
	}
}
