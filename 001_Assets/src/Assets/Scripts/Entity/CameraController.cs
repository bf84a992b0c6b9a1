/*
 * Singleton that keeps the town or dungeon camera node centred on the local player along x,
 * leaving y and z alone. Initialize must run first to find both nodes and subscribe to entity
 * creation; ResetCamera then activates the node for the world type and hands its camera to
 * CameraMgr. Update eases toward the player each frame, while OnAfterGenerateEntityObject and
 * UpdateToTarget snap at once. OnEntityGameObjectDispose moves camera nodes back under the Camera
 * root when an entity's object is disposed.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	// 摄像机控制器
    public class CameraController
    {
        private static CameraController g_kCameraController = new CameraController();

        public static CameraController Instance
        {
            get { return g_kCameraController; }
        }
		
		Transform m_kPeaceCameraNode;
		Transform m_kDungeonCameraNode;
		
		/// <summary>
		/// The town node is checked first; the result is null when neither node is active, which
		/// makes Update and the snap methods do nothing.
		/// </summary>
		public Transform p_kActivekCameraNode
		{
			get
			{
				if(m_kPeaceCameraNode.active == true)
				{
					return m_kPeaceCameraNode;
				}
				if(m_kDungeonCameraNode.active == true)
				{
					return m_kDungeonCameraNode;
				}
				return null;
			}
		}
		
		public void Initialize()
		{
			m_kPeaceCameraNode = GameClient.Transform.Find("Camera/TownCamera");
			m_kDungeonCameraNode = GameClient.Transform.Find("Camera/DungeonCamera");	
			EventCenter.Instance.m_dAfterGenerateEntityObject += OnAfterGenerateEntityObject;
		}
		
		public void Update()
		{
			Player kMainPlayer = GameClient.Instance.SelfPlayer;
			if(p_kActivekCameraNode != null)
			{
				Vector3 vCameraPos = p_kActivekCameraNode.position;
				Transform oAnimateTargetTransform = kMainPlayer.p_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
				// Moves at most 6 units per second: with deltaTime 0.02 the step is 0.12, so a
				// player 0.1 away is snapped to and one 1.0 away is approached by 0.12.
				float fTime = Time.deltaTime * 6;
	            //关键逻辑判断是否到目标
	            if (System.Math.Abs( oAnimateTargetTransform.position.x - vCameraPos.x) < fTime) 
				{
					vCameraPos.x = oAnimateTargetTransform.position.x;
				} 
				else 
				{
					vCameraPos.x = vCameraPos.x + System.Math.Sign(oAnimateTargetTransform.position.x - vCameraPos.x) * fTime;
				}
	            p_kActivekCameraNode.position = vCameraPos;
			}
		}
		
		public void OnAfterGenerateEntityObject(Entity kEntity)
		{
			Player SelfPlayer = GameClient.Instance.SelfPlayer;
			// Fires for every generated entity, but only the local player's appearance recentres
			// the camera.
			if(kEntity == SelfPlayer && p_kActivekCameraNode != null)
			{
				Vector3 vCameraPos = p_kActivekCameraNode.position;
                Transform oAnimateTargetTransform = kEntity.p_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
				vCameraPos.x = oAnimateTargetTransform.position.x;			
	            p_kActivekCameraNode.position = vCameraPos;
			}
		}
		
		public void ResetCamera()
		{
			Player SelfPlayer = GameClient.Instance.SelfPlayer;
            Transform oCameraTransform = SelfPlayer.p_kEntityObject.GetNode("Camera");
			// Other world types leave the active flags as they were.
			if(GameClient.Instance.p_eWorldType == WorldType.TOWN)
			{
				m_kPeaceCameraNode.gameObject.active = true;
				m_kPeaceCameraNode.active = true;
				m_kDungeonCameraNode.active = false;
			}
			else if(GameClient.Instance.p_eWorldType == WorldType.DUNGEON)
			{
				m_kDungeonCameraNode.gameObject.active = true;
				m_kDungeonCameraNode.active = true;
				m_kPeaceCameraNode.active = false;
			}
			CameraMgr.instance.SceneCamera = p_kActivekCameraNode.camera;
		}
		
		// 在和平与副本是分开来用的
		public void UpdateToTarget()
		{
			Player SelfPlayer = GameClient.Instance.SelfPlayer;
			if(p_kActivekCameraNode != null)
			{
				Vector3 vCameraPos = p_kActivekCameraNode.position;
                Transform oAnimateTargetTransform = SelfPlayer.p_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
				vCameraPos.x = oAnimateTargetTransform.position.x;			
	            p_kActivekCameraNode.position = vCameraPos;
			}
		}
		
		public void OnEntityGameObjectDispose(EntityObject kEntityObject)
		{
			// Only the exact nodes found in Initialize are reparented; any other camera node found
			// under the entity is only logged.
			Transform kPeaceCameraNode = kEntityObject.GetNode("TownCamera");
			if(kPeaceCameraNode != null)
			{
				if(kPeaceCameraNode == m_kPeaceCameraNode)
				{
					kPeaceCameraNode.parent = GameClient.Transform.Find("Camera");
				}
				else
				{
					Debug.Log("实体销毁摄像机异常");
				}
			}
			Transform kDungeonCameraNode = kEntityObject.GetNode("DungeonCamera");
			if(kDungeonCameraNode != null)
			{
				if(kDungeonCameraNode == m_kDungeonCameraNode)
				{
					kDungeonCameraNode.parent = GameClient.Transform.Find("Camera");
				}
				else
				{
					Debug.Log("实体销毁摄像机异常");
				}
			}
        }
    }
}
