/*
 * Drives the entry screen for an activity with three tiers, gated by player level 26, 35 and 50
 * and by a shared cap of two attempts read from the guchendungeontimes attribute. Start looks up
 * nodes by name, wires the click handlers, tints each tier by eligibility, shows money, silver and
 * remaining attempts, and caches the activity config table. Clicking a tier checks attempts, level
 * and free bag space again. It then writes that level to the ActivityGuChenNiXi object's CurLevel
 * and fills the confirm panel with the tier's prize rows. A separate challenge button requests the
 * dungeon, and other buttons open or close the rule and confirm panels or return to UIActivity.
 */
using System.Collections.Generic;


namespace AssemblyCSharp
{
	public class UIZombieCounterAttackActivityEntryPanel : UILogicBase
	{
		public static string assetUrl = "UI/UIGuchen.zwres";

		private UnityEngine.Transform m_kConfirmPanel;
		private UnityEngine.Transform m_kRulePanel;
		/// <summary>
		/// Config table set at the end of Start. The tier handlers index its m_kLevelDataMap with
		/// the keys 26, 35 and 50, so those keys must exist there.
		/// </summary>
		private GuChenNiXiConfig m_kTable;

		void Start()
		{
			ChangeUi(typeof(UIZombieCounterAttackActivityEntryPanel));
			m_kConfirmPanel = GetNodeInUniqueLeafNodeName("Panel_Queren");
			// Starts hidden. The tier handlers open it once their checks pass, and its own button
			// hides it again.
			m_kConfirmPanel.gameObject.SetActive(false);
			var kChallengeButton = GetNodeInUniqueLeafNodeName("Button_Tiaozhan");
			UIEventListener.Get(kChallengeButton.gameObject).onClick+=OnClickChallengeButton;
			m_kRulePanel = GetNodeInUniqueLeafNodeName("Panel_Guize");
			var kRuleButton = GetNodeInUniqueLeafNodeName("Panel/Button");
			UIEventListener.Get(kRuleButton.gameObject).onClick+=OnClickRuleButton;

			// Level and attempts are read once here, only for the initial tinting and labels. The
			// click handlers read both again, so their checks follow the current values even if
			// the tint is stale.
			var level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			var times = GameClient.Instance.SelfPlayer.Data.GetAttribute("guchendungeontimes").AttributeValue.AsInt();

			var kListItem = GetNodeInUniqueLeafNodeName("GameObject1");
			UIEventListener.Get(kListItem.gameObject).onClick+=OnClickDetailButton;
			// A tier is dimmed when the player is below its level or has used two attempts.
			// Color.gray * 0.6f scales every channel including alpha, giving (0.3, 0.3, 0.3, 0.6).
			if(level<26||times>=2)
			{
				SetSpriteColor(kListItem, UnityEngine.Color.gray * 0.6f);
			}
			else
			{
				SetSpriteColor(kListItem, UnityEngine.Color.white);
			}
			// The two Sprite_Zhou labels turn red only for a level shortfall, not for exhausted
			// attempts.
			if(level<26)
			{
				var node=GetNodeInUniqueLeafNodeName(kListItem, "Sprite_Zhou/Label1");

				var label = node.GetComponent<UILabel>();
				label.color=UnityEngine.Color.red;
				node=GetNodeInUniqueLeafNodeName(kListItem, "Sprite_Zhou/Label2");
				label = node.GetComponent<UILabel>();
				label.color=UnityEngine.Color.red;
			}
			// The second and third entries repeat this pattern with thresholds 35 and 50. Each
			// threshold must match the level key its click handler uses.
			kListItem = GetNodeInUniqueLeafNodeName("GameObject2");
			UIEventListener.Get(kListItem.gameObject).onClick+=OnClickDetailButton2;
			if(level<35||times>=2)
			{
				SetSpriteColor(kListItem, UnityEngine.Color.gray * 0.6f);
			}
			else
			{
				SetSpriteColor(kListItem, UnityEngine.Color.white);
			}
			if(level<35)
			{
				var node=GetNodeInUniqueLeafNodeName(kListItem, "Sprite_Zhou/Label1");

				var label = node.GetComponent<UILabel>();
				label.color=UnityEngine.Color.red;
				node=GetNodeInUniqueLeafNodeName(kListItem, "Sprite_Zhou/Label2");
				label = node.GetComponent<UILabel>();
				label.color=UnityEngine.Color.red;
			}
			kListItem = GetNodeInUniqueLeafNodeName("GameObject3");
			UIEventListener.Get(kListItem.gameObject).onClick+=OnClickDetailButton3;
			if(level<50||times>=2)
			{
				SetSpriteColor(kListItem, UnityEngine.Color.gray * 0.6f);
			}
			else
			{
				SetSpriteColor(kListItem, UnityEngine.Color.white);
			}
			if(level<50)
			{
				var node=GetNodeInUniqueLeafNodeName(kListItem, "Sprite_Zhou/Label1");

				var label = node.GetComponent<UILabel>();
				label.color=UnityEngine.Color.red;
				node=GetNodeInUniqueLeafNodeName(kListItem, "Sprite_Zhou/Label2");
				label = node.GetComponent<UILabel>();
				label.color=UnityEngine.Color.red;
			}


			var kCloseButton = GetNodeInUniqueLeafNodeName("Image Button_X");
			UIEventListener.Get(kCloseButton.gameObject).onClick+=OnClickCloseButton;

			var kCloseConfirmButton = GetNodeInUniqueLeafNodeName("Panel_Queren/Button");
			UIEventListener.Get(kCloseConfirmButton.gameObject).onClick+=OnClickCloseConfirmButton;

			var kCloseRuleButton = GetNodeInUniqueLeafNodeName("Panel_Guize/Button");
			UIEventListener.Get(kCloseRuleButton.gameObject).onClick+=OnClickCloseRuleButton;

			UILabel kMoneyLabel = GetNodeInUniqueLeafNodeName ("GameObject_Jinbi/Sprite_Jinbi_Di/Label").GetComponent<UILabel> ();
			UILabel kSilverLabel = GetNodeInUniqueLeafNodeName ("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel> ();
			ulong money = GameClient.Instance.SelfPlayer.Data.GetAttribute ("money").AttributeValue.AsULong ();
			// Money and silver are formatted by ProduceLargeNumberString. They are written only
			// here, so this panel does not refresh them after a purchase.
			kMoneyLabel.text = MiscUtils.ProduceLargeNumberString (money);
			ulong silver = GameClient.Instance.SelfPlayer.Data.GetAttribute ("silver").AttributeValue.AsULong ();
			kSilverLabel.text = MiscUtils.ProduceLargeNumberString (silver);

			var kAddBtn=GetNodeInUniqueLeafNodeName("GameObject_Jinbi/Sprite_Jinbi_Di/Image Button");
			UIEventListener.Get(kAddBtn.gameObject).onClick+=OnJinBiClick;

			var kNode=GetNodeInUniqueLeafNodeName("Panel/Label2/Label");
			// Remaining attempts shown as 2 - times: 0 used gives "2", 1 gives "1", 2 gives "0".
			kNode.GetComponent<UILabel>().text=(2-times).ToString();

			var tables= Singleton<DataTableMgr>.Instance.GetDataTable<ActivityTables>(DataTableName.ACTIVITY_TABLES);
			// Cached after the handlers are wired. The handlers that read m_kTable only run on
			// clicks after Start has returned.
			m_kTable=tables.GuChenNiXiCfg;

			BeginUi(this.gameObject);
		}
		private void OnJinBiClick(UnityEngine.GameObject btn)
		{
			// Opens the quick-buy flow for the MONEY type, passing false as its second argument.
			QuickBuyMgr.instance.OpenQuickBuyFunc (QuickBuyType.MONEY,false);
		}
		private void OnClickCloseRuleButton(UnityEngine.GameObject btn)
		{
			m_kRulePanel.gameObject.SetActive(false);
		}
		private void OnClickCloseConfirmButton(UnityEngine.GameObject btn)
		{
			m_kConfirmPanel.gameObject.SetActive(false);
		}
		private void OnClickCloseButton(UnityEngine.GameObject btn)
		{
			// Closing switches to the UIActivity screen instead of only hiding the sub-panels.
			UIMgr.instance.ShowUi<UIActivity>();
		}
		private void OnClickRuleButton(UnityEngine.GameObject btn)
		{
			m_kRulePanel.gameObject.SetActive(true);
		}
		/// <summary>
		/// Level-26 tier. The checks run in order: attempts, then level, then bag space. Each
		/// failure shows a toast and returns before CurLevel or the confirm panel are touched.
		/// </summary>
		private void OnClickDetailButton(UnityEngine.GameObject btn)
		{
			var times = GameClient.Instance.SelfPlayer.Data.GetAttribute("guchendungeontimes").AttributeValue.AsInt();
			if(times>=2)
			{
				UIMgr.instance.ShowToast("挑战次数已用完");
				return;
			}
			var level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			if(level<26)
			{
				UIMgr.instance.ShowToast("等级不足");
				return;
			}
			var kItemData = GameClient.Instance.SelfPlayer.Data.KitBagSys;

			Dictionary<int,int> tmpPrizeDic=m_kTable.m_kLevelDataMap[26].m_kPrizeTable2;
			List<Item> randomItemList=new List<Item>();
			foreach(var pair in tmpPrizeDic)
			{
				for(int j=0;j< pair.Value;j++)
				{
					Item tmpItem = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)pair.Key);
					randomItemList.Add(tmpItem);
				}
			}

