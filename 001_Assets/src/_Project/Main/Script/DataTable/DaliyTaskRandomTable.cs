/*
 * Loads daily-task settings: reward multipliers per star count, money and exp awards per player
 * level, and two silver costs. Init rebuilds both maps on every call and then dispatches each root
 * child element by name to a Load method. The cost loaders overwrite a single field, so the last
 * Cost element read wins. The getters never return null and hand back a new default object when a
 * key is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

namespace AssemblyCSharp
{
    class DaliyTaskRandomTable : DataTableBase
    {
        private Dictionary<uint, AwradStarmultiple> m_AwradStarmultipleMap;
        /// <summary>
        /// Lookups need an exact player level; no nearest-level fallback exists.
        /// </summary>
        private Dictionary<int, DailyTaskAward> m_DailyTaskAward;
        /// <summary>
        /// Each cost stays 0 if its section or Cost element is absent.
        /// </summary>
        private uint m_TaskRefreshStarCost;
        private uint m_TaskSpeedFinishCost;
        public uint TaskRefreshStarCost
        {
            get { return m_TaskRefreshStarCost; }
        }

        public uint TaskSpeedFinishCost
        {
            get{ return m_TaskSpeedFinishCost; }
        }

        public DaliyTaskRandomTable()
        {}

        public override void Init(string content)
        {
            base.Init(content);

            // The maps are created here rather than in the constructor, so the getters throw on a
            // null map before Init runs, and calling Init again discards the earlier data.
            m_AwradStarmultipleMap = new Dictionary<uint,AwradStarmultiple>();
            m_DailyTaskAward = new Dictionary<int, DailyTaskAward>();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlNode curNode = root.ChildNodes[i];
                if (curNode.NodeType != XmlNodeType.Element)
                    continue;

                XmlElement curElement = (XmlElement)curNode;
                if(curElement.Name == "AwardStarmultiple")
                {
                    LoadAwradStarmultiple(curElement);
                }
                else if (curElement.Name == "RefreshStar")
                {
                    LoadRefreshStar(curElement);
                }
                else if (curElement.Name == "SpeedFinsh")
                {
                    LoadSpeedFinish(curElement);
                }
                else if (curElement.Name == "DailyTaskAward")
                {
                    LoadDailyTaskAward(curElement);
                }
            }
        }

        private void LoadDailyTaskAward(XmlElement xmlElement)
        {
            for (int i = 0; i < xmlElement.ChildNodes.Count; i++)
            {
                if (xmlElement.ChildNodes[i].NodeType != XmlNodeType.Element)
                    continue;

                XmlElement curElement = (XmlElement)xmlElement.ChildNodes[i];

                if(curElement.Name == "Award")
                {
                    DailyTaskAward item;

                    item = new DailyTaskAward();

                    // A missing attribute throws, and a repeated playerlv makes Add throw.
                    int playerLevel = int.Parse(curElement.Attributes["playerlv"].Value);
                    item.Money = int.Parse(curElement.Attributes["money"].Value);
                    item.Exp = int.Parse(curElement.Attributes["exp"].Value);

                    m_DailyTaskAward.Add(playerLevel, item);
                }

            }
        }

        private void LoadAwradStarmultiple(XmlElement element)
        {
            for(int i = 0; i < element.ChildNodes.Count; i++)
            {
                if (element.ChildNodes[i].NodeType != XmlNodeType.Element)
                    continue;

                XmlElement curElement = (XmlElement)element.ChildNodes[i];

                if (curElement.Name == "AwardStar")
                {
                    AwradStarmultiple item;
                    item = new AwradStarmultiple();

                    item.expmultiple = float.Parse(curElement.Attributes["expmultiple"].Value);
                    item.moneymultiple = float.Parse(curElement.Attributes["moneymultiple"].Value);

                    // A repeated star value makes Add throw.
                    uint star = uint.Parse(curElement.Attributes["star"].Value);

                    m_AwradStarmultipleMap.Add(star, item);
                }
            }
        }

        private void LoadRefreshStar(XmlElement element)
        {
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                if (element.ChildNodes[i].NodeType != XmlNodeType.Element)
                    continue;

                XmlElement curElement = (XmlElement)element.ChildNodes[i];

                if (curElement.Name == "Cost")
                {
                    m_TaskRefreshStarCost = uint.Parse(curElement.Attributes["silver"].Value);
                }
            }
        }

        private void LoadSpeedFinish(XmlElement element)
        {
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                if (element.ChildNodes[i].NodeType != XmlNodeType.Element)
                    continue;

                XmlElement curElement = (XmlElement)element.ChildNodes[i];

                if (curElement.Name == "Cost")
                {
                    m_TaskSpeedFinishCost = uint.Parse(curElement.Attributes["silver"].Value);
                }
            }
        }

        public DailyTaskAward GetDailyTaskAward(int playerLevel)
        {
            if(m_DailyTaskAward.ContainsKey(playerLevel))
            {
                return m_DailyTaskAward[playerLevel];
            }

            // Every miss allocates a fresh object, so changes made to it by a caller are not kept
            // in the table.
            return new DailyTaskAward();
        }

        public AwradStarmultiple GetAwradStarmultiple(uint starNum)
        {
            if(m_AwradStarmultipleMap.ContainsKey(starNum))
            {
                return m_AwradStarmultipleMap[starNum];
            }

            // The same fallback applies to star counts: a miss yields a new default instance
            // rather than null.
            return new AwradStarmultiple();
        }
    }
}
