/*
 * Fills a detail window for the player's currently equipped magic ghost item in one pass inside
 * Start. First it renders a portrait of the first MagicGhostTown entity. It then writes the item's
 * name, level, quality, skill and seven stats into labels, with most of that text tinted by the
 * item's quality colour. Last it shows portraits, names and counts of the item's first two
 * formation monsters. A monster's portrait is drawn at once if its template object already exists
 * under GameClient's template set; otherwise it is drawn in a callback after that template's
 * resource bundles load, which can be after BeginUi has run.
 */
namespace AssemblyCSharp
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIMoHunInfo : UILogicBase
    {
        /// <summary>
        /// Static, so the window's resource path can be read without an instance.
        /// </summary>
        public static string assetUrl = "UI/UIMoHunInfo.zwres";

        private void Start()
        {
            Transform transform = base.transform.FindChild("Camera/Anchor/Panel_MoHun");
            // The close button asks UIMgr to close this window type; the delegate reads nothing
            // from Start's locals.
            UIEventListener.Get(transform.FindChild("Object_1/Button_Close").gameObject).onClick = delegate (GameObject go) {
                UIMgr.instance.CloseUi<UIMoHunInfo>();
            };
            UITexture component = transform.FindChild("Object_2/Sprite_TouXiangKuang1/Texture").GetComponent<UITexture>();
            // Each portrait texture gets its own new Material with the ToMonster shader, so the
            // three portrait slots never share one material instance.
            component.material = new Material(Shader.Find("Effect/ToMonster"));
            // A 128 by 128 render target with a 24-bit depth buffer, which RenderPortrait draws
            // the entity into.
            RenderTexture texture = new RenderTexture(0x80, 0x80, 0x18, RenderTextureFormat.Default);
            // Index 0 of the query result is read directly, so an empty result throws here and the
            // rest of the window is never filled.
            RenderToTexture.RenderPortrait(GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntity(typeof(MagicGhostTown))[0].p_kEntityObject.GetGameObject(), texture);
            component.mainTexture = texture;
            // CurrentEquipMG is dereferenced below without a null check, so this window must only
            // be opened while an item is equipped.
            Item currentEquipMG = GameClient.Instance.SelfPlayer.IMagicGhostMgr.CurrentEquipMG;
            MagicGhostTables dataTable = Singleton<DataTableMgr>.Instance.GetDataTable<MagicGhostTables>(DataTableName.MAGICGHOST_TABLE);
            float num4 = currentEquipMG.GetAttribute("mgqualityexp").AttributeValue.AsFloat();
            // The quality ID comes from the float mgqualityexp value through the table lookup and
            // is reused for the colour, the quality row and the skill level text.
            int quality = dataTable.GetQualityID(num4);
            string qualityColorValue = QualityColorValue.GetQualityColorValue((ItemColor) quality);
            // NGUI colour markup: "[colour]text[-]" tints the text and "[-]" restores the previous
            // colour.
            transform.FindChild("Object_2/Label_Name2").GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]", qualityColorValue, currentEquipMG.GetAttribute("name").AttributeValue.AsString());
            transform.FindChild("Object_2/Label_Level2").GetComponent<UILabel>().text = currentEquipMG.GetAttribute("level").AttributeValue.AsString();
            transform.FindChild("Object_2/Label_PinZhi2").GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]", qualityColorValue, MoHunWindowBase.FloatToString(currentEquipMG.GetAttribute("mgqualityexp").AttributeValue.AsFloat(), 1));
            List<MGSkillData> skillData = dataTable.GetSkillData(currentEquipMG.ID);
            UILabel label = transform.FindChild("Object_2/Label_Skill2").GetComponent<UILabel>();
            // Cleared first so the skill label stays empty when the item has no skill data.
            label.text = string.Empty;
            if ((skillData != null) && (skillData.Count > 0))
            {
                MGQualityData mGQualityData = dataTable.GetMGQualityData(quality);
                int num7 = 0;
                // Scans all 16 MGSkillProperty values in enum order, looking up an attribute named
                // after each member; absent attributes are skipped and do not use up a label slot.
                for (int i = 0; i < 0x10; i++)
                {
                    MGSkillProperty property = (MGSkillProperty) i;
                    DynamicAttribute attribute = currentEquipMG.GetAttribute(property.ToString());
                    if (attribute == null)
                    {
                        continue;
                    }
                    float num9 = attribute.AttributeValue.AsFloat();
                    string str3 = dataTable.GetAttributeName((MGSkillProperty) i);
                    // Found attributes fill Label_XiaoGuo2, 3, 4 and 5 in turn, each appended to
                    // that label's current text with a trailing space.
                    UILabel effectLabel = transform.FindChild("Object_2/Label_XiaoGuo" + (num7 + 2)).GetComponent<UILabel>();
                    effectLabel.text = effectLabel.text + string.Format("[{0}]{1} + {2}[-] ", qualityColorValue, str3, Mathf.Floor(num9));
                    num7++;
                    // Breaks after the fourth found attribute. For example, with attributes
                    // present for enum values 1, 4, 7, 9 and 12, the first four fill slots 2 to 5
                    // and value 12 is never read.
                    if (num7 > 3)
                    {
                        break;
                    }
                }
                // Skill line: the quality's level description followed by the first skill's name.
                label.text = string.Format("[{0}]{1}{2}[-]", qualityColorValue, mGQualityData.skillLevelDesc, skillData[0].Name);
            }
            // The seven combat stats are floored and drawn in one fixed colour, independent of the
            // item's quality.
            transform.FindChild("Object_2/Label_ShengMingNum").GetComponent<UILabel>().text = "[f7b936]" + Mathf.Floor(currentEquipMG.GetAttribute("hpmax").AttributeValue.AsFloat()) + "[-]";
            transform.FindChild("Object_2/Label_WuGongNum").GetComponent<UILabel>().text = "[f7b936]" + Mathf.Floor(currentEquipMG.GetAttribute("phyatk").AttributeValue.AsFloat()) + "[-]";
            transform.FindChild("Object_2/Label_WuFangNum").GetComponent<UILabel>().text = "[f7b936]" + Mathf.Floor(currentEquipMG.GetAttribute("phydef").AttributeValue.AsFloat()) + "[-]";
            transform.FindChild("Object_2/Label_FaGongNum").GetComponent<UILabel>().text = "[f7b936]" + Mathf.Floor(currentEquipMG.GetAttribute("magatk").AttributeValue.AsFloat()) + "[-]";
            transform.FindChild("Object_2/Label_FaFangNum").GetComponent<UILabel>().text = "[f7b936]" + Mathf.Floor(currentEquipMG.GetAttribute("magdef").AttributeValue.AsFloat()) + "[-]";
            transform.FindChild("Object_2/Label_JueGongNum").GetComponent<UILabel>().text = "[f7b936]" + Mathf.Floor(currentEquipMG.GetAttribute("peeratk").AttributeValue.AsFloat()) + "[-]";
            transform.FindChild("Object_2/Label_JueFangNum").GetComponent<UILabel>().text = "[f7b936]" + Mathf.Floor(currentEquipMG.GetAttribute("peerdef").AttributeValue.AsFloat()) + "[-]";
            UITexture texFormtation1 = transform.FindChild("Object_2/Sprite_TouXiangKuang2/Texture").GetComponent<UITexture>();
            texFormtation1.material = new Material(Shader.Find("Effect/ToMonster"));
            // Both formation slots start blank (no texture, empty labels) until their portraits
            // are ready.
            texFormtation1.mainTexture = null;
            UILabel lblFormation1Name = transform.FindChild("Object_2/Sprite_TouXiangKuang2/Label_Name").GetComponent<UILabel>();
            lblFormation1Name.text = string.Empty;
            UILabel lblFormation1Num = transform.FindChild("Object_2/Sprite_TouXiangKuang2/Label_Num").GetComponent<UILabel>();
            lblFormation1Num.text = string.Empty;
            UITexture texFormtation2 = transform.FindChild("Object_2/Sprite_TouXiangKuang3/Texture").GetComponent<UITexture>();
            texFormtation2.material = new Material(Shader.Find("Effect/ToMonster"));
            texFormtation2.mainTexture = null;
            UILabel lblFormation2Name = transform.FindChild("Object_2/Sprite_TouXiangKuang3/Label_Name").GetComponent<UILabel>();
            lblFormation2Name.text = string.Empty;
            UILabel lblFormation2Num = transform.FindChild("Object_2/Sprite_TouXiangKuang3/Label_Num").GetComponent<UILabel>();
            lblFormation2Num.text = string.Empty;
            // formations[0] and formations[1] are indexed without a count check, so the table must
            // hold at least two entries for this item.
            List<MGFormation> formations = dataTable.GetFormation(currentEquipMG.ID);
            EntityTemplateTable table = Singleton<DataTableMgr>.Instance.GetDataTable<EntityTemplateTable>(DataTableName.ENTITY_TEMPLATE_TABLE);
            EntityTemplate template = table.GetEntityTemplate(formations[0].MonsterHag);
            EntityTemplate kEntityTemplate2 = table.GetEntityTemplate(formations[1].MonsterHag);
            // Monster names are resolved now, before any asynchronous load, and are captured by
            // the load callbacks.
            string monsterName1 = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint) template.m_nPropertySetID).Name;
            string monsterName2 = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint) kEntityTemplate2.m_nPropertySetID).Name;
            // If the template object already exists, render it at once; otherwise load its bundles
            // first.
            if (GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet/" + formations[0].MonsterHag) != null)
            {
                RenderTexture renderTexture = new RenderTexture(0x80, 0x80, 0x18, RenderTextureFormat.Default);
                RenderToTexture.RenderPortrait(GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet/" + formations[0].MonsterHag).gameObject, renderTexture);
                texFormtation1.mainTexture = renderTexture;
                lblFormation1Name.text = monsterName1;
                lblFormation1Num.text = "X" + formations[0].Count;
            }
            else
            {
                // Collects the template's precache resource names as dictionary keys and copies
                // them into an array for the bundle loader.
                Dictionary<string, AfterPrecacheOperateType> dictionary2 = new Dictionary<string, AfterPrecacheOperateType>();
                template.GetPrecacheResource(dictionary2);
                string[] aPrecacheResource = new string[dictionary2.Count];
                dictionary2.Keys.CopyTo(aPrecacheResource, 0);
                ResMgr.instance.StartLoadBundleList(aPrecacheResource, delegate {
                    // Creating the entity game object makes the following Find succeed, since the
                    // portrait is rendered from that template object.
                    GameClient.Instance.p_kWorld.GenerateEntityGameObjectInstance(template);
                    RenderTexture portraitTexture = new RenderTexture(0x80, 0x80, 0x18, RenderTextureFormat.Default);
                    RenderToTexture.RenderPortrait(GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet/" + formations[0].MonsterHag).gameObject, portraitTexture);
                    texFormtation1.mainTexture = portraitTexture;
                    lblFormation1Name.text = monsterName1;
                    lblFormation1Num.text = "X" + formations[0].Count;
                    // The bundles are unloaded only after the portrait has been drawn into its
                    // RenderTexture.
                    ResMgr.instance.UnLoadBundleList(aPrecacheResource, false);
                });
            }
            // The second formation slot follows the same immediate-or-deferred path as the first.
            if (GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet/" + formations[1].MonsterHag) != null)
            {
                RenderTexture texture2 = new RenderTexture(0x80, 0x80, 0x18, RenderTextureFormat.Default);
                RenderToTexture.RenderPortrait(GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet/" + formations[1].MonsterHag).gameObject, texture2);
                texFormtation2.mainTexture = texture2;
                lblFormation2Name.text = monsterName2;
                lblFormation2Num.text = "X" + formations[1].Count;
            }
            else
            {
                Dictionary<string, AfterPrecacheOperateType> dictionary3 = new Dictionary<string, AfterPrecacheOperateType>();
                kEntityTemplate2.GetPrecacheResource(dictionary3);
                string[] aPrecacheResource = new string[dictionary3.Count];
                dictionary3.Keys.CopyTo(aPrecacheResource, 0);
                ResMgr.instance.StartLoadBundleList(aPrecacheResource, delegate {
                    GameClient.Instance.p_kWorld.GenerateEntityGameObjectInstance(kEntityTemplate2);
                    RenderTexture renderTexture = new RenderTexture(0x80, 0x80, 0x18, RenderTextureFormat.Default);
                    RenderToTexture.RenderPortrait(GameClient.Transform.Find("GameObjectTemplateSet/EntityGameObjectTemplateSet/" + formations[1].MonsterHag).gameObject, renderTexture);
                    texFormtation2.mainTexture = renderTexture;
                    lblFormation2Name.text = monsterName2;
                    lblFormation2Num.text = "X" + formations[1].Count;
                    ResMgr.instance.UnLoadBundleList(aPrecacheResource, false);
                });
            }
            // Called after all synchronous setup; deferred portrait callbacks may still finish
            // afterwards.
            base.BeginUi(base.gameObject);
        }
    }
}