			// At least four free cells in the common bag are required. With three or fewer, the
			// handler stops here.
			int freeSize = kItemData.GetFreeBagCellCount(KitBagePageDefine.COMMON_KITBAG);
			if(freeSize<4)
			{
				UIMgr.instance.ShowToast("角色背包已满");
				return;
			}
			var kActivity=Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi) as ActivityGuChenNiXi;
			// Writes the chosen tier into the shared activity object. Clicking another tier later
			// overwrites it.
			kActivity.CurLevel=26;
			m_kConfirmPanel.gameObject.SetActive(true);
			// Each prize row is a string pair: Key fills an even-numbered label and Value fills
			// the next odd one.
			List<System.Collections.Generic.KeyValuePair<string,string>> tmpList=m_kTable.m_kLevelDataMap[26].m_kPrizeTable;
			UnityEngine.Transform node =null;
			int tmpIndex=2;
			int dIndex=0;
			// Trace: tmpIndex 2, 4, 6, 8 and 10 fill Label2 to Label11 from rows 0 to 4. At 12 it
			// drops to 11, and the step makes it 13, so row 5 fills Label13 and Label14 and
			// Label12 is skipped. At 15 the loop ends. The list needs at least six rows, and only
			// the first six are shown.
			for(;tmpIndex<=14;tmpIndex+=2)
			{
				if(tmpIndex==12)
				{
					tmpIndex--;
				}
				else
				{
					string nodeName=string.Format("Label{0:D}/Label",tmpIndex);
					node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,nodeName);
					string itemName=tmpList[dIndex].Key;
					node.GetComponent<UILabel>().text=itemName;
					nodeName=string.Format("Label{0:D}/Label",tmpIndex+1);
					node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,nodeName);
					itemName=tmpList[dIndex].Value;
					node.GetComponent<UILabel>().text=itemName;

