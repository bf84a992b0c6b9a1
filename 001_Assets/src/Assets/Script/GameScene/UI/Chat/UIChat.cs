/*
 * Drives the chat window: it binds channel tabs, message list, input boxes and pop-up panels to
 * the channel records held by the ChatMgr singleton, and turns each stored message into a cloned
 * row in an NGUI table. Each message string is split on '\r': field 0 is the sender's name, field
 * 2 is the text and field 3 is a player-type number. Channel switches, message loading and layout
 * fixes are spread across coroutines that wait a frame or a fixed delay. m_ToggleState locks the
 * tabs while a switch is in progress. m_clickedPlayerName holds the current target player, which
 * the info panel, friend actions and SILIAO sending all read. Newer rows take names counting down
 * from 1000000 and older rows pulled in by dragging count up from 1000001, so the two ranges never
 * overlap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using vallerel;
namespace AssemblyCSharp
{
	/// <summary>
	/// Screen logic for the chat UI. The channel records it holds are the same objects ChatMgr
	/// owns, so message lists and row objects are shared with that manager.
	/// </summary>
	public class UIChat : UILogicBase
	{
		public static string assetUrl = "UI/UILiaotian.zwres";
		private Transform m_chatWindow;
		private Transform m_closeChatButton;
		private Transform m_sendButton;
		private Transform m_ViewInfoWindow;
		private Transform m_ChannelButton;
		private Transform m_PlayerInfoWindow;
		private Transform m_MessageTable;
		private List<GameObject> m_MessageList;
		private ChatMode m_chatMode;
		private Transform m_siLiaoWindow;
		private Transform m_siliaoGoButton;
		private Transform m_siliaoBackButton;
		private UIInput m_siliaoNameInput;
		private UIInput m_input;
		private FilterDirtyWordTable m_FilterDirtyWordTable;
		private string m_clickedPlayerName;
		/// <summary>
		/// Set from ChatMgr in Awake. Awake also assigns each record's ChannelToggle, so ChatMgr
		/// sees the tabs through these records.
		/// </summary>
		public ChatMgr.ChannelInfo m_WorldChannelInfo;
		public ChatMgr.ChannelInfo m_BangpaiChannelInfo;
		public ChatMgr.ChannelInfo m_SiliaoChannelInfo;
		public ChatMgr.ChannelInfo m_CityChannelInfo;
		/// <summary>
		/// Always one of the four records above. Switched by UpdateCurrentChannelInfo, including
		/// temporary switches inside AddTextToChatPanel.
		/// </summary>
		public ChatMgr.ChannelInfo m_CurrentChannelInfo;
		private Player m_selfPlayer;
		public string m_selfPlayerName;
		private StringTable m_StringTable;
		/// <summary>
		/// True from a tab click until the new channel's rows are built. While set, all tabs are
		/// disabled and further tab clicks are ignored.
		/// </summary>
		private bool m_ToggleState;
		public float mRefreshTime = 0.1f;
		private string m_sSiLiaoNameInput;
		/// <summary>
		/// Last value after filtering. Update runs the dirty-word filter only when the box text
		/// differs from it, so unchanged text is not filtered every frame.
		/// </summary>
		private string m_sLastSiLiaoNameInput;
		private string m_sInput;
		private string m_sLastInput;
		/// <summary>
		/// Target name for SILIAO sends. It is written only by SetPlayerNameAtLeftBottom when a
		/// clicked player is set and the mode is SILIAO.
		/// </summary>
		private string m_sPinDaoName;
		/// <summary>
		/// Upper bound on rows built when a channel opens, in UpdateChannelMessageTableLater, and
		/// the window GetNearSiLiaoNameAndPlayerType works from.
		/// </summary>
		private int MAXENTRIES = 20;
		private int FONTSIZE = 22;
		private int LINE_SPACE = 4;
		/// <summary>
		/// Width budget per line for SetStringNewLine. Characters that take three UTF-8 bytes count
		/// 2, all others count 1.
		/// </summary>
		private int CHAR_LIMIT = 60;
		private int MAX_LIST = 20;
		/// <summary>
		/// Number of newest messages currently covered by rows. It is reset to MAX_LIST on a
		/// channel switch, grows by up to 10 per drag-load, and grows by 1 for each live message
		/// once the list reaches MAX_LIST, so the next drag-load starts just above the rows already
		/// shown.
		/// </summary>
		private int CUR_LIST_COUNT = 20;
		/// <summary>
		/// Next name index for older rows added on drag. It increases from 1000001.
		/// </summary>
		private uint m_MessageLabelUpIndex = 1000001u;
		/// <summary>
		/// Next name index for newer rows. It decreases from 1000000, so the newest row always has
		/// the lowest index.
		/// </summary>
		private uint m_MessageLabelDownIndex = 1000000u;
		/// <summary>
		/// Guards the load-more block in DragChatListFinished against running again while it is
		/// already running.
		/// </summary>
		private bool m_bIsRefresh = true;
		private bool m_bInitState = true;
		public UIChat()
		{
			this.m_sSiLiaoNameInput = string.Empty;
			this.m_sLastSiLiaoNameInput = string.Empty;
			this.m_sInput = string.Empty;
			this.m_sLastInput = string.Empty;
			this.m_sPinDaoName = string.Empty;
		}
		/// <summary>
		/// Resolves all child widgets by fixed path, so these paths must match the prefab. It wires
		/// the handlers, then opens the initial channel through OpenChat. OpenChat must run after
		/// the channel records and the player name are set, because it builds rows for the current
		/// record.
		/// </summary>
		private void Awake()
		{
			base.ChangeUi(typeof(UIChat));
			this.m_bInitState = true;
			this.m_chatWindow = base.transform.FindChild("Camera/Anchor");
			this.m_closeChatButton = this.m_chatWindow.FindChild("Panel_Di/Image Button");
			this.m_sendButton = this.m_chatWindow.FindChild("Panel/Image Button_Fasong");
			this.m_ViewInfoWindow = this.m_chatWindow.FindChild("Panel_Tips");
			this.m_ViewInfoWindow.gameObject.SetActive(false);
			this.m_PlayerInfoWindow = this.m_chatWindow.FindChild("Panel_Shuxing");
			this.m_input = this.m_chatWindow.FindChild("Panel/Input").GetComponent<UIInput>();
			// The send box accepts 70 characters. The name box below accepts 12, and Update trims
			// it further by width through GetNameLimit.
			this.m_input.characterLimit = 70;
			this.m_input.transform.FindChild("Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ClampContent;
			this.m_input.gameObject.AddComponent<PlaySoundEffect>();
			this.m_WorldChannelInfo = Singleton<ChatMgr>.Instance.m_WorldChannelInfo;
			this.m_BangpaiChannelInfo = Singleton<ChatMgr>.Instance.m_BangpaiChannelInfo;
			this.m_SiliaoChannelInfo = Singleton<ChatMgr>.Instance.m_SiliaoChannelInfo;
			this.m_CityChannelInfo = Singleton<ChatMgr>.Instance.m_CityChannelInfo;
			this.m_WorldChannelInfo.ChannelToggle = this.m_chatWindow.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle1").GetComponent<UIToggle>();
			this.m_BangpaiChannelInfo.ChannelToggle = this.m_chatWindow.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle2").GetComponent<UIToggle>();
			this.m_SiliaoChannelInfo.ChannelToggle = this.m_chatWindow.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle3").GetComponent<UIToggle>();
			this.m_CityChannelInfo.ChannelToggle = this.m_chatWindow.FindChild("Panel_Yeqian/GameObject_Yeqian/Toggle4").GetComponent<UIToggle>();
			this.m_MessageTable = this.m_chatWindow.FindChild("Panel/ChatPanel/ChatTable");
			this.m_MessageTable.gameObject.SetActive(true);
			// GameObject1 and GameObject2 are row templates, used for your own messages and for
			// other players' messages. They stay hidden and are cloned by SetMessageContent.
			this.m_MessageTable.FindChild("GameObject1").gameObject.SetActive(false);
			this.m_MessageTable.FindChild("GameObject2").gameObject.SetActive(false);
			this.m_chatWindow.FindChild("Panel/ChatPanel").GetComponent<UIScrollView>().onDragFinished = new UIScrollView.OnDragFinished(this.DragChatListFinished);
			UIEventListener.Get(this.m_closeChatButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClickCloseWindow);
			UIEventListener.Get(this.m_sendButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.SendWord);
			UIEventListener.Get(this.m_WorldChannelInfo.ChannelToggle.gameObject).onClick += new UIEventListener.VoidDelegate(this.ToggleChangeChannel);
			UIEventListener.Get(this.m_BangpaiChannelInfo.ChannelToggle.gameObject).onClick += new UIEventListener.VoidDelegate(this.ToggleChangeChannel);
			UIEventListener.Get(this.m_SiliaoChannelInfo.ChannelToggle.gameObject).onClick += new UIEventListener.VoidDelegate(this.ToggleChangeChannel);
			UIEventListener.Get(this.m_CityChannelInfo.ChannelToggle.gameObject).onClick += new UIEventListener.VoidDelegate(this.ToggleChangeChannel);
			this.m_siLiaoWindow = this.m_chatWindow.FindChild("Panel_Tispssiliao");
			this.m_siliaoGoButton = this.m_chatWindow.FindChild("Panel_Tispssiliao/Sprite_Dikuang/Image Button1");
			this.m_siliaoBackButton = this.m_chatWindow.FindChild("Panel_Tispssiliao/Sprite_Dikuang/Image Button2");
			this.m_siliaoNameInput = this.m_chatWindow.FindChild("Panel_Tispssiliao/Sprite_Dikuang/Input").GetComponent<UIInput>();
			this.m_siliaoNameInput.characterLimit = 12;
			this.m_siLiaoWindow.gameObject.SetActive(false);
			this.m_siliaoNameInput.gameObject.AddComponent<PlaySoundEffect>();
			// Plain assignment with '=' replaces any existing click handler on this button,
			// whereas the earlier bindings add to the handler with '+='.
			UIEventListener.Get(this.m_chatWindow.FindChild("Panel/Image Button_Siliao").gameObject).onClick = delegate(GameObject go)
			{
				this.m_siLiaoWindow.gameObject.SetActive(true);
			};
			UIEventListener.Get(this.m_siliaoGoButton.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickBeginSiliao);
			UIEventListener.Get(this.m_siliaoBackButton.gameObject).onClick = delegate(GameObject go)
			{
				this.m_siliaoNameInput.value = string.Empty;
				this.m_siLiaoWindow.gameObject.SetActive(false);
			};
			UIEventListener.Get(this.m_ViewInfoWindow.FindChild("Sprite1/Sprite/Button1").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickCheckInfo);
			// The tips panel's Button2 reuses OnClickBeginSiliao. Because the sender is not the go
			// button, the target stays the player who was clicked rather than the typed name.
			UIEventListener.Get(this.m_ViewInfoWindow.FindChild("Sprite1/Sprite/Button2").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickBeginSiliao);
			UIEventListener.Get(this.m_ViewInfoWindow.FindChild("Sprite1/Sprite/Button3").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickAddFriend);
			UIEventListener.Get(this.m_PlayerInfoWindow.FindChild("Button_Guanbi").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickCloseInfoWindow);
			// Paired with the removal in OnDestroy. A new delegate for the same instance and
			// method compares equal, so the removal detaches this handler.
			EventCenter.Instance.m_dPressScreenEvent += new System.Action<GameObject>(this.OnPressScreen);
			this.m_StringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			this.m_FilterDirtyWordTable = Singleton<DataTableMgr>.Instance.GetDataTable<FilterDirtyWordTable>(DataTableName.FILTERDIRTYWORD_TABLE);
			this.m_selfPlayer = GameClient.Instance.SelfPlayer;
			this.m_selfPlayerName = this.m_selfPlayer.Data.GetAttribute("name").AttributeValue.AsString();
			this.OpenChat();
			// Called with an empty name, this only sets the send button and the bottom label from
			// the current mode and m_clickedPlayerName.
			this.SetPlayerNameAtLeftBottom(0u, string.Empty);
			GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendRequestFriendListMsg();
			base.BeginUi(base.gameObject);
		}
		/// <summary>
		/// Sets the header portrait from the local player's school type. Unknown types leave the
		/// sprite name empty.
		/// </summary>
		private void Start()
		{
			Singleton<ChatMgr>.Instance.InitChatButtonWinking();
			string text = string.Empty;
			uint num = GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype").AttributeValue.AsUInt();
			switch ((PlayerType)num)
			{
			case PlayerType.ALCHEMIST:
				text = IconName.ALCHEMIST_ICO;
				break;
			case PlayerType.ASSASSIN:
				text = IconName.ASSASSIN_ICO;
				break;
			case PlayerType.FENCER:
				text = IconName.FENCER_ICO;
				break;
			}
			UISprite component = this.m_chatWindow.FindChild("Panel/Sprite_Touxiang1").GetComponent<UISprite>();
			component.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			component.spriteName = text;
		}
		/// <summary>
		/// Detaches the screen-press listener that Awake added, so the event no longer reaches a
		/// destroyed window.
		/// </summary>
		private void OnDestroy()
		{
			EventCenter.Instance.m_dPressScreenEvent -= new System.Action<GameObject>(this.OnPressScreen);
		}
		/// <summary>
		/// Reuses the existing BoxCollider if there is one, otherwise adds one, then applies the
		/// given size.
		/// </summary>
		private void AddBoxCollider(GameObject go, Vector3 vec3)
		{
			BoxCollider boxCollider = go.GetComponent<BoxCollider>();
			if (boxCollider == null)
			{
				boxCollider = go.AddComponent<BoxCollider>();
			}
			boxCollider.size = vec3;
		}
		/// <summary>
		/// Runs on every screen press. It hides the tips panel and the player-info panel unless the
		/// press landed on that panel or inside it.
		/// </summary>
		private void OnPressScreen(GameObject kGameObject)
		{
			if (kGameObject != null && kGameObject.transform != null && base.transform != null)
			{
				this.PressCloseWindow(kGameObject, this.m_ViewInfoWindow);
				this.PressCloseWindow(kGameObject, this.m_PlayerInfoWindow);
			}
		}
		/// <summary>
		/// IsChildOf also returns true for the object itself. The explicit equality check covers
		/// the same case for a press on the panel root.
		/// </summary>
		private void PressCloseWindow(GameObject kGameObject, Transform tf)
		{
			bool flag = kGameObject.transform.IsChildOf(tf);
			bool flag2 = kGameObject == tf.gameObject;
			if (!flag && !flag2)
			{
				tf.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// Reads ChatMgr's one-shot start mode, builds that channel's rows, then resets the request
		/// to WORLD so later openings start there unless asked otherwise.
		/// </summary>
		private void OpenChat()
		{
			this.m_WorldChannelInfo.ChannelToggle.value = true;
			this.m_chatMode = Singleton<ChatMgr>.Instance.m_InitChatUIMode;
			this.UpdateCurrentChannelInfo(this.m_chatMode);
			this.UpdateChannelMessageTable(this.m_CurrentChannelInfo);
			Singleton<ChatMgr>.Instance.m_InitChatUIMode = ChatMode.WORLD;
		}
		public void OnChatClick(GameObject button)
		{
			base.StartCoroutine(this.ResetChatPanelPos());
			this.OpenChat();
		}
		/// <summary>
		/// Bound to each row's avatar. The name is read back from the avatar label. Clicks on your
		/// own name, on an empty label, or on the guild placeholder line (channel colour plus the
		/// CHAT_NO_GUILD text) clear the target and open nothing.
		/// </summary>
		private void OnClickMessageTable(GameObject go)
		{
			this.m_siLiaoWindow.gameObject.SetActive(false);
			UILabel component = go.transform.FindChild("Label").GetComponent<UILabel>();
			this.m_clickedPlayerName = component.text;
			if (this.m_clickedPlayerName.Equals(this.m_selfPlayerName) || string.IsNullOrEmpty(this.m_clickedPlayerName))
			{
				this.m_clickedPlayerName = string.Empty;
				return;
			}
			// The placeholder is compared with the colour prefix included, so it matches only if
			// the label text carries exactly that prefix.
			if (this.m_clickedPlayerName.Equals(this.m_BangpaiChannelInfo.TextColor + this.m_StringTable.GetString(LocalStringIndex.CHAT_NO_GUILD)))
			{
				this.m_clickedPlayerName = string.Empty;
				return;
			}
			this.ShowTips(go);
			// Button3 acts as add or delete. Its caption reflects whether the clicked name is
			// already in the friend dictionary, and OnClickAddFriend makes the same check when
			// clicked.
			Dictionary<string, ulong> friendNamesDic = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendNamesDic;
			Transform transform = this.m_ViewInfoWindow.FindChild("Sprite1/Sprite/Button3/Label");
			if (friendNamesDic.ContainsKey(this.m_clickedPlayerName))
			{
				transform.GetComponent<UILabel>().text = this.m_StringTable.GetString(LocalStringIndex.CHAT_FIREND_DEL);
				return;
			}
			transform.GetComponent<UILabel>().text = this.m_StringTable.GetString(LocalStringIndex.CHAT_FIREND_ADD);
		}
		/// <summary>
		/// Places the tips panel beside the clicked row. For a row above mid-screen it shifts the
		/// panel 162 down and puts the pointer sprite at y 160. Otherwise it shifts 21 down with
		/// the pointer at 11. The x position is always set to local 20.
		/// </summary>
		private void ShowTips(GameObject msgObject)
		{
			this.m_ViewInfoWindow.gameObject.SetActive(true);
			Vector3 vector = CameraMgr.instance.uiCamera.WorldToScreenPoint(msgObject.transform.position);
			float num = 0f;
			float num2 = 0f;
			if (vector.y > (float)(Screen.height / 2))
			{
				num = -162f;
				num2 = 160f;
			}
			else
			{
				num = -21f;
				num2 = 11f;
			}
			this.m_ViewInfoWindow.position = CameraMgr.instance.uiCamera.ScreenToWorldPoint(vector);
			this.m_ViewInfoWindow.localPosition = new Vector3(20f, this.m_ViewInfoWindow.localPosition.y + num, this.m_ViewInfoWindow.localPosition.z);
			Transform transform = this.m_ViewInfoWindow.FindChild("Sprite_tips");
			transform.localPosition = new Vector3(transform.localPosition.x, num2, transform.localPosition.z);
		}
		/// <summary>
		/// Called when a drag on the list ends. If the "Msg_2000000" marker is visible, it hides
		/// the marker and builds up to 10 older rows. Worked example: with 35 messages and
		/// CUR_LIST_COUNT 20, num is 15, ten rows are added for messages 14 down to 5, and
		/// CUR_LIST_COUNT becomes 30. With 25 messages, rows for 4 down to 0 are added.
		/// </summary>
		private void DragChatListFinished()
		{
			Transform transform = this.m_MessageTable.FindChild("Msg_2000000");
			UIPanel component = this.m_MessageTable.parent.GetComponent<UIPanel>();
			if (this.m_bIsRefresh)
			{
				this.m_bIsRefresh = false;
				if (component.IsVisible(transform.position))
				{
					transform.gameObject.SetActive(false);
					int num = this.m_CurrentChannelInfo.MessageContent.Count - this.CUR_LIST_COUNT;
					int num2 = 0;
					if (num >= 10)
					{
						num2 = 10;
					}
					else if (num >= 0)
					{
						num2 = num;
					}
					this.CUR_LIST_COUNT += num2;
					// Moves num from a count to the index of the newest message not yet shown. The
					// loop then walks downward, so each older row takes the next increasing Up
					// index.
					num--;
					for (int i = 0; i < num2; i++)
					{
						if (num - i >= this.m_CurrentChannelInfo.MessageContent.Count)
						{
							break;
						}
						ChatMgr.ChannelInfo.MsgContent msgContent = this.m_CurrentChannelInfo.MessageContent[num - i];
						this.SetMessageContent(this.m_MessageLabelUpIndex++, this.m_CurrentChannelInfo, msgContent, this.m_CurrentChannelInfo.TextColor);
					}
					if (num2 != 0)
					{
						base.StartCoroutine(this.SetRepositionLater(false));
					}
				}
				this.m_bIsRefresh = true;
			}
			// The row with the highest Up index is the oldest one shown. When no older rows have
			// been loaded yet, UpIndex-1 is 1000000, which is the oldest row from the initial
			// fill. The marker is shown only while that row's drag area is off-panel.
			if (this.m_CurrentChannelInfo.MessageContent.Count > this.MAX_LIST)
			{
				Transform transform2 = this.m_MessageTable.FindChild(string.Format("Msg_{0:D7}", this.m_MessageLabelUpIndex - 1u));
				bool flag = component.IsVisible(transform2.FindChild("DragScrollView").position);
				transform.gameObject.SetActive(!flag);
				base.StartCoroutine(this.SetRepositionLater(false));
			}
		}
		/// <summary>
		/// Hides the window through the close path, marks the mode HIDE, and destroys the current
		/// channel's rows through ChatMgr before emptying the record's object list.
		/// </summary>
		public void ChatClickFunc()
		{
			if (this.m_chatWindow == null || this.m_ViewInfoWindow == null)
			{
				return;
			}
			if (this.m_chatWindow.gameObject.activeInHierarchy)
			{
				this.OnClickCloseWindow(null);
				this.m_chatMode = ChatMode.HIDE;
				this.m_chatWindow.gameObject.SetActive(false);
				this.m_ViewInfoWindow.gameObject.SetActive(false);
				this.ClearAllMessage(this.m_CurrentChannelInfo);
				this.m_CurrentChannelInfo.MessageObject.Clear();
			}
		}
		/// <summary>
		/// A null button with an unfocused input only focuses the input. The text is taken and the
		/// box cleared before any checks, so a rejected message is not restored.
		/// </summary>
		public void SendWord(GameObject button)
		{
			if (!this.m_input.isSelected && button == null)
			{
				this.m_input.isSelected = true;
				return;
			}
			string sword = this.m_input.value;
			this.m_input.value = string.Empty;
			bool flag = true;
			string toName = this.m_CurrentChannelInfo.ChannelName;
			string fromName = this.m_selfPlayerName;
			StringTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			if (sword != string.Empty)
			{
				// Guild sends need ChatMgr's m_BangpaiName. Without it, a toast is shown and
				// nothing is sent.
				if (this.m_chatMode == ChatMode.BANGPAI && string.IsNullOrEmpty(this.GetBangpaiName()))
				{
					UIMgr.instance.ShowToast(dataTable.GetString(LocalStringIndex.CHAT_NO_GUILD));
					fromName = string.Empty;
					flag = false;
				}
				// The SILIAO target comes from m_sPinDaoName, which SetPlayerNameAtLeftBottom
				// fills. If it is empty, a toast is shown and nothing is sent.
				if (this.m_chatMode == ChatMode.SILIAO)
				{
					if (!string.IsNullOrEmpty(this.m_clickedPlayerName))
					{
						toName = this.m_clickedPlayerName;
					}
					string sPinDaoName = this.m_sPinDaoName;
					if (string.IsNullOrEmpty(sPinDaoName))
					{
						UIMgr.instance.ShowToast(dataTable.GetString(LocalStringIndex.CHAT_NO_PRIVATE));
						fromName = string.Empty;
						flag = false;
					}
					else
					{
						toName = sPinDaoName;
					}
				}
				this.UpdateCurrentChannelInfo(this.m_chatMode);
				if (flag)
				{
					// ChatMgr.SendWord's return value replaces the text for the local echo. SILIAO
					// messages get no local AddText call here.
					sword = Singleton<ChatMgr>.Instance.SendWord(sword, this.m_chatMode, toName);
					if (this.m_chatMode != ChatMode.SILIAO)
					{
						Singleton<ChatMgr>.Instance.AddText(sword, (uint)this.m_chatMode, fromName, toName, Singleton<ChatMgr>.Instance.m_PlayerType, true, false);
					}
				}
			}
			else
			{
				UIMgr.instance.ShowToast(dataTable.GetString(LocalStringIndex.CHAT_NO_CHAT_CONTENT));
			}
		}
		/// <summary>
		/// Ignores null, a click on the active tab, and clicks during a pending switch. Otherwise
		/// it locks every tab and defers the switch 0.1 s through UpdateLate. The lock is released
		/// at the end of UpdateChannelMessageTableLater.
		/// </summary>
		public void ToggleChangeChannel(GameObject button)
		{
			if (button == null)
			{
				return;
			}
			if (this.m_CurrentChannelInfo.ChannelToggle.gameObject.Equals(button))
			{
				return;
			}
			if (this.m_ToggleState)
			{
				return;
			}
			this.m_ToggleState = true;
			this.SetAllTabToggleEnable(!this.m_ToggleState);
			base.StartCoroutine(this.UpdateLate(button));
		}
		private void SetAllTabToggleEnable(bool bEnabled)
		{
			this.m_WorldChannelInfo.ChannelToggle.enabled = bEnabled;
			this.m_BangpaiChannelInfo.ChannelToggle.enabled = bEnabled;
			this.m_SiliaoChannelInfo.ChannelToggle.enabled = bEnabled;
			this.m_CityChannelInfo.ChannelToggle.enabled = bEnabled;
		}
		/// <summary>
		/// Performs the deferred switch. It closes both pop-ups, sets the mode, starts the row
		/// rebuild and clears the tab's blink. SILIAO also restores a target player. The last lines
		/// re-point the current record and mark its toggle on.
		/// </summary>
		private IEnumerator UpdateLate(GameObject button)
		{
			yield return new WaitForSeconds(0.1f);
			this.m_ViewInfoWindow.gameObject.SetActive(false);
			this.m_siLiaoWindow.gameObject.SetActive(false);
			if (button == this.m_WorldChannelInfo.ChannelToggle.gameObject)
			{
				this.m_chatMode = ChatMode.WORLD;
				this.UpdateChannelMessageTable(this.m_WorldChannelInfo);
			}
			else if (button == this.m_BangpaiChannelInfo.ChannelToggle.gameObject)
			{
				this.m_chatMode = ChatMode.BANGPAI;
				this.UpdateChannelMessageTable(this.m_BangpaiChannelInfo);
				Singleton<ChatMgr>.Instance.SetChatButtonWinking(this.m_chatMode, false);
			}
			else if (button == this.m_SiliaoChannelInfo.ChannelToggle.gameObject)
			{
				string strPlayerInfo = string.Empty;
				// When reached from ToggleChangeChannel, m_ToggleState is still true here because
				// the rebuild coroutine has not yet cleared it. So the lookup runs whenever the
				// name window is hidden.
				if (!this.m_siLiaoWindow.gameObject.activeInHierarchy && (this.m_ToggleState || string.IsNullOrEmpty(this.m_clickedPlayerName) || this.m_clickedPlayerName == this.m_selfPlayerName))
				{
					strPlayerInfo = this.GetNearSiLiaoNameAndPlayerType(this.m_SiliaoChannelInfo);
				}
				this.m_chatMode = ChatMode.SILIAO;
				this.UpdateChannelMessageTable(this.m_SiliaoChannelInfo);
				Singleton<ChatMgr>.Instance.SetChatButtonWinking(this.m_chatMode, false);
				if (!string.IsNullOrEmpty(this.m_clickedPlayerName))
				{
					this.SetPlayerNameAtLeftBottom(strPlayerInfo);
				}
			}
			else if (button == this.m_CityChannelInfo.ChannelToggle.gameObject)
			{
				this.m_chatMode = ChatMode.CITY;
				this.UpdateChannelMessageTable(this.m_CityChannelInfo);
				Singleton<ChatMgr>.Instance.SetChatButtonWinking(this.m_chatMode, false);
			}
			this.UpdateCurrentChannelInfo(this.m_chatMode);
			this.SetPlayerNameAtLeftBottom(0u, string.Empty);
			this.m_CurrentChannelInfo.ChannelToggle.value = true;
			yield break;
		}
		private void OnClickChannelButton(GameObject go)
		{
			this.m_ViewInfoWindow.gameObject.SetActive(false);
		}
		/// <summary>
		/// Receives a new message as [channel number, MsgContent, flag]. It points
		/// m_CurrentChannelInfo at that message's channel while handling it, adds a row only if the
		/// window is open on that channel, and restores the record for the mode shown afterwards.
		/// </summary>
		public void AddTextToChatPanel(object[] objs)
		{
			uint num = (uint)objs[0];
			ChatMgr.ChannelInfo.MsgContent msgContent = (ChatMgr.ChannelInfo.MsgContent)objs[1];
			bool flag = (bool)objs[2];
			if ((uint)this.m_chatMode != num)
			{
				this.UpdateCurrentChannelInfo((ChatMode)num);
			}
			// For channel 2, a message from another player sets that sender as the target and
			// updates the bottom label. uint.Parse throws if field 3 is not a number.
			if (num == 2u)
			{
				string[] array = msgContent.Words.Split(new char[]
				{
					'\r'
				});
				if (!array[0].Equals(this.m_selfPlayerName))
				{
					this.m_clickedPlayerName = array[0];
					this.SetPlayerNameAtLeftBottom(uint.Parse(array[3]), this.m_clickedPlayerName);
				}
			}
			// For channels 1, 2 and 3, a message arriving on a channel other than the one shown
			// makes that channel's button and the WORLD button blink. A true flag suppresses the
			// blinking.
			if ((num == 2u || num == 1u || num == 3u) && !flag && (uint)this.m_chatMode != num)
			{
				Singleton<ChatMgr>.Instance.SetChatButtonWinking((ChatMode)num, true);
				Singleton<ChatMgr>.Instance.SetChatButtonWinking(ChatMode.WORLD, true);
			}
			if (this.m_chatWindow.gameObject.activeInHierarchy && (uint)this.m_chatMode == num)
			{
				if (this.m_CurrentChannelInfo.MessageContent.Count >= this.MAX_LIST)
				{
					this.CUR_LIST_COUNT++;
				}
				// Live messages take the next Down index, so they sort before every row already
				// present.
				this.SetMessageContent(this.m_MessageLabelDownIndex--, this.m_CurrentChannelInfo, msgContent, this.m_CurrentChannelInfo.TextColor);
			}
			if ((uint)this.m_chatMode != num)
			{
				this.UpdateCurrentChannelInfo(this.m_chatMode);
			}
			// Scrolls the list to the end that SetDragAmount(0, 1) selects, whether or not a row
			// was added.
			this.m_chatWindow.FindChild("Panel/ChatPanel").GetComponent<UIScrollView>().SetDragAmount(0f, 1f, false);
		}
		/// <summary>
		/// Opens SILIAO with a target. A name containing a space is rejected. The typed name is
		/// used only when the go button sent the click. Your own name is refused, comparing against
		/// both the cached name and a fresh read. An empty target produces the CHAT_NO_NAME toast.
		/// </summary>
		private void OnClickBeginSiliao(GameObject button)
		{
			string value = this.m_siliaoNameInput.value;
			if (value.Contains(" "))
			{
				UIMgr.instance.ShowToast(this.m_StringTable.GetString(LocalStringIndex.GUILD_CREATE_ERROR));
				return;
			}
			string text = this.m_selfPlayer.Data.GetAttribute("name").AttributeValue.AsString();
			if (button == this.m_siliaoGoButton.gameObject)
			{
				this.m_clickedPlayerName = this.m_siliaoNameInput.value;
			}
			if (this.m_clickedPlayerName == this.m_selfPlayerName || this.m_clickedPlayerName == text)
			{
				this.m_siliaoNameInput.value = string.Empty;
				this.m_siLiaoWindow.gameObject.SetActive(false);
				this.m_ViewInfoWindow.gameObject.SetActive(false);
				this.m_clickedPlayerName = string.Empty;
				this.ShowToast(this.m_StringTable.GetString(LocalStringIndex.CHAT_CANNOT_WITH_SELF));
				return;
			}
			if (!string.IsNullOrEmpty(this.m_clickedPlayerName))
			{
				this.m_SiliaoChannelInfo.ChannelToggle.value = true;
				this.m_siLiaoWindow.gameObject.SetActive(false);
				this.m_ViewInfoWindow.gameObject.SetActive(false);
				// The previous mode is kept so the rows are rebuilt only when switching into
				// SILIAO from another channel, not when already in it.
				ChatMode chatMode = this.m_chatMode;
				this.m_chatMode = ChatMode.SILIAO;
				this.SetPlayerNameAtLeftBottom(this.GetNearSiLiaoNameAndPlayerType(this.m_SiliaoChannelInfo));
				if (chatMode != ChatMode.SILIAO)
				{
					this.UpdateChannelMessageTable(this.m_SiliaoChannelInfo);
				}
				this.UpdateCurrentChannelInfo(this.m_chatMode);
				return;
			}
			this.ShowToast(this.m_StringTable.GetString(LocalStringIndex.CHAT_NO_NAME));
		}
		/// <summary>
		/// Asks ChatMgr for the clicked player's details. The reply is shown by
		/// ShowOtherPlayerInfo. Your own name is refused.
		/// </summary>
		private void OnClickCheckInfo(GameObject button)
		{
			if (this.m_clickedPlayerName == this.m_selfPlayerName)
			{
				this.m_ViewInfoWindow.gameObject.SetActive(false);
				this.m_PlayerInfoWindow.gameObject.SetActive(false);
				this.m_clickedPlayerName = string.Empty;
				this.ShowToast("不能查看自己");
				return;
			}
			Singleton<ChatMgr>.Instance.SendRequestPlayerInfoMsg(this.m_clickedPlayerName);
			this.m_ViewInfoWindow.gameObject.SetActive(false);
		}
		/// <summary>
		/// Needs the player level to reach the friend system's opening level. It then sends a
		/// delete by the friend's id if the name is already a friend, otherwise an add by name.
		/// </summary>
		private void OnClickAddFriend(GameObject button)
		{
			uint asUInt = this.m_selfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
			uint systemOpenLvl = SystemOpenLevelTable.instance.HaoYouOpenInfo.SystemOpenLvl;
			if (asUInt < systemOpenLvl)
			{
				UIMgr.instance.ShowToast(this.m_StringTable.GetString(LocalStringIndex.FRIEND_OPEN_LEVEL_NOTICE));
				this.m_ViewInfoWindow.gameObject.SetActive(false);
				return;
			}
			if (this.m_clickedPlayerName == this.m_selfPlayerName)
			{
				UIMgr.instance.ShowToast(this.m_StringTable.GetString(LocalStringIndex.CANNOT_ADDSELF));
				this.m_ViewInfoWindow.gameObject.SetActive(false);
				return;
			}
			Dictionary<string, ulong> friendNamesDic = GameClient.Instance.SelfPlayer.PlayerFriendMgr.FriendNamesDic;
			if (friendNamesDic.ContainsKey(this.m_clickedPlayerName))
			{
				GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendDeleteFriendMsg(friendNamesDic[this.m_clickedPlayerName]);
			}
			else
			{
				GameClient.Instance.SelfPlayer.PlayerFriendMgr.SendAddFriendMsg(this.m_clickedPlayerName);
			}
			this.m_ViewInfoWindow.gameObject.SetActive(false);
		}
		public void OnClickCloseInfoWindow(GameObject go)
		{
			if (this.m_ViewInfoWindow.gameObject.activeInHierarchy)
			{
				this.m_ViewInfoWindow.gameObject.SetActive(false);
			}
			if (this.m_PlayerInfoWindow.gameObject.activeInHierarchy)
			{
				this.m_PlayerInfoWindow.gameObject.SetActive(false);
			}
		}
		private void OnClickCloseWindow(GameObject go)
		{
			UIMgr.instance.CloseUi<UIChat>();
		}
		/// <summary>
		/// Maps a mode to its channel record. Any other mode, such as HIDE, leaves
		/// m_CurrentChannelInfo unchanged.
		/// </summary>
		private void UpdateCurrentChannelInfo(ChatMode chatMode)
		{
			switch (chatMode)
			{
			case ChatMode.WORLD:
				this.m_CurrentChannelInfo = this.m_WorldChannelInfo;
				break;
			case ChatMode.BANGPAI:
				this.m_CurrentChannelInfo = this.m_BangpaiChannelInfo;
				break;
			case ChatMode.SILIAO:
				this.m_CurrentChannelInfo = this.m_SiliaoChannelInfo;
				break;
			case ChatMode.CITY:
				this.m_CurrentChannelInfo = this.m_CityChannelInfo;
				break;
			}
		}
		/// <summary>
		/// Activates only the rows whose world y lies strictly between -1 and 1, and deactivates
		/// the rest.
		/// </summary>
		private void UpdateScrollMessage()
		{
			List<GameObject> messageObject = this.m_CurrentChannelInfo.MessageObject;
			foreach (GameObject current in messageObject)
			{
				Debug.Log(current.name + "    " + current.transform.position);
				if (current.transform.position.y > -1f && current.transform.position.y < 1f)
				{
					current.SetActive(true);
				}
				else
				{
					current.SetActive(false);
				}
			}
		}
		/// <summary>
		/// Must clear the old channel's rows before the new ones are built. ClearAllMessage is
		/// given the record that is still current, and the coroutine fills the new one on later
		/// frames.
		/// </summary>
		private void UpdateChannelMessageTable(ChatMgr.ChannelInfo checkedChannel)
		{
			if (checkedChannel == null)
			{
				DebugConsole.LogWarning("获取频道信息出错");
				return;
			}
			base.StartCoroutine(this.ResetChatPanelPos());
			this.ClearAllMessage(this.m_CurrentChannelInfo);
			base.StartCoroutine(this.UpdateChannelMessageTableLater(checkedChannel));
		}
		/// <summary>
		/// Builds the newest rows of a channel one per frame, starting at the oldest of them.
		/// Worked example: 35 messages gives msgIndex 15 and rows for 15 to 34. 8 messages gives
		/// rows 0 to 7. The panel depth is 0 while filling and 4 after a 0.2 s wait, and the tabs
		/// are unlocked once the fill is done.
		/// </summary>
		private IEnumerator UpdateChannelMessageTableLater(ChatMgr.ChannelInfo checkedChannel)
		{
			Transform chatPanel = this.m_chatWindow.FindChild("Panel/ChatPanel");
			chatPanel.GetComponent<UIPanel>().depth = 0;
			this.m_MessageLabelUpIndex = 1000001u;
			this.m_MessageLabelDownIndex = 1000000u;
			this.CUR_LIST_COUNT = this.MAX_LIST;
			// Only the last CUR_LIST_COUNT messages are shown initially. Older ones are reached
			// through DragChatListFinished.
			int msgIndex = (checkedChannel.MessageContent.Count <= this.CUR_LIST_COUNT) ? 0 : (checkedChannel.MessageContent.Count - this.CUR_LIST_COUNT);
			int i = 0;
			while (i < this.MAXENTRIES)
			{
				if (i + msgIndex >= checkedChannel.MessageContent.Count || i >= this.CUR_LIST_COUNT)
				{
					break;
				}
				yield return null;
				ChatMgr.ChannelInfo.MsgContent msgContent = checkedChannel.MessageContent[msgIndex + i];
				this.SetMessageContent(this.m_MessageLabelDownIndex--, checkedChannel, msgContent, checkedChannel.TextColor);
				i++;
			}
			// The marker row stays visible while the channel holds more than MAX_LIST messages, as
			// an entry point for loading older ones.
			if (checkedChannel.MessageContent.Count > this.MAX_LIST)
			{
				this.m_MessageTable.FindChild("Msg_2000000").gameObject.SetActive(true);
			}
			else
			{
				this.m_MessageTable.FindChild("Msg_2000000").gameObject.SetActive(false);
			}
			this.m_ToggleState = false;
			this.SetAllTabToggleEnable(!this.m_ToggleState);
			base.StartCoroutine(this.SetRespsitionForUpdateChannel());
			Vector3 chatPanelPos = chatPanel.localPosition;
			SpringPanel.Begin(chatPanel.gameObject, new Vector3(chatPanelPos.x, 14f, chatPanelPos.z), 65535f);
			yield return new WaitForSeconds(0.2f);
			chatPanel.GetComponent<UIPanel>().depth = 4;
			yield break;
		}
		/// <summary>
		/// A second UITable layout pass one second after a channel switch, after the per-frame
		/// fills and the delayed label fixes have had time to run.
		/// </summary>
		private IEnumerator SetRespsitionForUpdateChannel()
		{
			yield return new WaitForSeconds(1f);
			this.m_MessageTable.GetComponent<UITable>().Reposition();
			yield break;
		}
		/// <summary>
		/// Yielding an int in a Unity coroutine waits one frame. The panel is then sprung back to
		/// local y 0.
		/// </summary>
		private IEnumerator ResetChatPanelPos()
		{
			yield return 2;
			Transform chatContent = this.m_MessageTable.parent;
			if (chatContent != null)
			{
				SpringPanel.Begin(chatContent.gameObject, new Vector3(chatContent.localPosition.x, 0f, chatContent.localPosition.z), 4.2949673E+09f);
			}
			else
			{
				DebugConsole.LogWarning("UIChat中chatContent对象为空");
			}
			yield break;
		}
		private void ClearAllMessage(ChatMgr.ChannelInfo chi)
		{
			Singleton<ChatMgr>.Instance.ClearAllMessage(chi);
		}
		/// <summary>
		/// Clones the own-row or other-row template, names it Msg_ plus the seven-digit index, sets
		/// the wrapped text, sender name and class icon, and records the row in the channel's
		/// MessageObject list. Row layout and label pivot are fixed later by coroutines.
		/// </summary>
		private void SetMessageContent(uint MsgIndex, ChatMgr.ChannelInfo curChannelInfo, ChatMgr.ChannelInfo.MsgContent msgContent, string contentColor)
		{
			string[] array = msgContent.Words.Split(new char[]
			{
				'\r'
			});
			string text = array[0];
			string text2 = array[1];
			string text3 = array[2];
			uint num = 101u;
			// On a failed parse, TryParse sets num to 0. No case then matches and the icon sprite
			// name stays empty.
			bool flag = uint.TryParse(array[3], out num);
			string spriteName = string.Empty;
			if (!flag)
			{
				DebugConsole.LogWarning("聊天界面获取玩家职业出错:" + array[3]);
			}
			switch ((PlayerType)num)
			{
			case PlayerType.ALCHEMIST:
				spriteName = IconName.ALCHEMIST_ICO;
				break;
			case PlayerType.ASSASSIN:
				spriteName = IconName.ASSASSIN_ICO;
				break;
			case PlayerType.FENCER:
				spriteName = IconName.FENCER_ICO;
				break;
			}
			Transform transform;
			if (msgContent.IsSelfPlayerMsg)
			{
				transform = this.m_MessageTable.FindChild("GameObject1");
			}
			else
			{
				transform = this.m_MessageTable.FindChild("GameObject2");
			}
			GameObject gameObject = Object.Instantiate(transform.gameObject) as GameObject;
			gameObject.SetActive(true);
			gameObject.name = string.Format("Msg_{0:D7}", MsgIndex);
			gameObject.transform.parent = this.m_MessageTable;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.FindChild("Label").GetComponent<UILabel>().text = this.SetStringNewLine(text3);
			gameObject.transform.FindChild("Sprite_Touxiang2/Label").GetComponent<UILabel>().text = text;
			gameObject.transform.FindChild("Sprite_Touxiang2").GetComponent<UISprite>().atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
			gameObject.transform.FindChild("Sprite_Touxiang2").GetComponent<UISprite>().spriteName = spriteName;
			curChannelInfo.MessageObject.Add(gameObject);
			// Clicking the avatar opens the tips panel for this sender through
			// OnClickMessageTable.
			UIEventListener.Get(gameObject.transform.FindChild("Sprite_Touxiang2").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickMessageTable);
			base.StartCoroutine(this.SetRepositionLater(false));
			base.StartCoroutine(this.SetTextPiovtLeftLater(gameObject.transform.FindChild("Label").GetComponent<UILabel>()));
		}
		/// <summary>
		/// One frame after creation, sets the label pivot and sizes the row's drag collider from
		/// the bubble sprite height. Worked example: height 90 passes the 59 and 85 thresholds and
		/// fits 111 at i = 2, so the centre y is -11 × 3 = -33 and the collider height is 120.
		/// Heights above 137 match the int.MaxValue slot and give -55.
		/// </summary>
		private IEnumerator SetTextPiovtLeftLater(UILabel label)
		{
			yield return 2;
			if (label == null)
			{
				DebugConsole.LogWarning("聊天消息Label为空");
			}
			else
			{
				label.pivot = UIWidget.Pivot.Left;
				int[] aMsgBoxHeight = new int[]
				{
					59,
					85,
					111,
					137,
					2147483647
				};
				float nNewY = -11f;
				UISprite component = label.transform.FindChild("Sprite").GetComponent<UISprite>();
				BoxCollider component2 = label.transform.parent.FindChild("DragScrollView").GetComponent<BoxCollider>();
				for (int i = 0; i < aMsgBoxHeight.Length; i++)
				{
					if (component.height <= aMsgBoxHeight[i])
					{
						nNewY = nNewY * (float)(i + 1);
						break;
					}
				}
				component2.size = new Vector3(component2.size.x, (float)component.height + 30f, component2.size.z);
				component2.center = new Vector3(0f, nNewY, 0f);
			}
			yield break;
		}
		/// <summary>
		/// Waits one frame so new rows exist before the table lays them out. Scrolling to the end
		/// is optional, and every caller here passes false.
		/// </summary>
		private IEnumerator SetRepositionLater(bool bScrollDown = true)
		{
			yield return null;
			this.m_MessageTable.GetComponent<UITable>().Reposition();
			if (bScrollDown)
			{
				yield return null;
				this.m_chatWindow.FindChild("Panel/ChatPanel").GetComponent<UIScrollView>().SetDragAmount(0f, 1f, false);
			}
			yield break;
		}
		/// <summary>
		/// Removes existing '\n' characters, then inserts breaks by width. Worked example: 31
		/// characters of three UTF-8 bytes each reach a running total of 62 at j = 30. That exceeds
		/// 60, so the total becomes 2 and a break goes before the 31st character. num2 offsets each
		/// later insertion by the breaks already added.
		/// </summary>
		private string SetStringNewLine(string content)
		{
			int num = 0;
			int num2 = 0;
			string[] array = content.Split(new char[]
			{
				'\n'
			});
			string text = null;
			for (int i = 0; i < array.Length; i++)
			{
				text += array[i];
			}
			string text2 = text;
			for (int j = 0; j < text.Length; j++)
			{
				string @string = text.Substring(j, 1);
				int byteCount = Encoding.UTF8.GetBytes(@string).Length;
				byteCount = ((byteCount != 3) ? 1 : 2);
				num += byteCount;
				if (num > this.CHAR_LIMIT)
				{
					num -= this.CHAR_LIMIT;
					text2 = text2.Insert(j + num2, "\n");
					num2++;
				}
			}
			return text2;
		}
		/// <summary>
		/// Shows the SILIAO target's name on the channel button when a target other than yourself
		/// is set, otherwise the given channel name.
		/// </summary>
		private void SetChannelName(string channelName)
		{
			if (this.m_chatMode == ChatMode.SILIAO && !string.IsNullOrEmpty(this.m_clickedPlayerName) && this.m_clickedPlayerName != this.m_selfPlayerName)
			{
				this.m_ChannelButton.Find("Label").GetComponent<UILabel>().text = this.m_clickedPlayerName;
				return;
			}
			this.m_ChannelButton.Find("Label").GetComponent<UILabel>().text = channelName;
		}
		private string GetBangpaiName()
		{
			return Singleton<ChatMgr>.Instance.m_BangpaiName;
		}
		/// <summary>
		/// Returns "name\rtype" for the SILIAO target. A clicked player wins and is given type 0.
		/// Otherwise it scans messages from newest to oldest and takes the first sender who is not
		/// you as the new target. If every sender is you, the last name read is still returned, but
		/// m_clickedPlayerName is left as it was.
		/// </summary>
		private string GetNearSiLiaoNameAndPlayerType(ChatMgr.ChannelInfo checkedChannel)
		{
			string text = string.Empty;
			string text2 = string.Empty;
			if (!string.IsNullOrEmpty(this.m_clickedPlayerName))
			{
				return this.m_clickedPlayerName + "\r" + 0;
			}
			for (int i = 0; i < checkedChannel.MessageContent.Count; i++)
			{
				int num = (checkedChannel.MessageContent.Count <= this.MAXENTRIES) ? 0 : (checkedChannel.MessageContent.Count - this.MAXENTRIES);
				ChatMgr.ChannelInfo.MsgContent msgContent = checkedChannel.MessageContent[checkedChannel.MessageContent.Count - (i + 1)];
				string[] array = msgContent.Words.Split(new char[]
				{
					'\r'
				});
				text = array[0];
				text2 = array[3];
				if (!text.Equals(this.m_selfPlayerName))
				{
					this.m_clickedPlayerName = text;
					break;
				}
			}
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text2))
			{
				return null;
			}
			return text + "\r" + text2;
		}
		/// <summary>
		/// Returns the last element, or null for an empty list.
		/// </summary>
		private string LastItemOf(List<string> list)
		{
			if (list.Count <= 0)
			{
				return null;
			}
			return list[list.Count - 1];
		}
		/// <summary>
		/// Rebuilds a "name\rdate\rcontent" string from the last entry's three labels. Each label
		/// text is cut by its first eight characters, and the name also loses its last character,
		/// so every text must be at least that long.
		/// </summary>
		private string LastItemOf(List<Transform> list)
		{
			if (list.Count <= 0)
			{
				return null;
			}
			int index = list.Count - 1;
			string text = list[index].Find("Label_Name").GetComponent<UILabel>().text.Substring(8);
			text = text.Substring(0, text.Length - 1);
			string text2 = list[index].Find("Label_DateTime").GetComponent<UILabel>().text.Substring(8);
			string text3 = list[index].Find("Label_Content").GetComponent<UILabel>().text.Substring(8);
			return string.Concat(new string[]
			{
				text,
				'\r'.ToString(),
				text2,
				'\r'.ToString(),
				text3
			});
		}
		private void ShowToast(string text)
		{
			UIMgr.instance.ShowToast(text);
		}
		/// <summary>
		/// Fills the player-info panel from the FriendDetailInfo in objs[0]. Each stat is floored
		/// to a whole number, the class is shown as localised text, and the panel is then opened.
		/// </summary>
		private void ShowOtherPlayerInfo(object[] objs)
		{
			UILabel component = this.m_PlayerInfoWindow.Find("GameObject/Label_1").GetComponent<UILabel>();
			UILabel component2 = this.m_PlayerInfoWindow.Find("GameObject/Label_2").GetComponent<UILabel>();
			UILabel component3 = this.m_PlayerInfoWindow.Find("GameObject/Label_3").GetComponent<UILabel>();
			UILabel component4 = this.m_PlayerInfoWindow.Find("GameObject/Label_5").GetComponent<UILabel>();
			UILabel component5 = this.m_PlayerInfoWindow.Find("GameObject/Label_13").GetComponent<UILabel>();
			UILabel component6 = this.m_PlayerInfoWindow.Find("GameObject/Label_7").GetComponent<UILabel>();
			UILabel component7 = this.m_PlayerInfoWindow.Find("GameObject/Label_9").GetComponent<UILabel>();
			UILabel component8 = this.m_PlayerInfoWindow.Find("GameObject/Label_11").GetComponent<UILabel>();
			UILabel component9 = this.m_PlayerInfoWindow.Find("GameObject/Label_4").GetComponent<UILabel>();
			UILabel component10 = this.m_PlayerInfoWindow.Find("GameObject/Label_6").GetComponent<UILabel>();
			UILabel component11 = this.m_PlayerInfoWindow.Find("GameObject/Label_14").GetComponent<UILabel>();
			UILabel component12 = this.m_PlayerInfoWindow.Find("GameObject/Label_8").GetComponent<UILabel>();
			UILabel component13 = this.m_PlayerInfoWindow.Find("GameObject/Label_10").GetComponent<UILabel>();
			UILabel component14 = this.m_PlayerInfoWindow.Find("GameObject/Label_12").GetComponent<UILabel>();
			FriendDetailInfo friendDetailInfo = objs[0] as FriendDetailInfo;
			string text = friendDetailInfo.level.ToString();
			StringTable dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
			uint occupation = friendDetailInfo.occupation;
			string text2 = string.Empty;
			switch ((PlayerType)occupation)
			{
			case PlayerType.ALCHEMIST:
				text2 = dataTable.GetString(LocalStringIndex.ALCHEMIST);
				break;
			case PlayerType.ASSASSIN:
				text2 = dataTable.GetString(LocalStringIndex.ASSASSIN);
				break;
			case PlayerType.FENCER:
				text2 = dataTable.GetString(LocalStringIndex.FENCER);
				break;
			}
			component.text = text;
			component3.text = System.Math.Floor((double)friendDetailInfo.physical_attack).ToString();
			component4.text = System.Math.Floor((double)friendDetailInfo.magic_attack).ToString();
			component5.text = System.Math.Floor((double)friendDetailInfo.peerless_attack).ToString();
			component6.text = System.Math.Floor((double)friendDetailInfo.erupt).ToString();
			component7.text = System.Math.Floor((double)friendDetailInfo.shield).ToString();
			component8.text = System.Math.Floor((double)friendDetailInfo.jouk).ToString();
			component9.text = System.Math.Floor((double)friendDetailInfo.physical_defend).ToString();
			component10.text = System.Math.Floor((double)friendDetailInfo.magic_defend).ToString();
			component11.text = System.Math.Floor((double)friendDetailInfo.peerless_defend).ToString();
			component12.text = System.Math.Floor((double)friendDetailInfo.tenacity).ToString();
			component13.text = System.Math.Floor((double)friendDetailInfo.penetration).ToString();
			component14.text = System.Math.Floor((double)friendDetailInfo.hit).ToString();
			component2.text = text2;
			this.m_PlayerInfoWindow.gameObject.SetActive(true);
		}
		/// <summary>
		/// Sets the target first so that the bottom label uses it. The SILIAO tab is then turned on
		/// 0.1 s later and the name window is closed.
		/// </summary>
		public void OpenSiLiao(string recvName)
		{
			this.m_clickedPlayerName = recvName;
			base.StartCoroutine(this.SetChannelToggle());
			this.SetPlayerNameAtLeftBottom(0u, recvName);
		}
		private IEnumerator SetChannelToggle()
		{
			yield return new WaitForSeconds(0.1f);
			this.m_SiliaoChannelInfo.ChannelToggle.value = true;
			if (this.m_siLiaoWindow.gameObject.activeInHierarchy)
			{
				this.m_siLiaoWindow.gameObject.SetActive(false);
			}
			yield break;
		}
		/// <summary>
		/// The displayed name always comes from m_clickedPlayerName. With no target, sending is
		/// disabled in SILIAO and enabled with the label hidden in other modes. With a target,
		/// sending is enabled and, in SILIAO, the label shows the name and m_sPinDaoName is set to
		/// it.
		/// </summary>
		private void SetPlayerNameAtLeftBottom(uint uPlayerType, string playerName)
		{
			UILabel component = this.m_chatWindow.FindChild("Panel/Background/Label").GetComponent<UILabel>();
			string text = playerName;
			if (!string.IsNullOrEmpty(this.m_clickedPlayerName))
			{
				text = this.m_clickedPlayerName;
			}
			else
			{
				if (this.m_chatMode == ChatMode.SILIAO)
				{
					this.SetButtonEnabled(this.m_sendButton, false);
				}
				else
				{
					this.SetButtonEnabled(this.m_sendButton, true);
					component.gameObject.SetActive(false);
					component.text = string.Empty;
				}
				return;
			}
			this.SetButtonEnabled(this.m_sendButton, true);
			if (this.m_chatMode == ChatMode.SILIAO)
			{
				component.text = "您对" + text + "说：";
				this.m_sPinDaoName = text;
			}
			else
			{
				component.text = string.Empty;
			}
			component.gameObject.SetActive(this.m_chatMode == ChatMode.SILIAO);
		}
		/// <summary>
		/// Enables or disables clicks through the BoxCollider and swaps the background between its
		/// two sprite names. Missing parts are skipped.
		/// </summary>
		private void SetButtonEnabled(Transform com, bool bEnabled)
		{
			BoxCollider component = com.GetComponent<BoxCollider>();
			if (component != null)
			{
				component.enabled = bEnabled;
			}
			Transform transform = com.FindChild("Background");
			if (transform != null)
			{
				UISprite component2 = transform.GetComponent<UISprite>();
				if (component2 != null)
				{
					component2.spriteName = ((!bEnabled) ? "zw_cz_bsanniuhui" : "zw_cz_bsanniu");
				}
			}
		}
		/// <summary>
		/// Accepts "name\rtype". Null resets the label through the empty-name path. A string with
		/// no '\r' does nothing, and uint.Parse throws if the type is not a number.
		/// </summary>
		private void SetPlayerNameAtLeftBottom(string strPlayerNameAndType)
		{
			if (strPlayerNameAndType == null)
			{
				this.SetPlayerNameAtLeftBottom(0u, string.Empty);
				return;
			}
			string[] array = strPlayerNameAndType.Split(new char[]
			{
				'\r'
			});
			if (array.Length >= 2)
			{
				this.SetPlayerNameAtLeftBottom(uint.Parse(array[1]), array[0]);
			}
		}
		/// <summary>
		/// Each frame an input has focus: the name box is trimmed to 12 width units, and each box
		/// is passed through the dirty-word filter, but only when its text has changed since the
		/// last filtered value.
		/// </summary>
		private void Update()
		{
			if (this.m_siliaoNameInput.isSelected)
			{
				this.m_siliaoNameInput.value = this.GetNameLimit(this.m_siliaoNameInput.value, 12);
				this.m_sSiLiaoNameInput = this.m_siliaoNameInput.value;
				if (this.m_sSiLiaoNameInput != this.m_sLastSiLiaoNameInput && this.m_siliaoNameInput.value != null)
				{
					this.m_siliaoNameInput.value = this.m_FilterDirtyWordTable.FilterDirtyWord(this.m_sSiLiaoNameInput);
					this.m_sLastSiLiaoNameInput = this.m_siliaoNameInput.value;
				}
			}
			if (this.m_input.isSelected)
			{
				this.m_sInput = this.m_input.value;
				if (this.m_sInput != this.m_sLastInput && this.m_input.value != null)
				{
					this.m_input.value = this.m_FilterDirtyWordTable.FilterDirtyWord(this.m_sInput);
					this.m_sLastInput = this.m_input.value;
				}
			}
		}
		/// <summary>
		/// Keeps characters while the weighted total stays within the limit. The total keeps
		/// growing after the first overflow, so nothing later is kept. Worked example with limit
		/// 12: six three-byte characters make 12 and are kept, and a seventh brings the total to 14
		/// and is dropped.
		/// </summary>
		private string GetNameLimit(string strContent, int nLimitCount)
		{
			int num = 0;
			string text = string.Empty;
			for (int i = 0; i < strContent.Length; i++)
			{
				string @string = strContent.Substring(i, 1);
				int byteCount = Encoding.UTF8.GetBytes(@string).Length;
				byteCount = ((byteCount != 3) ? 1 : 2);
				num += byteCount;
				if (num <= nLimitCount)
				{
					text += @string;
				}
			}
			return text;
		}
	}
}
