/*
 * Runs the individual steps of the beginner guide: NoviceGuideReflect looks up each public method
 * by name and invokes it on the shared Instance with arguments parsed from strings. The commands
 * find UI objects by hierarchy path under GameClient.Transform, then close panels, switch objects
 * on or off, move objects under another parent, shift local z, or place a gesture effect over a
 * target through the UI camera. Effect clips start one frame later in coroutines hosted on
 * GameClient.Instance. SetFirstObjectToMengban saves the moved object's original parent in
 * kObejctParent and SetObejctToFormer restores it, so the two calls pair in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
/// <summary>
/// 新手任务指令方法类
/// </summary>
public class NoviceGuideMethod
{
    // 对象类型
    public enum OBJECT_TYPE
    {
        /// <summary>
        /// Guide data passes these as the integer nObjectType; RightObject returns null for None
        /// (0) and for any number not listed here.
        /// </summary>
        None = 0,
        YuanLingObject = 1,
        GemObject = 2,
        BagYuanLingObject = 3,
        HuaMoObject = 4,
        MGGameObject = 5,
    }

    /// <summary>
    /// Every reflected command runs on this one shared object, so kObejctParent is kept here
    /// between the SetFirstObjectToMengban and SetObejctToFormer steps.
    /// </summary>
    public static NoviceGuideMethod Instance = new NoviceGuideMethod();

    private OBJECT_TYPE m_eObjectType = OBJECT_TYPE.None;

    /// <summary>
    /// Holds only one saved parent at a time: a second SetFirstObjectToMengban before
    /// SetObejctToFormer overwrites it, and the first object's original parent is then no longer
    /// known.
    /// </summary>
    private Transform kObejctParent;


    // <summary>
    // 关闭所有对话窗口
    // </summary>
    // <return></return>
    public void CloseNpcUI()
    {
        // The three panels are checked and closed independently, so panels that are not open are
        // skipped and the call never fails because one of them is missing.
        if(UIMgr.instance.IsOpen<UINpcDialogue>())
        {
            UIMgr.instance.CloseUi<UINpcDialogue>();
        }

        if(UIMgr.instance.IsOpen<UISelectDungeonPanel>())
        {
            UIMgr.instance.CloseUi<UISelectDungeonPanel>();
        }

        if( UIMgr.instance.IsOpen<UIAnnouncement>())
        {
            UIMgr.instance.CloseUi<UIAnnouncement>();
        }
        
    }

    // <summary>
    // 关闭恭喜你获得界面
    // </summary>
    // <return></return>
    public void CloseGetItemWindow()
    {
        if (UIMgr.instance.IsOpen<UIGetItemWindow>())
        {
            UIMgr.instance.CloseUi<UIGetItemWindow>();
        }
    }

    // <summary>
    // 恢复场景界面黄色发光特效
    // </summary>
    // <return></return>
    public void SetUICityHintTure()
    {
        Transform _transformUICity = GameClient.Transform.FindChild("UI/UICity/Camera/Anchor_Youxia");
        Transform _transformOpenBtn = _transformUICity.FindChild("panel/Image Button");
        UIPlayTween[] _uiPlayerTween = _transformOpenBtn.GetComponents<UIPlayTween>();

        // When the inner Panel_Bottom sits at local x 0 nothing is played; at any other x every
        // UIPlayTween on the button is played forward.
        if (_transformUICity.FindChild("Panel_Bottom/Panel_Bottom").localPosition.x == 0) return;

        foreach (var pTween in _uiPlayerTween)
        {
            pTween.Play(true);
        }
    }

    // <summary>
    // 延时的特点
    // </summary>
    // <return></return>
    public void Delay()
    {

    }

    // <summary>
    // 设置模块激活状态
    // </summary>
    // <param name="sModuleWay">Module way.</param>
    // <param name="bIsShow">If set to <c>true</c> b is show.</param>
    public void SetModuleActive(string sModuleWay, bool bIsShow)
    {
        // Transform.Find takes a path relative to GameClient.Transform, for example "UI/UICity";
        // when nothing is found the error is logged and no object changes state.
        Transform kTransform = GameClient.Transform.Find(sModuleWay);

        if (kTransform != null)
        {
            kTransform.gameObject.SetActive(bIsShow);
        }
        else
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", sModuleWay));
        }

    }

    // <summary>
    // 将一个组件设置成另一个组建的子组件
    // 1.背包按钮设置:  在设置模块激活状态的时候设为false后设为true,为了确保背包一次性点击就能够弹出. 防止模块没有激活条件照成的情况
    // 2.播放效果声音,如果挂载的组件上面挂载的有布景碰撞器,那么点击就有声音,在这里加载声音
    // </summary>
    public void ModuleSetParent(string sModuleParent, string sModule)
    {
        // 模块
        
        GameObject kModuleGO = GameClient.Transform.FindChild(sModule).gameObject;

        if (kModuleGO == null)
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", sModule));
        }

        // 使用布景碰撞器，就存在点击问题
        if(kModuleGO.GetComponent<BoxCollider>() != null )
        {
            kModuleGO.AddComponent<PlaySoundEffect>();
        }

        // 父模块
        GameObject kModuleParentGO = GameClient.Transform.FindChild(sModuleParent).gameObject;

        if (kModuleParentGO == null)
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", sModuleParent));
        }


        // Setting Transform.parent keeps the object's world position, so it stays where it was on
        // screen and only its local position changes relative to the new parent.
        kModuleGO.transform.parent = kModuleParentGO.transform;


        // 如果当前模块是激活状态，为显示粒子效果「因为设置了父子关系，所以不会存在新组件的再隐藏」
        if (kModuleGO.activeInHierarchy)
        {
            // Switching off and on makes the object and its children go through disable and enable
            // again; this is done only when it is already active, so an inactive module is not
            // made visible.
            kModuleGO.SetActive(false);
            kModuleGO.SetActive(true);
        }
        


    }

    // <summary>
    // 调整模块位置的Z轴
    // </summary>
    // <param name="sModule">模块路径 继续需要调整的模块</param>
    // <param name="fZ">Z轴的位置</param>
    public void AdjustPanelShaftOfZ(string sModule, float fZ)
    {
        GameObject kModuleGO = GameClient.Transform.FindChild(sModule).gameObject;

        if (kModuleGO == null)
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", sModule));
        }


        // Only z is replaced and local x and y are kept: local (10, 20, 5) with fZ -100 becomes
        // (10, 20, -100).
        kModuleGO.transform.localPosition = new Vector3(kModuleGO.transform.localPosition.x,
                                                  kModuleGO.transform.localPosition.y,
                                                  fZ);
    }

    // <summary>
    // 调整模块位置的Z轴
    // </summary>
    // <param name="sModule">模块路径 继续需要调整的模块</param>
    // <param name="fZ">Z轴的位置</param>
    public void AdjustModuleLocalPosition(string sModuleParent, string sModule, float fZ)
    {
        GameObject kModuleGO = GameClient.Transform.FindChild(sModule).gameObject;

        if (kModuleGO == null)
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", sModule));
        }

        // 父模块
        GameObject kModuleParentGO = GameClient.Transform.FindChild(sModuleParent).gameObject;

        if (kModuleParentGO == null)
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", sModuleParent));
        }


        // Reparenting happens before z is written because localPosition is measured against the
        // parent; the reparent recalculates the local position, so a z set earlier would be
        // overwritten.
        kModuleGO.transform.parent = kModuleParentGO.transform;

        // 如果当前模块是激活状态，为显示粒子效果「因为设置了父子关系，所以不会存在新组件的再隐藏」
        if (kModuleGO.activeInHierarchy)
        {
            kModuleGO.SetActive(false);
            kModuleGO.SetActive(true);
        }

        kModuleGO.transform.localPosition = new Vector3(kModuleGO.transform.localPosition.x,
                                                  kModuleGO.transform.localPosition.y,
                                                  fZ);
    }

    // <summary>
    // UI刷新
    // </summary>
    // <param name="sUIName">UI名称</param>
    public void UIFlaseAndTrue(string sUIName)
    {
        // The object always ends up active, even if it was inactive before the call, and its
        // enable logic runs again.
        GameObject kUIGameObject = GameClient.Transform.FindChild(sUIName).gameObject;
        kUIGameObject.SetActive(false);
        kUIGameObject.SetActive(true);
    }

    // <summary>
    // 显示手势
    // </summary>
    // <param name="sBottonWay"></param>
    public void ShowGesture(string sBottonWay, string sGesture, int nAnimationIndex)
    {
        
        Vector3 kPosiotn = WorldToUIPOsiton(sBottonWay);

        // A zero result only produces a log message; the gesture is still moved to that position.
        if (kPosiotn == Vector3.zero)
        {
            Debug.Log("手势位置获取错误");
        }

        
        GameObject kTransform = GameClient.Transform.FindChild(sGesture).gameObject;
        // 防止动画没有播放完成
        kTransform.SetActive(false);
        kTransform.transform.position = kPosiotn;
        Vector3 kLocalPos = kTransform.transform.localPosition;
        // After the world position is applied, local z is overwritten with -200 and local x and y
        // are kept.
        kTransform.transform.localPosition = new Vector3(kLocalPos.x, kLocalPos.y, -200);

        // 播放动效
        Animation kAnimation = kTransform.transform.FindChild("Effect_Common_XinShou_001").gameObject.animation;
        kAnimation.gameObject.transform.localPosition = new Vector3(kAnimation.gameObject.transform.localPosition.x, kAnimation.gameObject.transform.localPosition.y, 0);

        // The class is not a component and cannot run coroutines itself, so it uses
        // GameClient.Instance to host them; the clip starts one frame later, after the
        // SetActive(true) below.
        GameClient.Instance.StartCoroutine(AnimationPlay(kAnimation, nAnimationIndex));

        kTransform.SetActive(true);
    }

    // <summary>
    // 播放动画效果，为了使得状态正确，放帧后面
    // </summary>
    // <param name="kGameObject"></param>
    private IEnumerator AnimationPlay(Animation animation, int nAnimationIndex)
    {
        // Waiting one frame lets the gesture object activated at the end of ShowGesture become
        // live before Play is called.
        yield return null;

        // The index is appended to a fixed prefix: 1 gives "Effect_Common_XinShou_001", and 12
        // gives "Effect_Common_XinShou_0012".
        string sAnimationName = "Effect_Common_XinShou_00" + nAnimationIndex;
        if (animation != null)
        {
            // Loop mode keeps the clip repeating until something stops it or the object is
            // switched off.
            animation[sAnimationName].wrapMode = WrapMode.Loop;
            animation.Play("Effect_Common_XinShou_00" + nAnimationIndex);
        }
    }

    /// <summary>
    /// NGUI下的可视UI的转换
    /// </summary>
    /// <param name="sBottonWay"></param>
    /// <returns></returns>
    public Vector3 WorldToUIPOsiton(string sBottonWay)
    {
        // Resolves a hierarchy path to an object, then applies the same screen-space round trip as
        // the GameObject overload below.
        GameObject kGameObject = GameClient.Transform.FindChild(sBottonWay).gameObject;

        if (kGameObject == null)
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", sBottonWay));
        }

        Vector3 kPosition = kGameObject.transform.position;

        // 这个转换结果大概只能精确到像素，怎样放控制到比像素更精确的位置呢？
        Vector3 vScreenPoint = CameraMgr.instance.uiCamera.WorldToScreenPoint(kPosition);
        // The round trip keeps the target's screen x and y but replaces its depth with 0, so the
        // returned point lies on the camera plane and the target's own z is dropped.
        Vector3 kResult = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(vScreenPoint.x, vScreenPoint.y, 0));

        return kResult;
    }

    /// <summary>
    /// NGUI下的可视UI的转换
    /// </summary>
    /// <param name="kGameObject"></param>
    /// <returns></returns>
    public Vector3 WorldToUIPOsiton(GameObject kGameObject)
    {
        if (kGameObject == null)
        {
            Debug.LogError(string.Format("组件名称{0}对应的组件当前不存在", kGameObject.name));
        }

        // Same conversion as the path overload; SetFirstObjectToMengban uses this form because its
        // object comes from RightObject, not from a path.
        Vector3 kPosition = kGameObject.transform.position;

        // 这个转换结果大概只能精确到像素，怎样放控制到比像素更精确的位置呢？
        Vector3 vScreenPoint = CameraMgr.instance.uiCamera.WorldToScreenPoint(kPosition);
        Vector3 kResult = CameraMgr.instance.uiCamera.ScreenToWorldPoint(new Vector3(vScreenPoint.x, vScreenPoint.y, 0));

        return kResult;
    }

    /// <summary>
    /// 克隆
    /// </summary>
    /// <param name="kGameObject">克隆的物体</param>
    public GameObject CloneGameObject(GameObject kGameObject)
    {
        // Instantiate makes a new copy of the object and its children in the scene.
        var Ret = UnityEngine.GameObject.Instantiate(kGameObject) as GameObject; 
        
        return Ret;
    }

    /// <summary>
    /// 在技能装备中的手势动画
    /// </summary>
    /// <param name="sGesture"></param>
    public void SkillEquipGesture(string sStartPoint, string sEndPoint, string sGesture)
    {
        ulong kSkillID = GetSkillIDWithPlayerType();
        // The start button is a child named by the skill ID: with sStartPoint "A/B" and skill ID
        // 1001, the path becomes "A/B/1001".
        string resPath = sStartPoint + '/' + kSkillID.ToString();
        Vector3 kUIPostion = WorldToUIPOsiton(resPath);
        GameObject kTransform = GameClient.Transform.FindChild(sGesture).gameObject;
        kTransform.transform.position = kUIPostion;

        kTransform.SetActive(true);

        Vector3 kTargetUIPosition = WorldToUIPOsiton(sEndPoint);

        // iTween reads these keys: the gesture moves to the end point over 1.2 seconds after a 0.6
        // second delay, repeats by looping, and "onstart" names a callback that is called by name.
        Hashtable hashTable = new Hashtable();

        hashTable.Add("position", kTargetUIPosition);

        hashTable.Add("delay", 0.6f);

        hashTable.Add("time", 1.2f);

        hashTable.Add("loopType", "loop");

        hashTable.Add("onstart", "OnAnimationStart");

        iTween.MoveTo(kTransform, hashTable);

    }

    public void SetToggleEnabled()
    {
        // Turns the UIToggle back on for the skill button stored on ZwNoviceGuideMng.
        Singleton<ZwNoviceGuideMng>.Instance.m_kSkillButtom.GetComponent<UIToggle>().enabled = true;
    }

    private ulong GetSkillIDWithPlayerType()
    {
        PlayerType eType = GameClient.Instance.SelfPlayer.p_ePlayerType;
        NoviceGuideCheckTable kCheckTable = Singleton<DataTableMgr>.Instance.GetDataTable<NoviceGuideCheckTable>(DataTableName.NOVICE_GUIDE_CHECK_TABLE);
        // The player type's integer value, as text, is the table key: type 2 looks up "2".
        string sSkillID = kCheckTable.GetMainIDofUI(((int)eType).ToString());

        // uint.Parse throws FormatException if the table value is not a whole number; the uint is
        // then widened to the ulong return type.
        return uint.Parse(sSkillID);
    }

    private void OnAnimationStart()
    {
        // Restarts the fixed skill-screen effect through SkillPlayAnimation; OnAnimationEnd below
        // does exactly the same.
        GameObject kGameObject = GameClient.Transform.FindChild("UI/UISkill/Camera/Anchor/Panel_Effect/Effect_Common_XinShou_001").gameObject;
        Animation animation = kGameObject.animation;
        string sAnimationName = "Effect_Common_XinShou_001";

        GameClient.Instance.StartCoroutine(SkillPlayAnimation(animation, sAnimationName));
    }

    private void OnAnimationEnd()
    {
        GameObject kGameObject = GameClient.Transform.FindChild("UI/UISkill/Camera/Anchor/Panel_Effect/Effect_Common_XinShou_001").gameObject;
        Animation animation = kGameObject.animation;
        string sAnimationName = "Effect_Common_XinShou_001";

        GameClient.Instance.StartCoroutine(SkillPlayAnimation(animation, sAnimationName));
    }

    // <summary>
    // 技能界面的手势动画播放
    // </summary>
    // <param name="kGameObject"></param>
    IEnumerator SkillPlayAnimation(Animation kAnimation, string sAnimationName)
    {
        // After waiting one frame it stops every clip on the component and plays this one once, so
        // each call gives a single fresh run of the clip.
        yield return null;
        kAnimation.Stop();
        kAnimation[sAnimationName].wrapMode = WrapMode.Once;
        kAnimation.Play(sAnimationName);
    }


    /// <summary>
    /// 对第一个对象进行蒙版设置
    /// </summary>
    /// <param name="sModuleParent">对象的父类</param>
    /// <param name="sGesture">手势路径</param>
    /// <param name="nObjectType">第一个对象的类型</param>
    public void SetFirstObjectToMengban(string sModuleParent, string sGesture, int nObjectType, int nAnimationIndex)
    {
        // Works like ModuleSetParent followed by ShowGesture, but the object comes from
        // ZwNoviceGuideMng through the type number instead of a path, and the gesture's local z is
        // set to 0.
        Transform kModuleTransform = GameClient.Transform.FindChild(sModuleParent);

        OBJECT_TYPE ObjectType = (OBJECT_TYPE)nObjectType;

        GameObject kObject =  RightObject(ObjectType);
        // The old parent must be saved before reparenting; if the two lines were swapped, the
        // module itself would be saved and SetObejctToFormer could not put the object back.
        kObejctParent = kObject.transform.parent;
        kObject.transform.parent = kModuleTransform.transform;

        if (kObject.activeInHierarchy)
        {
            kObject.SetActive(false);
            kObject.SetActive(true);
        }

        // 使用布景碰撞器，就存在点击问题
        if (kObject.GetComponent<BoxCollider>() != null)
        {
            kObject.AddComponent<PlaySoundEffect>();
        }


        //设置手势的位置
        Vector3 kPosiotn = WorldToUIPOsiton(kObject);

        if (kPosiotn == Vector3.zero)
        {
            Debug.Log("手势位置获取错误");
        }

        GameObject kGameObject = GameClient.Transform.FindChild(sGesture).gameObject;
        // 防止动画没有播放完成
        kGameObject.SetActive(false);
        kGameObject.transform.position = kPosiotn;
        Vector3 kLocalPos = kGameObject.transform.localPosition;
        kGameObject.transform.localPosition = new Vector3(kLocalPos.x, kLocalPos.y, 0);

        // 播放动效
        Animation kAnimation = kGameObject.transform.FindChild("Effect_Common_XinShou_001").gameObject.animation;
        GameClient.Instance.StartCoroutine(AnimationPlay(kAnimation, nAnimationIndex));

        kGameObject.SetActive(true);


    }

    /// <summary>
    /// Maps each listed type to the matching first object held by ZwNoviceGuideMng; None and
    /// unlisted values fall through and return null.
    /// </summary>
    public GameObject RightObject(OBJECT_TYPE eObjectType)
    {
        if (eObjectType == OBJECT_TYPE.GemObject)
        {
            return Singleton<ZwNoviceGuideMng>.Instance.m_kFirstGemObject;
        }
        else if (eObjectType == OBJECT_TYPE.YuanLingObject)
        {
            return Singleton<ZwNoviceGuideMng>.Instance.m_kFirstYuanLingObject;
        }
        else if (eObjectType == OBJECT_TYPE.BagYuanLingObject)
        {
            return Singleton<ZwNoviceGuideMng>.Instance.m_kFirstBagYuanLingObject;
        }
        else if (eObjectType == OBJECT_TYPE.HuaMoObject)
        {
            return Singleton<ZwNoviceGuideMng>.Instance.m_kFirstHuaMoObject;
        }
        else if (eObjectType == OBJECT_TYPE.MGGameObject)
        {
            return Singleton<ZwNoviceGuideMng>.Instance.m_kFirstMGGameObject;
        }

        return null;
    }

    /// <summary>
    /// 对象恢复原本的位置及大小
    /// </summary>
    /// <param name="nObjectType"></param>
    public void SetObejctToFormer(int nObjectType)
    {
        OBJECT_TYPE eObjectType = (OBJECT_TYPE)nObjectType;
        GameObject kObjejct = RightObject(eObjectType);
        // This must follow SetFirstObjectToMengban with the same type; if kObejctParent was never
        // set, it is null and the object is moved to the scene root.
        kObjejct.transform.parent = kObejctParent;

        if (kObjejct.activeInHierarchy)
        {
            kObjejct.SetActive(false);
            kObjejct.SetActive(true);
        }

        // 使用布景碰撞器，就存在点击问题
        if (kObjejct.GetComponent<BoxCollider>() != null)
        {
            kObjejct.AddComponent<PlaySoundEffect>();
        }
    }

    // <summary>
    // 这里是延迟用的
    // </summary>
    // <return></return>
    public void ExecuteNothing()
    {

    }

    public void HuaMo()
    {
        // Hides Panel_Tiaozhan and Panel_Suipian, shows Panel_Beibao, and switches Toggle_3 on, so
        // this panel state is set directly without a click.
        GameClient.Transform.FindChild("UI/UIHuaMo/Camera/Anchor/Panel_Tiaozhan").gameObject.SetActive(false);
        GameClient.Transform.FindChild("UI/UIHuaMo/Camera/Anchor/Panel_Beibao").gameObject.SetActive(true);
        GameClient.Transform.FindChild("UI/UIHuaMo/Camera/Anchor/Panel_Suipian").gameObject.SetActive(false);
        GameClient.Transform.FindChild("UI/UIHuaMo/Camera/Anchor/Panel_Yeqain/Toggle_3").GetComponent<UIToggle>().value = true;
    }
}
}
