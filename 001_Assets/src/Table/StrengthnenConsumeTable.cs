/*
 * Loads equipment strengthening costs from XML into a two-level dictionary, keyed first by
 * equipment type and then by strengthen level, with the money cost as the value. Init must run
 * before GetStrengthenConsumeMoney, which throws for any type or level not in the table.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
	public class StrengthenConsumeTable : DataTableBase
	{

        /// <summary>
        /// Used only as holders while parsing.
        /// </summary>
        public struct StrengthenConsume{
            public uint ItemType;
        }

        public struct StrLvlAndMoney
        {
            public uint Level;
            public uint Money;
        }

        private Dictionary<uint, Dictionary<uint, uint>> m_StrengthenConsume = new Dictionary<uint, Dictionary<uint, uint>>();

        public StrengthenConsumeTable()
		{
		}

		public override void Init(string content)
		{
			base.Init(content);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(content);
			XmlElement xmlRoot = doc.DocumentElement;
			if ( xmlRoot.Name != "EquipmentStrengthen" )
			{
				throw new Exception("强化配置表根元素配置错误");
			}

			XmlNodeList xmlChildren = xmlRoot.ChildNodes;
			for ( int i = 0; i < xmlChildren.Count; ++i )
            {
                if (null == xmlChildren[i] as XmlElement || xmlChildren[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xmlChildren[i].Name == "EquipmentStrengthenConsumeTable")
				{
                    XmlNodeList PerItemTyp = xmlChildren[i].ChildNodes;

                    for (int j = 0; j < PerItemTyp.Count; ++j)
					{
                        if (null == PerItemTyp[j] as XmlElement || PerItemTyp[j].NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        if (PerItemTyp[j].Name == "Equipment")
                        {
                            StrengthenConsume tmp_sc;
                            tmp_sc = new StrengthenConsume();

                            tmp_sc.ItemType = Convert.ToUInt32((PerItemTyp[j] as XmlElement).GetAttribute("type"));

                            // Each type may appear only once; a second Equipment element with the
                            // same type throws ArgumentException.
                            m_StrengthenConsume.Add(tmp_sc.ItemType, new Dictionary<uint,uint>());

                            XmlNodeList PerLevel = PerItemTyp[j].ChildNodes;
                            for (int k = 0; k < PerLevel.Count; k++)
                            {
                                // Non-element children such as comments do not carry this name, so
                                // this check alone skips them.
                                if (PerLevel[k].Name == "StrengthenConsume")
                                {
                                    XmlElement element = (XmlElement)PerLevel[k];
                                    StrLvlAndMoney tmp_slm;
                                    tmp_slm = new StrLvlAndMoney();
                                    tmp_slm.Level = Convert.ToUInt32(element.GetAttribute("level"));
                                    tmp_slm.Money = Convert.ToUInt32(element.GetAttribute("money"));
                                    // A repeated level within one type throws as well.
                                    m_StrengthenConsume[tmp_sc.ItemType].Add(tmp_slm.Level,tmp_slm.Money);
                                }
                            }
                        }
                    }
				}
			}			
		}

        public uint GetStrengthenConsumeMoney(uint type, uint level)
        {
            // Example: type 2 at level 5 reads the money stored under m_StrengthenConsume[2][5]; a
            // missing type or level throws KeyNotFoundException.
            uint money = m_StrengthenConsume[type][level];
            return money;
        }
	}
}
