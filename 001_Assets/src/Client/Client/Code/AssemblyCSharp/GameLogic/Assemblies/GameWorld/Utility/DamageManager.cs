/*
 * Resolves hits between entities. It decides whether an attacker may damage a target and computes
 * the damage from skill data. It then splits that damage among share partners, applies bounce and
 * life-steal buffs, and drives hit reactions, pause frames, pooled hit effects, sounds, HP loss, a
 * damage message and the on-screen damage event. HandleBeatingHappen is the entry for skill hits:
 * it calls BeAbleDamage and GetDamage, then HandleBeatingHappen2 for each receiver, which runs
 * HandleBeatingHappen3 at once or defers it until the attacker resumes from a pause.
 * HandleBeatingHappen3 spawns effects through GenerateBeatingExplodeEffect, which places them with
 * GetBeatingPlace and hides them with HideBeatingEffectInTime, while DamageEntity is a separate,
 * simpler path for damage from traps. Effect instances sit in a per-resource pool held by the
 * single shared instance, and ClearBeatingExplodeEffect empties it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 伤害管理器
    /// </summary>
    public class DamageManager
    {
        /// <summary>
        /// Speed written to the BEATING sequence channel to freeze animation; used both for the
        /// target pause in HandleBeatingHappen2 and for the timed pauses in HandleBeatingHappen3.
        /// </summary>
        private const float BEATING_PAUSE_ANIMATE_SPEED = 0.0f;
        /// <summary>
        /// Cap on pooled instances per effect resource; once a resource has this many and all are
        /// active, no new instance is made and GenerateBeatingExplodeEffect stops for that hit.
        /// </summary>
        private const int MAX_EFFECT_SIZE = 3;
        /// <summary>
        /// Created eagerly at type initialisation, so Instance never returns null and every caller
        /// shares the same effect pool and damage scale.
        /// </summary>
        private static DamageManager m_kInstance = new DamageManager();

        /// <summary>
        /// Multiplier applied in GetDamage only to damage dealt by the local player; the default 1
        /// leaves damage unchanged.
        /// </summary>
        private float m_fPlayerDamageScale = 1.0f;

        /// <summary>
        /// key:爆点贴图资源，value：爆点控件
        /// </summary>
        private Dictionary<string, List<GameObject>> m_kBeatingExplodeEffectTable = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Instances that were still visible when the pool was cleared; their hide timer destroys
        /// them instead of deactivating them.
        /// </summary>
        private List<GameObject> m_aDestroyLaterExplodeEffect = new List<GameObject>();
        /// <summary>
        /// 单例
        /// </summary>
        public static DamageManager Instance
        {
            get
            {
                return m_kInstance;
            }
        }

        /// <summary>
        /// Write-only; the value is read only in GetDamage.
        /// </summary>
        public float p_fPlayerDamageScale
        {
            set { m_fPlayerDamageScale = value; }
        }

        /// <summary>
        /// 造成伤害,用于机关造成单位伤害时
        /// </summary>
        /// <param name="kBeatener"></param>
        /// <param name="fDamage"></param>
        public void DamageEntity(Beatener kBeatener, float fDamage)
        {
            if (kBeatener == null)
                return;

            // 判断是否是战斗状态
            if (GameClient.Instance.p_kWorld.p_eGameStateType != GameStateType.BATTLE)
                return;

            // Dead targets take nothing and show no number.
            if (!kBeatener.p_bAlive)
                return;

            // No attacker is passed into this path, so id 0 is given; unlike skill hits, no hit
            // reaction, effect, combo count or server message follows.
            kBeatener.HandleDamage(fDamage, 0);

            DamageInfo kInfo = new DamageInfo();
            kInfo.FinalDamage = fDamage;
            Vector3 ePlace = kBeatener.p_kEntityObject.p_kPlace;
            // The number appears half the collider height above the entity's position; e.g. a
            // collider 2 units tall at y 0 gives y 1.
            ePlace.y += kBeatener.p_kEntityTemplate.m_kColliderSize.y / 2;

            // kInfo，被击者，姿态优先级高于血量
            EventCenter.Instance.OnShowDamageInfo(kInfo, ePlace,kBeatener,null);
        }

        /// <summary>
        /// 伤害事务处理(注：角色移动、技能已经执行，此执行结果是否到达被击者)
        /// </summary>
        /// <param name="kAttacker">攻击者</param>
        /// <param name="kBeatener">被击者</param>
        public bool HandleBeatingHappen(
            uint uSkillID,
            Attacker kAttacker,
            Beatener kBeatener,
            BeatingBehaveValue kBeatingBehaveValue,
            Vector3 kBeatingPlace,
            WeaponProcessor kWeaponProcessor)
        {
            // Everything below, including effects and bounce, happens only when this is true;
            // otherwise the hit is ignored and the caller gets false.
            bool bAbleDamage = BeAbleDamage(kAttacker, kBeatener);

            if (bAbleDamage == true)
            {
                // A null result means the skill could not be found (see GetDamage), so the hit
                // counts as not landed.
                DamageInfo kDamageInfo = GetDamage(uSkillID, kAttacker, kBeatener);
                //伤害丢失
                if (kDamageInfo == null)
                    return false;

                // Fraction of the target's damage reflected back at the attacker; 0 means no
                // bounce.
                float fBounceDamage = 0;
                BUFFEffectType eBeatenerBuffEffect = BUFFEffectType.NONE;

                // Only actor targets carry buffs; for any other target bounce stays 0 and the buff
                // effect stays NONE.
                ActorData kBeatenerActor = kBeatener.Data as ActorData;
                if (kBeatenerActor != null)
                {
                    Variable BounceDamageAttribute = kBeatenerActor.p_kBuffSystem.p_kBuffSet.GetCompoundAttribute("bouncedamagerate");
                    if (BounceDamageAttribute != null)
                    {
                        fBounceDamage = BounceDamageAttribute.AsFloat();
                    }
                    Variable BuffRateAttribute = kBeatenerActor.p_kBuffSystem.p_kBuffSet.GetCompoundAttribute("buffrate");
                    if (BuffRateAttribute != null)
                    {
                        float fBuffRate = BuffRateAttribute.AsFloat();
                        // Bounce is kept only with probability buffrate: with buffrate 0.4, a roll
                        // above 0.4, about 60% of hits, zeroes it.
                        float fRateRandom = Random.Range(0f, 1f);
                        if (fRateRandom > fBuffRate)
                        {
                            fBounceDamage = 0;
                        }
                    }

                    // When the target's buffs carry a school type, bounce works only against
                    // attackers of the same school; an attacker without actor data or without a
                    // school attribute keeps the bounce.
                    Variable SchoolTypeAttribute = kBeatenerActor.p_kBuffSystem.p_kBuffSet.GetCompoundAttribute("schooltype");
                    if (SchoolTypeAttribute != null)
                    {
                        ActorData kActorData = kAttacker.Data as ActorData;
                        if (kActorData != null)
                        {
                            Variable kAttackerSchoolType = kActorData.GetCompoundAttribute("schooltype");
                            if (kAttackerSchoolType != null)
                            {
                                if (kAttackerSchoolType.AsString() != SchoolTypeAttribute.AsString())
                                {
                                    fBounceDamage = 0;
                                }
                            }
                        }
                    }

                    // 检查被击者的buff状态
                    eBeatenerBuffEffect = kBeatenerActor.p_kBuffSystem.GetBuffEffectType();
                }

                float fAbsorbHPRate = 0;
                BUFFEffectType eAttackerBuffEffect = BUFFEffectType.NONE;
                ActorData kAttackerActor = kAttacker.Data as ActorData;

                if (kAttackerActor != null)
                {
                    // 吸血判定
                    if (kAttackerActor.p_kBuffSystem.p_kBuffSet.BeAbsorbHP() == true)
                    {
                        ActorData kAbsorbSubjectData = kBeatener.Data as ActorData;
                        if (kAbsorbSubjectData != null)
                        {
                            Variable vSchoolType = kAbsorbSubjectData.GetCompoundAttribute("schooltype");
                            if (vSchoolType != null)
                            {
                                string strSchoolType = vSchoolType.AsString();
                                fAbsorbHPRate = kAttackerActor.p_kBuffSystem.p_kBuffSet.GetAbsorbHPRate(strSchoolType);
                            }
                        }
                    }

                    // 检查攻击者的buff状态
                    eAttackerBuffEffect = kAttackerActor.p_kBuffSystem.GetBuffEffectType();
                }

                // Attacker buffs set the type first and target invincibility is checked after, so
                // INVINCIBLE turns a CRIT or EXPOSEARMOR into MISS.
                if (eAttackerBuffEffect == BUFFEffectType.CRIT)
                {
                    kDamageInfo.DamageType = Damage_Type.CRIT;
                }
                else if (eAttackerBuffEffect == BUFFEffectType.EXPOSEARMOR)
                {
                    kDamageInfo.DamageType = Damage_Type.EXPOSEARMOR;
                }

                // 被击者无敌时改为MISS
                if (eBeatenerBuffEffect == BUFFEffectType.INVINCIBLE)
                {
                    kDamageInfo.DamageType = Damage_Type.MISS;
                }

                // The info records the weapon processor's flags as they were before this hit; the
                // checks below then mark the processor so later hits from it see that a crit or
                // armour break already happened.
                kDamageInfo.m_bCrited = kWeaponProcessor.m_bCrited;
                kDamageInfo.m_bExposeAmor = kWeaponProcessor.m_bExposeAmor;

                //如果没有被暴击过，但是这首伤害是暴击，那就更新技能的子弹他是暴击的
                if (kDamageInfo.DamageType == Damage_Type.CRIT || kDamageInfo.DamageType == Damage_Type.EXPOSEARMORANDCRIT)
                {
                    kWeaponProcessor.m_bCrited = true;
                }

                if (kDamageInfo.DamageType == Damage_Type.EXPOSEARMOR || kDamageInfo.DamageType == Damage_Type.EXPOSEARMORANDCRIT)
                {
                    kWeaponProcessor.m_bExposeAmor = true;
                }

                kBeatener.p_eDamageType = kDamageInfo.DamageType;

                // Fraction of the hit the main target keeps, starting at the whole hit; each live
                // share partner subtracts its own share.
                float fDamage = 1.0f;
                // The share table is copied before looping so the iteration does not depend on the
                // table staying unchanged while partners are being hit.
                Dictionary<uint, float> copyShareDamage = new Dictionary<uint, float>();
                foreach (var pair in kBeatener.m_kDamageShareTable)
                {
                    copyShareDamage[pair.Key] = pair.Value;
                }
                foreach (var pair in copyShareDamage)
                {
                    uint key = pair.Key;
                    // Partners are looked up by id; missing or dead ones are skipped and their
                    // share stays with the main target.
                    Entity kShareDamageEntity = GameClient.Instance.p_kWorld.p_kEntityManager.GetEntity(key);
                    if (kShareDamageEntity == null)
                    {
                        continue;
                    }

                    //如果共享伤害对象已经死了，那就不要伤害分摊给他了
                    if (!kShareDamageEntity.p_bAlive)
                    {
                        continue;
                    }

                    float fShareValue = pair.Value;
                    DamageInfo keyInfo = new DamageInfo();
                    // A partner takes the damage times its share, with the same damage type; e.g.
                    // 100 damage and share 0.3 give 30.
                    keyInfo.FinalDamage = kDamageInfo.FinalDamage * fShareValue;
                    keyInfo.DamageType = kDamageInfo.DamageType;
                    fDamage -= fShareValue;
                    Vector3 ePlace = new Vector3();

                    GameObject go = kShareDamageEntity.p_kEntityObject.gameObject();
                    Collider cc = go.GetComponentInChildren<Collider>();
                    ePlace = kShareDamageEntity.p_kEntityObject.p_kPlace;
                    // Extents are half the bounds size, so y here is a quarter of the collider's
                    // bounds height, replacing the entity's own y.
                    ePlace.y = cc.bounds.extents.y / 2;
                    // Partners go through the full reaction path with the original attacker and
                    // behaviour values, so each can be paused, show effects and lose HP on its
                    // own.
                    HandleBeatingHappen2(keyInfo, kShareDamageEntity as Beatener, kBeatingBehaveValue, kAttacker, ePlace);
                }

                // Example: 100 damage, one live partner at 0.3 and bounce 0.2 leave the target 100
                // × 0.7 × 0.8 = 56.
                kDamageInfo.FinalDamage = kDamageInfo.FinalDamage * fDamage * (1.0f - fBounceDamage);

                HandleBeatingHappen2(kDamageInfo, kBeatener, kBeatingBehaveValue, kAttacker, kBeatingPlace);

                // Bounce is based on what the target kept after sharing and bounce, so the example
                // above returns 56 × 0.2 = 11.2 to the attacker.
                if (fBounceDamage > 0.0f)
                {
                    // The bounce skips OnBeaten and the pause handling: fixed DAMAGE and EFFECT
                    // results go straight to HandleBeatingHappen3 with the roles of attacker and
                    // target swapped.
                    List<BeatenResultType> kBeatenResultType = new List<BeatenResultType>();
                    kBeatenResultType.Add(BeatenResultType.DAMAGE);
                    kBeatenResultType.Add(BeatenResultType.EFFECT);
                    DamageInfo kBounceDamageInfo = new DamageInfo();
                    kBounceDamageInfo.FinalDamage = kDamageInfo.FinalDamage * fBounceDamage;
                    kBounceDamageInfo.DamageType = Damage_Type.NORMAL;
                    // 反弹伤害的爆点位置为攻击者的 Bip01 节点
                    Transform kBaoDian = kAttacker.p_kEntityObject.GetNode("Bip01");
                    Vector3 kPoslocal = kBaoDian.position;

                    HandleBeatingHappen3(kBeatener as Attacker, kAttacker, kBeatingBehaveValue, kPoslocal, kBounceDamageInfo, kBeatenResultType);
                }

                // 吸血
                if (fAbsorbHPRate > 0.0f)
                {
                    // Healing is the rate times the target's final damage; e.g. 56 with rate 0.1
                    // heals 5.6.
                    float fAddHP = kDamageInfo.FinalDamage * fAbsorbHPRate;
                    kAttacker.ChangeHPInDose(fAddHP);
                }

                // True means the hit was resolved, even when it ended as a MISS.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断是否可以造成伤害
        /// </summary>
        /// <param name="kAttacker"></param>
        /// <param name="kBeatener"></param>
        /// <returns></returns>
        private static bool BeAbleDamage(Attacker kAttacker, Beatener kBeatener)
        {
            // Each later check overrides the earlier ones; by default only targets in a different,
            // non-neutral alliance can be hit.
            bool bAbleDamage = kAttacker.p_eAllianceType != kBeatener.p_eAllianceType && kBeatener.p_eAllianceType != AllianceType.NEUTRAL;
            // 困惑的话，目标相同才会执行伤害
            bool bConfused = kAttacker.BeConfused();
            if (bConfused == true)
            {
                // A confused attacker hits only its own alliance, and still never neutral targets.
                bAbleDamage = kAttacker.p_eAllianceType == kBeatener.p_eAllianceType && kBeatener.p_eAllianceType != AllianceType.NEUTRAL;
            }

            // 自定义扩展 玩家敌我判定设置
            if (null != GameClient.Instance.p_kWorld.p_kEntityFinder.m_dSideJudge)
            {
                // A side-judge delegate, when set, replaces both rules above, but the two checks
                // below can still force false.
                bAbleDamage = GameClient.Instance.p_kWorld.p_kEntityFinder.m_dSideJudge(kAttacker, kBeatener);
            }

            // 玩家处于非人类形态时不受伤害
            if (kBeatener == GameClient.Instance.SelfPlayer && GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonState != DemonStateMgr.EDemonState.Human && GameClient.Instance.SelfPlayer.IDemonStateMgr.DemonState != DemonStateMgr.EDemonState.HumanNoGoods)
            {
                // The local player takes no hit damage while in any demon state other than Human
                // or HumanNoGoods.
                bAbleDamage = false;
            }

            // 如果攻击者已经死亡
            if (kAttacker.m_fHP < 0)
            {
                // An attacker with negative HP deals no damage.
                bAbleDamage = false;
            }

            return bAbleDamage;
        }

        /// <summary>
        /// 根据攻击者姿态攻击被击者,部分可以重写此接口
        /// </summary>
        /// <param name="kAttacker"></param>
        /// <param name="kBeatener"></param>
        public void HandleBeatingHappen2(DamageInfo kDamageInfo,
           Beatener kBeatener,
           BeatingBehaveValue kBeatingBehaveValue,
           Attacker kAttacker,
           Vector3 kBeatingPlace)
        {
            // Stays empty for a MISS, so HandleBeatingHappen3 then skips effects and damage but
            // still counts the combo and shows the miss.
            List<BeatenResultType> aBeatenResultType = new List<BeatenResultType>();
            bool bBeatenerPaused = false;

            if (kDamageInfo.DamageType != Damage_Type.MISS)
            {
                // 角色姿态由收到的伤害决定
                aBeatenResultType = kBeatener.OnBeaten(kDamageInfo, kBeatingBehaveValue, kAttacker);

                // Only when the behaviour asks for a target pause: the target freezes now and the
                // rest of the hit waits.
                if (kBeatingBehaveValue.m_eBeatenerSequenceSpeedOperateType == SequenceSpeedOperateType.PAUSE)
                {
                    // 设置被攻击者为暂停状态 
                    kBeatener.p_kPerformerObject.SetSequenceSpeed(SequenceSpeedChannel.BEATING, BEATING_PAUSE_ANIMATE_SPEED);
                    kBeatener.p_bInSequenceSpeedTargetPauseState = true;
                    bBeatenerPaused = true;
                }
            }

            // 被攻击者暂停时，等攻击者恢复后再处理受击
            if (bBeatenerPaused)
            {
                // The callback is added to the attacker's resume event, so effects, HP loss and
                // the number appear only when the attacker resumes; if the target's performer is
                // gone by then, the hit is dropped.
                kAttacker.p_kPerformerObject.m_dResumePauseEntity += new System.Action(() =>
                {
                    if (kBeatener.p_kPerformerObject != null)
                    {
                        kBeatener.p_kPerformerObject.SetSequenceSpeed(SequenceSpeedChannel.BEATING, 1.0f);
                        kBeatener.p_bInSequenceSpeedTargetPauseState = false;

                        HandleBeatingHappen3(kAttacker, kBeatener, kBeatingBehaveValue, kBeatingPlace, kDamageInfo, aBeatenResultType);
                    }
                });
            }
            else
            {
                // Without a pause the hit is finished right away.
                HandleBeatingHappen3(kAttacker, kBeatener, kBeatingBehaveValue, kBeatingPlace, kDamageInfo, aBeatenResultType);
            }
        }

        /// <summary>
        /// 受击处理
        /// </summary>
        /// <returns></returns>
        private Vector3 HandleBeatingHappen3(
            Attacker kAttacker,
            Beatener kBeatener,
            BeatingBehaveValue kBeatingBehaveValue,
            Vector3 kBeatingPlace,
            DamageInfo kDamageInfo,
            List<BeatenResultType> aBeatenResultType)
        {
            // A MISS skips both effects and damage but still reaches the combo check at the end.
            if (kDamageInfo.DamageType != Damage_Type.MISS)
            {
                // 爆点处理
                if (aBeatenResultType.Contains(BeatenResultType.EFFECT))
                {
                    // Returning here also skips the combo check and the damage display below.
                    if (kAttacker == null)
                        return new Vector3();
                    if (kAttacker.p_kPerformerObject == null)
                        return new Vector3();
                    
                    // 攻击者暂停时间
                    if (kBeatingBehaveValue.m_fAttackerPauseTime > 0.0f)
                    {
                        // Timed pauses freeze the attacker or target for the given seconds; a time
                        // of 0 or less leaves it running.
                        kAttacker.p_kPerformerObject.SetSequenceSpeedInTimeLength(SequenceSpeedChannel.BEATING, BEATING_PAUSE_ANIMATE_SPEED,
                            kBeatingBehaveValue.m_fAttackerPauseTime);
                    }

                    // 被攻击者暂停时间
                    if (kBeatingBehaveValue.m_fBeatenerPauseTime > 0.0f)
                    {
                        kBeatener.p_kPerformerObject.SetSequenceSpeedInTimeLength(SequenceSpeedChannel.BEATING, BEATING_PAUSE_ANIMATE_SPEED,
                            kBeatingBehaveValue.m_fBeatenerPauseTime);
                    }
                    
                    // kBeatingPlace is passed by value, so the effect code cannot change the
                    // position this method returns.
                    GenerateBeatingExplodeEffect(kAttacker, kBeatener, kBeatingPlace, kDamageInfo.DamageType, 
                        kBeatingBehaveValue.m_sBeatingExplodeEffectType, kBeatingBehaveValue.m_sCritBeatingExplodeEffectType);

                    // A sound plays only when the behaviour names one.
                    if (kBeatingBehaveValue.m_sWave != string.Empty)
                    {
                        string strWaveName = SoundManager.ReplaceSoundNameOnPC(kBeatingBehaveValue.m_sWave);

                        SoundManager.instance.PlaySoundEffect(strWaveName, false);
                        
                    }
                }
                
                // 伤害处理
                if (aBeatenResultType.Contains(BeatenResultType.DAMAGE))
                {
                    // 新手引导副本中，玩家不扣血
                    if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID || !(kBeatener is Player))
                    {
                        // Inside the novice dungeon players lose no HP, while other receivers
                        // still do; HandleDamage reports death, and the server is told the damage
                        // only when the target survived.
                        bool isDead = kBeatener.HandleDamage(kDamageInfo.FinalDamage, kAttacker.p_uID);
                        if (isDead == false)
                        {
                            vallerel.C2S_DamageValue damageValue = new vallerel.C2S_DamageValue();
                            damageValue.attacker_id = kAttacker.p_uID;
                            damageValue.beanter_id = kBeatener.p_uID;
                            damageValue.damage = kDamageInfo.FinalDamage;
                            // The message carries attacker id, target id and final damage.
                            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_DamageValue>(damageValue);
                        }
                    }
                }
            }

            // miss或者有伤害，都检测连击
            if (aBeatenResultType.Contains(BeatenResultType.DAMAGE)
                || kDamageInfo.DamageType == Damage_Type.MISS)
            {
                // The combo is counted on the local player for every damaging or missed hit,
                // whoever the attacker is.
                GameClient.Instance.SelfPlayer.CheckComboCount(Time.time, kBeatener, kAttacker);
                // kInfo，被击者，位置坐标，姿态优先级高于血量
                EventCenter.Instance.OnShowDamageInfo(kDamageInfo, kBeatingPlace, kBeatener,kAttacker);
            }
            // Always the position that was passed in.
            return kBeatingPlace;
        }

        /// <summary>
        /// 获取伤害
        /// </summary>
        /// <param name="uSkillID">技能ID</param>
        /// <param name="kAttacker">攻击者</param>
        /// <param name="kBeatener">被击者</param>
        private DamageInfo GetDamage(uint uSkillID, Attacker kAttacker, Beatener kBeatener)
        {
            CalculateDamage kCalculateDamage = new CalculateDamage();
            Skill kSkill = null;
            // The skill source depends on the attacker: monsters use their own skill set, a player
            // in demon form uses the shared skill template, and other players use their own skills
            // with the template as fallback; any other attacker kind leaves the skill null.
            if (kAttacker is Monster)
            {
                kSkill = (kAttacker.Data as MonsterData).SkillSet.GetSkill(uSkillID);
            }
            else if (kAttacker is Player)
            {
                if ((kAttacker as Player).Data.Demon == true)
                {
                    kSkill = Singleton<SkillFactory>.Instance.GetSkillTemplet(uSkillID);
                }
                else
                {
                    kSkill = (kAttacker.Data as PlayerData).SkillSys.SkillSet.GetSkill(uSkillID);
                    if (kSkill == null)
                    {
                        kSkill = Singleton<SkillFactory>.Instance.GetSkillTemplet(uSkillID);
                        if (kSkill == null)
                        {
                            // Only this path returns null, which HandleBeatingHappen treats as a
                            // lost hit.
                            return null;
                        }
                    }
                }
            }

            // 获取技能表格中的相关数据
            SkillInfoTable kSkillInfoTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
            // The skill table row gives the skill type passed to the calculation.
            SkillInfo kSkillInfo = kSkillInfoTable.Find(uSkillID);
            Skill defendSkill = null;

            //获取被击者的防御技能
            if (kBeatener is Attacker)
            {
                Attacker att = kBeatener as Attacker;
                // A target that can attack contributes its current skill as a defending skill;
                // other targets pass null.
                defendSkill = Singleton<SkillFactory>.Instance.GetSkillTemplet(att.p_uSkillID);
            }

            // These guards return a freshly constructed DamageInfo, not null, so the caller still
            // resolves the hit with it.
            if (kAttacker == null)
            {
                UnityEngine.Debug.LogError("kAttacker为空");
                return new DamageInfo();
            }

            if (kBeatener == null)
            {
                UnityEngine.Debug.LogError("kBeatener为空");
                return new DamageInfo();
            }

            if (kSkillInfo == null)
            {
                UnityEngine.Debug.LogError(string.Format("kSkill为空{0},{1}",
                    kAttacker.p_kEntityTemplate.m_sName, kBeatener.p_kEntityTemplate.m_sName));
                return new DamageInfo();
            }

            // Both sides' data is passed as actor data; data of any other kind reaches the
            // calculation as null.
            DamageInfo kDamageInfo = kCalculateDamage.GetDamageInfo(
                                                    kAttacker.Data as ActorData,
                                                    kBeatener.Data as ActorData,
                                                    kSkill,
                                                    (SkillType)(int)kSkillInfo.m_skillType,
                                                    defendSkill);

            if (kAttacker == GameClient.Instance.SelfPlayer)
            {
                //如果该技能能够造成0伤害，那么就固定伤害值为1
                if (m_fPlayerDamageScale == float.MaxValue && kDamageInfo.FinalDamage == 0)
                    kDamageInfo.FinalDamage = 1;

                // E.g. a scale of 1.5 turns 40 into 60; only the local player's hits are scaled.
                kDamageInfo.FinalDamage *= m_fPlayerDamageScale;
            }

            //计算公会Boss伤害
            GameClient.Instance.SelfPlayer.IGuildMgr.CalculateHitBossDamageOneTime(kDamageInfo, kAttacker, kBeatener);
            // The returned info has already passed the guild boss calculation above, which runs
            // for every attacker and target.
            return kDamageInfo;
        }

        /// <summary>
        /// 清理爆点控件
        /// </summary>
        public void ClearBeatingExplodeEffect()
        {
            // Active instances are hidden and queued so their pending hide timer destroys them;
            // inactive ones are destroyed now, and entries that compare equal to null are skipped.
            var enumerator = m_kBeatingExplodeEffectTable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                for (int i = 0; i < enumerator.Current.Value.Count; i++)
                {
                    if (enumerator.Current.Value[i] == null)
                        continue;
                    else
                        if (enumerator.Current.Value[i].activeSelf)
                        {
                            enumerator.Current.Value[i].SetActive(false);
                            m_aDestroyLaterExplodeEffect.Add(enumerator.Current.Value[i]);
                        }
                        else
                        {
                            Object.Destroy(enumerator.Current.Value[i]);
                        }
                }
            }

            // After this the next hit builds the pools again from empty.
            m_kBeatingExplodeEffectTable.Clear();
        }

        /// <summary>
        /// 生成爆点控件
        /// </summary>
        /// <param name="kAttacker"></param>
        /// <param name="eBeaten"></param>
        private void GenerateBeatingExplodeEffect(Attacker kAttacker, Beatener kBeatener, Vector3 kBeatingPlace, Damage_Type eDamageType, string sType, string sCritType)
        {
            // 只能在内存生成爆点特效了,生成资源需要度去ResourceGameObject中获取，获得燃烧粒子特效
            Transform kSceneEffectSet = GameClient.Transform.Find("SceneEffectSet");

            // The attacker's runtime type keys the table lookup when no effect name is given.
            System.Type typeAttacker = kAttacker.GetType();

            BeatingExplodeEffectTable kBeatingExplodeEffectTable = Singleton<DataTableMgr>.Instance.GetDataTable<BeatingExplodeEffectTable>(DataTableName.BEATING_EXPLODE_EFFECT_TABLE);
            List<List<BeatingExplodeEffectValue>> aBeatingExplodeEffectValue = null;

            // If the target's template does not list this damage type, its first listed type is
            // used; with no listed types the target shows no hit effect at all.
            if (!kBeatener.p_kEntityTemplate.m_aDamageExplodeType.Contains(eDamageType))
            {
                if (kBeatener.p_kEntityTemplate.m_aDamageExplodeType.Count > 0)
                {
                    eDamageType = kBeatener.p_kEntityTemplate.m_aDamageExplodeType[0];
                }
                else
                {
                    return;
                }
            }

            // Crit-like types use the crit effect name when one is set; otherwise the normal name
            // is used, and failing that a lookup by attacker type and damage type.
            if ((eDamageType == Damage_Type.CRIT || eDamageType == Damage_Type.EXPOSEARMOR || eDamageType == Damage_Type.EXPOSEARMORANDCRIT)
                && sCritType != string.Empty)
            {
                aBeatingExplodeEffectValue = kBeatingExplodeEffectTable.GetBeatingExplodeEffectValue(sCritType);
            }
            else
            {
                if (sType != string.Empty)
                {
                    aBeatingExplodeEffectValue = kBeatingExplodeEffectTable.GetBeatingExplodeEffectValue(sType);
                }
                else
                {
                    aBeatingExplodeEffectValue = kBeatingExplodeEffectTable.GetBeatingExplodeEffectValue(typeAttacker, eDamageType);
                }
            }
            // No entry found: an error is logged and no effect is shown.
            if (aBeatingExplodeEffectValue == null)
            {
                Debug.LogError(string.Format("{0}爆点异常", sType));
                return;
            }
            // The result is a list of groups, each a list of candidate effects.
            for (int i = 0; i < aBeatingExplodeEffectValue.Count; i++)
            {
                List<BeatingExplodeEffectValue> kEffect = aBeatingExplodeEffectValue[i];
                for (int jj = 0; jj < kEffect.Count; jj++)
                {
                    // Each pass of the inner loop picks a random candidate from the group, so a
                    // group of n candidates spawns n effects and may repeat one.
                    int iRandomRange = kEffect.Count;
                    if (iRandomRange <= 0)
                        continue;

                    int n = Random.Range(0, iRandomRange);
                    BeatingExplodeEffectValue kBeatingExplodeEffectValue = kEffect[n];
                    Transform kResourceGameObject = GameClient.Transform.Find(string.Format("GameObjectTemplateSet/{0}", "GenericTemplateSet"));

                    // Slashes become backslashes so Transform.Find matches one child with that
                    // name rather than walking a path; the same string is the pool key.
                    string strResourceTemp = kBeatingExplodeEffectValue.m_sResource.Replace("/", "\\");
                    Transform kResourceTemp = kResourceGameObject.Find(strResourceTemp);
                    if (kResourceTemp != null)
                    {
                        if (!m_kBeatingExplodeEffectTable.ContainsKey(strResourceTemp))
                        {
                            m_kBeatingExplodeEffectTable[strResourceTemp] = new List<GameObject>();
                        }

                        List<GameObject> effectList = m_kBeatingExplodeEffectTable[strResourceTemp];
                        GameObject instance = null;
                        // The first inactive pooled instance is reused.
                        for (int j = 0; j < effectList.Count; j++)
                        {
                            if (!effectList[j].activeSelf)
                            {
                                instance = effectList[j];
                                break;
                            }
                        }

                        // Otherwise a new instance is made only while the pool holds fewer than
                        // three.
                        if (instance == null && effectList.Count < MAX_EFFECT_SIZE)
                        {
                            if (kResourceTemp.GetComponent<ExplodeEffectRegister>() == null)
                            {
                                float fLifeTimeLength = 0.0f;

                                // 刚获取到爆点预设的时候，还没实例化，自己从对象上面取设置时间
                                if (fLifeTimeLength == 0.0f)
                                {
                                    fLifeTimeLength = kBeatingExplodeEffectValue.m_fLifeTime;
                                }

                                // The register component is added to the template itself, once, so
                                // every later copy inherits the lifetime of whichever entry
                                // created it first.
                                ExplodeEffectRegister kExplodeEffectRegister = kResourceTemp.gameObject.AddComponent<ExplodeEffectRegister>();
                                kExplodeEffectRegister.m_fLifeTimeLength = fLifeTimeLength;
                            }
                            instance = Object.Instantiate(kResourceTemp.gameObject) as GameObject;
                            instance.transform.parent = GameClient.Transform.Find("SceneEffectSet");

                            effectList.Add(instance);
                        }

                        // When all pooled instances are busy the method returns, skipping the
                        // remaining candidates and groups.
                        if (instance == null)
                        {
                            return;
                        }

                        ExplodeEffectRegister kExplodeEffectRegister2 = instance.GetComponent<ExplodeEffectRegister>();
                        // Each showing starts its own timer that hides the instance after its
                        // lifetime.
                        GameClient.Instance.StartCoroutine(HideBeatingEffectInTime(kExplodeEffectRegister2.m_fLifeTimeLength, instance));

                        Vector3 kBeatingExplodeLocalPosition = new Vector3();
                        // The point from GetBeatingPlace is assigned as the local position under
                        // the instance's parent.
                        kBeatingExplodeLocalPosition = GetBeatingPlace(kAttacker, kBeatener, ref kBeatingPlace, kBeatingExplodeEffectValue);
                        instance.transform.localPosition = kBeatingExplodeLocalPosition;
                        // A random roll around z between the entry's minimum and maximum angle;
                        // e.g. a range of 10 to 30 may give 17.
                        float fAngle = Random.Range(kBeatingExplodeEffectValue.m_fMinAngle, kBeatingExplodeEffectValue.m_fMaxAngle);
                        Vector3 kAngle = Vector3.zero;
                        kAngle.z = fAngle;
                        if (kBeatingExplodeEffectValue.m_eScaleType == ScaleType.SCALE)
                        {
                            if (kBeatener.p_kEntityObject.p_eDirection == Direction.RIGHT)
                            {
                                // For SCALE effects on right-facing targets the effect turns 180
                                // degrees around y, and its z scale is negated below, mirroring
                                // it.
                                kAngle.y = 180;
                            }
                        }
                        instance.transform.localEulerAngles = kAngle;
                        float fRandomScale = Random.Range(kBeatingExplodeEffectValue.m_fMinScale, kBeatingExplodeEffectValue.m_fMaxScale);
                        // The particle scaler is added only once per instance, so a reused
                        // instance keeps its first particle scale while its transform scale is
                        // rolled again each time.
                        if (instance.GetComponent<ParticleScaler>() == null)
                        {
                            ParticleScaler particleScaler = instance.AddComponent<ParticleScaler>();
                            if (particleScaler != null)
                            {
                                particleScaler.particleScale = fRandomScale;
                                particleScaler.alsoScaleGameobject = false;
                            }
                        }


                        Vector3 vScale = Vector3.one * fRandomScale;
                        if (kBeatingExplodeEffectValue.m_eScaleType == ScaleType.SCALE)
                        {
                            if (kBeatener.p_kEntityObject.p_eDirection == Direction.RIGHT)
                            {
                                vScale.z = -vScale.z;
                            }
                        }
                        instance.transform.localScale = vScale;

                        // Activated last, so the instance appears already placed, rotated and
                        // scaled.
                        instance.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError(string.Format("爆点资源{0}异常", strResourceTemp));
                    }
                }
            }
        }

        /// <summary>
        /// Waits out the lifetime, then destroys instances queued by ClearBeatingExplodeEffect or
        /// only deactivates pooled ones so they can be reused; an already destroyed object compares
        /// equal to null and is ignored.
        /// </summary>
        private System.Collections.IEnumerator HideBeatingEffectInTime(float fTimeLength, GameObject kBeatingEffect)
        {
            yield return new WaitForSeconds(fTimeLength);

            if (kBeatingEffect != null)
            {
                if (m_aDestroyLaterExplodeEffect.Contains(kBeatingEffect))
                {
                    m_aDestroyLaterExplodeEffect.Remove(kBeatingEffect);
                    Object.Destroy(kBeatingEffect);
                }
                else
                {
                    kBeatingEffect.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 获取爆点位置
        /// </summary>
        /// <param name="kAttacker"></param>
        /// <param name="kBeatener"></param>
        /// <param name="kBeatingPlace"></param>
        /// <returns></returns>
        private Vector3 GetBeatingPlace(
            Attacker kAttacker,
            Beatener kBeatener,
            ref Vector3 kBeatingPlace,
            BeatingExplodeEffectValue kBeatingExplodeEffectValue)
        {
            Vector3 kPos = Vector3.zero;

            // With a BaoDian_01 node, it or BaoDian_02 (when present) is chosen; without one, the
            // animate-target node's position is used.
            Transform kBaoDian = kBeatener.p_kEntityObject.GetNode("BaoDian_01");

            // 没抠好的图，露出两个点，区分左右，否则（一般的方法，靠近被击者轴对称中心点偏X黄金度）
            if (kBaoDian != null)
            {
                Vector3 kBaoDian01 = kBaoDian.position;
                Vector3 kBaoDian02 = kBaoDian01;
                Transform kBaoDian2 = kBeatener.p_kEntityObject.GetNode("BaoDian_02");
                if (kBaoDian2 != null)
                {
                    kBaoDian02 = kBaoDian2.position;
                }
                // 选择离攻击者较近的爆点
                Vector3 vSourcePos = kAttacker.p_kEntityObject.p_kPlace;

                // The node nearer in x to the attacker wins and ties go to BaoDian_02; e.g. nodes
                // at x 2 and 4 with the attacker at 5 give distances 3 and 1, so BaoDian_02.
                bool bTemp = Mathf.Abs(kBaoDian01.x - vSourcePos.x) < Mathf.Abs(kBaoDian02.x - vSourcePos.x);

                if (bTemp)
                {
                    kPos = kBaoDian01;
                }
                else
                {
                    kPos = kBaoDian02;
                }
            }
            else
            {
                Transform kSlot = kBeatener.p_kEntityObject.GetNode(EntityGameObjectNodeType.ANIMATE_TARGET);
                kPos = kSlot.position;
            }

            // 根据玩家 Z 轴，设置爆点的 y
            kPos.y = kBeatingPlace.y;
            // The height comes from the given hit place; a nonzero x offset shifts the point
            // toward the target's facing side (minus for LEFT, plus otherwise) and sets y to 0,
            // e.g. offset 0.5 facing left moves x 4 to 3.5.
            if (kBeatingExplodeEffectValue.m_fXOffset != 0.0f)
            {
                if (kBeatener.p_kEntityObject.p_eDirection == Direction.LEFT)
                {
                    kPos.x -= kBeatingExplodeEffectValue.m_fXOffset;
                }
                else
                {
                    kPos.x += kBeatingExplodeEffectValue.m_fXOffset;
                }
                kPos.y = 0;
            }
            return kPos;
        }
    }
}
