/*
 * Owns the game's town, dungeon and UI cameras, which it finds as named children at Start, and
 * tracks which of the town and dungeon cameras is the current scene camera. ActivateSceneCamera
 * switches between them and points the chosen one's follow component at the local player; the zoom
 * and activate/deactivate methods then act on whichever camera was chosen last. ChangeZoom only
 * records a zoom request, and Update moves the scene camera's field of view toward the target a
 * frame at a time until the duration has passed.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class CameraMgr : MonoBehaviour
    {
        public Camera uiCamera;
        private Camera m_sceneCamera = new Camera();
        private Camera m_townCamera;
        private Camera m_dungeonCamera;
        /// <summary>
        /// True from ChangeZoom until the timer passes the duration; while it is true, further
        /// ChangeZoom calls are ignored rather than queued.
        /// </summary>
        private bool m_onZoomCamera = false;
        private float m_zoomTimer = 0f;
        private float m_zoomDuration = 0f;
        private float m_zoomValue = 0f;
        /// <summary>
        /// Field of view at the start of the current zoom; it is put back to the 35 default when a
        /// zoom finishes.
        /// </summary>
        private float m_zoomInitial = CAMERA_FIEIDOFVIEW;

        public CameraFollow2D camCtrl = null;
        public static float CAMERA_FIEIDOFVIEW = 35f;

        private static CameraMgr _singleton;

        void Awake()
        {
            // The last instance to wake becomes the one returned by instance; before any Awake
            // that property is null.
            _singleton = this;
        }

        void Start()
        {

            // The children must be named exactly UICamera, TownCamera and DungeonCamera;
            // ActivateSceneCamera uses the last two without null checks, so it must not run before
            // Start.
            uiCamera = transform.Find("UICamera").camera;
            m_townCamera = transform.Find("TownCamera").camera;
            m_dungeonCamera = transform.Find("DungeonCamera").camera;
        }
        public void SetDepthOfField(bool isValue)
        {

            if (null != m_townCamera)
            {
            }

            if (null != m_dungeonCamera)
            {
            }
        }
        void Update()
        {
            if (m_onZoomCamera)
            {
                CheckZoomCameraTimeout(Time.deltaTime);
            }
        }

        /// <summary>
        /// factor is stored as the target field of view in degrees, not as a multiplier, and the
        /// scene camera's current field of view becomes the start value.
        /// </summary>
        public void ChangeZoom(float factor, float duration)
        {
            if (m_sceneCamera == null)
            {
                return;
            }

            if (m_onZoomCamera)
            {
                return;
            }

            m_onZoomCamera = true;
            m_zoomDuration = duration;
            m_zoomInitial = m_sceneCamera.fieldOfView;
            m_zoomValue = factor;
        }


        /// <summary>
        /// 检测计时器是否超时
        /// </summary>
        /// <param name="fElaps">时间间隔</param>
        private void CheckZoomCameraTimeout(float fElaps)
        {
            m_zoomTimer += fElaps;

            // On the frame the timer passes the duration the field of view is not written, so it
            // stays at the last interpolated value; a zero duration ends on the first frame with a
            // positive deltaTime without changing it.
            if (m_zoomTimer > m_zoomDuration)
            {
                m_onZoomCamera = false;
                m_zoomTimer = 0f;
                m_zoomDuration = 0f;
                m_zoomValue = 0f;
                m_zoomInitial = CAMERA_FIEIDOFVIEW;
            }
            else
            {
                // Linear interpolation from start to target: with start 35, target 20 and duration
                // 0.5, at 0.25 seconds the value is 35 + 0.5 * (20 - 35) = 27.5.
                float zoomValue = m_zoomInitial + m_zoomTimer / m_zoomDuration * (m_zoomValue - m_zoomInitial);
                m_sceneCamera.fieldOfView = zoomValue;
            }
        }

        public void SetDepthOfField4UI(bool isValue)
        {
        }

        /// <summary>
        /// 场景摄像机控制
        /// </summary>
        public void DeactivateSceneCamera()
        {
            if (m_sceneCamera != null)
            {
                m_sceneCamera.gameObject.SetActive(false);
            }
        }

        public void ActivateSceneCamera()
        {
            if (m_sceneCamera != null)
            {
                m_sceneCamera.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 把光源给摧毁了 
        /// </summary>
        /// <param name="camera"></param>
        private void DestroyCameraLight(Camera camera)
        {
            Transform cl = camera.gameObject.transform.Find("CameraLight");
            if (cl)
            {
                Destroy(cl.gameObject);
            }
        }

        public void ActivateSceneCamera(Camera camera, WorldType eWorldType)
        {
            // Both cameras are hidden first so only the chosen one stays active; any world type
            // other than TownWorld selects the dungeon camera.
            m_townCamera.gameObject.SetActive(false);
            m_dungeonCamera.gameObject.SetActive(false);
            if (eWorldType == WorldType.TownWorld)
            {
                camCtrl = m_townCamera.gameObject.GetComponent<CameraFollow2D>();
                // The camera follows the local player's camera target, which must already exist
                // when this runs.
                camCtrl.target = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kCameraTarget;
                m_townCamera.gameObject.SetActive(true);
                m_sceneCamera = m_townCamera;
            }
            else
            {
                camCtrl = m_dungeonCamera.gameObject.GetComponent<CameraFollow2D>();
                camCtrl.target = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kCameraTarget;
                m_dungeonCamera.gameObject.SetActive(true);
                m_sceneCamera = m_dungeonCamera;
            }

        }

        private void SetUICamera()
        {
            float xfactorWidth = (float)GameConfig.SCREEN_STANDARD_WIDTH / Screen.width;
            float xfactorHeight = (float)GameConfig.SCREEN_STANDARD_HEIGHT / Screen.height;

            uiCamera.camera.orthographicSize = xfactorWidth < xfactorHeight ? xfactorWidth : xfactorHeight;

            DebugConsole.Log(Screen.height + "UI缩放：" + uiCamera.camera.orthographicSize);
        }

        public Camera SceneCamera
        {
            get
            {
                return m_sceneCamera;
            }

            set
            {
                m_sceneCamera = value;
            }
        }

        public static CameraMgr instance
        {
            get
            {
                return _singleton;
            }
        }

    }
}
