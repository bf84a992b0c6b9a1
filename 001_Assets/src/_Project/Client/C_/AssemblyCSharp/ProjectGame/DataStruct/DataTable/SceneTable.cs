/*
 * Loads scene data for one dungeon when it is first asked for, and caches the template IDs of
 * every entity its scenes place. LoadDungeonSceneInfo gets the dungeon's scene bundle names from
 * the global table. A coroutine then loads each bundle in turn, parses its main asset as XML with
 * a Scene root, and unloads it. When all roots are gathered, ReadSceneTable pulls out the Template
 * IDs, the result is cached by dungeon ID and the caller's callback runs. GetDungeonAllMonsterIDs
 * reads only from that cache, so it returns data only after a load has finished.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class SceneTable : DataTableBase
    {
        public delegate void ReadSceneTableFinish();
        /// <summary>
        /// Holds one dungeon's parsed scene roots and entity IDs. Although this is a struct, its
        /// two lists are references, so the copies passed between methods all fill and read the
        /// same lists.
        /// </summary>
        private struct SceneTableInfo
        {
            public uint DungeonID;
            public List<XmlElement> ElementRoots;
            public List<uint> MonsterEntityIDs;
        }
        /// <summary>
        /// Cache keyed by dungeon ID. An entry is added only after every scene bundle for that
        /// dungeon has been loaded and read.
        /// </summary>
        private Dictionary<uint, SceneTableInfo> m_SceneTable = new Dictionary<uint, SceneTableInfo>();

        public SceneTable()
        {
        }

        /// <summary>
        /// Scene data is not read here. It is loaded per dungeon through LoadDungeonSceneInfo.
        /// </summary>
        public override void Init(string content)
		{
            base.Init(content);
		}

        private XmlElement GetXmlRoot(string content)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            // Any other root name throws. That ends the loading coroutine before the dungeon is
            // cached or the callback runs.
            if (xmlRoot.Name != "Scene")
            {
                throw new System.Exception("根元素配置错误");
            }

            return xmlRoot;
        }

        private IEnumerator LoadDynamicTable(SceneTableInfo stInfo, List<string> bundles, ReadSceneTableFinish callback)
        {
            foreach (var sceneFile in bundles)
            {
                // Waits for the bundle load to finish before reading it, so bundles are handled
                // one at a time in list order.
                yield return GameClient.Instance.StartCoroutine(ResMgr.instance.LoadBundle(sceneFile, null));
                stInfo.ElementRoots.Add(GetXmlRoot(ResMgr.instance.GetBundle(sceneFile).mainAsset.ToString()));
                ResMgr.instance.UnLoadBundle(sceneFile, true);
            }
            ReadSceneTable(stInfo);
            // Stored only after every bundle is read. A later request for the same dungeon then
            // skips loading and calls back at once.
            m_SceneTable[stInfo.DungeonID] = stInfo;
            if (callback != null)
            {
                callback();
            }
        }

        private List<string> GetSceneFiles(uint uDungeonID)
        {
            GlobalTable globalInfo = Singleton<DataTableMgr>.Instance.GetDataTable<GlobalTable>(DataTableName.GLOBAL_TABLE);
            return globalInfo.GetSceneFile(uDungeonID);
        }

        private void ReadSceneTable(SceneTableInfo sti)
        {
            for (int i = 0; i < sti.ElementRoots.Count; i++)
            {
                XmlElement xmlRoot = sti.ElementRoots[i];
                for (int j = 0; j < xmlRoot.ChildNodes.Count; j++)
                {
                    XmlElement element = xmlRoot.ChildNodes[j] as XmlElement;
                    if (element == null || element.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    // Both set kinds are read the same way, and only their Entity children count:
                    // for example, an Entity with Template 2001 adds 2001. A Template that is not
                    // a whole number makes uint.Parse throw.
                    if (element.Name == "EmbryoEntitySet" || element.Name == "EntitySet")
                    {
                        XmlNodeList nodes = element.ChildNodes;
                        for (int k = 0; k < nodes.Count; k++)
                        {
                            XmlElement entityElement = nodes[k] as XmlElement;
                            if ((null == entityElement) || (entityElement.NodeType != XmlNodeType.Element))
                            {
                                continue;
                            }
                            if (entityElement.Name == "Entity")
                            {
                                string template = entityElement.GetAttribute("Template");
                                sti.MonsterEntityIDs.Add(uint.Parse(template));
                            }
                        }
                    }
                }
            }
        }

        public void LoadDungeonSceneInfo(uint uDungeonID, ReadSceneTableFinish callback)
        {
            if (!m_SceneTable.ContainsKey(uDungeonID))
            {
                List<string> dungeonSceneFiles = GetSceneFiles(uDungeonID);
                // With no scene files the method warns and returns without invoking the callback,
                // so a caller waiting on it is never notified.
                if (dungeonSceneFiles.Count <= 0)
                {
                    DebugConsole.LogWarning("读取场景文件出错");
                    return;
                }
                SceneTableInfo sti;
                sti.DungeonID = uDungeonID;
                sti.ElementRoots = new List<XmlElement>();
                sti.MonsterEntityIDs = new List<uint>();
                GameClient.Instance.StartCoroutine(LoadDynamicTable(sti, dungeonSceneFiles, callback));
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        public List<uint> GetDungeonAllMonsterIDs(uint uDungeonID)
        {
            if (m_SceneTable.ContainsKey(uDungeonID))
            {
                return m_SceneTable[uDungeonID].MonsterEntityIDs;
            }
            else
            { 
                DebugConsole.LogWarning("副本场景文件尚未加载");
                // A miss returns a fresh empty list. A hit returns the cached list itself, so
                // changes the caller makes alter the cache.
                return new List<uint>();
            }
        }
    }
}
