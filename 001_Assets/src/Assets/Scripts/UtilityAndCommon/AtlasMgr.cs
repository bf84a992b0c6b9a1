/*
 * Loads four item icon atlases from asset bundles and keeps them in a dictionary keyed by AtlasMap
 * names. InitAtlas starts the bundle load and returns at once; the atlases exist only after the
 * callback has instantiated them, which is when OnLoadComplete fires, so GetAtlas calls made
 * earlier return null with a warning.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace AssemblyCSharp
{  
    public class AtlasMgr : Singleton<AtlasMgr>
    {
        public Dictionary<string, UIAtlas> AtlasMapDic = new Dictionary<string,UIAtlas>();

        public event Action OnLoadComplete;

        private UIAtlas LoadAtlas(string asset)
        {
            object[] os = Resources.LoadAll(asset, typeof(UIAtlas));
            return os[0] as UIAtlas;
 
        }
        public int InitAtlas()
        {
            List<string> pathList = new List<string>();
            pathList.Add(GameConfig.ZHUANGBEI_ATLAS);
            pathList.Add(GameConfig.CAILIAO_ATLAS);
            pathList.Add(GameConfig.BAOSHI_ATLAS);
            pathList.Add(GameConfig.TUZHI_ATLAS); 

            ResMgr.instance.StartLoadBundleList(pathList.ToArray(), delegate
               {
                   InstantiateAtlas(GameConfig.ZHUANGBEI_ATLAS, AtlasMap.ZhuangbeiAtlas.ToString());
                   InstantiateAtlas(GameConfig.CAILIAO_ATLAS, AtlasMap.CailiaoAtlas.ToString());
                   InstantiateAtlas(GameConfig.BAOSHI_ATLAS, AtlasMap.BaoshiAtlas.ToString());
                   InstantiateAtlas(GameConfig.TUZHI_ATLAS, AtlasMap.TuzhiAtlas.ToString());

                   if (OnLoadComplete != null)
                   {
                       OnLoadComplete();
                   }
                   
               }
                );

            // Returns the number of bundles requested, four, not the number loaded, since loading
            // finishes later in the callback.
            return pathList.Count;
        }

        private void InstantiateAtlas(string sAtlasPath, string sAtlasName)
        {
            AssetBundle bundle = ResMgr.instance.GetBundle(sAtlasPath);
            // Each atlas is a copy of the bundle's main asset, parented under the scene object
            // named Atlas; the bundle is released only when the copy has a UIAtlas.
            UIAtlas atlas = (UnityEngine.Object.Instantiate(bundle.mainAsset) as GameObject).GetComponent<UIAtlas>();
            if (atlas)
            {
                atlas.transform.parent = GameObject.Find("Atlas").transform;
                // Dictionary.Add throws on a name already present, so completing the load a second
                // time fails at this line.
                AtlasMapDic.Add(sAtlasName, atlas);
                ResMgr.instance.UnLoadBundle(sAtlasPath, false);
            }
        }
 
        public UIAtlas GetAtlas(string sAtlasName)
        {
            if (AtlasMapDic.ContainsKey(sAtlasName))
            {
                return AtlasMapDic[sAtlasName];
            }
            DebugConsole.LogWarning(string.Format("图集: {0} 未找到", sAtlasName));
            return null;
        }

        public UIAtlas GetAtlas(AtlasMap atlasMap)
        {
            // The enum overload uses the same ToString names that InitAtlas stores atlases under.
            return GetAtlas(atlasMap.ToString());
        }
 
    }

  
    
}
