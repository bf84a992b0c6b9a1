/*
 * Parses the FullStarReward XML into a map from chapter ID to that chapter's list of full-star
 * awards, kept in document order. Init builds the map once; GetFullStarAward looks up one chapter,
 * and MapFullStarAward exposes the whole map.
 */
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    class FullStarAwardTable : DataTableBase
    {
	      /// <summary>
	      /// Chapter ID to its awards; the lists are handed out by reference, so callers that edit
	      /// them change the table.
	      /// </summary>
	      Dictionary<int, List<FullStarAward>> m_FullStarAward = new Dictionary<int, List<FullStarAward>>();

	    public FullStarAwardTable()
		{

		}

		public override void Init(string content)
		{
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument ();

          
            xmlDoc.LoadXml (content);
            
            XmlElement root = xmlDoc.DocumentElement;
            if (root.Name != "FullStarReward") 
            {
                throw new System.Exception ("副本满星奖励表根元素配置错误");
				
            }
            XmlNodeList nodelist = root.ChildNodes;

            for (int i = 0; i < nodelist.Count; i++) 
            {
                XmlElement national = nodelist[i] as XmlElement;
                if(national == null || national.NodeType != XmlNodeType.Element)
                    continue;
                
                //章节奖励
                if(national.Name == "Chapter")
                {
                    // The ID must be an integer, and a repeated chapter ID makes the Add below
                    // throw.
                    int chapterID = int.Parse(national.GetAttribute("ID"));
                    XmlNodeList list = national.ChildNodes;
                    List<FullStarAward> kUnits = new List<FullStarAward>();
                    for(int j = 0; j < list.Count; ++j)
                    {
                        XmlElement award = list[j] as XmlElement;
                        if(award == null || award.NodeType != XmlNodeType.Element)
                            continue;
                        
                        if(award.Name == "Award")
                        {
                           FullStarAward FullAward;
                           FullAward = new FullStarAward();
                           // Count and Type must be integers or int.Parse throws and stops Init.
                           FullAward.Count = int.Parse(award.GetAttribute("Count"));
                           FullAward.Describe = award.GetAttribute("Describe");
                           FullAward.Type = int.Parse(award.GetAttribute("Type"));
                           // A Type above 4 is copied into ItemID, so Type 30001 sets ItemID
                           // 30001; a Type of 4 or less leaves ItemID untouched.
                           if(FullAward.Type > 4)
                           {
                               FullAward.ItemID = (uint)FullAward.Type;
                           }
                           kUnits.Add(FullAward);
                        }
                    }
                    // A chapter with no Award children still gets an empty list.
                    m_FullStarAward.Add(chapterID, kUnits);
                    
                }
            } 
		}

		public List<FullStarAward> GetFullStarAward(int chapterID)
		{            
            if (m_FullStarAward.ContainsKey (chapterID))
            {
                return m_FullStarAward[chapterID];
            }
            // An unknown chapter gets a fresh empty list rather than null, and that list is not
            // stored.
            return new List<FullStarAward>();
		}


	        /// <summary>
	        /// Returns the live map, not a copy.
	        /// </summary>
	        public Dictionary<int, List<FullStarAward>> MapFullStarAward
            {
            get
            {
                return m_FullStarAward;
                }
            }
	}
	
}
