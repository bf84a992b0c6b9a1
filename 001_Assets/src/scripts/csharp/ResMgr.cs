/*
 * Keeps a pool of downloaded Unity AssetBundles keyed by name, each with a reference count, and a
 * cache of audio clips fetched for names containing .mp3 or .ogg. Requests come in two ways. One
 * is a queue that FixedUpdate drains one batch at a time through StartDownload and OnDownload. The
 * other is coroutines (LoadBundle, LoadBundleList) that run at once. Before fetching, each loader
 * inserts a placeholder entry for the name. A concurrent request for the same name then finds the
 * key and either waits or adds a reference instead of downloading again. UnLoadBundle lowers the
 * count and unloads at zero, and CancelLoadBundle flags an entry so its in-flight loader releases
 * it on completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class ResMgr : MonoBehaviour {
		/// <summary>
		/// Set in Awake and returned by instance, so instance is null until this component has
		/// woken, and a later ResMgr replaces it.
		/// </summary>
		private static ResMgr _singleton = null;

		/// <summary>
		/// Applied to the bundle WWW in OnDownload and LoadBundle; sound downloads and
		/// LoadBundleList leave the WWW default.
		/// </summary>
		public static ThreadPriority threadPriority;
		public delegate void OnLoadResFinished();
		/// <summary>
		/// The enum's default value is LS_ISLOADING, so a freshly created ResAssetBundle counts as
		/// loading until its loader sets LS_LOADFINISH.
		/// </summary>
		public enum LoadingState{
			LS_ISLOADING,//资源在加载中
			LS_LOADFINISH,//资源加载完成
			LS_CANCELLOAD,//取消加载
		}
		public class ResAssetBundle{
			public AssetBundle m_kAssetBundle;
			public LoadingState m_eLoadingState;
			/// <summary>
			/// Starts at 0; a successful first load or a later request for the same name adds one,
			/// and UnLoadBundle subtracts one.
			/// </summary>
			public int m_nBundleTime; //记录资源被引用数量
		}
		//下载资源队列
		public class DownLoadRes{
			internal ResMgr m_Owner;
			/// <summary>
			/// Processed in order; a name containing .mp3 or .ogg is fetched as an audio clip, any
			/// other name as an AssetBundle.
			/// </summary>
			internal string[] m_strBundleNameList;
			internal OnLoadResFinished onLoadResFinished;
		}
		//当前正在下载资源的数量
		public int GetResInLoadingCount() {
			return m_ResourceInLoadingList.Count;
		}

		/// <summary>
		/// Non-null while a queued batch is being processed; FixedUpdate checks it so that only one
		/// batch runs at a time.
		/// </summary>
		protected DownLoadRes m_DownLoadRes = null;
		protected Queue<DownLoadRes> m_DownLoadResQueue; //即将开始下载的资源队列
		protected Dictionary<string, ResAssetBundle> m_AssetBundlePool; //已加入下载池中资源
		protected Dictionary<string, AudioClip> m_SoundClipList; //音乐列表
		/// <summary>
		/// Filled by StartLoadBundleListForLoading and emptied name by name as the loaders finish
		/// each one; GetResInLoadingCount reports its size.
		/// </summary>
		protected List<string> m_ResourceInLoadingList; //未加入下载池的资源

		/// <summary>
		/// The collections are created here, so no load method can be used before this component
		/// has woken.
		/// </summary>
		private void Awake() {
			_singleton = this;
			m_DownLoadResQueue = new Queue<DownLoadRes> ();
			m_AssetBundlePool = new Dictionary<string, ResAssetBundle>();
			m_ResourceInLoadingList = new List<string>();
			m_SoundClipList = new Dictionary<string, AudioClip>();
		}

		/// <summary>
		/// Starts at most one batch. StartDownload dequeues and sets m_DownLoadRes before its first
		/// yield, so the next FixedUpdate already sees it non-null.
		/// </summary>
		private void FixedUpdate() {
			//加载资源
			if (m_DownLoadResQueue.Count != 0 && m_DownLoadRes == null) {
				StartCoroutine ("StartDownload");
			}
		}

		/// <summary>
		/// Clears m_DownLoadRes only once OnDownload has ended, including an early yield break,
		/// which is what lets FixedUpdate start the next queued batch.
		/// </summary>
		private IEnumerator StartDownload() {
			//下载资源
			DownLoadRes toDownload = m_DownLoadResQueue.Dequeue ();
			m_DownLoadRes = new DownLoadRes ();
			m_DownLoadRes = toDownload;
			yield return StartCoroutine ("OnDownload", toDownload);
			m_DownLoadRes = null;
		}

		/// <summary>
		/// Walks the batch's names in order. The first failed download ends the whole batch without
		/// calling its callback, and names already in the pool are waited on rather than fetched
		/// again.
		/// </summary>
		private IEnumerator OnDownload(DownLoadRes toDownload) {
			for (int i = 0; i < toDownload.m_strBundleNameList.Length; i++) {
				if (toDownload.m_strBundleNameList [i].Contains (".mp3") || toDownload.m_strBundleNameList [i].Contains (".ogg")) {
					//声音直接下载。
					if (!m_SoundClipList.ContainsKey (toDownload.m_strBundleNameList [i])) {
						WWW www = new WWW (GameConfig.ASSET_PATH + toDownload.m_strBundleNameList [i]);
						// Polls once per frame instead of blocking the main thread.
						while (!www.isDone) {
							yield return 1;
						}
						if (www.error != null) {
							DebugConsole.LogError ("www create failed: " + www.error);
							yield break;
						}
						AudioClip clip = www.GetAudioClip (false, false);
						www.Dispose ();
						www = null;
						if (clip == null) {
							DebugConsole.Log ("audioClip load faided : " + toDownload.m_strBundleNameList [i]);
							yield break;
						}
						if (!m_SoundClipList.ContainsKey (toDownload.m_strBundleNameList [i])) {
							m_SoundClipList.Add (toDownload.m_strBundleNameList [i], clip);
						}
					} 
				} else {
					//判断一下,该Bundle已经进过下载队列而且尚未下载完成，如果m_AssetBundlePool没有资源
					//并且没有进入下载队列会进入下面if，启动下载，反之，如果已进入下载队列，且并未下载完成
					//则会进入else语句，增加次数，然后等待加载
					if (!m_AssetBundlePool.ContainsKey (toDownload.m_strBundleNameList [i])) {
						ResAssetBundle tempBundle = new ResAssetBundle();
						m_AssetBundlePool.Add (toDownload.m_strBundleNameList [i], tempBundle);

						WWW www = null;
						// A name containing "http" is used as a full URL; any other name is
						// appended to GameConfig.ASSET_PATH.
						if(toDownload.m_strBundleNameList [i].Contains("http"))
						{
							www = new WWW(toDownload.m_strBundleNameList [i]);
						}
						else
						{
							www = new WWW (GameConfig.ASSET_PATH + toDownload.m_strBundleNameList [i]);
						}
						www.threadPriority = threadPriority;
						while (!www.isDone) {
							//如果不等待会冻结游戏，这里也可以降低WWW加载速度
							yield return 1;
						}
						if (www.error != null) {
							DebugConsole.LogError ("www create failed: " + www.error);
							www.Dispose ();
							m_AssetBundlePool.Remove (toDownload.m_strBundleNameList [i]);
							yield break;
						}
						m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_kAssetBundle = www.assetBundle;
						// First reference for this entry: the count goes from 0 to 1.
						m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_nBundleTime++;
						www.Dispose ();
						www = null;
						if (m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_kAssetBundle == null) {
							DebugConsole.Log ("assetBundle load failed : " + toDownload.m_strBundleNameList [i]);
							yield return 3;
						}

						//检测加载状态，如果是已取消，直接退出当前加载队列。
						if (m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_eLoadingState == LoadingState.LS_CANCELLOAD) {
							DebugConsole.Log ("Loading is canceled !!!!!!!!!!!!!!!");
							m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_nBundleTime--;
							//如果被取消了登录则需要释放前面加载的bundle
							if( m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_nBundleTime <= 0)
							{
								if (m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_kAssetBundle != null)
									m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_kAssetBundle.Unload (true);
								m_AssetBundlePool.Remove (toDownload.m_strBundleNameList [i]);
							}
							yield break;
						}
						m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_eLoadingState = LoadingState.LS_LOADFINISH;
					} else {
						ResAssetBundle loadingBundle = null;
						m_AssetBundlePool.TryGetValue (toDownload.m_strBundleNameList [i], out loadingBundle);
						// Waits while the entry has no bundle, is not finished and is still in the
						// pool; a failed or cancelled owner removing the entry also ends the wait.
						while(loadingBundle.m_kAssetBundle == null && loadingBundle.m_eLoadingState != LoadingState.LS_LOADFINISH && m_AssetBundlePool.ContainsValue (loadingBundle))
						{
							yield return 1;
						}
						// No bundle after waiting means the owning loader failed or was cancelled,
						// so this batch stops without its callback.
						if (loadingBundle.m_kAssetBundle == null) {
							yield break;
						}
						m_AssetBundlePool [toDownload.m_strBundleNameList [i]].m_nBundleTime++;
					}
				}
			}
			// Reached only when every name in the batch was loaded or already present.
			if(toDownload.onLoadResFinished != null)
			{
				toDownload.onLoadResFinished ();
			}
		}

		public static ResMgr instance{
			get{ 
				return _singleton;
			}
		}
	// Downloading single res.
	public void StartLoadBundle(string bundleName , OnLoadResFinished callback)
	{
		// Wraps a single name in a one-element batch; it starts on a later FixedUpdate, not
		// immediately.
		DownLoadRes toDownload = new DownLoadRes ();
		string[] bundleNameList = { bundleName };
		toDownload.m_strBundleNameList = bundleNameList;
		toDownload.m_Owner = this;
		toDownload.onLoadResFinished = callback;
		m_DownLoadResQueue.Enqueue (toDownload);
	}
	/// <summary>
	/// Runs as soon as it is started, outside the FixedUpdate queue. It shares the pool and
	/// coordinates with queued batches only through the placeholder entry and the loading state.
	/// </summary>
	public IEnumerator LoadBundle(string bundleName, OnLoadResFinished OnLoadFinish)
	{
		//判断一下,该Bundle已经进过下载队列而且尚未下载完成，如果m_AssetBundlePool没有资源
		//并且没有进入下载队列会进入下面if，启动下载，反之，如果已进入下载队列，且并未下载完成
		//则会进入else语句，增加次数，然后等待加载
		if (!m_AssetBundlePool.ContainsKey (bundleName)) {

			ResAssetBundle temp = new ResAssetBundle();
			m_AssetBundlePool.Add (bundleName, temp	);
	
			//创建资源包
			WWW www = null;
			if(!bundleName.Contains("http")){
				www = new WWW (GameConfig.ASSET_PATH + bundleName);

			}else{
				www = new WWW (bundleName);
			}
			www.threadPriority = threadPriority;
			//如果不等待会冻结游戏
			while (!www.isDone) {
				yield return 1;
			}

			// The name leaves the loading list whether or not the download succeeded.
			m_ResourceInLoadingList.Remove(bundleName);
			if (www.error != null) {
				DebugConsole.LogError("www create failed: " + www.error);
				www.Dispose();
				m_AssetBundlePool.Remove (bundleName);
				yield break;
			}

			m_AssetBundlePool [bundleName].m_kAssetBundle = www.assetBundle;
			m_AssetBundlePool [bundleName].m_nBundleTime++;
			www.Dispose();
			www = null;
			if (m_AssetBundlePool [bundleName].m_kAssetBundle == null) {
				DebugConsole.Log("assetBundle load failed : " + bundleName);
				yield return 3;
			}

			//检测加载状态，如果是已取消，直接退出当前加载队列。
			if (m_AssetBundlePool [bundleName].m_eLoadingState == LoadingState.LS_CANCELLOAD) {
				DebugConsole.Log ("Loading is canceled !!!!!!!!!!!!!!!");
				m_AssetBundlePool [bundleName].m_nBundleTime--;
				//如果被取消了登录则需要释放前面加载的bundle
				if(m_AssetBundlePool [bundleName].m_nBundleTime <= 0)
				{
					if (m_AssetBundlePool [bundleName].m_kAssetBundle != null)
						m_AssetBundlePool [bundleName].m_kAssetBundle.Unload (true);
					m_AssetBundlePool.Remove (bundleName);
				}
				yield break;
			}
			m_AssetBundlePool[bundleName].m_eLoadingState = LoadingState.LS_LOADFINISH;
		} else {
			// Adds a reference at once, even before the bundle exists. If the owning loader is
			// still in progress, this call returns without calling OnLoadFinish.
			m_AssetBundlePool [bundleName].m_nBundleTime++;
			//需要开始加载且正在加载中
			if (m_AssetBundlePool [bundleName].m_eLoadingState == LoadingState.LS_ISLOADING) {
				yield break;
			}
		}

		if(OnLoadFinish != null)
		{
			OnLoadFinish();
		}
	}

		//取消加载Bundle
		public void CancelLoadBundle(string bundleName)
		{
			// Only flags the entry; the loader that created it checks the flag after its download
			// and releases the bundle there. Names not in the pool are ignored.
			if(m_AssetBundlePool.ContainsKey(bundleName))
			{
				m_AssetBundlePool[bundleName].m_eLoadingState = LoadingState.LS_CANCELLOAD;
			}
		}

	public void StartLoadBundleList(string[] bundleName , OnLoadResFinished callback)
	{
		DownLoadRes toDownload = new DownLoadRes ();
		// The caller's array is stored as given and read later when the batch runs.
		toDownload.m_strBundleNameList = bundleName;
		toDownload.m_Owner = this;
		toDownload.onLoadResFinished = callback;
		m_DownLoadResQueue.Enqueue (toDownload);
	}
	//DownloadBundles
	public void StartLoadBundleListForLoading(string[] bundleName , OnLoadResFinished callback)
	{
		//在开始加载资源列表前
		m_ResourceInLoadingList.Clear ();
		// The list was cleared just above, so GetResInLoadingCount reflects only this call. For
		// example, 3 names start the count at 3, and it falls as each name completes or fails.
		for (int i = 0; i < bundleName.Length; ++i) {
			m_ResourceInLoadingList.Add (bundleName[i]);
		}
		// Runs directly rather than through the FixedUpdate queue.
		StartCoroutine(LoadBundleList(bundleName, callback));

	}
	/// <summary>
	/// Unlike OnDownload, removes each name from m_ResourceInLoadingList as it completes, and never
	/// checks the cancel flag.
	/// </summary>
	public IEnumerator LoadBundleList(string[] bundleNameList, OnLoadResFinished OnLoadFinish)
	{
		for(int i = 0; i < bundleNameList.Length; i++)
		{
			if(bundleNameList[i].Contains(".mp3") || bundleNameList[i].Contains(".ogg"))
			{
				//声音直接下载。
				if(!m_SoundClipList.ContainsKey(bundleNameList[i]))
				{
					WWW www = new WWW (GameConfig.ASSET_PATH + bundleNameList [i]);
					while (!www.isDone) {
						yield return 1;
					}
					if (www.error != null) {
						DebugConsole.LogError ("www create failed: " + www.error);
						yield break;
					}
					AudioClip clip = www.GetAudioClip (false,false);
					www.Dispose();
					www = null;
					m_ResourceInLoadingList.Remove (bundleNameList [i]);
					if (clip == null) {
						DebugConsole.Log ("audioClip load faided : " + bundleNameList [i]);
						yield break;
					}
					if (!m_SoundClipList.ContainsKey (bundleNameList [i])) {
						m_SoundClipList.Add (bundleNameList [i], clip);
					}
				}
				else{
					//在资源队列当中移除
					m_ResourceInLoadingList.Remove(bundleNameList [i]);
				}
			}
			else
			{
				//判断一下,该Bundle已经进过下载队列而且尚未下载完成，如果m_AssetBundlePool没有资源
				//并且没有进入下载队列会进入下面if，启动下载，反之，如果已进入下载队列，且并未下载完成
				//则会进入else语句，增加次数，然后等待加载
				if (!m_AssetBundlePool.ContainsKey (bundleNameList [i])) {
					ResAssetBundle temp = new ResAssetBundle();
					m_AssetBundlePool.Add (bundleNameList [i], temp);

					WWW www = null;

					// Names containing "ServerList" get no WWW, and the null check below treats
					// this as a failure that ends the list.
					if(!bundleNameList[i].Contains("ServerList"))
					{
						www = new WWW (GameConfig.ASSET_PATH + bundleNameList[i]);
					}
					while (www != null && !www.isDone) {
						//如果不等待会冻结游戏
						yield return 1;
					}
					m_ResourceInLoadingList.Remove (bundleNameList [i]);
					if (www == null || www.error != null) {
						DebugConsole.LogError ("www create failed: " + (www == null ? bundleNameList [i] : www.error));
						if (www != null) www.Dispose();
						m_AssetBundlePool.Remove (bundleNameList [i]);
						yield break;
					}
					m_AssetBundlePool [bundleNameList [i]].m_kAssetBundle = www.assetBundle;
					m_AssetBundlePool [bundleNameList [i]].m_nBundleTime++;
					www.Dispose();
					www = null;
					if (m_AssetBundlePool [bundleNameList [i]].m_kAssetBundle == null) {
						DebugConsole.Log ("assetBundle load failed : " + bundleNameList [i]);
						yield return 3;
					}
					// Set even when the bundle came back null, which lets waiters leave their loop
					// and then stop on the null bundle.
					m_AssetBundlePool [bundleNameList [i]].m_eLoadingState = LoadingState.LS_LOADFINISH;
				} else {
					ResAssetBundle loadingBundle = null;
					// Another loader owns this entry; wait for it, then add a reference.
					m_AssetBundlePool.TryGetValue (bundleNameList [i], out loadingBundle);
					while(loadingBundle.m_kAssetBundle == null && loadingBundle.m_eLoadingState != LoadingState.LS_LOADFINISH && m_AssetBundlePool.ContainsValue (loadingBundle))
					{
						yield return 1;
					}
					if (loadingBundle.m_kAssetBundle == null) {
						m_ResourceInLoadingList.Remove(bundleNameList [i]);
						yield break;
					}

					m_AssetBundlePool [bundleNameList[i]].m_nBundleTime++;
					//在资源队列当中移除
					m_ResourceInLoadingList.Remove(bundleNameList [i]);
				}
			}
			
		}

		//加载完成，调用相应状态的回调
		if(OnLoadFinish != null)
		{
			OnLoadFinish();
		}
	}
	
	/// <summary>
	/// Returns null both for unknown names and for placeholders whose download has not finished.
	/// </summary>
	public AssetBundle GetBundle(string bundName)
	{
		ResAssetBundle Assets = null;
		m_AssetBundlePool.TryGetValue (bundName, out Assets);
		if(Assets != null)
			{
				return Assets.m_kAssetBundle;
			}
		return null;
	}

	/// <summary>
	/// Lowers the reference count and unloads only when the count reaches 0 or below and a bundle
	/// object exists. For example, 2 → 1 keeps the bundle and 1 → 0 unloads and removes it. A
	/// placeholder that is still loading keeps its entry with the lowered count. isValue goes to
	/// AssetBundle.Unload, where true also destroys objects loaded from the bundle.
	/// </summary>
	public void UnLoadBundle(string bundleName, bool isValue = false)
	{
		ResAssetBundle bundle = null;
		m_AssetBundlePool.TryGetValue (bundleName, out bundle);
		if(bundle != null)
		{
			bundle.m_nBundleTime--;
			AssetBundle target = bundle.m_kAssetBundle;
			if(target != null && bundle.m_nBundleTime <= 0)
			{
				target.Unload(isValue);
				m_AssetBundlePool.Remove(bundleName);
			}
		}
	}

	public void UnLoadBundleList(string[] bundleNameList, bool isValue)
	{
		for(int i = 0; i < bundleNameList.Length; i++)
		{
				UnLoadBundle(bundleNameList[i], isValue);
		}
	}

	/// <summary>
	/// Unloads every loaded bundle whatever its reference count and empties the pool.
	/// </summary>
	public void DestroyAllBundle(bool unloadAllLoadRes)
	{
		foreach(var bundle in m_AssetBundlePool)
		{
			if(bundle.Value!=null)
			{
				AssetBundle bundr=bundle.Value.m_kAssetBundle;
				if(bundr!=null)
				{
					bundle.Value.m_kAssetBundle.Unload (unloadAllLoadRes);
				}
			}
		}
		m_AssetBundlePool.Clear ();

	}

	//isMainAsset为false的话 载入名字为resName的资源，
	//isMainAsset为true 忽略resName 载入default的对象
	public UnityEngine.Object LoadResourceFromBundle(string bundleName, string resName, bool isMainAsset, Type type)
	{
		// Returns null when the bundle is absent or still loading.
		AssetBundle assetBundle = GetBundle (bundleName);
		if(assetBundle == null)
			return null;
		UnityEngine.Object returnObj;
		if (isMainAsset) 
		{
			returnObj = assetBundle.mainAsset;
		} 
		else 
		{
			// Reads request.asset straight after starting LoadAsync. If that gives null, it falls
			// back to the bundle's main asset and logs the bundle name and the main asset's name.
			AssetBundleRequest request = assetBundle.LoadAsync(resName,type);
			returnObj = request.asset;
			//标题命名与控件的名字冲突出问题
			if(returnObj == null)
			{
				returnObj = assetBundle.mainAsset;
				DebugConsole.Log("错误："+bundleName);
				DebugConsole.Log("正确："+ assetBundle.mainAsset.name);
			}
		}
		return returnObj;

	}

	public void UnLoadUnusedRes()
	{
		// Releases assets no longer referenced, then forces a managed garbage collection.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}

	public void DestroyObj(ref UnityEngine.Object obj)
	{
		// Object.Destroy takes effect at the end of the frame; the ref parameter clears the
		// caller's variable.
		GameObject.Destroy (obj);
		obj = null;
	}

	// Sound.
	public Dictionary<string , AudioClip> GetAudioClipList()
	{
		// Returns the cache itself, so a caller's changes alter what later loads see.
		return m_SoundClipList;
	}
	public void ClearAudioClips()
	{
		// Drops the cached references only, so sound names loaded afterwards are downloaded again.
		m_SoundClipList.Clear ();
	}

	public void DownLoadQueue(string[] bundleNameList, OnLoadResFinished OnLoadFinish)
	{
			// Enqueues a batch exactly as StartLoadBundleList does; it runs on a later
			// FixedUpdate.
			DownLoadRes toDownload = new DownLoadRes ();
			toDownload.m_Owner = this;
			toDownload.m_strBundleNameList = bundleNameList;
			toDownload.onLoadResFinished = OnLoadFinish;
			m_DownLoadResQueue.Enqueue (toDownload);
	}
	}
}
