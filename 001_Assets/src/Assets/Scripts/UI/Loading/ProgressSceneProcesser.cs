/*
 * Tracks resource loading as a fraction and draws status text near the screen bottom. The baseline
 * count is taken at Start and raised whenever more resources are queued.
 */
using UnityEngine;

namespace AssemblyCSharp
{
  public class ProgressSceneProcesser : MonoBehaviour
  {
    public int m_nNoneCacheResouseSize = 0;	//需要加载resource的数目
    public string m_sText = string.Empty;
    // Use this for initialization
    void Start()
    {
      m_nNoneCacheResouseSize = ResMgr.instance.GetResInLoadingCount();
    }

    // Update is called once per frame
    void Update()
    {
      if (ResMgr.instance.GetResInLoadingCount() <= m_nNoneCacheResouseSize && 0 != m_nNoneCacheResouseSize)//加载的资源数量减少
      {
        // With a baseline of 10 and 4 still loading, progress is 6/10 = 0.6.
        float fProgress = ((float)(m_nNoneCacheResouseSize - ResMgr.instance.GetResInLoadingCount())) / (float)(m_nNoneCacheResouseSize);
      }
      else
      {
        //加载资源增多，则重新记录需要加载资源的总数
        m_nNoneCacheResouseSize = ResMgr.instance.GetResInLoadingCount();
      }
    }

    void SetProgress(float fProgress)
    {
      Transform ck = transform.Find("CK");
      Vector3 newLocalPosition = ck.localPosition;
      // 高宽比 4:3
      newLocalPosition.x = 6f - 12f * fProgress;
      newLocalPosition.x *= ((float)Screen.width / Screen.height) / 1.6666666f;
      ck.localPosition = newLocalPosition;
    }

    void OnGUI()
    {
      GUIStyle t = new GUIStyle();
      t.fontSize = 20;
      t.normal.textColor = Color.white;
      t.alignment = TextAnchor.MiddleCenter;
      // Scales position and height against a 600-pixel-high reference; at 1200 tall the label sits
      // 180 above the bottom and is 60 high.
      float f = Screen.height / 600.0f;
      GUI.Label(new Rect(0, Screen.height - 90f * f, Screen.width, 30f * f), m_sText, t);
    }
  }
}
