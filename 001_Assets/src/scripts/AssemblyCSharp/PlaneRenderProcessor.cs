/*
 * Shows a model on this object's plane through its own camera. Initialize copies the template
 * under PlaneRenderGameObjectSet and puts the whole copy on layer 14. It then aims an orthographic
 * camera, which sees only that layer, at the copy and renders into a 256×256 texture with a clear
 * background. The plane draws that texture with an additive shader, mirrored horizontally unless
 * the direction is LEFT. OnDestroy destroys the copy and the camera.
 */
using UnityEngine;
using System;

namespace AssemblyCSharp
{
    public class PlaneRenderProcessor : MonoBehaviour
    {
        private GameObject m_kGameObject;
        private GameObject m_kCameraGameObject;

        /// <summary>
        /// 初始化液晶面板数据
        /// </summary>
        /// <param name="kTemplateGameObject">液晶面板模型数据</param>
        /// <param name="kScale">模型缩放系数</param>
        /// <param name="eDirection">朝向</param>
        public void Initialize(GameObject kTemplateGameObject, Vector3 kScale, Direction eDirection)
        {
            Transform kParent = GameClient.Transform.Find("PlaneRenderGameObjectSet");

            //实例化并初始化GameObject对象
            this.m_kGameObject = Instantiate(kTemplateGameObject) as GameObject;
            this.m_kGameObject.transform.parent = kParent;
            this.m_kGameObject.transform.localScale = kScale;
            this.m_kGameObject.transform.localPosition = Vector3.zero;

            //获得刚才创建的物体的bounds
            Bounds kBounds = GameObjectHelper.GetGameObjectVolume(this.m_kGameObject, null);

            //为处于GameObject对象下的所有GameObject对象设置Layer属性
            GameObjectHelper.RecursiveGameObject(this.m_kGameObject, delegate(GameObject kGameObject)
            {
                // Each node needs this layer, because the culling mask below is built from the
                // root's layer only.
                kGameObject.layer = 14;
            });

            //创建液晶面板显示专用相机
            this.m_kCameraGameObject = new GameObject("PlaneRenderCamera");
            this.m_kCameraGameObject.transform.parent = kParent;
            Vector3 kCameraPosition = kBounds.center;
            // x and y come from the bounds centre, while z is moved back to −10. With far plane
            // 20, the view reaches about local z 10.
            kCameraPosition.z = -10.0f;
            this.m_kCameraGameObject.transform.localPosition = kCameraPosition;
            Camera kCamera = this.m_kCameraGameObject.AddComponent<Camera>();
            kCamera.clearFlags = CameraClearFlags.SolidColor;
            kCamera.backgroundColor = Color.clear;
            kCamera.cullingMask = 1 << this.m_kGameObject.layer;
            kCamera.orthographic = true;
            float fSize = Math.Max(kBounds.extents.x, kBounds.extents.y);
            // For example, extents (3, 2) give fSize 3 and an orthographicSize of 1.5.
            kCamera.orthographicSize = fSize / 2.0f;
            kCamera.farClipPlane = 20.0f;

            //创建用来保存摄像机图像的纹理
            RenderTexture kRenderTexture = new RenderTexture(256, 256, 24);
            kCamera.targetTexture = kRenderTexture;

            // Evaluated left to right in float, so no integer division occurs. For example, fSize
            // 3 on a 1920×1080 screen gives x ≈ 0.533 and z = 0.3.
            base.transform.localScale = new Vector3(fSize / 10.0f * Screen.width / Screen.height, 1.0f, fSize / 10.0f);

            //计算偏移坐标
            Vector3 kOffsetVector = kBounds.center - this.m_kGameObject.transform.position;

            //设置平面材质属性
            Shader kShader = Shader.Find("Unlit/Additive Colored");
            base.renderer.material.shader = kShader;
            base.renderer.material.mainTexture = kRenderTexture;

            // LEFT mirrors the position offset. Any other direction mirrors the texture instead.
            if (eDirection == Direction.LEFT)
            {
                kOffsetVector.x = -kOffsetVector.x;
            }
            else
            {
                // Scale −1 with offset 1 maps u to 1 − u, which flips the image horizontally.
                base.renderer.material.mainTextureScale = new Vector2(-1.0f, 1.0f);
                base.renderer.material.mainTextureOffset = new Vector2(1.0f, 0.0f);
            }

            //设置平面
            base.transform.position = kOffsetVector;
        }

        void OnDestroy()
        {
            Destroy(this.m_kGameObject);
            Destroy(this.m_kCameraGameObject);
        }
    }
}
