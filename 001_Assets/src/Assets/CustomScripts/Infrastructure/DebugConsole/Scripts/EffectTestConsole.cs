/*
 * Debug window that steps through the resources the beating-explode effect table lists for
 * precaching, loads each from its asset bundle, and puts an instance at the player's
 * animate-target node. That instance becomes the template. A second button clones it under
 * SceneEffectSet, and a third re-shows the latest clone. Each showing lasts two seconds and then
 * the clone is deactivated. m_bHide gates the third button so it appears only after a clone has
 * been hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AssemblyCSharp
{
    public class EffectTestConsole : MonoBehaviour
    {
        int m_nResourceIndex;
        GameObject m_kTemplateGameObject;
        GameObject m_kEffectGameObject;

        Rect m_kRect = new Rect(Screen.width * 0.45f, 10, Screen.width / 4, Screen.height * 0.9f);
        List<string> m_aResource = new List<string>();
        bool m_bHide = true;

        void Start()
        {
            Dictionary<string, AfterPrecacheOperateType> akResource = new Dictionary<string, AfterPrecacheOperateType>();
            BeatingExplodeEffectTable kTable = Singleton<DataTableMgr>.Instance.GetDataTable<BeatingExplodeEffectTable>(DataTableName.BEATING_EXPLODE_EFFECT_TABLE);
            kTable.GetPrecacheResource(akResource);
            // Only the resource names are kept; the precache operation types in the dictionary
            // values are dropped.
            m_aResource = new List<string>(akResource.Keys);
            Transform kEffectSet = GameClient.Transform.Find("GameObjectTemplateSet/GenericTemplateSet");
            // Both the template set and its parent are activated so that instances parented there
            // are active in the hierarchy.
            kEffectSet.gameObject.SetActive(true);
            kEffectSet.parent.gameObject.SetActive(true);
        }

        void Update()
        {
        }

        void OnGUI()
        {
            m_kRect = GUI.Window(99, m_kRect, RefreshWindow, "爆点特效测试");
        }

        void RefreshWindow(int nWindowID)
        {
            GUILayoutOption kOption = GUILayout.MinHeight(60.0f);
            if (GUILayout.Button("WWW方式", kOption))
            {
                // Resources are chosen round-robin: with three resources, the fifth click (index
                // 4) loads resource 1; the name is captured before the index advances, so the
                // callback uses the right one.
                string sResource = m_aResource[m_nResourceIndex % m_aResource.Count];
                ++m_nResourceIndex;
                ResMgr.instance.StartLoadBundleListForLoading(new string[] { sResource }, delegate()
                {
                    // The name with slashes turned into backslashes becomes the instance's name.
                    string sPath = sResource.Replace("/", @"\");
                    Transform kEffectSet = GameClient.Transform.Find("GameObjectTemplateSet/GenericTemplateSet");
                    UnityEngine.Object kObject = ResMgr.instance.LoadResourceFromBundle(sResource, string.Empty, true, typeof(GameObject));
                    if (kObject == null)
                    {
                        Debug.LogError(string.Format("资源{0}不存在", sResource));
                    }
                    else
                    {
                        GameObject kGameObject = Instantiate(kObject) as GameObject;
                        kGameObject.transform.parent = kEffectSet;
                        kGameObject.name = sPath;
                        kGameObject.SetActive(true);
                        kGameObject.transform.position = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET).transform.position;
                        m_kTemplateGameObject = kGameObject;
                    }
                });           
            }
            // The clone button exists only after a template has loaded.
            if (m_kTemplateGameObject != null)
            {
                if (GUILayout.Button("实例化方式", kOption))
                {
                    if (m_kTemplateGameObject != null)
                    {
                        GameObject kEffectGameObject = Instantiate(m_kTemplateGameObject.gameObject) as GameObject;
                        kEffectGameObject.transform.parent = GameClient.Transform.Find("SceneEffectSet");
                        m_kEffectGameObject = kEffectGameObject;
                        m_kEffectGameObject.transform.position = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET).transform.position;
                        kEffectGameObject.SetActive(true);

                        // The re-show button stays hidden while a clone is showing; the delayed
                        // callback deactivates the clone it captured locally and then allows
                        // re-showing.
                        m_bHide = true;
                        GameClient.Instance.OperateInTime(2.0f, delegate()
                        {
                            m_bHide = false;
                            kEffectGameObject.SetActive(false);
                        });
                    }
                }

            }

            if (m_bHide == false)
            {
                if (GUILayout.Button("重新显示方式", kOption))
                {
                    if (m_kEffectGameObject != null)
                    {
                        m_kEffectGameObject.SetActive(true);
                        m_kEffectGameObject.transform.position = GameClient.Instance.SelfPlayer.p_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET).transform.position;

                        //这里需要重新生命周期.
                        m_bHide = true;
                        // This callback reads m_kEffectGameObject when it fires two seconds later,
                        // not when it is scheduled.
                        GameClient.Instance.OperateInTime(2.0f, delegate()
                        {
                            m_bHide = false;
                            m_kEffectGameObject.SetActive(false);
                        });
                    }
                }
            }

            GUI.DragWindow();
        }
    }
}
