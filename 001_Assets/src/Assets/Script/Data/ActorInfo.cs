/*
 * Parses an XML actor table into ActorInfo records keyed by template ID and hands out copies of
 * them. An Actor element may name a FatherActor parsed earlier in the same file; that record is
 * cloned and the child's own elements then overwrite fields, so inheritance only works from
 * parents listed above the child. GetActorInfo returns a clone, so changing the returned gear or
 * skill lists does not touch the stored table. GetDefaultGearIdByGearType joins an actor's gear
 * list with the avatar table to find the first gear of a given type.
 */
using AssemblyCSharp;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
public class ActorInfo
{
    public uint ActorTemplateID;
    public string Name;                 //LocalsText中CustomMonsterName中内容的路径
    public string ResFile;
    /// <summary>
    /// Stays null unless a Gear element or a cloned parent supplies a list.
    /// </summary>
    public List<uint> EquitedGears = null;
    public MONSTERTYPE MonsterType;
    public string AiName;
    public float MaxHealth;
    public float Height;
    public float DefaultMoveSpeed;
    public Vector3 Scale;
    public float ShadowScale;
    public uint CommonAttack;
    /// <summary>
    /// Stays null unless a SkillList element or a cloned parent supplies a list.
    /// </summary>
    public List<uint> SkillList = null;
    public string OnBeatenSound;
    public Vector3 ColliderSize;     //only for client
    public float ColliderLocationX;  //only for client
    public FootstepInfo Footstep;

    public ActorInfo()
    {
    }
    
    //clone actor info
    public ActorInfo Clone()
    {
        // MemberwiseClone copies value fields and string references; the two lists are then
        // rebuilt as new lists so that editing a clone's gear or skill list leaves the source
        // record untouched.
        ActorInfo user = (ActorInfo)this.MemberwiseClone();
        user.EquitedGears = null == EquitedGears ? null : new List<uint>(EquitedGears);
        user.SkillList = null == SkillList ? null : new List<uint>(SkillList);
        return user;
    }
    }
}

class ActorDataTable : DataTableBase
{
    /// <summary>
    /// Parses one comma-separated gear ID; uint.Parse throws on blank or non-numeric items, so a
    /// Gear text of "1,,2" or one with a trailing comma fails the whole load.
    /// </summary>
    static Converter<string, uint> sc = s => uint.Parse(s);

