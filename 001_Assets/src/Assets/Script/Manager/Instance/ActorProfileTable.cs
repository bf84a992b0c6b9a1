/*
 * Reads card border data grouped by profile type and applies it to UI sprites. Init maps each
 * Profile type to card names and their left, top, right and bottom borders. The Normal-profile
 * helpers look up an entity's card name through the entity template table, use it as the sprite
 * name and as the border key, and SetNormalSprite also points the sprite at the card atlas and
 * sets its type to Partial.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
public class ActorProfileTable : DataTableBase
{
    public enum ProfileType
    {
        Normal = 1,
    }
    public struct ActorProfile
    {
        public string spriteName;
        public Vector4 border;
    }

    Dictionary<ProfileType, Dictionary<string, Vector4>> mProfileDict;
    public ActorProfileTable() : base()
    {
                
    }

    public override void Init(string content)
    {
        base.Init(content);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(content);
        XmlElement root = xmlDoc.DocumentElement;
        mProfileDict = new Dictionary<ProfileType, Dictionary<string, Vector4>>();
        for (int i = 0; i < root.ChildNodes.Count; i++)
        {
            XmlNode node = root.ChildNodes[i];
            if (!node.Name.Equals("Profile"))
            {
                continue;
            }
            // The type number is cast without checking, so the value need not be a defined
            // ProfileType. A repeated Profile type replaces the earlier dictionary for that type.
            ProfileType type = (ProfileType)(int.Parse(node.Attributes["type"].Value));
            mProfileDict[type] = new Dictionary<string, Vector4>();
            for (int j = 0; j < node.ChildNodes.Count; j++)
            {
                XmlNode child = node.ChildNodes[j];
                if (!child.Name.Equals("Card"))
                {
                    continue;
                }
                float left = float.Parse(child.Attributes["left"].Value);
                float top = float.Parse(child.Attributes["top"].Value);
                float right = float.Parse(child.Attributes["right"].Value);
                float bottom = float.Parse(child.Attributes["bottom"].Value);
                // Borders are stored as Vector4(left, top, right, bottom); a repeated card name in
                // the same profile overwrites the earlier entry.
                mProfileDict[type][child.Attributes["name"].Value] = new Vector4(left, top, right, bottom);
            }
        }
    }

    public Vector4 GetNormalProfileBorder(string card)
    {
        // Requires a Profile with type 1 to have been loaded, otherwise the outer lookup throws.
        // An unknown card returns a zero border.
        if (mProfileDict[ProfileType.Normal].ContainsKey(card))
        {
            return mProfileDict[ProfileType.Normal][card];
        }
        return Vector4.zero;
    }

    public ActorProfile GetNormalProfile(string entityTemplateId)
    {
        ActorProfile ret;
        ret = new ActorProfile();
        // An unknown template yields an empty card name, so the sprite name is empty and the
        // border stays at the struct's zero default.
        string card = GetEntityCardName(entityTemplateId);
        ret.spriteName = card;
        if (mProfileDict[ProfileType.Normal].ContainsKey(card))
        {
            ret.border = mProfileDict[ProfileType.Normal][card];
        }

        return ret;
    }

    public string GetEntityCardName(string entityTemplateId)
    {
        EntityTemplateTable mgr = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
        EntityTemplate entiTemplate = mgr.GetEntityTemplate(entityTemplateId);
        string card = string.Empty;
        if (entiTemplate != null)
            card = entiTemplate.m_sCard;
        return card;
    }

    public void SetNormalSprite(UISprite sp, string entityTemplateId)
    {
        sp.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
        ActorProfile ap = GetNormalProfile(entityTemplateId);
        sp.spriteName = ap.spriteName;
        sp.type = UISprite.Type.Partial;
        // The border comes from the profile table, or stays zero when the card has no entry.
        sp.border = ap.border;
    }

    /// <summary>
    /// Sets only the atlas and sprite name, leaving the sprite's type and border as they were.
    /// Player types other than the three listed leave the sprite name empty.
    /// </summary>
    public void SetNormalSprite(UISprite sp, PlayerType ePlayerType)
    {
        string spriteName = string.Empty;
        sp.atlas = Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(AtlasType.KaPaiAtlas);
        if (ePlayerType == PlayerType.ALCHEMIST)
            spriteName = "ZW_tx_ys";
        else if (ePlayerType == PlayerType.ASSASSIN)
            spriteName = "ZW_tx_ck";
        else if (ePlayerType == PlayerType.FENCER)
            spriteName = "ZW_tx_zs";
        sp.spriteName = spriteName;
    }
}
}
