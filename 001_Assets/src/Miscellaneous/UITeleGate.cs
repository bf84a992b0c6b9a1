/*
 * Neutral scene object that opens a UI panel named in the scene XML. With NeedHit (the default) it
 * opens when the local player walks into it; with NeedHit false it opens on press and release.
 * Pressing scales the object up, dims it and marks it as the world's selected entity; releasing
 * undoes both and opens the panel. ShowUI resolves the panel type by reflection, gates the dungeon
 * panel on tasks, then disables input and moves the player.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Reflection;

namespace AssemblyCSharp
{
    public class UITeleGate : CollideDetector,IClickableEntity
    {
        public string UIName;
        public string FuncName;

        /// <summary>
        /// Becomes true after the first Update, so OnEnter does nothing before the object has been
        /// updated once.
        /// </summary>
        private bool m_bReady = false;
        /// <summary>
        /// Caches a positive dungeon-task check. Nothing here sets it back to false, so the scan
        /// runs only until it first succeeds.
        /// </summary>
        private bool mIsOpenDungeonSelectPanel = false;

        //默认被碰到漆弹
        private bool mNeedHit = true;

        /// <summary>
        /// Press scale factor: a localScale of (1,1,1) tweens to (1.02,1.02,1.02). A zero primitive
        /// scale means the original scale has not been captured yet.
        /// </summary>
        private float m_fScaleCoefficient = 1.02f;
        private Vector3 m_kPrimitiveScale = Vector3.zero;
        private Vector3 m_kAfterScale = Vector3.zero;

        public UITeleGate(string sTemplate)
            : base(sTemplate)
        {
            // InputMgr raises these events for any object, so OnClick and ResetSelectedState
            // filter for this entity. Dispose removes the handlers so the singleton stops calling
            // into a disposed gate.
            InputMgr.Instance.onObjectPressed += OnClick;
            InputMgr.Instance.onObjectReleased += ResetSelectedState;
            p_eAllianceType = AllianceType.NEUTRAL;
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            m_bReady = true;
        }

        public override void Dispose()
        {
            base.Dispose();
            InputMgr.Instance.onObjectPressed -= OnClick;
            InputMgr.Instance.onObjectReleased -= ResetSelectedState;
        }

        public override void OnEnter(Entity kOtherEntity)
        {
            if (m_bReady == false) {
                return;
            }
           
            if(kOtherEntity == GameClient.Instance.SelfPlayer && mNeedHit) {
                //做任务功能
                ShowUI();
                GameClient.Instance.SelfPlayer.p_kPerformerController.Idle();
            }
        }

        public override void ReadSceneFile(XmlElement kXmlElement)
        {
            base.ReadSceneFile(kXmlElement);

            UIName = kXmlElement.GetAttribute("UI");
            FuncName = kXmlElement.GetAttribute("Function");

            // bool.Parse throws on anything other than true/false text. With NeedHit false, the
            // object moves to layer 9 and OnEnter ignores collisions, leaving the press handlers
            // to open the UI.
            if (kXmlElement.HasAttribute("NeedHit")) {
                mNeedHit = bool.Parse(kXmlElement.GetAttribute("NeedHit"));
            }

            if (!mNeedHit) {
                NGUITools.SetLayer(p_kEntityObject.gameObject(), 9);
            }
        }

        private void ShowUI()
        {
            // Type.GetType with a namespace-qualified name searches only the calling assembly and
            // the core library; an unknown UIName returns silently.
            Type uiMethodType = Type.GetType("AssemblyCSharp."+ UIName);

            if (uiMethodType == null) {
                return;
            }

            if (UIName.Equals("UISelectDungeonPanel")) {
                StringTable kStringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                TaskSystem taskSystem = GameClient.Instance.SelfPlayer.Data.TaskSystem;
                // The panel is refused when there is a current task, no completed tasks, and the
                // current task has no dungeon id.
                Task kTask = taskSystem.GetCurrentTask();

                //需要判断是否有副本任务
                if (kTask != null && taskSystem.TaskSet.CompletedTaskList.Count == 0 && kTask.TaskTemplet.p_uDungeonID == 0) {
                    UIMgr.instance.ShowToast(kStringTable.GetString(LocalStringIndex.NO_TAKE_DUNGEON_TASK));
                    return;
                }

                // Otherwise the panel opens only if some completed or in-progress task refers to a
                // dungeon.
                if (!mIsOpenDungeonSelectPanel) {
                    for (int i = 0; i < taskSystem.TaskSet.CompletedTaskList.Count; i++) {
                        TaskTemplet kTaskTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(taskSystem.TaskSet.CompletedTaskList[i].TaskId);
                        if (kTaskTemplet.p_uDungeonID != 0) {
                            mIsOpenDungeonSelectPanel = true;
                            break;
                        }
                    }

                    foreach (uint uiTaskID in taskSystem.TaskSet.ProcessTaskList.Keys) {
                        TaskTemplet kTaskTemplet = Singleton<TaskFactory>.Instance.GetTaskTemplet(uiTaskID);
                        if (kTaskTemplet.p_uDungeonID != 0) {
                            mIsOpenDungeonSelectPanel = true;
                            break;
                        }
                    }

                    if (!mIsOpenDungeonSelectPanel) {
                        UIMgr.instance.ShowToast(kStringTable.GetString(LocalStringIndex.NO_TAKE_DUNGEON_TASK));
                        return;
                    }
                }

                // Prevents a second open while the panel is still loading or already shown.
                if(UIMgr.instance.BeUILoading<UISelectDungeonPanel>()) {
                    return;
                }

                if(UIMgr.instance.IsOpen<UISelectDungeonPanel>()) {
                    return;
                }
            }


            // Because the panel type is known only as a string, reflection builds
            // UIMgr.ShowUi<T>(), or UIMgr.SendMessage<T>(FuncName) when a Function attribute was
            // given.
            if (string.IsNullOrEmpty(FuncName)) {
                typeof(UIMgr).GetMethod("ShowUi").MakeGenericMethod(uiMethodType).Invoke(UIMgr.instance, null);
            } else {
                typeof(UIMgr).GetMethod("SendMessage", new Type[] { typeof(string) }).MakeGenericMethod(uiMethodType).Invoke(UIMgr.instance, new object[] { FuncName });
            }

            //获得人物在正前方（x坐标的最大值，这样在选择人物的时候，摄像机可以直接拉到人物正前方）。
            InputMgr.Instance.Disable();
            // Input is disabled here and is not re-enabled by this class.
            Vector3 vec = GameClient.Instance.SelfPlayer.p_kEntityObject.gameObject().transform.localPosition;
            vec.x = 10.5f;
            GameClient.Instance.SelfPlayer.p_kEntityObject.gameObject().transform.localPosition = vec;
        }

        public void OnClick(GameObject go) {
            //如果不需要选择（碰撞漆弹）直接看这
            if(mNeedHit) {
                return;
            }

            if (go == null)
            {
                return;
            }


            GameObjectValue kGameObjectValue = go.GetComponent<GameObjectValue>();

            if (kGameObjectValue == null || kGameObjectValue.m_kEntity != this)
            {
                return;
            }

            // Only the first press records the original scale, so later presses tween from the
            // unscaled size.
            if (Vector3.Equals(m_kPrimitiveScale, Vector3.zero))
            {
                m_kPrimitiveScale = p_kEntityObject.gameObject().transform.localScale;
            }

            m_kAfterScale = new Vector3(m_kPrimitiveScale.x * m_fScaleCoefficient, m_kPrimitiveScale.y * m_fScaleCoefficient,
                 m_kPrimitiveScale.z * m_fScaleCoefficient);
            (p_kEntityObject as CollideDetectorObject).SetTweenScale(p_kEntityObject.gameObject(), m_kPrimitiveScale, m_kAfterScale);

            (p_kEntityObject as CollideDetectorObject).ChangeIllumin(0.5f);
            // Marking the selection lets the release handler tell that this gate was the one
            // pressed.
            GameClient.Instance.p_kWorld.SelectedEntity = this;
        }

        /// <summary>
        /// Runs on every release event. Only the gate that is the current selection clears it,
        /// restores illumination and scale, and opens its UI.
        /// </summary>
        public void ResetSelectedState()
        {
            if (mNeedHit) {
                return;
            }

            if (GameClient.Instance.p_kWorld.SelectedEntity != this)
            {
                return;
            }

            GameClient.Instance.p_kWorld.SelectedEntity = null;

            (p_kEntityObject as CollideDetectorObject).ChangeIllumin(1.0f);
            (p_kEntityObject as CollideDetectorObject).SetTweenScale(p_kEntityObject.gameObject(), m_kAfterScale, m_kPrimitiveScale);

            ShowUI();
        }
    }
}
