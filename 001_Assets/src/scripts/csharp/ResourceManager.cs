/*
 * Loads Unity AssetBundles and audio clips by name and keeps them in dictionaries, with no
 * reference counting: the pool holds one bundle per name, and unloading removes it outright. A
 * loader first stores null under the name. Concurrent requests for that name then spin until the
 * value becomes a bundle or the key disappears. Separate lists track which names are still
 * loading, for GetResInLoadingCount, and which bundles DestroyAllUnUIBundle releases. A
 * loading-state map lets CancelLoadBundle make an in-flight LoadBundle discard its result. A
 * background path loads single assets into their own pool, keyed by the resource name before its
 * first dot.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ResourceManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and exposed through instance; it is null until the component has woken.
        /// </summary>
        private static ResourceManager _singleton;

        public delegate void OnLoadResFinished();

        public enum LoadingState
        {
            LS_ISLOADING, //资源在加载中
            LS_LOADFINISH, //资源加载完成
            LS_CANCELLOAD, //取消加载
        }

        /// <summary>
        /// A key mapped to null means a download for that name is in progress; GetBundle then
        /// returns null.
        /// </summary>
        protected Dictionary<string, AssetBundle> m_AssetBundlePool; //资源池
        /// <summary>
        /// Holds names not containing "UILoading". DestroyAllUnUIBundle unloads each one and clears
        /// the list. A name can appear more than once because every request appends it.
        /// </summary>
        protected List<string> m_unUIAssetBundle;
        /// <summary>
        /// Written only by LoadBundle and CancelLoadBundle; LoadBundleList and the background path
        /// never record a state.
        /// </summary>
        protected Dictionary<string, LoadingState> m_LoadingStateList; //当前资源的加载状态
        protected Dictionary<string, AudioClip> m_SoundClipList; //音乐列表
        /// <summary>
        /// Keyed by the resource name up to its first '.', so "icon.png" and "icon.prefab" share
        /// the key "icon".
        /// </summary>
        protected Dictionary<string, UnityEngine.Object> m_BackgroundLoadAssetsPool; //以加上缩写为key,保存后台加载的资源
        /// <summary>
        /// Drives GetResInLoadingCount. LoadBundle adds only names without "UI", and LoadBundleList
        /// adds every name of its list up front.
        /// </summary>
        protected List<string> m_ResourceInLoadingList; //正在加载中资源

        private void Awake()
        {
            _singleton = this;
            m_AssetBundlePool = new Dictionary<string, AssetBundle>();
            m_unUIAssetBundle = new List<string>();
            m_LoadingStateList = new Dictionary<string, LoadingState>();
            m_SoundClipList = new Dictionary<string, AudioClip>();
            m_BackgroundLoadAssetsPool = new Dictionary<string, UnityEngine.Object>();
            m_ResourceInLoadingList = new List<string>();
        }

        public static ResourceManager instance
        {
            get { return _singleton; }
        }

        //资源加载相关函数
        public void StartLoadBundle(string bundleName, OnLoadResFinished callback)
        {
            // Starts the coroutine immediately; there is no queue in this class.
            StartCoroutine(LoadBundle(bundleName, callback));
        }

        public IEnumerator LoadBundle(string bundleName, OnLoadResFinished OnLoadFinish)
        {
            //判断一下,该Bundle已经进过下载队列而且尚未下载完成，如果m_AssetBundlePool没有资源
            //并且没有进入下载队列会进入下面if，启动下载，反之，如果已进入下载队列，且并未下载完成
            //则会进入else语句，增加次数，然后等待加载
            if (!m_AssetBundlePool.ContainsKey(bundleName))
            {
                //创建key,但是值为空,正在加载中其他加载模块不可访问。
                m_AssetBundlePool.Add(bundleName, null);

                // Any name containing "UI", which includes every "UILoading" name, is left out of
                // the loading count.
                if (!bundleName.Contains("UI"))
                {
                    m_ResourceInLoadingList.Add(bundleName);
                }
                if (!bundleName.Contains("UILoading"))
                {
                    m_unUIAssetBundle.Add(bundleName);
                }

                // Resets to LS_ISLOADING even if an entry remains from an earlier load, so a stale
                // LS_CANCELLOAD cannot discard this download.
                if (m_LoadingStateList.ContainsKey(bundleName))
                {
                    m_LoadingStateList[bundleName] = LoadingState.LS_ISLOADING;
                }
                else
                {
                    //初始化相应Bundle加载状态
                    m_LoadingStateList.Add(bundleName, LoadingState.LS_ISLOADING);
                }
                //创建资源包

                    WWW www = null;

                // A name containing "http" is used as a full URL; any other name is appended to
                // GameConfig.ASSET_PATH.
                if(!bundleName.Contains("http"))
                {
                    www = new WWW (GameConfig.ASSET_PATH + bundleName);
                } else
                {
                    www = new WWW(bundleName);
                }
                // Suspends the coroutine until the download has completed.
                yield return www;

                // Removed on success and on failure alike; removing a name that was never added,
                // such as a "UI" name, does nothing.
                m_ResourceInLoadingList.Remove(bundleName);
                if (www.error != null)
                {
                    Debug.LogError("资源加载失败: " + www.error);
                    // Removing the placeholder ends the wait loops of other requests for this
                    // name, which then stop without calling their callbacks.
                    m_AssetBundlePool.Remove(bundleName);
                    m_LoadingStateList.Remove(bundleName);
                    yield break;
                }

                AssetBundle ass = www.assetBundle;
                www.Dispose();

                if (ass == null)
                {
                    Debug.LogError("资源打包错误: " + bundleName);
                    m_AssetBundlePool.Remove(bundleName);
                    m_LoadingStateList.Remove(bundleName);
                    yield break;
                }

                //检测加载状态，如果是已取消，直接退出当前加载队列。
                if (m_LoadingStateList[bundleName] == LoadingState.LS_CANCELLOAD)
                {
                    DebugConsole.Log("Loading is canceled !!!!!!!!!!!!!!!");
                    ass.Unload(true);
                    m_AssetBundlePool.Remove(bundleName);
                    m_LoadingStateList.Remove(bundleName);
                    yield break;
                }

                // Replacing the null placeholder is what releases requests waiting in the else
                // branch.
                m_AssetBundlePool[bundleName] = ass;
                m_LoadingStateList[bundleName] = LoadingState.LS_LOADFINISH;
            }
            else
            {
                //需要开始加载且正在加载中，等待加载完成
                AssetBundle pending;
                // Loops while the key still maps to null. It exits when the bundle arrives, or
                // when the owner removed the key after a failure or cancel; in that case pending
                // is null and no callback runs.
                while (m_AssetBundlePool.TryGetValue(bundleName, out pending) && pending == null)
                {
                    yield return null;
                }
                if (pending == null)
                {
                    yield break;
                }
            }

            //以防资源在别的加载队列加载完成倒致底层加载队列不为空
            if (OnLoadFinish != null)
            {
                OnLoadFinish();
            }
        }

        //取消加载Bundle
        public void CancelLoadBundle(string bundleName)
        {
            // Takes effect only while LoadBundle is awaiting its download; LoadBundleList never
            // reads this map.
            if (m_LoadingStateList.ContainsKey(bundleName))
            {
                m_LoadingStateList[bundleName] = LoadingState.LS_CANCELLOAD;
            }
        }

        public void StartLoadBundleList(string[] bundleName, OnLoadResFinished callback)
        {
            StartCoroutine(LoadBundleList(bundleName, callback));
        }

        /// <summary>
        /// Every name is added to the loading list first, so GetResInLoadingCount starts at the
        /// list length and drops as each name finishes. On an early exit, RemoveFromLoadingList
        /// strips the remaining names so the count does not stay raised.
        /// </summary>
        public IEnumerator LoadBundleList(string[] bundleNameList, OnLoadResFinished OnLoadFinish)
        {
            //初始化资源列表
            for (int i = 0; i < bundleNameList.Length; i++)
            {
                m_ResourceInLoadingList.Add(bundleNameList[i]);
            }
            for (int i = 0; i < bundleNameList.Length; ++i)
            {
                if (!bundleNameList[i].Contains("UILoading"))
                {
                    m_unUIAssetBundle.Add(bundleNameList[i]);
                }

                if (bundleNameList[i].Contains(".mp3") || bundleNameList[i].Contains(".ogg"))
                {
                    //声音直接下载。
                    if (!m_SoundClipList.ContainsKey(bundleNameList[i]))
                    {
                        WWW www = new WWW(GameConfig.ASSET_PATH + bundleNameList[i]);
                        yield return www;
                        if (www.error != null)
                        {
                            Debug.LogError("资源加载失败: " + www.error);
                            // Passes i, not i + 1, because the current name has not been removed
                            // from the loading list yet.
                            RemoveFromLoadingList(bundleNameList, i);
                            yield break;
                        }
                        AudioClip clip = www.GetAudioClip(false,false);
                        www.Dispose();
                        //加载完成，从正在加载列表中移除
                        if (m_ResourceInLoadingList.Contains(bundleNameList[i]))
                        {
                            m_ResourceInLoadingList.Remove(bundleNameList[i]);
                        }
                        else
                        {
                            Debug.LogError(string.Format("移除资源{0}列表时异常", bundleNameList[i]));
                        }

                        if (clip == null)
                        {
                            Debug.LogError("音乐解析失败: " + bundleNameList[i]);
                            // Passes i + 1 because the current name was already removed above.
                            RemoveFromLoadingList(bundleNameList, i + 1);
                            yield break;
                        }
                        if (!m_SoundClipList.ContainsKey(bundleNameList[i]))
                        {
                            m_SoundClipList.Add(bundleNameList[i], clip);
                        }
                    }
                    else//如果已在列表中，从正在加载资源列表中移除
                    {
                        if (m_ResourceInLoadingList.Contains(bundleNameList[i]))
                        {
                            m_ResourceInLoadingList.Remove(bundleNameList[i]);
                        }
                        else
                        {
                            Debug.LogError(string.Format("移除资源{0}列表时异常", bundleNameList[i]));
                        }
                    }
                }
                else
                {
                    //判断一下,该Bundle已经进过下载队列而且尚未下载完成，如果m_AssetBundlePool没有资源
                    //并且没有进入下载队列会进入下面if，启动下载，反之，如果已进入下载队列，且并未下载完成
                    //则会进入else语句，增加次数，然后等待加载
                    if (!m_AssetBundlePool.ContainsKey(bundleNameList[i]))
                    {
                        m_AssetBundlePool.Add(bundleNameList[i], null);

                        WWW www = null;

                        if (!bundleNameList[i].Contains("ServerList"))
                        {
                            www = new WWW (GameConfig.ASSET_PATH + bundleNameList[i]);
                        }
                        yield return www;

                        //加载完成，从正在加载列表中移除
                        if (m_ResourceInLoadingList.Contains(bundleNameList[i]))
                        {
                            m_ResourceInLoadingList.Remove(bundleNameList[i]);
                        }
                        else
                        {
                            Debug.LogError(string.Format("移除资源{0}列表时异常", bundleNameList[i]));
                        }

                        if (www == null || www.error != null)
                        {
                            Debug.LogError("资源加载失败: " + (www == null ? bundleNameList[i] : www.error));
                            m_AssetBundlePool.Remove(bundleNameList[i]);
                            // Failure ends the whole list without its callback; the names after
                            // this one are cleared from the loading count.
                            RemoveFromLoadingList(bundleNameList, i + 1);
                            yield break;
                        }

                        AssetBundle ass = www.assetBundle;
                        www.Dispose();

                        if (ass == null)
                        {
                            Debug.LogError("资源打包错误: " + bundleNameList[i]);
                            m_AssetBundlePool.Remove(bundleNameList[i]);
                            RemoveFromLoadingList(bundleNameList, i + 1);
                            yield break;
                        }
                        // No loading state is recorded, so CancelLoadBundle has no effect on
                        // bundles loaded through this method.
                        m_AssetBundlePool[bundleNameList[i]] = ass;
                    }
                    else
                    {
                         AssetBundle pending;
                         // Waits for the owning loader. If that loader fails, the key disappears
                         // and the loop ends, and this list goes on to the next name instead of
                         // stopping.
                         while (m_AssetBundlePool.TryGetValue(bundleNameList[i], out pending) && pending == null)
                         {
                             yield return 1;
                         }

                        //加载完成，从正在加载列表中移除
                        if (m_ResourceInLoadingList.Contains(bundleNameList[i]))
                        {
                            m_ResourceInLoadingList.Remove(bundleNameList[i]);
                        }
                        else
                        {
                            Debug.LogError(string.Format("移除资源{0}列表时异常", bundleNameList[i]));
                        }
                    }
                }
            }

            //加载完成，调用相应状态的回调
            if (OnLoadFinish != null)
            {
                OnLoadFinish();
            }
        }

        public AssetBundle GetBundle(string bundName)
        {
            AssetBundle ass;
            // TryGetValue leaves ass null for unknown names, and the value itself is null while a
            // download is in progress.
            m_AssetBundlePool.TryGetValue(bundName, out ass);
            return ass;
        }

        public void UnLoadBundle(string bundleName, bool bValue)
        {
            // One call unloads the bundle for every user and forgets its loading state; bValue
            // goes to AssetBundle.Unload.
            AssetBundle bundle = GetBundle(bundleName);

            if (bundle != null)
            {
                bundle.Unload(bValue);
            }

            m_AssetBundlePool.Remove(bundleName);
            m_LoadingStateList.Remove(bundleName);
        }

        public void DestroyAllUnUIBundle()
        {
            // Each name is unloaded with true, so objects loaded from these bundles are destroyed
            // as well. Duplicate names are harmless because the second call finds nothing to
            // unload.
            for (int i = 0; i < m_unUIAssetBundle.Count; i++)
            {
                UnLoadBundle(m_unUIAssetBundle[i], true);
            }
            m_unUIAssetBundle.Clear();
        }

        //销毁加载过的Bundle
        public void DestroyAllBundle(bool unloadAllLoadRes)
        {
            // Null placeholders are skipped, but their keys are cleared as well, so requests
            // spinning on them stop waiting.
            foreach (var bundle in m_AssetBundlePool)
            {
                if (bundle.Value != null)
                {
                    bundle.Value.Unload(unloadAllLoadRes);
                }
            }
            m_AssetBundlePool.Clear();
            m_LoadingStateList.Clear();

        }

        //isMainAsset为false的话 载入名字为resName的资源，
        //isMainAsset为true 忽略resName 载入default的对象
        public UnityEngine.Object LoadResourceFromBundle(string bundleName, string resName, bool isMainAsset, Type type)
        {
            AssetBundle assetBundle = GetBundle(bundleName);
            if (assetBundle == null)
                return null;
            UnityEngine.Object returnObj;
            if (isMainAsset)
            {
                returnObj = assetBundle.mainAsset;
            }
            else
            {
                // Synchronous load by name and type; it returns null when the bundle holds no
                // matching asset.
                returnObj = assetBundle.Load(resName, type);
            }
            return returnObj;
        }

        //资源释放
        public void UnLoadUnusedRes()
        {
            // Releases assets no longer referenced, then forces a managed garbage collection.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        public void DestroyObj(ref UnityEngine.Object obj)
        {
            // Object.Destroy takes effect at the end of the frame; the ref parameter clears the
            // caller's variable.
            GameObject.Destroy(obj);
            obj = null;
        }

        //获取正在加载中的资源数量
        public int GetResInLoadingCount()
        {
            return m_ResourceInLoadingList.Count;
        }

        private void RemoveFromLoadingList(string[] bundleNameList, int start)
        {
            // Removes the names from index start onward. List.Remove drops one occurrence per
            // call, so copies added by an overlapping list remain counted.
            for (int j = start; j < bundleNameList.Length; j++)
            {
                m_ResourceInLoadingList.Remove(bundleNameList[j]);
            }
        }

        //音频资源
        public Dictionary<string, AudioClip> GetAudioClipList()
        {
            // Returns the cache itself, so a caller's changes alter what later loads see.
            return m_SoundClipList;
        }

        public void ClearAudioClips()
        {
            // Drops the cached references only, so sound names loaded afterwards are downloaded
            // again.
            m_SoundClipList.Clear();
        }

        #region 后台加载

        public void StartBackgroundLoadingResource(string bundleName, string resName, bool saveAssetBundle,
            OnLoadResFinished OnLoadFinish)
        {
            // Starts immediately and does not use the placeholder scheme, so it can run alongside
            // a normal load of the same bundle.
            StartCoroutine(BackgroundLoadBundleResource(bundleName, resName, saveAssetBundle, OnLoadFinish));
        }

        public IEnumerator BackgroundLoadBundleResource(string bundleName, string resName, bool saveAssetBundle,
            OnLoadResFinished OnLoadFinish)
        {
            // Reuses a pooled bundle when one is present. Otherwise, including when the pool holds
            // a placeholder, it downloads its own copy, which joins the pool only if
            // saveAssetBundle is true.
            AssetBundle assetBundle;
            m_AssetBundlePool.TryGetValue(bundleName, out assetBundle);

            if (assetBundle == null)
            {
                WWW www = new WWW(GameConfig.ASSET_PATH + bundleName);
                yield return www;
                if (www.error != null)
                {
                    Debug.LogError("资源加载失败: " + www.error);
                    yield break;
                }
                assetBundle = www.assetBundle;
                www.Dispose();
            }

            if (assetBundle == null)
            {
                Debug.LogError("资源打包错误: " + bundleName);
                yield break;
            }

            //以缩写为key保存
            string[] tempstr = resName.Split('.');
            AssetBundleRequest request = assetBundle.LoadAsync(tempstr[0], typeof (UnityEngine.Object));
            yield return request;

            UnityEngine.Object resObj = request.asset;

            // Yielding the request waits for it to finish, so the asset is stored here; it may be
            // null if the bundle has no asset of that name.
            if (request.isDone)
            {
                m_BackgroundLoadAssetsPool[tempstr[0]] = resObj;
            }

            if (saveAssetBundle)
            {
                // An existing entry under this name is left in place rather than replaced.
                if (!m_AssetBundlePool.ContainsKey(bundleName))
                {
                    m_AssetBundlePool.Add(bundleName, assetBundle);
                }
            }
            else if (GetBundle(bundleName) != assetBundle)
            {
                assetBundle.Unload(false);
            }

            //加载完成的回调
            if (OnLoadFinish != null)
            {
                OnLoadFinish();
            }
        }

        public UnityEngine.Object GetRes(string resName)
        {
            // Applies the same first-dot rule, so "hero" and "hero.prefab" both look up the key
            // "hero".
            string[] tempstr = resName.Split('.');
            UnityEngine.Object go;
            m_BackgroundLoadAssetsPool.TryGetValue(tempstr[0], out go);
            return go;
        }

        public void DestroyBGObj(ref UnityEngine.Object BGObj)
        {
            // The entry is found by the object's own name, then the object is destroyed and the
            // caller's reference is cleared through ref.
            m_BackgroundLoadAssetsPool.Remove(BGObj.name);
            GameObject.Destroy(BGObj);
            BGObj = null;
        }

        #endregion
    }
}
