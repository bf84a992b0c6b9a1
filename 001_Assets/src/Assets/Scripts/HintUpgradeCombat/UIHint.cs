/*
 * Shows up to two hints from HintUpgradeCombatMgr.GetOpenSystem, each with an icon, text and a go
 * button; missing or null entries hide their slot. The go button looks for a type in this assembly
 * whose simple name equals the hint's UI name. It then closes this screen and calls UIMgr.ShowUi
 * with that type through reflection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 悟道界面：副本失败回城后提示两个已开放的提升战力的系统，点击前往打开该系统界面。
    /// 界面节点（Camera/Anchor下）：Hint1|Hint2（Sprite_Icon, Label_Text, Button/Label），Button_Close
    /// </summary>
    public class UIHint : UILogicBase
    {
        public static string assetUrl = "UI/UIWuDao.zwres";

        private const int HINT_NUM = 2;

        private List<HintCombatInfo> m_kHintList;
        private Transform[] m_aHintNode = new Transform[HINT_NUM];

        void Awake()
        {
            Transform kAnchor = transform.FindChild("Camera/Anchor");
            for (int i = 0; i < HINT_NUM; i++)
            {
                m_aHintNode[i] = kAnchor.FindChild("Hint" + (i + 1));
                // Both go buttons share one handler, which recovers the slot from the button's
                // parent node.
                UIEventListener.Get(m_aHintNode[i].FindChild("Button").gameObject).onClick = OnGoToClick;
            }
            UIEventListener.Get(kAnchor.FindChild("Button_Close").gameObject).onClick = OnCloseClick;
            BeginUi(gameObject);
        }

        void Start()
        {
            // The list is fetched in Start, so a click handled before then sees null and is
            // ignored.
            m_kHintList = Singleton<HintUpgradeCombatMgr>.Instance.GetOpenSystem();
            for (int i = 0; i < HINT_NUM; i++)
            {
                Transform kNode = m_aHintNode[i];
                // Fewer than two entries, or a null entry, hides that slot.
                if (i >= m_kHintList.Count || m_kHintList[i] == null)
                {
                    kNode.gameObject.SetActive(false);
                    continue;
                }
                HintCombatInfo kInfo = m_kHintList[i];
                kNode.gameObject.SetActive(true);
                UISprite kIcon = kNode.FindChild("Sprite_Icon").GetComponent<UISprite>();
                kIcon.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.TownAtlas);
                kIcon.spriteName = kInfo.sIconName;
                kNode.FindChild("Label_Text").GetComponent<UILabel>().text = kInfo.sHintText;
                kNode.FindChild("Button/Label").GetComponent<UILabel>().text = kInfo.sButtonName;
            }
        }

        //前往：打开提示的系统界面
        private void OnGoToClick(GameObject kButton)
        {
            int nIndex = Array.IndexOf(m_aHintNode, kButton.transform.parent);
            // Guards against clicks before Start and against buttons outside the two hint nodes.
            if (m_kHintList == null || nIndex < 0 || nIndex >= m_kHintList.Count)
            {
                return;
            }
            //界面类按类名找：多数在AssemblyCSharp下，UISkill在全局命名空间
            Type kSysType = Array.Find(typeof(UIHint).Assembly.GetTypes(), t => t.Name == m_kHintList[nIndex].sUIName);
            // The screen closes even when no type matched, and in that case nothing opens.
            UIMgr.instance.CloseUi<UIHint>();
            if (kSysType != null)
            {
                // Reflection needs exactly one public method named ShowUi taking no arguments, and
                // the found type must satisfy its generic constraints, or the call throws.
                typeof(UIMgr).GetMethod("ShowUi").MakeGenericMethod(kSysType).Invoke(UIMgr.instance, null);
            }
        }

        private void OnCloseClick(GameObject kButton)
        {
            UIMgr.instance.CloseUi<UIHint>();
        }
    }
}
