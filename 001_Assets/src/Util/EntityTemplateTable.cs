/*
 * Builds entity templates from XML and answers lookups on them. Init passes its argument to
 * LoadXml, so it must be XML text, not a path. Each element child of the root becomes one
 * EntityTemplate keyed by its Name attribute, with optional attributes parsed into typed fields.
 * While reading, Player templates are also indexed by PlayerType and ItemEntity templates are
 * listed for dungeon precaching. The lookups and GetSchoolTypeEntityTemplateTable read only these
 * tables, so they find nothing until Init has run.
 */
using System;

using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class EntityTemplateTable : DataTableBase 
	{
		/// <summary>
		/// Keyed by Name; a later element with the same name replaces the earlier one.
		/// </summary>
		private Dictionary<string, EntityTemplate> m_kEntityTemplateTable = new Dictionary<string, EntityTemplate>();
		/// <summary>
		/// Holds only Player templates, keyed by the enum parsed from the upper-cased Name.
		/// </summary>
		private Dictionary<PlayerType, EntityTemplate> m_kPlayerTemplateTable = new Dictionary<PlayerType, EntityTemplate>();
		/// <summary>
		/// ItemEntity templates in file order; unlike the dictionaries, repeated names are all
		/// kept.
		/// </summary>
		private List<EntityTemplate> m_aDungeonUsefulEntityTemplate = new List<EntityTemplate>();
		
		public EntityTemplateTable()
		{
		}
		
		public override void Init(string sFileName)
		{
			this.ReadFile(sFileName);
		}
		
		public Dictionary<PlayerType, EntityTemplate> p_kPlayerTemplateTable
		{
			get
			{
				return m_kPlayerTemplateTable;
			}
		}
				
		private void ReadFile(string sFileName)
		{
			XmlDocument kXmlDoc = new XmlDocument();
			// With a null resolver, external resources the document refers to are not fetched.
			kXmlDoc.XmlResolver = null;
			// Malformed XML throws XmlException here, before any template is added.
			kXmlDoc.LoadXml(sFileName);
			XmlElement kRootElement = kXmlDoc.DocumentElement;
			
			for(int i = 0; i < kRootElement.ChildNodes.Count; ++i)
			{
				// Comments, text and other non-element children cast to null and are skipped.
				XmlElement kXmlElement = kRootElement.ChildNodes[i] as XmlElement;
				if(kXmlElement == null)
				{
					continue;
				}
					
				string sName = kXmlElement.GetAttribute("Name");
				
				EntityTemplate kEntityTemplage = new EntityTemplate();
				kEntityTemplage.m_sName = sName;
				
				string sEntityType = kXmlElement.GetAttribute("EntityType");
				kEntityTemplage.m_sEntityType = sEntityType;
				
				if(sEntityType == "Player")
				{
					// Upper-cases Name and parses it by enum member name, so "fencer" becomes
					// PlayerType.FENCER. A name with no matching member makes Enum.Parse throw,
					// which ends the read for all remaining elements.
					string sPlayerType = string.Format("{0}", sName.ToUpper());
					PlayerType ePlayerType = (PlayerType)Enum.Parse(typeof(PlayerType), sPlayerType);
						
					m_kPlayerTemplateTable[ePlayerType] = kEntityTemplage;
				}
				
				if(sEntityType == "ItemEntity")
				{
					this.m_aDungeonUsefulEntityTemplate.Add(kEntityTemplage);
				}
								
				// Each optional attribute below is parsed only when present; absent ones leave the
				// template's own defaults. The int, float and bool Parse calls throw on malformed
				// text, and that aborts the whole read.
				if(kXmlElement.HasAttribute("PropertySetID"))
				{
					string kSetID = kXmlElement.GetAttribute("PropertySetID");
					kEntityTemplage.m_nPropertySetID = int.Parse(kSetID);
				}
				
				if (kXmlElement.HasAttribute("Resource"))
				{
					kEntityTemplage.m_sModelFile = kXmlElement.GetAttribute("Resource");
				}
				if (kXmlElement.HasAttribute("StyleComponentIDSet"))
				{
					string strStyleComponentIDSet = kXmlElement.GetAttribute("StyleComponentIDSet");
					kEntityTemplage.m_aStyleComponentID = ValueParser.ConvertStringToUInt(strStyleComponentIDSet);
				}
				if (kXmlElement.HasAttribute("ColliderSize"))
				{
					string strColliderSize = kXmlElement.GetAttribute("ColliderSize");
					kEntityTemplage.m_kColliderSize = ValueParser.ConvertStringToVector(strColliderSize);
				}
				if (kXmlElement.HasAttribute("ColliderOffset"))
				{
					string strColliderOffset = kXmlElement.GetAttribute("ColliderOffset");
					kEntityTemplage.m_kColliderOffset = ValueParser.ConvertStringToVector(strColliderOffset);
				}
				if (kXmlElement.HasAttribute("Describe"))
				{
					kEntityTemplage.m_sDescribe = kXmlElement.GetAttribute("Describe");
				}
				if(kXmlElement.HasAttribute("AiName"))
				{
					kEntityTemplage.m_sAiName = kXmlElement.GetAttribute("AiName");
				}
				if(kXmlElement.HasAttribute("ShadowScale"))
				{
					string sShadowScale = kXmlElement.GetAttribute("ShadowScale");
					kEntityTemplage.m_fShadowScale = float.Parse(sShadowScale);
				}
				if(kXmlElement.HasAttribute("Scale"))
				{
					string sScale = kXmlElement.GetAttribute("Scale");
					kEntityTemplage.m_fScale = float.Parse(sScale);
				}
				if(kXmlElement.HasAttribute("NormalFactor"))
				{
					string sNormalFactor = kXmlElement.GetAttribute("NormalFactor");
					kEntityTemplage.m_fNormalFactor = float.Parse(sNormalFactor);
				}
				if(kXmlElement.HasAttribute("MGOffset"))
				{
					string sMGOffset = kXmlElement.GetAttribute("MGOffset");
					// Expects two comma-separated numbers: "1.5,-2" gives X 1.5 and Y -2. A single
					// value throws IndexOutOfRangeException, and extra values are ignored.
					string[] kMGOffsetArray = sMGOffset.Split(new char[]{','});
					kEntityTemplage.m_fmgOffsetX = float.Parse(kMGOffsetArray[0]);
					kEntityTemplage.m_fmgOffsetY = float.Parse(kMGOffsetArray[1]);
				}
				if(kXmlElement.HasAttribute("HeadBoardOffset"))
				{
					string sHeadBoardOffset = kXmlElement.GetAttribute("HeadBoardOffset");
					string[] kHeadBoardOffsetArray = sHeadBoardOffset.Split(new char[]{','});
					kEntityTemplage.m_fHeadBoardOffsetX = float.Parse(kHeadBoardOffsetArray[0]);
					kEntityTemplage.m_fHeadBoardOffsetY = float.Parse(kHeadBoardOffsetArray[1]);
				}
				if(kXmlElement.HasAttribute("BubbleHeight"))
				{
					string sBubbleHeight = kXmlElement.GetAttribute("BubbleHeight");
					kEntityTemplage.m_fBubbleHeight = float.Parse(sBubbleHeight);
				}
				if(kXmlElement.HasAttribute("NPCTaskOffset"))
				{
					string sNPCTaskOffset = kXmlElement.GetAttribute("NPCTaskOffset");
					string[] kNPCTaskOffsetArray = sNPCTaskOffset.Split(new char[]{','});
					kEntityTemplage.m_fNPCTaskOffsetX = float.Parse(kNPCTaskOffsetArray[0]);
					kEntityTemplage.m_fNPCTaskOffsetY = float.Parse(kNPCTaskOffsetArray[1]);
				}
				if(kXmlElement.HasAttribute("IngoreSceneColor"))
				{
					kEntityTemplage.m_IgnoreSceneColor = bool.Parse(kXmlElement.GetAttribute("IngoreSceneColor"));
				}

				if(kXmlElement.HasAttribute("MGFogScale"))
				{
					kEntityTemplage.m_fMGFogScale = float.Parse(kXmlElement.GetAttribute("MGFogScale"));
				}

				if(kXmlElement.HasAttribute("PrecacheSequence"))
				{
					string sPrecacheSequence = kXmlElement.GetAttribute("PrecacheSequence");
					string [] kPrecacheSequence = sPrecacheSequence.Split(new char[]{','});
					// Split keeps whitespace and empty entries, so "a, b" stores "a" and " b".
					kEntityTemplage.m_aPrecacheSequence = new List<string>(kPrecacheSequence);
				}
				
				if (kXmlElement.HasAttribute("ImpenetrableEntityType"))
				{
					string sImpenetrableEntityType = kXmlElement.GetAttribute("ImpenetrableEntityType");
					string[] strImpenetrableEntityTypeArray = sImpenetrableEntityType.Split(new char[]{','});
					foreach(string strElement in strImpenetrableEntityTypeArray)
					{
						// Each name is prefixed with the AssemblyCSharp namespace. Type.GetType
						// returns null for an unknown name, and that null is still added to the
						// list.
						Type kEntityType = Type.GetType(string.Format("AssemblyCSharp.{0}" , strElement));
						kEntityTemplage.m_aImpenetrableEntityType.Add(kEntityType);
					}
				}
				
				if (kXmlElement.HasAttribute("ShakeAbleType"))
				{
					string sShakeAbleType = kXmlElement.GetAttribute("ShakeAbleType");
					// Matched by member name, case-sensitively; an unknown name throws.
					kEntityTemplage.m_eShakeAbleType = (ShakeAbleType)Enum.Parse(typeof(ShakeAbleType), sShakeAbleType);
				}

				if(kXmlElement.HasAttribute("MGBuffID"))
				{
					string[] strBuffArray = kXmlElement.GetAttribute("MGBuffID").Split(new char[] { ',' });
					for(int i1 = 0; i1 < strBuffArray.Length; ++i1)
					{
						kEntityTemplage.m_uBuffIDList.Add(uint.Parse(strBuffArray[i1]));
					}
				}

				if (kXmlElement.HasAttribute("Card"))
				{
					kEntityTemplage.m_sCard = kXmlElement.GetAttribute("Card");
				}

				if (kXmlElement.HasAttribute("Portrait"))
				{
					kEntityTemplage.m_sPortrait = kXmlElement.GetAttribute("Portrait");
				}
				if (kXmlElement.HasAttribute("MPost"))
				{
					string strMPost = kXmlElement.GetAttribute("MPost");
					int nMPost = int.Parse(strMPost);
					// Casts the integer straight to MPost, which accepts any int, including values
					// with no named member.
					kEntityTemplage.m_ePost = (MPost)nMPost;				
				}
				if (kXmlElement.HasAttribute("FixedType"))
				{
					string sFixedType = kXmlElement.GetAttribute("FixedType");
					kEntityTemplage.m_eFixedType = (FixedType)Enum.Parse(typeof(FixedType), sFixedType);
				}
				if (kXmlElement.HasAttribute("DamageExplodeType"))
				{
					string strDamageExplodeTypes = kXmlElement.GetAttribute("DamageExplodeType");
					kEntityTemplage.m_aDamageExplodeType = ValueParser.ConvertStringToEnumSet<Damage_Type>(strDamageExplodeTypes);
				}

				if (kXmlElement.HasAttribute ("PetScale")) {
					string strPetScale = kXmlElement.GetAttribute("PetScale");
					kEntityTemplage.m_fPetScale = float.Parse(strPetScale);
				}

				if (kXmlElement.HasAttribute ("PetHeight")) {
					string strPetHeight = kXmlElement.GetAttribute("PetHeight");
					kEntityTemplage.m_fPetHeight = float.Parse(strPetHeight);
				}

				if (kXmlElement.HasAttribute ("PetCloudScale")) {
					string strPetHeight = kXmlElement.GetAttribute("PetCloudScale");
					kEntityTemplage.m_fCloudScale = float.Parse(strPetHeight);
				}
				if (kXmlElement.HasAttribute ("PetCloudOffset")) {
					string strPetHeight = kXmlElement.GetAttribute("PetCloudOffset");
					kEntityTemplage.m_fCloudOffset = float.Parse(strPetHeight);
				}
				if (kXmlElement.HasAttribute ("PetCloudHeight")) {
					string strPetHeight = kXmlElement.GetAttribute("PetCloudHeight");
					kEntityTemplage.m_fCloudHeight = float.Parse(strPetHeight);
				}

				// Registered only after every attribute has parsed. If a parse throws, a Player or
				// ItemEntity template may already be in the other tables but not in this one.
				m_kEntityTemplateTable[sName] = kEntityTemplage;
			}
		}
		
		public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable, List<string> aEntityTemplateNameInTheWorld)
		{
			// 在场景创建时, 只预缓存使用率满的Entity资源
			if(GameClient.Instance.p_kWorld.p_eWorldType == WorldType.DUNGEON)
			{
				// Only dungeon worlds get these templates; in any other world type nothing is
				// added.
				for(int i = 0; i < m_aDungeonUsefulEntityTemplate.Count; ++i)
				{
					this.m_aDungeonUsefulEntityTemplate[i].GetPrecacheResource(kPrecacheResourceTable);
					// Names are appended without a duplicate check, so calling this twice adds
					// them twice.
					aEntityTemplateNameInTheWorld.Add(this.m_aDungeonUsefulEntityTemplate[i].m_sName);
				}
			}
		}
		
		public EntityTemplate GetEntityTemplate(string sName)
		{
			// Returns null for an unknown name; GetPlayerTemplate does the same for an unknown
			// type.
			if (m_kEntityTemplateTable.ContainsKey(sName))
			{
				EntityTemplate ret = (EntityTemplate)m_kEntityTemplateTable[sName];
				return ret;
			}
			else
			{
				return null;
			}
		}

		public EntityTemplate GetPlayerTemplate(PlayerType ePlayerType)
		{
			if(m_kPlayerTemplateTable.ContainsKey(ePlayerType))
			{
				EntityTemplate kEntityTemplate = (EntityTemplate)m_kPlayerTemplateTable[ePlayerType];
				return kEntityTemplate;
			}
			else
			{
				return null;
			}
		}
		
		public PlayerType GetPlayerType(string sEntityTemplate)
		{
			foreach(KeyValuePair<PlayerType, EntityTemplate> kPair in m_kPlayerTemplateTable)
			{
				if(kPair.Value.m_sName == sEntityTemplate)
				{
					return kPair.Key;
				}
			}
			// Linear scan over player templates. When no player template has that name,
			// PlayerType.FENCER is returned, so a miss cannot be told apart from a real FENCER
			// template.
			return PlayerType.FENCER;
		}
		
		/// <summary>
		///  获得<类型, EntityTemplate模板名和NPC模板名> 表
		/// </summary>
		public Dictionary<string, KeyValuePair<string, string>> GetSchoolTypeEntityTemplateTable()
		{
			Dictionary<string, KeyValuePair<string, string>> kSchoolTypeTable = new Dictionary<string, KeyValuePair<string, string>>();
			
			// 枚举所有Template模板, 并输出类型
			foreach(KeyValuePair<string, EntityTemplate> kPair in this.m_kEntityTemplateTable)
			{
				if(kPair.Value.m_sEntityType == "Monster")
				{
					// Only Monster templates are considered; their PropertySetID, cast to uint,
					// selects the monster data.
					MonsterData kMonsterTemplate = Singleton<MonsterDataFactory>.Instance.GetMonsterTemplet((uint)kPair.Value.m_nPropertySetID);
					
					DynamicAttribute kSchoolType = kMonsterTemplate.GetAttribute("schooltype");
					// Monsters without a schooltype attribute are left out of the table.
					if(kSchoolType != null)
					{
						string sSchoolType = kSchoolType.AttributeValue.AsString();
						DynamicAttribute kNameDA = kMonsterTemplate.GetAttribute("name");
						string sMonsterName = kNameDA.AttributeValue.AsString();
						// Keyed by school type, so when several monsters share one, the entry
						// enumerated last wins. The value pairs the template name with the
						// monster's name attribute.
						kSchoolTypeTable[sSchoolType] = new KeyValuePair<string, string>(kPair.Key, sMonsterName);
					}
				}
			}
			return kSchoolTypeTable;
		}
	}
}
