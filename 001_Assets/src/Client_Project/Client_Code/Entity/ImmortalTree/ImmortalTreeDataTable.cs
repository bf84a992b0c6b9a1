/*
 * Parses the immortal tree XML configuration and answers lookups by level, title or star. It
 * stores per-level tree settings, per-title profit settings, star awards, ratio-ordered avatars
 * and global values. Init walks the root's child elements once and dispatches on element name. A
 * later element with the same key overwrites an earlier one. Lookups for an unknown level or title
 * return a fresh default entry (empty templates, zero numbers) instead of failing, and an unknown
 * star awards 0. The hit point scaler evaluates the stored expression with the player's level on
 * every call.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 摇钱树（金岛）配置表：
    /// &lt;Tree level="" town="主城模板" dungeon="副本模板" upgradeSkillPoint="" /&gt;
    /// &lt;Title level="称号等级" unitProfit="每个收益周期的收益" maxProfit="收益上限" /&gt;
    /// &lt;Star star="" award="" /&gt;
    /// &lt;ProfitAvatar ratio="收益比例上限" avatar="外观" /&gt;
    /// &lt;Global checkInterval="收益周期（秒）" refreshOpponentCost="" plunderCost="" hpExpression="以 level 为参数的血量倍率公式"
    ///         opponentPlayerSpawnSpot="x,y,z" opponentTreeSpawnSpot="x,y,z" /&gt;
    /// </summary>
    public class ImmortalTreeDataTable : DataTableBase
    {
        private class TreeLevelConfig
        {
            public string TownTemplate = string.Empty;
            public string DungeonTemplate = string.Empty;
            public uint UpgradeSkillPoint;
        }

        private class TitleConfig
        {
            public uint UnitProfit;
            public uint MaxProfit;
        }

        /// <summary>
        /// Keyed by the level attribute of Tree elements.
        /// </summary>
        private Dictionary<int, TreeLevelConfig> m_kTreeLevelMap = new Dictionary<int, TreeLevelConfig>();
        private Dictionary<int, TitleConfig> m_kTitleMap = new Dictionary<int, TitleConfig>();
        private Dictionary<int, uint> m_kStarAwardMap = new Dictionary<int, uint>();
        /// <summary>
        /// Sorted by ratio, so iterating ProfitAvatars visits thresholds from the smallest ratio to
        /// the largest.
        /// </summary>
        private SortedDictionary<float, uint> m_kProfitAvatars = new SortedDictionary<float, uint>();
        /// <summary>
        /// Stays "1" unless a Global element sets it; a Global element lacking hpExpression sets it
        /// to an empty string, because GetAttribute returns empty for a missing attribute.
        /// </summary>
        private string m_sHpExpression = "1";

        /// <summary>
        /// Seconds per profit cycle; this is 1 until a Global element is parsed.
        /// </summary>
        public uint CheckInterval = 1;
        public uint RefreshOpponentCost;
        public uint PlunderCost;
        public Vector3 OpponentPlayerSpawnSpot;
        public Vector3 OpponentTreeSpawnSpot;

        /// <summary>
        /// 收益比例上限 -> 外观，按比例从小到大
        /// </summary>
        public SortedDictionary<float, uint> ProfitAvatars
        {
            get { return m_kProfitAvatars; }
        }

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the XML loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                // Comment, text and whitespace nodes are not XmlElement, so the cast gives null
                // and they are skipped.
                XmlElement element = root.ChildNodes[i] as XmlElement;
                if (element == null)
                {
                    continue;
                }
                switch (element.Name)
                {
                    case "Tree":
                        {
                            TreeLevelConfig config = new TreeLevelConfig();
                            config.TownTemplate = element.GetAttribute("town");
                            config.DungeonTemplate = element.GetAttribute("dungeon");
                            // uint.Parse throws on a missing attribute (empty string) or a
                            // non-numeric value, which ends Init partway; entries parsed before
                            // that remain.
                            config.UpgradeSkillPoint = uint.Parse(element.GetAttribute("upgradeSkillPoint"));
                            // Assigning through the indexer lets a repeated level replace the
                            // earlier entry, where Add would throw.
                            m_kTreeLevelMap[int.Parse(element.GetAttribute("level"))] = config;
                            break;
                        }
                    case "Title":
                        {
                            TitleConfig config = new TitleConfig();
                            config.UnitProfit = uint.Parse(element.GetAttribute("unitProfit"));
                            config.MaxProfit = uint.Parse(element.GetAttribute("maxProfit"));
                            m_kTitleMap[int.Parse(element.GetAttribute("level"))] = config;
                            break;
                        }
                    case "Star":
                        m_kStarAwardMap[int.Parse(element.GetAttribute("star"))] = uint.Parse(element.GetAttribute("award"));
                        break;
                    case "ProfitAvatar":
                        // The ratio becomes the sorted key; two elements with the same ratio keep
                        // the avatar of the later one.
                        m_kProfitAvatars[float.Parse(element.GetAttribute("ratio"))] = uint.Parse(element.GetAttribute("avatar"));
                        break;
                    case "Global":
                        CheckInterval = uint.Parse(element.GetAttribute("checkInterval"));
                        RefreshOpponentCost = uint.Parse(element.GetAttribute("refreshOpponentCost"));
                        PlunderCost = uint.Parse(element.GetAttribute("plunderCost"));
                        m_sHpExpression = element.GetAttribute("hpExpression");
                        // Both spawn positions are read from "x,y,z" strings by ValueParser.
                        OpponentPlayerSpawnSpot = ValueParser.ConvertStringToVector(element.GetAttribute("opponentPlayerSpawnSpot"));
                        OpponentTreeSpawnSpot = ValueParser.ConvertStringToVector(element.GetAttribute("opponentTreeSpawnSpot"));
                        break;
                }
            }
        }

        /// <summary>
        /// 主城中该等级摇钱树的实体模板
        /// </summary>
        public string GetTownTemplateWithLevel(int nLevel)
        {
            return GetTreeLevelConfig(nLevel).TownTemplate;
        }

        /// <summary>
        /// 掠夺副本中该等级摇钱树的实体模板
        /// </summary>
        public string GetDungoenTemplateWithLevel(int nLevel)
        {
            return GetTreeLevelConfig(nLevel).DungeonTemplate;
        }

        /// <summary>
        /// 从该等级升级需要的修为
        /// </summary>
        public uint GetUpgradeSkillPoint(int nLevel)
        {
            return GetTreeLevelConfig(nLevel).UpgradeSkillPoint;
        }

        /// <summary>
        /// 每个收益周期的收益
        /// </summary>
        public uint GetUnitProfit(int nTitleLevel)
        {
            return GetTitleConfig(nTitleLevel).UnitProfit;
        }

        /// <summary>
        /// 收益上限
        /// </summary>
        public uint GetMaxProfit(int nTitleLevel)
        {
            return GetTitleConfig(nTitleLevel).MaxProfit;
        }

        /// <summary>
        /// 掠夺评星对应的奖励
        /// </summary>
        public uint GetAwardUponStar(int nStar)
        {
            uint uAward = 0;
            // TryGetValue leaves uAward at 0 for an absent star; for example, star 4 with only
            // stars 1–3 configured returns 0.
            m_kStarAwardMap.TryGetValue(nStar, out uAward);
            return uAward;
        }

        /// <summary>
        /// 掠夺副本中按玩家等级放大血量的倍率
        /// </summary>
        public double CalcHpScaler(int nPlayerLevel)
        {
            // A new Formula is built on each call, and "level" is the only parameter it is given.
            Formula kFormula = new Formula(m_sHpExpression);
            kFormula.SetParamValue("level", nPlayerLevel);
            return kFormula.CalculateExpression();
        }

        private TreeLevelConfig GetTreeLevelConfig(int nLevel)
        {
            TreeLevelConfig config = null;
            // A missing level yields a new default config that is not stored in the map.
            // GetTownTemplateWithLevel then returns string.Empty and GetUpgradeSkillPoint returns
            // 0, rather than null or an exception.
            if (!m_kTreeLevelMap.TryGetValue(nLevel, out config))
            {
                config = new TreeLevelConfig();
            }
            return config;
        }

        private TitleConfig GetTitleConfig(int nTitleLevel)
        {
            TitleConfig config = null;
            if (!m_kTitleMap.TryGetValue(nTitleLevel, out config))
            {
                // The same fallback applies to titles: an unknown title level gives a unit profit
                // and a maximum profit of 0.
                config = new TitleConfig();
            }
            return config;
        }
    }
}
