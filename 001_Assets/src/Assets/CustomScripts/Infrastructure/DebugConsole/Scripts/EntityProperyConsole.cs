/*
 * Debug window that lists every attribute of one entity, chosen by m_uEntityID, as name,
 * description and value in a scroll view, and tints that entity green while it is shown. Next and
 * previous buttons walk the exact Monster list in its returned order. The player button selects
 * the local player, and the close button destroys the console's GameObject. The monster list is
 * queried again on each step, so the selection follows the current world rather than a stored
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class EntityPropertyConsole : MonoBehaviour
    {
        public uint m_uEntityID = 0;                                                    //测试的对象ID

        Rect m_kRect = new Rect(0, Screen.height / 9, Screen.width / 3, Screen.height * 0.8f);
        Vector2 m_kScrollPlace = Vector2.zero;

        void Start()
        {
            // Subscribed here and removed in OnDestroy so the event center keeps no handler of a
            // destroyed console.
            EventCenter.Instance.m_dGameWorldStateChange += OnGameWorldStateChange;
        }

        void OnDestroy()
        {
            EventCenter.Instance.m_dGameWorldStateChange -= OnGameWorldStateChange;
        }

        void OnGameWorldStateChange(GameStateType eBeforeGameStateType, GameStateType eAfterGameStateType)
        {
        }

        void OnGUI()
        {
            // Window id 1 identifies this window among the GUI windows; storing the returned rect
            // keeps its dragged position.
            m_kRect = GUI.Window(1, m_kRect, RefreshWindow, "实体属性列表");
        }

        /// <summary>
        /// 获取下一个目标
        /// </summary>
        public void GetNextTarget()
        {
            //没获取到就拿到Index为0的
            List<Monster> m_akMonster = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntityExact<Monster>();
            // Linear search by ID; nIndex stays -1 when the current target is not a monster in the
            // list.
            int nIndex = -1;
            for (int i = 0; i < m_akMonster.Count; ++i)
            {
                Monster kMonster = m_akMonster[i];
                if (kMonster.p_uID == m_uEntityID)
                {
                    nIndex = i;
                    break;
                }
            }
            if (nIndex > -1)
            {
                int nNextIndex = nIndex + 1;
                // Wraps to the start: with 3 monsters at index 2, the next index 3 becomes 0.
                int nCircleIndex = nNextIndex % m_akMonster.Count;
                Monster kNextMonster = m_akMonster[nCircleIndex];
                m_uEntityID = kNextMonster.p_uID;
            }
            else
            {
                // With no current monster target the first monster is selected; an empty list
                // leaves the ID unchanged.
                if (m_akMonster.Count > 0)
                {
                    Monster m_kMonster = m_akMonster[0];
                    m_uEntityID = m_kMonster.p_uID;
                }
            }
        }

        /// <summary>
        /// 获取前一个目标
        /// </summary>
        public void GetBeforeTarget()
        {
            //没获取到就拿到最后一个
            List<Monster> m_akMonster = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntityExact<Monster>();
            int nIndex = -1;
            for (int i = 0; i < m_akMonster.Count; ++i)
            {
                Monster kMonster = m_akMonster[i];
                if (kMonster.p_uID == m_uEntityID)
                {
                    nIndex = i;
                    break;
                }
            }
            if (nIndex > -1)
            {
                int nNextIndex = nIndex - 1;
                // Stepping back from index 0 goes to the last monster, e.g. index 2 of 3; the
                // modulo below then leaves an in-range index as it is.
                if (nNextIndex < 0)
                {
                    nNextIndex = m_akMonster.Count - 1;
                }

                int nCircleIndex = nNextIndex % m_akMonster.Count;
                Monster kNextMonster = m_akMonster[nCircleIndex];
                m_uEntityID = kNextMonster.p_uID;
            }
            else
            {
                // With no current monster target the last monster is selected; an empty list
                // leaves the ID unchanged.
                if (m_akMonster.Count > 0)
                {
                    Monster m_kMonster = m_akMonster[m_akMonster.Count - 1];
                    m_uEntityID = m_kMonster.p_uID;
                }
            }
        }

        void RefreshWindow(int nWindowID)
        {
            // Buttons are drawn before the scene and entity checks, so they work even when there
            // is nothing to list.
            if (GUILayout.Button("下一个"))
            {
                GetNextTarget();
            }
            if (GUILayout.Button("上一个"))
            {
                GetBeforeTarget();
            }
            if (GUILayout.Button("玩家"))
            {
                m_uEntityID = GameClient.Instance.SelfPlayer.p_uID;
            }

            if (GUILayout.Button("关闭"))
            {
                Destroy(this.gameObject);
            }
            if (GameClient.Instance.p_kWorld.p_kScene == null)
            {
                return;
            }
            Entity kEntity = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(m_uEntityID);
            if (kEntity == null)
            {
                return;
            }
            if (kEntity.Data == null)
            {
                return;
            }
            MovableEntityObject kMovableEntityObject = kEntity.p_kEntityObject as MovableEntityObject;
            if (kMovableEntityObject != null)
            {
                // The green tint is requested on every OnGUI pass while this entity is selected.
                kMovableEntityObject.ChangeColor(Color.green, 0.2f);
            }
            m_kScrollPlace = GUILayout.BeginScrollView(m_kScrollPlace);
            foreach (string sName in kEntity.Data.AttributeDict.Keys)
            {
                Variable kValue = null;
                // Actor data reports the final compound value of each attribute; other data
                // reports the dynamic attribute's value, and a missing one is logged instead of
                // listed.
                ActorData kActorData = kEntity.Data as ActorData;
                if (kActorData != null)
                {
                    kValue = kActorData.GetFinalCompoundAttribute(sName);
                }
                else
                {
                    DynamicAttribute kDynamicAttribute = kEntity.Data.GetAttribute(sName);
                    if (kDynamicAttribute != null)
                    {
                        kValue = kDynamicAttribute.AttributeValue;
                    }
                    else
                    {
                        Debug.LogError(string.Format("{0}属性异常", sName));
                    }
                }
                if (kValue != null)
                {
                    string sValue = kValue.AsString();
                    AttributeTemplet kTemplet = Singleton<AttributeFactory>.Instance.GetAttributeTemplet(sName);
                    // Each line reads name(description):value, taking the description from the
                    // attribute templet.
                    string sPrint = string.Format("{0}({1}):{2}", sName, kTemplet.Desc, sValue);
                    GUILayout.Label(sPrint);
                }
                else
                {
                    Debug.LogError(string.Format("{0}属性异常", sName));
                }
            }
            GUILayout.EndScrollView();
            GUI.DragWindow();
        }
    }
}
