/*
 * Produces a back-and-forth camera offset. Each Update flips the swing direction with random
 * jitter, picks a destination at the current radius, steps the stored offset toward it and adds
 * that offset to the given transform. Reaching a destination marks a bounce, and the next Update
 * spends one of the remaining swings. With none left, the radius goes to zero and y is pinned to
 * the saved height. SetShakeCamera must be called before Update, and Update returns false once the
 * shake is over.
 */
using UnityEngine;
using System;


namespace AssemblyCSharp
{
    public class ShakeCamera
    {
        private float m_fRadius;                        //何位置随机出现的范围半径
        private float m_fDir;                           //摄像机震动方向，弧度表示
        private float m_fSpeed;                         //摄像机震动速度，米/s
        private uint m_uTimes;                          //震动次数
        private float m_fRadiusDamping;                //半径的阻泥系数(每次扫除→0)
        private float m_fBoundAngle;                 //方向限绛圆
        private Vector3 m_kPos;                        //相机目标_当前位置
        private bool m_bBound;
        private float m_savedY;
        /// <summary>
        /// Upper bound that SetShakeTime applies to the swing count.
        /// </summary>
        private uint MAX_SHACKETIME = 3;

        public ShakeCamera()
        {

        }

        public void SetShakeCamera( float fRadius,
                            float fDir, float fInitSpeed, uint uTimes, float fRadiusDamping, float fBoundAngle)
        {
            m_fRadius = fRadius;
            m_fDir = fDir;
            m_fSpeed = fInitSpeed;
            m_uTimes = uTimes;
            m_fRadiusDamping = fRadiusDamping;
            m_fBoundAngle = fBoundAngle;
            m_kPos = Vector3.zero;
            m_bBound = false;
        }

        public void SetShakeTime( uint uTimes )
        {
            // Counts one more than asked, capped at the maximum, e.g. 1 becomes 2 and 5 becomes 3.
            uTimes++;
            if (uTimes > MAX_SHACKETIME)
            {
                uTimes = MAX_SHACKETIME;
            }
            m_uTimes = uTimes;
        }

        public void SetCameraInitPosY(float posY)
        {
            m_savedY = posY;
        }

        public bool Update(ref Transform trans)
        {
            if (m_bBound)    //方向开始逆转
            {
                m_bBound = false;
                if (m_uTimes > 0)
                {
                    --m_uTimes;
                }
                else
                {
                    return false;
                }

                // The last swing aims at zero radius, so the offset heads back toward the start.
                if( m_uTimes == 0)
                {
                    m_fRadius = 0;
                }
                else
                {
                    if (m_fRadius < 0)
                    {
                        m_fRadius = 0;
                    }
                }
                m_fDir = m_fDir + 180f + m_fBoundAngle * 0.5f * UnityEngine.Random.Range(-1f, 1f);
            }

            m_fDir = m_fDir + 180f + m_fBoundAngle * 0.3f * UnityEngine.Random.Range(-1f, 1f);

            Vector3 kDir = new Vector3((float)Math.Cos(m_fDir), (float)Math.Sin(m_fDir), 0);
            Vector3 kDst = kDir * m_fRadius;

            // Any component beyond 0.4 is replaced by a random value within ±0.3, which bounds how
            // far one swing can reach.
            if( Mathf.Abs(kDst.x) > 0.4f)
            {
                kDst.x = UnityEngine.Random.Range(-0.3f, 0.3f);
            }
            if( Mathf.Abs(kDst.y) > 0.4f )
            {
                kDst.y = UnityEngine.Random.Range(-0.3f, 0.3f);
            }

            Vector3 kDir2 = kDst - m_kPos;
            float fDistance = kDir2.magnitude;
            float fMoveDis = m_fSpeed * Time.deltaTime;
            if (fMoveDis >= fDistance)      //足够移动距离
            {
                m_kPos = kDst;
                m_bBound = true;
            }
            else
            {
                // Steps by fMoveDis times the remaining gap vector, e.g. a gap of 0.2 with
                // fMoveDis 0.1 moves 0.02, so the approach slows as the gap shrinks.
                m_kPos += kDir2 * fMoveDis;
            }

            //相机移动
            trans.position += m_kPos;
            if( m_uTimes == 0 )
            {
                trans.position = new Vector3(trans.position.x, m_savedY, trans.position.z);
            }

            // Ends the shake on the bounce that finishes the last swing.
            if (m_bBound && (m_uTimes == 0 || m_fRadius <= 0))
            {
                return false;
            }
            return true;
        }

        public bool bBound
        {
            get
            {
                return m_bBound;
            }
        }
    }
}
