/*
 * Abstract base for UI screens as Unity components. Show applies the shared font and the atlas
 * listed for the GameObject's name, calls the OnShow hook and then activates the object. Hide and
 * Destory run their hooks before deactivating or destroying it. ChangeUi closes every open UI
 * except a kept set. The other members are helpers for subclasses: name searches, position
 * conversion through the UI camera, recursive tinting and effect loading from bundles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AssemblyCSharp
{
    public abstract class UILogicBase : MonoBehaviour 
    {
        /// <summary>
        /// Subclasses such as UILoading declare their own static assetUrl with this name; the base
        /// value is empty.
        /// </summary>
        public static string assetUrl = string.Empty;
        /// <summary>
        /// On a screen wider than the standard aspect, width becomes the screen width in units
        /// where screen height equals the standard height, and height keeps the standard aspect.
        /// E.g. against a 1000x500 standard, a 1600x500 screen gives 1600 by 800. Otherwise the
        /// sprite takes the standard size.
        /// </summary>
        public void SetSpriteSize(UISprite sprite)
        {
            if ((float)Screen.width / Screen.height > (float)GameConfig.SCREEN_STANDARD_WIDTH / GameConfig.SCREEN_STANDARD_HEIGHT)
            {
                sprite.width = (int)(Screen.width / ((float)Screen.height / GameConfig.SCREEN_STANDARD_HEIGHT));
                sprite.height = (int)(sprite.width * ((float)GameConfig.SCREEN_STANDARD_HEIGHT / GameConfig.SCREEN_STANDARD_WIDTH));
            }
            else
            {
                sprite.width = GameConfig.SCREEN_STANDARD_WIDTH;
                sprite.height = GameConfig.SCREEN_STANDARD_HEIGHT;
            }
        }

        public void BeginUi(GameObject ui)
        {
            ui.transform.GetChild(0).gameObject.SetActive(true);
            UIMgr.instance.SetUICamera(ui.name, false);
            UIMgr.instance.SetZheDangSide(ui.name, true);
        }

        /// <summary>
        /// Keeps the city, loading, tip and notice UIs and the target open. Loading also keeps the
        /// combat, dialogue and novice UIs, and UIActivity keeps its entry UI.
        /// </summary>
        public void ChangeUi(Type ui)
        {
            UIMgr.instance.ChangeUISetCityButton(ui.Name);

            List<Type> openList = new List<Type>
            {
                typeof(UICity),
                typeof(UILoading)
            };
            openList.Add(ui);
            openList.Add(typeof(UITipBase));
            openList.Add(typeof(UISystemNotice));
            if (ui == typeof(UILoading))
            {
                openList.Add(typeof(UISkillButton));
                openList.Add(typeof(UIDungeonCombat));
                openList.Add(typeof(UISceneDialogue));
                openList.Add(typeof(UINovice));
            }
            if (ui == typeof(UIActivity))
            {
                openList.Add(typeof(UIActivityEntry));
            }
            // For UIQuickBuy the city button update above still happens, but nothing is closed.
            if (ui == typeof(UIQuickBuy))
            {
                return;
            }
            UIMgr.instance.CloseAllExcept(openList);
        }

        protected virtual void OnShow() { }
        protected virtual void OnHide() { }
        protected virtual void BeforeDestroy() { }
        /// <summary>
        /// Font and atlas are applied before OnShow, and OnShow runs before the object is
        /// activated.
        /// </summary>
        public void Show()
        {
            SetFont();
            SetAtlas();
            OnShow();
            gameObject.SetActive(true);
        }

        public void SetFont()
        {
            Font font = Singleton<FontAndAtlasMgr>.Instance.m_ZwFont;

            UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel label in labels)
            {
                // Labels with a bitmap font keep it, and only dynamic-font labels get the shared
                // font.
                if (label.bitmapFont)
                {
                    continue;
                }

                label.trueTypeFont = font;
            }
        }

        public void SetAtlas()
        {
            AtlasTable altasTable = Singleton<DataTableMgr>.Instance.GetDataTable<AtlasTable>(DataTableName.ATLAS_TABLE);
            // The atlas is looked up by this GameObject's name, and a match replaces the atlas on
            // every sprite below, inactive ones included.
            UIAtlas atlas = altasTable.GetUIAtlasFromName(gameObject.name);
            if(atlas)
            {
                UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>(true);
                foreach(UISprite sprite in sprites)
                {
                    sprite.atlas = atlas;
                }
            }
        }

        public void Hide()
        {
            OnHide();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// OnHide runs only while the object is active in the hierarchy, so a UI that is already
        /// hidden does not get it twice.
        /// </summary>
        public void Destory()
        {
            if (gameObject.activeInHierarchy)
            {
                Hide();
            }
            BeforeDestroy();
            Destroy(gameObject);
        }

        protected Transform GetNodeInUniqueLeafNodeName(string sUniqueLeafNodeName)
        {
            Transform kTransform = GetNodeInUniqueLeafNodeName(transform, sUniqueLeafNodeName);
            return kTransform;
        }

        /// <summary>
        /// Checks the node itself, then kNode.Find, then children depth-first in index order. The
        /// first match wins and null means no match, so with repeated names this order decides the
        /// result.
        /// </summary>
        protected Transform GetNodeInUniqueLeafNodeName(Transform kNode, string sName)
        {
            if (kNode.name == sName)
            {
                return kNode;
            }
            else
            {
                Transform kTransform = kNode.Find(sName);
                if (kTransform != null)
                {
                    return kTransform;
                }
                for(int i = 0; i < kNode.childCount; i++)
                {
                    Transform kChildNode = kNode.GetChild(i);
                    Transform kRet = GetNodeInUniqueLeafNodeName(kChildNode, sName);
                    if (kRet != null)
                    {
                        return kRet;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects in pre-order every node of the subtree, kNode included, whose name contains
        /// sString; an empty string matches all of them.
        /// </summary>
        protected List<Transform> GetNodeNameIncludeString(Transform kNode, string sString)
        {
            List<Transform> kNodeList = new List<Transform>();
            if (kNode.name.Contains(sString))
            {
                kNodeList.Add(kNode);
            }

            for (int i = 0; i < kNode.childCount; i++)
            {
                Transform kChildNode = kNode.GetChild(i);
                List<Transform> kRet = GetNodeNameIncludeString(kChildNode, sString);
                kNodeList.AddRange(kRet);
            }

            return kNodeList;
        }

        protected Vector3 GetUIPlace(Transform kUINode)
        {
            // The result is in screen coordinates, and passing it to SetUIPlace puts the node back
            // where it was.
            Vector3 kPlace = CameraMgr.instance.uiCamera.WorldToScreenPoint(kUINode.position);
            return kPlace;
        }

        protected void SetUIPlace(Transform kUINode, Vector3 kPlace)
        {
            Vector3 kPosition = CameraMgr.instance.uiCamera.ScreenToWorldPoint(kPlace);
            kUINode.position = kPosition;
        }

        /// <summary>
        /// Nodes without a UISprite are skipped, but their children are still visited.
        /// </summary>
        protected void SetSpriteColor(Transform kNode, Color kColor)
        {
            UISprite kSprite = kNode.GetComponent<UISprite>();
            if (kSprite != null)
            {
                kSprite.color = kColor;
            }
            for (int i = 0; i < kNode.childCount; i++)
            {
                Transform kChildNode = kNode.GetChild(i);
                SetSpriteColor(kChildNode, kColor);
            }
        }

        private string GetAssetName(string ResName)
        {
            // E.g. "UI/Effect/Fire.zwres" gives index 9 and Substring(10, 4) = "Fire". The text
            // after the last slash must be longer than the six characters dropped, or Substring
            // throws.
            int nIndex = ResName.LastIndexOf('/');
            return ResName.Substring(nIndex + 1, ResName.Length - nIndex - 7);//去掉zwres后缀
        }

        //加载特效
        protected void LoadEffect(string sEffectPath, GameObject kNode, System.Action<GameObject> OnLoadEffectFinished)
        {
            //加载
            ResMgr.instance.StartLoadBundle(
                sEffectPath,
                delegate()
                {
                    // Runs once the bundle has loaded, and the asset is named after the path's
                    // file name.
                    UnityEngine.Object kEffect = ResMgr.instance.LoadResourceFromBundle(sEffectPath, GetAssetName(sEffectPath), false, typeof(GameObject));
                    // If the target node was destroyed in the meantime, nothing is instantiated
                    // and the callback is not called, but the bundle is still unloaded.
                    if (kNode != null)
                    {
                        //实例化一个特效
                        GameObject kNewEffect = Instantiate(kEffect) as GameObject;
                        // The effect reaches the callback inactive, and the caller decides when to
                        // show it.
                        kNewEffect.SetActive(false);
                        Vector3 effectScale = kNewEffect.transform.localScale;
                        kNewEffect.transform.parent = kNode.transform;
                        //缩放大小不变
                        kNewEffect.transform.localScale = effectScale;
                        kNewEffect.transform.localPosition = Vector3.zero;
                        NGUITools.SetLayer(kNewEffect, 8);
                        OnLoadEffectFinished(kNewEffect);
                    }
                    ResMgr.instance.UnLoadBundle(sEffectPath, false);
                }
                );
        }
    }
}
