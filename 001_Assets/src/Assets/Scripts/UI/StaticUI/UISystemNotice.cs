/*
 * Scrolls queued notice text across a clipped panel one message at a time, taking each from
 * SystemNoticeMgr. Each tween's finish calls StartSystemNotice again, so messages follow one
 * another until the queue is empty and isRun is cleared.
 */
using UnityEngine;
using System.Collections;

namespace AssemblyCSharp
{
    /// <summary>
    /// 这是滚动公告的UI界面
    /// </summary>
    public class UISystemNotice : UILogicBase
    {
        #region UI加载路径
        public static string assetUrl = "UI/UISystemNotice.zwres";

        #endregion
        private Transform m_MainPanel;
        private UILabel m_ContentLabel;
        
        private float m_ShowRegionSizeX;
        private double m_PerStepDuration = 0.01725;

        private void Awake()
        {
            Transform labelTransform = GetNodeInUniqueLeafNodeName("Label");
            m_ContentLabel = labelTransform.gameObject.GetComponent<UILabel>();
			                   
            Transform panelTrans=GetNodeInUniqueLeafNodeName("Panel");            
            
            m_ShowRegionSizeX = panelTrans.GetComponent<UIPanel>().baseClipRegion.z;

            // Seconds per pixel, so the 10-second base covers one clip width; a 580-wide clip
            // gives about 0.01724.
            m_PerStepDuration = 10.0 / m_ShowRegionSizeX;
            
            StartSystemNotice();
            BeginUi(gameObject);
        }

        /// <summary>
        /// 所给参数为消息内容
        /// 此方法为滚动效果的实现
        /// </summary>
        /// <param name="messageContent">Message content.</param>
        private void ShowSystemNotice(string messageContent)
        {
            m_ContentLabel.text = messageContent;
            

            StartCoroutine(ShowSystemNoticeLater());
            
        }


        IEnumerator ShowSystemNoticeLater()
        {
            // Waits one frame so the label has recomputed its width for the new text before it is
            // measured.
            yield return null;

            float durationTime = 10.0f;

            int diff = m_ContentLabel.width - (int)m_ShowRegionSizeX;

            if (diff>0)
            {
                // Example: label 880 wide, clip 580, diff 300; 300 × 0.01724 ≈ 5.2, so the scroll
                // takes about 15.2 s. A label no wider than the clip keeps 10 s.
                durationTime = ((float)(diff * m_PerStepDuration)) + 10f;

            }

            int targetLenght = -(int)(m_ContentLabel.width + 290);

            Vector3 targetPos = new Vector3(targetLenght,0,0);

            TweenPosition tpContent = m_ContentLabel.GetComponent<TweenPosition>();

            if (tpContent)
            {
                tpContent.ResetToBeginning();

                // Destroy takes effect only at the end of the frame, so a frame passes before
                // TweenPosition.Begin, which could otherwise pick up the component being removed.
                Destroy(tpContent);

                yield return null;
            }
            

            TweenPosition.Begin(m_ContentLabel.gameObject, durationTime, targetPos).onFinished.Add(new EventDelegate(StartSystemNotice));;


        }

        /// <summary>
        /// 开启滚动公告的动画效果
        /// 关闭该动画效果时将自动关闭UI界面
        /// </summary>
        public void StartSystemNotice()
        {
            if (Singleton<SystemNoticeMgr>.Instance.ListIsEmpty)
            {                
                // OnClose only clears isRun; it does not close this window.
                OnClose();
                return;
            }

            ShowSystemNotice(Singleton<SystemNoticeMgr>.Instance.GetSysNoticeContent());
        }

        private void OnClose()
        {
            Singleton<SystemNoticeMgr>.Instance.isRun = false;
        }

        #region 销毁当前UI窗口

        private void OnDestroy()
        {
            Singleton<SystemNoticeMgr>.Instance.isRun = false;
        }

        #endregion

    }
}
