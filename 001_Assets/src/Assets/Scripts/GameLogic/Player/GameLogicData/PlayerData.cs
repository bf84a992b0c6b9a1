/*
 * Builds a player's combined attribute values on top of PlayerData and makes new instances by id
 * through the IPlayerCreator hook. Some calls rebuild the value from its parts. This happens when
 * PlayerAttributeChange is set, or when this data's Name differs from the self player's.
 * GetCompoundAttribute then starts from the base compound value, adds the "god"- and
 * "men"-prefixed values, and lets the kit bag and skill set add their shares to the same Variable.
 * GetFinalCompoundAttribute builds on that result, adding table-weighted dependency attributes
 * through ZWCalculateExpression. In every other case both methods return GetComputePlayerAttribute
 * instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class ZWPlayerData : PlayerData, IPlayerCreator
    {
        public ZWPlayerData()
        {
            
        }

        /// <summary>
        /// Used by CreatePlayer; sets only Id, and any other state comes from the base class and a
        /// later Init.
        /// </summary>
        public ZWPlayerData(UInt32 playerId)
        {
            Id = playerId;
        }

        public override void Init(object dtContent)
        {
            base.Init(dtContent);
        }

        public override Variable GetCompoundAttribute(string attributeName)
        {
            // Recomputes from parts when the change flag is set or the data belongs to another
            // player (name mismatch); the self player's unchanged data takes the
            // GetComputePlayerAttribute path.
            if (PlayerAttributeChange || Name != GameClient.Instance.SelfPlayer.Data.Name)
            {
                Variable baseAttributeVariable = base.GetCompoundAttribute(attributeName);

                // The "god" value and the kit bag's god-page share apply only once the level
                // attribute reaches YuanShenOpenInfo.SystemOpenLvl; e.g. with an open level of 30,
                // a level 29 player skips this block.
                if (GetAttribute("level").AttributeValue.AsUInt() >= SystemOpenLevelTable.instance.YuanShenOpenInfo.SystemOpenLvl)
                {
                    if (base.GetCompoundAttribute("god" + attributeName) != null)
                    {
                        baseAttributeVariable += base.GetCompoundAttribute("god" + attributeName);
                    }

                    if (KitBagSys != null)
                    {
                     // Any return value is discarded; this call contributes only through what it
                     // does with baseAttributeVariable.
                     KitBagSys.GetGodPageCompoundAttribute(attributeName, baseAttributeVariable);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("背包数据不存在");
                    }
                }
                    // Unlike the "god" block, the "men"-prefixed value is added at any level.
                    if (base.GetCompoundAttribute("men" + attributeName) != null)
                    {
                        baseAttributeVariable += base.GetCompoundAttribute("men" + attributeName);
                    }

                //装备
                if (KitBagSys != null)
                {
                    KitBagSys.GetCompoundAttribute(attributeName, baseAttributeVariable);
                }
                else
                {
                    UnityEngine.Debug.LogError("背包数据不存在");
                }

                //技能
                if (SkillSys != null)
                {
                    SkillSys.SkillSet.GetCompoundAttribute(attributeName, baseAttributeVariable);
                }
                else
                {
                    UnityEngine.Debug.LogError("技能数据不存在");
                }
                return baseAttributeVariable;
            }
            else 
            {
                return GetComputePlayerAttribute(attributeName);
            }
        }

        public override Variable GetFinalCompoundAttribute(string attributeName)
        {
            if (PlayerAttributeChange || Name != GameClient.Instance.SelfPlayer.Data.Name)
            {
                // Starts from the fully combined value, so equipment, skills and prefixed values
                // are all in before the dependency additions.
                Variable finalVariable = GetCompoundAttribute(attributeName);
                Dictionary<string, Variable> dependParamList = new Dictionary<string, Variable>();

                // Each of the six attack/defence names gets one base attribute: phyatk and phydef
                // use strength, magatk and magdef intellect, peeratk and peerdef peerless; any
                // other name passes an empty dictionary.
                switch (attributeName)
                {
                    case "phyatk":
                        dependParamList.Add("strength", GetCompoundAttribute("strength"));
                        break;
                    case "phydef":
                        dependParamList.Add("strength", GetCompoundAttribute("strength"));
                        break;
                    case "magatk":
                        dependParamList.Add("intellect", GetCompoundAttribute("intellect"));
                        break;
                    case "magdef":
                        dependParamList.Add("intellect", GetCompoundAttribute("intellect"));
                        break;
                    case "peeratk":
                        dependParamList.Add("peerless", GetCompoundAttribute("peerless"));
                        break;
                    case "peerdef":
                        dependParamList.Add("peerless", GetCompoundAttribute("peerless"));
                        break;
                    default:
                        break;
                }

                // Adds weight times dependency value for each entry the compound table lists for
                // this attribute.
                ZWCalculateExpression.CompoundDependAttribute(attributeName, finalVariable, dependParamList);
                return finalVariable;
            }
            else 
            {
                return GetComputePlayerAttribute(attributeName);
            }
        
        }

        /// <summary>
        /// Returns a fresh ZWPlayerData holding only the given id.
        /// </summary>
        public PlayerData CreatePlayer(uint playerId)
        {
            return new ZWPlayerData(playerId);
        }
    }
}
