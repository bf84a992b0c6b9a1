/*
 * Shows a text bubble above one entity and keeps it pinned there each frame until a configured
 * lifetime runs out. Start hides the bubble and reads the lifetime from the monster bubble table.
 * Popup shows the stored text and stamps the time. LateUpdate hides the bubble when time is up or
 * when the world, entity, entity object or camera target is missing or the entity is dead.
 * Otherwise it projects the point above the entity's head into UI space.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIMonsterBubble : UILogicBase
    {
        public static string assetUrl = "UI/UIMonsterBubble.zwres";
        /// <summary>
        /// Seconds a bubble stays up, taken from MonsterBubbleTable in Start.
        /// </summary>
        private float m_fBubbleLifeTime;

        // Component objects.
        private UISprite  m_kUISprite;
        private UILabel   m_kUILable;

        // Relative informations.
        private UInt32  m_uID;
        private String  m_sText = String.Empty;
        /// <summary>
        /// Time.time when Popup last showed the bubble. LateUpdate measures the lifetime from it.
        /// </summary>
        private float   m_fTime;

        public void SetVisible(bool bVisible)
        {
            Transform kCamera = GetNodeInUniqueLeafNodeName("Camera");
            // Visibility is the active state of the Camera child node, and BeVisible reads that
            // same flag.
            kCamera.active = bVisible;
        }

        private bool BeVisible()
        {
            Transform kCamera = GetNodeInUniqueLeafNodeName("Camera");
            return kCamera.active;
        }

        private void Start()
        {
            SetVisible(false);

            MonsterBubbleTable kMBTable = Singleton<DataTableMgr>.Instance.GetDataTable<MonsterBubbleTable>(DataTableName.MONSTER_BUBBLE_TABLE);
            m_fBubbleLifeTime = kMBTable.m_fLifeDuration;

            Transform kChild = GetNodeInUniqueLeafNodeName("Sprite_bubble");
            m_kUISprite = kChild.GetComponent<UISprite>();
            // The centre pivot makes the negative x scale set in LateUpdate mirror the sprite
            // around its middle.
            m_kUISprite.gameObject.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;

            kChild = GetNodeInUniqueLeafNodeName("Label");
            m_kUILable = kChild.GetComponent<UILabel>();
        }

        private void SetID(UInt32 uID)
        {
            m_uID = uID;
        }

        private void SetText(String sText)
        {
            m_sText = sText;
        }

        private void Popup()
        {
            SetVisible(true);
            m_fTime = Time.time;
            SetLable(m_sText);
        }

        private void SetLable(String sText)
        {
            m_kUILable.text = sText;
        }

        private void LateUpdate()
        {
            if (BeVisible())
            {
                // The lifetime is checked first. With a lifetime of 3 and a popup at time 10, the
                // bubble hides on the first frame after time 13.
                if (Time.time - m_fTime > m_fBubbleLifeTime)
                {
                    SetVisible(false);
                    return;
                }
                // The loop runs at most once, because every path leaves with break or return. It
                // only serves as a block to exit early, and each failed lookup hides the bubble.
                while (true)
                {
                    if (null == GameClient.Instance.p_kWorld)
                    {
                        SetVisible(false);
                        break;
                    }
                    if (null == GameClient.Instance.p_kWorld.p_kEntityManager)
                    {
                        SetVisible(false);
                        break;
                    }

                    Entity kEntity = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(m_uID);
                    // 删除没有找到和死亡后的怪物头顶的对话框显示
                    if (null == kEntity)
                    {
                        SetVisible(false);
                        break;
                    }

                    EntityObject kEntityObject = kEntity.p_kEntityObject;
                    if (null == kEntityObject)
                    {
                        SetVisible(false);
                        return;
                    }

                    if (false == kEntity.p_bAlive)
                    {
                        SetVisible(false);
                        return;
                    }

                    if (null == kEntityObject.p_kCameraTarget)
                    {
                        SetVisible(false);
                        return;
                    }

                    // Height above the camera target is the collider height, unless the template
                    // gives a positive bubble height, which then takes its place.
                    float fHeadBoardHeight = kEntity.p_kEntityTemplate.m_kColliderSize.y;
                    if (kEntity.p_kEntityTemplate.m_fBubbleHeight > 0.0f)
                    {
                        fHeadBoardHeight = kEntity.p_kEntityTemplate.m_fBubbleHeight;
                    }
                    float fOffSet = 0.0f;

                    // Facing left uses the negated horizontal offset and the normal sprite scale.
                    // Any other direction uses the positive offset and mirrors the sprite.
                    if (kEntity.p_kEntityObject.p_eDirection == Direction.LEFT)
                    {
                        fOffSet = -kEntity.p_kEntityTemplate.m_fHeadBoardOffsetX;
                        m_kUISprite.transform.localScale = Vector3.one;
                    }
                    else
                    {
                       fOffSet = kEntity.p_kEntityTemplate.m_fHeadBoardOffsetX;
                        m_kUISprite.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    }

                    Vector3 kPlace = kEntityObject.p_kCameraTarget.position 
                        + Vector3.up * fHeadBoardHeight
                        + Vector3.right * fOffSet;
                    RefreshPlace(kPlace);
                    break;
                }
            }
        }

        private void RefreshPlace(Vector3 kPlace)
        {
            // Projects the world point to the screen with the scene camera, then back to world
            // space with the UI camera at depth 0.
            Vector2 PointCameraSpace = CameraMgr.instance.SceneCamera.WorldToScreenPoint(kPlace);
            Vector3 PointUISpace = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(PointCameraSpace.x, PointCameraSpace.y, 0));
            // Shifts the root by the sprite's offset from it, so the sprite rather than the root
            // lands on the projected point.
            base.gameObject.transform.position = PointUISpace - (m_kUISprite.transform.position - base.gameObject.transform.position);
        }
    }
}
