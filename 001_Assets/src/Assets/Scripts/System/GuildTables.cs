/*
 * Loads guild configuration from XML into three lookup tables keyed by level and one object of
 * shared constants. Init hands each top-level element to a parser chosen by its name and ignores
 * unknown names. GuildLevels, MGLevelConfig and MGSkillLevelConfig each read their property
 * children into a dictionary keyed by Level. GuildConfigs fills the constants object from named
 * child elements. That object is shared by two parsers, because AnalysisGuildLevels also writes
 * its GuildMaxLevel field. A lookup for a level that was never loaded returns null.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace AssemblyCSharp
{
	public class GuildTables : DataTableBase
	{
		private Dictionary<int, GuildLevelConfig> m_mapGuildLevel;
		private Dictionary<int, GuildMGLevelConfig> m_mapGuildMGLevel;
		private Dictionary<int, GuildMGSkillLevelConfig> m_mapGuildMGSkillLevel;
	    private GuildConstVarConfig m_GuildConstVarCfg;

	    /// <summary>
	    /// All collections are created here, so the properties and lookups never hand out null,
	    /// even before Init.
	    /// </summary>
	    public GuildTables()
	    {
            m_mapGuildLevel = new Dictionary<int, GuildLevelConfig>();
            m_mapGuildMGLevel = new Dictionary<int, GuildMGLevelConfig>();
            m_mapGuildMGSkillLevel = new Dictionary<int, GuildMGSkillLevelConfig>();
            m_GuildConstVarCfg = new GuildConstVarConfig();
	    }

	    public Dictionary<int,GuildLevelConfig> MapGuildLevel
		{
	        get { return m_mapGuildLevel; }
		}

		public Dictionary<int,GuildMGLevelConfig> MapGuildMGLevel
		{
			get {return m_mapGuildMGLevel; }
		}
			
		public Dictionary<int,GuildMGSkillLevelConfig> GuildMGSkillLevel
		{
			get { return m_mapGuildMGSkillLevel; }
		}

	    public GuildConstVarConfig GuildConstVarCfg
	    {
	        get { return m_GuildConstVarCfg; }
	    }

		/// <summary>
		/// Returns the stored config for the level, or null when no property element carried that
		/// Level; the other two lookups work the same way.
		/// </summary>
		public GuildLevelConfig GetGuildLevelConfig(int nLevel)
		{
			if(m_mapGuildLevel.ContainsKey(nLevel))
			{
				return m_mapGuildLevel[nLevel];
			}

			return null;
		}

		public GuildMGLevelConfig GetGuildMGLevelConfig(int nLevel)
		{
			if(m_mapGuildMGLevel.ContainsKey(nLevel))
			{
				return m_mapGuildMGLevel[nLevel];
			}
		
			return null;
		}

		public GuildMGSkillLevelConfig GetGuildMGSkillLevelConfig(int nLevel)
		{
			if(m_mapGuildMGSkillLevel.ContainsKey(nLevel))
			{
				return m_mapGuildMGSkillLevel[nLevel];
			}
			
			return null;
		}

		public override void Init(string content)
		{
			base.Init(content);
			
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(content);
			
			XmlElement root = doc.DocumentElement;
			XmlNodeList nodelist = root.ChildNodes;
			
			for(int index = 0; index < nodelist.Count; index++)
			{
				XmlNode node = nodelist[index];
				
				// Text and comment nodes are skipped before the cast to XmlElement, which would
				// fail on them.
				if(node.NodeType != XmlNodeType.Element)
				{
					continue ;
				}
				
				XmlElement ele = (XmlElement)nodelist[index];
				
				if(ele.Name == "GuildLevels")
				{
					AnalysisGuildLevels(ele);
				}
				else if("GuildConfigs" == ele.Name)
				{
					AnalysisGuildConfigs(ele);
				}
				else if("MGLevelConfig" == ele.Name)
				{
					AnalysisGuildMGLevelConfig(ele);
				}
				else if("MGSkillLevelConfig" == ele.Name)
				{
					AnalysisGuildMGSkillLevelConfig(ele);
				}
			}
		}

		/// <summary>
		/// Reads each property child of GuildLevels into a GuildLevelConfig. Every attribute is
		/// required, and a missing one throws a NullReferenceException when its Value is read.
		/// </summary>
		public void AnalysisGuildLevels(XmlElement ele)
		{	
			XmlNodeList nodelist = ele.ChildNodes;
			
			for(int index = 0; index < nodelist.Count; index++)
			{
				GuildLevelConfig cfg = new GuildLevelConfig();
				
				if(nodelist[index].NodeType != XmlNodeType.Element)
				{
					continue ;
				}
				
				XmlElement node = (XmlElement)nodelist[index];
				
				if("property" != node.Name)
				{
					continue ;
				}
				
				cfg.Level = int.Parse(node.Attributes["Level"].Value);
				cfg.Treasure = int.Parse(node.Attributes["Treasure"].Value);
				cfg.MemberCount = int.Parse(node.Attributes["MemberCount"].Value);
                cfg.MGMaxLevel = int.Parse(node.Attributes["MGLevel"].Value);

			    // Fuction holds comma-separated integers, one flag per function slot, and any
			    // value above zero counts as open: "1,0,2" adds true, false, true.
			    string[] valueStr = node.Attributes["Fuction"].Value.Split(',');
			    for (int idx = 0; idx < valueStr.Length; ++idx)
			    {
			        int value = int.Parse(valueStr[idx]);
			        cfg.OpenedFuction.Add(value > 0);
			    }

			    // GuildMaxLevel is overwritten on every row, so it ends up as the Level of the
			    // last property element read.
			    m_GuildConstVarCfg.GuildMaxLevel = cfg.Level;

				// Add throws an ArgumentException on a repeated Level; the same holds for the
				// other two level maps.
				m_mapGuildLevel.Add(cfg.Level,cfg);
			}
		}

		public void AnalysisGuildMGLevelConfig(XmlElement ele)
		{
			XmlNodeList nodelist = ele.ChildNodes;
			
			for(int index = 0; index < nodelist.Count; index++)
			{
				GuildMGLevelConfig cfg = new GuildMGLevelConfig();
				
				if(nodelist[index].NodeType != XmlNodeType.Element)
				{
					continue ;
				}
				
				XmlElement node = (XmlElement)nodelist[index];
			
				if("property" != node.Name)
				{
					continue ;
				}
			
				cfg.Level = int.Parse(node.Attributes["Level"].Value);
				cfg.Treasure = int.Parse(node.Attributes["Treasure"].Value);
				cfg.MGEntityTemplate = node.Attributes["MGEntityTemplate"].Value;
				cfg.MGSkillList = new List<GuildMGLevelConfig.GuildMGSkillConfig>();
				
				// Skill ids and their max levels come from two parallel comma-separated
				// attributes. uint.Parse throws on an empty item or a negative number.
				string[] ids =  node.Attributes["MGSkills"].Value.Split(',');
				List<uint> idsary = new List<uint>();
				List<int> levels = new List<int>();
				
				for(int tmp = 0; tmp < ids.Length; tmp++)
				{
					uint id = uint.Parse(ids[tmp]);
					
					// For a uint this check only drops zero ids; the MaxSkillLevel loop below
					// drops levels of zero or less in the same way.
					if(id <= 0)
					{
						continue ;
					}
					
					idsary.Add(id);
				}
				
				string[] maxlevels = node.Attributes["MaxSkillLevel"].Value.Split(',');
				
				for(int tmp = 0; tmp < maxlevels.Length; tmp++)
				{
					int level = int.Parse(maxlevels[tmp]);
					
					if(level <= 0)
					{
						continue ;
					}
					
					levels.Add(level);
				}
				
				// Ids and levels are paired by position after both lists are filtered, stopping at
				// the shorter list. MGSkills "101,0,102" with MaxSkillLevel "5,3" gives (101,5)
				// and (102,3), while "101,102,103" with "5,3" drops 103.
				for(int tmp = 0; tmp < idsary.Count; tmp++)
				{
					if(tmp >= levels.Count)
					{
						break ;
					}
					
					GuildMGLevelConfig.GuildMGSkillConfig skill = new GuildMGLevelConfig.GuildMGSkillConfig();
					skill.ID = idsary[tmp];
					skill.MaxLevel = levels[tmp];
					
					cfg.MGSkillList.Add(skill);
				}	
				
				m_mapGuildMGLevel.Add(cfg.Level,cfg);
			}	
		}

		public void AnalysisGuildMGSkillLevelConfig(XmlElement ele)
		{
			XmlNodeList nodelist = ele.ChildNodes;
			
			for(int index = 0; index < nodelist.Count; index++)
			{
				GuildMGSkillLevelConfig cfg = new GuildMGSkillLevelConfig();
				
				if(nodelist[index].NodeType != XmlNodeType.Element)
				{
					continue ;
				}
				
				XmlElement node = (XmlElement)nodelist[index];
				
				if("property" != node.Name)
				{
					continue ;
				}
				
				cfg.Level = int.Parse(node.Attributes["Level"].Value);
				cfg.Contribute = int.Parse(node.Attributes["Contribute"].Value);
				cfg.Money = int.Parse(node.Attributes["Money"].Value);
				
				m_mapGuildMGSkillLevel.Add(cfg.Level,cfg);
			}
		}

		/// <summary>
		/// Each constant comes from the InnerText of the child element with the same name. A
		/// missing child makes the indexer return null and the read throw, and text that is not an
		/// integer makes Int32.Parse throw.
		/// </summary>
		public void AnalysisGuildConfigs(XmlElement ele)
		{
            XmlNode root = ele;
            m_GuildConstVarCfg.ApplyMaxCount = Int32.Parse(root["ApplyMaxCount"].InnerText);
            m_GuildConstVarCfg.ApplyValidTime = Int32.Parse(root["ApplyValidTime"].InnerText);
            m_GuildConstVarCfg.AssistantMaxCount = Int32.Parse(root["AssistantMaxCount"].InnerText);
            m_GuildConstVarCfg.CreateCost = Int32.Parse(root["CreateCost"].InnerText);
            m_GuildConstVarCfg.CreateLevel = Int32.Parse(root["CreateLevel"].InnerText);
            m_GuildConstVarCfg.JionLevel = Int32.Parse(root["JionLevel"].InnerText);
            m_GuildConstVarCfg.MGExistTime = Int32.Parse(root["MGExistTime"].InnerText);
            m_GuildConstVarCfg.OpenCost = Int32.Parse(root["OpenCost"].InnerText);
            m_GuildConstVarCfg.OpenLevel = Int32.Parse(root["OpenLevel"].InnerText);
            m_GuildConstVarCfg.PrayContribute = Int32.Parse(root["PrayContribute"].InnerText);
            m_GuildConstVarCfg.PrayStamina = Int32.Parse(root["PrayStamina"].InnerText);
            m_GuildConstVarCfg.PrayTimes = Int32.Parse(root["PrayTimes"].InnerText);
            m_GuildConstVarCfg.PrayTreasure = Int32.Parse(root["PrayTreasure"].InnerText);
            m_GuildConstVarCfg.ProtectedTime = Int32.Parse(root["ProtectedTime"].InnerText);
            m_GuildConstVarCfg.TreeHPRate = Int32.Parse(root["TreeHPRate"].InnerText);
		}

		/// <summary>
		/// Maps a guild post to its fixed display name; any value other than the three handled
		/// posts gives "None".
		/// </summary>
		public string GetPostName(GuildPost post)
		{
            switch (post)
            {
                case GuildPost.Leader:
                    return "帮主";
                case GuildPost.AssistantLeader:
                    return "副帮主";
                case GuildPost.Normal:
                    return "帮众";
                default:
                    return "None";
            }
		}
	}
}
