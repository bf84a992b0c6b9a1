/*
 * Animates a floating damage label in three phases driven by Update. First a 0.15 s pop grows it
 * from half size to a peak scale, then it holds at its original scale for 0.4 s, then for 0.4 s it
 * rises while its alpha fades to zero. Play saves the original scale only once, so a reused object
 * always scales from the same base. When the last phase ends the object is either hidden for reuse
 * or destroyed. A full run takes 0.95 s.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 伤害数字/文字的表现: 由小变大弹出, 上飘并淡出后隐藏(文字复制体则销毁)
	/// </summary>
	public class DamageNumScript : MonoBehaviour
	{
		private const float POP_TIME = 0.15f;		// 弹出时间
		private const float STAY_TIME = 0.4f;		// 停留时间
		private const float FADE_TIME = 0.4f;		// 上飘淡出时间
		private const float RISE_SPEED = 0.3f;		// 上飘速度

		private bool m_bPlaying = false;
		private bool m_bDestroyAtEnd = false;
		private float m_fTime = 0f;
		private float m_fMaxScale = 1.2f;
		private Vector3 m_kOriginalScale = Vector3.one;
		private bool m_bOriginalScaleSaved = false;

		/// <summary>
		/// 数字由小变大弹出, 结束后隐藏以便复用
		/// </summary>
		public void PlaySmallToBig(DamageInfoType eDamageInfoType)
		{
			Play(eDamageInfoType, false);
		}

		/// <summary>
		/// 文字弹出后消失, 结束后销毁
		/// </summary>
		public void PlayWenZiDisappear(DamageInfoType eDamageInfoType)
		{
			Play(eDamageInfoType, true);
		}

		private void Play(DamageInfoType eDamageInfoType, bool bDestroyAtEnd)
		{
			if (!m_bOriginalScaleSaved)
			{
				m_kOriginalScale = transform.localScale;
				m_bOriginalScaleSaved = true;
			}
			// 暴击更大
			m_fMaxScale = (eDamageInfoType == DamageInfoType.Damage_BaoJi || eDamageInfoType == DamageInfoType.Damage_WenZiBaoJi) ? 1.6f : 1.2f;
			m_bDestroyAtEnd = bDestroyAtEnd;
			m_fTime = 0f;
			m_bPlaying = true;
			// Starting at 0.5 × the original scale matches the Lerp start in Update, so the pop
			// has no jump. Position is not reset here; only scale and alpha are.
			transform.localScale = m_kOriginalScale * 0.5f;
			SetAlpha(1f);
			gameObject.SetActive(true);
		}

		void Update()
		{
			if (!m_bPlaying)
			{
				return;
			}
			m_fTime += Time.deltaTime;

			if (m_fTime < POP_TIME)
			{
				float fRate = m_fTime / POP_TIME;
				transform.localScale = m_kOriginalScale * Mathf.Lerp(0.5f, m_fMaxScale, fRate);
				return;
			}
			if (m_fTime < POP_TIME + STAY_TIME)
			{
				// The hold snaps from the peak (1.2 or 1.6) straight back to exactly the original
				// scale.
				transform.localScale = m_kOriginalScale;
				return;
			}
			if (m_fTime < POP_TIME + STAY_TIME + FADE_TIME)
			{
				float fRate = (m_fTime - POP_TIME - STAY_TIME) / FADE_TIME;
				Vector3 kPosition = transform.localPosition;
				// The rise is 0.3 × 100 = 30 local units per second, scaled by frame time, so it
				// covers about 12 units over the 0.4 s fade.
				kPosition.y += RISE_SPEED * Time.deltaTime * 100f;
				transform.localPosition = kPosition;
				SetAlpha(1f - fRate);
				return;
			}

			m_bPlaying = false;
			transform.localScale = m_kOriginalScale;
			if (m_bDestroyAtEnd)
			{
				Destroy(gameObject);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		private void SetAlpha(float fAlpha)
		{
			// Without a UILabel on the same object, alpha is left unchanged.
			UILabel kLabel = GetComponent<UILabel>();
			if (kLabel != null)
			{
				kLabel.alpha = fAlpha;
			}
		}
	}
}
