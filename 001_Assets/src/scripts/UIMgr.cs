/*
 * Opens, hides, closes and preloads game UI panels that live as children of a "UI" object under
 * GameClient. Each panel is found by its type name and loaded from the bundle path held in the
 * panel type's static assetUrl field. ShowUi, CreateAndSendMessage and LoadUi all lead through
 * LoadUi or OnLoadFinish into InstantiateUi, which builds the panel and calls ShowUI; closing goes
 * through DestoryUI plus bundle unloading. Fixed name lists decide which panels get the shared
 * backgroundGuard, hide the city bottom panel, switch off the scene camera or show the
 * UIZhedangtiao object. m_UIOnLoadList keeps the CenterFlower spinner visible until no panel is
 * still loading, while m_UIPrecacheList holds prefabs whose bundles outlive their panels.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;

namespace AssemblyCSharp
{
    /// <summary>
    /// Component reached through the static instance property. Lookups go through GameClient's
    /// transform and its "UI" child, so that object must exist before any panel method runs.
    /// </summary>
    public class UIMgr : MonoBehaviour
    {
        /// <summary>
        /// Assigned only in Awake and read through instance, so it is null for callers that run
        /// before this component has woken.
        /// </summary>
        private static UIMgr _singleton;

        /// <summary>
        /// Type names of panels that get the shared backgroundGuard when shown
        /// (SetUIGuard&lt;T&gt;) and lose it when closed (DescoryUIGuard&lt;T&gt;). Entries are
        /// compared both with typeof(T).Name and with GameObject names. This works because
        /// InstantiateUi names each panel after its type. CheckUIEffect and ChangeUISetCityButton
        /// also use the list to decide whether a guard may stay.
        /// </summary>
        private List<string> m_guardUiList = new List<string>()
        {
            typeof(UISelectDungeonPanel).Name,   //!< 副本界面
            typeof(UISystemConfig).Name,         //!< 系统设置
            typeof(UICharacter).Name,            //!< 人物界面
            typeof(UIQuest).Name,                //!< 任务界面

            typeof(UISkill).Name, 		  //!< 技能界面
            typeof(UIQiangHua).Name,      //!< 强化界面
            typeof(UIMoHun).Name,         //!< 魔魂铸造界面
            typeof(UIGem).Name,			  //!< 宝石界面
            typeof(UIYuanLing).Name,	//!< 元灵界面

            typeof(UIShop).Name ,	      //!< 购买界面
            typeof(UIBuildEquipment).Name, //!< 打造界面
            typeof(UINovice).Name			//!< 新手七天登录界面

            ,typeof(UIHuaMo).Name          //!< 画魔
            ,typeof(UIBangPai).Name        //!< 帮派
            ,typeof(UIFriend).Name         //!< 好友
            ,typeof(UIChat).Name           //!< 聊天
            
            ,typeof(UIImmortalTree).Name   //!< 摇钱树
            ,typeof(UIExchange).Name

            ,typeof(UIQuickBuy).Name	   //!< 魅影珊瑚树

            ,typeof(UIPaiHangBang).Name		    //!< 排行榜界面

            ,typeof(UIJiangLi).Name				//!< 奖励界面

            ,typeof(UIVip).Name					//!< Vip

            ,typeof(UIGemShop).Name							//!< 宝石商店

            ,typeof(UIMoHunInfo).Name							//!< 魔魂购买

            ,typeof(UIGod).Name                     //!< 仙栏  

            ,typeof(UIXinFa).Name                     //!< 心法  

            ,typeof(UIActivity).Name                     //!< 活动
            ,typeof(UIFourPhaseTurnCard).Name                     //!< 四期翻牌
            ,typeof(UIZombieCounterAttackActivityEntryPanel).Name      //!< 绝地反击入口
            ,typeof(UIEscortLoginPanel).Name      //!< 护送师
        ,typeof(UIRecharge).Name                //!< 商城
        ,typeof(UIShouChong).Name               //!< 首充   
        ,typeof(UIMailbox).Name                 //!< 邮箱
        
            ,typeof(UINineSword).Name           //!< 九剑寰天（梦幻仙境）

            ,typeof(UIAnnouncement).Name            //!< 游戏公告


            ,typeof(UIHint).Name                       //!<悟道界面
            
        };

        /// <summary>
        /// 需要关闭城市按钮界面的列表
        /// </summary>
        private List<string> m_SetCityBottonUIList = new List<string>()
        {
            typeof(UISelectDungeonPanel).Name,   //!< 副本界面
            typeof(UISystemConfig).Name,         //!< 系统设置
            typeof(UICharacter).Name,            //!< 人物界面
            typeof(UIQuest).Name,                //!< 任务界面

            typeof(UISkill).Name, 		  //!< 技能界面
            typeof(UIQiangHua).Name,      //!< 强化界面
            typeof(UIMoHun).Name,         //!< 魔魂铸造界面
            typeof(UIGem).Name,			  //!< 宝石界面
            typeof(UIYuanLing).Name,	//!< 元灵界面

            typeof(UIShop).Name,	      //!< 购买界面
        
            typeof(UINpcDialogue).Name,   //!< NPC对话界面
            
            typeof(UIFriend).Name,        //!< 好友
        
            typeof(UIHuaMo).Name,        //!< 画魔
            typeof(UIBangPai).Name     //!< 帮派

            ,typeof(UIChat).Name         //!< 聊天
            
            ,typeof(UIImmortalTree).Name  //!< 摇钱树
            ,typeof(UIExchange).Name
            
            ,typeof(UIQuickBuy).Name	  //!< 魅影珊瑚树

            ,typeof(UIPaiHangBang).Name	  //!< 排行榜界面

            ,typeof(UIJiangLi).Name		  //!< 奖励界面
            
            ,typeof(UIVip).Name			  //!< vip界面

            ,typeof(UIGemShop).Name			//!< 宝石商店布局

            ,typeof(UIXinFa).Name			//!< 心法界面

            ,typeof(UIGod).Name             //!< 仙栏

            ,typeof(UIBuildEquipment).Name  //!< 打造界面

            ,typeof(UIActivity).Name                     //!< 活动
            ,typeof(UIFourPhaseTurnCard).Name            //!< 四期翻牌
            ,typeof(UIZombieCounterAttackActivityEntryPanel).Name      //!< 绝地反击入口
            ,typeof(UIEscortLoginPanel).Name      //!< 护送师

        ,typeof(UIRecharge).Name                //!< 商城
        ,typeof(UIShouChong).Name               //!< 首充   
        ,typeof(UIMailbox).Name                 //!< 邮箱
 
            ,typeof(UINineSword).Name           //!< 九剑寰天（梦幻仙境）

            ,typeof(UIAnnouncement).Name            //!< 游戏公告

            ,typeof(UIHint).Name                        //!< 悟道界面

        };

        /// <summary>
        /// Names that SetUICamera leaves alone even though they are also in m_SetCityBottonUIList,
        /// so closing these panels never toggles the scene camera.
        /// </summary>
        private List<string> m_ExceptList = new List<string>()
        {
            typeof(UINpcDialogue).Name,   //!< NPC对话界面

            typeof(UISystemConfig).Name,  //!< 系统设置

            typeof(UIHint).Name,        //!< 悟道界面
        };

        //!< 判断打开某个ui时遮挡条哪些界面需要出现
        private List<string> m_ZheDangTiaoExceptList = new List<string>()
        {
            typeof(UINpcDialogue).Name,   //!< NPC对话界面
            
            typeof(UIHint).Name,        //!< 悟道界面
        };

        /// <summary>
        /// Set in Awake when the screen is narrower than the design aspect ratio. InstantiateUi and
        /// LoadZheDangTiao then use FixedWidth scaling instead of FixedSize.
        /// </summary>
        private bool mFixedWidth;

        /// <summary>
        /// While true, SetCenterFlower returns at once, so every loading path leaves the spinner in
        /// whatever state it already has.
        /// </summary>
        public bool IsMyControl;

        /// <summary>
        /// Keyed by bundle path. A null value means AddPrecacheUIList has claimed the path but its
        /// prefab has not arrived yet. LoadUi only uses entries whose value is non-null. CloseUi,
        /// CloseAll and CloseAllExcept test only the key when deciding to keep the bundle loaded.
        /// </summary>
        private Dictionary<string, UnityEngine.Object> m_UIPrecacheList;

        /// <summary>
        /// Panels that OnGameWorldStateChange keeps and shows when a scene of the given world type
        /// becomes ready. Only TOWN and DUNGEON are filled.
        /// </summary>
        private Dictionary<WorldType, List<System.Type>> m_kOpenUITable;

        //!< 判断页面是否加载完成的list
        private List<string> m_UIOnLoadList = new List<string>();

        /// <summary>
        /// Fills the tables when the object is constructed, which is before Awake. For example, a
        /// ready TOWN scene keeps and shows TipsMgr, UICity and UISceneDialogue, and closes
        /// everything else.
        /// </summary>
        private UIMgr()
        {

            m_UIPrecacheList = new Dictionary<string, UnityEngine.Object>();

            m_kOpenUITable = new Dictionary<WorldType, List<System.Type>>();

            List<System.Type> listUI;

            listUI = new List<System.Type>();
            listUI.Add(typeof(TipsMgr));
            listUI.Add(typeof(UICity));
            listUI.Add(typeof(UISceneDialogue));
            m_kOpenUITable[WorldType.TOWN] = listUI;

            listUI = new List<System.Type>();
            listUI.Add(typeof(UIDungeonCombat));
            listUI.Add(typeof(UISkillButton));
            listUI.Add(typeof(UISceneDialogue));
            listUI.Add(typeof(UIMonsterBubble));
            m_kOpenUITable[WorldType.DUNGEON] = listUI;
        }

        /// <summary>
        /// Preloads the prefabs of the UI list that PrecacheUITable returns for this type. Paths
        /// already present in m_UIPrecacheList are skipped, so calling again with the same type
        /// starts no second load for them.
        /// </summary>
        public void AddPrecacheUIList(uint type)
        {
            List<string> ListName = new List<string>();

            List<string> DataUI = PrecacheUITable.instance.GetPrecacheUIList(type);

            // A type with no list returns here without touching the table or starting any load.
            if (DataUI == null)
            {
                return;
            }

            for (int i = 0; i < DataUI.Count; ++i)
            {
                if (!m_UIPrecacheList.ContainsKey(DataUI[i]))
                {
                    ListName.Add(DataUI[i]);
                    // The null placeholder claims the path at once. A repeated call made during
                    // the load therefore skips it, while LoadUi still treats the UI as not yet
                    // cached.
                    m_UIPrecacheList.Add(DataUI[i], null);
                }
            }

            // ListName is copied into an array for the loader. When every path was already cached,
            // the array is empty and the loader is still started with zero bundles.
            string[] uilist = new string[ListName.Count];
            ListName.CopyTo(uilist, 0);

            ResMgr.instance.StartLoadBundleListForLoading(uilist, () =>
            {
                for (int i = 0; i < ListName.Count; ++i)
                {
                    // Runs once the listed bundles are loaded. Each prefab is pulled out under the
                    // name GetAssetName derives from its path and stored in place of its
                    // placeholder. Its bundle is then released with the false flag, whereas
                    // ClearPrecacheUIList later releases the same paths with true.
                    UnityEngine.Object uiGO = ResMgr.instance.LoadResourceFromBundle(ListName[i], GetAssetName(ListName[i])
                        , false, typeof(GameObject));
                    m_UIPrecacheList[ListName[i]] = uiGO;
                    ResMgr.instance.UnLoadBundle(ListName[i], false);
                }
            });
        }

        /// <summary>
        /// Releases every precached path. Each bundle is unloaded with the true flag and its stored
        /// object destroyed with DestroyImmediate, with asset destruction allowed. The table is
        /// then emptied, so later closes of these UIs unload their bundles like any other.
        /// </summary>
        public void ClearPrecacheUIList()
        {
            var enumerator = m_UIPrecacheList.GetEnumerator();

            while (enumerator.MoveNext())
            {
                ResMgr.instance.UnLoadBundle(enumerator.Current.Key, true);
                UnityEngine.Object.DestroyImmediate(enumerator.Current.Value, true);
            }

            m_UIPrecacheList.Clear();
        }
        private void Awake()
        {
            // The singleton is whichever UIMgr woke last.
            _singleton = this;

            // Example: with a design ratio of 1.78 (16:9), a 1.33 (4:3) screen is narrower, so
            // mFixedWidth becomes true; a 2.0 screen leaves it false. This is the only place the
            // field is assigned.
            float designedWidthToHeightRatio = (float)GameConfig.SCREEN_STANDARD_WIDTH / (float)GameConfig.SCREEN_STANDARD_HEIGHT;
            float widthToHeightRatio = (float)Screen.width / (float)Screen.height;

            if (widthToHeightRatio < designedWidthToHeightRatio)
            {
                mFixedWidth = true;
            }
        }

        //!< 判断ui页面是否是否加载
        public bool BeUILoading<T>()
        {
            // True while the type name sits in m_UIOnLoadList. ShowUi and CreateAndSendMessage add
            // it; OnLoadFinish and the precache path of LoadUi remove it.
            bool result = m_UIOnLoadList.Contains(typeof(T).Name);
            return result;
        }

        /// <summary>
        /// Shows panel T, loading it first if no object named after T exists under UI. A hidden
        /// panel is reshown without reloading, because GetUi also finds inactive children.
        /// </summary>
        public void ShowUi<T>() where T : UILogicBase
        {
            GameObject uiGameObject = this.GetUi<T>();

            if (null == uiGameObject)
            {   //!< 尚未添加相应UI界面 

                // The spinner is turned on only when the city panel is present and T is not one of
                // the three notice-style panels. It is turned off in OnLoadFinish or LoadUi once
                // m_UIOnLoadList empties.
                GameObject city = UIMgr.instance.GetUi<UICity>();
                if (city != null)//!< 且没有显示城市界面才不需要显示技能菜单
                {
                    if (typeof(T).Name != typeof(UISystemNotice).Name &&
                        typeof(T).Name != typeof(UIAlertWindow).Name &&
                        typeof(T).Name != typeof(UIToast).Name) //!< 需要需要显示城市界面才需要显示菜单螺旋
                    {
                        SetCenterFlower(true);
                    }
                }

                // The name is added only once even if ShowUi is called repeatedly during one load,
                // so a single removal clears it.
                if (!m_UIOnLoadList.Contains(typeof(T).Name))
                {
                    m_UIOnLoadList.Add(typeof(T).Name);
                }

                // Passing true makes the load end in OnLoadFinish, which instantiates the panel
                // and shows it.
                this.LoadUi<T>(true);
            }
            else
            {   //!< 已经存在相应的UI
                this.ShowUI<T>(uiGameObject);
            }
        }

        //!< 作用为显示该ui界面下所有guard
        private void ShowUI<T>(GameObject uiGameObject) where T : UILogicBase
        {
            // Show runs first, then the guard and bottom panel follow the panel's list membership.
            // T must be a component on the object; InstantiateUi ensures this by adding it.
            uiGameObject.GetComponent<T>().Show();

            //!< guard背景层不透明方法
            this.SetUIGuard<T>();

            //!< 选择界面是否隐藏城市按钮
            this.SetCityBotton<T>(false);

            // In town the player's performer is set to Idle whenever a panel is shown. With no
            // world, or in any other world type, this step is skipped.
            if (null != GameClient.Instance.p_kWorld &&
                WorldType.TOWN == GameClient.Instance.p_kWorld.p_eWorldType)
            {
                GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
            }
        }

        /// <summary>
        /// Only calls Hide on the component. The guard, city bottom panel, camera and UIZhedangtiao
        /// are left as they are.
        /// </summary>
        private void HideUI<T>(GameObject uiGameObject) where T : UILogicBase
        {
            uiGameObject.GetComponent<T>().Hide();
        }

        /// <summary>
        /// Calls the component's Destory, then restores the scene camera and hides UIZhedangtiao.
        /// These two steps use the object's name rather than typeof(T).Name, so calls with T as
        /// UILogicBase, as in CloseAllExcept, still match the name lists. Bundle unloading and
        /// guard removal are left to the callers.
        /// </summary>
        private void DestoryUI<T>(GameObject uiGameObject) where T : UILogicBase
        {
            //!< 调用uilogicbase中的destory方法可再预留统一的UI关闭或销毁方法 删除ui
			uiGameObject.GetComponent<T>().Destory();
            // A UIQuickBuy whose QuickBuyMgr.m_bAloneOpen is false returns right after Destory, so
            // the camera and UIZhedangtiao are not touched.
            if (typeof(T).Name == typeof(UIQuickBuy).Name)
            {
                if (!QuickBuyMgr.instance.m_bAloneOpen)
                {
                    return;
                }
            }
            //!< 销毁ui的同时开启主摄像
            SetUICamera(uiGameObject.GetComponent<T>().name, true);
            //!< 销毁ui的同时关闭遮挡条+主摄像
            SetZheDangSide(uiGameObject.GetComponent<T>().name, false);
        }

        public void HideUi<T>() where T : UILogicBase
        {
            GameObject uiGameObject = this.GetUi<T>();

            // When the object exists it is hidden. Otherwise ResMgr is asked to cancel any pending
            // load of T's bundle.
            if (null != uiGameObject)
            {   //!< 对应式弥补bug
                this.HideUI<T>(uiGameObject);
            }
            else
            {
                ResMgr.instance.CancelLoadBundle(GetUiAssetUrl<T>());
            }
        }

		/// <summary>
		/// Destroys panel T and undoes its guard and its city bottom panel change. Precached UIs
		/// keep their bundle, since m_UIPrecacheList holds it; all others have the bundle unloaded
		/// with true. The key test ignores the cached value, so a UI whose precache is still in
		/// flight also keeps its bundle.
		/// </summary>
		public void CloseUi<T>() where T : UILogicBase
        {

            // 判断是不是预加载的UI
            if (m_UIPrecacheList.ContainsKey(GetUiAssetUrl<T>()))
            {
                GameObject uiGameObject = this.GetUi<T>();
                if (null != uiGameObject)
                {

                    this.DestoryUI<T>(uiGameObject);
                    this.DescoryUIGuard<T>();
					this.SetCityBotton<T>(true);

                    //清除没用的缓存
                    System.GC.Collect();
                    // After a precached close the method returns here and skips the unload below.
                    // A forced GC.Collect runs on both paths.
                    return;
                }
            }

            // Reached for non-precached UIs, or for a precached UI with no object. In the second
            // case this lookup also finds nothing, and only the collection runs.
            GameObject uiGameObject2 = this.GetUi<T>();
            if (null != uiGameObject2)
            {

                this.DestoryUI<T>(uiGameObject2);
                // Runs after DestoryUI, so the component's Destory and the camera and
                // UIZhedangtiao reset happen before the bundle goes.
                ResMgr.instance.UnLoadBundle(GetUiAssetUrl<T>(), true);
                this.DescoryUIGuard<T>();
                this.SetCityBotton<T>(true);
            }

            //清除没用的缓存
            System.GC.Collect();
        }

        /// <summary>
        /// 隐藏所有
        /// </summary>
        public void HideAll()
        {
            // Hides every active direct child of UI that carries a UILogicBase. Inactive children
            // and children without one are skipped.
            Transform uiTransform = GameClient.Transform.Find("UI");
            int count = uiTransform.childCount;

            GameObject uiGameObject = null;

            for (int i = 0; i < count; ++i)
            {
                uiGameObject = uiTransform.GetChild(i).gameObject;  //!< 只要使用gameObject的地方就定义一个gameObject
                if (uiGameObject.activeInHierarchy && null != uiGameObject.GetComponent<UILogicBase>())
                {
                    // T is UILogicBase here, so GetComponent returns whatever panel component on
                    // the child derives from it.
                    this.HideUI<UILogicBase>(uiGameObject);
                }
            }
        }

        public void HideAllExcept(List<System.Type> exceptTypeList)
        {
            Transform uiTransform = GameClient.Transform.Find("UI");

            for (int i = 0; i < uiTransform.childCount; ++i)
            {
                Transform child = uiTransform.GetChild(i);  //!< 定义一个child保存子节点物件

                // The inner loop breaks on the first listed type the child carries. A child is
                // hidden only when the last index is reached with no match. An empty list runs no
                // iterations, so nothing is hidden at all.
                for (int j = 0; j < exceptTypeList.Count; ++j)
                {
                    if (null != child.GetComponent(exceptTypeList[j]))  //!< 若找到则break
                    {
                        break;
                    }

                    if (j == exceptTypeList.Count - 1 && child.gameObject.activeInHierarchy && null != child.GetComponent<UILogicBase>())  //!< 若没找到则 并且节点下所有对象都没命中则调用隐藏方法
                    {
                        this.HideUI<UILogicBase>(child.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// 销毁所有
        /// </summary>
        public void CloseAll()
        {
            Transform uiTransform = GameClient.Transform.Find("UI");
            // count is read once. Destroy is deferred to the end of the frame, so the children
            // stay in place and the indices remain valid for the whole loop.
            for (int transformNamecount = 0, count = uiTransform.childCount; transformNamecount < count; transformNamecount++)
            {
                Transform tr = uiTransform.GetChild(transformNamecount);
                // These five named objects are shared by all panels and survive a close-all.
                if (tr.gameObject.name == "UIHeadBoardRoot" || tr.gameObject.name == "CenterFlower" || tr.gameObject.name == "UICombatPower" || tr.gameObject.name == "UISystemNotice" || tr.gameObject.name == "UIZhedangtiao")
                {
                    continue;
                }

                // The object is destroyed directly, so the component's Destory and the camera and
                // UIZhedangtiao handling in DestoryUI do not run here.
                Destroy(uiTransform.GetChild(transformNamecount).gameObject);
                // backgroundGuard is destroyed like the rest but is not read for an assetUrl, so
                // the bundle step is skipped for it.
                if (tr.gameObject.name == "backgroundGuard")
                {
                    continue;
                }
                // The bundle path comes from the panel type's static assetUrl field. Precached
                // paths keep their bundle loaded.
                string getassetUrl = uiTransform.GetChild(transformNamecount).GetComponent<UILogicBase>().GetType().GetField("assetUrl").GetValue(null).ToString();

                if (!m_UIPrecacheList.ContainsKey(getassetUrl))
                {
                    ResMgr.instance.UnLoadBundle(uiTransform.GetChild(transformNamecount)
                        .GetComponent<UILogicBase>().GetType().GetField("assetUrl").GetValue(null).ToString(), true);
                }
            }
        }

        /// <summary>
        /// 背景guard设置
        /// </summary>
        public void SetUIGuard<T>() where T : UILogicBase
        {
            // Only names in m_guardUiList get a guard. A single object is shared: GetUIGuard
            // returns UI/backgroundGuard if present, so a second guarded panel reuses the same
            // guard.
            if (m_guardUiList.Contains(typeof(T).Name))
            {
                GameObject backgroundGuard = GetUIGuard();
                backgroundGuard.transform.parent = GameClient.Transform.FindChild("UI").transform;
                backgroundGuard.transform.localPosition = new Vector3(1f, 1f, 1f);
                backgroundGuard.transform.localRotation = Quaternion.Euler(Vector3.zero);
                // The guard is placed under UI at local (1,1,1) and activated before the city
                // panel is notified.
                backgroundGuard.SetActive(true);
                // With the city panel present, the open sound plays and UICity receives
                // SetButtonEffect(false). Without it, only the guard changes.
                if (UIMgr.instance.GetUi<UICity>() != null)
                {
                    SoundManager.instance.PlaySoundEffect("OpenInterfaceSound");//!< guard也可以写在 ShowUi方法中
                    this.SendMessage<UICity, bool>("SetButtonEffect", false);
                }
            }
        }

        /// <summary>
        /// 底部城市按钮设置
        /// </summary>
        public void SetCityBotton<T>(bool flag) where T : UILogicBase
        {
            // A UIQuickBuy changes the bottom panel only when m_bAloneOpen is set.
            if (typeof(T).Name == typeof(UIQuickBuy).Name)
            {
                if (!QuickBuyMgr.instance.m_bAloneOpen)
                {
                    return;
                }
            }


            // Listed names pass flag to UICity.SetCityBottomPanel: ShowUI passes false and CloseUi
            // passes true. With no city panel, nothing happens.
            if (m_SetCityBottonUIList.Contains(typeof(T).Name) && UIMgr.instance.GetUi<UICity>() != null)
            {
                var getUICity = UIMgr.instance.GetUi<UICity>().GetComponent<UICity>(); //!< 获得UICity方法
                getUICity.SetCityBottomPanel(flag);
            }
            
        }

        /// <summary>
        /// 背景guard设置
        /// </summary>
        public void SetUIGuard(GameObject targetPanel)
        {
            // Parents the guard under the given panel instead of UI. A guard sitting at
            // UI/backgroundGuard is moved here; otherwise GetUIGuard instantiates a new one,
            // because it only looks at that path.
            GameObject backgroundGuard = GetUIGuard();
            backgroundGuard.transform.parent = targetPanel.transform;
            backgroundGuard.transform.localPosition = new Vector3(1f, 1f, 1f);
            backgroundGuard.transform.localRotation = Quaternion.Euler(Vector3.zero);
            backgroundGuard.SetActive(true);
            if (UIMgr.instance.GetUi<UICity>() != null)
            {
                this.SendMessage<UICity, bool>("SetButtonEffect", false);
                SoundManager.instance.PlaySoundEffect("OpenInterfaceSound");
            }
        }

        /// <summary>
        /// 销毁背景guard
        /// </summary>
        public void DescoryUIGuard<T>() where T : UILogicBase
        {
            // Same UIQuickBuy rule as SetCityBotton.
            if (typeof(T).Name == typeof(UIQuickBuy).Name)
            {
                if (!QuickBuyMgr.instance.m_bAloneOpen)
                {
                    return;
                }
            }

            if (m_guardUiList.Contains(typeof(T).Name))
            {
                // If no guard exists at UI/backgroundGuard, GetUIGuard creates one here, and that
                // new object is destroyed a few lines later.
                GameObject backgroundGuard = GetUIGuard();
                backgroundGuard.SetActive(false);

                // For guarded names the city button effect is restored and the close sound played,
                // but only while the city panel exists.
                if (UIMgr.instance.GetUi<UICity>() != null)
                {
                    this.SendMessage<UICity, bool>("SetButtonEffect", true);
                    SoundManager.instance.PlaySoundEffect("CloseInterfaceSound");
                }
                Destroy(backgroundGuard);
            }
        }

        public void DestroyUIGuard(GameObject panel)
        {
            GameObject uigo = null;
            // Looks only at a direct child of panel named backgroundGuard. Without one, the method
            // returns with no sound and no effect change.
            if (panel.transform.FindChild("backgroundGuard") != null)
            {
                uigo = panel.transform.FindChild("backgroundGuard").gameObject;
            }
            else
            {
                return;
            }

            if (uigo != null)
            {
                if (UIMgr.instance.GetUi<UICity>() != null)
                {

                    // The button effect is restored only when panel is UI itself or no guard
                    // remains directly under UI. Removing a guard from a nested panel therefore
                    // keeps the effect off while a top-level guard is still present.
                    if (panel == GameClient.Transform.FindChild("UI").gameObject || GameClient.Transform.FindChild("UI").transform.FindChild("backgroundGuard") == null)
                    {
                        this.SendMessage<UICity, bool>("SetButtonEffect", true);
                    }
                    SoundManager.instance.PlaySoundEffect("CloseInterfaceSound");
                }
                // The guard is destroyed even when the city panel is absent; only the sound and
                // effect depend on it.
                Destroy(uigo);
            }
        }

        /// <summary>
        /// 获取背景guard
        /// </summary>
        public GameObject GetUIGuard()
        {
            GameObject backgroundGuard = null;
            // Returns UI/backgroundGuard if present; the search does not see guards parented under
            // other panels.
            if (GameClient.Transform.FindChild("UI/backgroundGuard") != null)
            {
                backgroundGuard = GameClient.Transform.FindChild("UI/backgroundGuard").gameObject;
            }
            else
            {
                // A new guard is inactive, named backgroundGuard and on layer 8, the same layer
                // InstantiateUi uses. It is not parented; callers must place it, or the next call
                // creates another.
                backgroundGuard = UnityEngine.Object.Instantiate(Resources.Load("UIGuard/ZheDang_01")) as GameObject;
                backgroundGuard.SetActive(false);
                backgroundGuard.name = "backgroundGuard";
                NGUITools.SetLayer(backgroundGuard, 8);
            }
            return backgroundGuard;
        }

        public GameObject GetCenterFlower()
        {
            // Same find-or-create pattern as GetUIGuard, using the path UI/CenterFlower.
            GameObject backgroundGuard = null;
            if (GameClient.Transform.FindChild("UI/CenterFlower") != null)
            {
                backgroundGuard = GameClient.Transform.FindChild("UI/CenterFlower").gameObject;
            }
            else
            {
                // A new instance is inactive and unparented until SetCenterFlower places it. Its
                // Effect_XuanZhuan child is reset to unit scale, and both sprites are switched to
                // the town atlas with fixed sprite names.
                backgroundGuard = UnityEngine.Object.Instantiate(Resources.Load("CenterFlower")) as GameObject;
                backgroundGuard.SetActive(false);
                backgroundGuard.name = "CenterFlower";
                NGUITools.SetLayer(backgroundGuard, 8);

                Transform uvxuanzhuan = null;
                // The prefab must contain Effect_XuanZhuan, Effect_XuanZhuan/Sprite_Flower and
                // Sprite_ZheZhao. If any is missing, these lookups throw NullReferenceException.
                uvxuanzhuan = backgroundGuard.transform.FindChild("Effect_XuanZhuan");
                uvxuanzhuan.localScale = new Vector3(1f, 1f, 1f);
                UISprite Sprite_Flower = backgroundGuard.transform.FindChild("Effect_XuanZhuan/Sprite_Flower").GetComponent<UISprite>(); //!< 获得spriteFlower对象
                UISprite Sprite_ZheZhao = backgroundGuard.transform.FindChild("Sprite_ZheZhao").GetComponent<UISprite>();
                Sprite_Flower.transform.localScale = new Vector3(0.004166667f, 0.004166667f, 0.004166667f);
                Sprite_Flower.atlas = Singleton<FontAndAtlasMgr>.Instance.m_TownAtlas;
                Sprite_ZheZhao.atlas = Singleton<FontAndAtlasMgr>.Instance.m_TownAtlas;
                Sprite_Flower.spriteName = "huanchong";
                Sprite_ZheZhao.spriteName = "ZW_mengban_000000";
            }
            return backgroundGuard;
        }

        //设置遮挡条的位置
        public void SetZheDangSide(string name,bool IsShow)
        {
            // With no world loaded, only UISelectServer gets past this check.
            bool bRet = (name != "UISelectServer" && GameClient.Instance.p_kWorld == null);
            if (bRet == true)
                return;

            // Acts for UISelectServer or for any name in m_SetCityBottonUIList that is not in
            // m_ZheDangTiaoExceptList. For example, UIHint is in both lists and is skipped, while
            // UISkill is shown or hidden.
            if ((name == "UISelectServer") || (!m_ZheDangTiaoExceptList.Contains(name) && m_SetCityBottonUIList.Contains(name)))
            {
                //遮挡条在城内和副本通用，所以统一load在UI下，打开隐藏设置
                Transform uiTransform = GameClient.Instance.transform.FindChild("UI/UIZhedangtiao");
                // When the object exists, both it and its first child follow IsShow. When it is
                // absent, it is loaded with IsShow as its initial state.
                if (uiTransform)
				{
					uiTransform.gameObject.SetActive(IsShow);
                    uiTransform.transform.GetChild(0).gameObject.SetActive(IsShow);
                }
				else
				{
                    LoadZheDangTiao(null, IsShow);
				}
            }
        }

        public void LoadZheDangTiao(System.Action OnloadFinish, bool isShow = false)
        {
            Transform uiTransform = GameClient.Instance.transform.FindChild("UI/UIZhedangtiao");
            // An existing object is shown or hidden on its root only, leaving its first child's
            // state as it was. OnloadFinish runs immediately.
            if (uiTransform)//ui已经存在的时候直接显示
			{
				uiTransform.gameObject.SetActive(isShow);

                if (OnloadFinish != null)
                {
                    OnloadFinish();
                }
                return;
            }


            // The load starts only when the bundle is not already registered. If the bundle is
            // registered but the object is missing, nothing is created and OnloadFinish is not
            // called.
            if (ResMgr.instance.GetBundle("UI/UIZhedangtiao.zwres") == null)
            {
                ResMgr.instance.StartLoadBundle("UI/UIZhedangtiao.zwres", () =>
                {
                    // Builds the object the same way InstantiateUi builds a panel: name, parent
                    // under UI, scaling by mFixedWidth, layer 8, anchors bound to the shared UI
                    // camera, and the prefab's own camera parts removed. No UILogicBase is added.
                    UnityEngine.Object uiGO = ResMgr.instance.LoadResourceFromBundle("UI/UIZhedangtiao.zwres", GetAssetName("UI/UIZhedangtiao.zwres"), false, typeof(GameObject));
                    GameObject uiGameObject =  UnityEngine.Object.Instantiate(uiGO) as GameObject;
                    // The first child stays off during setup; it is switched to isShow together
                    // with the root at the end.
                    uiGameObject.transform.GetChild(0).gameObject.SetActive(false);
                    uiGameObject.name = "UIZhedangtiao";
                    uiGameObject.transform.parent = GameClient.Transform.Find("UI");
                    uiGameObject.transform.localPosition = Vector3.zero;
                    var uiRoot = uiGameObject.GetComponent<UIRoot>();
                    if (!mFixedWidth)
                    {
                        uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
                    }
                    else
                    {
                        uiRoot.scalingStyle = UIRoot.Scaling.FixedWidth;
                    }
                    uiRoot.manualHeight = GameConfig.UI_STANDARD_HEIGHT;
                    uiRoot.manualWidth = GameConfig.UI_STANDARD_WIDTH;
                    NGUITools.SetLayer(uiGameObject, 8);

                    GameObject cameraGo = uiGameObject.transform.FindChild("Camera").gameObject;

                    for (int i = 0; i < cameraGo.transform.childCount; i++)
                    {
                        UIAnchor uianchor = cameraGo.transform.GetChild(i).GetComponent<UIAnchor>();
                        if (uianchor != null)
                        {
                            uianchor.uiCamera = CameraMgr.instance.uiCamera;
                        }
                    }

                    UnityEngine.Object.Destroy(cameraGo.GetComponent<UICamera>());
                    UnityEngine.Object.Destroy(cameraGo.GetComponent<Camera>());
                    UnityEngine.Object.Destroy(cameraGo.GetComponent<AudioListener>());
                    UnityEngine.Object.Destroy(uiGameObject.rigidbody);

                    //调用EventCenter.OnGenerateUI
                    EventCenter.Instance.OnGenerateUI(uiGameObject.name);

                    uiGameObject.SetActive(isShow);
                    uiGameObject.transform.GetChild(0).gameObject.SetActive(isShow);

                    if (OnloadFinish != null)
                    {
                        OnloadFinish();
                    }
                    // The bundle is released with false once the instance exists and the callback
                    // has run.
                    ResMgr.instance.UnLoadBundle("UI/UIZhedangtiao.zwres", false);
                });
            }
        }

        /// <summary>
        /// Mirrors the last flag SetCenterFlower applied. It is not updated when IsMyControl blocks
        /// the call.
        /// </summary>
        public bool mCenterFlowerActive;

        public void SetCenterFlower(bool flag)
        {
            if (IsMyControl)
            {
                return;
            }
            GameObject backgroundGuard = GetCenterFlower();
            // Parenting and the (0,0,-0.7) position are applied only when UI/CenterFlower did not
            // exist yet, that is, to a fresh instance from GetCenterFlower.
            if (GameClient.Transform.FindChild("UI/CenterFlower") == null)
            {
                backgroundGuard.transform.parent = GameClient.Transform.FindChild("UI").transform;
                backgroundGuard.transform.localPosition = new Vector3(0f, 0f, -0.7f);
                backgroundGuard.transform.localRotation = Quaternion.Euler(Vector3.zero);
            }
            backgroundGuard.SetActive(flag);
            mCenterFlowerActive = flag;
            Transform uvxuanzhuan = backgroundGuard.transform.FindChild("Effect_XuanZhuan");
            // The Effect_XuanZhuan animation is played or stopped together with the spinner's
            // visibility.
            if (flag)
            {
                uvxuanzhuan.GetComponent<Animation>().Play();
            }
            else
            {
                uvxuanzhuan.GetComponent<Animation>().Stop();
            }
        }

        /// <summary>
        /// Destroys every active panel whose object carries none of the listed types, skipping the
        /// five shared objects and backgroundGuard. Unlike CloseAll it goes through DestoryUI, so
        /// Destory runs and the camera and UIZhedangtiao are reset before non-precached bundles are
        /// unloaded. An empty list destroys nothing.
        /// </summary>
        public void CloseAllExcept(List<System.Type> exceptTypeList)
        {
            Transform uiTransform = GameClient.Transform.Find("UI");
            for (int i = 0; i < uiTransform.childCount; ++i)
            {
                Transform child = uiTransform.GetChild(i);
                if (child.gameObject.name == "UIHeadBoardRoot" || child.gameObject.name == "CenterFlower" || child.gameObject.name == "UICombatPower" || child.gameObject.name == "UISystemNotice" || child.gameObject.name == "UIZhedangtiao")
                {
                    continue;
                }

                // TipsMgr.instance.Close() is called before the list check. When TipsMgr is in the
                // list, as in the TOWN table, the object is kept but has still been closed.
                if (child.gameObject.name == "TipsMgr")//避免关闭三级菜单造成二级菜单在处理未完成时也关闭
                {
                    TipsMgr.instance.Close();
                }

                for (int j = 0; j < exceptTypeList.Count; ++j)
                {
                    if (null != child.GetComponent(exceptTypeList[j]))
                    {
                        break;
                    }

                    // Same last-index rule as HideAllExcept. Inactive children are left alone even
                    // when they are not listed.
                    if (j == exceptTypeList.Count - 1 && child.gameObject.activeInHierarchy && child != null && child.name != "backgroundGuard")
                    {
                        DestoryUI<UILogicBase>(child.gameObject);

                        string getassetUrl = child.gameObject.GetComponent<UILogicBase>().GetType().GetField("assetUrl").GetValue(null).ToString();

                        if (!m_UIPrecacheList.ContainsKey(getassetUrl))
                        {
                            ResMgr.instance.UnLoadBundle(child.
                                gameObject.GetComponent<UILogicBase>().GetType().GetField("assetUrl").GetValue(null).ToString(), true);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Waits one frame, so objects destroyed this frame are gone, then rechecks every child
        /// under UI, active or not. Any listed child hides the city bottom panel. If no guarded
        /// panel remains, a leftover guard is destroyed and the city button effect restored.
        /// </summary>
        IEnumerator CheckUIEffect()
        {
            yield return null;

            bool guardflag = false;

            Transform uiTransform = GameClient.Transform.Find("UI");
            for (int i = 0; i < uiTransform.childCount; ++i)
            {

                Transform ui = uiTransform.GetChild(i);

                if (m_SetCityBottonUIList.Contains(ui.name) && UIMgr.instance.GetUi<UICity>() != null)
                {
                    var getUICity = UIMgr.instance.GetUi<UICity>().GetComponent<UICity>(); //!< 获得UICity方法
                    getUICity.SetCityBottomPanel(false);
                }

                if (m_guardUiList.Contains(ui.name))
                {
                    guardflag = true;
                }
            }

            if (!guardflag && GameClient.Transform.FindChild("UI/backgroundGuard") != null)
            {
                GameObject Guard = GameClient.Transform.FindChild("UI/backgroundGuard").gameObject;
                Destroy(Guard);

                if (UIMgr.instance.GetUi<UICity>() != null)
                {
                    this.SendMessage<UICity, bool>("SetButtonEffect", true);
                }
            }
        }

        /// <summary>
        /// Sets the bottom panel from a single name: a listed name hides it and any other name
        /// shows it.
        /// </summary>
        public void ChangeUISetCityButton(string name)//!< 一旦其他方法调用UI时则调用界面做相应底部按钮设置
        {
            if (m_SetCityBottonUIList.Contains(name))
            {
                if (UIMgr.instance.GetUi<UICity>() != null)
                {
                    var getUICity = UIMgr.instance.GetUi<UICity>().GetComponent<UICity>(); //!< 获得UICity方法
                    getUICity.SetCityBottomPanel(false);
                }
            }
            else
            {
                if (UIMgr.instance.GetUi<UICity>() != null)
                {
                    var getUICity = UIMgr.instance.GetUi<UICity>().GetComponent<UICity>(); //!< 获得UICity方法
                    getUICity.SetCityBottomPanel(true);
                }
            }

            // A guard left under UI is destroyed when the name is not in m_guardUiList. The path
            // check means GetUIGuard here returns that existing object rather than creating one.
            if (!m_guardUiList.Contains(name) && GameClient.Transform.FindChild("UI/backgroundGuard") != null)
            {
                GameObject Guard = GetUIGuard();
                Destroy(Guard);
            }
        }

        //设置主摄像机
        public void SetUICamera(string name, bool isShow)
        {
            // Works only in town with a world present.
            if (null == GameClient.Instance.p_kWorld || WorldType.TOWN != GameClient.Instance.p_eWorldType)
                return;

            // For names in m_SetCityBottonUIList but not in m_ExceptList, true activates the scene
            // camera and false deactivates it. Within this class only DestoryUI calls this, always
            // with true.
            if (!m_ExceptList.Contains(name) && m_SetCityBottonUIList.Contains(name))
            {
                if (isShow)
                {
                    CameraMgr.instance.ActivateSceneCamera();
                }
                else
                {
                    CameraMgr.instance.DeactivateSceneCamera();
                }
            }
        }

        /// <summary>
        /// Drops the directory part and the last six characters. Example: "UI/UIZhedangtiao.zwres"
        /// has its last '/' at index 2 and length 22, so Substring(3, 13) yields "UIZhedangtiao".
        /// With no '/', index is -1 and the whole name minus six characters is returned. Fewer than
        /// six characters after the last '/' make Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetAssetName(string ResName)
        {
            int index = ResName.LastIndexOf('/');
            return ResName.Substring(index + 1, ResName.Length - index - 7);
        }

        private void OnLoadFinish<T>() where T : UILogicBase
        {
            // T's name is removed, and the spinner is hidden only when the list is then empty. It
            // therefore stays up while any other panel is still loading.
            if (m_UIOnLoadList.Contains(typeof(T).Name))
            {
                m_UIOnLoadList.Remove(typeof(T).Name);
                if (m_UIOnLoadList.Count == 0)
                {
                    SetCenterFlower(false);
                }
            }

            // The bundle stays loaded after the prefab is taken; CloseUi unloads it later unless
            // the UI is precached.
            UnityEngine.Object uiGO = ResMgr.instance.LoadResourceFromBundle(GetUiAssetUrl<T>(), GetAssetName(GetUiAssetUrl<T>())
                , false, typeof(GameObject));
            InstantiateUi<T>(uiGO);
        }



        public void InstantiateUi<T>(UnityEngine.Object uiGO) where T : UILogicBase
        {
            GameObject uiGameObject = UnityEngine.Object.Instantiate(uiGO) as GameObject;

            // The first child starts inactive; the panel's Show is called later in this method
            // through ShowUI.
            uiGameObject.transform.GetChild(0).gameObject.SetActive(false);

            // Naming after T is what lets GetUi find the panel at "UI/" plus the type name. It
            // also lets the name lists match GameObject names.
            uiGameObject.name = typeof(T).Name;
            uiGameObject.transform.parent = GameClient.Transform.Find("UI");
            uiGameObject.transform.localPosition = Vector3.zero;
            var uiRoot = uiGameObject.GetComponent<UIRoot>();
            // FixedWidth when the screen is narrower than the design ratio, otherwise FixedSize;
            // both use the standard UI height and width.
            if (!mFixedWidth)
            {
                uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
            }
            else
            {
                uiRoot.scalingStyle = UIRoot.Scaling.FixedWidth;
            }
            uiRoot.manualHeight = GameConfig.UI_STANDARD_HEIGHT;
            uiRoot.manualWidth = GameConfig.UI_STANDARD_WIDTH;
            NGUITools.SetLayer(uiGameObject, 8);

            // The prefab must have a child named Camera. Its anchors are rebound to CameraMgr's
            // shared UI camera before its own UICamera, Camera and AudioListener are removed, so
            // the panel has no camera of its own.
            GameObject cameraGo = uiGameObject.transform.FindChild("Camera").gameObject;

            for (int i = 0; i < cameraGo.transform.childCount; i++)
            {
                UIAnchor uianchor = cameraGo.transform.GetChild(i).GetComponent<UIAnchor>();
                if (uianchor != null)
                {
                    uianchor.uiCamera = CameraMgr.instance.uiCamera;
                }
            }



            UnityEngine.Object.Destroy(cameraGo.GetComponent<UICamera>());
            UnityEngine.Object.Destroy(cameraGo.GetComponent<Camera>());
            UnityEngine.Object.Destroy(cameraGo.GetComponent<AudioListener>());
            UnityEngine.Object.Destroy(uiGameObject.rigidbody);
            // The logic component is added only after setup, and it must exist before ShowUI looks
            // it up.
            uiGameObject.AddComponent<T>();

            ShowUI<T>(uiGameObject);
            //调用EventCenter.OnGenerateUI
            EventCenter.Instance.OnGenerateUI(uiGameObject.name);
        }

        /// <summary>
        /// 加载UI
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void LoadUi<T>() where T : UILogicBase
        {
            // Preloads without showing, except for precached UIs, which LoadUi(bool) instantiates
            // and shows regardless.
            this.LoadUi<T>(false);
        }

        public void LoadUi<T>(bool show) where T : UILogicBase
        {
            // A precached prefab is instantiated and shown right away, whatever show says; the
            // loading entry is cleared first so the spinner can close.
            if (m_UIPrecacheList.ContainsKey(GetUiAssetUrl<T>()) && null != m_UIPrecacheList[GetUiAssetUrl<T>()])
            {
                if (m_UIOnLoadList.Contains(typeof(T).Name))
                {
                    m_UIOnLoadList.Remove(typeof(T).Name);
                    if (m_UIOnLoadList.Count == 0)
                    {
                        SetCenterFlower(false);
                    }
                }      
                InstantiateUi<T>(m_UIPrecacheList[GetUiAssetUrl<T>()]);
            }
            else
            {
                // A missing bundle is loaded with OnLoadFinish as its callback only when show is
                // true; with false the bundle is merely preloaded.
                if (ResMgr.instance.GetBundle(this.GetUiAssetUrl<T>()) == null)
                {
                    if (show)
                    {
                        ResMgr.instance.StartLoadBundle(this.GetUiAssetUrl<T>(), OnLoadFinish<T>);
                    }
                    else
                    {
                        ResMgr.instance.StartLoadBundle(this.GetUiAssetUrl<T>(), null);
                    }
                }
                else
                {
                    // A bundle that is already loaded is instantiated at once when show is true,
                    // and left alone otherwise.
                    if (show)
                    {
                        OnLoadFinish<T>();
                    }
                }
            }
        }

        /// <summary>
        /// 获取UI
        /// </summary>
        public GameObject GetUi<T>() where T : UILogicBase
        {
            // Finds only direct children of UI named exactly after T, active or not.
            Transform t = GameClient.Transform.FindChild("UI/" + typeof(T).Name);
            if (null == t)
            {
                return null;
            }
            return t.gameObject;
        }

        public bool IsOpen<T>() where T : UILogicBase
        {
            // True only for a panel that exists and is active together with all its parents.
            GameObject go = GetUi<T>();
            return go != null && go.activeInHierarchy;
        }

        public bool SendMessage<T>(string methodName) where T : UILogicBase
        {
            // Returns true whenever the object exists, whether or not any component has the
            // method. Unity's default SendMessage options log an error when no receiver is found.
            // The call reaches the components on that object only.
            var go = GetUi<T>();
            if (null == go)
            {
                return false;
            }
            go.SendMessage(methodName);
            return true;
        }

        public bool SendMessage<T, U>(string methodName, U parameter) where T : UILogicBase
        {
            // Same as the one-argument form, with parameter passed as the method's single
            // argument; alert windows pass their object[] this way.
            var go = GetUi<T>();
            if (null == go)
            {
                return false;
            }
            go.SendMessage(methodName, parameter);
            return true;
        }

        /// <summary>
        /// 创建并发送消息
        /// 发送消息之前确保ui已经被创建
        /// </summary>
        public void CreateAndSendMessage<T>(string methodName) where T : UILogicBase
        {
            // With the bundle not loaded, T is marked as loading, the spinner may start, and
            // LoadUIAsset sends the message after the load. With the bundle loaded, the panel is
            // built synchronously through OnLoadFinish and the message is sent at once.
            var go = GetUi<T>();
            if (null == go)
            {
                if (ResMgr.instance.GetBundle(this.GetUiAssetUrl<T>()) == null)
                {
                    if (!m_UIOnLoadList.Contains(typeof(T).Name))
                    {
                        m_UIOnLoadList.Add(typeof(T).Name);
                    }

                    GameObject city = UIMgr.instance.GetUi<UICity>();
                    if (city != null)//!< 且没有显示城市界面才不需要显示技能菜单
                    {
                        // Same spinner exclusions as ShowUi, so notices, alerts and toasts never
                        // raise the spinner.
                        if (typeof(T).Name != typeof(UISystemNotice).Name &&
                            typeof(T).Name != typeof(UIAlertWindow).Name &&
                            typeof(T).Name != typeof(UIToast).Name) //!< 需要需要显示城市界面才需要显示菜单螺旋
                        {
                            SetCenterFlower(true);
                        }
                    }
                    StartCoroutine(this.LoadUIAsset<T>(methodName));
                }
                else
                {
                    // OnLoadFinish also clears T from m_UIOnLoadList and runs ShowUI before the
                    // message arrives.
                    this.OnLoadFinish<T>();
                    this.SendMessage<T>(methodName);
                }
            }
            else
            {
                this.SendMessage<T>(methodName);
            }
        }

        public void CreateAndSendMessage<T, U>(string methodName, U parameter) where T : UILogicBase
        {
            // Same flow as the single-argument form; parameter is held by the coroutine until the
            // panel exists.
            var go = GetUi<T>();
            if (null == go)
            {
                if (ResMgr.instance.GetBundle(this.GetUiAssetUrl<T>()) == null)
                {
                    if (!m_UIOnLoadList.Contains(typeof(T).Name))
                    {
                        m_UIOnLoadList.Add(typeof(T).Name);
                    }

                    GameObject city = UIMgr.instance.GetUi<UICity>();
                    if (city != null)//!< 且没有显示城市界面才不需要显示技能菜单
                    {
                        if (typeof(T).Name != typeof(UISystemNotice).Name &&
                            typeof(T).Name != typeof(UIAlertWindow).Name &&
                            typeof(T).Name != typeof(UIToast).Name) //!< 需要需要显示城市界面才需要显示菜单螺旋
                        {
                            SetCenterFlower(true);
                        }
                    }
                    StartCoroutine(this.LoadUIAsset<T, U>(methodName, parameter));
                }
                else
                {
                    this.OnLoadFinish<T>();
                    this.SendMessage<T, U>(methodName, parameter);
                }
            }
            else
            {
                this.SendMessage<T, U>(methodName, parameter);
            }
        }

        private IEnumerator LoadUIAsset<T>(string methodName) where T : UILogicBase
        {
            // yield return StartCoroutine waits for ResMgr's LoadBundle coroutine to finish.
            // OnLoadFinish<T> is passed as its callback, and the message follows.
            yield return StartCoroutine(ResMgr.instance.LoadBundle(
                this.GetUiAssetUrl<T>(), this.OnLoadFinish<T>));
            this.SendMessage<T>(methodName);
        }

        private IEnumerator LoadUIAsset<T, U>(string methodName, U parameter) where T : UILogicBase
        {
            yield return StartCoroutine(ResMgr.instance.LoadBundle(
                this.GetUiAssetUrl<T>(), this.OnLoadFinish<T>));
            this.SendMessage<T, U>(methodName, parameter);
        }

        /// <summary>
        /// 获取静态属性,等价于Type.GetAttribute
        /// 如果c#语言版本升高 可以将该方法改换为新语言的特性
        /// </summary>
        private string GetUiAssetUrl<T>()
        {
            // Reads T's static field named assetUrl by reflection. GetField returns null when T
            // has no public field of that name, and the following GetValue then throws
            // NullReferenceException.
            return typeof(T).GetField("assetUrl").GetValue(null).ToString();
        }

        private string GetUiAssetName<T>()
        {
            // Same reflection lookup, for a static field named assetName.
            return typeof(T).GetField("assetName").GetValue(null).ToString();
        }


        /// <summary>
        /// 显示全屏加载界面
        /// </summary>
        public void ShowLoadingUi()
        {
            // Loads and shows UILoading through the same path as any other panel.
            this.ShowUi<UILoading>();
        }

        public void CloseLoadingUi()
        {
            // Removes UILoading through DestoryUI only. Unlike CloseUi it does not unload the
            // bundle, remove a guard or touch the city bottom panel.
            var go = this.GetUi<UILoading>();
            if (null != go)
            {
                this.DestoryUI<UILoading>(go);
            }
        }

        private void CallAlertWindow(string notice, System.Action confirm, System.Action cancel, bool isSingleBtn)
        {
            // Arguments are packed in the order notice, confirm, cancel, isSingleBtn, and the
            // ShowAlertWindow receiver gets them as one object[].
            object[] paramaters = { notice, confirm, cancel, isSingleBtn };
            StartCoroutine(ShowWindow(paramaters)); //!< 每次调用存在一帧的延时;
        }

        private IEnumerator ShowWindow(object[] paramaters)
        {
            yield return null;
            this.CreateAndSendMessage<UIAlertWindow, object[]>("ShowAlertWindow", paramaters);
        }

        private void CallSprAlertWindow(string notice, System.Action confirm, System.Action cancel, bool isSingleBtn, AlertWindowSprType sprtype)
        {
            // Same as the plain alert, but with sprtype as a fifth element and ShowSprAlertWindow
            // as the receiver.
            object[] paramaters = { notice, confirm, cancel, isSingleBtn, sprtype };
            StartCoroutine(ShowSprWindow(paramaters));
        }

        public void CallSprAlertWindow(string notice, System.Action confirm, System.Action cancel, bool isSingleBtn)
        {
            // Defaults the sprite type to AlertWindowSprType.None.
            CallSprAlertWindow(notice, confirm, cancel, isSingleBtn, AlertWindowSprType.None);
        }

        public void CallSprAlertWindow(string notice, System.Action confirm, System.Action cancel)
        {
            // Two-button form with no sprite type.
            CallSprAlertWindow(notice, confirm, cancel, false);
        }

        private IEnumerator ShowSprWindow(object[] paramaters)
        {
            yield return null;
            this.CreateAndSendMessage<UIAlertWindow, object[]>("ShowSprAlertWindow", paramaters);
        }

        public void CallAlertWindow(string notice, System.Action confirm, System.Action cancel)
        {
            // Two buttons, with both callbacks.
            CallAlertWindow(notice, confirm, cancel, false);
        }

        public void CallAlertWindow(string notice, System.Action confirm, bool isSingleBtn)
        {
            // No cancel callback; the caller chooses the button layout.
            CallAlertWindow(notice, confirm, null, isSingleBtn);
        }

        public void CallAlertWindow(string notice, System.Action confirm)
        {
            // Two buttons, with the confirm callback only.
            CallAlertWindow(notice, confirm, null, false);
        }

        public void CallAlertWindow(string notice)
        {
            // Message only: no callbacks and a single button.
            CallAlertWindow(notice, null, null, true);
        }


        public void AddBroadcast(string text)
        {
            // A live UINotice gets the text directly. Otherwise CreateAndSendMessage loads it and
            // sends the text after creation.
            if (!this.SendMessage<UINotice, string>("AddBroadcast", text))
            {
                this.CreateAndSendMessage<UINotice, string>("AddBroadcast", text);
            }
        }

        public void ShowToast(string text)
        {
            // UIToast is created on demand and is excluded from the spinner check in
            // CreateAndSendMessage.
            this.CreateAndSendMessage<UIToast, string>("ShowToast", text);
        }

        public void ShowGetItemToast(string text)
        {
            this.CreateAndSendMessage<UIToast, string>("ShowGetItemToast", text);
        }

        private T getUiLogic<T>() where T : UILogicBase
        {
            // Null when the object is absent; otherwise the T component found on it.
            var go = this.GetUi<T>();
            return (null == go ? null : go.GetComponent<T>());
        }

        //------------------------------ 属性访问 -------------------------------

        public static UIMgr instance
        {
            // Null until Awake has run.
            get { return _singleton; }
        }

        /// <summary>
        /// 获得头顶UI对象
        /// </summary>
        /// <returns></returns>
        public IHeadBoard CreateHeadBoard(HeadBoardStyle style)
        {
            // Delegates to HeadBoardManager.GetFreeHeadBoard with the requested style.
            return HeadBoardManager.Instance.GetFreeHeadBoard(style);
        }

        /// <summary>
        /// 释放头顶UI对象
        /// </summary>
        /// <param name="headBoard"></param>
        public void ReleaseHeadBoard(IHeadBoard headBoard)
        {
            // Hands the board to HeadBoardManager.ReleaseHeadBoard.
            HeadBoardManager.Instance.ReleaseHeadBoard(headBoard);
        }


        public void OnSceneReady(bool bBeginScene)
        {
            // Only the start of a town scene does any work: it registers RebotsDataTable from its
            // path and sets the novice guide's m_bIsCreateUIFinish flag. p_kWorld must be set
            // whenever bBeginScene is true.
            if (true == bBeginScene)
            {
                WorldValue worldValue = GameClient.Instance.p_kWorld.p_kWorldValue;
                if (WorldType.TOWN == worldValue.m_eWorldType)
                {
                    Singleton<DataTableMgr>.Instance.InitDynamicTable<RebotsDataTable>(DataTableName.REBOTS_DATA_TABLE, "DataTable/GameLogic/Client/RebotsTable.zwres");
                    Singleton<ZwNoviceGuideMng>.Instance.m_bIsCreateUIFinish = true;
                }
            }
        }

        public void OnGameWorldStateChange(GameStateType eBeforeStateType, GameStateType eAfterStateType)
        {
            // Read before the state check, so p_kWorld must be set on every state change, not only
            // on GS_SCENE_READY.
            WorldValue worldValue = GameClient.Instance.p_kWorld.p_kWorldValue;

            if (eAfterStateType == GameStateType.GS_SCENE_READY)
            {
                UISkillButton.p_bSkillButtonVisible = true; // 显示技能按钮
                // An existing UISkillButton is activated and opened before the table's panels are
                // closed and shown.
                var skillButton = getUiLogic<UISkillButton>();
                if (null != skillButton)
                {
                    //!< 技能按钮,添加完Logic才显示背景
                    skillButton.gameObject.SetActive(true);
                    skillButton.OpenButton();
                }


                // Only TOWN and DUNGEON have entries; any other world type makes this indexer
                // throw KeyNotFoundException.
                List<System.Type> listUI = m_kOpenUITable[worldValue.m_eWorldType];
                // Everything not in the list is destroyed first, and then each listed type is
                // shown in table order.
                CloseAllExcept(listUI);

                for (int i = 0; i < listUI.Count; ++i)
                {
                    // ShowUi is invoked by reflection because the types come from a runtime list.
                    // GetMethod("ShowUi") is unambiguous because name matching is case-sensitive
                    // and the private helper is spelled ShowUI.
                    typeof(UIMgr).GetMethod("ShowUi").MakeGenericMethod(new System.Type[] { listUI[i] }).Invoke(instance, null);
                }

                // 当前UICenterFlower界面的圈圈应该关闭
                SetCenterFlower(false);
            }
        }

        public void ChangeScene(uint uSceneID,string uiName)
        {
            // Shows the panel whose type is AssemblyCSharp plus uiName; an empty name or an
            // unknown type does nothing. Type.GetType with a namespace-qualified name searches
            // only the calling assembly and mscorlib.
            if (!string.IsNullOrEmpty(uiName) && System.Type.GetType("AssemblyCSharp." + uiName) != null)
            {
                typeof(UIMgr).GetMethod("ShowUi").MakeGenericMethod(new System.Type[] { System.Type.GetType("AssemblyCSharp." + uiName) }).Invoke(instance, null);
            }
        }

        /// <summary>
        /// Time.time of the last accepted click; zero until the first one.
        /// </summary>
        float clickTime;
        /// <summary>
        /// 控制按钮最小响应时间，限制连续多次点击按钮
        /// </summary>
        /// <returns></returns>
        public bool UICanDoSomething()
        {
            bool flag = false;
            // Example: after a click accepted at 10.00, a click at 10.20 is refused and clickTime
            // stays 10.00; one at 10.40 passes (0.40 > 0.35) and becomes the new time. The zero
            // check lets the first click through even within the first 0.35 s.
            if (Time.time - clickTime > 0.35f || clickTime == 0)
            {
                flag = true;
                clickTime = Time.time;
            }
            return flag;
        }
    }
}
