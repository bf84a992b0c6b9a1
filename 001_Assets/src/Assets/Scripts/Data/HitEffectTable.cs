/*
 * Parses a hit-effect XML document into effect-name lists and gathers those names into one list
 * for asset loading. Init fills two player groups and two monster groups from the first two
 * children of DefaultPlayerHitEffect and DefaultMonsterHitEffect. It also builds one list for each
 * SkillHitEffect element, keyed by that element's id attribute. GetEffectAssets reads all five
 * stores, so it returns data only after Init has run. Init only appends and never clears, so a
 * second call duplicates the default groups and throws on any skill id already stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    class HitEffectTable : DataTableBase
    {
        /// <summary>
        /// First effect group under DefaultPlayerHitEffect, with one HitEffect per child node of
        /// that group, in document order.
        /// </summary>
        public List<HitEffect> PlayerHitEffect1 = new List<HitEffect>();
        /// <summary>
        /// Second effect group under DefaultPlayerHitEffect, filled the same way from the element's
        /// second child node.
        /// </summary>
        public List<HitEffect> PlayerHitEffect2 = new List<HitEffect>();
        /// <summary>
        /// Monster counterparts of the two player lists, filled from the first and second child
        /// nodes of DefaultMonsterHitEffect.
        /// </summary>
        public List<HitEffect> MonsterHitEffect1 = new List<HitEffect>();
        public List<HitEffect> MonsterHitEffect2 = new List<HitEffect>();
        /// <summary>
        /// Effect lists keyed by the id attribute of each SkillHitEffect element; an element
        /// without an EffectGroup still gets an entry, holding an empty list.
        /// </summary>
        public Dictionary<uint, List<HitEffect>> SkillHitEffect = new Dictionary<uint, List<HitEffect>>();

        public HitEffectTable()
        {
            
        }



        public override void Init(string content)
        {

            base.Init(content);

            XmlDocument doc = new XmlDocument();
            // A null resolver stops LoadXml from fetching external DTDs or entities that the
            // content refers to.
            doc.XmlResolver = null;
            doc.LoadXml(content);
            XmlElement root = doc.DocumentElement;
            // Indexing an element by name returns its first child element with that name, or null,
            // so a missing section is skipped.
            if (root["DefaultPlayerHitEffect"] != null)
            {
                XmlNode DefaultPlayerHitEffectNode = root["DefaultPlayerHitEffect"];
                // Groups are read by position: the first child node is used only if it is itself
                // an EffectGroup element, and any other node in that place leaves PlayerHitEffect1
                // empty.
                if (DefaultPlayerHitEffectNode.ChildNodes[0] != null)
                {
                    if (DefaultPlayerHitEffectNode.ChildNodes[0].Name == "EffectGroup")
                    {
                        XmlNode ff = DefaultPlayerHitEffectNode.ChildNodes[0];
                        for (int i = 0; i < ff.ChildNodes.Count; i++)
                        {
                            XmlNode node = ff.ChildNodes[i];
                            HitEffect assetsfile = new HitEffect();
                            // The InnerText of each child node becomes the effect name, so every
                            // child node of the group adds one entry, whatever its tag.
                            assetsfile.effect = node.InnerText;
                            PlayerHitEffect1.Add(assetsfile);
                        }
                    }
                }
                // The XmlNodeList indexer returns null past the end, so an element with a single
                // child leaves the second list empty instead of throwing.
                if (DefaultPlayerHitEffectNode.ChildNodes[1] != null)
                {
                    if (DefaultPlayerHitEffectNode.ChildNodes[1].Name == "EffectGroup")
                    {
                        XmlNode ff = DefaultPlayerHitEffectNode.ChildNodes[1];
                        for (int i = 0; i < ff.ChildNodes.Count; i++)
                        {
                            XmlNode node = ff.ChildNodes[i];
                            HitEffect assetsfile = new HitEffect();
                            assetsfile.effect = node.InnerText;
                            PlayerHitEffect2.Add(assetsfile);
                        }
                    }
                }
             
                
                    
            }
            // Same positional parse as the player section, writing to MonsterHitEffect1 and
            // MonsterHitEffect2.
            if (root["DefaultMonsterHitEffect"] != null)
            {
                XmlNode DefaultMonsterHitEffectNode = root["DefaultMonsterHitEffect"];
                if (DefaultMonsterHitEffectNode.ChildNodes[0] != null)
                {
                    if (DefaultMonsterHitEffectNode.ChildNodes[0].Name == "EffectGroup")
                    {
                        XmlNode ff = DefaultMonsterHitEffectNode.ChildNodes[0];
                        for (int i = 0; i < ff.ChildNodes.Count; i++)
                        {
                            XmlNode node = ff.ChildNodes[i];
                            HitEffect assetsfile = new HitEffect();
                            assetsfile.effect = node.InnerText;
                            MonsterHitEffect1.Add(assetsfile);
                        }
                    }
                }
                if (DefaultMonsterHitEffectNode.ChildNodes[1] != null)
                {
                    if (DefaultMonsterHitEffectNode.ChildNodes[1].Name == "EffectGroup")
                    {
                        XmlNode ff = DefaultMonsterHitEffectNode.ChildNodes[1];
                        for (int i = 0; i < ff.ChildNodes.Count; i++)
                        {
                            XmlNode node = ff.ChildNodes[i];
                            HitEffect assetsfile = new HitEffect();
                            assetsfile.effect = node.InnerText;
                            MonsterHitEffect2.Add(assetsfile);
                        }
                    }
                }     

            }

     
    
            // Every direct child of the root named SkillHitEffect is read, wherever it sits among
            // the default sections.
            for (int j = 0; j < root.ChildNodes.Count; j++)
            {
                if (root.ChildNodes[j] != null)
                {
                    if (root.ChildNodes[j].Name == "SkillHitEffect")
                    {
                        XmlElement xe = (XmlElement)root.ChildNodes[j];
                        // GetAttribute returns an empty string for a missing id, and
                        // Convert.ToUInt32 rejects that with a FormatException, so every skill
                        // entry needs a numeric id.
                        uint id = Convert.ToUInt32(xe.GetAttribute("id"));
                        List<HitEffect> HitEffects = new List<HitEffect>();
                        // Only the first EffectGroup child of the skill element is read.
                        if (xe["EffectGroup"] != null)
                        {
                            XmlNode effect = xe["EffectGroup"];
                            for (int i = 0; i < effect.ChildNodes.Count; i++)
                            {
                                XmlNode node = effect.ChildNodes[i];
                                HitEffect assetsfile = new HitEffect();
                                assetsfile.effect = node.InnerText;
                                HitEffects.Add(assetsfile);
                            }
                        }
                        // Dictionary.Add throws an ArgumentException when two SkillHitEffect
                        // elements share an id.
                        SkillHitEffect.Add(id,HitEffects);
                    }  
                }
            } 
        }

        /// <summary>
        /// Builds a new list of every non-empty effect name. The order is both player groups, then
        /// both monster groups, then each skill list in dictionary enumeration order. A name used
        /// by several groups appears once for each use.
        /// </summary>
        public List<string> GetEffectAssets()
        {
           List<string> assets=new List<string>();
           for (int i = 0; i < PlayerHitEffect1.Count;i++ )
           {
               if (PlayerHitEffect1[i].effect!=string.Empty)
               {
                   assets.Add(PlayerHitEffect1[i].effect);
               }
           
           }
           for (int i = 0; i < PlayerHitEffect2.Count; i++)
           {
               if (PlayerHitEffect2[i].effect != string.Empty)
               {
                   assets.Add(PlayerHitEffect2[i].effect);
               }

           }
           for (int i = 0; i < MonsterHitEffect1.Count; i++)
           {
               if (MonsterHitEffect1[i].effect != string.Empty)
               {
                   assets.Add(MonsterHitEffect1[i].effect);
               }

           }
           for (int i = 0; i < MonsterHitEffect2.Count; i++)
           {
               if (MonsterHitEffect2[i].effect != string.Empty)
               {
                   assets.Add(MonsterHitEffect2[i].effect);
               }

           }

           // The enumerator walks each skill's list, and entries with an empty name are skipped,
           // as in the default groups.
           Dictionary<uint, List<HitEffect>>.Enumerator it = SkillHitEffect.GetEnumerator();

           while (it.MoveNext())
           {
               for (int i = 0; i < it.Current.Value.Count; i++)
               {
                   if (it.Current.Value[i].effect != string.Empty)
                   {
                       assets.Add(it.Current.Value[i].effect);
                   }

               }
           }

           return assets;
        }

    }
}
