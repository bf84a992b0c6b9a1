/*
 * Keeps at most one ornament per OrnamentType for one player and passes Update, Release and mount
 * refreshes on to each of them. From construction until Release it listens to the logic event
 * system and adds the YuanShen ornament when the world is about to be entered. It follows the
 * player's attribute changes only after OnPlayerDataInitialized. YuanShen ornaments report back
 * through OnYuanShenLoadFinished, which raises m_EventOnYuanShenLoadFinished. It also registers
 * two precached effects and clones their templates on request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class OrnamentMgr : ILogicEventListener
    {
        Player m_Player;
        Dictionary<OrnamentType, Ornament> m_mapOrnament;
        static Dictionary<string, int> tz;
        /// <summary>
        /// Raised by OnYuanShenLoadFinished, which YuanShenOrnament calls one frame after its model
        /// is built; handlers run in the order they were added.
        /// </summary>
        public event Action m_EventOnYuanShenLoadFinished;

        public OrnamentMgr (Player player)
        {
            m_Player = player;
            m_mapOrnament = new Dictionary<OrnamentType, Ornament> ();

            // Registration with LogicEventSystem happens here, so Release must run to unregister.
            Init ();
        }

        public virtual void Init ()
        {
            Singleton<LogicEventSystem>.Instance.RegistEventProcess (this);
        }

        public virtual void Update ()
        {
            Dictionary<OrnamentType, Ornament>.Enumerator iter = m_mapOrnament.GetEnumerator ();
            while (iter.MoveNext ())
            {
                iter.Current.Value.Update ();
            }
        }

        /// <summary>
        /// Releases every held ornament, empties the map and removes the attribute handler;
        /// removing a handler that was never added leaves a C# event unchanged.
        /// </summary>
        public virtual void Release ()
        {
            Singleton<LogicEventSystem>.Instance.UnRegistEventProcess (this);

            if (null != m_mapOrnament)
            {
                Dictionary<OrnamentType, Ornament>.Enumerator iter = m_mapOrnament.GetEnumerator ();
                while (iter.MoveNext ())
                {
                    iter.Current.Value.Release ();
                }
                m_mapOrnament.Clear ();
            }

            m_Player.Data.OnAttributeChanged -= OnPlayerAttributeChanged;
        }

        /// <summary>
        /// Replacing an entry releases the old ornament first, so a type never holds two live
        /// ornaments; the manager takes ownership of orn.
        /// </summary>
        public void AddOrnament (OrnamentType type, Ornament orn)
        {
            if (m_mapOrnament.ContainsKey (type))
            {
                m_mapOrnament [type].Release ();
            }
            m_mapOrnament [type] = orn;
        }

        public Ornament GetOrnament (OrnamentType type)
        {
            if (m_mapOrnament.ContainsKey (type))
            {
                return m_mapOrnament [type];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unknown types are ignored; a stored null is only removed, any other ornament is released
        /// before removal.
        /// </summary>
        public void RemoveOrnament (OrnamentType type)
        {
            if (!m_mapOrnament.ContainsKey (type))
            {
                return;
            }
            if (null == m_mapOrnament [type])
            {
                m_mapOrnament.Remove (type);
                return;
            }
            else
            {
                m_mapOrnament [type].Release ();
                m_mapOrnament.Remove (type);
            }
        }

        public void AddMagicBottle ()
        {
            MagicBottleOrnament bottle = new MagicBottleOrnament ();
            bottle.Init (m_Player);
            AddOrnament (OrnamentType.MagicBottle, bottle);
        }

        /// <summary>
        /// Init starts an asynchronous model load, so the ornament is in the map before its
        /// GameObject exists.
        /// </summary>
        public void AddYuanShen ()
        {
            YuanShenOrnament YuanShen = new YuanShenOrnament ();
            YuanShen.Init (m_Player);
            AddOrnament (OrnamentType.YuanShen, YuanShen);
        }

        public void RemoveMagicBottle ()
        {
            RemoveOrnament (OrnamentType.MagicBottle);
        }

        /// <summary>
        /// Re-resolves each ornament's mount point; called when the player switches form.
        /// </summary>
        public void RefreshMount ()
        {
            Dictionary<OrnamentType, Ornament>.Enumerator iter = m_mapOrnament.GetEnumerator ();
            while (iter.MoveNext ())
            {
                iter.Current.Value.RefreshMountPoint ();
            }
        }

        public void OnLevelUp ()
        {
        }

        public void OnReadyEnterWorld ()
        {                         
            // Only the local SelfPlayer with godrank above 0 gets a YuanShen when entering the
            // world.
            if (m_Player == GameClient.Instance.SelfPlayer && m_Player.Data.GetAttribute ("godrank").AttributeValue.AsUInt () > 0) AddYuanShen ();
        }

        public void OnToDemon ()
        {
            RefreshMount ();
        }

        public void OnToHunman ()
        {
            RefreshMount ();
        }

        public void OnLogicEvent (LogicEvent logicEvent)
        {

            LogicEventType eventType = logicEvent.Type;

            switch (eventType)
            {
                case LogicEventType.READY_ENTER_WORLD:
                {
                    OnReadyEnterWorld ();
                    break;
                }
            }
        }

        public void OnPlayerAttributeChanged (DynamicAttribute attribute, Variable preVariable)
        {
            switch (attribute.GetAttributeName ())
            {
                // Each godrank change builds a new YuanShen and releases the previous one through
                // AddOrnament; unlike OnReadyEnterWorld there is no SelfPlayer or rank check here.
                case "godrank":
                    AddYuanShen ();
                    break;
                case "level":
                    if (m_Player.Data.GetAttribute ("level").AttributeValue.AsInt () ==
                        m_Player.IMagicGhostMgr.ConstOpenLevel)
                    {
                    }
                    break;
            };
        }

        /// <summary>
        /// Attribute handling starts here rather than in the constructor; Release removes this
        /// handler.
        /// </summary>
        public void OnPlayerDataInitialized ()
        {
            m_Player.Data.OnAttributeChanged += OnPlayerAttributeChanged;
        }

        public void OnYuanShenLoadFinished ()
        {
            if (null != m_EventOnYuanShenLoadFinished)
            {
                m_EventOnYuanShenLoadFinished ();
            }
        }

        public void GetPrecacheResource (Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            // Indexer assignment overwrites any entries already under these keys instead of
            // throwing.
            kPrecacheResourceTable [GameConfig.EFFECT_FENGMOPING] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
            kPrecacheResourceTable [GameConfig.EFFECT_FENGMOPING_EFFECT] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
        }

        public void OnInstanceEntityTemplateBefore (List<string> templateList)
        {
            return;
        }

        public void OnInstanceEntityTemplateAfter ()
        {
            return;
        }

        /// <summary>
        /// Returns a fresh clone of the precached template on each call, and the caller owns it.
        /// Slashes in the config path become backslashes because Transform.Find treats '/' as a
        /// hierarchy separator, so "fx/bottle" is looked up as the single child name "fx\bottle".
        /// </summary>
        public GameObject GetFengMoPingGameObject ()
        {
            Transform t_trans = GameClient.Transform.Find ("GameObjectTemplateSet/GenericTemplateSet");
            string effectTag=GameConfig.EFFECT_FENGMOPING.Replace("/","\\");
            Transform effectTrans = t_trans.FindChild (effectTag);

            return GameObject.Instantiate (effectTrans.gameObject) as GameObject;
        }

        /// <summary>
        /// Same lookup and cloning as GetFengMoPingGameObject, for the second precached effect.
        /// </summary>
        public GameObject GetFengMoPingEffectGameObject ()
        {
            Transform t_trans = GameClient.Transform.Find ("GameObjectTemplateSet/GenericTemplateSet");
            string effectTag=GameConfig.EFFECT_FENGMOPING_EFFECT.Replace("/","\\");
            Transform effectTrans = t_trans.FindChild (effectTag);

            return GameObject.Instantiate (effectTrans.gameObject) as GameObject;
        }
    }
}