    public Dictionary<uint, ActorInfo> m_ActorInfoMap;
    public override void Init(string content)
    {
        base.Init(content);

        // The map is recreated on every Init, so calling Init again discards all earlier entries.
        m_ActorInfoMap = new Dictionary<uint, ActorInfo>();
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(content);
        XmlElement root = xmlDoc.DocumentElement;
        for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
        {
            XmlNode node = root.ChildNodes[i];
            if (!node.Name.Equals("Actor"))
            {
                continue;
            }
            ActorInfo info = new ActorInfo();
            if (node["FatherActor"] != null)
            {
                uint actorId = Convert.ToUInt32(node["FatherActor"].InnerText);
                // The parent is found only if its Actor element came earlier in the file;
                // otherwise the lookup fails silently and the child starts from a fresh ActorInfo.
                if (m_ActorInfoMap.ContainsKey(actorId))
                {
                    info = m_ActorInfoMap[actorId].Clone();
                }
            }
            // ID is required: a missing ID element makes InnerText throw on null.
            info.ActorTemplateID = Convert.ToUInt32(node["ID"].InnerText);
            if (node["Name"] != null)
            {
                info.Name = node["Name"].InnerText;
            }
            if (node["File"] != null)
            {
                info.ResFile = node["File"].InnerText;
            }
            if (node["Gear"] != null)
            {
                string[] gearList = node["Gear"].InnerText.Split(',');
                info.EquitedGears = new List<uint>(Array.ConvertAll(gearList, sc));
            }

            if (node["OnBeatenSound"] != null)
            {
                info.OnBeatenSound = node["OnBeatenSound"].InnerText;
            }
            if (node["MonsterType"] != null)
            {
                info.MonsterType = (MONSTERTYPE)(Convert.ToUInt32(node["MonsterType"].InnerText));
            }

            if (node["AI"] != null)
            {
                info.AiName = node["AI"].InnerText;
            }
            // Scale, ColliderSize and ColliderLocationX fall back to defaults only for actors
            // without a FatherActor element; a child without its own value keeps the parent's. If
            // the named parent was not found, none of these defaults apply and the fields stay
            // zero.
            if (node["Scale"] != null)
            {
                info.Scale = XmlHelper.ReadVector3(node["Scale"]);
            }
            else if (node["FatherActor"] == null)
            {
                info.Scale = Vector3.one;
            }
            if (node["ColliderSize"] != null)
            {
                info.ColliderSize = XmlHelper.ReadVector3(node["ColliderSize"]);
            }
            else if (node["FatherActor"] == null)
            {
                info.ColliderSize = Vector3.one;
            }
            if (node["ColliderLocationX"] != null)
            {
                info.ColliderLocationX = Convert.ToSingle(node["ColliderLocationX"].InnerText);
            }
            else if (node["FatherActor"] == null)
            {
                info.ColliderLocationX = 0;
            }
            if (node["ShadowScale"] != null)
            {
                info.ShadowScale = Convert.ToSingle(node["ShadowScale"].InnerText);
            }
            else
            {
                // Unlike Scale, ShadowScale is not inherited: a child without its own value is
                // reset to 1.
                info.ShadowScale = 1;
            }
            if (node["MaxHealth"] != null)
            {
                info.MaxHealth = Convert.ToSingle(node["MaxHealth"].InnerText);
            }
            if (node["Height"] != null)
            {
                info.Height = Convert.ToSingle(node["Height"].InnerText);
            }
            if (node["FatherActor"] == null)
            {
                // A root actor gets 3.5 when no DefaultMoveSpeed is given; a child keeps the speed
                // cloned from its parent unless it sets its own.
                info.DefaultMoveSpeed = node["DefaultMoveSpeed"] == null ? 3.5f : Convert.ToSingle(node["DefaultMoveSpeed"].InnerText);
            }
            else
            {
                info.DefaultMoveSpeed = node["DefaultMoveSpeed"] == null ? info.DefaultMoveSpeed : Convert.ToSingle(node["DefaultMoveSpeed"].InnerText);
            }
            if (node["SkillList"] != null)
            {
                // A SkillList element replaces any inherited list. A comAttack child sets
                // CommonAttack instead of being added, and every other child is read as a skill
                // ID; for example comAttack 10 with two skills 20 and 21 gives CommonAttack 10 and
                // SkillList [20, 21].
                XmlNodeList nodeList = node["SkillList"].ChildNodes;
                info.SkillList = new List<uint>(nodeList.Count);
                for (int j = 0; j < nodeList.Count; j++)
                {
                    if (nodeList[j].Name.Equals("comAttack"))
                    {
                        info.CommonAttack = Convert.ToUInt32(nodeList[j].InnerText);
                    }
                    else
                    {
                        info.SkillList.Add(Convert.ToUInt32(nodeList[j].InnerText));
                    }
                }
            }

            if (node["Footstep"] != null)
            {
                XmlNode stepnode = node["Footstep"];
                info.Footstep = new FootstepInfo();
                // When Footstep is present, its duration, left and right attributes are all
                // required.
                info.Footstep.Duration = Convert.ToSingle(stepnode.Attributes["duration"].InnerText);
                info.Footstep.Left = Convert.ToSingle(stepnode.Attributes["left"].InnerText);
                info.Footstep.Right = Convert.ToSingle(stepnode.Attributes["right"].InnerText);
            }
            // Dictionary.Add throws on a repeated ID, so each Actor ID must be unique in the file.
            m_ActorInfoMap.Add(info.ActorTemplateID, info);
        }
    }

    public ActorInfo GetActorInfo(uint actorId)
    {
        ActorInfo temp = m_ActorInfoMap[actorId];
        // An unknown ID throws KeyNotFoundException; a known one returns a clone, never the stored
        // record.
        return m_ActorInfoMap[actorId].Clone();
    }

    public uint GetDefaultGearIdByGearType(uint actorId, GearType gearType)
    {
        uint gearId = 0;
        AvatarDataTable gearTable = Singleton<DataTableMgr>.Instance.GetDataTable<AvatarDataTable>(DataTableName.AVATAR_DATA_TABLE);
        ActorInfo info = GetActorInfo(actorId);
        // The actor must have a gear list, because Count is read without a null check.
        List<uint> gearList = info.EquitedGears;
        // The first gear in list order with the requested type wins: for gears [101, 205] where
        // only 205 has that type, 101 is checked and skipped and 205 is returned. If none match,
        // the result stays 0.
        for (int i = 0; i < gearList.Count; i++)
        {
            AvatarGearInfo gearInfo = gearTable.GetGearInfo(gearList[i]);
            if (gearInfo.GearType == gearType)
            {
                gearId = gearInfo.Id;
                break;
            }
        }
        return gearId;
    }
}
