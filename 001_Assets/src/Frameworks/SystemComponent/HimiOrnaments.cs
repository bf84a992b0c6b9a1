/*
 * Builds a lookup of ornament display settings for each player occupation and level from an XML
 * string. Init walks the root's YuanShenOrnament elements and hands each one to
 * AnalysisYuanShenOrnament. That method turns every Occupation child into one list of
 * OrnamentYuanShenConfig entries, one per Level child, each holding model, light, scale, offset,
 * texture size and its Effect attachments. GetOrnamentYuanShen reads the m_mapYuanShenOrnament
 * dictionary that this parse fills, so it finds nothing until Init has run.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class OrnamentTables : DataTableBase
    {
        /// <summary>
        /// Keyed by occupation, with each list holding Level entries in document order; several
        /// entries may share one level.
        /// </summary>
        public Dictionary<PlayerType, List<OrnamentYuanShenConfig>> m_mapYuanShenOrnament;

        public OrnamentTables()
            : base()
        {
            m_mapYuanShenOrnament = new Dictionary<PlayerType, List<OrnamentYuanShenConfig>>();
        }

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);

            XmlElement root = doc.DocumentElement;
            XmlNodeList nodeList = root.ChildNodes;
            for (int i = 0; i < nodeList.Count; ++i)
            {
                XmlNode node = nodeList[i];
                // Whitespace and comment nodes between elements are skipped here, so the cast to
                // XmlElement below only sees elements.
                if (node.NodeType != XmlNodeType.Element) continue;
                XmlElement element = (XmlElement)nodeList[i];
                if (element.Name == "YuanShenOrnament")
                {
                    AnalysisYuanShenOrnament(element);
                }
            }
        }

        public void AnalysisYuanShenOrnament(XmlElement ele)
        {
            XmlNodeList nodeList = ele.ChildNodes;
            for (int i = 0; i < nodeList.Count; ++i)
            {
                if (nodeList[i].NodeType != XmlNodeType.Element)
                    continue;
                XmlElement eOccupation = (XmlElement)nodeList[i];
                if ("Occupation" != eOccupation.Name)
                    continue;

                PlayerType occupation = PlayerType.FENCER;
                // The value attribute is parsed as an integer and cast straight to PlayerType, so
                // any number is accepted even if it matches no enum member.
                occupation = (PlayerType)int.Parse(eOccupation.Attributes["value"].Value);

                List<OrnamentYuanShenConfig> yuanShenConfigList = new List<OrnamentYuanShenConfig>();

                XmlNodeList ocpList = eOccupation.ChildNodes;
                for (int j = 0; j < ocpList.Count; ++j)
                {
                    XmlElement element = (XmlElement)ocpList[j];
                    if ("Level" != element.Name)
                        continue;

                    OrnamentYuanShenConfig cfg = new OrnamentYuanShenConfig();
                    cfg.Level = uint.Parse(element.Attributes["value"].Value);
                    cfg.ModelName = element.Attributes["modelname"].Value;
                    cfg.LightName = element.Attributes["light"].Value;

                    string strScale = element.Attributes["scale"].Value;
                    // scale holds three comma-separated numbers, so "1,2,3" becomes Vector3(1, 2,
                    // 3); fewer than three parts throws and extra parts are ignored.
                    string[] strList = strScale.Split(',');

                    cfg.Scale = new Vector3(float.Parse(strList[0]), float.Parse(strList[1]), float.Parse(strList[2]));
                    cfg.Occupation = occupation;

                    string strOffset = element.Attributes["offset"].Value;
                    string[] strLists = strOffset.Split(',');
                    cfg.Offset = new Vector3(float.Parse(strLists[0]), float.Parse(strLists[1]), float.Parse(strLists[2]));

                    // texturesize holds width then height, so "256,128" gives TextureWidth 256 and
                    // TextureHeight 128.
                    string textureSize = element.Attributes["texturesize"].Value;
                    string[] textureSizeArray = textureSize.Split(',');
                    cfg.TextureWidth = int.Parse(textureSizeArray[0]);
                    cfg.TextureHeight = int.Parse(textureSizeArray[1]);

                    XmlNodeList nl = element.ChildNodes;
                    for (int k = 0; k < nl.Count; ++k)
                    {
                        XmlElement echild = (XmlElement)nl[k];
                        if ("Effect" != echild.Name)
                            continue;

                        OrnamentEffect effect = new OrnamentEffect();
                        effect.EffectName = echild.Attributes["name"].Value;
                        effect.HookPointName = echild.Attributes["hookpoint"].Value;
                        // Effects are appended in document order; a Level without Effect children
                        // keeps the empty list from the config's field initializer.
                        cfg.EffectsList.Add(effect);
                    }
                    yuanShenConfigList.Add(cfg);
                }
                // Dictionary.Add throws ArgumentException if the same occupation value appears in
                // a second Occupation element, including one inside another YuanShenOrnament
                // block.
                m_mapYuanShenOrnament.Add(occupation, yuanShenConfigList);
            }
        }

        /// <summary>
        /// Scans the occupation's list in order and returns the first config whose Level equals
        /// uLevel. It returns null when the occupation is absent or no level matches, so callers
        /// must check for null.
        /// </summary>
        public OrnamentYuanShenConfig GetOrnamentYuanShen(PlayerType occupation, uint uLevel)
        {
            if (m_mapYuanShenOrnament.ContainsKey(occupation))
            {
                for (int i = 0; i < m_mapYuanShenOrnament[occupation].Count; ++i)
                {
                    if (m_mapYuanShenOrnament[occupation][i].Level == uLevel)
                    {
                        return m_mapYuanShenOrnament[occupation][i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// One effect to attach: EffectName names the effect and HookPointName the point on the
        /// model where it is attached.
        /// </summary>
        public class OrnamentEffect
        {
            public string EffectName;
            public string HookPointName;
        }

        
        /// <summary>
        /// Settings for one occupation at one level; Occupation repeats the dictionary key it is
        /// stored under.
        /// </summary>
        public class OrnamentYuanShenConfig
        {
            public uint Level;
            public PlayerType Occupation;
            public string ModelName;

            public string LightName;
            public Vector3 Scale;
            public Vector3 Offset;
            public int TextureWidth;
            public int TextureHeight;
            public List<OrnamentEffect> EffectsList = new List<OrnamentEffect>();
        }
    }
}
