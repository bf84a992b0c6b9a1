/*
 * Arena selection window with two panels. Start caches the widgets by fixed hierarchy paths,
 * registers click handlers and shows the selection panel while hiding the JiuTian panel. The
 * selection panel's exit button and the JiuTian panel's close button both close the whole UI. The
 * five opponent buttons share GetEnemy, which receives the clicked GameObject. SetRecord writes
 * four record lines, and OnDestroy removes each handler Start added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    class UIArenaSelect : UILogicBase
    {
        public static string assetUrl = "UI/UIPvP.zwres";

        /// <summary>
        /// Root of the first panel, visible when the window opens.
        /// </summary>
        private Transform m_selectArenaWindow = null;
        /// <summary>
        /// Second panel holding the player summary, the record labels and the five opponent slots;
        /// hidden on open.
        /// </summary>
        private Transform m_JiuTianLunJianWindow = null;
        private Transform m_JiuTianLunJianBtn = null; 
        private Transform m_DouShenZhiZhengBtn = null; 
        private Transform m_ExitBtn = null;        
        private Transform m_ExitBtn1 = null;
        private UILabel m_playerName = null;
        private UILabel m_palyerLevel = null;
        private UILabel m_playerRank = null;
        private UILabel m_arenaNum = null;
        /// <summary>
        /// Buttons inside Object_1 to Object_5 of the JiuTian panel; m_enemyData1 to m_enemyData5
        /// hold those slot objects themselves.
        /// </summary>
        private Transform m_enemyBtn1 = null;
        private Transform m_enemyBtn2 = null;
        private Transform m_enemyBtn3 = null;
        private Transform m_enemyBtn4 = null;
        private Transform m_enemyBtn5 = null;
        private Transform m_enemyData1 = null;
        private Transform m_enemyData2 = null;
        private Transform m_enemyData3 = null;
        private Transform m_enemyData4 = null;
        private Transform m_enemyData5 = null;
        /// <summary>
        /// Labels Label_1 to Label_4 under Object_Pk, filled in order by SetRecord.
        /// </summary>
        private UILabel m_record1 = null;
        private UILabel m_record2 = null;
        private UILabel m_record3 = null;
        private UILabel m_record4 = null;

        void Start()
        {      
            m_selectArenaWindow = transform.Find("Camera/Anchor/Panel_Select");
            m_JiuTianLunJianWindow = transform.Find("Camera/Anchor/Panel_JiuTian");
            
            m_JiuTianLunJianBtn = m_selectArenaWindow.Find("Button_JiuTian");
            m_DouShenZhiZhengBtn = m_selectArenaWindow.Find("Button_DouShen");
            m_ExitBtn = m_selectArenaWindow.Find("Button_Exit");
            // Each += here has a matching -= in OnDestroy, eight in total.
            UIEventListener.Get(m_DouShenZhiZhengBtn.gameObject).onClick += DouShenZhiZheng;
            UIEventListener.Get(m_ExitBtn.gameObject).onClick += Exit;

            m_ExitBtn1 = m_JiuTianLunJianWindow.Find("Object_DiBan/Button_Close");
            m_playerName = m_JiuTianLunJianWindow.Find("Object_JueSe/Sprite_Name/Label").GetComponent<UILabel>();
            m_palyerLevel = m_JiuTianLunJianWindow.Find("Object_JueSe/Sprite_1/Label_Level").GetComponent<UILabel>();
            m_playerRank = m_JiuTianLunJianWindow.Find("Object_JueSe/Sprite_1/Label_PaiMing").GetComponent<UILabel>();
            m_arenaNum = m_JiuTianLunJianWindow.Find("Object_JueSe/Sprite_1/Label_PkNum").GetComponent<UILabel>();
            m_record1 = m_JiuTianLunJianWindow.Find("Object_Pk/Label_1").GetComponent<UILabel>();
            m_record2 = m_JiuTianLunJianWindow.Find("Object_Pk/Label_2").GetComponent<UILabel>();
            m_record3 = m_JiuTianLunJianWindow.Find("Object_Pk/Label_3").GetComponent<UILabel>();
            m_record4 = m_JiuTianLunJianWindow.Find("Object_Pk/Label_4").GetComponent<UILabel>();

            m_enemyBtn1   = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_1/Button");
            m_enemyBtn2   = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_2/Button");
            m_enemyBtn3   = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_3/Button");
            m_enemyBtn4   = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_4/Button");
            m_enemyBtn5   = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_5/Button");
            m_enemyData1  = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_1");
            m_enemyData2  = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_2");
            m_enemyData3  = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_3");
            m_enemyData4  = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_4");
            m_enemyData5  = transform.Find("Camera/Anchor/Panel_JiuTian/Object_Pk/Object_5");
            // Both exit buttons share one handler, so either closes the entire window rather than
            // just one panel.
            UIEventListener.Get(m_ExitBtn1.gameObject).onClick += Exit;
            UIEventListener.Get(m_enemyBtn1.gameObject).onClick += GetEnemy;
            UIEventListener.Get(m_enemyBtn2.gameObject).onClick += GetEnemy;
            UIEventListener.Get(m_enemyBtn3.gameObject).onClick += GetEnemy;
            UIEventListener.Get(m_enemyBtn4.gameObject).onClick += GetEnemy;
            UIEventListener.Get(m_enemyBtn5.gameObject).onClick += GetEnemy;


            // The panel states are set after every lookup, because Find on a transform does not
            // search inactive children differently and the handlers must already be attached when
            // the panel becomes visible.
            m_JiuTianLunJianWindow.gameObject.SetActive(false);
            m_selectArenaWindow.gameObject.SetActive(true);

            BeginUi(gameObject);
        }

        private void SetPlayer()
        {
            return;
        }

        private void GetEnemy(GameObject button)
        {
            return;
        }

        /// <summary>
        /// Needs at least four entries: a shorter list throws ArgumentOutOfRangeException after
        /// filling the labels before the missing index, and entries past the fourth are ignored.
        /// </summary>
        public void SetRecord(List<string> record)
        {
            m_record1.text = record[0];
            m_record2.text = record[1];
            m_record3.text = record[2];
            m_record4.text = record[3];
        }

        private void DouShenZhiZheng(GameObject button)
        { 
        }

        /// <summary>
        /// Closes the whole window through UIMgr, whichever of the two exit buttons was clicked.
        /// </summary>
        private void Exit(GameObject button)
        {
            UIMgr.instance.CloseUi<UIArenaSelect>();
        }

        /// <summary>
        /// Removes exactly the eight delegates registered in Start so the listeners on these
        /// buttons hold no references to this component.
        /// </summary>
        void OnDestroy()
        {
            UIEventListener.Get(m_DouShenZhiZhengBtn.gameObject).onClick -= DouShenZhiZheng;
            UIEventListener.Get(m_ExitBtn.gameObject).onClick -= Exit;
            UIEventListener.Get(m_ExitBtn1.gameObject).onClick -= Exit;
            UIEventListener.Get(m_enemyBtn1.gameObject).onClick -= GetEnemy;
            UIEventListener.Get(m_enemyBtn2.gameObject).onClick -= GetEnemy;
            UIEventListener.Get(m_enemyBtn3.gameObject).onClick -= GetEnemy;
            UIEventListener.Get(m_enemyBtn4.gameObject).onClick -= GetEnemy;
            UIEventListener.Get(m_enemyBtn5.gameObject).onClick -= GetEnemy;
        }
    }
}
