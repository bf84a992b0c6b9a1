/*
 * Shows floating popups for changes in the local player's combat power. Start adds
 * CombatPowerScript to the add and cut-down template panels and subscribes OnCombatPowerAnim to
 * the manager's m_dAllCombatPowerAnim; OnDestroy removes that handler. Each event clones the
 * matching template, and the clone then counts, rises and fades on its own while the templates
 * stay untouched.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UICombatPower : UILogicBase
    {
        public static string assetUrl = "UI/UICombatPower.zwres";
        private GameObject m_CombatPower;
        private GameObject m_AddPanel;
        private GameObject m_CutDownPanel;
        private GameObject m_Effect;
        private UILabel m_AddLabel;
        private UILabel m_CuntDownLabel;

        private void Awake()
        {
            this.m_CombatPower = base.transform.FindChild("Camera/Anchor/Panel").gameObject;
            this.m_AddPanel = this.m_CombatPower.transform.FindChild("AddPanel").gameObject;
            this.m_CutDownPanel = this.m_CombatPower.transform.FindChild("CutDownPanel").gameObject;
            this.m_AddLabel = this.m_AddPanel.transform.FindChild("AddLabel").GetComponent<UILabel>();
            this.m_CuntDownLabel = this.m_CutDownPanel.transform.FindChild("CutDownLabel").GetComponent<UILabel>();
        }

        private void OnCombatPowerAnim(float fEveryFrameChange, bool bIsAddOrCutDown, int nStart, int nDelayFrameNum)
        {
            // The difference is rebuilt from the manager's current and snapshot values. The uint
            // subtraction wraps and the int cast restores the signed value, so a drop of 50 also
            // gives 50.
            int nCombatPowerDif = Math.Abs((int) (GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.NowPlayerCombatPower - GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.BeforePlayerCombatPower));
            if (bIsAddOrCutDown)
            {
                if (this.m_Effect == null)
                {
                    // On the first increase, the effect is loaded and the clone is spawned inside
                    // the load callback; later increases find m_Effect set and spawn directly. The
                    // callback hides the inner effect, and CombatPowerScript.FadeOut turns it back
                    // on in the clone.
                    this.LoadEffect(GameConfig.EFFECT_JUEJI, this.m_AddPanel.transform.FindChild("Effect_UI_ZhanLi_Root_001").gameObject, delegate (GameObject go) {
                        go.transform.FindChild("Effect_UI_ZhanLi_001").gameObject.SetActive(false);
                        go.SetActive(true);
                        this.m_Effect = go;
                        this.CloneObject(this.m_AddPanel).GetComponent<CombatPowerScript>().Init(fEveryFrameChange, nCombatPowerDif, nStart, nDelayFrameNum);
                    });
                }
                if (this.m_Effect != null)
                {
                    this.CloneObject(this.m_AddPanel).GetComponent<CombatPowerScript>().Init(fEveryFrameChange, nCombatPowerDif, nStart, nDelayFrameNum);
                }
            }
            else
            {
                this.CloneObject(this.m_CutDownPanel).GetComponent<CombatPowerScript>().Init(fEveryFrameChange, nCombatPowerDif, nStart, nDelayFrameNum);
            }
            this.m_CombatPower.SetActive(true);
        }

        private GameObject CloneObject(GameObject kObject)
        {
            // The clone's name is the template's name plus "(Clone)", and CombatPowerScript checks
            // that name. Giving it the template's parent, local position and scale makes it start
            // where the template sits.
            GameObject kClone = UnityEngine.Object.Instantiate(kObject) as GameObject;
            kClone.transform.parent = kObject.transform.parent;
            kClone.transform.localPosition = kObject.transform.localPosition;
            kClone.transform.localScale = kObject.transform.localScale;
            return kClone;
        }

        private void OnDestroy()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dAllCombatPowerAnim -= new Action<float, bool, int, int>(this.OnCombatPowerAnim);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        private void Start()
        {
            // Templates start at y = -90 and clones tween up to y = 135. Instantiate copies the
            // added CombatPowerScript into every clone, and only clones get Init.
            this.m_AddPanel.transform.localPosition = new Vector3(0f, -90f, 0f);
            this.m_CutDownPanel.transform.localPosition = new Vector3(0f, -90f, 0f);
            this.m_AddPanel.gameObject.AddComponent<CombatPowerScript>();
            this.m_CutDownPanel.gameObject.AddComponent<CombatPowerScript>();
            // With no local player at this point, no handler is attached and no popups appear.
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.ICombatPowerSystemMgr.m_dAllCombatPowerAnim += new Action<float, bool, int, int>(this.OnCombatPowerAnim);
            }
            base.BeginUi(base.gameObject);
        }
    }
}
