/*
 * Runs the loading screen as one shared instance. Begin marks loading, hides the UI camera and
 * shows a tip under the game world; End undoes this, reveals the scene and destroys the tip.
 * Subscribers to either event run once and are then cleared, so they must subscribe again for each
 * load.
 */
using UnityEngine;
using System;

namespace AssemblyCSharp
{
	public class ProgressScene
	{
		public event Action m_dEnd;
		public event Action m_dBegin;

		public static ProgressScene INSTANCE= new ProgressScene ();

		public GameObject m_kProgressScene;
		public bool m_IsLoading=false;


		public void Begin()
		{
			m_IsLoading=true;
			if(m_dBegin!=null)
			{
				m_dBegin();
				m_dBegin=null;
			}

			LoadingTipTable lt = Singleton< DataTableMgr>.Instance.GetDataTable<LoadingTipTable>(DataTableName.LOADING_TIP_TABLE);
			string str = lt.GetTip();

			CameraMgr.instance.uiCamera.gameObject.SetActive(false);

			go = GameObject.Instantiate(Resources.Load("Loading/UILoadingText")) as GameObject;
			
			go.transform.parent=GameObject.Find("GameWorld").transform;
			
			UILoadingText lc = go.AddComponent<UILoadingText>();
			lc.SetText(str);


			//关闭加载时候的弹出界面
			if(UIMgr.instance.IsOpen<UISelectDungeonPanel>())
			{
				UIMgr.instance.CloseUi<UISelectDungeonPanel>();
			}
		}

		GameObject go;
		public void End()
		{
			//复位被踢状态
			Singleton< GameInfo> .Instance.IsKicked = false;

			// The kicked flag is reset before this check, so it clears even when no load was
			// running.
			if(!m_IsLoading)
				return;
			m_IsLoading = false;

			CameraMgr.instance.uiCamera.gameObject.SetActive(true);


			//如果ui渲染有问题，注释这两行
			UnityEngine.Camera uiCamer = CameraMgr.instance.uiCamera.GetComponent<UnityEngine.Camera>();
			uiCamer.cullingMask = 1 << 8;
			GameClient.Instance.p_kWorld.p_kScene.SetSceneVisible();

			GameObject.DestroyImmediate(go);

			if(m_dEnd!=null)
			{
				m_dEnd();
				m_dEnd=null;
			}
		}

	}
}
