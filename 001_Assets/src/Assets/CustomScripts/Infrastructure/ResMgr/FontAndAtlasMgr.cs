/*
 * Loads the UI font and the UI atlases from asset bundles, parents each atlas instance under the
 * scene object named "Atlas", and registers it in AtlasMapDic under an enum name. Init starts
 * loading seven atlas bundles and returns their count at once. The atlas fields are filled only in
 * the load callback, which then raises OnLoadComplete. The login atlas can also be loaded alone
 * with InitLoginAtlas and released with ClearLoginAtlas. Lookups by AtlasType or AtlasMap use the
 * enum's name as the key, so a lookup returns null until the matching atlas is registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Member names are used as the AtlasMapDic keys.
    /// </summary>
    public enum AtlasType
    {
        TownAtlas,
        DungeonAtlas,
        LoginAtlas,
        TongYongAtlas,
        KaPaiAtlas,
        DaBang,
        JiNengAtlas,
        NullAtlas = -1,
    }

    /// <summary>
    /// Its first seven names match AtlasType, so both lookups reach the same entries; this class
    /// registers none of the other four.
    /// </summary>
    public enum AtlasMap
    {
        TownAtlas,
        DungeonAtlas,
        LoginAtlas,
        TongYongAtlas,       
        KaPaiAtlas,
        DaBang,
        JiNengAtlas,
        ZhuangbeiAtlas,
        CailiaoAtlas,
        BaoshiAtlas,
        TuzhiAtlas,
    }

    public class FontAndAtlasMgr : Singleton<FontAndAtlasMgr>
    {
        public event Action OnLoadComplete;
        public UIAtlas m_TownAtlas;
        public UIAtlas m_DungeonAtlas;
        public UIAtlas m_LoginAtlas;
        public UIAtlas m_TongYongAtlas;
        public UIAtlas m_KaPaiAtlas;
        public UIAtlas m_DabangAtlas;
        public UIAtlas m_SkillAtlas;
        public Font m_ZwFont;
        public string m_sChinese = null;

        public Dictionary<string, UIAtlas> AtlasMapDic = new Dictionary<string, UIAtlas>();

        /// <summary>
        /// 直接把公用的拉取出来,以后按需下载,返回需要加载的资源数
        /// </summary>
        public int Init()
        {
            m_ZwFont = Resources.Load(GameConfig.ZW_FONT, typeof(Font)) as Font;

            //加载中文化表
            if (m_sChinese == null)
            {
                TextAsset asset = Resources.Load("CommonUseChineseTable/Chinese") as TextAsset;
                m_sChinese = asset.text;
                // Asks the font to put every character of the table into its texture up front.
                m_ZwFont.RequestCharactersInTexture(m_sChinese);
            }
            List<string> akBundleName = new List<string>();
            akBundleName.Add(GameConfig.LOGIN_ATLAS);
            akBundleName.Add(GameConfig.TONGYONG_ATLAS);
            akBundleName.Add(GameConfig.DUNGEON_ATLAS);
            akBundleName.Add(GameConfig.CITY_ATLAS);
            akBundleName.Add(GameConfig.KAPAI_ATLAS);
            akBundleName.Add(GameConfig.DABANG_ATLAS);
            akBundleName.Add(GameConfig.JINENG_ATLAS);
            ResMgr.instance.StartLoadBundleList(akBundleName.ToArray(), delegate()
            {
                m_LoginAtlas = InstantiateAtlas(GameConfig.LOGIN_ATLAS, AtlasType.LoginAtlas.ToString());
                m_TongYongAtlas = InstantiateAtlas(GameConfig.TONGYONG_ATLAS, AtlasType.TongYongAtlas.ToString());
                m_DungeonAtlas = InstantiateAtlas(GameConfig.DUNGEON_ATLAS, AtlasType.DungeonAtlas.ToString());
                m_TownAtlas = InstantiateAtlas(GameConfig.CITY_ATLAS, AtlasType.TownAtlas.ToString());
                m_KaPaiAtlas = InstantiateAtlas(GameConfig.KAPAI_ATLAS, AtlasType.KaPaiAtlas.ToString());
                // Stored in m_DabangAtlas but registered under the key "DaBang".
                m_DabangAtlas = InstantiateAtlas(GameConfig.DABANG_ATLAS, AtlasType.DaBang.ToString());
                m_SkillAtlas = InstantiateAtlas(GameConfig.JINENG_ATLAS, AtlasType.JiNengAtlas.ToString());
                if (OnLoadComplete != null)
                {
                    OnLoadComplete();
                }
            });
            // The returned count is the number of bundles requested, 7 here, and is known before
            // any of them finish loading.
            int nResultProgress = akBundleName.Count;
            akBundleName.Clear();
            return nResultProgress;
        }

        public void InitLoginAtlas(Action callback)
        {
            List<string> akBundleName = new List<string>();
            akBundleName.Add(GameConfig.LOGIN_ATLAS);
            GameClient.Instance.StartCoroutine(ResMgr.instance.LoadBundleList(akBundleName.ToArray(), delegate()
            {
            
                var bundle = ResMgr.instance.GetBundle(GameConfig.LOGIN_ATLAS);
                // The callback runs whether or not the bundle or its UIAtlas was found; the
                // indexer overwrites any earlier login entry.
                if (bundle)
                {
                    m_LoginAtlas = (UnityEngine.Object.Instantiate(bundle.mainAsset) as GameObject).GetComponent<UIAtlas>();
                    if (m_LoginAtlas)
                    {
                        m_LoginAtlas.transform.parent = GameObject.Find("Atlas").transform;
                        ResMgr.instance.UnLoadBundle(GameConfig.LOGIN_ATLAS,false);
                        AtlasMapDic[AtlasType.LoginAtlas.ToString()] = m_LoginAtlas;
                    }
                }
                callback();
            }));
            akBundleName.Clear();
        }

        public void ClearLoginAtlas()
        {
            if (m_LoginAtlas)
            {
                // Destroys the instance at once, then unloads the bundle passing true, where both
                // loading paths pass false.
                GameObject.DestroyImmediate(m_LoginAtlas.gameObject);
                m_LoginAtlas = null;
                ResMgr.instance.UnLoadBundle(GameConfig.LOGIN_ATLAS, true);
            }
        }

        public UIAtlas GetUIAtlasFromType(AtlasType atlasType)
        {
            return GetUIAtlasFromType(atlasType.ToString());
        }

        public UIAtlas GetUIAtlasFromType(AtlasMap atlasMap)
        {
            return GetUIAtlasFromType(atlasMap.ToString());
        }

        public UIAtlas GetUIAtlasFromType(string sAtlasType)
        {
            // Returns null for names not registered, e.g. any atlas before Init's callback has
            // run.
            if (AtlasMapDic.ContainsKey(sAtlasType))
            {
                return AtlasMapDic[sAtlasType];
            }
            return null;
        }

        private UIAtlas InstantiateAtlas(string sAtlasPath, string sAtlasName)
        {
            var bundle = ResMgr.instance.GetBundle(sAtlasPath);
            UIAtlas kUIAtlas = (UnityEngine.Object.Instantiate(bundle.mainAsset) as GameObject).GetComponent<UIAtlas>();
            if (kUIAtlas)
            {
                kUIAtlas.transform.parent = GameObject.Find("Atlas").transform;
                // The name must not already be registered, since Dictionary.Add throws on a
                // duplicate key.
                AtlasMapDic.Add(sAtlasName, kUIAtlas);
                ResMgr.instance.UnLoadBundle(sAtlasPath, false);
            }
            return kUIAtlas;
        }
    }
}
