/*
 * Lists players who applied to join the guild as toggles that can be ticked and then accepted or
 * refused together. Refresh starts a coroutine that clears the old toggles, waits a frame, then
 * clones a hidden template for each ApplyList entry that has no row yet. Each clone's name carries
 * the applicant's MemGuid. OnDealApplyList reads the GUIDs back out of the ticked clones' names
 * and passes them to QueryDealApply, so that naming format links the two.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

namespace AssemblyCSharp
{
    public class UIBangPaiGuanLi : BangPaiPageBase
    {
        private StringTable m_stringTable;
        private EntityTemplateTable m_entityTemplateTable;
        private MagicGhostTables m_mgTables;

        private GameObject m_btnJieShou;
        private GameObject m_btnJuJue;
        /// <summary>
        /// Hidden row copied once per applicant; it is kept out of clearing by its name,
        /// ToggleTemplate.
        /// </summary>
        private GameObject m_ToggleTemplate;

        private GameObject m_SelectedToggle;

        private Transform m_ApplyListParent;
        /// <summary>
        /// Toggles created by the latest refresh; OnDealApplyList reads only these.
        /// </summary>
        private List<GameObject> m_ApplyGameObjectList;

        private UIScrollBar m_ListBar;

        private float m_ToggleStartPosX;
        /// <summary>
        /// Vertical distance between rows, in local units.
        /// </summary>
        private float m_fToggleSpacing = 92f;

        private float m_ToggleStartPosY = 167f;

        public UIBangPaiGuanLi()
        {
        }
        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);

            m_stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            m_mgTables = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);

            m_ApplyGameObjectList = new List<GameObject>();

            m_SelectedToggle = null;
        }

        public override void Start()
        {

            m_ApplyListParent = m_Panel.transform.FindChild("ApplyList");
            m_ToggleTemplate = m_Panel.transform.FindChild("ApplyList/ToggleTemplate").gameObject;
            // The template stays hidden so it never appears as an applicant row; each clone is
            // activated on its own.
            m_ToggleTemplate.SetActive(false);

            UIScrollView scrollView = m_Panel.transform.FindChild("ApplyList").GetComponent<UIScrollView>();

            m_btnJieShou = m_Panel.transform.FindChild("Sprite_Di/AcceptBtn").gameObject;
            m_btnJuJue = m_Panel.transform.FindChild("Sprite_Di/RefuseBtn").gameObject;

            UIEventListener.Get(m_Panel.transform.FindChild("Sprite_Di/CloseBtn").gameObject).onClick += OnCloseClick;
            UIEventListener.Get(m_btnJieShou).onClick += OnJieShouBtnClick;
            UIEventListener.Get(m_btnJuJue).onClick += OnJuJueBtnClick;

            m_btnJieShou.AddComponent<PlaySoundEffect>();
            m_btnJuJue.AddComponent<PlaySoundEffect>();
            m_ToggleTemplate.AddComponent<PlaySoundEffect>();
            m_Panel.transform.FindChild("Sprite_Di/CloseBtn").gameObject.AddComponent<PlaySoundEffect>();
        }



        public override void OnShow()
        {
            base.OnShow();

            Refresh();
        }

        public override void Refresh()
        {
            // The coroutine runs through StartCoroutine on the panel logic object.
            m_PanelLogicObject.StartCoroutine(RefreshApplyList());
        }

        void ClearApplyList()
        {
            for (int i = 0; i < m_ApplyGameObjectList.Count; ++i)
            {
                // Immediate destruction removes the old rows at once, so the rebuild's child-name
                // check no longer sees them.
                GameObject.DestroyImmediate(m_ApplyGameObjectList[i]);
            }
            m_ApplyGameObjectList.Clear();

            // This second pass walks the list parent's children and destroys those not named
            // ToggleTemplate.
            for (int i = 0; i < m_ApplyListParent.childCount; ++i)
            {
                if (m_ApplyListParent.GetChild(i).name != "ToggleTemplate")
                {
                    GameObject.DestroyImmediate(m_ApplyListParent.GetChild(i).gameObject);
                }

            }
        }

        IEnumerator RefreshApplyList()
        {
            ClearApplyList();
            // Yielding a plain value such as 5 makes Unity resume the coroutine on the next frame;
            // the number itself has no effect.
            yield return 5;

            EntityTemplateTable entityTemplateTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            ActorProfileTable actorPerfileTable = Singleton<DataTableMgr>.Instance.GetDataTable<ActorProfileTable>(DataTableName.ACTOR_PROFILE_TABLE);
            List<GuildMember> applyList = m_PanelLogicObject.IGuildMgr.GuildSys.ApplyList;
            for (int i = 0; i < applyList.Count; ++i)
            {
                bool bIsCanCreat = true;
                // Skips an applicant when a child with that Toggle_ name already exists, so one
                // GUID never gets two rows.
                for (int j = 0; j < m_ApplyListParent.childCount; ++j)
                {
                    if (m_ApplyListParent.GetChild(j).name == ("Toggle_" + applyList[i].MemGuid.ToString()))
                    {
                        bIsCanCreat = false;
                        break;
                    }
                }
                if (bIsCanCreat)
                {
                    GameObject toggle = UnityEngine.GameObject.Instantiate(m_ToggleTemplate) as GameObject;
                    toggle.transform.parent = m_ApplyListParent;
                    // Example: MemGuid 12345 gives Toggle_12345. OnDealApplyList splits the name
                    // on '_' and parses token 1 back to 12345, so the name must keep exactly one
                    // underscore before the GUID.
                    toggle.name = "Toggle_" + applyList[i].MemGuid.ToString();
                    // y = 167 - i * 92, so i = 0 sits at 167, i = 1 at 75 and i = 2 at -17.
                    // Because i is the ApplyList index, a skipped applicant leaves a gap.
                    toggle.transform.localPosition = new Vector3(m_ToggleStartPosX, m_ToggleStartPosY - i * m_fToggleSpacing, 0.0f);
                    toggle.transform.localScale = Vector3.one;
                    toggle.AddComponent<UISprite>();

                    UILabel levelLabel = toggle.transform.FindChild("Background/Label_DengJi").GetComponent<UILabel>();
                    UILabel nameLabel = toggle.transform.FindChild("Background/Label_Name").GetComponent<UILabel>();
                    UISprite uiPortrait = toggle.transform.FindChild("Background/Sprite_TouXiang").GetComponent<UISprite>();

                    EntityTemplate entityTemplate = entityTemplateTable.GetPlayerTemplate((PlayerType)applyList[i].Occupation);


                    levelLabel.text = "Lv." + applyList[i].Level.ToString();
                    nameLabel.text = applyList[i].Name;
                    // The portrait is chosen from the applicant's occupation cast to PlayerType.
                    actorPerfileTable.SetNormalSprite(uiPortrait, (PlayerType)applyList[i].Occupation);

                    toggle.SetActive(true);
                    // Every new row starts unticked.
                    toggle.GetComponent<UIToggle>().value = false;

                    m_ApplyGameObjectList.Add(toggle);
                }
            }


            Vector3 nowpos = m_ApplyListParent.localPosition;
            SpringPanel.Begin(m_ApplyListParent.gameObject, new Vector3(nowpos.x + 0.1f, nowpos.y - 0.1f, nowpos.z), 8f);
            // Dragging is turned off when all rows fit inside the view.
            m_ApplyListParent.GetComponent<UIScrollView>().disableDragIfFits = true;
        }

        void OnJieShouBtnClick(GameObject btn)
        {

            OnDealApplyList(true);
        }

        void OnJuJueBtnClick(GameObject btn)
        {
            OnDealApplyList(false);
        }

        /// <summary>
        /// bPassed is true from AcceptBtn and false from RefuseBtn. The request goes out even when
        /// no toggle is ticked, carrying an empty list.
        /// </summary>
        void OnDealApplyList(bool bPassed)
        {
            List<UInt64> memberIDList = new List<UInt64>();
            for (int i = 0; i < m_ApplyGameObjectList.Count; ++i)
            {
                UIToggle toggle = m_ApplyGameObjectList[i].GetComponent<UIToggle>();
                if (toggle.value == true)
                {
                    string[] name_token = m_ApplyGameObjectList[i].name.Split('_');
                    memberIDList.Add(UInt64.Parse(name_token[1]));
                }
            }

            m_PanelLogicObject.IGuildMgr.QueryDealApply(bPassed, memberIDList);
        }

        void OnCloseClick(GameObject btn)
        {
            m_PanelLogicObject.ShenQingGuanLi.Hide();
        }
    }
}
