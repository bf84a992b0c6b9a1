/*
 * Loads per-level flip-card settings into three dictionaries keyed by each Level element's level
 * attribute. These hold the consume value and the award lists for the First and Second rounds,
 * each list built by ParseAwards from Award children. Lookups go by dungeon level:
 * GetTurnUpCardConsume returns the consume value, and GetTurnUpCardShowRewards returns a copy of
 * one round's list.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 副本结束翻牌的奖励表：按副本等级配置第二次翻牌的消耗和两轮翻牌的奖励范围
    /// &lt;Level level="" consume=""&gt;&lt;First&gt;&lt;Award type="" min="" max="" /&gt;&lt;/First&gt;&lt;Second&gt;...&lt;/Second&gt;&lt;/Level&gt;
    /// </summary>
    public class TurnUpCardAwardTabel : DataTableBase
    {
        /// <summary>
        /// Every parsed Level gets an entry here, while the award maps get one only when that
        /// round's element is present.
        /// </summary>
        private Dictionary<uint, int> m_kConsumeMap = new Dictionary<uint, int>();
        private Dictionary<uint, List<TurnUpCardAwardInfo>> m_kFirstAwardMap = new Dictionary<uint, List<TurnUpCardAwardInfo>>();
        private Dictionary<uint, List<TurnUpCardAwardInfo>> m_kSecondAwardMap = new Dictionary<uint, List<TurnUpCardAwardInfo>>();

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                XmlElement element = root.ChildNodes[i] as XmlElement;
                if (element == null || element.Name != "Level")
                {
                    continue;
                }
                uint uLevel = uint.Parse(element.GetAttribute("level"));
                // Values are assigned by indexer, so a repeated level overwrites its consume
                // value, while a round missing from the later entry keeps the earlier list.
                // Example: with two level="3" entries, where the second has only First, level 3
                // keeps the first entry's Second list. A missing consume attribute makes int.Parse
                // throw.
                m_kConsumeMap[uLevel] = int.Parse(element.GetAttribute("consume"));
                for (int j = 0; j < element.ChildNodes.Count; j++)
                {
                    XmlElement roundElement = element.ChildNodes[j] as XmlElement;
                    if (roundElement == null)
                    {
                        continue;
                    }
                    // Children other than First and Second are ignored, and a repeated round
                    // within one Level replaces the earlier one.
                    if (roundElement.Name == "First")
                    {
                        m_kFirstAwardMap[uLevel] = ParseAwards(roundElement);
                    }
                    else if (roundElement.Name == "Second")
                    {
                        m_kSecondAwardMap[uLevel] = ParseAwards(roundElement);
                    }
                }
            }
        }

        private static List<TurnUpCardAwardInfo> ParseAwards(XmlElement element)
        {
            List<TurnUpCardAwardInfo> awards = new List<TurnUpCardAwardInfo>();
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                XmlElement awardElement = element.ChildNodes[i] as XmlElement;
                // Non-Award elements are skipped; an Award missing type, min or max makes
                // int.Parse throw.
                if (awardElement == null || awardElement.Name != "Award")
                {
                    continue;
                }
                TurnUpCardAwardInfo award = new TurnUpCardAwardInfo();
                award.AwardType = int.Parse(awardElement.GetAttribute("type"));
                award.MinCount = int.Parse(awardElement.GetAttribute("min"));
                award.MaxCount = int.Parse(awardElement.GetAttribute("max"));
                awards.Add(award);
            }
            return awards;
        }

        /// <summary>
        /// 第二次翻牌要消耗的银元宝
        /// </summary>
        public int GetTurnUpCardConsume(uint uDungeonLevel)
        {
            int nConsume = 0;
            // TryGetValue leaves nConsume at 0 for an unconfigured level, so 0 is returned.
            m_kConsumeMap.TryGetValue(uDungeonLevel, out nConsume);
            return nConsume;
        }

        /// <summary>
        /// 翻牌时用来显示的奖励（返回副本，调用者可修改）；没有配置时为 null
        /// </summary>
        public List<TurnUpCardAwardInfo> GetTurnUpCardShowRewards(uint uDungeonLevel, bool bSecond)
        {
            List<TurnUpCardAwardInfo> awards = null;
            // bSecond picks which round's map is read.
            Dictionary<uint, List<TurnUpCardAwardInfo>> awardMap = bSecond ? m_kSecondAwardMap : m_kFirstAwardMap;
            if (!awardMap.TryGetValue(uDungeonLevel, out awards))
            {
                return null;
            }
            // Returns a new list, so adding, removing or reordering its entries leaves the table's
            // list unchanged. A level with that round unconfigured gives null instead.
            return new List<TurnUpCardAwardInfo>(awards);
        }
    }
}
