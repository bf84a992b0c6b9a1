/*
 * Adds scene-side presentation to a movable entity's model: keeping it inside the scene region
 * while it is being hit, timed illumination tints, shaking of actor and camera on a hit, fading
 * ghost copies, X-ray shader swapping and camera-target following during skill moves. Update runs
 * the base update, then the region clamp, the throttled shadow color, the illumination timeout,
 * the camera follow and the ghost fade, in that order. ChangeIllumin starts a timer that later
 * calls RestoreIllumin. ShowEntityGhost registers clones that TickGhostRender fades and destroys,
 * and ShakeActor schedules a coroutine that reapplies the place after shaking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace AssemblyCSharp
{



	// MovableEntityObject
	public class MovableEntityObject : PerformerObject
	{

		/// <summary>
		/// Margin passed to GetPlaceInsideScene when the model is pulled back inside the scene.
		/// </summary>
		public const float CHECK_SCENE_REGION_INSIDE_OFFSET = 0.01f;
		/// <summary>
		/// Counts calls to ComputeActorShadowColor, so the base computation runs on every fifteenth
		/// call.
		/// </summary>
		private int frameCount = 0;

		/// <summary>
		/// One ghost record. lifeTime counts down from fadeTime, and alpha is startAlpha * lifeTime
		/// / fadeTime.
		/// </summary>
		public class CloneMeshRender
		{
			public GameObject obj;
			public float lifeTime;
			public float fadeTime;
			public float startAlpha;
		}
		private List<CloneMeshRender> m_meshRenderList = new List<CloneMeshRender>();
		/// <summary>
		/// Maps each clone to the renderers captured when it was created, so fading does not search
		/// its children again.
		/// </summary>
		private Dictionary<GameObject, Renderer[]> m_clonedRenderList = new Dictionary<GameObject, Renderer[]>();


		bool m_onChangeIllumin = false;
		float m_illuminTimer;
		float m_illuminDuration;

		/// <summary>
		/// Throttle counter for TickXRay; CheckXRay runs on every fifth call, and mXRayState
		/// records whether the X-ray shader is applied.
		/// </summary>
		int XRayFrameCount = 0;
		bool mXRayState = false;

		/// <summary>
		/// Bone root world position from the last CheckSceneRegion call.
		/// </summary>
		Vector3 m_kBeforeModelPlace = Vector3.zero;
		
		private bool m_bIsMove4Skill = false;

		/// <summary>
		/// Setting true moves the camera target to the bone root's local offset with y removed, and
		/// for players moves the FengMoPing transform by its base offset plus that. Setting false
		/// resets both. While true, Update repeats the follow each frame.
		/// </summary>
		public bool IsMove4Skill{ 
			get { return m_bIsMove4Skill; }
			set{m_bIsMove4Skill = value;
				if ( m_bIsMove4Skill ){
					if (p_kCameraTarget){
						Vector3 fixPos = BONEROOT().transform.localPosition;
						fixPos.y = 0;
						p_kCameraTarget.localPosition = fixPos;
					}
					if (this is PlayerObject && p_kFengMoPing){
						p_kFengMoPing.localPosition = p_vFengMoPingPosOffset + p_kCameraTarget.localPosition;
					}
				}
				else{
					if (p_kCameraTarget){
						p_kCameraTarget.localPosition = Vector3.zero;
					}
					if (this is PlayerObject && p_kFengMoPing){
						p_kFengMoPing.localPosition = p_vFengMoPingPosOffset;
					}
				}
			}
		}
		

		// MovableEntityObject
		public MovableEntityObject()
		{
		}

		// SetEntitySceneEffectSetting
		public override void SetEntitySceneEffectSetting(EntitySceneEffectSetting kEntitySceneEffectSetting)
		{
			base.SetEntitySceneEffectSetting(kEntitySceneEffectSetting);
			this.RestoreIllumin();
		}

		/// <summary>
		/// 设置是否用光照贴图
		/// </summary>
		/// <param name="bUse">是否使用光照贴图</param>
		public void SetUseLightMap(bool bUse)
		{
			m_bUseLightMap = bUse;
		}

		public override void ComputeActorShadowColor()
		{
			// The first fourteen calls return early; the fifteenth runs the base computation and
			// resets the counter.
			frameCount++;
			if(frameCount < 15){
				return;
			}
			base.ComputeActorShadowColor();
			frameCount = 0;
		}

		// ChangeColor
		public void ChangeColor(Color color, float duration)
		{
			this.ChangeIllumin(color, -1f, duration);
		}

		public void ChangeFactor(float factor, float duration)
		{
			this.ChangeIllumin(new Color(), factor, duration);
		}

		/// <summary>
		/// Restarts the timer on every call, so a new tint replaces the remaining time of an
		/// earlier one.
		/// </summary>
		public void ChangeIllumin(Color color, float factor, float duration)
		{
			m_onChangeIllumin = true;
			m_illuminTimer = 0f;
			m_illuminDuration = duration;
			this.ChangeIllumin(color, factor);
		}

		/// <summary>
		/// Only clamps when region checks are not ignored, the world is not the town, the entity is
		/// an Attacker and it is currently beating. The position is projected onto x and z for
		/// BeInRegion.
		/// </summary>
		private void CheckSceneRegion()
		{
			Vector3 vCurPos = BONEROOT().transform.position;

			if (m_bIgnoreSceneRegion)
			{
				m_kBeforeModelPlace = vCurPos;
				return;
			}

			if (GameClient.Instance.p_kWorld.p_uWorldID == GlobalVars.TOWN_ID)
			{
				m_kBeforeModelPlace = vCurPos;
				return;
			}

			Attacker kAttacker = m_kEntity as Attacker;
			if ( kAttacker == null )
			{
				m_kBeforeModelPlace = vCurPos;
				return;
			}

			if ( !kAttacker.p_bBeating )
			{
				m_kBeforeModelPlace = vCurPos;
				return;
			}

			Vector2 vCurPos2 = new Vector2( vCurPos.x, vCurPos.z );
			if (!GameClient.Instance.p_kWorld.p_kScene.BeInRegion(vCurPos2))
			{
				Vector3 kInsideScene = GameClient.Instance.p_kWorld.p_kScene.GetPlaceInsideScene(BONEROOT().transform.position, CHECK_SCENE_REGION_INSIDE_OFFSET);
				// The pull-back goes through OffsetEntityObject, so only x and z change.
				MoveModelToPlace(kInsideScene);
			}

			// The position is read again, since MoveModelToPlace may have just moved it.
			Vector3 kCurModelPlace = BONEROOT().transform.position;
			m_kBeforeModelPlace = kCurModelPlace;
		}

		private void MoveModelToPlace(Vector3 kPlace)
		{
			Vector3 kCurModelPlace = BONEROOT().transform.position;
			Vector3 kOffset = kPlace - kCurModelPlace;

			OffsetEntityObject(kOffset);
		}

		/// <summary>
		/// y is dropped so the offset is horizontal only, and it is applied to both the logical
		/// place and the game object.
		/// </summary>
		public void OffsetEntityObject(Vector3 kOffset)
		{
			kOffset.y = 0;
			Vector3 kPlace = p_kPlace;
			kPlace += kOffset;
			p_kPlace = kPlace;

			OffsetGameObject(kOffset);
		}

		// Update
		public override void Update(float fElaps)
		{
			// The base update runs first, so the region check sees this frame's model position.
			base.Update(fElaps);

			this.CheckSceneRegion();

			if(m_bUseLightMap){
				ComputeActorShadowColor();
			}

			if (m_onChangeIllumin)
			{
				CheckChangeIlluminTimeout(fElaps);
			}

			if (m_bIsMove4Skill){
				TikcFollowCamera(fElaps);
			}

			TickGhostRender(fElaps);


		}

		/// <summary>
		/// Same follow as the true branch of IsMove4Skill, repeated each frame.
		/// </summary>
		private void TikcFollowCamera( float fElaps ){	
			if (p_kCameraTarget){
				Vector3 fixPos = BONEROOT().transform.localPosition;
				fixPos.y = 0;
				p_kCameraTarget.localPosition = fixPos;
			}
			if (this is PlayerObject && p_kFengMoPing){
				p_kFengMoPing.localPosition = p_vFengMoPingPosOffset + p_kCameraTarget.localPosition;
			}
		}
		
		// TickShadow
		private void TickShadow(float fElaps)
		{
		}
		
		
		// TickXRay
		private void TickXRay(float fElaps)
		{
			// Runs CheckXRay on every fifth call.
			XRayFrameCount++;
			if (XRayFrameCount < 5)
			{
				return;
			}

			XRayFrameCount = 0;

			CheckXRay();
		}

		// CheckXRay
		private void CheckXRay()
		{
			if (CameraMgr.instance.SceneCamera == null)
			{
				return;
			}

			Shader kXRay = Shader.Find("X-Ray");

			if (!kXRay.isSupported)
			{
				return;
			}

			Vector3 kCameraPlace = CameraMgr.instance.SceneCamera.transform.position;
			if (gameObject().transform == null)
			{
				return;
			}

			Vector3 kDir = m_boneRoot.position - kCameraPlace;

			RaycastHit rhHit;
			// The ray goes from the scene camera toward the bone root for up to 100 units, against
			// layer 12 only. A hit switches to the X-ray shader, and mXRayState stops it from
			// being applied again on later checks.
			if (Physics.Raycast(kCameraPlace, kDir, out rhHit, 100.0f, (1 << 12)))
			{
				if ( mXRayState)
				{
					return;
				}
				mXRayState = true;

				Renderer[] renderers = GetRenderer();
				for (int i = 0, imax = renderers.Length; i < imax; ++i)
				{
					// Particle renderers keep their own shader.
					if (Renderers[i] is ParticleSystemRenderer)
					{
						continue;
					}

					renderers[i].material.shader = kXRay;

					if (renderers[i].material.HasProperty("_RimColor")
						&& renderers[i].material.HasProperty("_RimPower")
						&& renderers[i].material.HasProperty("_RimBright"))
					{
						renderers[i].material.SetColor("_RimColor", new Color(81f / 255f, 217f / 255f, 248f / 255f));
						renderers[i].material.SetFloat("_RimPower", 0.5f);
						renderers[i].material.SetFloat("_RimBright", 1f);
					}
				}
			}
			else
			{
				// Restores only if X-ray was applied earlier.
				if (!mXRayState)
				{
					return;
				}

				mXRayState = false;

				Shader kShader;
				Renderer[] renderers = GetRenderer();
				if (renderers == null)
				{
					return;
				}

				Dictionary<string, Illumin> dict = GetIlluminDict();
				string[] shaders = GetShaderNameList();

				for (int i = 0, imax = renderers.Length; i < imax; ++i)
				{
					// Only renderers still on X-ray are restored. Their shader name is taken from
					// GetShaderNameList at the same index, so that list must line up with the
					// order of GetRenderer.
					if( renderers[ i ] == null || renderers[ i ].material.shader.name != "X-Ray")
					{
						continue;
					}
					
					kShader = Shader.Find(shaders[i]);

					if(kShader == null)
					{
						continue;
					}

					if (!kShader.isSupported)
					{
						continue;
					}

					renderers[i].material.shader = kShader;
					// Illumination color and factor are restored from the dictionary entry keyed
					// by the renderer's transform name, and only written when they differ.
					if (dict.ContainsKey(renderers[i].transform.name))
					{
						if (renderers[i].material.GetColor("_IlluminColor") != dict[renderers[i].transform.name].color)
						{
							renderers[i].material.SetColor("_IlluminColor", dict[renderers[i].transform.name].color);
						}
					}

					if (dict.ContainsKey(renderers[i].transform.name))
					{
						if (renderers[i].material.GetFloat("_IlluminFactor") != dict[renderers[i].transform.name].factor)
						{
							renderers[i].material.SetFloat("_IlluminFactor", dict[renderers[i].transform.name].factor);
						}
					}
				}
			}
		}

		// CheckChangeIlluminTimeout
		private void CheckChangeIlluminTimeout(float fElaps)
		{
			// Example: with a 0.2 s duration at about 0.0167 s per frame, the timer passes 0.2
			// around the thirteenth frame and the illumination is restored.
			m_illuminTimer += fElaps;
			if (m_illuminTimer > m_illuminDuration)
			{
				this.RestoreIllumin();
				m_onChangeIllumin = false;
				m_illuminTimer = 0f;

				//重新计算阴影颜色
				mShadowGrayScale = -1f;
				mPrevShadowLoc = Vector3.zero;
			}
		}

		// ShowEntityGhost
		public void ShowEntityGhost(float time, float startAlpha, Color color)
		{
			// Only models with an Animation component get a ghost.
			Animation kAni = gameObject().GetComponentInChildren<Animation>();
			if (kAni == null)
			{
				return;
			}

			GameObject kCloned = UnityEngine.Object.Instantiate(gameObject()) as GameObject;
			if (kCloned == null)
			{
				return;
			}

			Transform light = TransformHelper.GetChild(kCloned.transform, "ActorPointLight");
			if(light != null)
			{
				UnityEngine.Object.Destroy(light.gameObject);
			}
			// rename
			kCloned.name = "EntityGhost";

			kCloned.transform.parent = GameClient.Instance.transform.Find("Scene");
			// The clone is parented under Scene and pushed 0.3 along z. Its colliders are disabled
			// so it takes no physics contacts or raycasts.
			kCloned.transform.position += new Vector3(0, 0, 0.3f);

			Collider[] colliders = kCloned.GetComponentsInChildren<Collider>();
			for(int i = 0; i < colliders.Length; i++)
			{
				colliders[i].enabled = false;
			}

			Animation ani = kCloned.GetComponentInChildren<Animation>();
			if (ani == null)
			{
				return;
			}

			Shader kMetxPack = Shader.Find("Transparent/VertexLit");
			if (!kMetxPack.isSupported)
			{
				return;
			}

			// Every clone renderer switches to Transparent/VertexLit, with white at startAlpha and
			// the given emission color.
			Color alpha = new Color(1, 1, 1, startAlpha);
			Renderer[] renderers = kCloned.GetComponentsInChildren<Renderer>();
			for (int i = 0, imax = renderers.Length; i < imax; ++i)
			{
				renderers[i].material.shader = kMetxPack;
				renderers[i].material.color = alpha;
				renderers[i].material.SetColor("_Emission", color);
			}
			m_clonedRenderList.Add(kCloned, renderers);

			CloneMeshRender mesh = new CloneMeshRender();
			mesh.lifeTime = time;
			mesh.fadeTime = time;
			mesh.startAlpha = startAlpha;
			mesh.obj = kCloned;

			m_meshRenderList.Add(mesh);
		}

		// TickGhostRender
		private void TickGhostRender(float time)
		{
			// Alpha is set before lifeTime is reduced. Example: time 0.5 and startAlpha 0.8 give
			// alpha 0.4 after 0.25 s. Once lifeTime drops below 0, the clone is destroyed and its
			// record is removed from the list.
			for (int i = 0; i < m_meshRenderList.Count; i++)
			{
				CloneMeshRender meshRender = m_meshRenderList[i];
				if (meshRender == null || meshRender.obj == null)
				{
					continue;
				}

				if (!m_clonedRenderList.ContainsKey(meshRender.obj))
				{
					continue;
				}

				Renderer[] renderers = m_clonedRenderList[meshRender.obj];
				for (int j = 0, jmax = renderers.Length; j < jmax; ++j)
				{
					renderers[j].material.color = new Color(
						renderers[j].material.color.r, 
						renderers[j].material.color.g, 
						renderers[j].material.color.b, 
						meshRender.startAlpha * meshRender.lifeTime / meshRender.fadeTime);
				}

				meshRender.lifeTime -= time;
				if (meshRender.lifeTime < 0)
				{
					UnityEngine.Object.Destroy(meshRender.obj);
					meshRender.obj = null;
					m_meshRenderList.Remove(meshRender);
				}
			}
		}


		/// <summary>
		/// 被击时的震动效果
		/// 注意:如果角色之前在进行空间检测则不震动,防止因为震动后超出空间范围而被弹回
		/// </summary>
		/// <param name="fDurationTime">震动持续时间</param>
		public void ShakeActor(float fDurationTime)
		{
			// An existing iTween is restarted; otherwise a new 0.05-unit x ShakePosition is
			// started. Then the place is reapplied 0.2 s after the shake ends.
			if ( gameObject () && fDurationTime > 0f) 
			{
				iTween itween = gameObject () .GetComponent<iTween> ();
				if (itween != null)
				{
					itween.ReStart ();
				}
				else
				{
					Hashtable kArgus = new Hashtable ();
					kArgus.Add ("amount", new Vector3(0.05f, 0f, 0f));
					kArgus.Add ("time", fDurationTime);
					iTween.ShakePosition (gameObject (), kArgus);
				}
				GameClient.Instance.StartCoroutine(RestrictPlaceInSceneInTime(fDurationTime + 0.2f));
			}
		}

		/// <summary>
		/// 限定空间内的延时协程
		/// </summary>
		/// <returns></returns>
		IEnumerator RestrictPlaceInSceneInTime(float fTimeLength)
		{
			yield return new WaitForSeconds(fTimeLength);

			// Runs the p_kPlace setter again with the current value once the shake has settled.
			this.p_kPlace = this.p_kPlace;
		}
		
		/// <summary>
		/// 晃动完成调用回调
		/// </summary>
		/// <param name="f">F.</param>
		void ShakePositionEnd( string f )
		{
			NGUIDebug.Log (new object[]{"ShakePositionEnd"});
		}


		/// <summary>
		/// 被击时屏幕震动
		/// </summary>
		/// <param name="fRadius">晃动强度,float in [0,90]</param>
		/// <param name="nShakeTime">晃动次数, uint</param>
		public void ShakeCamera (float fRadius, uint nShakeTime)
		{
			// Only shakes when a camera controller exists and the count is above zero; the other
			// shake parameters are fixed at 90, 50 and 0.03.
			if(CameraMgr.instance.camCtrl != null && nShakeTime > 0)
			{
				CameraMgr.instance.camCtrl.StartShakeCamera(fRadius, 90f, 50f, nShakeTime, 0.03f);
			}
		
		}






	};
}
