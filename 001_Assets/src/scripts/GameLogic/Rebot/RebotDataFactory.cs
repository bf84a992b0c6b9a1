/*
 * Stores RebotData templates by type and level, plus level-banded skill and equipment pools, and
 * turns them into PlayerData for a Player. Registration goes through AddRebotData,
 * AddRebotSkillData and AddRebotEquipmentData. GetRebotTemplet clones the template for an exact
 * type and level, then draws skills and equipment at random from the first pool band that contains
 * the level. CreateRebotData copies attributes, skills, the skill set and the kit bag into the
 * player's Data. The id-based overload also applies equipment styles and a resonance level. Draws
 * use UnityEngine.Random, so results differ between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
    /// <summary>
    /// 机器人数据
    /// </summary>
    public class RebotData
    {
        /// <summary>
        /// Skill id to Skill; RandSkills fills it alongside the same ids in m_SkillSet.
        /// </summary>
        private Dictionary<uint, Skill> m_EquipSkills = new Dictionary<uint, Skill>();
        /// <summary>
        /// Equipment ids drawn by RandEquipments.
        /// </summary>
        private List<uint> m_Equipments = new List<uint>();
        private SkillSet m_SkillSet = new SkillSet();
        private KitBag m_KitBagSys = new KitBag();
        private uint m_RebotLevel = 0;
        private uint m_RebotType = 0;
        private AttributeSet m_AttributeSet = new AttributeSet();

        public RebotData()
        {

        }

        public RebotData(uint id, uint level)
        {
            m_RebotType = id;
            m_RebotLevel = level;
        }


        public RebotData Clone()
        {
            // Attributes and the skill set are cloned, but EquipSkills entries keep the same Skill
            // objects. RebotEquipments and KitbagSys are not copied, so the clone starts with an
            // empty list and a new KitBag.
            RebotData result = null;

            result = new RebotData(m_RebotType, m_RebotLevel);

            foreach (var attri in m_AttributeSet.AttributeDict)
            {
                result.m_AttributeSet.AddAttribute(attri.Value.Clone());
            }

            result.EquipSkills.Clear();
            foreach (var sk in m_EquipSkills)
            {
                result.EquipSkills.Add(sk.Key, sk.Value);
            }

            result.SkSet = m_SkillSet.Clone();

            return result;
        }


        public Dictionary<uint, Skill> EquipSkills
        {
            get { return m_EquipSkills; }
            set { m_EquipSkills = value; }
        }

        public KitBag KitbagSys
        {
            get { return m_KitBagSys; }
            set { m_KitBagSys = value; }
        }

        public uint RebotLevel
        {
            get { return m_RebotLevel; }
            set { m_RebotLevel = value; }
        }

        public List<uint> RebotEquipments
        {
            get { return m_Equipments; }
            set { m_Equipments = value; }
        }

         public uint RebotType
        {
            get { return m_RebotType; }
            set { m_RebotType = value; }
        }

        public SkillSet SkSet
        {
            get { return m_SkillSet; }
            set { m_SkillSet = value; }
        }

        public AttributeSet AttriSet
        {
            get { return m_AttributeSet; }
            set { m_AttributeSet = value; }
        }       
    }

    /// <summary>
    /// 等级段技能随机池结构
    /// </summary>
    public class LevelSkillsInfo
    {
        /// <summary>
        /// Inclusive level band [lowlvl, highlvl]; RandomCount ids are drawn without repetition
        /// from SkillIDList.
        /// </summary>
        public UInt32 lowlvl;
        public UInt32 highlvl;
        public UInt32 RandomCount;
        public List<UInt32> SkillIDList;

        public LevelSkillsInfo(UInt32 low, UInt32 high, List<UInt32> list, UInt32 count)
        {
            lowlvl = low;
            highlvl = high;
            SkillIDList = list;
            RandomCount = count;
        }
    }

    /// <summary>
    /// 等级段装备随机池结构
    /// </summary>
    public class LevelEquipmentsInfo
    {
        /// <summary>
        /// Same band rules as LevelSkillsInfo, applied to equipment ids.
        /// </summary>
        public UInt32 lowlvl;
        public UInt32 highlvl;
        public UInt32 RandomCount;
        public List<UInt32> EquipIDList;

        public LevelEquipmentsInfo(UInt32 low, UInt32 high, List<UInt32> list, UInt32 count)
        {
            lowlvl = low;
            highlvl = high;
            EquipIDList = list;
            RandomCount = count;
        }
    }

    /// <summary>
    /// 机器人数据工厂
    /// </summary>
    public class RebotDataFactory : Singleton<RebotDataFactory>
    {
        /// <summary>
        /// Template type to level to template; one template per pair.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, RebotData>> m_RebotDataDict = new Dictionary<uint,Dictionary<uint,RebotData>>();
        /// <summary>
        /// Pools per template type, searched in insertion order.
        /// </summary>
        private Dictionary<uint, List<LevelSkillsInfo>> m_RebotSkillDic = new Dictionary<uint, List<LevelSkillsInfo>>();
        private Dictionary<uint, List<LevelEquipmentsInfo>> m_RebotEquipmentDic = new Dictionary<uint, List<LevelEquipmentsInfo>>();

        public RebotDataFactory()
        {

        }

        /// <summary>
        /// 添加机器人数据模板
        /// </summary>
        public void AddRebotData(RebotData RebotTemplet)
        {
            // The first template for a type/level pair wins; a later one with the same pair is
            // dropped.
            if (!m_RebotDataDict.Keys.Contains(RebotTemplet.RebotType))
            {
                m_RebotDataDict.Add(RebotTemplet.RebotType, new Dictionary<uint, RebotData>());
                m_RebotDataDict[RebotTemplet.RebotType].Add(RebotTemplet.RebotLevel, RebotTemplet);
            }
            else if(!m_RebotDataDict[RebotTemplet.RebotType].ContainsKey(RebotTemplet.RebotLevel))
            {
                m_RebotDataDict[RebotTemplet.RebotType].Add(RebotTemplet.RebotLevel, RebotTemplet);
            }
        }

        /// <summary>
        /// 添加机器人技能随机池
        /// </summary>
        public void AddRebotSkillData(uint type, LevelSkillsInfo info)
        {
            if (!m_RebotSkillDic.ContainsKey(type))
            {
                m_RebotSkillDic.Add(type,new List<LevelSkillsInfo>());
                m_RebotSkillDic[type].Add(info);
            }
            else if (!m_RebotSkillDic[type].Contains(info))
            {
                m_RebotSkillDic[type].Add(info);
            }
        }

        /// <summary>
        /// 添加机器人装备随机池
        /// </summary>
        public void AddRebotEquipmentData(uint type, LevelEquipmentsInfo info)
        {
            if (!m_RebotEquipmentDic.ContainsKey(type))
            {
                m_RebotEquipmentDic.Add(type, new List<LevelEquipmentsInfo>());
                m_RebotEquipmentDic[type].Add(info);
            }
            else if (!m_RebotEquipmentDic[type].Contains(info))
            {
                m_RebotEquipmentDic[type].Add(info);
            }
        }

        /// <summary>
        /// 获取机器人数据
        /// </summary>
        public RebotData GetRebotTemplet(uint RebotTempletId, uint level)
        {
            if (m_RebotDataDict.Keys.Contains(RebotTempletId) && m_RebotDataDict[RebotTempletId].ContainsKey(level))
            {
                // Clones so the random picks land on a copy and the stored template stays
                // unchanged.
                RebotData rd = m_RebotDataDict[RebotTempletId][level].Clone();

                RandSkills(RebotTempletId, level, rd);
                RandEquipments(RebotTempletId, level, rd);
                return rd;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 随机技能
        /// </summary>
        private void RandSkills(uint RebotTempletId, uint level, RebotData rd)
        { 
            if(m_RebotSkillDic.ContainsKey(RebotTempletId))
            {
                foreach(var info in m_RebotSkillDic[RebotTempletId])
                {
                    // Only the first band in list order that contains the level is used, because
                    // of the break below. E.g. with bands 1–10 and 5–20, level 7 uses only 1–10.
                    if (level >= info.lowlvl && level <= info.highlvl)
                    { 
                        // Working copy, so removing picked ids leaves the pool intact for later
                        // calls.
                        List<uint> SkillIDList = new List<uint>();
                        foreach(var skillid in info.SkillIDList)
                        {
                            SkillIDList.Add(skillid);
                        }
                        int count = (int)info.RandomCount;
                        for(int i = 0; i < count; i++)
                        { 
                            // Random.Range with ints excludes the upper bound, and each pick is
                            // removed. RandomCount must not exceed the pool size: once the list is
                            // empty, indexing throws ArgumentOutOfRangeException. An id listed
                            // twice can be picked twice, and the second EquipSkills.Add then
                            // throws.
                            int index = UnityEngine.Random.Range(0, SkillIDList.Count);
                            uint skillid = SkillIDList[index];
                            Skill sk = SkillFactory.instance.CreateSkill(skillid);
                            rd.EquipSkills.Add(skillid, sk);
                            rd.SkSet.AddSkill(skillid);
                            SkillIDList.Remove(skillid);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 随机装备
        /// </summary>
        private void RandEquipments(uint RebotTempletId, uint level, RebotData rd)
        {
            if (m_RebotEquipmentDic.ContainsKey(RebotTempletId))
            {
                foreach (var info in m_RebotEquipmentDic[RebotTempletId])
                {
                    if (level >= info.lowlvl && level <= info.highlvl)
                    {
                        List<uint> EquipIDList = new List<uint>();
                        foreach (var equipid in info.EquipIDList)
                        {
                            EquipIDList.Add(equipid);
                        }
                        int count = (int)info.RandomCount;
                        for (int i = 0; i < count; i++)
                        {
                            int index = UnityEngine.Random.Range(0, EquipIDList.Count);
                            uint equipid = EquipIDList[index];
                            // Equipment ids are only listed; no KitBag entries are created here.
                            rd.RebotEquipments.Add(equipid);
                            EquipIDList.Remove(equipid);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 创建机器人数据
        /// </summary>
        public PlayerData CreateRebotData(Player pl, uint RebotDataId, uint level)
        {            
            // Throws rather than returning null when no template exists for the exact type and
            // level.
            RebotData RebotData = GetRebotTemplet(RebotDataId, level);
            if (RebotData == null)
            {
                throw new System.Exception("数据模板：" + RebotDataId + "不存在，创建数据对象失败");
            }

            // The attribute objects come from the freshly cloned RebotData and are shared with it,
            // not copied again.
            pl.Data.AttributeDict.Clear();
            foreach (var attri in RebotData.AttriSet.AttributeDict)
            {
                pl.Data.AttributeDict.Add(attri.Key, attri.Value);
            }

            Dictionary<uint, int> oEquipments = new Dictionary<uint, int>();
            foreach (var id in RebotData.RebotEquipments)
            {
                // Each drawn id maps to 1; a repeated id would throw on Add.
                oEquipments.Add(id, 1);
            }
            pl.SetStyleComponentWithLevel(oEquipments); 
            uint roleLevel = pl.Data.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();
            uint huamoLevel = pl.Data.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();
            // Uses the smaller of the two resonance levels; e.g. 5 and 3 give 3.
            uint resonLevel = (roleLevel > huamoLevel) ? huamoLevel : roleLevel;
            pl.SetResonStyle(resonLevel);

            // A new SkillSystem replaces any earlier one before the skills are added.
            pl.Data.SkillSys = new SkillSystem(pl.Data);
            foreach (var skill in RebotData.EquipSkills)
            {
                pl.Data.SkillSys.EquipSkillList.Add(skill.Key, skill.Value);
            }
            // SkillSet and KitBag are cloned again so the player does not share them with the
            // RebotData.
            pl.Data.SkillSys.SkillSet = RebotData.SkSet.Clone();
            pl.Data.KitBagSys = RebotData.KitbagSys.Clone();
            return pl.Data;
        }

        /// <summary>
        /// 创建机器人数据
        /// </summary>
        public PlayerData CreateRebotData(Player pl, RebotData rd)
        {
            // Same copy as the id-based overload, without lookup, random picks, style or resonance
            // setup; rd is used as given and must not be null.
            RebotData RebotData = rd;

            pl.Data.AttributeDict.Clear();
            foreach (var attri in RebotData.AttriSet.AttributeDict)
            {
                pl.Data.AttributeDict.Add(attri.Key, attri.Value);
            }

            pl.Data.SkillSys = new SkillSystem(pl.Data);
            foreach (var skill in RebotData.EquipSkills)
            {
                pl.Data.SkillSys.EquipSkillList.Add(skill.Key, skill.Value);
            }
            pl.Data.SkillSys.SkillSet = RebotData.SkSet.Clone();
            pl.Data.KitBagSys = RebotData.KitbagSys.Clone();

            return pl.Data;
        }
    }

}
