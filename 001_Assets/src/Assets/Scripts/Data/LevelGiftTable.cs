/*
 * Parses a GiftTable XML document into reward lists per level and one flat list of ShouChong
 * rewards. Init walks the root's child elements once. Each Gift element adds a list keyed by its
 * Level attribute and fills it from its Award children. Each ShouChongReward element appends its
 * Reward children to the shared list. Both stores are exposed through get-only properties that
 * return the live collections.
 */
using System.Xml;
using System.Collections.Generic;
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// One reward entry for the ShouChong list; Type is read from the ItemID attribute, not from a
    /// Type attribute.
    /// </summary>
    public class ShouChongGiftInfo
    {
        public uint Type;
        public uint Count;
    }

    public class LevelGiftTable : DataTableBase
    {
        private Dictionary<uint, List<LevelGiftInfo>> m_LevelGiftDic = new Dictionary<uint, List<LevelGiftInfo>>();
        public Dictionary<uint, List<LevelGiftInfo>> LevelGiftDic { get { return m_LevelGiftDic; } }

        private List<ShouChongGiftInfo> m_ShouChongGiftList = new List<ShouChongGiftInfo>();
        public List<ShouChongGiftInfo> ShouChouGiftList { get { return m_ShouChongGiftList; } }

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(content);
            XmlElement root = doc.DocumentElement;
            // Any other root name throws before anything is stored.
            if (root.Name != "GiftTable")
            {
                throw new Exception("根元素配置错误");
            }
            XmlNodeList nodelist = root.ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
               
                // The as-cast turns text, comment and other non-element nodes into null, so they
                // are skipped.
                XmlElement ele = nodelist[i] as XmlElement;
                if (ele == null || ele.NodeType != XmlNodeType.Element)
                    continue;


                if (ele.Name == "Gift")
                {
                    uint Lv = Convert.ToUInt32(ele.GetAttribute("Level"));

                    // Add throws when two Gift elements share a Level. The list is created before
                    // the awards are read, so a Gift with no Award children still gets an empty
                    // entry.
                    m_LevelGiftDic.Add(Lv, new List<LevelGiftInfo>());
                    XmlNodeList Awardlist = ele.ChildNodes;
                    for (int j = 0; j < Awardlist.Count; j++)
                    {
                        XmlElement AwardEle = Awardlist[j] as XmlElement;
                        if (AwardEle == null || AwardEle.NodeType != XmlNodeType.Element)
                            continue;

                        if (AwardEle.Name != "Award")
                            continue;

                        if (AwardEle.Name == "Award")
                        {
                            LevelGiftInfo info = new LevelGiftInfo();
                            // A missing Type or Count attribute gives an empty string, which
                            // Convert.ToUInt32 rejects with a FormatException.
                            info.Type = Convert.ToUInt32(AwardEle.GetAttribute("Type"));
                            info.Count = Convert.ToUInt32(AwardEle.GetAttribute("Count"));

                            m_LevelGiftDic[Lv].Add(info);
                        }
                    }
                }
                // Several ShouChongReward elements all append to the same list, in document order.
                if (ele.Name == "ShouChongReward")
                {
                    XmlNodeList Awardlist = ele.ChildNodes;
                    for (int j = 0; j < Awardlist.Count; j++)
                    {
                        XmlElement AwardEle = Awardlist[j] as XmlElement;
                        if (AwardEle == null || AwardEle.NodeType != XmlNodeType.Element)
                            continue;

                        if (AwardEle.Name != "Reward")
                            continue;

                        if (AwardEle.Name == "Reward")
                        {
                            ShouChongGiftInfo info = new ShouChongGiftInfo();
                            info.Type = Convert.ToUInt32(AwardEle.GetAttribute("ItemID"));
                            info.Count = Convert.ToUInt32(AwardEle.GetAttribute("Count"));

                            m_ShouChongGiftList.Add(info);
                        }
                    }
                }
            }
        }
    }
}
