/*
 * Loads a dungeon reward XML document and answers per-dungeon queries by scanning it on demand
 * instead of building lookup tables. Init checks that the root is DungeonReward and keeps the
 * World nodes found under WorldList. Each of the three getters walks that list and matches a World
 * by its numeric id attribute. It then uses GetChildElement to find a named descendant and reads
 * reward icons, first-clear pool items for an occupation, or the difficulty level. Init must run
 * before any getter, since the node list is null until then.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    public class DungeonRewardTable : DataTableBase
    {
        /// <summary>
        /// World elements selected in Init; every query rescans this list, so a lookup costs time
        /// in proportion to the number of worlds.
        /// </summary>
        private XmlNodeList m_nodeWorldLis;
        public DungeonRewardTable()
        {
        }

        public override void Init(string content)
        {
            base.Init(content);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement root = xmlDoc.DocumentElement;
            if (root.Name != "DungeonReward")
            {
                throw new Exception("副本奖励配置表根元素配置错误");
            }

            // The path is relative to the root, so only World elements under a WorldList child of
            // the root are picked up.
            m_nodeWorldLis = root.SelectNodes("WorldList/World");
            return ;
        }

        /// <summary>
        /// 获取副本奖励道具ID，图标预制物使用
        /// </summary>
        /// <param name="dungeonID">副本ID</param>
        /// <returns>副本奖励道具ID集合</returns>
        public List<uint> GetDungeonRewardItemIDs (uint dungeonID)
        {
            List<uint> lstItemIDs = new List<uint>();
            // The scan does not stop at the first match: if several World entries share the id,
            // Icon IDs from all of them are appended in document order.
            for (int i = 0; i < m_nodeWorldLis.Count; i++)
            {
                XmlElement child = m_nodeWorldLis[i] as XmlElement;
                if(child == null || child.NodeType != XmlNodeType.Element)
                    continue;

                // A World whose id attribute is missing or not an unsigned number makes uint.Parse
                // throw, which ends the whole query.
                uint id = uint.Parse(child.GetAttribute("id"));
                if (id != dungeonID)
                    continue;
                
                // The search is depth-first over descendants, so the ItemIconList may sit at any
                // depth inside the World; the first one in document order is used.
                XmlElement Levelnode = GetChildElement(child, "ItemIconList");

                if (Levelnode == null)
                    continue;

                XmlNodeList DungeonList = Levelnode.ChildNodes;
                for (int j = 0; j < DungeonList.Count; ++j)
                {
                    XmlElement info = DungeonList[j] as XmlElement;
                    if (info == null || info.NodeType != XmlNodeType.Element)
                        continue;

                    // Only direct Icon children count, and each Icon's text is parsed as one item
                    // ID; for example, <Icon>1001</Icon> adds 1001.
                    if (info.Name == "Icon")
                    {
                        uint itemID = uint.Parse(info.InnerText);
                        lstItemIDs.Add(itemID);
                    }
                }
            }
            // Empty when no World matches or none has Icons; never null.
            return lstItemIDs;
        }


        /// <summary>
        /// 获取副本首通奖励道具ID，图标预制物使用
        /// </summary>
        /// <param name="dungeonID">副本ID</param>
        /// <returns>副本奖励道具ID集合</returns>
        public List<uint> GetFirstDungeonRewardIDs (uint dungeonID, uint uPlayerOccupation)
        {
            List<uint> itemIDs = new List<uint>();
            for (int i = 0; i < m_nodeWorldLis.Count; i++)
            {
                XmlElement child = m_nodeWorldLis[i] as XmlElement;
                if(child == null || child.NodeType != XmlNodeType.Element)
                    continue;
                
                uint id = uint.Parse(child.GetAttribute("id"));
                if (id != dungeonID)
                    continue;
                
                XmlElement node = GetChildElement(child, "FirstRewardPoolList");
                
                if (node == null)
                    continue;
                
                XmlNodeList nodelist = node.ChildNodes;
                for (int j = 0; j < nodelist.Count; ++j)
                {
                    XmlElement info = nodelist[j] as XmlElement;
                    if (info == null || info.NodeType != XmlNodeType.Element)
                        continue;
                    
                    if (info.Name == "RewardPool")
                    {
                        XmlNodeList PoolNodeList = info.ChildNodes;
                        // Reset for each RewardPool, so one pool's occupation never carries into
                        // the next pool.
                        string occupation = null;
                        for (int k = 0; k < PoolNodeList.Count; ++k)
                        {
                            XmlElement PoolElement = PoolNodeList[k] as XmlElement;
                            
                            if (PoolElement == null || PoolElement.NodeType != XmlNodeType.Element)
                                continue;
                            
                            // Children are read in order: an occupation element sets the current
                            // occupation, and later Item elements are kept only while it equals
                            // the player's occupation as decimal text. For example, with player
                            // occupation 2, the children <occupation>2</occupation><Item
                            // id="501"/> add 501. An Item before any occupation element is
                            // skipped, and the text "02" would not match.
                            if(PoolElement.Name == "occupation")
                            {
                                occupation = PoolElement.InnerText;
                            }
                            if(occupation == uPlayerOccupation.ToString() && PoolElement.Name == "Item")
                            {
                                uint itemID = uint.Parse(PoolElement.GetAttribute("id"));
                                itemIDs.Add(itemID);
                            }
                        }
                    }
                }
            }
            // Empty when no pool for this dungeon lists the player's occupation.
            return itemIDs;
        }

        /// <summary>
        /// 获取副本难度等级：1普通 2噩梦
        /// </summary>
        /// <returns>the dungeon level.</returns>
        /// <param name="uDungeonID">U dungeon I.</param>
        public uint GetDungeonLevel(uint uDungeonID)
        {
            for (int i = 0; i < m_nodeWorldLis.Count; i++)
            {
                XmlElement child = m_nodeWorldLis[i] as XmlElement;
                if(child == null || child.NodeType != XmlNodeType.Element)
                    continue;
                
                uint id = uint.Parse(child.GetAttribute("id"));
                if (id != uDungeonID)
                    continue;
                
                // Returns at the first matching World that has a WorldLevel element; a match
                // without one lets the scan go on to later World entries with the same id.
                XmlElement Levelnode = GetChildElement(child, "WorldLevel");
                
                if (Levelnode == null)
                    continue;
              
                return uint.Parse(Levelnode.InnerText);

            }

            // 0 means no World with that id carried a WorldLevel.
            return 0;
        }

        /// <summary>
        /// Pre-order depth-first search that also tests beginElement itself and returns the first
        /// element named childNodeName, or null. Non-element children such as text are skipped, and
        /// the recursion depth follows the nesting depth of the XML.
        /// </summary>
        private XmlElement  GetChildElement ( XmlElement  beginElement, string childNodeName )
        {
            if (beginElement.Name == childNodeName)
            {
                return beginElement;
            }
            else
            {
                for (int i = 0; i < beginElement.ChildNodes.Count; i++ )
                {
                    XmlElement child = beginElement.ChildNodes[i] as XmlElement;
                    if (child == null || child.NodeType != XmlNodeType.Element)
                        continue;

                     
                    XmlElement ReturnElement = GetChildElement(child, childNodeName);
                    // A non-null result always has the requested name, so the first hit in any
                    // subtree ends the search.
                    if (ReturnElement != null && ReturnElement.Name == childNodeName)
                    {
                        return ReturnElement;
                    }
                }
                return null;
            }
        }
    }
}
