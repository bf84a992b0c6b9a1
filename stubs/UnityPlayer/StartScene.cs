// The host's copy of the start scene (the scene file itself is not in the repo): the GameObjects it holds
// and the components the game's code expects to find on them, created as Unity would load them.
using AssemblyCSharp;
using UnityEngine;

public static class StartScene
{
    // in the scene's order: the logo's script runs before GameClient's (it starts loading the tables first)
    public static void Build()
    {
        GameObject kLogo = new GameObject("UILogo");
        GameObject kPanel = Child(Child(Child(kLogo, "Camera"), "UITips"), "Panel");
        Child(kPanel, "Sprite_BlueTorch").AddComponent<UISprite>().spriteName = "BlueTorch";
        Child(kPanel, "Sprite_Logo").AddComponent<UISprite>().spriteName = "Logo";
        Child(kPanel, "Slider").AddComponent<UISlider>();
        Child(kPanel, "Label").AddComponent<UILabel>();
        kLogo.AddComponent<UILogo>();

        GameObject kClient = new GameObject("GameClient");
        Child(kClient, "UI").AddComponent<UIRoot>();
        Child(kClient, "Scene");
        Child(kClient, "Player");
        Child(kClient, "Effect");
        Child(kClient, "PlaneRenderGameObjectSet");
        Child(Child(kClient, "Light"), "PortraitLight").AddComponent<Light>();
        Child(kClient, "SceneEffectSet");
        Child(kClient, "UIEffectSet");
        Child(kClient, "SequenceGameObjectSet");
        GameObject kTemplates = Child(kClient, "GameObjectTemplateSet");
        Child(kTemplates, "GenericTemplateSet");
        Child(kTemplates, "EntityGameObjectTemplateSet");
        Child(kTemplates, "EntitySceneEffectTemplateSet");
        GameObject kCameras = Child(kClient, "Camera");
        Child(kCameras, "UICamera").AddComponent<Camera>();
        GameObject kTownCamera = Child(kCameras, "TownCamera");
        kTownCamera.AddComponent<Camera>();
        kTownCamera.SetActive(false);   // the scene cameras wait for a world (CameraMgr activates them)
        kTownCamera.AddComponent<CameraFollow2D>();
        GameObject kDungeonCamera = Child(kCameras, "DungeonCamera");
        kDungeonCamera.AddComponent<Camera>();
        kDungeonCamera.SetActive(false);
        kDungeonCamera.AddComponent<CameraFollow2D>();
        kCameras.AddComponent<CameraMgr>();
        kClient.AddComponent<ResMgr>();
        kClient.AddComponent<UIMgr>();
        kClient.AddComponent<SoundManager>();
        kClient.AddComponent<ZWTimer>();
        kClient.AddComponent<NetWorkMgr>();
        kClient.AddComponent<GameClient>();

        new GameObject("ResourceManager").AddComponent<ResourceManager>();
        new GameObject("Atlas");
        new GameObject("Debug Console");
        new GameObject("GameWorld");
        EngineLoop.LevelLoaded += delegate { new GameObject("GameWorld"); };   // each level holds its GameWorld

    }

    private static GameObject Child(GameObject kParent, string sName)
    {
        GameObject kChild = new GameObject(sName);
        kChild.transform.parent = kParent.transform;
        return kChild;
    }
}
