/*
 * Loads the magic ghost data tables from one XML string and answers lookups on them. Init parses
 * the document and hands each top-level element to the Analysis method whose name it matches
 * exactly and case-sensitively; each Analysis method fills one field of this class. The Get
 * methods and accessors then read those dictionaries, so Init must run before any lookup can
 * return data. Only the item config and item color parsers clear their dictionary first. The
 * fragment parsers log and skip a repeated key, and the other parsers add with Dictionary.Add,
 * which throws on a repeated key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /*calssName: MagicGhostTables
    * Description: 存取数据表的类
    */
    class MagicGhostTables : DataTableBase
    {

        #region 数据成员
        Dictionary<uint, MGItemConfig> m_MGItemConfigTable;//关联UID与Effect内容
        Dictionary<uint, List<MGSkillData>> m_MGSkillTable; //魔魂技能
        Dictionary<int, MGQualityData> m_MGQualityTable;  //魔魂品质
        Dictionary<string, uint> m_MGInheritTable;  //魔魂传承
        Dictionary<int, MGLevel> m_MGLevelTable;   //魔魂等级
        MGConfigsData m_MGConfigs;             //魔魂副本
        /// <summary>
        /// Maps a formation ID to a run-length list of monster entries built by
        /// AnalysisMGFormation; read through GetFormation.
        /// </summary>
        Dictionary<uint, List<MGFormation>> mMGFormationDict;
        /// <summary>
        /// Maps a quality to its material and particle colors; GetMGItemColor indexes it directly.
        /// </summary>
        Dictionary<int, MGItemColorConfig> mMGItemColorDict;
        /// <summary>
        /// Keyed by the Id attribute of each Magic row, the magic item ID; GetMGFragmentTable also
        /// scans it by fragment ID.
        /// </summary>
        Dictionary<uint, MGFragmentConfig> m_MGFragmentConfigDic;
        /// <summary>
        /// Keyed by the Color attribute of each MagicFragment row, which is also stored as
        /// uQuality.
        /// </summary>
        Dictionary<uint, MGFragmentDropExpTable> m_MGFragmentDropExpTableDic;
        #endregion

        #region 构造函数
        /// <summary>
        /// Every container starts empty, so a lookup made before Init misses instead of hitting a
        /// null field.
        /// </summary>
        public MagicGhostTables()
        {
            m_MGConfigs = new MGConfigsData();
            m_MGItemConfigTable = new Dictionary<uint, MGItemConfig>();
            m_MGSkillTable = new Dictionary<uint, List<MGSkillData>>();
            m_MGQualityTable = new Dictionary<int, MGQualityData>();
            m_MGInheritTable = new Dictionary<string, uint>();
            m_MGLevelTable = new Dictionary<int, MGLevel>();
            //出怪阵形
            mMGFormationDict = new Dictionary<uint, List<MGFormation>>();
            //蛊灵颜色
            mMGItemColorDict = new Dictionary<int, MGItemColorConfig>();

            m_MGFragmentConfigDic = new Dictionary<uint, MGFragmentConfig>();
            m_MGFragmentDropExpTableDic = new Dictionary<uint, MGFragmentDropExpTable>();
        }
        #endregion

        #region 函数
        //获取魔魂技能信息
        public List<MGSkillData> GetSkillData(uint id)
        {
            // A list, because every mgid element sharing an ID appends to the same entry; null
            // when the ID was never loaded.
            List<MGSkillData> data = null;
            m_MGSkillTable.TryGetValue(id, out data);
            return data;
        }

        //获取魔魂的配置属性
        public MGEffectConfig GetMGEffectConfig(uint uID)
        {
            // Null for an unknown UID; otherwise the EffectConfig of the parsed mgitem, which
            // AnalysisMGItemConfig only creates when an effect child is present.
            if (m_MGItemConfigTable.ContainsKey(uID))
                return m_MGItemConfigTable[uID].EffectConfig;
            return null;
        }

        /// <summary>
        /// On a miss TryGetValue leaves the type's default value, and that value is returned as is.
        /// </summary>
        public MGLevel GetMGLevelData(int level)
        {
            MGLevel data;
            m_MGLevelTable.TryGetValue(level, out data);
            return data;
        }

        /// <summary>
        /// Same miss behaviour as GetMGLevelData; the keys are the id attributes of the quality
        /// rows.
        /// </summary>
        public MGQualityData GetMGQualityData(int quality)
        {
            MGQualityData data;
            m_MGQualityTable.TryGetValue(quality, out data);
            return data;
        }

        //float的类型是　品质ID.经验值
        public int GetQualityID(float val)
        {
            // Adding 0.05 before flooring stops a value such as 2.96 from being cut to 2: 2.96 +
            // 0.05 = 3.01, which floors to 3. Because += writes back into val, the error message
            // below logs the adjusted value.
            int exp = Mathf.FloorToInt(val += 0.05f); //加0.05f解决浮点误差(现在处理的是第1位数的误差)
            // Walks the quality table in enumeration order and returns the first key whose
            // expValue is above exp, so the first matching row wins. Example: with 100 for quality
            // 1 and 300 for quality 2, exp 150 fails quality 1 (150 < 100 is false) and returns 2.
            foreach (KeyValuePair<int, MGQualityData> pair in m_MGQualityTable)
            {
                // Quality 6 alone also accepts exp equal to its expValue, so experience that has
                // reached that value still maps to 6 instead of falling through.
                if (pair.Key == 6) // 品质6的经验为上限经验
                {
                    if (exp <= pair.Value.expValue)
                        return pair.Key;
                }
                else if (exp < pair.Value.expValue)
                {
                    return pair.Key;
                }
            }
            // No row matched, for example when exp is past every threshold; the error is logged
            // and quality 1 is returned as a fallback.
            DebugConsole.LogError("not found for Quality ID val:" + val);
            return 1;
        }

        public string GetQualityName(int quality)
        {
            // Reads name straight off the result of GetMGQualityData, so the quality is expected
            // to be a loaded key.
            return GetMGQualityData(quality).name;
        }

        #endregion

        #region 访问器
        //返回魔魂技能信息
        public Dictionary<uint, List<MGSkillData>> MGSkillTable
        {
            // The accessors hand out the live dictionaries, so any change a caller makes is seen
            // by every later lookup on this table.
            get { return m_MGSkillTable; }
        }

        //返回魔魂品质信息
        public Dictionary<int, MGQualityData> MGQualityTable
        {
            get { return m_MGQualityTable; }
        }

        //返回魔魂等级信息
        public Dictionary<int, MGLevel> MGLevelTable
        {
            get { return m_MGLevelTable; }
        }


        /// <summary>
        /// A single MGConfigsData instance, whose fields AnalysisMGConfig overwrites in place.
        /// </summary>
        public MGConfigsData MGConfigs
        {
            get { return m_MGConfigs; }
        }

        public Dictionary<uint, MGFragmentConfig> MGFragmentConfigDic
        {
            get
            {
                return m_MGFragmentConfigDic;
            }
        }

        public Dictionary<uint, MGFragmentDropExpTable> MGFragmentDropExpTableDic
        {
            get
            {
                return m_MGFragmentDropExpTableDic;
            }
        }
        #endregion

        #region 表格分析

        //类重写基类
        public override void Init(string content)
        {
            // The base class handles the same raw content first, before this class parses it.
            base.Init(content);

            //用Xmldocument进行读取配置文件
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the content are not
            // fetched while loading.
            doc.XmlResolver = null;
            // LoadXml throws XmlException on malformed content, before any table is touched.
            doc.LoadXml(content);
            //访问根节点
            XmlElement root = doc.DocumentElement;
            //访问第一级子节点
            XmlNodeList nodeList = root.ChildNodes;

            //逐个遍历子节点
            for (int i = 0; i < nodeList.Count; i++)
            {
                //从第一级子节点中读取first对象
                XmlNode first = nodeList[i];
                //保证节点类型是元素类型
                if (first.NodeType == XmlNodeType.Element)
                {
                    //强制类型转换成元素
                    XmlElement ele0 = (XmlElement)nodeList[i];
                    // An element whose name matches none of these branches is skipped without a
                    // message.
                    if (ele0.Name == "mgskills")
                        AnalysisMGSkills(ele0);
                    else if (ele0.Name == "mgLevels")
                        AnalysisLoadLevels(ele0);
                    else if (ele0.Name == "mgqualitys")
                        AnalysisMGQuality(ele0);
                    else if (ele0.Name == "MagicInheritTable")
                        AnalysisMGInheritTable(ele0);
                    else if (ele0.Name == "mgconfigs")
                        AnalysisMGConfig(ele0);
                    else if (ele0.Name.Equals("mgformations"))
                        AnalysisMGFormation(ele0);
                    else if (ele0.Name == "mgitemconfigs")
                        AnalysisMGItemConfig(ele0);
                    else if (ele0.Name == "mgitemcolors")
                        AnalysisMGItemColor(ele0);
                    else if (ele0.Name == "MagicFragmentTable")
                        AnalysisMGFragment(ele0);
                    else if (ele0.Name == "MagicFragmentDropExpTable")
                        AnalysisMGFragmentDropExp(ele0);
                }
            }
        }

        //分析技能
        public void AnalysisMGSkills(XmlElement ele)
        {
            //对firstChild进行遍历，分析各个子节点。
            XmlNodeList nodeList = ele.ChildNodes;
            // Only element children named mgid become skill rows; each row is appended to the list
            // for its ID.
            for (int j = 0; j < nodeList.Count; j++)
            {
                //从第二级子节点中读取second对象
                XmlNode second = nodeList[j];
                //保证节点类型是元素类型，并且节点的名字叫“mgid”,然后强制类型转换
                if (second.NodeType == XmlNodeType.Element)
                {
                    XmlElement ele1 = (XmlElement)nodeList[j];
                    if (ele1.Name == "mgid")
                    {
                        MGSkillData data = new MGSkillData();
                        // The ID attribute is upper case here, unlike the lower-case id used by
                        // the other sections; a missing attribute makes .Value throw.
                        uint id;

                        //获取该节点的id属性。
                        id = uint.Parse(ele1.Attributes["ID"].Value);

                        //访问下一级子节点
                        XmlNodeList childlist = ele1.ChildNodes;
                        XmlNode child;
                        for (int i = 0; i < childlist.Count; i++)
                        {
                            child = childlist[i];
                            // Children are matched by name alone; a child that is neither
                            // mgskillname nor a property name, such as a comment node, leaves the
                            // row unchanged.
                            if (child.Name == "mgskillname")
                            {
                                data.Name = child.InnerText;
                            }
                            else
                            {
                                // Tries enum values 0 through 15 and stops at the first whose
                                // ToString() equals the child's name, so tag names must spell
                                // MGSkillProperty members exactly. The matching child's text goes
                                // through int.Parse, so non-numeric text throws.
                                for (int num = 0; num < 16; ++num)
                                {
                                    MGSkillProperty type = (MGSkillProperty)num;
                                    int value = 0;
                                    if (childlist[i].Name != type.ToString())
                                        continue;
                                    value = int.Parse(childlist[i].InnerText);
                                    data.SetProperty(type, value);
                                    break;
                                }
                            }

                        }

                        //将解析信息存入table
                        if (m_MGSkillTable.ContainsKey(id))
                        {
                            m_MGSkillTable[id].Add(data);
                        }
                        else
                        {
                            List<MGSkillData> datas = new List<MGSkillData>();
                            datas.Add(data);
                            m_MGSkillTable.Add(id, datas);
                        }
                    }
                }
            }
        }

        //分析魔魂等级
        public void AnalysisLoadLevels(XmlElement element)
        {
            // Each property element becomes one MGLevel keyed by its level attribute. All five
            // attributes must be present, and a repeated level throws ArgumentException from
            // Dictionary.Add, which ends the parse of the remaining rows.
            XmlNodeList childNodes = element.ChildNodes;
            for (int i1 = 0; i1 < childNodes.Count; i1++)
            {
                XmlNode node = childNodes[i1];

                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement ele = (XmlElement)childNodes[i1];
                    if (ele.Name == "property")
                    {
                        MGLevel data = new MGLevel();
                        int id = int.Parse(ele.Attributes["level"].Value);
                        data.nextLevelExp = int.Parse(ele.Attributes["exp"].Value);
                        data.dropmoney = int.Parse(ele.Attributes["dropmoney"].Value);
                        data.dropexp = int.Parse(ele.Attributes["dropexp"].Value);
                        data.costmoney = int.Parse(ele.Attributes["costmoney"].Value);
                        m_MGLevelTable.Add(id, data);
                    }
                }
            }
        }

        //分析魔魂品质
        public void AnalysisMGQuality(XmlElement element)
        {
            //对root进行遍历，分析各个子节点。
            XmlNodeList nodeList = element.ChildNodes;
            // Each quality element yields one MGQualityData keyed by id; every attribute read
            // below is required, and a repeated id throws from Dictionary.Add. The expValue
            // thresholds stored here are what GetQualityID compares against.
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = nodeList[i];

                if (node.NodeType == XmlNodeType.Element)
                {
                    //强制类型转换成元素 
                    XmlElement ele = (XmlElement)nodeList[i];
                    if (ele.Name == "quality")
                    {
                        MGQualityData data = new MGQualityData();
                        int id = int.Parse(ele.Attributes["id"].Value);
                        data.colorValue = ele.Attributes["color"].Value;
                        data.name = ele.Attributes["name"].Value;
                        data.expValue = int.Parse(ele.Attributes["expValue"].Value);
                        data.addRate = int.Parse(ele.Attributes["addRate"].Value);
                        data.addValue = float.Parse(ele.Attributes["addValue"].Value);
                        data.skillLevelDesc = ele.Attributes["skillLevelDesc"].Value;
                        data.decomposeItem = uint.Parse(ele.Attributes["decomposeItem"].Value); //分解产生的物品ID
                        data.devouraddTimes = float.Parse(ele.Attributes["devouraddTimes"].Value); //分解获得的经验倍率
                        data.cloudEffect = ele.Attributes["cloudEffect"].Value;
                        data.commonMagicNum = int.Parse(ele.Attributes["commonmagicnum"].Value); //搜魂获得该品质魔魂的概率
                        m_MGQualityTable.Add(id, data);
                    }
                }
            }
        }
        //分析魔魂传承表
        public void AnalysisMGInheritTable(XmlElement element)
        {
            //对root进行遍历，分析各个子节点。
            XmlNodeList nodeList = element.ChildNodes;
            // Builds a cost table keyed by the two quality strings joined together. Each row is
            // stored under both orders, so qualities 2 and 5 give keys "25" and "52" with the same
            // NeedSilver. GetMGInheritConsume rebuilds its key the same way.
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = nodeList[i];

                if (node.NodeType == XmlNodeType.Element)
                {
                    //强制类型转换成元素 
                    XmlElement ele = (XmlElement)nodeList[i];
                    if (ele.Name == "MagicQuality")
                    {
                        string MGQuality_1 = ele.Attributes["MagicOneQuality"].Value;
                        string MGQuality_2 = ele.Attributes["MagicTwoQuality"].Value;
                        uint NeedSilver = uint.Parse(ele.Attributes["NeedSilver"].Value);
                        m_MGInheritTable.Add(MGQuality_1 + MGQuality_2, NeedSilver);
                        // When both qualities match, both orders give the same key, so the second
                        // Add is skipped to avoid a duplicate-key exception.
                        if (MGQuality_1 != MGQuality_2)
                            m_MGInheritTable.Add(MGQuality_2 + MGQuality_1, NeedSilver);
                    }
                }
            }
        }

        //分析碎片转换魔魂table
        public void AnalysisMGFragment(XmlElement element)
        {
            // Each Magic element becomes an MGFragmentConfig keyed by its Id, even though the
            // local holding it is named Color. GetAttribute yields an empty string for a missing
            // attribute, and UInt32.Parse rejects that with FormatException.
            XmlNodeList nodeList = element.ChildNodes;

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = nodeList[i];
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement ele = (XmlElement)nodeList[i];

                    if (ele.Name.Equals("Magic"))
                    {
                        MGFragmentConfig dataRow = new MGFragmentConfig();
                        UInt32 Color = UInt32.Parse(ele.GetAttribute("Id"));
                        dataRow.uMGItemID = Color;
                        dataRow.uFragmentID = UInt32.Parse(ele.GetAttribute("FragmentID"));
                        dataRow.uConsumeCount = UInt32.Parse(ele.GetAttribute("ConsumeCount"));
                        dataRow.uDungeonID = UInt32.Parse(ele.GetAttribute("DungeonID"));

                        // A repeated Id keeps the first row and only logs a warning, unlike the
                        // sections that call Add directly.
                        if (!m_MGFragmentConfigDic.ContainsKey(Color))
                        {
                            m_MGFragmentConfigDic.Add(Color, dataRow);
                        }
                        else
                        {
                            DebugConsole.LogWarning(string.Format("解析MagicGhostTable出错，已经包含ID:{0}", Color));
                        }
                    }
                }
            }
        }

        //分析碎片出售table
        public void AnalysisMGFragmentDropExp(XmlElement element)
        {
            // Same pattern as AnalysisMGFragment, but keyed by the Color attribute of each
            // MagicFragment element.
            XmlNodeList node = element.ChildNodes;

            for (int i = 0; i < node.Count; i++)
            {
                XmlNode node1 = node[i];
                if (node1.NodeType == XmlNodeType.Element)
                {
                    XmlElement ele = (XmlElement)node[i];
                    if (ele.Name.Equals("MagicFragment"))
                    {
                        MGFragmentDropExpTable dataRow = new MGFragmentDropExpTable();
                        UInt32 Color = UInt32.Parse(ele.GetAttribute("Color"));
                        dataRow.uQuality = Color;
                        dataRow.uDropExp = UInt32.Parse(ele.GetAttribute("DropExp"));
                        dataRow.uConsumeMoney = UInt32.Parse(ele.GetAttribute("ConsumeMoney"));

                        // Again the first row for a color wins, and later duplicates are only
                        // logged.
                        if (!m_MGFragmentDropExpTableDic.ContainsKey(Color))
                        {
                            m_MGFragmentDropExpTableDic.Add(Color, dataRow);
                        }
                        else
                        {
                            DebugConsole.LogWarning(string.Format("解析MagicFragmentDropExpTable出错，已经包含质量:{0}", Color));
                        }
                    }
                }
            }
        }

        //分析魔魂配置表
        public void AnalysisMGConfig(XmlElement element)
        {
            // This section holds single named child elements rather than rows. The XmlNode indexer
            // returns the first child element with each name, and a missing one yields null, so
            // InnerText throws. Some XML names differ from their fields: getGhostCount fills
            // getMGCount and removeCount fills removeMGCount.
            XmlNodeList nodeList = element.ChildNodes;
            XmlNode node = element;
            m_MGConfigs.removeMGCount = int.Parse(node["removeCount"].InnerText);
            m_MGConfigs.remove1Cost = int.Parse(node["remove1Cost"].InnerText);
            m_MGConfigs.remove2Cost = int.Parse(node["remove2Cost"].InnerText);
            m_MGConfigs.figthTime = int.Parse(node["figthTime"].InnerText);
            m_MGConfigs.resurgenceCount = int.Parse(node["resurgenceCount"].InnerText);
            m_MGConfigs.resurgenceCost = int.Parse(node["resurgenceCost"].InnerText);
            m_MGConfigs.getMGCount = int.Parse(node["getGhostCount"].InnerText);
            m_MGConfigs.getGhostCost = int.Parse(node["getGhostCost"].InnerText);
            m_MGConfigs.finishedWaitTime = int.Parse(node["finishedWaitTime"].InnerText);
        }
        
        /// <summary>
        /// 解析MagicGhostMapMonsterTemplateTable
        /// </summary>
        /// <param name="element"></param>
        public void AnalysisMGFormation(XmlElement element)
        {
            // Each mgformation element becomes a list keyed by its id, in which consecutive
            // children with the same text collapse into one entry with a count.
            XmlNodeList nodeList = element.ChildNodes;
            for (int i1 = 0; i1 < nodeList.Count; i1++)
            {
                XmlNode node = nodeList[i1];

                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement ele = (XmlElement)nodeList[i1];
                    if (ele.Name.Equals("mgformation"))
                    {
                        List<MGFormation> list = new List<MGFormation>();
                        uint id = uint.Parse(ele.Attributes["id"].Value);
                        for (int i = 0; i < ele.ChildNodes.Count; i++)
                        {
                            string hag = ele.ChildNodes[i].InnerText;
                            // A new entry starts when the list is empty or the text differs from
                            // the last entry; otherwise the last count grows. Example: children A,
                            // A, B, A give [A×2, B×1, A×1], because only neighbours merge.
                            if (list.Count == 0 || !list[list.Count - 1].MonsterHag.Equals(hag))
                            {
                                MGFormation formation = new MGFormation();
                                formation.MonsterHag = hag;
                                formation.Count = 1;
                                list.Add(formation);
                            }
                            else
                                list[list.Count - 1].Count++;
                        }

                        // A repeated formation id throws from Dictionary.Add.
                        mMGFormationDict.Add(id, list);
                    }
                }
            }
        }

        public void AnalysisMGItemConfig(XmlElement element)
        {
            // Cleared first, so a later mgitemconfigs section replaces the earlier one instead of
            // merging with it.
            m_MGItemConfigTable.Clear();

            XmlNodeList nodeList = element.ChildNodes;
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = nodeList[i];

                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement ele = (XmlElement)nodeList[i];
                    if (ele.Name.Equals("mgitem"))
                    {
                        uint id = uint.Parse(ele.Attributes["id"].Value);
                        XmlNodeList childNodes = ele.ChildNodes;

                        MGItemConfig itemConfig = new MGItemConfig();
                        for (int j = 0; j < childNodes.Count; j++)
                        {
                            // Every child of an mgitem is cast straight to XmlElement, so a
                            // non-element child such as a comment throws InvalidCastException.
                            XmlElement child = (XmlElement)childNodes[j];
                            if (child.Name.Equals("effect"))
                            {
                                itemConfig.EffectConfig = new MGEffectConfig();

                                // RimColor and InnerColor each hold four comma-separated
                                // components, and each is divided by 255 into Unity's 0–1 range.
                                // Example: "255,128,0,255" gives r 1, g about 0.502, b 0, a 1.
                                // Fewer than four parts throws IndexOutOfRangeException.
                                string[] sc_1 = child.Attributes["RimColor"].Value.Split(new char[] { ',' });
                                itemConfig.EffectConfig.EffectColor_1.r = float.Parse(sc_1[0])/255f;
                                itemConfig.EffectConfig.EffectColor_1.g = float.Parse(sc_1[1]) / 255f;
                                itemConfig.EffectConfig.EffectColor_1.b = float.Parse(sc_1[2]) / 255f;
                                itemConfig.EffectConfig.EffectColor_1.a = float.Parse(sc_1[3]) / 255f;
                                string[] sc_2 = child.Attributes["InnerColor"].Value.Split(new char[] { ',' });
                                itemConfig.EffectConfig.EffectColor_2.r = float.Parse(sc_2[0]) / 255f;
                                itemConfig.EffectConfig.EffectColor_2.g = float.Parse(sc_2[1]) / 255f;
                                itemConfig.EffectConfig.EffectColor_2.b = float.Parse(sc_2[2]) / 255f;
                                itemConfig.EffectConfig.EffectColor_2.a = float.Parse(sc_2[3]) / 255f;

                                string RimColorPower = child.Attributes["RimColorPower"].Value;
                                itemConfig.EffectConfig.RimColorPower = float.Parse(RimColorPower);
                                string InnerColorPower = child.Attributes["InnerColorPower"].Value;
                                itemConfig.EffectConfig.InnerColorPower = float.Parse(InnerColorPower);
                                string AlphaPower = child.Attributes["AlphaPower"].Value;
                                itemConfig.EffectConfig.AlphaPower = float.Parse(AlphaPower);
                            }
                            else if (child.Name.Equals("scenecolor"))
                            {
                                // Writes into the EffectConfig created by an earlier effect child,
                                // so effect must come before scenecolor. Unlike the effect colors,
                                // these three components are not divided by 255, and the
                                // three-argument Color constructor sets alpha to 1.
                                string[] sc = child.Attributes["color"].Value.Split(new char[] { ',' });
                                itemConfig.EffectConfig.SceneColor = new Color(float.Parse(sc[0]), float.Parse(sc[1]), float.Parse(sc[2]));
                            }
                        }

                        // A repeated mgitem id throws from Dictionary.Add.
                        m_MGItemConfigTable.Add(id, itemConfig);
                    }
                }
            }
        }
        
        //分析放光颜色
        public void AnalysisMGItemColor(XmlElement element)
        {
            // Cleared first, like the item config table, so the last mgitemcolors section wins.
            mMGItemColorDict.Clear();

            XmlNodeList nodeList = element.ChildNodes;
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = nodeList[i];

                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement ele = (XmlElement)nodeList[i];
                    if (ele.Name.Equals("mgitem"))
                    {
                        MGItemColorConfig MGItemColor = new MGItemColorConfig();
                        MGItemColor.MaterialList =new List<MaterialColorInfo>();
                        MGItemColor.ParticleList = new List<ParticleColorInfo>();
                        // Keyed by the quality attribute; a repeated quality throws when the entry
                        // is added below.
                        MGItemColor.Quality = int.Parse(ele.Attributes["quality"].Value);
                        for (int j = 0; j < ele.ChildNodes.Count; j++)
                        {
                            // Material children also take a channel name from the name attribute
                            // of their Color element, while Particle children read only the object
                            // name and color. Child names other than these two are ignored.
                            if (ele.ChildNodes[j].Name.Equals("Material"))
                            {
                                XmlNode node2 = ele.ChildNodes[j];
                                MaterialColorInfo material = new MaterialColorInfo();
                                material.ObjectName = node2["ObjectNode"].InnerText;
                                material.ColorChannel = node2["Color"].Attributes["name"].Value;
                                material.Color = XmlHelper.ReadColor(node2["Color"]);
                                MGItemColor.MaterialList.Add(material);
                            }
                            else if (ele.ChildNodes[j].Name.Equals("Particle"))
                            {
                                XmlNode node2 = ele.ChildNodes[j];
                                ParticleColorInfo particle = new ParticleColorInfo();
                                particle.ObjectName = node2["ObjectNode"].InnerText;
                                particle.Color = XmlHelper.ReadColor(node2["Color"]);
                                MGItemColor.ParticleList.Add(particle);
                            }
                        }
                        mMGItemColorDict.Add(MGItemColor.Quality, MGItemColor);
                    }
                }
            }
        }

        public MGItemColorConfig GetMGItemColor(int quality)
        {
            // Indexes the dictionary directly, so an unknown quality throws KeyNotFoundException
            // instead of returning a default.
            return mMGItemColorDict[quality];
        }

        //根据魔魂属性枚举值返回属性文字
        public string GetAttributeName(MGSkillProperty attribute)
        {
            // Maps each skill property to its label; a value without a case returns string.Empty.
            switch (attribute)
            {
                case MGSkillProperty.mgskillhpmax:
                    return "生命";
                case MGSkillProperty.mgskillstrength:
                    return "力量";
                case MGSkillProperty.mgskillintellect:
                    return "智力";
                case MGSkillProperty.mgskillpeerless:
                    return "绝技";
                case MGSkillProperty.mgskillphyatk:
                    return "武攻";
                case MGSkillProperty.mgskillmagatk:
                    return "法攻";
                case MGSkillProperty.mgskillpeeratk:
                    return "绝攻";
                case MGSkillProperty.mgskillphydef:
                    return "武防";
                case MGSkillProperty.mgskillmagdef:
                    return "法防";
                case MGSkillProperty.mgskillpeerdef:
                    return "绝防";
                case MGSkillProperty.mgskillpenetration:
                    return "破甲";
                case MGSkillProperty.mgskillerupt:
                    return "暴击";
                case MGSkillProperty.mgskillhit:
                    return "命中";
                case MGSkillProperty.mgskillshield:
                    return "格挡";
                case MGSkillProperty.mgskilljouk:
                    return "闪避";
                case MGSkillProperty.mgskilltenacity:
                    return "韧性";
                default:
                    return string.Empty;
            }
        }

        //根据魔魂专属属性枚举传返回专属属性文字
        public string GetSpecialAttributeName(MGSpecialProperty attribute)
        {
            // Covers the seven special properties listed; any other value yields string.Empty.
            switch (attribute)
            {
                case MGSpecialProperty.mghpmaxspe:
                    return "生命";
                case MGSpecialProperty.mgmagatkspe:
                    return "法攻";
                case MGSpecialProperty.mgmagdefspe:
                    return "法防";
                case MGSpecialProperty.mgpeeratkspe:
                    return "绝攻";
                case MGSpecialProperty.mgpeerdefspe:
                    return "绝防";
                case MGSpecialProperty.mgphyatkspe:
                    return "武攻";
                case MGSpecialProperty.mgphydefspe:
                    return "武防";
                default:
                    return string.Empty;
            }
        }

        //获取魔魂阵形
        public List<MGFormation> GetFormation(uint mgId)
        {
            // Null when the id has no formation.
            if (mMGFormationDict.ContainsKey(mgId))
                return mMGFormationDict[mgId];
            return null;
        }

        //returns 银币消耗
        public uint GetMGInheritConsume(uint uMGQuality_1,uint uMGQuality_2)
        {
            // Rebuilds the key the way AnalysisMGInheritTable does, by joining decimal strings,
            // and tries both orders. When neither key is stored, it logs a warning and returns
            // UInt32.MaxValue as the not-found value.
            string MGQuality_1 = uMGQuality_1.ToString();
            string MGQuality_2 = uMGQuality_2.ToString();
            if (m_MGInheritTable.ContainsKey(MGQuality_1 + MGQuality_2))
                return m_MGInheritTable[MGQuality_1 + MGQuality_2];
            if (m_MGInheritTable.ContainsKey(MGQuality_2 + MGQuality_1))
                return m_MGInheritTable[MGQuality_2 + MGQuality_1];
            DebugConsole.LogWarning(string.Format("魔魂传承表错误，没有品质为{0}或{1}的魔魂", MGQuality_1, MGQuality_2));
            return UInt32.MaxValue;
        }

        public MGFragmentConfig GetMGFragmentTable(uint uMGPartId)
        {
            // The table is keyed by item ID, so a lookup by fragment ID scans every row and
            // returns the first one whose uFragmentID matches.
            Dictionary<uint, MGFragmentConfig>.Enumerator em = m_MGFragmentConfigDic.GetEnumerator();
            while (em.MoveNext())
            {
                if (em.Current.Value.uFragmentID == uMGPartId)
                    return em.Current.Value;
            }
            // On a miss, a newly constructed MGFragmentConfig is returned rather than null.
            DebugConsole.LogWarning("未找到魔宠碎片ID:" + uMGPartId);
            return new MGFragmentConfig();
        }

        public MGFragmentConfig GetMGFragmentFromItemID(uint uMgItemID)
        {
            // A direct key lookup by item ID; unlike the fragment-ID search, it returns the new
            // default object on a miss without logging.
            if (m_MGFragmentConfigDic.ContainsKey(uMgItemID))
            {
                return m_MGFragmentConfigDic[uMgItemID];
            }

            return new MGFragmentConfig();
        }

        public MGFragmentDropExpTable GetMGFragmentDtopExp(uint uItemColor)
        {
            // Looks up by color; an unknown color gives a new MGFragmentDropExpTable without a
            // warning.
            if (m_MGFragmentDropExpTableDic.ContainsKey(uItemColor))
            {
                return m_MGFragmentDropExpTableDic[uItemColor];
            }

            return new MGFragmentDropExpTable();
        }
        #endregion
    }
}
