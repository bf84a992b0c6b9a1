/*
 * Loading screen whose slider follows how many resources the resource manager still has loading,
 * and which closes itself half a second after the slider reaches full.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UILoading : UILogicBase
    {
        private int num;
        private UISlider uiLoadingSlider;
        private UISprite uiLoadingSprite;
        private Transform m_MainPanel;
        public static string assetUrl = "UI/UILoading.zwres";
        public static event Action LoadingFinish;

        void Start()
        {
            ChangeUi(typeof (UILoading));
            m_MainPanel = transform.Find("Camera/Anchor/Panel");
            uiLoadingSlider = transform.Find("Camera/Anchor/Panel/Progress Bar").GetComponent<UISlider>();
            uiLoadingSprite = transform.Find("Camera/Anchor/Panel/Sprite").GetComponent<UISprite>();
            // A screen-sized collider on the main panel catches input behind the loading screen,
            // and its centre is raised by half the screen height.
            BoxCollider widgetCollider = NGUITools.AddWidgetCollider(m_MainPanel.gameObject);
            widgetCollider.size = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 0);
            widgetCollider.center = new Vector3(0, UnityEngine.Screen.height/2, -10);

            m_MainPanel.GetComponent<UIPanel>().depth = 401;
            m_MainPanel.FindChild("Panel").GetComponent<UIPanel>().depth = 402;

            // The count of loads in progress at start is the baseline for progress.
            num = ResMgr.instance.GetResInLoadingCount();
            uiLoadingSlider.sliderValue = 0f;
            if (LoadingFinish != null)
            {
                LoadingFinish();
            }
            BeginUi(gameObject);
        }

        void Update()
        {
            if (ResMgr.instance.GetResInLoadingCount() <= num && num != 0)
            {
                // Progress is the finished share of the baseline, e.g. a baseline of 8 with 2
                // still loading gives 0.75.
                uiLoadingSlider.sliderValue = (float)(num - ResMgr.instance.GetResInLoadingCount())/(float)num;
            }
            else
            {
                // When more loads are running than the baseline, or the baseline is zero, the
                // baseline is reset to the current count.
                num = ResMgr.instance.GetResInLoadingCount();
            }
            if (uiLoadingSlider.sliderValue == 1f)
            {
                StartCoroutine(Close());
            }
            
        }

        IEnumerator Close()
        {
            yield return new WaitForSeconds(0.5f);

            UIMgr.instance.CloseLoadingUi();
        }
    }
}
