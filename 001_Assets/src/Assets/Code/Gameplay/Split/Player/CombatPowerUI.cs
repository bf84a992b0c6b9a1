/*
 * Drives one cloned popup: it rises, counts its label up to the change, then fades and destroys
 * itself. Init stores the counting parameters and calls PlayToTop. When the rise ends, FadeOut
 * starts alpha tweens, and the label's fade calls Delete. Update runs the count alongside the
 * tweens, advancing one step every m_nDelayFrameNum frames.
 */
namespace AssemblyCSharp
{
    using System;
    using UnityEngine;

    public class CombatPowerScript : MonoBehaviour
    {
        private float m_fEveryFrameChange;
        /// <summary>
        /// Local target of the rise; the two times below are tween durations in seconds.
        /// </summary>
        private Vector3 kVectorPos = new Vector3(0f, 135f, 0f);
        private float fToTopTime = 0.4f;
        private float fTadeOutTime = 0.6f;
        /// <summary>
        /// Final value; m_nCombatPowerText is the number shown, m_nCombatPowerTemp the amount left,
        /// and m_nNum the frames since Init.
        /// </summary>
        private int m_nCombatPowerDif;
        private int m_nCombatPowerText;
        private int m_nCombatPowerTemp;
        private bool m_bIsOpen;
        private int m_nDelayFrameNum;
        private int m_nNum;
        private UILabel kLabel;

        public void Init(float fEveryFrameChange, int nCombatPowerDif, int nStart, int nDelayFrameNum)
        {
            this.m_nNum = 0;
            this.m_fEveryFrameChange = fEveryFrameChange;
            this.m_nCombatPowerTemp = nCombatPowerDif;
            this.m_nCombatPowerDif = nCombatPowerDif;
            this.m_nCombatPowerText = nStart;
            this.m_nDelayFrameNum = nDelayFrameNum;
            // The clone's name picks the label, which shows the step size until Update's first
            // step.
            if (base.gameObject.name == "CutDownPanel(Clone)")
            {
                this.kLabel = base.gameObject.transform.FindChild("CutDownLabel").GetComponent<UILabel>();
                this.kLabel.text = fEveryFrameChange.ToString();
            }
            else
            {
                this.kLabel = base.gameObject.transform.FindChild("AddLabel").GetComponent<UILabel>();
                this.kLabel.text = fEveryFrameChange.ToString();
            }
            this.PlayToTop();
        }

        public void PlayToTop()
        {
            base.gameObject.SetActive(true);
            this.m_bIsOpen = true;
            // The first call clears finish callbacks left on the tween, so the second attaches
            // FadeOut alone.
            TweenPosition.Begin(base.gameObject, this.fToTopTime, this.kVectorPos).onFinished.Clear();
            TweenPosition.Begin(base.gameObject, this.fToTopTime, this.kVectorPos).onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.FadeOut)));
        }

        private void FadeOut()
        {
            if (base.gameObject.name == "AddPanel(Clone)")
            {
                // This shows the effect child that UICombatPower hid when the effect loaded.
                base.gameObject.transform.FindChild("Effect_UI_ZhanLi_Root_001/Effect_Jueji(Clone)/Effect_UI_ZhanLi_001").gameObject.SetActive(true);
            }
            if (base.gameObject.name == "CutDownPanel(Clone)")
            {
                this.kLabel = base.gameObject.transform.FindChild("CutDownLabel").GetComponent<UILabel>();
                TweenAlpha.Begin(base.gameObject.transform.FindChild("CutDownLabel").gameObject, this.fTadeOutTime, 0f).onFinished.Clear();
                TweenAlpha.Begin(base.gameObject.transform.FindChild("CutDownLabel").gameObject, this.fTadeOutTime, 0f).onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.Delete)));
                TweenAlpha.Begin(base.gameObject.transform.FindChild("CutDownSprite").gameObject, this.fTadeOutTime, 0f).onFinished.Clear();
                // The sprite fade has no callback; only the label's fade destroys the clone.
                TweenAlpha.Begin(base.gameObject.transform.FindChild("CutDownSprite").gameObject, this.fTadeOutTime, 0f);
            }
            else
            {
                this.kLabel = base.gameObject.transform.FindChild("AddLabel").GetComponent<UILabel>();
                TweenAlpha.Begin(base.gameObject.transform.FindChild("AddLabel").gameObject, this.fTadeOutTime, 0f).onFinished.Clear();
                TweenAlpha.Begin(base.gameObject.transform.FindChild("AddLabel").gameObject, this.fTadeOutTime, 0f).onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.Delete)));
                TweenAlpha.Begin(base.gameObject.transform.FindChild("AddSprite").gameObject, this.fTadeOutTime, 0f).onFinished.Clear();
                TweenAlpha.Begin(base.gameObject.transform.FindChild("AddSprite").gameObject, this.fTadeOutTime, 0f);
            }
        }

        private void Delete()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }

        private void Update()
        {
            if (this.m_bIsOpen)
            {
                this.m_nNum++;
                // A delay of 0 would make this modulo throw; the manager sends at least 1 with
                // every popup.
                if ((this.m_nNum % this.m_nDelayFrameNum) == 0)
                {
                    if (this.m_nCombatPowerTemp <= 0)
                    {
                        if (base.gameObject != null)
                        {
                            this.kLabel.text = this.m_nCombatPowerDif.ToString();
                        }
                        this.m_bIsOpen = false;
                    }
                    else
                    {
                        // Example: difference 47, start 7, step 2, delay 1 shows 9, 11 and so on,
                        // reaching 47 on the 20th frame. There the value is pinned and counting
                        // stops. The remaining-amount branch is a second stop when the step would
                        // overshoot.
                        if (this.m_nCombatPowerTemp <= this.m_fEveryFrameChange)
                        {
                            this.m_nCombatPowerTemp = 0;
                        }
                        if (this.m_nCombatPowerTemp != 0)
                        {
                            this.m_nCombatPowerTemp -= (int) this.m_fEveryFrameChange;
                        }
                        this.m_nCombatPowerText += (int) this.m_fEveryFrameChange;
                        if (this.m_nCombatPowerText >= this.m_nCombatPowerDif)
                        {
                            this.m_nCombatPowerText = this.m_nCombatPowerDif;
                            if (base.gameObject != null)
                            {
                                this.kLabel.text = this.m_nCombatPowerDif.ToString();
                            }
                            this.m_bIsOpen = false;
                        }
                        else if (base.gameObject != null)
                        {
                            this.kLabel.text = this.m_nCombatPowerText.ToString();
                        }
                    }
                }
            }
        }
    }
}
