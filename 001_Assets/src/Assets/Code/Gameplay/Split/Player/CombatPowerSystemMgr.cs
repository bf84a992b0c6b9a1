/*
 * Tracks the local player's combat power and decides when to recompute and animate it. Item,
 * attribute, skill and shared combat-power events open a 4-second detection window through
 * DetectCombatPower and raise m_bIsComputeCombatPower. Update recomputes only while both are set,
 * compares the result with the snapshot in m_uBeforePlayerCombatPower, and raises the value,
 * change and popup events. OnPlayerDataInitialized must run first because it attaches those
 * handlers, and OnSceneReady sets the baseline half a second after a scene loads.
 */
namespace AssemblyCSharp
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class CombatPowerSystemMgr
    {
        private const int MAX_DELAY_TIME = 4;
        private const int DELAY_TIME = 20;
        private Player m_kPlayer;
        private uint m_uNowPlayerCombatPower;
        private uint m_uBeforePlayerCombatPower;
        /// <summary>
        /// Whole-formula multiplier, read once from CombatPowerTable in Init.
        /// </summary>
        private uint m_uCombatPowerCoefficient;
        private float m_fPlayerAddCoefficient;
        private float m_fGodAddCoefficient;
        /// <summary>
        /// Seconds since the window last opened. Update adds each frame's delta, and SetSwitch and
        /// Update act only while it is at most 4.
        /// </summary>
        private float m_fDelayTime;
        private bool m_bIsDetectCombatPower;
        /// <summary>
        /// One pending recomputation request; Update clears it when served.
        /// </summary>
        private bool m_bIsComputeCombatPower;
        /// <summary>
        /// Keeps its last value until an event sets it again.
        /// </summary>
        private bool m_bIsShowCambatPowerUI;
        private CombatPowerTable m_kCombatPowerTable;
        private GemResonTable m_kGemResonTable;
        private SkillInfoTable m_kSkillTable;
        private CombatPowerType m_eCombatPowerType;
        private bool m_bIsOneKeyQiangHua;
        /// <summary>
        /// Re-armed each time a window opens, so only the first skill change after that is
        /// examined.
        /// </summary>
        private bool m_bIsEquipSkill;
        /// <summary>
        /// Set once the baseline has been computed after a scene is ready.
        /// </summary>
        public bool m_bIsPlayerDataFinish;

        public event Action<uint> m_dPlayerCombatPower;

        /// <summary>
        /// Raised with snapshot, absolute difference, step and direction whenever a recomputation
        /// finds a nonzero change.
        /// </summary>
        public event Action<uint, int, float, bool> m_dCombatPowerAnim;

        /// <summary>
        /// Carries the counting parameters for the popup; UICombatPower listens here.
        /// </summary>
        public event Action<float, bool, int, int> m_dAllCombatPowerAnim;

        /// <summary>
        /// Init runs from here, so the data tables and the UI manager must be ready before a Player
        /// builds this.
        /// </summary>
        public CombatPowerSystemMgr(Player kPlayer)
        {
            this.m_kPlayer = kPlayer;
            this.m_uNowPlayerCombatPower = 0;
            this.m_uBeforePlayerCombatPower = 0;
            this.m_bIsDetectCombatPower = false;
            this.m_bIsComputeCombatPower = false;
            this.m_bIsShowCambatPowerUI = false;
            this.m_eCombatPowerType = CombatPowerType.None;
            this.Init();
        }

        public bool OneKeyQiangHua
        {
            get
            {
                return this.m_bIsOneKeyQiangHua;
            }
            set
            {
                this.m_bIsOneKeyQiangHua = value;
            }
        }

        public uint NowPlayerCombatPower
        {
            get
            {
                return this.m_uNowPlayerCombatPower;
            }
        }

        public uint BeforePlayerCombatPower
        {
            get
            {
                return this.m_uBeforePlayerCombatPower;
            }
        }

        private bool DetectCombatPower
        {
            get
            {
                return this.m_bIsDetectCombatPower;
            }
            // Setting true restarts the timer and re-arms the skill check. Setting false leaves
            // the timer running.
            set
            {
                this.m_bIsDetectCombatPower = value;
                if (this.m_bIsDetectCombatPower)
                {
                    this.m_fDelayTime = 0f;
                    this.m_bIsEquipSkill = true;
                }
            }
        }

        private void Init()
        {
            this.m_kGemResonTable = Singleton<DataTableMgr>.Instance.GetDataTable<GemResonTable>(DataTableName.STONE_RESONANCE_MAP);
            this.m_kCombatPowerTable = Singleton<DataTableMgr>.Instance.GetDataTable<CombatPowerTable>(DataTableName.COMBAT_POWER_TABLE);
            this.m_kSkillTable = Singleton<DataTableMgr>.Instance.GetDataTable<SkillInfoTable>(DataTableName.SKILLINFO_TABLE);
            this.m_uCombatPowerCoefficient = this.m_kCombatPowerTable.GetCombatPowerCoefficient();
            // Showing UICombatPower creates the panel that subscribes to m_dAllCombatPowerAnim.
            UIMgr.instance.ShowUi<UICombatPower>();
        }

        public void Release()
        {
            // Detaches the six handlers that OnPlayerDataInitialized attaches. With Data null,
            // none are removed, the EventCenter ones included.
            if (this.m_kPlayer.Data != null)
            {
                this.m_kPlayer.Data.KitBagSys.OnObtainItem -= new Action<Item>(this.OnObtainItem);
                this.m_kPlayer.Data.KitBagSys.OnUpdateItem -= new Action<Item, Item>(this.OnUpdateItem);
                this.m_kPlayer.Data.OnAttributeChanged -= new Action<DynamicAttribute, Variable>(this.AttributeChanged);
                this.m_kPlayer.Data.SkillSys.OnSkillChanged -= new Action<uint, Skill, Skill>(this.OnSkillStateChanged);
                EventCenter.Instance.m_dPlayerCombatPowerChangedEvent -= new Action<CombatPowerType>(this.OnPlayerCombatPowerChanged);
                EventCenter.Instance.m_dSceneReadyEvent -= new Action<bool>(this.OnSceneReady);
            }
        }

        public void OnPlayerDataInitialized()
        {
            this.m_kPlayer.Data.KitBagSys.OnObtainItem += new Action<Item>(this.OnObtainItem);
            this.m_kPlayer.Data.KitBagSys.OnUpdateItem += new Action<Item, Item>(this.OnUpdateItem);
            this.m_kPlayer.Data.OnAttributeChanged += new Action<DynamicAttribute, Variable>(this.AttributeChanged);
            this.m_kPlayer.Data.SkillSys.OnSkillChanged += new Action<uint, Skill, Skill>(this.OnSkillStateChanged);
            EventCenter.Instance.m_dPlayerCombatPowerChangedEvent += new Action<CombatPowerType>(this.OnPlayerCombatPowerChanged);
            EventCenter.Instance.m_dSceneReadyEvent += new Action<bool>(this.OnSceneReady);
        }

        public void OnPlayerCombatPower(uint uPlayerCombatPowerNow)
        {
            if (this.m_dPlayerCombatPower != null)
            {
                this.m_dPlayerCombatPower(uPlayerCombatPowerNow);
            }
        }

        public void OnCombatPowerAnim(uint uBeforeCombatPower, int nCombatPowerDif, float fEveryFrameChange, bool bIsAddOrCutDown)
        {
            if (this.m_dCombatPowerAnim != null)
            {
                this.m_dCombatPowerAnim(uBeforeCombatPower, nCombatPowerDif, fEveryFrameChange, bIsAddOrCutDown);
            }
        }

        public void OnAllCombatPowerAnim(float fEveryFrameChange, bool bIsAddOrCutDown, int nStart, int nDelayFrameNum)
        {
            if (this.m_dAllCombatPowerAnim != null)
            {
                this.m_dAllCombatPowerAnim(fEveryFrameChange, bIsAddOrCutDown, nStart, nDelayFrameNum);
            }
        }

        private void OnPlayerCombatPowerChanged(CombatPowerType eCombatPowerType)
        {
            // Opens the window and takes the popup switch for this type from the table. Any type
            // other than ShengJi recomputes the snapshot now, and so does a ShengJi that follows a
            // ShengJi; a ShengJi after any other type keeps the earlier snapshot. ShengJi also
            // requests recomputation at once, while the other types wait for a handler to call
            // SetSwitch.
            this.DetectCombatPower = true;
            this.m_bIsShowCambatPowerUI = this.m_kCombatPowerTable.GetCombatPowerSwitch(eCombatPowerType);
            if ((eCombatPowerType != CombatPowerType.ShengJi) || (this.m_eCombatPowerType == CombatPowerType.ShengJi))
            {
                this.m_uBeforePlayerCombatPower = this.ComputePlayerCombatPower();
            }
            if (eCombatPowerType == CombatPowerType.ShengJi)
            {
                this.m_bIsComputeCombatPower = true;
            }
            this.m_eCombatPowerType = eCombatPowerType;
        }

        public void OnSceneReady(bool bFirst)
        {
            // The coroutine is hosted on GameClient because this class is not a MonoBehaviour.
            GameClient.Instance.StartCoroutine(this.DelayComputePlayerCombatPower());
        }

        private IEnumerator DelayComputePlayerCombatPower()
        {
            yield return new WaitForSeconds(0.5f);
            this.m_uNowPlayerCombatPower = this.ComputePlayerCombatPower();
            // Before and now start equal, so the first later change is measured from this
            // baseline.
            this.m_uBeforePlayerCombatPower = this.m_uNowPlayerCombatPower;
            this.m_bIsPlayerDataFinish = true;
            yield break;
        }

        public uint ComputePlayerCombatPower()
        {
            ZWPlayerData data = GameClient.Instance.SelfPlayer.Data as ZWPlayerData;
            // Formula attributes are refreshed first so the reads below see current values.
            data.ComputeFomulaAttributeResult();
            float fErupt = data.GetCompoundAttribute("erupt").AsFloat();
            float fShield = data.GetCompoundAttribute("shield").AsFloat();
            float fMagDef = data.GetFinalCompoundAttribute("magdef").AsFloat();
            float fPeerDef = data.GetFinalCompoundAttribute("peerdef").AsFloat();
            float fPeerAtk = data.GetFinalCompoundAttribute("peeratk").AsFloat();
            float fHit = data.GetCompoundAttribute("hit").AsFloat();
            float fPenetration = data.GetCompoundAttribute("penetration").AsFloat();
            float fTenacity = data.GetCompoundAttribute("tenacity").AsFloat();
            float fJouk = data.GetCompoundAttribute("jouk").AsFloat();
            float fHpMax = data.GetCompoundAttribute("hpmax").AsFloat();
            float fPhyDef = data.GetFinalCompoundAttribute("phydef").AsFloat();
            float fAtk = 0f;
            // FENCER and ASSASSIN use phyatk, ALCHEMIST uses magatk, and any other type adds 0
            // attack.
            if ((this.m_kPlayer.p_ePlayerType == PlayerType.FENCER) || (this.m_kPlayer.p_ePlayerType == PlayerType.ASSASSIN))
            {
                fAtk = data.GetFinalCompoundAttribute("phyatk").AsFloat();
            }
            if (this.m_kPlayer.p_ePlayerType == PlayerType.ALCHEMIST)
            {
                fAtk = data.GetFinalCompoundAttribute("magatk").AsFloat();
            }
            // Each equipped skill adds level × (skillpeeratk_per / 100) × skillcd × attacknumber;
            // lacking any of the last three gives 0. Example: level 5, per 20, cd 8, number 2
            // gives 5 × 0.2 × 8 × 2 = 16.
            float fSkillPower = 0f;
            Dictionary<uint, Skill> equipSkillList = GameClient.Instance.SelfPlayer.Data.SkillSys.EquipSkillList;
            using (Dictionary<uint, Skill>.Enumerator enumerator = equipSkillList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Skill skill = enumerator.Current.Value;
                    int nLevel = skill.GetAttribute("level").AttributeValue.AsInt();
                    float fPeerAtkPer = 0f;
                    if (skill.GetAttribute("skillpeeratk_per") != null)
                    {
                        fPeerAtkPer = skill.GetAttribute("skillpeeratk_per").AttributeValue.AsFloat();
                        if (fPeerAtkPer != 0f)
                        {
                            fPeerAtkPer /= 100f;
                        }
                    }
                    int nAttackNumber = 0;
                    if (skill.GetAttribute("attacknumber") != null)
                    {
                        nAttackNumber = skill.GetAttribute("attacknumber").AttributeValue.AsInt();
                    }
                    int nSkillCd = 0;
                    if (skill.GetAttribute("skillcd") != null)
                    {
                        nSkillCd = skill.GetAttribute("skillcd").AttributeValue.AsInt();
                    }
                    fSkillPower += ((nLevel * fPeerAtkPer) * nSkillCd) * nAttackNumber;
                }
            }
            uint uRoleResonLevel = data.GetAttribute("roleresonancelevel").AttributeValue.AsUInt();
            this.m_fPlayerAddCoefficient = this.m_kGemResonTable.GetAddCoefficientValue(uRoleResonLevel);
            // The god coefficient refreshes only when kit bag page 7 exists; otherwise the last
            // call's value (initially 0) is reused.
            if (GameClient.Instance.SelfPlayer.Data.KitBagSys.GetPage(7) != null)
            {
                uint uHuaMoResonLevel = data.GetAttribute("huamoresonancelevel").AttributeValue.AsUInt();
                this.m_fGodAddCoefficient = this.m_kGemResonTable.GetAddCoefficientValue(uHuaMoResonLevel);
            }
            // peerdef enters twice, at 3/4 with phydef and again at 1/3. Example with coefficient
            // 2, hpmax 600, attack 200 and every other term 0: (100 + 100) × 2 = 400.
            float fCombatPower = ((fHpMax / 6f) + (fAtk / 2f) + (((fPeerDef + fPhyDef) * 3f) / 4f) + fPeerAtk + fMagDef + (fPeerDef / 3f) + ((fErupt + fPenetration + fHit + fJouk) / 1.66f) + ((fTenacity + fShield) / 3.66f) + ((this.m_fPlayerAddCoefficient + this.m_fGodAddCoefficient) * 1417f) + fSkillPower) * this.m_uCombatPowerCoefficient;
            return (uint) Math.Floor((double) fCombatPower);
        }

        private void OnSkillStateChanged(uint skID, Skill preSkill, Skill curSkill)
        {
            // Compares only the first skill change after a window opens. A level or slot change
            // requests recomputation, and the check disarms either way.
            if (this.m_bIsEquipSkill)
            {
                int nPreLevel = preSkill.GetAttribute("level").AttributeValue.AsInt();
                int nCurLevel = curSkill.GetAttribute("level").AttributeValue.AsInt();
                int nPrePos = preSkill.GetAttribute("skillpos").AttributeValue.AsInt();
                int nCurPos = curSkill.GetAttribute("skillpos").AttributeValue.AsInt();
                if ((nPreLevel != nCurLevel) || (nPrePos != nCurPos))
                {
                    this.SetSwitch();
                }
                this.m_bIsEquipSkill = false;
            }
        }

        private void OnUpdateItem(Item item, Item oldItem)
        {
            ItemSort sort = (ItemSort) ((int) item.GetAttribute("itemtype").AttributeValue.AsUInt());
            // Equipment, yuanling, huamo and magicghost updates request recomputation. While the
            // current type is OneKeyQiangHua they are skipped, and that request comes through the
            // OneKeyQiangHua flag in Update.
            if (((((sort == ItemSort.ITEM_EQUIP) || (sort == ItemSort.ITEM_YUANLING)) || (sort == ItemSort.ITEM_HUAMO)) || (sort == ItemSort.ITEM_MAGICGHOST)) && (this.m_eCombatPowerType != CombatPowerType.OneKeyQiangHua))
            {
                this.SetSwitch();
            }
        }

        private void OnObtainItem(Item item)
        {
            if (((ItemSort) ((int) item.GetAttribute("itemtype").AttributeValue.AsUInt())) == ItemSort.ITEM_EQUIP)
            {
                // In world type 0, a new equipment item opens a window with the last computed
                // power as snapshot. It also requests recomputation and forces the popup on
                // regardless of the table.
                if (GameClient.Instance.p_kWorld.p_eWorldType == 0)
                {
                    this.DetectCombatPower = true;
                    this.m_uBeforePlayerCombatPower = this.m_uNowPlayerCombatPower;
                    this.m_bIsComputeCombatPower = true;
                    this.m_bIsShowCambatPowerUI = true;
                }
                this.SetSwitch();
            }
        }

        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName())
            {
                case "level":
                    // Level-ups route through the ShengJi path only in world type 0.
                    if (GameClient.Instance.p_kWorld.p_eWorldType == 0)
                    {
                        this.OnPlayerCombatPowerChanged(CombatPowerType.ShengJi);
                    }
                    break;

                case "menpracticerecord":
                case "godintellect":
                case "godpeerless":
                case "godstrength":
                    this.SetSwitch();
                    break;
            }
        }

        private void SetSwitch()
        {
            // A request outside world type 0 or after the 4-second window is dropped, not
            // deferred.
            if ((GameClient.Instance.p_kWorld.p_eWorldType == 0) && (this.m_fDelayTime <= 4f))
            {
                this.m_bIsComputeCombatPower = true;
            }
        }

        public void Update(float fDeltaTime)
        {
            // The flag is consumed here so it yields a single request.
            if (this.OneKeyQiangHua)
            {
                this.SetSwitch();
                this.OneKeyQiangHua = false;
            }
            this.m_fDelayTime += fDeltaTime;
            // A request still pending when the window closes stays set and is served as soon as
            // the next window opens.
            if (this.DetectCombatPower && (this.m_fDelayTime > 4f))
            {
                this.DetectCombatPower = false;
            }
            if (this.DetectCombatPower && this.m_bIsComputeCombatPower)
            {
                this.m_bIsComputeCombatPower = false;
                this.m_uNowPlayerCombatPower = this.ComputePlayerCombatPower();
                this.OnPlayerCombatPower(this.m_uNowPlayerCombatPower);
                // The wrapped uint difference cast to int is negative for a drop, so the sound
                // plays only for gains of 300 or more. The snapshot is not updated here, so each
                // recomputation in a window measures the total change from the same value.
                int nDif = (int) (this.m_uNowPlayerCombatPower - this.m_uBeforePlayerCombatPower);
                int nAbsDif = Math.Abs(nDif);
                if (nDif >= 300)
                {
                    SoundManager.instance.PlayCategorySoundEffect("UpgradePower", null);
                }
                float fEveryFrameChange = 0f;
                int nStart = 0;
                int nDelayFrameNum = 0;
                bool bIsAddOrCutDown = false;
                if (nAbsDif != 0)
                {
                    // Example n = 3: (20 − 20 % 3) / 3 = 6 frames per unit, 18 frames in all. From
                    // 16 to 20, one unit per frame. Above 20, the count starts at the remainder
                    // and steps by the quotient, taking 20 frames; n = 47 starts at 7 and steps by
                    // 2.
                    if ((nAbsDif > 0) && (nAbsDif <= 15))
                    {
                        nStart = 0;
                        nDelayFrameNum = (20 - (20 % nAbsDif)) / nAbsDif;
                        fEveryFrameChange = 1f;
                    }
                    else if ((nAbsDif > 15) && (nAbsDif <= 20))
                    {
                        nStart = 0;
                        nDelayFrameNum = 1;
                        fEveryFrameChange = 1f;
                    }
                    else if (nAbsDif > 20)
                    {
                        nStart = nAbsDif % 20;
                        nDelayFrameNum = 1;
                        // Integer division is exact here because nStart removed the remainder.
                        fEveryFrameChange = (nAbsDif - nStart) / 20;
                    }
                    if (this.m_uNowPlayerCombatPower > this.m_uBeforePlayerCombatPower)
                    {
                        bIsAddOrCutDown = true;
                    }
                    if (this.m_uNowPlayerCombatPower < this.m_uBeforePlayerCombatPower)
                    {
                        bIsAddOrCutDown = false;
                    }
                    this.OnCombatPowerAnim(this.m_uBeforePlayerCombatPower, nAbsDif, fEveryFrameChange, bIsAddOrCutDown);
                    Singleton<LogicEventSystem>.Instance.FireLogicEvent(LogicEventType.CombatPowerCount, (int) this.m_uNowPlayerCombatPower, 0);
                }
                // The popup needs the switch and a real change, so its frame delay is always at
                // least 1.
                if (this.m_bIsShowCambatPowerUI && (this.m_uNowPlayerCombatPower != this.m_uBeforePlayerCombatPower))
                {
                    this.OnAllCombatPowerAnim(fEveryFrameChange, bIsAddOrCutDown, nStart, nDelayFrameNum);
                }
            }
        }
    }
}
