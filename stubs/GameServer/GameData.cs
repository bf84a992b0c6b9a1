// The game server's plain stand-in: what it reads of the game's data in the client's streaming-assets folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace GameServerStandIn
{
    internal class WorldInfo
    {
        public uint m_uId;
        public string m_sSceneFileFolder;       // as WorldValue: the chapter's folder and the world's
        public string m_sType;                  // TOWN, DUNGEON ...
        public int m_nBeginSceneId;
        public int m_nEndSceneId;
        public float m_fBeginX;                 // PlayerBeginSceneBeginPlace
        public float m_fBeginZ;

        public bool p_bTown
        {
            get { return !string.Equals(m_sType, "DUNGEON", StringComparison.OrdinalIgnoreCase); }
        }
    }

    /// <summary>
    /// The attribute table's ids and types, the worlds of GlobalTable and the entities the scene files place.
    /// </summary>
    internal class GameData
    {
        private const string ATTRIBUTE_TABLE = "DataTable/DynamicProperties/attributes.zwres";
        private const string GLOBAL_TABLE = "GameWorld/GlobalTable.zwres";

        private readonly string m_sPath;
        private readonly Dictionary<string, uint> m_kAttributeIds = new Dictionary<string, uint>();
        private readonly Dictionary<string, string> m_kAttributeTypes = new Dictionary<string, string>();
        private readonly Dictionary<uint, WorldInfo> m_kWorlds = new Dictionary<uint, WorldInfo>();

        public GameData(string sPath)
        {
            m_sPath = sPath;
            XmlDocument kAttributes = Load(ATTRIBUTE_TABLE);
            if (kAttributes != null)
            {
                foreach (XmlNode kNode in kAttributes.DocumentElement.ChildNodes)
                {
                    XmlElement kProperty = kNode as XmlElement;
                    if (kProperty != null && kProperty.Name == "property")
                    {
                        string sName = kProperty.GetAttribute("name");
                        m_kAttributeIds[sName] = uint.Parse(kProperty.GetAttribute("id"), CultureInfo.InvariantCulture);
                        m_kAttributeTypes[sName] = kProperty.GetAttribute("type");
                    }
                }
            }
            XmlDocument kGlobal = Load(GLOBAL_TABLE);
            if (kGlobal != null)
            {
                foreach (XmlNode kNode in kGlobal.DocumentElement.ChildNodes)
                {
                    XmlElement kElement = kNode as XmlElement;
                    if (kElement == null)
                    {
                        continue;
                    }
                    if (kElement.Name == "Chapter")
                    {
                        foreach (XmlNode kWorldNode in kElement.ChildNodes)
                        {
                            if (kWorldNode is XmlElement)
                            {
                                ReadWorld((XmlElement)kWorldNode, kElement.GetAttribute("SceneFileFolder"));
                            }
                        }
                    }
                    else if (kElement.Name == "World")
                    {
                        ReadWorld(kElement, string.Empty);
                    }
                }
            }
        }

        /// <summary>The streaming-assets folder it reads.</summary>
        public string p_sPath
        {
            get { return m_sPath; }
        }

        /// <summary>The attribute table's id and value type of a named attribute; false when the table has none.</summary>
        public bool GetAttribute(string sName, out uint uId, out string sType)
        {
            sType = null;
            return m_kAttributeIds.TryGetValue(sName, out uId) && m_kAttributeTypes.TryGetValue(sName, out sType);
        }

        /// <summary>The streaming-assets folder it reads.</summary>

        public WorldInfo GetWorld(uint uWorldId)
        {
            WorldInfo kWorld;
            m_kWorlds.TryGetValue(uWorldId, out kWorld);
            return kWorld;
        }

        /// <summary>How many entities the scene file's EntitySet places (the client numbers them 0, 1, ...).</summary>
        public int GetSceneEntityCount(WorldInfo kWorld, int nSceneId)
        {
            XmlDocument kScene = Load(string.Format(CultureInfo.InvariantCulture, "{0}/Scene{1:D}.zwres", kWorld.m_sSceneFileFolder, nSceneId));
            XmlElement kEntitySet = kScene == null ? null : kScene.DocumentElement["EntitySet"];
            int nCount = 0;
            if (kEntitySet != null)
            {
                foreach (XmlNode kNode in kEntitySet.ChildNodes)
                {
                    if (kNode is XmlElement)
                    {
                        nCount++;
                    }
                }
            }
            return nCount;
        }

        private void ReadWorld(XmlElement kElement, string sChapterFolder)
        {
            WorldInfo kWorld = new WorldInfo();
            kWorld.m_uId = uint.Parse(kElement.GetAttribute("ID"), CultureInfo.InvariantCulture);
            kWorld.m_sSceneFileFolder = sChapterFolder + kElement.GetAttribute("SceneFileFolder");
            kWorld.m_sType = kElement.GetAttribute("Type");
            string[] aRange = kElement.GetAttribute("SceneIDRange").Split(',');
            if (aRange.Length == 2)
            {
                kWorld.m_nBeginSceneId = int.Parse(aRange[0], CultureInfo.InvariantCulture);
                kWorld.m_nEndSceneId = int.Parse(aRange[1], CultureInfo.InvariantCulture);
            }
            string[] aPlace = kElement.GetAttribute("PlayerBeginSceneBeginPlace").Split(',');
            if (aPlace.Length == 2)
            {
                kWorld.m_fBeginX = float.Parse(aPlace[0], CultureInfo.InvariantCulture);
                kWorld.m_fBeginZ = float.Parse(aPlace[1], CultureInfo.InvariantCulture);
            }
            m_kWorlds[kWorld.m_uId] = kWorld;
        }

        internal XmlDocument Load(string sRelativePath)
        {
            string sFile = Path.Combine(m_sPath, sRelativePath);
            if (!File.Exists(sFile))
            {
                Console.Error.WriteLine("GameServer: no data file " + sFile);
                return null;
            }
            XmlDocument kDocument = new XmlDocument();
            kDocument.XmlResolver = null;
            kDocument.Load(sFile);
            return kDocument;
        }
    }
}
