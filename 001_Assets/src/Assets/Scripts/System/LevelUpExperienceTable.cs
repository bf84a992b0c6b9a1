/*
 * Loads the experience needed for each level from a config XML root and answers queries for
 * cumulative experience. Init stores each level element's experience under its id, and stores the
 * root's maxLevel attribute separately. GetLvlExperience sums the per-level values from level 1
 * upward through GetLevelUpExperience.
 */
using System.Xml;
using System.Collections.Generic;
using System;


namespace AssemblyCSharp
{
    public class LevelUpExperienceTable : DataTableBase
    {
        public struct LevelUpExperience
        {
            public uint Level;
            public uint Experience;
        }
        private Dictionary<uint, uint> m_LevelUpExperience = new Dictionary<uint, uint>();

        private uint m_MaxLvl;

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(content);
            XmlElement root = doc.DocumentElement;
            if (root.Name != "config")
            {
                throw new Exception("根元素配置错误");
            }

            // maxLevel is taken from the root attribute as given and is not checked against the
            // level elements. A missing attribute makes Convert.ToUInt32 throw.
            this.m_MaxLvl = Convert.ToUInt32(root.GetAttribute("maxLevel"));

            XmlNodeList nodelist = root.ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement ele = nodelist[i] as XmlElement;
                if (ele == null || ele.NodeType != XmlNodeType.Element)
                    continue;
                

                if (ele.Name != "level")
                    continue;
                if (ele.Name == "level")
                {
                    LevelUpExperience levelupexperience = new LevelUpExperience();
                    levelupexperience.Level = Convert.ToUInt32(ele.GetAttribute("id"));
                    levelupexperience.Experience = Convert.ToUInt32(ele.GetAttribute("experience"));

                    // Add throws on a repeated level id.
                    m_LevelUpExperience.Add(levelupexperience.Level, levelupexperience.Experience);
                }
            }

          
        }



        public uint GetLevelUpExperience(uint level)
        {
            // The indexer throws a KeyNotFoundException for a level with no entry.
            uint exp = m_LevelUpExperience[level];
            return exp;
        }
        /// <summary>
        /// Sums levels 1 through level inclusive. With entries 1→100, 2→250 and 3→400, level 3
        /// returns 750 and level 0 returns 0. A gap in the table throws.
        /// </summary>
        public uint GetLvlExperience(uint level)
        {
            uint slgexp=0, exp=0;

            for (int i = 1; i <= level; i++)
            {
                slgexp = GetLevelUpExperience((uint)i);
                exp = exp + slgexp;
            }
            return exp;
           
        }

        public uint GetPlayerMaxLV()
        {
            return m_MaxLvl;
        }
    }

   
}
