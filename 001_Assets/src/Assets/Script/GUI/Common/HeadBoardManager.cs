/*
 * Pools head board objects under one root. Init finds or creates the root beneath the client's UI
 * node. GetFreeHeadBoard reuses a released board or builds one from the prefab, and
 * ReleaseHeadBoard deactivates a board and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 头顶板管理: 头顶板挂在UI/UIHeadBoardRoot下, 释放后回收复用
	/// </summary>
	public class HeadBoardManager
	{
		private const string HEAD_BOARD_ROOT = "UIHeadBoardRoot";
		private const string HEAD_BOARD_RESOURCE = "UI/UIHeadBoard";

		private static HeadBoardManager m_kInstance = new HeadBoardManager();
		public static HeadBoardManager Instance
		{
			get
			{
				return m_kInstance;
			}
		}

		private Transform m_kRoot;
		private List<UIHeadBoard> m_aFreeHeadBoard = new List<UIHeadBoard>();

		public void Init()
		{
			// Falls back to the client transform itself when it has no child named UI.
			Transform kUITransform = GameClient.Transform.Find("UI");
			if (kUITransform == null)
			{
				kUITransform = GameClient.Transform;
			}
			m_kRoot = kUITransform.Find(HEAD_BOARD_ROOT);
			if (m_kRoot == null)
			{
				GameObject kRoot = new GameObject(HEAD_BOARD_ROOT);
				m_kRoot = kRoot.transform;
				m_kRoot.parent = kUITransform;
				m_kRoot.localPosition = Vector3.zero;
				m_kRoot.localScale = Vector3.one;
			}
			// Re-running Init forgets the pooled boards. They stay as inactive objects but are
			// never handed out again.
			m_aFreeHeadBoard.Clear();
		}

		public IHeadBoard GetFreeHeadBoard(HeadBoardStyle eStyle)
		{
			if (m_kRoot == null)
			{
				Init();
			}

			UIHeadBoard kHeadBoard = null;
			// Destroyed boards compare equal to null in Unity, so the loop discards them and keeps
			// popping.
			while (kHeadBoard == null && m_aFreeHeadBoard.Count > 0)
			{
				kHeadBoard = m_aFreeHeadBoard[m_aFreeHeadBoard.Count - 1];
				m_aFreeHeadBoard.RemoveAt(m_aFreeHeadBoard.Count - 1);
			}
			if (kHeadBoard == null)
			{
				kHeadBoard = CreateHeadBoard();
			}

			kHeadBoard.gameObject.SetActive(true);
			kHeadBoard.Init(eStyle);
			return kHeadBoard;
		}

		public void ReleaseHeadBoard(IHeadBoard kHeadBoard)
		{
			UIHeadBoard kUIHeadBoard = kHeadBoard as UIHeadBoard;
			if (kUIHeadBoard == null)
			{
				return;
			}
			kUIHeadBoard.SetCallBack(null);
			kUIHeadBoard.gameObject.SetActive(false);
			// Contains stops a double release from putting one board in the pool twice, which
			// would hand it to two owners.
			if (!m_aFreeHeadBoard.Contains(kUIHeadBoard))
			{
				m_aFreeHeadBoard.Add(kUIHeadBoard);
			}
		}

		private UIHeadBoard CreateHeadBoard()
		{
			GameObject kGameObject = null;
			Object kPrefab = Resources.Load(HEAD_BOARD_RESOURCE);
			if (kPrefab != null)
			{
				kGameObject = Object.Instantiate(kPrefab) as GameObject;
			}
			if (kGameObject == null)
			{
				kGameObject = new GameObject("UIHeadBoard");
			}
			// Renaming drops the '(Clone)' suffix that Instantiate adds. A missing prefab still
			// yields a bare object with a UIHeadBoard added.
			kGameObject.name = "UIHeadBoard";
			kGameObject.transform.parent = m_kRoot;
			kGameObject.transform.localPosition = Vector3.zero;
			kGameObject.transform.localScale = Vector3.one;

			UIHeadBoard kHeadBoard = kGameObject.GetComponent<UIHeadBoard>();
			if (kHeadBoard == null)
			{
				kHeadBoard = kGameObject.AddComponent<UIHeadBoard>();
			}
			return kHeadBoard;
		}
	}
}
