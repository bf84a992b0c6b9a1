/*
 * Describes one world as a run of scene IDs plus display and rule settings, and turns those IDs
 * into scene file paths. GetSceneFile builds one path. GetPrecacheResource walks every scene in
 * the range, loads its bundle as XML and collects the entity templates the scenes place. Each
 * template name seen is appended to the caller's list, which also serves as the set of names
 * already handled, and each template found adds its resources to the caller's precache table.
 * Passing the same list for several worlds makes later calls skip templates already handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    public class WorldValue
    {
        public string m_sSceneFileFolder = string.Empty;                    //场景文件(Scene****.xml)所在文件夹
        public WorldType m_eWorldType;                                      //世界类型(按场景逻辑分类)
        public DungeonLevelType m_eDungeonLevelType;                        //关卡类型(按怪物强度分类)
        /// <summary>
        /// This ID and m_nEndSceneID are inclusive bounds used by both methods below.
        /// </summary>
        public int m_nBeginSceneID;                                         //此世界句含场景ID起始值
        public int m_nEndSceneID;                                           //此世界句含场景ID终值
        public Vector3 m_kPlayerBeginSceneBeginPlace = new Vector3();       //玩家从世界开始场景进入开始出生坐标
        public string m_sName;                                              //世界(副本)名称
        public string m_sDescribe;                                          //世界(副本)描述
        public string m_sPower;                                             //战力提示
        public uint m_uConsumeTire = 0xffffffff;                            //消耗体力值
        public string m_sSceneEffectTemplate = string.Empty;                //场景特效模板
        public DungeonOverTerm m_eDungeonOverTerm;                          //副本过关条件
        public float m_fDungeonOverTermValue;                               //过关条件指标
        public uint m_uRelateDungeonID;                                     //关联副本ID

        /// <summary>
        /// 得到指定场景文件
        /// </summary>
        /// <param name="nSceneID">场景ID号</param>
        /// <returns>场景文件</returns>
        public string GetSceneFile(int nSceneID)
        {
            // Both ends of the range are inclusive. With folder X and bounds 10 to 12, ID 12 maps
            // to X/Scene12.zwres, while ID 13 logs an error and returns an empty string.
            if (nSceneID >= this.m_nBeginSceneID && nSceneID <= this.m_nEndSceneID)
            {
                string sSceneFile = string.Format(string.Format("{0}/Scene{1:D}.zwres", this.m_sSceneFileFolder,
                    nSceneID));
                return sSceneFile;
            }

            Debug.LogError(string.Format("获取{0}文件夹下场景文件{1:D}ID越界", this.m_sSceneFileFolder, nSceneID));
            return string.Empty;
        }

        public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable,
            List<string> aEntityTemplateNameInTheWorld)
        {
            EntityTemplateTable kEntityTemplateTable =
                Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            // Every ID in this loop passes the range check in GetSceneFile, so each iteration gets
            // a real path.
            for (int nSceneID = this.m_nBeginSceneID; nSceneID <= this.m_nEndSceneID; nSceneID++)
            {
                string sScenePath = this.GetSceneFile(nSceneID);
                AssetBundle pAssetBundle = ResMgr.instance.GetBundle(sScenePath);

                // The bundle's main asset is read through ToString and parsed as XML text.
                string zwReplaceString = pAssetBundle.mainAsset.ToString();
                var docTemp = new XmlDocument();
                // With no resolver set, the parser does not fetch external DTDs or entities.
                docTemp.XmlResolver = null;
                docTemp.LoadXml(zwReplaceString);

                var xmlRoot = docTemp.DocumentElement;
                // The indexer yields null when the scene has no EntitySet element, and the block
                // is then skipped; the same holds for EmbryoEntitySet below.
                XmlElement aEntityNode = (XmlElement) xmlRoot["EntitySet"];
                if (aEntityNode != null)
                {
                    foreach (XmlNode node in aEntityNode.ChildNodes)
                    {
                        // Child nodes that are not elements, such as comments or text, are
                        // ignored.
                        XmlElement entityNode = node as XmlElement;
                        if (entityNode != null)
                        {
                            string kEntityTemplateName = entityNode.GetAttribute("Template");
                            // Two template names are placeholders swapped for names returned by
                            // the town classes. A MagicGhostTown entry whose replacement is null
                            // or empty is skipped.
                            if (kEntityTemplateName.Equals("MagicGhostTown"))
                            {
                                kEntityTemplateName = MagicGhostTown.GetTemplateHag();
                                if (string.IsNullOrEmpty(kEntityTemplateName))
                                {
                                    continue;
                                }

                            }
                            else if (kEntityTemplateName.Equals("04000001"))
                            {
                                kEntityTemplateName = ImmortalTreeTown.GetTemplateHag();
                            }
                            // The name is recorded before the lookup, so a missing template is
                            // logged once and later scenes do not retry it.
                            if (!aEntityTemplateNameInTheWorld.Contains(kEntityTemplateName))
                            {
                                aEntityTemplateNameInTheWorld.Add(kEntityTemplateName);

                                EntityTemplate kEntityTemplate =
                                    kEntityTemplateTable.GetEntityTemplate(kEntityTemplateName);
                                if (kEntityTemplate != null)
                                {
                                    kEntityTemplate.GetPrecacheResource(kPrecacheResourceTable);
                                }
                                else
                                {
                                    Debug.LogError(string.Format("{0}模板未定义", kEntityTemplateName));
                                    // Skipping here also skips the generated templates of the
                                    // missing template.
                                    continue;
                                }

                                // Only one level of generated templates is expanded; templates
                                // generated by an inner template are not walked.
                                List<string> sInnerTemplateNameList = kEntityTemplate.GetGenerateEntityTemplate();
                                foreach (string sInnerTemplateName in sInnerTemplateNameList)
                                {
                                    if (aEntityTemplateNameInTheWorld.Contains(sInnerTemplateName))
                                    {
                                        continue;
                                    }

                                    aEntityTemplateNameInTheWorld.Add(sInnerTemplateName);
                                    EntityTemplate kInnerEntityTemplate =
                                        kEntityTemplateTable.GetEntityTemplate(sInnerTemplateName);
                                    if (kInnerEntityTemplate != null)
                                    {
                                        kInnerEntityTemplate.GetPrecacheResource(kPrecacheResourceTable);
                                    }
                                    else
                                    {
                                        Debug.LogError(string.Format("{0}模板未定义", sInnerTemplateName));
                                    }
                                }
                            }
                        }
                    }
                }

                // Embryo entities are handled more simply: no placeholder names are replaced, and
                // their generated templates are not expanded.
                aEntityNode = (XmlElement) xmlRoot["EmbryoEntitySet"];
                if (aEntityNode != null)
                {
                    foreach (XmlNode node in aEntityNode.ChildNodes)
                    {
                        XmlElement entityNode = node as XmlElement;
                        if (entityNode != null)
                        {
                            string kEntityTemplateName = entityNode.GetAttribute("Template");
                            if (aEntityTemplateNameInTheWorld.Contains(kEntityTemplateName))
                            {
                                continue;
                            }

                            aEntityTemplateNameInTheWorld.Add(kEntityTemplateName);

                            EntityTemplate kEntityTemplateInfo =
                                kEntityTemplateTable.GetEntityTemplate(kEntityTemplateName);
                            if (kEntityTemplateInfo != null)
                            {
                                kEntityTemplateInfo.GetPrecacheResource(kPrecacheResourceTable);
                            }
                            else
                            {
                                Debug.LogError(string.Format("{0}模板未定义", kEntityTemplateName));
                            }
                        }
                    }
                }
            }
        }
    }
}
