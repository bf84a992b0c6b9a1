/*
 * Each segment starts from wherever the camera stands when BeginTrack runs. Update then lerps
 * position and Euler angles toward that segment's end over its FlyTime before advancing.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 镜头轨迹：挂在镜头上，依次飞到轨迹的每个点（位置和欧拉角在飞行时间内插值），
    /// 一次模式播完后回调 OnPlayerFinished，否则从头重复
    /// </summary>
    public class CameraTrack : MonoBehaviour
    {
        public Action OnPlayerFinished;

        private CameraTrackData m_kTrackData;
        private int m_nIndex;
        private float m_fFlyTime;
        private Vector3 m_kStartPos;
        private Vector3 m_kStartRotation;

        public void SetCameraTrackData(CameraTrackData kTrackData)
        {
            m_kTrackData = kTrackData;
            BeginTrack(0);
        }

        public void ClearData()
        {
            m_kTrackData = null;
            m_nIndex = 0;
            m_fFlyTime = 0f;
        }

        private void BeginTrack(int nIndex)
        {
            m_nIndex = nIndex;
            m_fFlyTime = 0f;
            m_kStartPos = transform.position;
            m_kStartRotation = transform.eulerAngles;
        }

        private void Update()
        {
            // Null data, an empty list, or the past-the-end index set when a one-shot track
            // finishes all leave the camera untouched.
            if (m_kTrackData == null || m_nIndex >= m_kTrackData.TrackDataList.Count)
            {
                return;
            }

            TrackData kTrack = m_kTrackData.TrackDataList[m_nIndex];
            m_fFlyTime += Time.deltaTime;
            // With FlyTime 2, t is 0.25 after 0.5 seconds. A zero or negative FlyTime jumps
            // straight to the end point.
            float t = kTrack.FlyTime > 0f ? Mathf.Clamp01(m_fFlyTime / kTrack.FlyTime) : 1f;
            transform.position = Vector3.Lerp(m_kStartPos, kTrack.EndPos, t);
            // Angles are lerped as plain numbers per axis, so going from 350 to 10 passes through
            // 180.
            transform.eulerAngles = Vector3.Lerp(m_kStartRotation, kTrack.EndRotation, t);
            if (t < 1f)
            {
                return;
            }

            if (m_nIndex + 1 < m_kTrackData.TrackDataList.Count)
            {
                // Leftover frame time is not carried over; the next segment starts from zero.
                BeginTrack(m_nIndex + 1);
            }
            else if (m_kTrackData.TrackStyle != CameraTrackMode.Once)
            {
                // Looping flies from the last point back to the first over the first segment's
                // FlyTime.
                BeginTrack(0);
            }
            else
            {
                m_nIndex = m_kTrackData.TrackDataList.Count;
                if (OnPlayerFinished != null)
                {
                    OnPlayerFinished();
                }
            }
        }
    }
}
