/*
 * Runs a loading screen: it shows a torch sprite, a slider and a percent label, then removes the
 * torch and starts the shader, font-and-atlas, atlas, data-table and server-list loaders. Each
 * loader's completion handler unsubscribes itself and adds that loader's weight to loadNnm. Update
 * turns loadNnm against countNum into slider and label progress. When the two match, it hands the
 * client state machine over to the login state once.
 */
using AssemblyCSharp;
using UnityEngine;

public class UILogo : MonoBehaviour
{
    private int shadersNum = 0;
    private int fontAndAtlasNum = 0;
    private int atlasNum = 0;
    private int tablesNum = 0;
    private int countNum = 0;
    private int loadNnm = 0;

    UISlider uiLoadingSlider;
    UILabel uiLoadingLabel;
    GameObject uiBlueTorch;

    private bool m_IsOver = false;

    void Start()
    {
        uiBlueTorch = transform.FindChild("Camera/UITips/Panel/Sprite_BlueTorch").gameObject;
        uiBlueTorch.SetActive(true);
        uiLoadingSlider=transform.FindChild("Camera/UITips/Panel/Slider").GetComponent<UISlider>();
        uiLoadingSlider.gameObject.SetActive(true);
        uiLoadingSlider.sliderValue = 0;
        uiLoadingLabel = transform.FindChild("Camera/UITips/Panel/Label").GetComponent<UILabel>();
        uiLoadingLabel.gameObject.SetActive(true);
        uiLoadingLabel.text = "0%";

        // Loading starts at once only when a client exists and is not in its logo phase.
        // Otherwise, including when GameClient.Instance is null, it starts after one second.
        if (GameClient.Instance != null && !GameClient.Instance.isLogoing)
        {
            waitforBlueTorch();
        }
        else
        {
            Invoke("waitforBlueTorch", 1f);  //引擎加载完成后淡出
        }
    }
    void waitforBlueTorch()
    {
        uiBlueTorch.SetActive(false);
        // The torch is removed before any loader starts, so it never shows beside the progress
        // bar.
        DestroyImmediate(uiBlueTorch);
        Application.targetFrameRate = GameConfig.LOADING_REFRESH_RATE;
        //添加加载项
        Singleton<ShaderMgr>.Instance.OnLoadComplete += OnShaderLoaded;
        shadersNum = Singleton<ShaderMgr>.Instance.Init();

        Singleton<FontAndAtlasMgr>.Instance.OnLoadComplete += OnFontAndAtlasLoaded;
        fontAndAtlasNum = Singleton<FontAndAtlasMgr>.Instance.Init();

        Singleton<AtlasMgr>.Instance.OnLoadComplete += OnAtlasLoaded;
        atlasNum = Singleton<AtlasMgr>.Instance.InitAtlas();

        Singleton<ZWAttributeSystem>.Instance.Init();

        tablesNum = InitDataTables();

        Singleton<SelectServerState>.Instance.Begin();
        Singleton<SelectServerState>.Instance.OnLoadComplete += OnServerListLoaded;

        // The total is the four weights plus one for the server list, whose handler adds 1. For
        // example, 3 shaders, 2 font sets, 4 atlases and a table weight of 10 give 20.
        countNum = shadersNum + fontAndAtlasNum + atlasNum + tablesNum + 1;
        InitLogin();

        // 屏幕适配
        InitScreen();

        MonsterBubbleMng.Instance.Initialize();
    }

    void InitScreen()
    {
        // This matches 4:3 screens within 0.001. For example, 1024x768 gives 1.3333, so the logo,
        // slider and label move to fixed heights.
        float screenScale = (float)(Screen.width / (float)(Screen.height));
        if (Mathf.Abs(screenScale - 1.3333334f) <= 0.001)
        {

            var logoPos = transform.FindChild("Camera/UITips/Panel/Sprite_Logo").localPosition;
            transform.FindChild("Camera/UITips/Panel/Sprite_Logo").localPosition = new Vector3(logoPos.x, 246, logoPos.z);
            var slider = transform.FindChild("Camera/UITips/Panel/Slider").localPosition;
            transform.FindChild("Camera/UITips/Panel/Slider").localPosition = new Vector3(slider.x, -400, slider.z);
            var label = transform.FindChild("Camera/UITips/Panel/Label").localPosition;
            transform.FindChild("Camera/UITips/Panel/Label").localPosition = new Vector3(label.x, -360, label.z);
        }
    }
    int InitDataTables()
    {
        Singleton<DataTableMgr>.Instance.OnLoadComplete += OnDataTableLoaded;
        // The table weight is half the count returned, using integer division, so 21 gives 10.
        // OnDataTableLoaded adds this same halved value, which keeps the completed total equal to
        // countNum.
        int size = Singleton<DataTableMgr>.Instance.InitAllDataTable() / 2;
        return size;
    }

    void OnShaderLoaded()
    {
        Singleton<ShaderMgr>.Instance.OnLoadComplete -= OnShaderLoaded;
        loadNnm += shadersNum;
    }
    void OnFontAndAtlasLoaded()
    {
        Singleton<FontAndAtlasMgr>.Instance.OnLoadComplete -= OnFontAndAtlasLoaded;
        loadNnm += fontAndAtlasNum;
    }
    void OnAtlasLoaded()
    {
        Singleton<AtlasMgr>.Instance.OnLoadComplete -= OnAtlasLoaded;
        loadNnm += atlasNum;
    }
    void OnDataTableLoaded()
    {
        //检验数据是否完全
        Singleton<DataTableMgr>.Instance.CheckErrorAllDataTable();

        Singleton<DataTableMgr>.Instance.OnLoadComplete -= OnDataTableLoaded;
        loadNnm += tablesNum;
    }
    void OnServerListLoaded()
    {
        Singleton<SelectServerState>.Instance.OnLoadComplete -= OnServerListLoaded;
        loadNnm++;
    }
    void InitLogin()
    {
        //登陆界面要加载的List
        string mapPath = "Maps/BJ/Cj_02.zwres";
        string[] s = { mapPath };
    }
    void Update()
    {
        // The countNum check avoids dividing by zero before loading starts. For example, 10 of 20
        // gives a slider value of 0.5 and the label "50%".
        if (loadNnm <= countNum && countNum != 0)
        {
            uiLoadingSlider.sliderValue = loadNnm / (float)countNum;
            int num = (int)((loadNnm / (float)countNum) * 100);
            uiLoadingLabel.text = num.ToString() + "%";
        }
        // UnloadUnusedAssets runs every frame while the totals match. m_IsOver makes the login
        // transition happen only once.
        if (loadNnm == countNum && loadNnm != 0 && countNum != 0)
        {
            Resources.UnloadUnusedAssets();
            if (!m_IsOver)
            {
                ZwSdkFunc.ZwFinger();
                //HotFix
                GameClient.Instance.ClientFSM.GotoState((int)ClientState.ST_LOGIN);
                m_IsOver = true;
            }
        }

    }

    void OnGUI()
    {

    }
}
