/*
 * Keeps the scene camera following a target sideways inside horizontal limits. SectorBound turns a
 * world rectangle into camera x limits, SetCameraPos snaps the camera to the player and clamps it,
 * and LateUpdate then moves the stored transform each frame with SmoothDamp. The target is held
 * near the screen middle with a dead zone, or on the 7% and 93% screen lines when the camera rests
 * on a limit. A look-at mode pauses following, and a shake object adds offsets while it is active.
 * SetCameraPos must run before LateUpdate or CameraLookAtPos, since only it assigns the transform
 * they move.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class CameraFollow2D : MonoBehaviour
    {
        public float dampTime = 0.2f;
        public float SectorLeft = 0.0f;
        public float SectorRight = 0.0f;

        /// <summary>
        /// World rectangle of the current sector. Only its horizontal centre is used, and only when
        /// the sector is narrower than the view.
        /// </summary>
        private Rect m_sectorBound;
        public Transform target;
        /// <summary>
        /// SmoothDamp state shared by every branch of LateUpdate, so motion stays continuous when
        /// the branch changes.
        /// </summary>
        private Vector3 velocity = Vector3.zero;
        private Transform m_Ttans;
        /// <summary>
        /// When this is true and the camera is right of the sector middle, LateUpdate recentres the
        /// target. SectorBound resets it to false.
        /// </summary>
        private bool m_nextSector = false;
        public bool m_bIsCameraLookAt = false;
        public float CameraHigh = -9.0f;
        /// <summary>
        /// Half-width, in world units, of the dead zone around screen centre; inside it the target
        /// moves without moving the camera.
        /// </summary>
        public float CameraMoveSpace = 0.75f;
        private bool m_bShakeCam = false;
        private ShakeCamera m_shakeCamera; //震屏

        void Start()
        {
            OnEnable();
        }

        /// <summary>
        /// Only the y of the current position is used, as the height the shake returns to. A new
        /// shake object is made on every enable.
        /// </summary>
        void OnEnable()
        {
            Vector3 pos = this.transform.position;
            pos.x = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kPlace.x;

            m_shakeCamera = new ShakeCamera();
            m_shakeCamera.SetCameraInitPosY(pos.y);
        }

        public void SetGo(bool go)
        {
            m_nextSector = go;
        }

        public void SectorBound(Rect sectorBound)
        {
            m_sectorBound = sectorBound;
            // Projects the rect's left edge, reading its y as world z, to get a viewport depth,
            // then finds the world x at 7% of the screen at that depth. SectorLeft is the current
            // camera x moved left by the gap to the edge plus 1.5, e.g. camera 10, 7% line at 6
            // and xMin 4 give 10 - (2 + 1.5) = 6.5.
            Vector3 pos = CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.07f, CameraMgr.instance.SceneCamera.WorldToViewportPoint(new Vector3(sectorBound.xMin, 0, sectorBound.yMax)).y, CameraMgr.instance.SceneCamera.WorldToViewportPoint(new Vector3(sectorBound.xMin, 0, sectorBound.yMax)).z));
            SectorLeft = this.transform.position.x - ((pos.x - sectorBound.xMin) + 1.5f);
            
            // The right edge works the same way at 93%, e.g. camera 10, 93% line at 14 and xMax 20
            // give 10 + (6 + 1.5) = 17.5. Both limits depend on where the camera is when this
            // runs.
            pos = CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.93f, CameraMgr.instance.SceneCamera.WorldToViewportPoint(new Vector3(sectorBound.xMax, 0, sectorBound.yMax)).y, CameraMgr.instance.SceneCamera.WorldToViewportPoint(new Vector3(sectorBound.xMax, 0, sectorBound.yMax)).z));
            SectorRight = this.transform.position.x + ((sectorBound.xMax - pos.x) + 1.5f);

            SetGo(false);
        }

        public void SetCameraPos()
        {
            Vector3 pos = this.transform.position;
            pos.x = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kPlace.x;
            this.transform.position = pos;

            bool l = false;
            bool r = false;
            // Each clamp stops 0.0008 inside the limit, so the camera counts as inside the sector
            // afterwards.
            if (this.transform.position.x < SectorLeft)
            {
                this.transform.position = new Vector3(SectorLeft + 0.0008f, this.transform.position.y, this.transform.position.z);
                l = true;
            }
            if (this.transform.position.x > SectorRight)
            {
                this.transform.position = new Vector3(SectorRight - 0.0008f, this.transform.position.y, this.transform.position.z);
                r = true;
            }

            // Both clamps firing means SectorLeft lies beyond SectorRight, e.g. left 6.5 and right
            // 5 send x 3 to 6.5008 and then to 4.9992. The camera is then centred on the rect
            // instead, e.g. left 0 and width 8 give 4.
            if ((l && r) || (this.transform.position.x < SectorLeft && this.transform.position.x > SectorRight))     //扇区过小时，左右边界互相穿越
            {
                //相机保持在扇区中心，人物改变屏幕位置
                pos.x = m_sectorBound.left + m_sectorBound.width / 2;
                this.transform.position = pos;
                m_Ttans = this.transform;
                return;
            }

            m_Ttans = this.transform;
        }

        public void CameraLookAtPos(Vector3 lookat)
        {
            m_bIsCameraLookAt = true;

            // Moves the camera at once by the offset between the point and the screen's vertical
            // middle line at the point's depth, so the point lands mid-screen. LateUpdate stays
            // paused until RestoreCamera is called.
            Vector3 center = CameraMgr.instance.SceneCamera.WorldToViewportPoint(lookat);
            Vector3 dire = lookat - CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.5f, center.y, center.z));
            Vector3 pos = m_Ttans.position + dire;
            m_Ttans.position = pos;
        }

        public void RestoreCamera( )
        {
            // Following resumes from wherever the look-at left the camera and smooths back from
            // there.
            m_bIsCameraLookAt = false;
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if( m_bIsCameraLookAt )
            {
                return;
            }

            if( m_bShakeCam)
            {
                if( m_shakeCamera != null)
                {
                    // The shake moves the transform first, and the follow logic below works from
                    // the shaken position. Shaking stops once Update returns false.
                    m_bShakeCam = m_shakeCamera.Update(ref m_Ttans);
                }
            }

            Vector3 new_center = CameraMgr.instance.SceneCamera.WorldToViewportPoint(target.position);

            // This case means the camera is on or past the left limit with the target beyond the
            // 7% line, and also on or past the right limit with the target beyond 93%. Both limits
            // hold at once, so the camera does not move this frame.
            if (((m_Ttans.position.x - SectorLeft < 0.01f) && (new_center.x < 0.07f))
                || ((m_Ttans.position.x - SectorLeft < -0.01f) && (new_center.x > 0.07f)))
            {
                if (((m_Ttans.position.x - SectorRight > -0.01f) && (new_center.x > 0.93f))
                    || ((m_Ttans.position.x - SectorRight > 0.01f) && (new_center.x < 0.93f)))
                {
                    return;
                }
            }
            //我：保持在中心点左侧，但是目标点在中心点和左边扇区边界中间地带
            if (m_nextSector && (m_Ttans.position.x - ((SectorLeft + SectorRight) / 2)) > 0.01f)       //传送的时候相机右移
            {
                Vector3 posDiffCenter = target.position - CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.5f, new_center.y, new_center.z));
                Vector3 pos = m_Ttans.position + posDiffCenter;
                m_Ttans.position = Vector3.SmoothDamp(m_Ttans.position, pos, ref velocity, dampTime);
                return;
            }
            else if (((m_Ttans.position.x - SectorLeft < 0.01f) && (new_center.x < 0.07f))
                || ((m_Ttans.position.x - SectorLeft < -0.01f) && (new_center.x > 0.07f)))
            {
                // On the left limit this puts the target on the 7% line. If the camera has drifted
                // past the limit with the target inside it, the positive offset pulls the camera
                // back to the right.
                Vector3 posDiffCenter = target.position - CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.07f, new_center.y, new_center.z));
                Vector3 pos = m_Ttans.position + posDiffCenter;
                m_Ttans.position = Vector3.SmoothDamp(m_Ttans.position, pos, ref velocity, dampTime);
            }
            //我：保持在中心点右侧，但是目标点在中心点和右边扇区边界中间地带
            else if (((m_Ttans.position.x - SectorRight > -0.01f) && (new_center.x > 0.93f))
                || ((m_Ttans.position.x - SectorRight > 0.01f) && (new_center.x < 0.93f)))
            {
                Vector3 posDiffCenter = target.position - CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.93f, new_center.y, new_center.z));
                Vector3 pos = m_Ttans.position + posDiffCenter;
                m_Ttans.position = Vector3.SmoothDamp(m_Ttans.position, pos, ref velocity, dampTime);
            }
            else
            {
                // Dead zone, e.g. a target 1.0 right of centre with CameraMoveSpace 0.75 aims the
                // camera 0.25 further right, but no further than SectorRight.
                if (new_center.x >= 0.5 && m_Ttans.position.x - SectorRight < -0.001f)       //判断是否在中心线右侧，且右边是否有扇区
                {
                    Vector3 posDiffCenter = target.position - CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.5f, new_center.y, new_center.z));

                    if (posDiffCenter.x > CameraMoveSpace)      //人物有进入右侧区域趋势
                    {
                        posDiffCenter.x -= CameraMoveSpace;
                        Vector3 pos = m_Ttans.position + posDiffCenter;
                        if (pos.x > SectorRight)      //移动距离大于扇区右边界
                        {
                            pos.x = SectorRight;
                        }
                        m_Ttans.position = Vector3.SmoothDamp(m_Ttans.position, pos, ref velocity, dampTime);
                    }
                }
                else if (new_center.x <= 0.5)     //判断是否在中心线左侧
                {
                    if (m_Ttans.position.x - SectorLeft > 0.001f)         //判断左边是否有扇区
                    {
                        Vector3 posDiffCenter = target.position - CameraMgr.instance.SceneCamera.ViewportToWorldPoint(new Vector3(0.5f, new_center.y, new_center.z));

                        if (posDiffCenter.x < -CameraMoveSpace)    //人物有进入左侧区域趋势
                        {
                            posDiffCenter.x += CameraMoveSpace;
                            Vector3 pos = m_Ttans.position + posDiffCenter;
                            if (pos.x < SectorLeft)      //移动距离小于扇区左边界
                            {
                                pos.x = SectorLeft;
                            }
                            m_Ttans.position = Vector3.SmoothDamp(m_Ttans.position, pos, ref velocity, dampTime);
                        }
                    }
                }
            }

            // Camera z follows 12 units behind the target but never below CameraHigh, e.g. target
            // z 0 gives -12, which is raised to -9.
            m_Ttans.position = new Vector3(m_Ttans.position.x, m_Ttans.position.y, target.position.z - 12.0f);
            if (m_Ttans.position.z < CameraHigh)
            {
                m_Ttans.position = new Vector3(m_Ttans.position.x, m_Ttans.position.y, CameraHigh);
            }
        }

        public void StartShakeCamera(float fRadius,
                          float fDir, float fInitSpeed, uint uTimes, float fRadiusDamping, float fBoundAngle = 0f)
        {
            // A shake already in progress is only extended. SetShakeTime adds one to the count and
            // caps it at 3, and the new radius and direction are ignored.
            if ( m_bShakeCam)
            {
                m_shakeCamera.SetShakeTime(uTimes);
                return;
            }
            m_bShakeCam = true;
            // The phone vibration fires only when a new shake starts.
            if (m_shakeCamera != null)
            {
                m_shakeCamera.SetShakeCamera(fRadius, fDir, fInitSpeed, uTimes, fRadiusDamping, fBoundAngle);

                VibrateManager.Vibrate();
            }
        }
    }
}
