/*
 * Shows an announcement window once per day. Debut decides whether to open it, and Start wires the
 * fixed widgets and starts LoadXml, which downloads an XML list of posts and hands the text to
 * ParseXml. ParseXml fills mPostDict keyed by post name, clones the hidden template toggle once
 * per post and shows the first post straight away. Later toggle clicks reach OnPostSelect, which
 * looks the post up by the toggle's object name and passes it to SetPost. SetPost fills the title
 * and text and restarts LoadImage, which reveals the picture only when its download finishes. The
 * "ignore today" checkbox and Debut share one saved date string.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
  public class UIAnnouncement : UILogicBase
  {
    struct Post
    {
      public string title;
      public string pic;
      public string content;
    };

    public static string assetUrl = "UI/UIGonggao.zwres";

    private GameObject mToggleObj;
    private UILabel mTitle;
    private UITexture mPic;
    private UILabel mContent;
    private UITable mTable;
    private WWW mXmlLoader;
    private WWW mImgLoader;
    private UIScrollView mContentView;
    private Dictionary<string, Post> mPostDict;

    /// <summary>
    /// Removes itself from the delayed scene-ready event first, so one subscription opens the
    /// window at most once. It skips during the novice guide, and otherwise opens unless the saved
    /// date equals today's short date string.
    /// </summary>
    public static void Debut()
    {
      EventCenter.Instance.m_dDelaySceneReadyEvent -= UIAnnouncement.Debut;
      if (Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide)
        return;
      if (!System.DateTime.Now.ToShortDateString().Equals(Singleton<GameSetting>.Instance.IgnoreAnnouncement))
        UIMgr.instance.ShowUi<UIAnnouncement>();
    }

    void Start()
    {
      UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Di/Image Button_X").gameObject).onClick = go => UIMgr.instance.CloseUi<UIAnnouncement>();
			transform.FindChild("Camera/Anchor/Panel_Di/Label_Banbenhao").GetComponent<UILabel>().text = "版本号 " + ClientVersion.GetVersion();

      // The template toggle stays inactive and only serves as a prototype; group 1 is carried into
      // every clone, so the post buttons act as one exclusive set.
      mToggleObj = transform.FindChild("Camera/Anchor/Panel_Huodong/Toggle1").gameObject;
      mToggleObj.AddComponent<PlaySoundEffect>();
      mToggleObj.GetComponent<UIToggle>().group = 1;
      mToggleObj.SetActive(false);

      // All three content sections start hidden and are revealed by SetPost or LoadImage.
      mContentView = transform.FindChild("Camera/Anchor/Panel_Neirong").GetComponent<UIScrollView>();
      mTable = mContentView.transform.FindChild("Table").GetComponent<UITable>();
      mTitle = mTable.transform.FindChild("GameObject1/Label1").GetComponent<UILabel>();
      mTitle.transform.parent.gameObject.SetActive(false);
      mPic = mTable.transform.FindChild("GameObject2/Label2").GetComponent<UITexture>();
      mPic.transform.parent.gameObject.SetActive(false);
      mContent = mTable.transform.FindChild("GameObject3/Label3").GetComponent<UILabel>();
      mContent.transform.parent.gameObject.SetActive(false);

      var check = transform.FindChild("Camera/Anchor/Panel_Di/Toggle").GetComponent<UIToggle>();
      transform.FindChild("Camera/Anchor/Panel_Di/Toggle").gameObject.AddComponent<PlaySoundEffect>();
      // The value is set before OnCheckSelect is attached, so this initial state comes from the
      // saved date and is not written back.
      check.value = System.DateTime.Now.ToShortDateString().Equals(Singleton<GameSetting>.Instance.IgnoreAnnouncement);
      EventDelegate.Add(check.onChange, OnCheckSelect);

      BeginUi(gameObject);

      StartCoroutine("LoadXml");
    }

    IEnumerator LoadXml()
    {
      mXmlLoader = new WWW(GameConfig.ANNOUNCEMENT_LIST_ADDRESS);
      yield return mXmlLoader;

      ParseXml(mXmlLoader.text);
      yield return new WaitForEndOfFrame();

      // GetComponentsInChildren skips inactive objects here, so only the cloned post toggles get
      // OnPostSelect and the hidden template does not.
      var toggles = transform.FindChild("Camera/Anchor/Panel_Huodong").GetComponentsInChildren<UIToggle>();
      for (int i = 0; i < toggles.Length; ++i)
        EventDelegate.Add(toggles[i].onChange, OnPostSelect);
    }

    void ParseXml(string str)
    {
      mPostDict = new Dictionary<string, Post>();
      XmlDocument xmlFile = new XmlDocument();
      // A null resolver stops the parser from fetching external resources such as DTDs.
      xmlFile.XmlResolver = null;
      xmlFile.LoadXml(str);
      XmlElement xmlRoot = xmlFile.DocumentElement;

      // Each child of the root must carry a name attribute and title, pic and content elements; a
      // repeated name makes Dictionary.Add throw.
      for (int i = 0; i < xmlRoot.ChildNodes.Count; ++i)
      {
        var node = xmlRoot.ChildNodes[i];
        var name = node.Attributes["name"].Value;
        var post = new Post();
        post.title = node["title"].InnerText;
        post.pic = node["pic"].InnerText;
        post.content = node["content"].InnerText;
        mPostDict.Add(name, post);

        GameObject obj = Instantiate(mToggleObj) as GameObject;
        obj.name = name;
        obj.transform.parent = mToggleObj.transform.parent;
        obj.transform.localScale = Vector3.one;
        // Buttons stack downward 95 units apart: i = 0 sits at y 165, i = 1 at 70, and i = 2 at
        // -25.
        obj.transform.localPosition = new Vector3(0, 165 - i * 95, 0);
        obj.transform.FindChild("Background/Label").GetComponent<UILabel>().text = name;
        obj.transform.gameObject.SetActive(true);
        if (i == 0)
        {
          obj.GetComponent<UIToggle>().startsActive = true;
          SetPost(post);
        }
      }
    }

    void SetPost(Post post)
    {
      mTitle.text = post.title;
      mTitle.transform.parent.gameObject.SetActive(true);

			// Stopping and disposing any pending image load keeps a late picture from an earlier
			// post off the new one.
			StopCoroutine("LoadImage");
			if (mImgLoader != null)
			{
				mImgLoader.Dispose();
			}
      if (!string.IsNullOrEmpty(post.pic))
        StartCoroutine("LoadImage", post.pic);
      // An empty pic leaves the picture section hidden; otherwise LoadImage shows it when the
      // download ends.
      mPic.transform.parent.gameObject.SetActive(false);

      mContent.text = post.content;
      mContent.transform.parent.gameObject.SetActive(true);

      mTable.Reposition();
      mContentView.ResetPosition();      
    }

    void OnPostSelect()
    {
      // A toggle group raises onChange for the button turned off as well, so only the newly
      // selected one acts.
      if (!UIToggle.current.value)
        return;

      // ParseXml named each clone with its post name, which is also the dictionary key.
      SetPost(mPostDict[UIToggle.current.name]);
    }

    void OnCheckSelect()
    {
      // Stores today's date to suppress Debut for the rest of the day; unchecking clears it.
      if (UIToggle.current.value)
        Singleton<GameSetting>.Instance.IgnoreAnnouncement = System.DateTime.Now.ToShortDateString();
      else
        Singleton<GameSetting>.Instance.IgnoreAnnouncement = string.Empty;
    }

    IEnumerator LoadImage(string url)
    {
      mImgLoader = new WWW(url);
      yield return mImgLoader;

      mPic.mainTexture = mImgLoader.texture;
      // The texture is sized to its pixels before the section is shown and the table laid out
      // again.
      mPic.MakePixelPerfect();
      mPic.transform.parent.gameObject.SetActive(true);
      mTable.Reposition();
    }

    /// <summary>
    /// Stops both downloads and releases their WWW objects when the window closes.
    /// </summary>
    void OnDestroy()
    {
      StopCoroutine("LoadXml");
      StopCoroutine("LoadImage");
      mXmlLoader.Dispose();
			if (mImgLoader != null)
			{
				mImgLoader.Dispose();
			}
    }
  }
}
