/*
 * Turns a left-button press into a picked object. Update raycasts through the UI camera on layer 8
 * first, and only when that misses does it cast through the scene camera against every other
 * layer. Either result, null included, goes to EventCenter.OnPressScreen, while onObjectPressed
 * fires only for scene hits. A later button-up raises onObjectReleased only if a press was
 * recorded. Game-state changes switch input off during world or scene generation, scene change
 * requests and offline, and Disable releases a held press so listeners see it end.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 输入管理：按下屏幕时找出按到的物体（先UI层，再场景），通知按下与抬起；
    /// 战斗按钮（技能按钮）的开关。
    /// </summary>
    public class InputMgr : MonoBehaviour
    {
        /// <summary>
        /// Layer 8 alone; the scene pick uses the complement, so a UI collider cannot be picked by
        /// both casts.
        /// </summary>
        private const int UI_LAYER_MASK = 1 << 8;
        /// <summary>
        /// Colliders more than 100 units along the ray are ignored.
        /// </summary>
        private const float RAY_DISTANCE = 100f;

        private static InputMgr m_kInstance;

        private bool m_bEnable = true;
        /// <summary>
        /// Set only by a press seen while enabled, so a stray button-up raises no release.
        /// </summary>
        private bool m_bPressed = false;

        public event Action<GameObject> onObjectPressed;    // 按下场景中的物体
        public event Action onObjectReleased;               // 抬起

        public static InputMgr Instance
        {
            get
            {
                // Created on first access and parented under GameClient when one exists;
                // AddComponent runs Awake, which stores the same instance.
                if (m_kInstance == null)
                {
                    GameObject kGameObject = new GameObject("InputMgr");
                    if (GameClient.Instance != null)
                    {
                        kGameObject.transform.parent = GameClient.Transform;
                    }
                    m_kInstance = kGameObject.AddComponent<InputMgr>();
                }
                return m_kInstance;
            }
        }

        void Awake()
        {
            // Lets an InputMgr placed in a scene become the instance without the lazy getter.
            m_kInstance = this;
        }

        void Update()
        {
            if (!m_bEnable)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                m_bPressed = true;
                GameObject kUIObject = PickObject(CameraMgr.instance.uiCamera, UI_LAYER_MASK);
                if (kUIObject != null)
                {
                    EventCenter.Instance.OnPressScreen(kUIObject);
                    // A UI hit ends here, so onObjectPressed never sees UI objects.
                    return;
                }

                GameObject kSceneObject = PickObject(CameraMgr.instance.SceneCamera, ~UI_LAYER_MASK);
                // Called even with null so listeners learn that the press hit nothing.
                EventCenter.Instance.OnPressScreen(kSceneObject);
                if (kSceneObject != null && onObjectPressed != null)
                {
                    onObjectPressed(kSceneObject);
                }
            }
            else if (Input.GetMouseButtonUp(0) && m_bPressed)
            {
                Release();
            }
        }

        private GameObject PickObject(Camera kCamera, int nLayerMask)
        {
            // A missing camera counts as no hit rather than throwing.
            if (kCamera == null)
            {
                return null;
            }
            Ray kRay = kCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit kHit;
            if (Physics.Raycast(kRay, out kHit, RAY_DISTANCE, nLayerMask))
            {
                return kHit.collider.gameObject;
            }
            return null;
        }

        private void Release()
        {
            m_bPressed = false;
            if (onObjectReleased != null)
            {
                onObjectReleased();
            }
        }

        public void Enable()
        {
            m_bEnable = true;
        }

        public void Disable()
        {
            m_bEnable = false;
            // Ends a held press so listeners are not left waiting for a release that Update will
            // no longer report.
            if (m_bPressed)
            {
                Release();
            }
        }

        public void EnableCombatButtons()
        {
            UIMgr.instance.SendMessage<UISkillButton>("OpenButton");
        }

        public void DisableCombatButtons()
        {
            UIMgr.instance.SendMessage<UISkillButton>("CloseButton");
        }

        /// <summary>
        /// 场景生成时不接受输入，场景准备好后恢复
        /// </summary>
        public void OnGameWorldStateChange(GameStateType eBeforeStateType, GameStateType eAfterStateType)
        {
            // States not listed leave the enable flag as it was.
            switch (eAfterStateType)
            {
                case GameStateType.GENERATING_GAME_WORLD:
                case GameStateType.GENERATING_SCENE:
                case GameStateType.REQUESTING_ALTER_SCENE:
                case GameStateType.GS_OFFLINE:
                    Disable();
                    break;
                case GameStateType.GS_SCENE_READY:
                    Enable();
                    break;
                default:
                    break;
            }
        }
    }
}
