/*
 * Copies the camera's rotation each LateUpdate, after Update moves; a null camera skips.
 */
using UnityEngine;

/// <summary>
/// 广告牌: 始终朝向指定的摄像机
/// </summary>
public class Billboard : MonoBehaviour
{
	public Camera cameraToLookAt;

	void LateUpdate()
	{
		if (cameraToLookAt == null)
		{
			return;
		}
		transform.rotation = cameraToLookAt.transform.rotation;
	}
}
