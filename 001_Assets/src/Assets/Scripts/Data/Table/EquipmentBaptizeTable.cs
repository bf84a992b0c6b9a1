/*
 * Loads the EquipmentBaptize XML into three lookups: attribute name to text, equipment use level
 * to costs, and use level plus attribute name to a maximum value. Init reads the
 * BaptizeAttrMaxValue section for the text map and the BaptizeAttrRangeTable section for both
 * per-level maps, and the getters answer from those maps afterward. For missing entries, the text
 * and cost getters return null, while GetMaxValue logs an error and returns 999.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace AssemblyCSharp
{
    /// <summary>
    /// Per-use-level costs filled in Init. uUnLockMoney comes from BaptizeConsumeMoney,
    /// uOneLockMoney and uTwoLockMoney from the one- and two-lock-hole consume money elements, and
    /// uSilver from RefineConsumeSilver.
    /// </summary>
    public class RefiningCost
    {
        public uint    uUnLockMoney;
        public uint    uOneLockMoney;
        public uint    uTwoLockMoney;
        public uint    uSilver;
    }

    public class EquipmentBaptizeTable : DataTableBase
    {
        /// <summary>
        /// Attribute name to its text attribute, from BaptizeAttrMaxValue.
        /// </summary>
        private Dictionary<string, string> m_kEquipmentName = new Dictionary<string, string>();
        /// <summary>
        /// Use level to costs; the same levels key m_kData.
        /// </summary>
        private Dictionary<int, RefiningCost> m_kRefiningCost = new Dictionary<int, RefiningCost>();
        /// <summary>
        /// Use level to a map of attribute name to its maxvalue.
        /// </summary>
        private Dictionary<int, Dictionary<string, int>> m_kData = new Dictionary<int, Dictionary<string, int>>();
       
        public EquipmentBaptizeTable()
        {
        }

        public override void Init(String content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);
            
            XmlElement root = xmlDoc.DocumentElement;
            XmlNodeList nodelist = root.ChildNodes;
            if (root.Name != "EquipmentBaptize")
            {
                throw new Exception("根元素配置错误");
            }

            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement national = nodelist[i] as XmlElement;
                if (national == null || national.NodeType != XmlNodeType.Element)
                    continue;

                // The two sections are matched by name independently, so they may appear in either
                // order; repeated keys across them throw on Add.
                if( national.Name == "BaptizeAttrMaxValue")
                {
                    XmlNodeList strList = national.ChildNodes;
                    for (int iAttribute = 0; iAttribute < strList.Count; iAttribute ++)
                    {
                        // Every child is cast straight to XmlElement, so these sections must hold
                        // only elements; a non-element child such as an XML comment throws
                        // InvalidCastException.
                        XmlElement NameList = (XmlElement) strList[iAttribute];
                        if( NameList.Name == "Attribute")
                        {
                            string strName = Convert.ToString(NameList.GetAttribute("name"));
                            string strValue = Convert.ToString(NameList.GetAttribute("text"));
                            // Add throws on a repeated attribute name.
                            m_kEquipmentName.Add(strName, strValue);
                        }
                    }

                }

                if( national.Name == "BaptizeAttrRangeTable")
                {
                    XmlNodeList strLevelList = national.ChildNodes;
                    for( int i1 = 0; i1 < strLevelList.Count; i1 ++)
                    {
                        XmlElement NameList = (XmlElement) strLevelList[i1];
                        if( NameList.Name == "EquipmentUseLevel" )
                        {
                            RefiningCost Refining = new RefiningCost();
                            int iLevel = int.Parse(NameList.GetAttribute("level"));
                            // The level attribute keys both per-level maps, and a repeated level
                            // throws here.
                            m_kData.Add(iLevel, new Dictionary<string,int>());

                            // Each cost element must exist as a direct child holding an unsigned
                            // number; the indexer returns the first child with that name, and a
                            // missing one makes InnerText throw.
                            Refining.uUnLockMoney = uint.Parse(NameList["BaptizeConsumeMoney"].InnerText);
                            Refining.uOneLockMoney = uint.Parse(NameList["BaptizeOneLockHoleConsumeMoney"].InnerText);
                            Refining.uTwoLockMoney = uint.Parse(NameList["BaptizeTwoLockHoleConsumeMoney"].InnerText);
                            Refining.uSilver = uint.Parse(NameList["RefineConsumeSilver"].InnerText);
                            m_kRefiningCost.Add(iLevel, Refining);
                            XmlNodeList strAttributeList = NameList.ChildNodes;
                            for (int iAttribute = 0; iAttribute < strAttributeList.Count; iAttribute ++)
                            {
                                XmlElement NameAttribute = (XmlElement) strAttributeList[iAttribute];
                                // The cost elements share this child list but fail the name check;
                                // only Attribute children supply max values.
                                if(NameAttribute.Name == "Attribute")
                                {
                                    string strName = Convert.ToString(NameAttribute.GetAttribute("name"));
                                    int strValue = Convert.ToInt32(NameAttribute.GetAttribute("maxvalue"));
                                    m_kData[iLevel].Add(strName, strValue);
                                }
                            }

                        }
                    }
                }
            }
        }

        public string GetEquipmentName(string sEquipmentData)
        {
            // Scans every entry, compares keys with ordinal string equality and returns the first
            // match's text, or null when no key equals sEquipmentData.
            Dictionary<string, string>.Enumerator kValue = m_kEquipmentName.GetEnumerator();
            while(kValue.MoveNext())
            {
                if(kValue.Current.Key == sEquipmentData)
                {
                    return kValue.Current.Value;
                }
            }
            return null;
        }

        public RefiningCost GetRefiningCost(int nItemUseLevel)
        {
            if(m_kRefiningCost.ContainsKey(nItemUseLevel))
            {
                return m_kRefiningCost[nItemUseLevel];
            }
            // Returns null for an unknown level, so callers must check before reading costs.
            return null;
        }

        /// <summary>
        /// For example, level 40 with an Attribute name="Atk" maxvalue="120" returns 120; an
        /// unknown level or name logs an error and yields 999.
        /// </summary>
        public int GetMaxValue (int nUseLevel,string sName)
        {
            if(m_kData.ContainsKey(nUseLevel))
            {
                Dictionary<string,int> dic = m_kData[nUseLevel];
                if(dic.ContainsKey(sName))
                {
                    return dic[sName];
                }
                else
                {
                    UnityEngine.Debug.LogError("洗练系统表EquipmentBaptizeTable没有更新");
                    return 999;
                }
            }
            else 
            {
                UnityEngine.Debug.LogError("洗练系统表EquipmentBaptizeTable没有更新");
            }

            return 999;
        }
    }

}
