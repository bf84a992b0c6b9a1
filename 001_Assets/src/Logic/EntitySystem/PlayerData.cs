/*
 * Player data that caches final combat stats and recomputes them lazily. Init copies fields, makes
 * the equipped skill list the skill list, marks the stats dirty, and subscribes to bag, attribute,
 * skill and scene-ready events. Each handler calls Switch when its change can affect stats. Update
 * then recomputes the cached Variables once and clears the flag. The cached values are read from
 * the client's own player data, not necessarily from this instance. SyncData reads attributes,
 * bag, skills and daily tasks from one archive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>  玩家数据：(面板数据)
    ///  根据需求分为三大类：1:玩家显示面板数据 
    ///                      2:玩家战斗数据
    ///                      3:玩家剧情相关数据
    /// </summary>
    public class PlayerData : ActorData
    {
        #region Variables

        public uint ComboCount;
        private bool m_bDemon;

        /// <summary>
        /// These subsystems are assigned from outside through SkillSys, KitBagSys and TaskSystem.
        /// SyncData and ComputeFomulaAttributeResult use them without null checks.
        /// </summary>
        private SkillSystem m_skillSys;
        private KitBag m_kitBagSys;

        private TaskSystem m_taskSystem;

        //角色属性是否需要更新
        private bool m_bIsAttributeChanged;


        /// <summary>
        /// Exposed read-only through TaskSet. Nothing in this class adds entries.
        /// </summary>
        private Dictionary<uint, Task> m_taskSet = new Dictionary<uint, Task>();
        private Dictionary<uint, uint> m_StarsList = new Dictionary<uint, uint>();

        /// <summary>
        /// This cache is filled by ComputePlayerAttribute and returned by
        /// GetComputePlayerAttribute. Each value stays null until the first recompute. The last
        /// three keep their previous values while the level is below the opening level.
        /// </summary>
        public Variable m_vHpMax;//生命上限
        public Variable m_vMagDef;//法抗
        public Variable m_vPhyDef;//物抗
        public Variable m_vPeerDef;//物理防御，魔法防御
        public Variable m_vMagAtk;//法攻
        public Variable m_vPhyAtk;//物攻
        public Variable m_vPeerAtk;//主角攻击力（等级差异系数*（物理攻击力+魔法攻击力））
        public Variable m_vErupt;//爆发
        public Variable m_vTenacity;//韧性
        public Variable m_vHit;//命中
        public Variable m_vJouk;//格挡
        public Variable m_vPenetration;//穿透
        public Variable m_vShield;//护盾
        public Variable m_vStrength;//力量
        public Variable m_vIntrllect;//智力
        public Variable m_vPeerless;//无双
        //-----------------元神部分-------------------
        public Variable m_vGodPeerLess; //元神无双
        public Variable m_vGodStrength; //元神力量
        public Variable m_vGodIntellect; //元神智力

        #endregion

        #region 构造函数

        public PlayerData()
        {
        }

        public PlayerData(uint id)
        {
            Id = id;
        }
        #endregion

        #region 状态标志
        
        public bool Demon
        {
            get
            {
                return m_bDemon;
            }
            set
            {
                m_bDemon = value;
            }
        }

        /// <summary>
        /// Setting this to true from outside has the same effect as Switch.
        /// </summary>
        public bool PlayerAttributeChange
        {
            get
            {
                return m_bIsAttributeChanged;
            }
            set
            {
                m_bIsAttributeChanged = value;
            }
        }
        #endregion

        /// <summary>
        /// Maps a lowercase key to its cached Variable and returns null for unknown keys; for
        /// example, "hpmax" gives m_vHpMax. It does no computing, so it reflects the last Update
        /// that found the dirty flag set.
        /// </summary>
        public Variable GetComputePlayerAttribute(string sAttributeName)
        {
            switch (sAttributeName)
            {
                case "erupt":
                    return m_vErupt;
                case "shield":
                    return m_vShield;
                case "magdef":
                    return m_vMagDef;
                case "peerdef":
                    return m_vPeerDef;
                case "peeratk":
                    return m_vPeerAtk;
                case "hit":
                    return m_vHit;
                case "penetration":
                    return m_vPenetration;
                case "tenacity":
                    return m_vTenacity;
                case "jouk":
                    return m_vJouk;
                case "hpmax":
                    return m_vHpMax;
                case "phydef":
                    return  m_vPhyDef;  
                case "phyatk":
                    return m_vPhyAtk;
                case "magatk":
                    return m_vMagAtk;
                case "strength":
                    return m_vStrength;
                case "intellect":
                    return m_vIntrllect;
                case "peerless":
                    return m_vPeerless;
                case "godpeerless":
                    return m_vGodPeerLess;
                case "godstrength":
                    return m_vGodStrength;
                case "godintellect":
                    return m_vGodIntellect;
            }
            return null;
        }

        public override void Update(float fTimeElapse)
        {
            base.Update(fTimeElapse);
            // Any number of Switch calls between two Update calls cost only one recompute here.
            if (m_bIsAttributeChanged)
            {
                ComputePlayerAttribute();
                m_bIsAttributeChanged = false;
            }
        }

        //计算玩家属性最终结果
        public void ComputePlayerAttribute()
        {
            // Stats are read from the client's own player, whichever PlayerData this is. The
            // as-cast gives null when that Data is not a ZWPlayerData.
            ZWPlayerData data = GameClient.Instance.SelfPlayer.Data as ZWPlayerData;
            m_vStrength     = data.GetCompoundAttribute("strength");//力量
            m_vIntrllect    = data.GetCompoundAttribute("intellect");//智力
            m_vPeerless     = data.GetCompoundAttribute("peerless");//无双

            m_vErupt        = data.GetCompoundAttribute("erupt");//爆发
            m_vShield       = data.GetCompoundAttribute("shield");//护盾
            // magdef, peerdef, peeratk, phydef, phyatk and magatk use the Final variant, which a
            // subclass may override. The rest use the plain buff-compounded value.
            m_vMagDef       = data.GetFinalCompoundAttribute("magdef");//玩家法术防御力
            m_vPeerDef      = data.GetFinalCompoundAttribute("peerdef");//玩家防御力
            m_vPeerAtk      = data.GetFinalCompoundAttribute("peeratk");//玩家攻击力
            m_vHit          = data.GetCompoundAttribute("hit");//命中
            m_vPenetration  = data.GetCompoundAttribute("penetration");//穿透
            m_vTenacity     = data.GetCompoundAttribute("tenacity");//韧性
            m_vJouk         = data.GetCompoundAttribute("jouk");//格挡
            m_vHpMax        = data.GetCompoundAttribute("hpmax");//玩家最大生命
            m_vPhyDef       = data.GetFinalCompoundAttribute("phydef");//玩家物理防御力
            m_vPhyAtk       = data.GetFinalCompoundAttribute("phyatk");//玩家物理攻击力
            m_vMagAtk       = data.GetFinalCompoundAttribute("magatk");//玩家魔法攻击力

            // The three stats below are refreshed only once the player's level reaches the opening
            // level in SystemOpenLevelTable. For example, with an opening level of 30, a level 29
            // player keeps the earlier values, which may still be null.
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
            {
                m_vGodPeerLess = data.GetFinalCompoundAttribute("godpeerless");
                m_vGodStrength = data.GetFinalCompoundAttribute("godstrength");
                m_vGodIntellect = data.GetFinalCompoundAttribute("godintellect");
            }
        }


        /// <summary>
        /// 该方法不能轻易调用，只有当属性值发生变化时被调用；例如：
        /// 1：属性基础值变化(包括升级)，2：装备变化，3：技能效果变化
        /// </summary>
        private void Switch()
        {
            // Only sets the flag; the actual recompute waits for the next Update.
            m_bIsAttributeChanged = true;
        }

        private void OnObtainItem(Item item)
        {
            // The item's itemtype is read as an unsigned value and cast to ItemSort. Obtaining an
            // item marks stats dirty only for equipment.
            Variable itemEffectSortVar = item.GetAttribute("itemtype").AttributeValue;
            ItemSort itemEffectSortType = (ItemSort)(int)(itemEffectSortVar.AsUInt());
            if (itemEffectSortType == ItemSort.ITEM_EQUIP)
            {
                Switch();
            }

        }

        private void OnUpdateItem(Item item, Item oldItem)
        {
            Variable itemEffectSortVar = item.GetAttribute("itemtype").AttributeValue;

            ItemSort itemEffectSortType = (ItemSort)(int)(itemEffectSortVar.AsUInt());
            // Updates mark stats dirty for more sorts than obtains do: equipment plus three other
            // item sorts.
            if (itemEffectSortType == ItemSort.ITEM_EQUIP
                || itemEffectSortType == ItemSort.ITEM_YUANLING
                || itemEffectSortType == ItemSort.ITEM_HUAMO
                || itemEffectSortType == ItemSort.ITEM_MAGICGHOST)
            {
                Switch();
            }
        }

        //获得以和玩家属性相关的属性发生变化
        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Only these attribute names trigger a recompute. Other attribute changes are ignored.
            switch (attribute.GetAttributeName())
            {
                case "level":
                case "menpracticerecord":
                case "godintellect":
                case "godpeerless":
                case "godstrength":
                    Switch();
                    break;
            }
        }

        //观察者：技能状态发生变化
        private void OnSkillStateChanged(uint skID, Skill preSkill, Skill curSkill)
        {
            // The skill type comes from the previous skill. For the two listed types, only a level
            // difference between the previous and current skill marks stats dirty.
            uint nState = preSkill.GetAttribute("skilltype").AttributeValue.AsUInt();

            switch ((SkillType)nState)
            {
                case SkillType.ST_MAGIC:
                case SkillType.ST_PEERLESS:
                    int nPreSkillLv = preSkill.GetAttribute("level").AttributeValue.AsInt();
                    int nCurSkillLv = curSkill.GetAttribute("level").AttributeValue.AsInt();
                    if (nPreSkillLv != nCurSkillLv)
                    {
                        Switch();
                    }
                    break;
                default:
                    break;
            }
        }
        //观察者：当玩家进入场景，等待0.5s后标记玩家属性需要重新计算
        private void OnSceneReady(bool bBeginScene)
        {
            // PlayerData is not a MonoBehaviour, so the coroutine is started on GameClient.
            GameClient.Instance.StartCoroutine(DelayComputePlayerAttribute());  //服务器数据影响战力，等待服务器同步
        }
        IEnumerator DelayComputePlayerAttribute()
        {
            yield return new WaitForSeconds(0.5f);//服务器数据影响战力，等待服务器同步
            Switch();
        }

        #region 存档信息同步
        //同步存储的MemoryArchive到PlayerData
        public void SyncData(MemoryArchive memoryArchive)
        {
            // All four readers consume the same archive one after another, so each must read
            // exactly its own part in this order or the next one misreads.
            DeSerialize(memoryArchive);
            m_kitBagSys.Deserialize(memoryArchive);
            m_skillSys.Deserialize(memoryArchive);

            m_taskSystem.TaskSet.DeserializeDailyTask(memoryArchive);
        }

        #endregion
        public override void Init(object dtContent)
        {
            base.Init(dtContent);
            // Both fields now refer to the same list object, so a change through one shows through
            // the other.
            EquitedSkills = SkillList; //主角的装备技能列表=技能列表
            // Starting dirty makes the first Update compute the cached stats.
            m_bIsAttributeChanged = true;

            // Handlers are attached only if the subsystems are assigned before Init. Assigning
            // them later does not subscribe.
            if (KitBagSys != null)
            {
                KitBagSys.OnObtainItem += new Action<Item>(OnObtainItem);
                KitBagSys.OnUpdateItem += new Action<Item, Item>(OnUpdateItem);
            }
            // Subscribes to this object's own attribute changes, but only when the client's player
            // already has data at this point.
            if (GameClient.Instance.SelfPlayer.Data != null)
            {
                OnAttributeChanged += new Action<DynamicAttribute, Variable>(AttributeChanged);
            }


            if (SkillSys != null)
            {
                SkillSys.OnSkillChanged += new Action<uint, Skill, Skill>(OnSkillStateChanged);
            }

            // This subscription has no condition, and each Init call adds one more handler.
            EventCenter.Instance.m_dSceneReadyEvent += new Action<bool>(OnSceneReady);
        }
        
        #region interface

        public Dictionary<uint, Task> TaskSet
        {
            get { return m_taskSet; }
        }

        public Dictionary<uint, uint> StarsList
        {
            get { return m_StarsList; }
        }

        #endregion

        /// <summary>
        /// Declared without override, so a call through a base-typed reference goes to the base
        /// method directly. Here it only forwards.
        /// </summary>
        public void DeSerialize(MemoryArchive memoryArchive)
        {
            base.DeSerialize(memoryArchive);
        }

        /// <summary>
        /// 克隆方法
        /// </summary>
        public PlayerData Clone()
        {
            // Only attributes are carried over from this instance. The skill, bag and task
            // subsystems and the cached stats are not copied.
            PlayerData kPlayerData = null;
            if (Singleton<PlayerDataFactory>.Instance.Creator != null)
                kPlayerData = Singleton<PlayerDataFactory>.Instance.Creator.CreatePlayer(Id);
            else
                kPlayerData =new PlayerData(Id);

            //属性
            Dictionary<string, DynamicAttribute>.Enumerator em = AttributeDict.GetEnumerator();
            while (em.MoveNext())
            {
                kPlayerData.AddAttribute(em.Current.Value.Clone());
            }

            return kPlayerData;
        }

        /// <summary>
        /// Throws when the attribute is missing, where ActorData.GetCompoundAttribute returns null
        /// instead.
        /// </summary>
        public void GetCompoundAttribute(string attributeName, Variable variable)
        {
            DynamicAttribute attribute = GetAttribute(attributeName);
            if (attribute == null)
            {
                throw new Exception("玩家属性：" + attributeName + "为空，获取玩家自身合成属性异常");
            }
            Variable attributeVarible = attribute.AttributeValue;
            variable += attributeVarible;
        }

        /// <summary>
        /// Extends the formula pass to the bag's items and to skills. Both subsystems must be
        /// assigned before this runs.
        /// </summary>
        public override void ComputeFomulaAttributeResult()
        {
            base.ComputeFomulaAttributeResult();
            m_kitBagSys.ItemSet.ComputeFomulaAttributeResult();
            m_skillSys.SkillSet.ComputeFomulaAttributeResult();
        }

        public SkillSystem SkillSys
        {
            get { return m_skillSys; }
            set { m_skillSys = value; }
        }

        public KitBag KitBagSys
        {
            get { return m_kitBagSys; }
            set { m_kitBagSys = value; }
        }

        public TaskSystem TaskSystem
        {
            get { return m_taskSystem; }
            set { m_taskSystem = value; }
        }
    }
}