					dIndex++;
				}
			}
			 node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,"Sprite_Ji/Sprite");
			UISprite sprite=node.GetComponent<UISprite>();
			// The tier badge sprite is chosen per handler. The three handlers differ in effect
			// only in their level value (used for the check, the table key and CurLevel) and in
			// this sprite name.
			sprite.spriteName="zw_hd_gc_chuji";

		}
		/// <summary>
		/// Same flow as OnClickDetailButton for the level-35 tier.
		/// </summary>
		private void OnClickDetailButton2(UnityEngine.GameObject btn)
		{
			var times = GameClient.Instance.SelfPlayer.Data.GetAttribute("guchendungeontimes").AttributeValue.AsInt();
			if(times>=2)
			{
				UIMgr.instance.ShowToast("挑战次数已用完");
				return;
			}
			var level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			if(level<35)
			{
				UIMgr.instance.ShowToast("等级不足");
				return;
			}
			Dictionary<int,int> tmpPrizeDic=m_kTable.m_kLevelDataMap[35].m_kPrizeTable2;
			List<Item> randomItemList=new List<Item>();
			foreach(var pair in tmpPrizeDic)
			{
				for(int j=0;j< pair.Value;j++)
				{
					Item tmpItem = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)pair.Key);
					randomItemList.Add(tmpItem);
				}
			}


			var kItemData = GameClient.Instance.SelfPlayer.Data.KitBagSys;

			int freeSize = kItemData.GetFreeBagCellCount(KitBagePageDefine.COMMON_KITBAG);
			if(freeSize<4)
			{
				UIMgr.instance.ShowToast("角色背包已满");
				return;
			}
			var kActivity=Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi) as ActivityGuChenNiXi;
			// Replaces any tier chosen earlier with 35.
			kActivity.CurLevel=35;
			m_kConfirmPanel.gameObject.SetActive(true);
			List<System.Collections.Generic.KeyValuePair<string,string>> tmpList=m_kTable.m_kLevelDataMap[35].m_kPrizeTable;
			UnityEngine.Transform node =null;
			int tmpIndex=2;
					int dIndex=0;
			for(;tmpIndex<=14;tmpIndex+=2)
			{
				if(tmpIndex==12)
				{
					tmpIndex--;
				}
				else
				{
					string nodeName=string.Format("Label{0:D}/Label",tmpIndex);
					node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,nodeName);
					string itemName=tmpList[dIndex].Key;
					node.GetComponent<UILabel>().text=itemName;
					nodeName=string.Format("Label{0:D}/Label",tmpIndex+1);
					node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,nodeName);
					itemName=tmpList[dIndex].Value;
					node.GetComponent<UILabel>().text=itemName;
	
					dIndex++;
				}
			}
			node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,"Sprite_Ji/Sprite");
			UISprite sprite=node.GetComponent<UISprite>();
			sprite.spriteName="zw_hd_gc_zhongji";
			

		}
		/// <summary>
		/// Same flow as OnClickDetailButton for the level-50 tier.
		/// </summary>
		private void OnClickDetailButton3(UnityEngine.GameObject btn)
		{
			var times = GameClient.Instance.SelfPlayer.Data.GetAttribute("guchendungeontimes").AttributeValue.AsInt();
			if(times>=2)
			{
				UIMgr.instance.ShowToast("挑战次数已用完");
				return;
			}
			var level = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			if(level<50)
			{
				UIMgr.instance.ShowToast("等级不足");
				return;
			}
			Dictionary<int,int> tmpPrizeDic=m_kTable.m_kLevelDataMap[50].m_kPrizeTable2;
			List<Item> randomItemList=new List<Item>();
			foreach(var pair in tmpPrizeDic)
			{
				for(int j=0;j< pair.Value;j++)
				{
					Item tmpItem = Singleton<ItemFactory>.Instance.GetItemTemplet((uint)pair.Key);
					randomItemList.Add(tmpItem);
				}
			}

			var kItemData = GameClient.Instance.SelfPlayer.Data.KitBagSys;

			int freeSize = kItemData.GetFreeBagCellCount(KitBagePageDefine.COMMON_KITBAG);
			if(freeSize<4)
			{
				UIMgr.instance.ShowToast("角色背包已满");
				return;
			}
			var kActivity=Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi) as ActivityGuChenNiXi;
			// Replaces any tier chosen earlier with 50.
			kActivity.CurLevel=50;
			m_kConfirmPanel.gameObject.SetActive(true);
			List<System.Collections.Generic.KeyValuePair<string,string>> tmpList=m_kTable.m_kLevelDataMap[50].m_kPrizeTable;
			UnityEngine.Transform node =null;
			int tmpIndex=2;
					int dIndex=0;
			for(;tmpIndex<=14;tmpIndex+=2)
			{
				if(tmpIndex==12)
				{
					tmpIndex--;
				}
				else
				{
					string nodeName=string.Format("Label{0:D}/Label",tmpIndex);
					node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,nodeName);
					string itemName=tmpList[dIndex].Key;
					node.GetComponent<UILabel>().text=itemName;
					nodeName=string.Format("Label{0:D}/Label",tmpIndex+1);
					node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,nodeName);
					itemName=tmpList[dIndex].Value;
					node.GetComponent<UILabel>().text=itemName;

					dIndex++;
				}
			}
			node = GetNodeInUniqueLeafNodeName(m_kConfirmPanel,"Sprite_Ji/Sprite");

			UISprite sprite=node.GetComponent<UISprite>();
			sprite.spriteName="zw_hd_gc_gaoji";
		}
		private void OnClickChallengeButton(UnityEngine.GameObject btn)
		{
			// Requests the dungeon id from GlobalVars, entering from town. This handler passes no
			// tier and checks neither attempts nor level itself.
			GameClient.Instance.RequestEnterDungeon(GlobalVars.ZOMBIE_COUNTER_ATTACK_DUNGEON_ID, GameClient.RequestEnterDungeonType.TOWN_TO_DUNGEON);
			return;
		}
		void Update()
		{
			
		}


	}
}
