/*
 * Drives a manual resource-loading test from on-screen buttons. One button asks ResourceManager to
 * load two bundles. The callback loads an object from each bundle, unloads both bundles, drops its
 * references and requests that unused resources be released. A second button requests that release
 * directly, and two labels show whether each held object still exists.
 */
using UnityEngine;
using AssemblyCSharp;
public class ResourceTest : MonoBehaviour {

    public string bundleName = "file://X:/ZwBin/Zw_main/Client/Cube.zwres";
    public string shaderName = "zx-Lightmap-Diffuse";

    UnityEngine.Object BGObjInstance;
    UnityEngine.Object ObjInstance;

    public string normalBundle = "file://X:/ZwBin/Zw_main/Client/shu_cyscf_11.zwres";
    public string[] bundleList = new string[2];

    private static ResourceTest _singleton;
    /// <summary>
    /// Refers to the instance whose Awake ran most recently, and is null before any Awake has run.
    /// </summary>
    public static ResourceTest instance
    {
        get
        {
            return _singleton;
        }
    }

    void Awake()
    {
        _singleton = this;
    }

    void Start () {
        // Replaces the two empty slots that the field initializer creates; BundleListLoadFinish
        // reads both entries by index.
        bundleList[0] = "file://X:/ZwBin/Zw_main/Client/Maps/CYSCF/CYSCF_01.zwres";
        bundleList[1] = "file://X:/ZwBin/Zw_main/Client/Role/Anim_LiShi_Walk_001.zwres";
    }

    protected void BundleListLoadFinish()
    {
        ObjInstance = ResourceManager.instance.LoadResourceFromBundle(bundleList[0], string.Empty, true, typeof(UnityEngine.Object));
        BGObjInstance = ResourceManager.instance.LoadResourceFromBundle(bundleList[1], string.Empty, true, typeof(UnityEngine.Object));

        // The loop bound matches the two entries that Start fills.
        for (int i = 0; i < 2; i++)
        {
            ResourceManager.instance.UnLoadBundle(bundleList[i], true);
        }
        // The references are cleared before UnLoadUnusedRes, so this component no longer holds the
        // loaded objects when that call runs.
        ObjInstance = null;
        BGObjInstance = null;
        ResourceManager.instance.UnLoadUnusedRes();
    }


    protected void BackgroundLoadFinish()
    {
        BGObjInstance = ResourceManager.instance.GetRes("CYSCF_01");
        ResourceManager.instance.DestroyBGObj(ref BGObjInstance);
        ResourceManager.instance.UnLoadUnusedRes();
    }


    protected void FinishLoading()
    {
        ObjInstance = ResourceManager.instance.LoadResourceFromBundle(normalBundle, string.Empty, true, typeof(UnityEngine.Object));
        ResourceManager.instance.UnLoadBundle(normalBundle, true);
        ResourceManager.instance.DestroyObj(ref ObjInstance);
        ResourceManager.instance.UnLoadUnusedRes();
    }

    void OnGUI()
    {
        // UnityEngine.Object converts to false when it is null or destroyed, so each label falls
        // back to its null text once the references are cleared.
        GUILayout.Label(ObjInstance? ObjInstance.name + " instantiated" : "null");
        GUILayout.Label(BGObjInstance ? BGObjInstance.name + " backgroud loaded" : " BG null");

        if (GUILayout.Button(" start loading..."))
        {
            // BundleListLoadFinish is handed to ResourceManager as the callback for this load
            // request.
            ResourceManager.instance.StartLoadBundleList(bundleList, BundleListLoadFinish);
        }
        // another button
        if (GUILayout.Button(" release unused resource"))
        {
            ResourceManager.instance.UnLoadUnusedRes();
        }
    }
}
