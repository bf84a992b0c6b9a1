/*
 * Drives a server-selection screen. Start finds the widgets and builds one toggle per server group
 * from SelectServerState.m_servergroupList. It then fills the server list for the chosen group and
 * shows the last server used. Server rows are reused by their name "Server_i", and rows left over
 * from a longer group are hidden. Clicking a row looks the server up, stores it in GameInfo, saves
 * the server and group names to PlayerPrefs escaped, closes the screen and moves the client to the
 * Login state. The return button makes the same move without saving anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AssemblyCSharp
{
	public class UISelectServer:UILogicBase
	{
        public static string assetUrl = "UI/UIFuwuqi.zwres";
	 	private Transform m_MainPanel;
		private	Transform m_BtnReturn;					//返回按钮
		private string m_SelectServerName = string.Empty;			//当前选中服务器
		private string m_SelectGroupName =  string.Empty;			//当前选中组
		private Transform m_GroupListPanel;						//组列表
		private Transform m_ServerListPanel;						//服务器列表
		private	GameObject m_ToggleGroupTemplate;					//组Toggle模板
		private	GameObject m_ToggleServerTemplate;					//服务器Toggle模板
		private UILabel m_BeforeServerLab;							//之前登录服务器name
		private UILabel m_NowGroupLab;								//当前选中的组
		/// <summary>
		/// Group toggle i is placed at y = 135 - i * 110, so the third group (i = 2) sits at y =
		/// -85.
		/// </summary>
		private Vector2 m_fGroupStartPos = new Vector2(-3, 135.0f);				//组起始位置
		private float m_fGroupSpacing= 110.0f; 					//组间距
		/// <summary>
		/// Server row i is placed at y = 140 - i * 95, so row 3 sits at y = -145; x and z come
		/// unchanged from this vector.
		/// </summary>
		private Vector3 m_fServerStartPos1 = new Vector3(0.0f, 140, 0.0f);			//组内服务器起始位置  
		private float m_fServerHeight = 95.0f;					//组内服务器间距
		private	int m_nCurSelectIndex;
		/// <summary>
		/// Is set once the first row matching the saved last server is switched on, and is never
		/// reset, so later rebinds do not auto-select that server again.
		/// </summary>
		private bool m_SetSelectTogFlag;						   //是否设置了Toggle.value为true
		private GameObject m_NowGroup;								//当前组对象

		/// <summary>
		/// Keys are the reused row objects, so BindGroupServers clears this before calling Add;
		/// without the clear, rebinding a group would throw on duplicate keys.
		/// </summary>
		private Dictionary<GameObject,ServerInfo> m_GoServerInfoDic = new Dictionary<GameObject,ServerInfo>();
		private Dictionary<GameObject,string> m_ServerGroupNameDic = new Dictionary<GameObject,string>();

		/// <summary>
		/// Captured in Start before any scrolling, so each rebind can return the list to its
		/// starting position.
		/// </summary>
		private Vector3 m_SeverPanelBeginPos;

		public void Start ()
		{
            m_MainPanel = this.transform.FindChild("Camera/Anchor/Panel");
			//对应找到控件 
			m_BeforeServerLab = m_MainPanel.FindChild("Label").GetComponent<UILabel>();
			m_NowGroupLab = m_MainPanel.FindChild("Sprite_Titou/Label").GetComponent<UILabel>();
			//设置scrollPanel初始位置
			m_GroupListPanel = m_MainPanel.FindChild("Panel1");
			m_ServerListPanel = m_MainPanel.FindChild("Panel2");
			this.m_SeverPanelBeginPos = m_ServerListPanel.localPosition;
			m_ToggleGroupTemplate = m_GroupListPanel.FindChild("Toggle").gameObject;
			// Only the clones are shown, because each clone is activated after it is set up.
			m_ToggleGroupTemplate.SetActive(false);
			// The server template stays active here; the cleanup pass in BindGroupServers hides
			// it, since "Toggle1" does not contain "Server".
			m_ToggleServerTemplate = m_ServerListPanel.FindChild("Toggle1").gameObject;
			//绑定服务器组
			this.BindServerGroup(WWW.UnEscapeURL(PlayerPrefs.GetString("lastgroup")) );
			this.SetBeforeServer(WWW.UnEscapeURL(PlayerPrefs.GetString("lastserver")));

			m_BtnReturn = m_MainPanel.FindChild("Button");
			UIEventListener.Get(this.m_BtnReturn.gameObject).onClick += this.OnReturnBtnClick;
			
			this.BeginUi(this.gameObject);
		}
		
		/// <summary>
		/// 绑定服务器组
		/// </summary>
		private void BindServerGroup(string lastgroup)
		{
			// Falls back to the first group when nothing was saved or the saved group is no longer
			// listed; this requires the list to hold at least one group.
			if(string.IsNullOrEmpty(lastgroup) || !SelectServerState.m_servergroupList.Contains(lastgroup))
			{
				this.m_SelectGroupName = SelectServerState.m_servergroupList[0];
			}else 
			{
				this.m_SelectGroupName = lastgroup;
			}
			List<string> temp = SelectServerState.m_servergroupList;
			for (int i = 0;i <temp.Count;i++) {
				GameObject trans = UnityEngine.Object.Instantiate(m_ToggleGroupTemplate) as GameObject;
				trans.transform.parent = m_GroupListPanel;
				// The matching clone is switched on and remembered as m_NowGroup, so clicking it
				// again does not rebind the list.
				if(temp[i] == this.m_SelectGroupName)
				{
					trans.GetComponent<UIToggle>().value = true;
					m_NowGroup = trans;
				}
				trans.transform.localScale = Vector3.one;
				float toPosY = m_fGroupStartPos.y - i * m_fGroupSpacing;;
				trans.transform.localPosition = new Vector3(m_fGroupStartPos.x, toPosY, 0);
				UILabel trpageNumlabel = trans.transform.FindChild("Label").GetComponent<UILabel>();
				trpageNumlabel.text = temp[i];
				trans.SetActive(true);
				UIEventListener.Get(trans.gameObject).onClick += this.OnChooseServerGroupClick;
				this.m_ServerGroupNameDic[trans] = temp[i];
			}
			this.m_NowGroupLab.text = this.m_SelectGroupName;
			this.BindGroupServers(this.m_SelectGroupName);
		}
		
		/// <summary>
		/// 绑定组内服务器
		/// </summary>
		/// <param name="groupName">服务器组名</param>
		private void BindGroupServers(string groupName)
		{
			this.m_GoServerInfoDic.Clear();
			
			// Resets the server list's scroll to the position saved in Start before the rows are
			// refilled.
			SpringPanel.Begin(this.m_ServerListPanel.gameObject,this.m_SeverPanelBeginPos,float.MaxValue);
			// groupName must be a key of m_serverListDict, or the lookup throws.
			List<ServerInfo> temp = SelectServerState.m_serverListDict[groupName];
			for (int i = 0;i <temp.Count;i++) {
				GameObject trans;
				// A row that already exists is reused; only new rows get a position and a click
				// handler, so each row has one listener.
				if(this.m_ServerListPanel.FindChild("Server_"+i) == null)
				{
					trans = UnityEngine.Object.Instantiate(m_ToggleServerTemplate) as GameObject;
				    trans.transform.parent = m_ServerListPanel;
					trans.name = "Server_" + i;

					trans.transform.localScale = Vector3.one;
					trans.transform.localPosition = new Vector3(m_fServerStartPos1.x, m_fServerStartPos1.y - i * this.m_fServerHeight, m_fServerStartPos1.z);
					UIEventListener.Get(trans.gameObject).onClick += this.OnSelectServerClick;
				}else
				{
					trans = this.m_ServerListPanel.FindChild("Server_"+i).gameObject;
				}
				UILabel trpageName_lab = trans.transform.FindChild("Label_Qu").GetComponent<UILabel>();
				trpageName_lab.text = groupName;
				UILabel trserverName_lab = trans.transform.FindChild("Label_Quminzi").GetComponent<UILabel>();
				trserverName_lab.text = temp[i].ServerName;
				
				UILabel trstate_lab = trans.transform.FindChild("Label_Zhuangtai").GetComponent<UILabel>();
				UISprite trstate_sprite = trans.transform.FindChild("Background/Sprite_Bian/Sprite").GetComponent<UISprite>();
				// For a reused row, a state outside these four cases leaves the label and sprite
				// from the previous group.
				switch((ServerState)(int)temp[i].ServerState)
				{
					case ServerState.Null:
					{
						trstate_lab.text = StringTable.instance.GetString(LocalStringIndex.SERVERSTATE_MAINTENANCE);
						trstate_sprite.spriteName = "ZW_dl_anniuhui";
						break;
					}
				
					case ServerState.Leisure:
					{
						trstate_lab.text = StringTable.instance.GetString(LocalStringIndex.SERVERSTATE_LEISURE);
						trstate_sprite.spriteName = "ZW_dl_anniulv";
						break;
					}
					case ServerState.Crowd:
					{
						trstate_lab.text = StringTable.instance.GetString(LocalStringIndex.SERVERSTATE_ROWD);
						trstate_sprite.spriteName = "ZW_dl_anniuhuang";
						break;
					}
					case ServerState.Full:
					{
						trstate_lab.text = StringTable.instance.GetString(LocalStringIndex.SERVERSTATE_FULL);
						trstate_sprite.spriteName = "ZW_dl_anniu";
						break;
					}
				}
				//绑定服务器信息数据
				this.m_GoServerInfoDic.Add(trans,temp[i]);
				trans.SetActive(true);
				
				UIToggle temptogRight = trans.GetComponent<UIToggle>();
				
				// The group number is cleared while the row is switched off, so it turns off on
				// its own, outside the group's rules; then the group is restored.
				int group = temptogRight.group;
				temptogRight.group = 0;
				temptogRight.value = false;
				temptogRight.group = group;
				
				if(WWW.UnEscapeURL(PlayerPrefs.GetString("lastserver")) == temp[i].ServerName && m_SetSelectTogFlag == false)
				{
					trans.GetComponent<UIToggle>().value = true;
					m_SetSelectTogFlag = true;
				}
			}
			
			//隐藏后面预留的
			int list_count = temp.Count;
			// Hides every child whose name lacks "Server", and every row whose index is at or
			// above the count. For example, going from 8 servers to 5 hides Server_5 to Server_7.
			for (int i=0; i< this.m_ServerListPanel.childCount; ++i){
				var trans = this.m_ServerListPanel.GetChild(i);
				string name = trans.name;
				
				if (name.Contains ("Server") == false) {
					trans.gameObject.SetActive(false);
					continue;
				}
				
				var nameList = name.Split ('_');
				// Expects names of the form Server_<number>; any other name containing "Server"
				// makes int.Parse throw.
				var paihangId = int.Parse (nameList [1]);
				if (paihangId >= list_count) {
					trans.gameObject.SetActive(false);
				}
			}
		}
		/// <summary>
		/// 选服
		/// </summary>
		/// <param name="serverObj">服务器对象</param>
		private void OnSelectServerClick(GameObject serverObj)
		{
			//取得选中服务器
			ServerInfo temp = SelectServerState.GetServerInfo(this.m_GoServerInfoDic[serverObj].ServerName);
			this.m_SelectServerName = this.m_GoServerInfoDic[serverObj].ServerName;
			// Logs an error when SelectServerState has no server of that name; otherwise it
			// becomes the selected server in GameInfo.
			if(temp == null)
			{
				Debug.LogError("所选服务器："+this.m_SelectServerName +"不存在");
			}else
			{
				Singleton<GameInfo>.Instance.SelectServer = temp;
			}
			string ServerName = temp.ServerName;
			// Stored escaped; Start unescapes both values on the next visit to preselect the group
			// and server.
			PlayerPrefs.SetString("lastserver", WWW.EscapeURL(ServerName));
			PlayerPrefs.SetString("lastgroup", WWW.EscapeURL(m_SelectGroupName));
			UIMgr.instance.CloseUi<UISelectServer>();
			Singleton<GameInfo>.Instance.ZiDongDengLu=false;
			GameClient.Instance.GotoState(ClientState.Login);
		}
		
		/// <summary>
		/// 选择服务器组
		/// </summary>
		/// <param name="groupObj">服务器组对象</param>
		private void OnChooseServerGroupClick(GameObject groupObj)
		{
			// Clicking the group already shown does nothing; any other group rebinds the server
			// list and becomes the current group.
			if(this.m_NowGroup != groupObj)
			{
				string temp = this.m_ServerGroupNameDic[groupObj];
				this.m_SelectGroupName = temp;
				this.m_NowGroupLab.text = this.m_SelectGroupName;
				this.BindGroupServers(temp);
				this.m_NowGroup = groupObj;
			}
		}
		/// <summary>
		/// 设置当前服务器
		/// </summary>
		/// <param name="serverName">当前服务器名</param>
		private void SetCurrentServer(string serverName)
		{
			// An empty name falls back to the first server of the first group.
			if(string.IsNullOrEmpty(serverName))
			{
				string groupTemp = SelectServerState.m_servergroupList[0];
				serverName = SelectServerState.m_serverListDict[groupTemp][0].ServerName;
			}
			this.m_SelectServerName = serverName;
		}
		
		/// <summary>
		/// 设置之前服务器
		/// </summary>
		/// <param name="serverName">之前服务器对象</param>
		private void SetBeforeServer(string serverName)
		{
			// Uses the same fallback as SetCurrentServer, then shows the chosen name in the "last
			// login" label.
			if(string.IsNullOrEmpty(serverName))
			{
				string groupTemp = SelectServerState.m_servergroupList[0];
				serverName = SelectServerState.m_serverListDict[groupTemp][0].ServerName;
			}
			this.m_SelectServerName = serverName;
			this.m_BeforeServerLab.text = "上次登录："+this.m_SelectServerName;
		}
		

	    /// <summary>
	    /// Leaves for Login without saving a choice or changing GameInfo.SelectServer.
	    /// </summary>
	    private void OnReturnBtnClick(GameObject btnReturn)
		{
			UIMgr.instance.CloseUi<UISelectServer>();
			Singleton<GameInfo>.Instance.ZiDongDengLu=false;
			GameClient.Instance.GotoState(ClientState.Login);
		}
	}
}
