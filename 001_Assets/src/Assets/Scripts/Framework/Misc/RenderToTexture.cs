/*
 * Renders game objects into RenderTextures using throwaway cameras. The mesh overloads build a
 * CameraData beside the mesh and turn it into a temporary Camera through CreateCamera. They render
 * once into a new or supplied texture, then destroy the camera. The portrait methods clone an
 * actor below the scene, strip its point light, move it to layer 15, brighten illuminated
 * materials, freeze its idle pose and film it with a Camera added to a named child. They either
 * render at once and return a new texture, or hand the clone to the LateRender coroutine to fill
 * the caller's texture at frame end. The portrait paths lower ambient light and swap the active
 * render texture only for the render, then put both back.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace AssemblyCSharp
{
	public class RenderToTexture : MonoBehaviour
	{
		private Camera m_originalCamera;
		private GameObject m_tempCameraObj;
		public static Vector3 OFFSET = new Vector3(0f, -500f, 0f);
		private Camera tempCamera;
		private RenderTexture renderTexture;
		
		/// <summary>
		/// Describes a perspective, unrotated camera at the mesh's world position plus
		/// cameraOffset, pulled back 3 units on z so it looks along +z at that point. For example,
		/// a mesh at (2, 0, 10) with offset (0, -500, 0) gives a camera at (2, -500, 7). Clip
		/// planes, projection matrix and parent come from originalCamera, and the render goes to a
		/// new texture with a 24-bit depth buffer on layer 15.
		/// </summary>
		public static RenderTexture RenderMeshToTexture(GameObject mesh, Camera originalCamera, int width, int heigth, Vector3 cameraOffset)
		{
			CameraData cameraInfo = new CameraData ();
			Vector3 meshPosition = new Vector3 (mesh.transform.position.x + cameraOffset.x, mesh.transform.position.y + cameraOffset.y, mesh.transform.position.z + cameraOffset.z);
			meshPosition.z -= 3f;
			cameraInfo.Name = "tempCamera";
			cameraInfo.Position = meshPosition;
			cameraInfo.Rotation = Quaternion.Euler(new Vector3 (0, 0, 0));
			cameraInfo.Scale = new Vector3(1, 1, 1);
			cameraInfo.BackgroundColor = new Color(0, 0, 0, 0);
			cameraInfo.clearFlag = CameraClearFlags.Skybox;
			// This is a layer index, not a bitmask: CreateCamera shifts it, so 15 becomes 1 << 15
			// = 32768 and only layer 15 is drawn, the same layer the mesh is moved to.
			cameraInfo.CullingMask = 15;
			cameraInfo.IsOrthographic = false;
			cameraInfo.RenderPath = RenderingPath.Forward;
			// Take these as clipping planes
			cameraInfo.FarClipPlane = originalCamera.farClipPlane;
			cameraInfo.TransMatrix = originalCamera.projectionMatrix;
			cameraInfo.NearClipPlane = originalCamera.nearClipPlane;
			// CreateCamera assigns the parent after setting the world position, and assigning
			// Transform.parent keeps the world pose, so the camera stays where this method placed
			// it.
			cameraInfo.Parent = originalCamera.transform.parent;

			RenderTexture renderTexture = RenderMeshToTexture(mesh, cameraInfo, 15, width, heigth, 24, RenderTextureFormat.Default);
			
			return renderTexture;
		}
		
		/// <summary>
		/// Activates the mesh and moves it and every descendant onto layer, so a camera culling to
		/// that index (15 in the shown callers) can see it. The mesh stays active and on that layer
		/// afterwards. The camera only serves the one synchronous Render; Destroy removes it at the
		/// end of the frame, and the caller owns the returned texture.
		/// </summary>
		public static RenderTexture RenderMeshToTexture(GameObject mesh, CameraData cameraInfo, int layer, int width, int heigth, int depthBuffer, RenderTextureFormat format)
		{
			mesh.SetActive(true);
			TransformHelper.ChangeLayersRecursively(mesh.transform, layer);
			Camera tempCamera = CreateCamera(cameraInfo);
			RenderTexture renderTexture = RenderMeshToTexture(mesh, tempCamera, width, heigth, depthBuffer, format);
			GameObject.Destroy(tempCamera.gameObject);
			return renderTexture;
		}

		/// <summary>
		/// Position, rotation and scale are set while the object has no parent, so they act as
		/// world values; assigning the parent afterwards keeps that world pose by adjusting the
		/// local values. data.CullingMask is treated as a single layer index and shifted into a
		/// one-bit mask.
		/// </summary>
		public static Camera CreateCamera(CameraData data)
		{
			GameObject tempCameraObj = new GameObject(data.Name);
			tempCameraObj.transform.position = data.Position;
			tempCameraObj.transform.rotation = data.Rotation;
			tempCameraObj.transform.localScale = data.Scale;
			tempCameraObj.transform.parent = data.Parent;
			
			Camera tempCamera = tempCameraObj.AddComponent<Camera>();
			tempCamera.clearFlags = data.clearFlag;
			tempCamera.backgroundColor = data.BackgroundColor;
			tempCamera.cullingMask = 1 << data.CullingMask;
			tempCamera.orthographic = data.IsOrthographic;
			tempCamera.farClipPlane = data.FarClipPlane;
			tempCamera.projectionMatrix = data.TransMatrix;
			tempCamera.nearClipPlane = data.NearClipPlane;
			tempCamera.renderingPath = data.RenderPath;
			return tempCamera;
		}
		
		/// <summary>
		/// Allocates a width by heigth texture with depthBuffer bits of depth in the given format
		/// and fills it with one render from camera. The caller is responsible for releasing the
		/// texture.
		/// </summary>
		public static RenderTexture RenderMeshToTexture(GameObject mesh, 
		                                                Camera camera, int width, int heigth, int depthBuffer, RenderTextureFormat format)
		{
			
			RenderTexture renderTexture = new RenderTexture(width, heigth, depthBuffer, format);
			RenderMeshToTexture(mesh, camera, renderTexture);
			
			return renderTexture;
		}
		
		public static void RenderMeshToTexture(GameObject mesh, Camera camera, RenderTexture tex)
		{
			// Points both the global active texture and the camera's target at tex, then renders
			// synchronously. Neither setting is put back, so the previous active texture is not
			// restored and the camera keeps tex as its target.
			RenderTexture.active = tex;
			camera.targetTexture = tex;
			camera.Render();
		}

		/// <summary>
		/// Returns null without creating anything when the actor's first child lacks a child named
		/// Camera or an Animation with an idle clip. Otherwise it renders a clone of the actor once
		/// into a new width by height texture with a 24-bit depth buffer, destroys the clone and
		/// returns the texture.
		/// </summary>
		public static RenderTexture RenderPortrait(GameObject actor, int width, int height)
		{
			//No preview camera
			Transform portraitSelfCamera = actor.transform.GetChild (0).Find ("Camera");
			if (portraitSelfCamera == null)
				return null;
			
			//No idle animation
			Animation anim = actor.transform.GetChild (0).animation;
			if (anim == null || anim["idle"] == null)
				return null;

			//Create the effect model, reset position and scale
			GameObject go = (GameObject)MonoBehaviour.Instantiate (actor, new Vector3 (0, -100, -100), Quaternion.identity);
			// Every later change is made on this clone at (0, -100, -100) with unit scale, not on
			// actor.
			go.transform.localScale = Vector3.one;
			
			//Remove lightning effect
			Transform lightGO = go.transform.GetChild (0).Find ("ActorPointLight");
			// DestroyImmediate, not Destroy, because Destroy would only take effect after the
			// current frame, after the Render call below had already been lit by this light.
			if (lightGO != null)
				GameObject.DestroyImmediate (lightGO.gameObject);
			
			//Modify layer
			TransformHelper.ChangeLayersRecursively (go.transform, 15);
			
			//Reset materials
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
			for (int i=0; i<renderers.Length; ++i) {
				// Only materials with an _IlluminColor property are changed: the main color is set
				// to white and the illumination color is doubled in all four channels, so (0.3,
				// 0.2, 0.1, 1) becomes (0.6, 0.4, 0.2, 2). Reading Renderer.material gives the
				// clone its own material instance, so materials shared with other renderers are
				// not modified.
				if (renderers[i].material.HasProperty("_IlluminColor"))
				{
					renderers[i].material.color = Color.white;
					Color ic = renderers[i].material.GetColor ("_IlluminColor") * 2;
					renderers[i].material.SetColor ("_IlluminColor", ic);
					renderers[i].material.SetFloat ("_IlluminFactor", 1);
				}
			}
			
			//Get assigned camera
			portraitSelfCamera = go.transform.GetChild (0).Find ("Camera");
			Camera camera = portraitSelfCamera.gameObject.AddComponent<Camera> ();
			// Deactivating the camera's GameObject keeps it from drawing on its own each frame;
			// the only image comes from the explicit Render call.
			camera.gameObject.SetActive(false);
			// 1 << 15 limits drawing to layer 15, which the whole clone was just moved to; the
			// background is fully transparent.
			camera.cullingMask = 1 << 15;
			camera.backgroundColor = new Color (0, 0, 0, 0);
			camera.fieldOfView = 60;
			
			//Get assigned animation
			anim = go.transform.GetChild (0).animation;
			
			//Super important, otherwise the model will be white when rendered
			anim ["idle"].time = 0;
			// Time 0 with speed 0 pins the clip at its first frame.
			anim ["idle"].speed = 0;
			anim.Play("idle");
			
			// Find returns null if the Light/PortraitLight path is missing, so this requires that
			// child under GameClient.Transform. The light is switched on only for this render.
			GameObject goLight = GameClient.Transform.Find("Light/PortraitLight").gameObject;
			goLight.SetActive(true);
			
			Color ambient = RenderSettings.ambientLight;
			// Ambient light drops to a dark grey of 0.1 for the render and is restored after the
			// clone is destroyed.
			RenderSettings.ambientLight = new Color (0.1f, 0.1f, 0.1f, 1);
			//Render effect
			RenderTexture tex = new RenderTexture (width, height, 24, RenderTextureFormat.Default);
			// Restores whichever texture was active before, so the global active texture does not
			// stay pointed at tex.
			RenderTexture previous = RenderTexture.active;
			RenderTexture.active = tex;
			camera.targetTexture = tex;
			camera.Render ();
			RenderTexture.active = previous;
			//Destroy unneccessary instance
			GameObject.DestroyImmediate (go);
			
			RenderSettings.ambientLight = ambient;
			
			goLight.SetActive(false);
			
			return tex;
		}
		
		/// <summary>
		/// Prepares the same clone and camera as the returning overload, but LateRender on
		/// GameClient.Instance does the render, so this returns before renderTexture is filled.
		/// When the Camera child or idle clip is missing it returns early and renderTexture is left
		/// as it was.
		/// </summary>
		public static void RenderPortrait(GameObject actor, RenderTexture renderTexture)
		{
			//No preview camera
			Transform portraitSelfCamera = actor.transform.GetChild (0).Find ("Camera");
			if (portraitSelfCamera == null)
				return;
			
			//No idle animation
			Animation anim = actor.transform.GetChild (0).animation;
			if (anim == null || anim["idle"] == null)
				return;
			
			//Create the effect model, reset position and scale
			GameObject go = (GameObject)MonoBehaviour.Instantiate (actor, new Vector3 (0, -100, -100), Quaternion.identity);
			go.transform.localScale = Vector3.one;
			
			//Remove lightning effect
			Transform lightGO = go.transform.GetChild (0).Find ("ActorPointLight");
			if (lightGO != null)
				GameObject.DestroyImmediate (lightGO.gameObject);
			
			//Modify layer
			TransformHelper.ChangeLayersRecursively (go.transform, 15);
			
			//Reset materials
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
			for (int i=0; i<renderers.Length; ++i) {
				if (renderers[i].material.HasProperty("_IlluminColor"))
				{
					renderers[i].material.color = Color.white;
					Color ic = renderers[i].material.GetColor ("_IlluminColor") * 2;
					renderers[i].material.SetColor ("_IlluminColor", ic);
					renderers[i].material.SetFloat ("_IlluminFactor", 1);
				}
            }
			// The clone stays hidden from the frame's normal rendering until LateRender
			// reactivates it. Reactivating the root does not wake the camera child, which is
			// deactivated on its own below.
			go.SetActive(false);
			//Get assigned camera
			portraitSelfCamera = go.transform.GetChild (0).Find ("Camera");
			Camera camera = portraitSelfCamera.gameObject.AddComponent<Camera> ();
			camera.gameObject.SetActive(false);
			camera.cullingMask = 1 << 15;
			camera.backgroundColor = new Color (0, 0, 0, 0);
			camera.fieldOfView = 60;
			
			//Get assigned animation
			anim = go.transform.GetChild (0).animation;
			anim ["idle"].time = 0;
			anim ["idle"].speed = 0;
			anim.Play("idle");
			// GameClient.Instance must be an active MonoBehaviour for the coroutine to run. The
			// clone and camera live until LateRender destroys them.
			GameClient.Instance.StartCoroutine (LateRender(renderTexture, go, camera));
		}
		
		/// <summary>
		/// Waits until every camera has rendered the frame, shows the clone and renders it once
		/// with PortraitLight on and ambient light lowered. It then destroys the clone and restores
		/// the active texture, ambient color and light.
		/// </summary>
		static IEnumerator LateRender(RenderTexture renderTexture, GameObject go, Camera cam)
		{
			yield return new WaitForEndOfFrame();
			
			go.SetActive(true);
			
			GameObject goLight = GameClient.Transform.Find("Light/PortraitLight").gameObject;
			goLight.SetActive(true);
			
			Color ambient = RenderSettings.ambientLight;
			RenderSettings.ambientLight = new Color (0.1f, 0.1f, 0.1f, 1);
			RenderTexture previous = RenderTexture.active;
			RenderTexture.active = renderTexture;
			cam.targetTexture = renderTexture;
			cam.Render ();
			RenderTexture.active = previous;
			GameObject.DestroyImmediate (go);
			
			RenderSettings.ambientLight = ambient;
			
			goLight.SetActive(false);
		}

		/// <summary>
		/// Same as the returning RenderPortrait, but films through the Body_Camera child and never
		/// touches Light/PortraitLight, so that light plays no part here.
		/// </summary>
		public static RenderTexture RenderBodyPortrait(GameObject actor, int width, int height)
		{
			//No preview camera
			Transform portraitSelfCamera = actor.transform.GetChild(0).Find("Body_Camera");
			if (portraitSelfCamera == null)
				return null;
			
			//No idle animation
			Animation anim = actor.transform.GetChild(0).animation;
			if (anim == null || anim["idle"] == null)
				return null;
			
			//Create the effect model, reset position and scale
			GameObject go = (GameObject)MonoBehaviour.Instantiate(actor, new Vector3(0, -100, -100), Quaternion.identity);
			go.transform.localScale = Vector3.one;
			
			//Remove lightning effect
			Transform lightGO = go.transform.GetChild(0).Find("ActorPointLight");
			if (lightGO != null)
				GameObject.DestroyImmediate(lightGO.gameObject);
			
			//Modify layer
			TransformHelper.ChangeLayersRecursively(go.transform, 15);
			
			//Reset materials
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; ++i)
			{
				if (renderers[i].material.HasProperty("_IlluminColor"))
				{
					renderers[i].material.color = Color.white;
					Color ic = renderers[i].material.GetColor("_IlluminColor") * 2;
					renderers[i].material.SetColor("_IlluminColor", ic);
					renderers[i].material.SetFloat("_IlluminFactor", 1);
				}
			}
			
			//Get assigned camera
			portraitSelfCamera = go.transform.GetChild(0).Find("Body_Camera");
			Camera camera = portraitSelfCamera.gameObject.AddComponent<Camera>();
			camera.gameObject.SetActive(false);
			camera.cullingMask = 1 << 15;
			camera.backgroundColor = new Color(0, 0, 0, 0);
			camera.fieldOfView = 60;
			
			//Get assigned animation
			anim = go.transform.GetChild(0).animation;
			
			//Super important, otherwise the model will be white when rendered
			anim["idle"].time = 0;
			anim["idle"].speed = 0;
			anim.Play("idle");
			
			Color ambient = RenderSettings.ambientLight;
			RenderSettings.ambientLight = new Color(0.1f, 0.1f, 0.1f, 1);
			//Render effect
			RenderTexture tex = new RenderTexture(width, height, 24, RenderTextureFormat.Default);
			RenderTexture previous = RenderTexture.active;
			RenderTexture.active = tex;
			camera.targetTexture = tex;
			camera.Render();
			RenderTexture.active = previous;
			
			//Destroy unneccessary instance
			GameObject.DestroyImmediate(go);
			
			RenderSettings.ambientLight = ambient;
			
			return tex;
		}
		
		/// <summary>
		/// Deferred body version with the same preparation through Body_Camera. Its render goes
		/// through LateRender, which does switch Light/PortraitLight on, unlike the immediate
		/// RenderBodyPortrait.
		/// </summary>
		public static void RenderBodyPortrait(GameObject actor, RenderTexture renderTexture)
		{
			//No preview camera
			Transform portraitSelfCamera = actor.transform.GetChild (0).Find ("Body_Camera");
			if (portraitSelfCamera == null)
				return;
			
			//No idle animation
			Animation anim = actor.transform.GetChild (0).animation;
			if (anim == null || anim["idle"] == null)
				return;
			
			//Create the effect model, reset position and scale
			GameObject go = (GameObject)MonoBehaviour.Instantiate (actor, new Vector3 (0, -100, -100), Quaternion.identity);
			go.transform.localScale = Vector3.one;
			
			//Remove lightning effect
			Transform lightGO = go.transform.GetChild (0).Find ("ActorPointLight");
			if (lightGO != null)
				GameObject.DestroyImmediate (lightGO.gameObject);
			
			//Modify layer
			TransformHelper.ChangeLayersRecursively (go.transform, 15);
			
			//Reset materials
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
			for (int i=0; i<renderers.Length; ++i) {
				if (renderers[i].material.HasProperty("_IlluminColor"))
				{
					renderers[i].material.color = Color.white;
					Color ic = renderers[i].material.GetColor ("_IlluminColor") * 2;
					renderers[i].material.SetColor ("_IlluminColor", ic);
					renderers[i].material.SetFloat ("_IlluminFactor", 1);
				}
            }
			go.SetActive(false);
			//Get assigned camera
			portraitSelfCamera = go.transform.GetChild (0).Find ("Body_Camera");
			Camera camera = portraitSelfCamera.gameObject.AddComponent<Camera> ();
			camera.gameObject.SetActive(false);
			camera.cullingMask = 1 << 15;
			camera.backgroundColor = new Color (0, 0, 0, 0);
			camera.fieldOfView = 60;
			
			//Get assigned animation
			anim = go.transform.GetChild (0).animation;
			anim ["idle"].time = 0;
			anim ["idle"].speed = 0;
			anim.Play("idle");
			GameClient.Instance.StartCoroutine (LateRender(renderTexture, go, camera));
		}

		/// <summary>
		/// Same camera setup as the allocating mesh overload, but renders into the caller's
		/// existing tex, so its size and format decide the output.
		/// </summary>
		public static void RenderMeshToTexture(GameObject mesh, Camera originalCamera, Vector3 cameraOffset, ref RenderTexture tex)
		{
			CameraData cameraInfo = new CameraData ();
			Vector3 meshPosition = new Vector3 (mesh.transform.position.x + cameraOffset.x, mesh.transform.position.y + cameraOffset.y, mesh.transform.position.z + cameraOffset.z);
			meshPosition.z -= 3f;
			cameraInfo.Name = "tempCamera";
			cameraInfo.Position = meshPosition;
			cameraInfo.Rotation = Quaternion.Euler(new Vector3 (0, 0, 0));
			cameraInfo.Scale = new Vector3(1, 1, 1);
			cameraInfo.BackgroundColor = new Color(0, 0, 0, 0);
			cameraInfo.clearFlag = CameraClearFlags.Skybox;
			cameraInfo.CullingMask = 15;
			cameraInfo.IsOrthographic = false;
			cameraInfo.RenderPath = RenderingPath.Forward;
			// Take these as clipping planes
			cameraInfo.FarClipPlane = originalCamera.farClipPlane;
			cameraInfo.TransMatrix = originalCamera.projectionMatrix;
			cameraInfo.NearClipPlane = originalCamera.nearClipPlane;
			cameraInfo.Parent = originalCamera.transform.parent;
			
			RenderMeshToTexture(mesh, cameraInfo, 15, ref tex);
		}
		
		/// <summary>
		/// Same steps as the allocating CameraData overload: activates the mesh, moves it to layer,
		/// renders once into tex with a temporary camera, then queues that camera for destruction.
		/// </summary>
		public static void RenderMeshToTexture(GameObject mesh, CameraData cameraInfo, int layer, ref RenderTexture tex)
		{
			mesh.SetActive(true);
			TransformHelper.ChangeLayersRecursively(mesh.transform, layer);
			Camera tempCamera = CreateCamera(cameraInfo);
			RenderMeshToTexture(mesh, tempCamera, tex);
			GameObject.Destroy(tempCamera.gameObject);
		}
	}
}
