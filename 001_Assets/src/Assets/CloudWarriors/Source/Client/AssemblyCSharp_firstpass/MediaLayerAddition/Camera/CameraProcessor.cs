/*
 * Takes a snapshot of a target object with an offscreen orthographic camera. Awake builds a camera
 * that renders only layer 14 into a 256x256 RenderTexture on a transparent background.
 * SnapShotTarget moves the target hierarchy onto layer 14, frames its bounds and starts GetPhoto.
 * One frame later, GetPhoto copies the texture into a Texture2D, passes it with a UV offset and
 * scale to the callback, and restores the original layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CameraProcessor : MonoBehaviour {

	public Transform m_kTarget = null;

	RenderTexture m_kRenderTexture = null;

	// Use this for initialization
	void Awake() {

		Transform kParent = GameClient.Transform.Find("PlaneRenderGameObjectSet");
		transform.parent = kParent;

		Camera kCamera = transform.gameObject.AddComponent<Camera>();
		kCamera.clearFlags = CameraClearFlags.SolidColor;
		kCamera.backgroundColor = Color.clear;
		kCamera.cullingMask = 1 << 14;
		kCamera.orthographic = true;
		kCamera.farClipPlane = 20;

		m_kRenderTexture = new RenderTexture(256, 256, 24);

		kCamera.targetTexture = m_kRenderTexture;
	}

	// Update is called once per frame
	void Update() {
	}

	public void SnapShotTarget(Action<Texture2D, Vector2, Vector2> dPhoto)
	{
		Dictionary<GameObject, int> kLayerTable = new Dictionary<GameObject, int>();

		Bounds kBounds = GameObjectHelper.GetGameObjectVolume(m_kTarget.gameObject, null);

		GameObjectHelper.RecursiveGameObject(m_kTarget.gameObject,
		                                     delegate(GameObject kGameObject) {
			// Each GameObject's original layer is saved so GetPhoto can restore it.
			kLayerTable[kGameObject] = kGameObject.layer;
			kGameObject.layer = 14;
		});

		Vector3 kCenter = kBounds.center;

		kCenter.z = -10;

		transform.localPosition = kCenter;

		Vector2 kUVOffset = Vector2.zero;
		Vector2 kUVScale = Vector2.one;

		float fScreenWidth = Screen.width;
		float fScreenHeight = Screen.height;

		float fScreenRatio = fScreenWidth / fScreenHeight;
		float fObjectRatio = kBounds.extents.x / kBounds.extents.y;

		// If the object is wider than the screen ratio, the width is fitted; otherwise the height
		// is fitted. For example, a 16:9 screen with extents (1, 1) takes the else branch: size 1,
		// UV offset x (1.778-1)/1.778/2 ≈ 0.219, scale x 1/1.778/2 ≈ 0.281, scale y 0.5.
		if (fObjectRatio > fScreenRatio) {
			transform.camera.orthographicSize = kBounds.extents.x / fScreenRatio;

			kUVOffset.y = (1 / fScreenRatio - 1 / fObjectRatio) / (1 / fScreenRatio) / 2;

			kUVScale.x = 1 / kBounds.size.x;
			kUVScale.y = fScreenRatio / fObjectRatio / kBounds.size.y;
		} else {
			transform.camera.orthographicSize = kBounds.extents.y;

			kUVOffset.x = (fScreenRatio - fObjectRatio) / fScreenRatio / 2;

			kUVScale.x = fObjectRatio / fScreenRatio / kBounds.size.x;
			kUVScale.y = 1 / kBounds.size.y;
		}

		StartCoroutine(GetPhoto(dPhoto, kLayerTable, kUVOffset, kUVScale));
	}

	IEnumerator GetPhoto(Action<Texture2D, Vector2, Vector2> dPhoto, Dictionary<GameObject, int> kLayerTable, Vector2 kUVOffset, Vector2 kUVScale) {
		// Waits one frame so the camera renders the target on its new layer before the pixels are
		// read.
		yield return 1;

		if (dPhoto != null) {
			int nWidth = m_kRenderTexture.width;
			int nHeight = m_kRenderTexture.height;

			Texture2D kTexture2D = new Texture2D(nWidth, nHeight, TextureFormat.ARGB32, false);
			RenderTexture.active = m_kRenderTexture;
			kTexture2D.ReadPixels(new Rect(0, 0, nWidth, nHeight), 0, 0);
			kTexture2D.Apply();

			dPhoto(kTexture2D, kUVOffset, kUVScale);

			GameObjectHelper.RecursiveGameObject(m_kTarget.gameObject,
			                                     delegate(GameObject kGameObject) {
				kGameObject.layer = kLayerTable[kGameObject];
			});
		}
	}
}
