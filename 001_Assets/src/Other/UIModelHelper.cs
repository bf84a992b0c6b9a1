/*
 * Prepares entity models for UI display. LoadEntityModel checks which entity templates already
 * exist under the client's template root. For the missing ones it gathers each template's precache
 * resources, reference-counts them in a shared dictionary and asks ResMgr to load the bundles.
 * Requests wait in a queue; OnLoadFinished takes the oldest, builds its templates unless it was
 * cancelled, drops its resource references, fires its callback and then unloads each bundle whose
 * count is zero or less. CancelLoadEntity marks a request and drops its references, but leaves the
 * queue entry for OnLoadFinished to pop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIModelHelper : Singleton<UIModelHelper>
    {
        //monster npc 模型
        private EntityTemplateTable m_kEntityTemplateTable = null;
        /// <summary>
        /// The callback receives the full list of names passed to LoadEntityModel, not only the
        /// ones that had to be loaded.
        /// </summary>
        public delegate void FuncLoadModelFinished(List<string> strEntityName);

        public class LoadModelRes
        {
            public string ResName;
            /// <summary>
            /// Counts the queued requests that still hold this resource; ReleaseUnuseRes unloads
            /// the bundle once the count is zero or less.
            /// </summary>
            public int RefCount;
        }

        public enum ModelLoadState
        {
            Loading,
            Cancel,
            Loaded
        }
        public class LoadModelInfo
        {
            public FuncLoadModelFinished FuncCallback;
            public List<string> EntityNameList = new List<string>();
            public ModelLoadState LoadState;
            public List<LoadModelRes> LoadResList = new List<LoadModelRes>();
        }

        /// <summary>
        /// Keyed by resource name and shared across requests, so two requests that need the same
        /// bundle share one LoadModelRes and its count.
        /// </summary>
        private Dictionary<string, LoadModelRes> m_LoadResNameDic = new Dictionary<string, LoadModelRes>();

        /// <summary>
        /// Pending requests in submission order. OnLoadFinished always handles index 0, so bundle
        /// loads must complete in the order they were started.
        /// </summary>
        private List<LoadModelInfo> m_LoadModelInfoList = new List<LoadModelInfo>();
    
        public UIModelHelper()
        {
            Init();
        }

        public void Init()
        {
            m_kEntityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);         
        }

        /// <summary>
        /// Empties the queue only; counts in m_LoadResNameDic stay as they are, and later
        /// OnLoadFinished calls find no request and just run ReleaseUnuseRes.
        /// </summary>
        public void Release()
        {
            m_LoadModelInfoList.Clear();
        }

       
        /// <summary>
        /// Matches by reference, so an object not in the queue, such as one returned already
        /// Loaded, is ignored. The entry stays queued so its later completion still pops it, and
        /// OnLoadFinished skips Cancel entries, so the references are not returned twice.
        /// </summary>
        public void CancelLoadEntity(LoadModelInfo loadInfo)
        {
            for (int i = 0; i < m_LoadModelInfoList.Count; i++)
            {
                if (m_LoadModelInfoList[i] == loadInfo)
                {
                    m_LoadModelInfoList[i].LoadState = ModelLoadState.Cancel;
                    for (int j = 0; j < m_LoadModelInfoList[i].LoadResList.Count; j++ )
                    {
                        m_LoadModelInfoList[i].LoadResList[j].RefCount = m_LoadModelInfoList[i].LoadResList[j].RefCount - 1;
                    }
                  
                    break;
                }
            }
        }

        public LoadModelInfo LoadEntityModel(List<string> entityNameList,FuncLoadModelFinished callback)
        {
           
            LoadModelInfo loadInfo = new LoadModelInfo();
            loadInfo.FuncCallback = callback;
            loadInfo.EntityNameList.AddRange(entityNameList);
            loadInfo.LoadState = ModelLoadState.Loading;

            List<string> subEntityNameList = new List<string>();
            for(int i = 0 ; i < entityNameList.Count;i++)
            {
                // GetEntityGameObject returns a fresh clone when the template exists, so this
                // probe destroys it at once; only names with no template yet go into
                // subEntityNameList.
                GameObject entityObj = GetEntityGameObject(entityNameList[i]);
                if (entityObj == null)
                {
                    subEntityNameList.Add(entityNameList[i]);
                }
                else
                {
                    GameObject.DestroyImmediate(entityObj);
                }
            }

            // Every template already exists: the callback runs synchronously and the request is
            // never queued or counted.
            if (subEntityNameList.Count == 0)
            {
                callback(entityNameList);
                loadInfo.LoadState = ModelLoadState.Loaded;
                return loadInfo;
            }


            // Queued before the load starts so OnLoadFinished can find it. Resources are then
            // gathered for every name, including names whose template already exists.
            m_LoadModelInfoList.Add(loadInfo);

            List<string> preCacheResList = new List<string>();

            for (int i = 0; i < entityNameList.Count; i++)
            {
                EntityTemplate kEntityTemplate = m_kEntityTemplateTable.GetEntityTemplate(entityNameList[i]);
                if (kEntityTemplate == null)
                {
                    DebugConsole.LogError("cant find EntityTemplate Name:" + entityNameList[i]);
                    continue;
                }

                Dictionary<string, AfterPrecacheOperateType> dicPrecacheRes = new Dictionary<string, AfterPrecacheOperateType>();
                // Only the dictionary keys, the resource names, are kept; their
                // AfterPrecacheOperateType values are not used here.
                kEntityTemplate.GetPrecacheResource(dicPrecacheRes);
                preCacheResList.AddRange(dicPrecacheRes.Keys);
            }

            List<string> needLoadRes = new List<string>();

            // A name listed twice, by one template or by several, raises the count twice and
            // appears twice in LoadResList, so the later decrements balance it. For example, two
            // entities sharing bundle X give X a count of 2 from this request, and that count
            // returns to 0 when the request finishes or is cancelled.
            for (int i = 0; i < preCacheResList.Count; i++)
            {
                // Null or empty names are skipped, so they are neither counted nor loaded.
                if (!string.IsNullOrEmpty(preCacheResList[i]))
                {
                    LoadModelRes res = null;
                    if (m_LoadResNameDic.ContainsKey(preCacheResList[i]))
                    {
                        res = m_LoadResNameDic[preCacheResList[i]];
                        res.RefCount = res.RefCount + 1;

                    }
                    else
                    {
                        res = new LoadModelRes();
                        res.ResName = preCacheResList[i];
                        res.RefCount = 1;
                        m_LoadResNameDic[preCacheResList[i]] = res;

                    }
                    loadInfo.LoadResList.Add(res);
                    needLoadRes.Add(preCacheResList[i]);
                }
          
            }

            string[] preCacheBundleResList = new string[needLoadRes.Count];
            needLoadRes.CopyTo(preCacheBundleResList, 0);

            // OnLoadFinished is the completion callback, and it is not told which request
            // finished.
            ResMgr.instance.StartLoadBundleList(preCacheBundleResList, OnLoadFinished);

            return loadInfo;
            
        }

   

        public void OnLoadFinished()
        {
            // An empty queue, for instance after Release, skips straight to unloading.
            if (m_LoadModelInfoList.Count > 0)
            {

                if (m_LoadModelInfoList[0].LoadState != ModelLoadState.Cancel)
                {
                    for (int i = 0; i < m_LoadModelInfoList[0].EntityNameList.Count;i++)
                    {
                        EntityTemplate kEntityTemplate = m_kEntityTemplateTable.GetEntityTemplate(m_LoadModelInfoList[0].EntityNameList[i]);
                        // Probes again because templates may have appeared meanwhile; only the
                        // missing ones are generated by the world.
                        GameObject entityObj = GetEntityGameObject(m_LoadModelInfoList[0].EntityNameList[i]);
                        if (null == entityObj)
                        {
                            GameClient.Instance.p_kWorld.GenerateEntityGameObjectInstance(kEntityTemplate);
                        }
                        else
                        {
                            GameObject.DestroyImmediate(entityObj);
                        }
                      
                    }

                    // Gives back this request's references; a cancelled request already did this
                    // in CancelLoadEntity.
                    for (int i = 0; i < m_LoadModelInfoList[0].LoadResList.Count;i++ )
                    {
                        m_LoadModelInfoList[0].LoadResList[i].RefCount = m_LoadModelInfoList[0].LoadResList[i].RefCount - 1;
                        
                    }

                    m_LoadModelInfoList[0].FuncCallback(m_LoadModelInfoList[0].EntityNameList);
                }

                // Cancelled requests are popped too, so the queue moves on by one entry per
                // completion whatever the state.
                m_LoadModelInfoList[0].LoadState = ModelLoadState.Loaded;
                m_LoadModelInfoList.RemoveAt(0);
                
            }
            // Runs on every completion, so bundles freed by finished or cancelled requests are
            // unloaded here.
            ReleaseUnuseRes();
           
        }

        public void ReleaseUnuseRes()
        {
            List<string> unuseResList = new List<string>();

            // Names are collected first and removed after the loop, because changing a Dictionary
            // while enumerating it throws InvalidOperationException.
            foreach (LoadModelRes res in m_LoadResNameDic.Values)
            {
                if (res.RefCount <= 0)
                {
                    unuseResList.Add(res.ResName);
                    ResMgr.instance.UnLoadBundle(res.ResName, false);
                }
            }

            for (int i = 0; i < unuseResList.Count; i++)
            {
                m_LoadResNameDic.Remove(unuseResList[i]);
            }
        }

        public void ReleaseEntityTemplate(List<string> entityNameList)
        {
            // Destroys the template objects themselves. Object.Destroy is deferred to the end of
            // the frame, so GetEntityGameObject can still find them within the same frame.
            Transform root = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");
            if (root != null)
            {
                for (int i = 0 ; i < entityNameList.Count;i++)
                {
                    Transform child = root.FindChild(entityNameList[i]);
                    if(null != child)
                    {
                        UnityEngine.Object.Destroy(child.gameObject);
                    }
                }
            }

        }

        /// <summary>
        /// Returns a new clone of the named template, or null when the root or the child is
        /// missing; the caller owns the clone and must destroy it.
        /// </summary>
        public GameObject GetEntityGameObject(string strEntityName)
        {
            GameObject entityObj = null;
            Transform root = GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet");
            if(root != null)
            {
                Transform child = root.FindChild(strEntityName);
                if(null != child)
                {
                    entityObj = UnityEngine.Object.Instantiate(child.gameObject) as GameObject;
                    entityObj.transform.localPosition = new Vector3(0f,9000f,0f);
				    // If the clone has a "Particle System" node, that node must carry a
				    // ParticleSystem component, and its renderer material's shader is swapped for
				    // the one found as "CharacterEx".
				    Transform particleNode = TransformHelper.GetNode(entityObj.transform, "Particle System");
				    if (null != particleNode)
				    {
                        ParticleSystem ps = particleNode.GetComponent<ParticleSystem>();
					    Shader sss = Shader.Find("CharacterEx");
                        ps.renderer.material.shader = sss;
				    }
                }
                
            }

            return entityObj;
        }


     
    }
}
