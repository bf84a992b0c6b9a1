/*
 * Loads loading-screen tips and background texture names from XML, then picks from them at random
 * or by dungeon id. Init reads two sections under the root. LoadingTipTable fills the tip list,
 * and LoadingTextureTable fills the random texture list and the fixed texture map keyed by
 * dungeon. Each getter returns an empty string when nothing matches, so callers need no null
 * checks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class LoadingTipTable : DataTableBase
    {

        /// <summary>
        /// Tip texts from the Text attribute of every element under LoadingTipTable, whatever the
        /// element's name.
        /// </summary>
        private List<string> m_aTip = new List<string>();
        
        private List<string> m_RandTexList = new List<string>();
        /// <summary>
        /// Texture name per dungeon id. A repeated DungeonID keeps the last Name, because the
        /// indexer assigns instead of adding.
        /// </summary>
        private Dictionary<uint, string> m_FixedTexDic = new Dictionary<uint, string>();

        public LoadingTipTable()
        {
            
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="sFileName"></param>
        public override void Init(string sFileName)
        {

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sFileName);


            XmlElement root = doc.DocumentElement;

            
            

            for (int j = 0; j < root.ChildNodes.Count; j++)
            {
                // Only element children of the root are examined, and a root child that is neither
                // section is ignored.
                XmlElement node = root.ChildNodes[j] as XmlElement;
                if (node == null)
                {
                    continue;
                }
                if ( node.Name == "LoadingTipTable" )
                {

                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        XmlElement ele = node.ChildNodes[i] as XmlElement;
                        if (ele == null)
                        {
                            continue;
                        }

                        string content = ele.GetAttribute("Text");
                        m_aTip.Add(content);
                    }

                    
                }
                if (node.Name == "LoadingTextureTable")
                {

                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        XmlElement ele = node.ChildNodes[i] as XmlElement;
                        if (ele == null)
                        {
                            continue;
                        }

                        if (ele.Name == "RandomTexture")
                        {
                            string content = ele.GetAttribute("Name");
                            m_RandTexList.Add(content);
                        }
                        if (ele.Name == "FixedTexture")
                        {
                           // uint.Parse throws when DungeonID is missing or is not a non-negative
                           // integer.
                           uint dungeonId = uint.Parse(ele.GetAttribute("DungeonID"));
                           string content = ele.GetAttribute("Name");
                           m_FixedTexDic[dungeonId] = content;
                        }

                    }


                }
                
            }
        }


        /// <summary>
        /// 获取加载界面消息
        /// </summary>
        /// <returns></returns>
        public string GetTip()
        {
            if (m_aTip.Count > 0)
            {
                // Range with int arguments excludes the upper bound, so the index runs from 0 to
                // Count-1: with three tips it is 0, 1 or 2.
                int ranIndex = UnityEngine.Random.Range(0, m_aTip.Count);
                string str = m_aTip[ranIndex];
                return str;


            }
            return string.Empty;


        }

        public string GetRandTexName()
        {
            if (m_RandTexList.Count > 0)
            {
                int ranIndex = UnityEngine.Random.Range(0, m_RandTexList.Count);
                string str = m_RandTexList[ranIndex];
                return str;
            }

            return string.Empty;
        }

        public string GetFixTexName(uint dungeonid)
        {
            if (m_FixedTexDic.ContainsKey(dungeonid))
            {
                return m_FixedTexDic[dungeonid];
            }
            return string.Empty;
        }
    }
}
