/*
 * Keeps one pet per PetType for a player and drives the MagicGhost pet from the player's equipped
 * MagicGhost item. Construction registers with LogicEventSystem and subscribes to IMagicGhostMgr's
 * equip-change event. On READY_ENTWER_WORLD or an equip change, PetShowCondition decides between
 * starting an asynchronous model load and removing the pet. When the load finishes, AddMgiacGhost
 * creates the MagicGhostPet, stores it, loads its cloud effect and gives it a ping-pong bob tween.
 * m_MGLoadModeInfo tracks the pending load so a new request or Release can cancel it, and Update
 * forwards to every stored pet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AssemblyCSharp
{       
    public class PetMgr : ILogicEventListener
    {
        public PetMgr(Player player)
        {
            m_Player = player;
            m_mapPet = new Dictionary<PetType, Pet>();
            m_MGLoadModeInfo = null;

            // Init is virtual and runs from the constructor, after m_Player and the map are set.
            Init();
        }
        
        public virtual void Init()
        {
            Singleton<LogicEventSystem>.Instance.RegistEventProcess(this);
            m_Player.IMagicGhostMgr.m_OnEquipedChangedEvent += OnEquipedMagicGhostChanged;
            // PetShowCondition and the cloud-effect callback read templates from this table, so
            // Init must have run first.
            m_EntityTmpTable = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
        }

        public virtual void Update()
        {
            var enumerator = m_mapPet.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.Current.Value.Update();
            }
        }
        #region AddPet
        public void AddPet(PetType type, Pet pet)
        {
            // Replacing a pet of the same type releases the old one first, so only the newest pet
            // per type stays live.
            if (m_mapPet.ContainsKey(type))
            {
                m_mapPet[type].Release();
            }
            m_mapPet[type] = pet;
        }
        #endregion

        #region Release
        public void RemovePet(PetType type)
        {
            if (!m_mapPet.ContainsKey(type)) { return; }
            // A null entry is only removed, since there is nothing to release.
            if (m_mapPet[type] == null) 
            {
                m_mapPet.Remove(type);
                return; 
            }
            m_mapPet[type].Release();
            m_mapPet.Remove(type);
        }

        /// <summary>
        /// Releases every pet, empties the map and cancels a MagicGhost model load still pending.
        /// </summary>
        public virtual void Release()
        {

            Singleton<LogicEventSystem>.Instance.UnRegistEventProcess(this);

            if (m_mapPet != null)
            {
                var enumerator = m_mapPet.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Value.Release();
                }
                m_mapPet.Clear();
            }
            // Pairs with the subscription made in OnPlayerDataInitialized.
            m_Player.Data.OnAttributeChanged -= OnPlayerAttributeChanged;

            if (m_MGLoadModeInfo != null)
            {
                Singleton<UIModelHelper>.Instance.CancelLoadEntity(m_MGLoadModeInfo);
                m_MGLoadModeInfo = null;
            }
        }
        #endregion

        #region Get
        public Pet GetPet(PetType type)
        {
            if (m_mapPet.ContainsKey(type)) 
            {
                return m_mapPet[type];
            }
            return null;
        }

        #endregion

        #region AddMgiacGhost
        /// <summary>
        /// Called when the model load completes. The pet must be in m_mapPet before ShowMGYun,
        /// which acts only when a MagicGhost entry exists.
        /// </summary>
        public void AddMgiacGhost()
        {
            MagicGhostPet magicGhost = new MagicGhostPet();
            magicGhost.Init(m_Player);
            AddPet(PetType.MagicGhost, magicGhost);

            ShowMGYun();

            // The tween is added only if the object has none. It bobs between the current local
            // position and IdleAnimatHeightOffset above it, over IdleAnimatDuration.
            TweenPosition tweenPos = magicGhost.gameObject.transform.GetComponent<TweenPosition>();
            if (tweenPos == null)
            {
                Vector3 localposMG = magicGhost.gameObject.transform.localPosition;
                tweenPos = magicGhost.gameObject.transform.gameObject.AddComponent<TweenPosition>();
                tweenPos.from = new Vector3(localposMG.x, localposMG.y, localposMG.z);
                tweenPos.to = new Vector3(localposMG.x,localposMG.y + magicGhost.IdleAnimatHeightOffset, localposMG.z);
                tweenPos.style = UITweener.Style.PingPong;
                tweenPos.duration = magicGhost.IdleAnimatDuration;
            }
        }
        #endregion

        #region MGCloudMgr

        /// <summary>
        /// mgItem is not read; the decision uses the currently equipped item through
        /// PetShowCondition.
        /// </summary>
        private void OnEquipedMagicGhostChanged(Item mgItem)
        {
            if (PetShowCondition())
            {
                LoadMGAndCreateMGPet();
            }
            else
            {
                RemovePet(PetType.MagicGhost);
            }
        }

        public void OnLevelUp()
        {
            return;
        }

        public void OnReadyEnterWorld()
        {
            // Unlike the equip-change handler, nothing happens when no MagicGhost is equipped, so
            // an existing pet is left in place.
            if (m_Player.IMagicGhostMgr.CurrentEquipMG != null)
            {
                if (PetShowCondition())
                {
                    LoadMGAndCreateMGPet();
                }
                else
                {
                    RemovePet(PetType.MagicGhost);
                }
            }
        }

        public void LoadMGAndCreateMGPet()
        {
            // Cancels an earlier pending load first, so at most one load is tracked at a time.
            if (m_MGLoadModeInfo != null)
            {
                Singleton<UIModelHelper>.Instance.CancelLoadEntity(m_MGLoadModeInfo);
                m_MGLoadModeInfo = null;
            }

            Item curMGItem = m_Player.IMagicGhostMgr.CurrentEquipMG;
            // The item's "mgmonsterhag" attribute is the entity id loaded as the model;
            // CurrentEquipMG must be non-null here.
            var mgEntityID = curMGItem.GetAttribute("mgmonsterhag").AttributeValue.AsString();
            //资源查找表
            System.Collections.Generic.List<System.String> listLoad = new System.Collections.Generic.List<System.String>();
            listLoad.Add(mgEntityID);
            m_MGLoadModeInfo = Singleton<UIModelHelper>.Instance.LoadEntityModel(listLoad, OnLoadMGEntityFinished);
        }

        /// <summary>
        /// True only when an item is equipped and its entity template's m_ePost is MPost.Boss; no
        /// item or any other post means the pet is removed.
        /// </summary>
        bool PetShowCondition()
        {
            Item curmgItem = m_Player.IMagicGhostMgr.CurrentEquipMG;
            if (curmgItem != null)
            {
                var mgEntityID = curmgItem.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                EntityTemplate tmpMGTemplate = m_EntityTmpTable.GetEntityTemplate(mgEntityID);
                if (tmpMGTemplate.m_ePost == MPost.Boss)
                    return true;
            }
            return false;
        }

        string GetAssetName(string ResName)
        {
            // Takes the text after the last '/' and drops its last 6 characters; e.g.
            // "a/b/name123456" gives "name". With no '/', index is -1 and the whole string loses 6
            // characters.
            int index = ResName.LastIndexOf('/');
            string temp = ResName.Substring(index + 1, ResName.Length - index - 1 - 6);
            return temp;
        }

        void OnLoadMGEntityFinished(System.Collections.Generic.List<string> resList)
        {
            // Cleared first because the load has finished and there is nothing left to cancel.
            m_MGLoadModeInfo = null;
            AddMgiacGhost();
        }


        void ShowMGYun()
        {
            // Uses the equipped item's "mgquality" to pick a cloud effect from the MagicGhost
            // table; an empty effect name logs a warning and shows nothing.
            if (m_mapPet.ContainsKey(PetType.MagicGhost))
            {
                Item mgItem = m_Player.IMagicGhostMgr.CurrentEquipMG;
                int mgQuality = mgItem.GetAttribute("mgquality").AttributeValue.AsInt();
                MagicGhostTables magicGhostTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
                MGQualityData MGQualityData = magicGhostTable.GetMGQualityData(mgQuality);
                if (string.IsNullOrEmpty(MGQualityData.cloudEffect))
                {
                    DebugConsole.LogWarning("读取魔宠品质数据错误："+MGQualityData);
                    return;
                }

                // Runs once the bundle is loaded; the pet is read from m_mapPet at that moment, so
                // it must still be in the map.
                ResMgr.instance.StartLoadBundle(MGQualityData.cloudEffect,()=>
                {
                    GameObject magicGhostGO = m_mapPet[PetType.MagicGhost].gameObject;
                    // Moves the pet's first child and its descendants to layer 9.
                    TransformHelper.ChangeLayersRecursively(magicGhostGO.transform.GetChild(0), 9);

                    // The effect copies the first child's local position and scale. It is then
                    // shifted by the template's cloud offset and height, scaled uniformly by
                    // m_fCloudScale, and set to z -200.
                    GameObject cloudEffect = UnityEngine.Object.Instantiate(EffectManager.instance.InstantiateEffect(MGQualityData.cloudEffect,false)) as GameObject;
                    cloudEffect.transform.parent = magicGhostGO.transform;
                    cloudEffect.transform.localPosition = magicGhostGO.transform.GetChild(0).localPosition;
                    cloudEffect.transform.localScale = magicGhostGO.transform.GetChild(0).localScale;
                    var mgEntityID = mgItem.GetAttribute("mgmonsterhag").AttributeValue.AsString();
                    EntityTemplate tmpMGTemplate = m_EntityTmpTable.GetEntityTemplate(mgEntityID);
                    Vector3 vLocalPos = cloudEffect.transform.localPosition;
                    Vector3 vLocalScl = cloudEffect.transform.localScale;
                    cloudEffect.transform.localPosition = new Vector3(vLocalPos.x + tmpMGTemplate.m_fCloudOffset, vLocalPos.y + tmpMGTemplate.m_fCloudHeight, -200);
                    cloudEffect.transform.localScale = new Vector3(tmpMGTemplate.m_fCloudScale, tmpMGTemplate.m_fCloudScale, tmpMGTemplate.m_fCloudScale);

                    ParticleScaler scaler = cloudEffect.GetComponent<ParticleScaler>();
                    if (scaler == null)
                    {
                        scaler = cloudEffect.AddComponent<ParticleScaler>();
                    }
                    scaler.particleScale = tmpMGTemplate.m_fCloudScale;
                    scaler.alsoScaleGameobject = false;
                    cloudEffect.SetActive(true);

                    // After a zero-second wait, ShowYunLater moves the effect to z 0; the bundle
                    // is unloaded with false right after the coroutine starts.
                    GameClient.Instance.StartCoroutine(ShowYunLater(cloudEffect, 0.0f));
                    ResMgr.instance.UnLoadBundle(MGQualityData.cloudEffect, false);
                });
            }
        }

        IEnumerator ShowYunLater(GameObject go, float fTime)
        {
            yield return new WaitForSeconds(fTime);
            Vector3 vec = go.transform.localPosition;
            go.transform.localPosition = new Vector3(vec.x, vec.y, 0);
        }
        #endregion

        public void OnLogicEvent(LogicEvent logicEvent)
        {
            var eventType = logicEvent.Type;
            switch (eventType)
            {
                case LogicEventType.READY_ENTWER_WORLD:
                    OnReadyEnterWorld();
                    break;
                default:
                    break;
            }
         }

        public void OnPlayerAttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Both cases only break, so attribute changes have no effect here.
            switch (attribute.GetAttributeName())
            {
                case "level":
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        public void OnPlayerDataInitialized()
        {
            // Subscribes only once player data exists; Release removes this handler.
            m_Player.Data.OnAttributeChanged += OnPlayerAttributeChanged;
        }
        
        //得到预加载的东西
        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {

        }
        public void OnInstanceEntityTemplateBefore(List<string> templateList)
        {

        }
        public void OnInstanceEntityTemplateAfter()
        {

        }
        

        private Player m_Player;
        private Dictionary<PetType, Pet> m_mapPet;
        /// <summary>
        /// Non-null only while a MagicGhost model load is pending.
        /// </summary>
        private UIModelHelper.LoadModelInfo m_MGLoadModeInfo;
        private EntityTemplateTable m_EntityTmpTable;
    }
}
