/*
 * Parses the upgrade-hint XML config and serves lookups to HintUpgradeCombatMgr. Init must run
 * before any getter. It reads the root's HintSystemOpenLv, then fills two indexes: combat-upgrade
 * entries keyed by open level, and per-dungeon entries keyed by world id. Each index has a
 * parallel list that keeps document order, while the dictionaries give direct lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class HintUpgradeCombatSysTable : DataTableBase
    {
        private int m_nSystemOpenLv;
        private Dictionary<int, HintCombatInfo> m_HintCombatInfo = new Dictionary<int, HintCombatInfo>();
        private List<int> m_OpenLv = new List<int>();
        private List<uint> m_WorldIdList = new List<uint>();
        private Dictionary<uint, HintCurrentSysInfo> m_HintCurrentSysInfo = new Dictionary<uint, HintCurrentSysInfo>();
        public HintUpgradeCombatSysTable() { }
        public override void Init(string content)
        {
            base.Init(content);
            
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the parser from fetching external entities or DTDs named in
            // the content.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement rootElement = xmlDoc.DocumentElement;

            // Only a root named config is accepted; anything else throws before any data is
            // stored.
            if (rootElement.Name != "config") throw new Exception("根元素配置错误");

            // A missing or non-numeric HintSystemOpenLv makes the conversion throw, aborting the
            // load.
            m_nSystemOpenLv = Convert.ToInt32(rootElement.GetAttribute("HintSystemOpenLv"));

            XmlNodeList xnl = rootElement.ChildNodes;

            for (int i = 0; i < xnl.Count; i++)
            {
                XmlElement xe0 = xnl[i] as XmlElement;
                // Text, comment and whitespace nodes cast to null and are skipped.
                if (xe0 == null || xe0.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xe0.Name == "HintCombat")
                {
                    XmlNodeList xl = xe0.ChildNodes;

                    for (int i1 = 0; i1 < xl.Count; i1++)
                    {
                        XmlElement xe = xl[i1] as XmlElement;
                        if (xe != null && xe.Name == "HintCombatInfo")
                        {
                            HintCombatInfo kHintCombatInfo = new HintCombatInfo();
                            int nOpenLv = Convert.ToInt32(xe.GetAttribute("OpenLv"));
                            // OpenLv must be unique, since Dictionary.Add throws on a repeated key
                            // and ends the load.
                            m_OpenLv.Add(nOpenLv);
                            kHintCombatInfo.nOpenLv = nOpenLv;
                            kHintCombatInfo.sUIName = xe.GetAttribute("UIName");
                            kHintCombatInfo.sIconName = xe.GetAttribute("IconName");
                            kHintCombatInfo.sHintText = xe.GetAttribute("HintText");
                            kHintCombatInfo.sButtonName = xe.GetAttribute("ButtonName");
                            m_HintCombatInfo.Add(nOpenLv, kHintCombatInfo);
                        }
                    }
                }
                if (xe0.Name == "HintCurrentSys")
                {
                    XmlNodeList xl = xe0.ChildNodes;

                    for (int i1 = 0; i1 < xl.Count; i1++)
                    {
                        XmlElement xe = xl[i1] as XmlElement;
                        if (xe != null && xe.Name == "HintCurrentSysInfo")
                        {
                            HintCurrentSysInfo kHintCurrentSysInfo = new HintCurrentSysInfo();
                            uint uWorldID = Convert.ToUInt32(xe.GetAttribute("WorldID"));
                            // WorldID must be unique for the same reason. This list backs
                            // CheckType.
                            m_WorldIdList.Add(uWorldID);
                            kHintCurrentSysInfo.uWorldID = uWorldID;
                            // bool.Parse accepts only true or false, in any letter case; other
                            // text throws.
                            kHintCurrentSysInfo.bIsAlwaysHint = bool.Parse(xe.GetAttribute("BisAlwaysHint"));
                            kHintCurrentSysInfo.sUIName = xe.GetAttribute("UIName");
                            m_HintCurrentSysInfo.Add(uWorldID, kHintCurrentSysInfo);
                        }
                    }
                }
            }
        }
        public int GetHintCombatOpenLevel()
        {
            return m_nSystemOpenLv;
        }
        public List<int> GetHintCombatOpenLv()
        {
            // Returns the internal list itself, so a caller that modifies it changes the table;
            // GetOpenSystem filters into a new list first.
            return m_OpenLv;
        }
        public HintCombatInfo GetHintCombatInfo(int nOpenLv)
        {
            // Returns null for a level with no configured entry.
            if (m_HintCombatInfo.ContainsKey(nOpenLv))
            {
                return m_HintCombatInfo[nOpenLv];
            }
            return null;
        }

        public bool CheckType(uint uWorldID)
        {
            // Linear search that returns true exactly when GetHintCurrentSysInfo would return a
            // row, since both collections are filled together.
            return m_WorldIdList.Contains(uWorldID);
        }

        public HintCurrentSysInfo GetHintCurrentSysInfo(uint uWorld)
        {
            if (m_HintCurrentSysInfo.ContainsKey(uWorld))
            {
                return m_HintCurrentSysInfo[uWorld];
            }
            return null;
        }
    }
}
