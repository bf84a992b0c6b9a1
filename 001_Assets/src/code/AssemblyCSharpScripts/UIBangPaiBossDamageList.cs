/*
 * Rebuilds the boss damage ranking from the guild's boss data each time the page is shown or
 * refreshed. The old rows are destroyed, the kill name and the player's own rank and damage are
 * filled in, one row is cloned from the hidden template for each entry, and the grid is then
 * repositioned. Start must run first, since it finds the labels, grid and template and hides the
 * template so that the template never shows as a row.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp
{
    /// <summary>
    /// 仙盟BOSS伤害排行（仙盟界面的Panel_BossDamageList）：击杀者、各成员伤害排名、自己的排名和伤害。
    /// 数据由GuildMgr.OnGroupBossHarmInfoRespond存入GuildBoss后，UIBangPai.RefreshDamageList调用Refresh。
    /// 页面节点：Label_KillName, Label_MyRank, Label_MyHarm, Panel_List/Grid/Item（Label_Rank, Label_Name, Label_Harm），Button
    /// </summary>
    public class UIBangPaiBossDamageList : BangPaiPageBase
    {
        private UILabel m_kKillNameLabel;
        private UILabel m_kMyRankLabel;
        private UILabel m_kMyHarmLabel;
        private Transform m_kGrid;
        private GameObject m_kTemplate;
        /// <summary>
        /// Holds the rows made by the last Refresh so the next one can destroy them.
        /// </summary>
        private List<GameObject> m_kCellList = new List<GameObject>();

        public UIBangPaiBossDamageList()
        {
        }

        public override void Start()
        {
            Transform kPanel = m_Panel.transform;
            m_kKillNameLabel = kPanel.FindChild("Label_KillName").GetComponent<UILabel>();
            m_kMyRankLabel = kPanel.FindChild("Label_MyRank").GetComponent<UILabel>();
            m_kMyHarmLabel = kPanel.FindChild("Label_MyHarm").GetComponent<UILabel>();
            m_kGrid = kPanel.FindChild("Panel_List/Grid");
            m_kTemplate = m_kGrid.FindChild("Item").gameObject;
            m_kTemplate.SetActive(false);
            UIEventListener.Get(kPanel.FindChild("Button").gameObject).onClick += delegate(GameObject go)
            {
                m_PanelLogicObject.GuidBossDamageList.Hide();
            };
        }

        public override void OnShow()
        {
            Refresh();
        }

        public override void Refresh()
        {
            for (int i = 0; i < m_kCellList.Count; i++)
            {
                // Each row is deactivated before Object.Destroy because Destroy only removes the
                // object after the current frame, so the old row would otherwise stay visible
                // until then.
                m_kCellList[i].SetActive(false);
                Object.Destroy(m_kCellList[i]);
            }
            m_kCellList.Clear();

            Guild kGuild = m_PanelLogicObject.IGuildMgr.GuildSys.IGuild;
            if (kGuild == null || kGuild.GuildBossData == null)
            {
                // With no guild or boss data, the old rows are already gone and the labels keep
                // their previous text.
                return;
            }
            GuildBoss kBoss = kGuild.GuildBossData;
            m_kKillNameLabel.text = kBoss.KillBossName;
            //没有排名、没有伤害时为uint.MaxValue
            m_kMyRankLabel.text = kBoss.MyRank == uint.MaxValue ? "-" : kBoss.MyRank.ToString();
            m_kMyHarmLabel.text = kBoss.MyHarm == uint.MaxValue ? "0" : kBoss.MyHarm.ToString();

            if (kBoss.HarmInfo == null)
            {
                return;
            }
            // Rows follow the order of HarmInfo, and the rank shown is the index plus one, because
            // the list is not sorted here.
            for (int i = 0; i < kBoss.HarmInfo.Count; i++)
            {
                vallerel.GroupBossHarmInfo kHarm = kBoss.HarmInfo[i];
                GameObject kCell = Object.Instantiate(m_kTemplate) as GameObject;
                kCell.name = (i + 1).ToString();
                // After reparenting, each row is reset to zero position and unit scale, because
                // setting the parent keeps the world transform.
                kCell.transform.parent = m_kGrid;
                kCell.transform.localPosition = Vector3.zero;
                kCell.transform.localScale = Vector3.one;
                kCell.SetActive(true);
                kCell.transform.FindChild("Label_Rank").GetComponent<UILabel>().text = (i + 1).ToString();
                kCell.transform.FindChild("Label_Name").GetComponent<UILabel>().text = kHarm.sName;
                kCell.transform.FindChild("Label_Harm").GetComponent<UILabel>().text = kHarm.uHarm.ToString();
                m_kCellList.Add(kCell);
            }
            // Lays out the rows only after all of them have been added.
            m_kGrid.GetComponent<UIGrid>().Reposition();
        }
    }
}
