/*
 * Parses a sound effect XML table into lookups and serves randomized playback choices from them.
 * The CommonSoundEffectTable section maps each effect name, and its 1-based position in that
 * section, to a Position string. The CategorySoundEffectTable section builds category, then school
 * type, then VoiceSet, where each set holds a play rate and a list of Voice files.
 * GetCategorySound uses GetVoiceSet to pick the set matching an entity's schooltype attribute,
 * falling back to "Generic", then rolls against the set's rate and picks one voice at random.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// One playable clip: a file path and a length, which stays 0 when TimeLength is absent.
    /// </summary>
    public class Voice
    {
        public string m_sFile = string.Empty;
        public float m_fLength;

        public Voice()
        {
        }
    }

    /// <summary>
    /// A group of interchangeable clips; m_fRate is the chance, from 0 to 1, that GetCategorySound
    /// plays anything, and it defaults to always.
    /// </summary>
    public class VoiceSet
    {
        public string m_sCName = string.Empty;
        public bool m_bAbleWhenUI;
        public float m_fRate = 1.0f; 
        public List<Voice> m_aVoice = new List<Voice>();

        public VoiceSet()
        {
        }
    }

    public class SoundEffectTable : DataTableBase
    {
        //存取路径
        Dictionary<string,string> m_StrSoundEffectDic = new Dictionary<string, string>();       
        //存取序号
        Dictionary<int, string> m_IntSoundEffectDic = new Dictionary<int, string>();  
        //存取分类音效表
        public Dictionary<string, Dictionary<string, VoiceSet>> m_kCategorySoundEffectTable = new Dictionary<string, Dictionary<string, VoiceSet>>();

        public SoundEffectTable()
        {
        }

        public override void Init(string content)
        {
            // Base parsing runs first, then this method parses the same content again itself.
            base.Init(content);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            XmlElement xmlRoot = doc.DocumentElement;
            if (xmlRoot.Name != "SoundEffectTable")
            {
                throw new Exception("音效表根元素配置错误");
            }

            // 共通性音效表格 
            XmlNodeList xmlChildren = xmlRoot["CommonSoundEffectTable"].ChildNodes;
            // Both sections must exist, because the element indexer returns null for a missing
            // child and reading ChildNodes would then throw. The index counts only SoundEffect
            // elements, so the first one gets number 1 regardless of comments or other elements
            // before it.
            int index = 1;
            for (int i = 0; i < xmlChildren.Count; i++)
            {
                if (null == xmlChildren[i] as XmlElement || xmlChildren[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (xmlChildren[i].Name != "SoundEffect")
                {
                    continue;
                }

                if (xmlChildren[i].Name == "SoundEffect")
                {
                    string strName = (xmlChildren[i] as XmlElement).GetAttribute("Name");
                    string strPosition = (xmlChildren[i] as XmlElement).GetAttribute("Position");
                    // A repeated Name throws ArgumentException; a missing Name or Position is
                    // stored as an empty string.
                    m_StrSoundEffectDic.Add(strName,strPosition);
                    m_IntSoundEffectDic.Add(index, strPosition);
                    index++;
                }
            }
            
            // 分类型音效表格
            xmlChildren = xmlRoot["CategorySoundEffectTable"].ChildNodes;
            for (int i = 0; i < xmlChildren.Count; i++)
            {
                if (null == xmlChildren[i] as XmlElement || xmlChildren[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (xmlChildren[i].Name != "SoundEffect")
                {
                    continue;
                }

                string strCategory = (xmlChildren[i] as XmlElement).GetAttribute("Name");
                // Entries without SchoolType are stored under "Generic", the key GetVoiceSet falls
                // back to.
                string strSchool = "Generic";
                if ((xmlChildren[i] as XmlElement).HasAttribute("SchoolType"))
                {
                    strSchool = (xmlChildren[i] as XmlElement).GetAttribute("SchoolType");
                }

                if (!m_kCategorySoundEffectTable.ContainsKey(strCategory))
                {
                    // 创建类型字典
                    m_kCategorySoundEffectTable[strCategory] = new Dictionary<string, VoiceSet>();
                }

                Dictionary<string, VoiceSet> kSchoolTypeTable = m_kCategorySoundEffectTable[strCategory];

                // 创建音效组
                VoiceSet kVoiceSet = new VoiceSet();
                // Assigning by key means a later entry with the same Name and SchoolType replaces
                // the earlier set rather than merging with it.
                kSchoolTypeTable[strSchool] = kVoiceSet;

                if ((xmlChildren[i] as XmlElement).HasAttribute("Rate"))
                {
                    string strRate = (xmlChildren[i] as XmlElement).GetAttribute("Rate");
                    kVoiceSet.m_fRate = float.Parse(strRate);
                }
                if ((xmlChildren[i] as XmlElement).HasAttribute("CName"))
                {
                    kVoiceSet.m_sCName = (xmlChildren[i] as XmlElement).GetAttribute("CName");
                }
              

                if ((xmlChildren[i] as XmlElement).HasAttribute("Scope"))
                {
                    string strScope = (xmlChildren[i] as XmlElement).GetAttribute("Scope");
                    // Only the exact value "UI" sets the flag; any other Scope leaves it false.
                    if (strScope == "UI")
                    {
                        kVoiceSet.m_bAbleWhenUI = true;
                    }                    
                }

                // 解析音效
                for (int j = 0; j < (xmlChildren[i] as XmlElement).ChildNodes.Count; j++ )
                {
                    // Every child of an entry is treated as a sound element, so a comment or text
                    // node here gives null and the next read throws.
                    XmlElement kSoundElement = (xmlChildren[i] as XmlElement).ChildNodes[j] as XmlElement;
                    Voice kVoice = new Voice();
                    kVoice.m_sFile = kSoundElement.GetAttribute("File");
                    if (kSoundElement.HasAttribute("TimeLength"))
                    {
                        string strTime = kSoundElement.GetAttribute("TimeLength");
                        kVoice.m_fLength = float.Parse(strTime);
                    }

                    kVoiceSet.m_aVoice.Add(kVoice);
                }
            }
        }

        public VoiceSet GetVoiceSet(string sName, Entity kEntity)
        {
            if (m_kCategorySoundEffectTable.ContainsKey(sName))
            {
               
                Dictionary<string, VoiceSet> kSchoolTypeTable = m_kCategorySoundEffectTable[sName];
                // Without a current SelfPlayer, null is returned even for a known category.
                if (GameClient.Instance.SelfPlayer != null)
                {
                    if (kEntity == null)
                        return null;

                    DynamicAttribute attr = kEntity.Data.GetAttribute("schooltype");
                    if(attr == null)
                        return null;

                    string strSchoolType = attr.AttributeValue.AsString();
                    VoiceSet kVoiceSet = null;
                    // Example: an entity whose schooltype has no entry gets the "Generic" set; if
                    // neither exists the result is null.
                    if (kSchoolTypeTable.ContainsKey(strSchoolType))
                    {
                        kVoiceSet = kSchoolTypeTable[strSchoolType];
                    }
                    else if (kSchoolTypeTable.ContainsKey("Generic"))
                    {
                        kVoiceSet = kSchoolTypeTable["Generic"];
                    }
                    return kVoiceSet;
                }                
            }
            return null;
        }

        public Voice GetCategorySound(string sName, Entity kEntity)
        {
            VoiceSet kVoiceSet = GetVoiceSet(sName,kEntity);
            if (kVoiceSet != null)
            {
                // Random.Range with floats includes both ends, so a rate of 1 always passes and a
                // rate of 0.25 passes about a quarter of the time.
                float fRad = UnityEngine.Random.Range(0.0f, 1.0f);
                if (fRad <= kVoiceSet.m_fRate && kVoiceSet.m_aVoice.Count > 0)
                {
                    // The integer overload excludes the upper bound, so the index runs from 0 to
                    // Count - 1.
                    int iRand = UnityEngine.Random.Range(0, kVoiceSet.m_aVoice.Count);
                    Voice kVoice = kVoiceSet.m_aVoice[iRand];
                    return kVoice;
                }
            }
            return null;
        }

        //通过音效名获得音效播放位置（泛型）
        public  string GetSoundPosition(string name)
        {
            // Unknown names give null instead of throwing.
            if (!m_StrSoundEffectDic.ContainsKey(name))
                return null;
           
            string value = m_StrSoundEffectDic[name];
            return value; 
        }
        public string GetSoundPosition(int num)
        {
            // Numbers are 1-based in CommonSoundEffectTable order; a number with no entry throws
            // KeyNotFoundException from this lookup.
            string value = m_IntSoundEffectDic[num];
            if (value == null)
                throw new Exception("音效表无此元素");
            return value;
        }
    }
}
