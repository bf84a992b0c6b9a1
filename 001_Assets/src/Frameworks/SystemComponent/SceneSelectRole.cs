/*
 * Holds the staging setup for the create-role and select-role scenes: ambient light, camera
 * placement, and for each occupation a model resource with per-state position, rotation,
 * animation, optional effect and timed events. RoleShowTable.Init sends the createrole element
 * into m_CreateRoleConfig and the selectrole element into m_SelectRoleConfig, and both go through
 * AnalysisRoleConfig. The XML nests as scene, then rolelist, then one role per occupation, one
 * state per RoleShowState, one Event per time, and Wave or Effect actions inside it. Each action
 * reads its own attributes through the SelectRole event classes' ReadData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
#region 选择角色场景，角色动画播放配置表
namespace AssemblyCSharp
{
    /// <summary>
    /// One pose of a role in one display state; this parser never fills Zoom, and EffectName stays
    /// null when the effectname attribute is absent.
    /// </summary>
    public class ShowStateConfig
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Zoom;
        public string AnimName;
        public WrapMode AnimMode;
        public string EffectName;

        /// <summary>
        /// Sorted by event time, so iterating yields events in ascending time; all actions for one
        /// time share one list.
        /// </summary>
        public SortedDictionary<float, List<SelectRole.RoleShowEvent>> MapEvent;
    }
    public class RoleShowConfig
    {
        /// <summary>
        /// One entry per display state; this parser does not set PType, because the occupation is
        /// already the key in the owning map.
        /// </summary>
        public Dictionary<RoleShowState, ShowStateConfig> MapRoleConfig;
        public PlayerType PType;
        public string ResPathName;
        public RoleShowConfig()
        {
            MapRoleConfig = new Dictionary<RoleShowState, ShowStateConfig>();
        }
    }

    public class SceneShowConfig
    {
        public Dictionary<PlayerType, RoleShowConfig> MapRoleShowConfig;
        public CameraConfig CConfig;
        public Color AmbientColor;
        public SceneShowConfig()
        {
            MapRoleShowConfig = new Dictionary<PlayerType, RoleShowConfig>();
            CConfig = new CameraConfig();
        }
    }
    public class RoleShowTable : DataTableBase
    {
        /// <summary>
        /// The @ prefix is only verbatim-identifier syntax, so the field is m_CreateRoleConfig;
        /// both fields are created in the constructor and filled in place by Init.
        /// </summary>
        public SceneShowConfig @m_CreateRoleConfig;
        public SceneShowConfig @m_SelectRoleConfig;
        public RoleShowTable()
        {
            m_CreateRoleConfig = new SceneShowConfig();
            m_SelectRoleConfig = new SceneShowConfig();
        }

        public SceneShowConfig ICreateRoleConfig
        {
            get { return m_CreateRoleConfig; }
        }

        public SceneShowConfig ISelectRoleConfig
        {
            get { return m_SelectRoleConfig; }
        }


        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument doc = new XmlDocument();
            
            doc.LoadXml(content);
            
            XmlElement root = doc.DocumentElement;
            XmlNodeList nodeList = root.ChildNodes;
            for(int i=0;i<nodeList.Count;++i)
            {
                XmlNode node = nodeList[i];
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                XmlElement element = (XmlElement)nodeList[i];
                // Other element names are ignored; a second createrole or selectrole element
                // parses into the same object, so a repeated occupation makes Dictionary.Add
                // throw.
                if(("createrole" == element.Name))
                {
                    AnalysisCreateRoleConfig(element);
                }
                else if ("selectrole" == element.Name)
                {
                    AnalysisSelectRoleConfig(element);
                }
            }
        }

        public void AnalysisCreateRoleConfig(XmlElement element)
        {
            AnalysisRoleConfig(element, m_CreateRoleConfig);
        }

        public void AnalysisSelectRoleConfig( XmlElement element)
        {
            AnalysisRoleConfig(element, m_SelectRoleConfig);
        }
        public void AnalysisRoleConfig(XmlElement element,SceneShowConfig sceneShowConfig)
        {
            XmlNodeList nodeList = element.ChildNodes;
            for (int i = 0; i < nodeList.Count; ++i)
            {
                if (nodeList[i].NodeType != XmlNodeType.Element)
                    continue;
                XmlElement echild = (XmlElement)nodeList[i];
                if ("ambientlight" == echild.Name)
                {
                    string strColor = echild.Attributes["color"].Value;
                    // The text formats for colours and vectors are defined by ValueParser, not
                    // here.
                    sceneShowConfig.AmbientColor = ValueParser.ConvertStringToColor(strColor);
                }
                else if("camera" == echild.Name)
                {

                    string strCameraPos = echild.Attributes["position"].Value;
                    sceneShowConfig.CConfig.Position = ValueParser.ConvertStringToVector(strCameraPos);
                   
                    // The variable is reused for the rotation string; position and rotation are
                    // both required attributes.
                    strCameraPos = echild.Attributes["rotation"].Value;
                    sceneShowConfig.CConfig.Rotation = ValueParser.ConvertStringToVector(strCameraPos);
                }
                else if("rolelist" == echild.Name)
                {
                    XmlNodeList roleshowList = echild.ChildNodes;
                    for(int j=0;j<roleshowList.Count;++j)
                    {
                        if (roleshowList[j].NodeType != XmlNodeType.Element)
                            continue;
                        // Every element child of rolelist is treated as a role whatever its tag,
                        // and every element child of a role as a state.
                        XmlElement eRoleShow = (XmlElement)roleshowList[j];
                        RoleShowConfig roleShowConfig = new RoleShowConfig();
                        string strOccupation = eRoleShow.Attributes["type"].Value;
                        // Enum.Parse expects a PlayerType member name or a numeric string and is
                        // case-sensitive, so a misspelled type throws ArgumentException.
                        PlayerType occupation = (PlayerType)System.Enum.Parse(typeof(PlayerType), strOccupation);
                        roleShowConfig.ResPathName = eRoleShow.Attributes["resource"].Value;
                        for(int k=0;k< eRoleShow.ChildNodes.Count;++k)
                        {
                            if (eRoleShow.ChildNodes[k].NodeType != XmlNodeType.Element)
                                continue;
                            XmlElement eStateXml = (XmlElement)eRoleShow.ChildNodes[k];
                            ShowStateConfig showStateConfig = new ShowStateConfig();
                            string strState = eStateXml.Attributes["state"].Value;
                            // state and animmode follow the same Enum.Parse rule against
                            // RoleShowState and Unity's WrapMode, for example "Loop".
                            RoleShowState showState = (RoleShowState)System.Enum.Parse(typeof(RoleShowState), strState);


                            string strPos = eStateXml.Attributes["position"].Value;
                            Vector3 pos = ValueParser.ConvertStringToVector(strPos);
                            showStateConfig.Position = pos;

                            strPos = eStateXml.Attributes["rotation"].Value;
                            pos = ValueParser.ConvertStringToVector(strPos);
                            showStateConfig.Rotation = pos;
                            showStateConfig.AnimName = eStateXml.Attributes["animname"].Value;
                            string strWrapMode = eStateXml.Attributes["animmode"].Value;
                            showStateConfig.AnimMode = (WrapMode)System.Enum.Parse(typeof(WrapMode), strWrapMode);

                            // The HasAttribute guard makes effectname the only optional attribute
                            // of a state.
                            if (eStateXml.HasAttribute("effectname"))
                            {
                                showStateConfig.EffectName = eStateXml.Attributes["effectname"].Value;
                            }
                            showStateConfig.MapEvent = new SortedDictionary<float, List<SelectRole.RoleShowEvent>>();
                            for (int l = 0; l < eStateXml.ChildNodes.Count; l++)
                            {
                                if (eStateXml.ChildNodes[l].NodeType != XmlNodeType.Element)
                                    continue;
                                XmlElement eEventXml = (XmlElement)eStateXml.ChildNodes[l];
                                // Children of a state that are not Event are skipped.
                                if (eEventXml.Name != "Event")
                                {
                                    continue;
                                }
                                string strTime = eEventXml.GetAttribute("Time");
                                // For example, Time="1.5" files this event's actions under key
                                // 1.5.
                                float fTime = float.Parse(strTime);
                                List<SelectRole.RoleShowEvent> listRoleEvent = new List<SelectRole.RoleShowEvent>();
                                for (int m = 0; m < eEventXml.ChildNodes.Count; m++)
                                {
                                    XmlElement eSubRoleEventXml = eEventXml.ChildNodes[m] as XmlElement;
                                    if (eSubRoleEventXml == null)
                                        continue;
                                    SelectRole.RoleShowEvent roleShowEvent = null;
                                    // Wave builds a sound event and Effect builds an effect event;
                                    // any other element name builds nothing and is dropped.
                                    if (eSubRoleEventXml.Name == "Wave")
                                    {
                                        roleShowEvent = new SelectRole.RoleShowEventPalySound();
                                        roleShowEvent.ReadData(eSubRoleEventXml);
                                    }
                                    else if(eSubRoleEventXml.Name == "Effect")
                                    {
                                        roleShowEvent = new SelectRole.RoleShowEventPalyEffect();
                                        roleShowEvent.ReadData(eSubRoleEventXml);
                                    }
                                    if (roleShowEvent != null)
                                    {
                                        listRoleEvent.Add(roleShowEvent);
                                    }

                                }
                                // Two Event elements with the same Time make SortedDictionary.Add
                                // throw; an Event with no recognised actions still adds an empty
                                // list.
                                showStateConfig.MapEvent.Add(fTime, listRoleEvent);
                            }
                            // A state repeated within one role makes Add throw.
                            roleShowConfig.MapRoleConfig.Add(showState, showStateConfig);
                        }
                        // The role is stored only after all its states have parsed.
                        sceneShowConfig.MapRoleShowConfig.Add(occupation, roleShowConfig);
                    }
                }
            }
        }
    }
}
#endregion
