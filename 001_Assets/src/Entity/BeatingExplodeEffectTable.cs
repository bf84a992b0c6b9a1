/*
 * Parses the beating explode XML into three lookups: effect groups per sender key (attacker type
 * and damage types), effect groups per named behave type, and one death effect shared by CRIT and
 * EXPOSEARMORANDCRIT. Init must run before any getter. Beatener.Disappear reads the death effect,
 * and GetPrecacheResource gathers every resource path from all three. Each group table is a list
 * of lists, with one inner list per child element of a table entry.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System;

namespace AssemblyCSharp
{
	public class BeatingExplodeEffectTable:DataTableBase
	{
		/// <summary>
		/// Only CRIT and EXPOSEARMORANDCRIT ever get entries, both pointing at the same value.
		/// </summary>
		public Dictionary<Damage_Type,BeatingExplodeEffectValue> m_kDieExplodeEffectTable = new Dictionary<Damage_Type,BeatingExplodeEffectValue>();
		Dictionary<BeatingSenderTypeValue, List<List<BeatingExplodeEffectValue>>> m_kBeatingExplodeEffectTable = new Dictionary<BeatingSenderTypeValue, List<List<BeatingExplodeEffectValue>>>();
		Dictionary<string, List<List<BeatingExplodeEffectValue>>> m_kBeatingBehaveExplodeEffectTable = new Dictionary<string, List<List<BeatingExplodeEffectValue>>>();
		List<string> m_aSenderKeyType = new List<string>();
		
		public BeatingExplodeEffectTable()
		{
			m_aSenderKeyType.Add("EntityType");
			m_aSenderKeyType.Add("DamageType");
		}
		
		/// <summary>
		/// Null for any damage type without an entry, which sends Beatener.Disappear to its
		/// fade-out branch.
		/// </summary>
		public BeatingExplodeEffectValue GetDieExplodeEffect(Damage_Type eDamageType)
		{
			if(m_kDieExplodeEffectTable.ContainsKey(eDamageType))
			{
				return m_kDieExplodeEffectTable[eDamageType];
			}
			return null;
		}
		
		/// <summary>
		/// EntityType resolves case-insensitively inside the AssemblyCSharp namespace; an unknown
		/// name becomes null instead of throwing, turning the key into an any-attacker key.
		/// DamageType fills the damage list, which stays empty when the attribute is absent.
		/// </summary>
		private BeatingSenderTypeValue GetSenderType( XmlElement kXmlElement )
		{
			BeatingSenderTypeValue kBeatingSenderTypeValue = new BeatingSenderTypeValue();
			
			if(kXmlElement.HasAttribute("EntityType"))
			{
				string sAttackerType = kXmlElement.GetAttribute("EntityType");
				kBeatingSenderTypeValue.m_kAttackerType = Type.GetType("AssemblyCSharp." + sAttackerType, false, true);
			}
			
			if(kXmlElement.HasAttribute("DamageType"))
			{
				string sDamageType = kXmlElement.GetAttribute("DamageType");
				ValueParser.ConvertStringToEnumSet<Damage_Type>(sDamageType, kBeatingSenderTypeValue.m_eDamageType);
			}
			
			return kBeatingSenderTypeValue;
		}
		
		/// <summary>
		/// Falls back to an empty list with a logged error; GetEligibleValue yields null only when
		/// no SenderTypeTable entry was loaded.
		/// </summary>
		public List<List<BeatingExplodeEffectValue>> GetBeatingExplodeEffectValue(System.Type kAttackerEntityType,Damage_Type eDamageType)
		{
			List<List<BeatingExplodeEffectValue>> aABeatingExplodeEffectValue = BeatingSenderTypeValue.GetEligibleValue<List<List<BeatingExplodeEffectValue>>>(m_kBeatingExplodeEffectTable,kAttackerEntityType,eDamageType);
			if(aABeatingExplodeEffectValue == null)
			{
				Debug.LogError(string.Format("爆点{0}不存在",kAttackerEntityType.ToString()));
				aABeatingExplodeEffectValue = new List<List<BeatingExplodeEffectValue>>();
			}
			
			return aABeatingExplodeEffectValue;
		}
		
		/// <summary>
		/// Unlike the typed overload, an unknown behave type gives null.
		/// </summary>
		public List<List<BeatingExplodeEffectValue>> GetBeatingExplodeEffectValue(string sType)
		{
			if(m_kBeatingBehaveExplodeEffectTable.ContainsKey(sType))
			{
                return m_kBeatingBehaveExplodeEffectTable[sType];
			}
			return null;
		}
		
		/// <summary>
		/// Every resource path is marked INSTANCE_BEFORE_DELETE; paths shared by several entries
		/// collapse into one key.
		/// </summary>
		public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
		{
			foreach(List<List<BeatingExplodeEffectValue>> aABeatingExplodeEffectValue in m_kBeatingExplodeEffectTable.Values)
			{
				foreach(List<BeatingExplodeEffectValue> aBeatingExplodeEffectValue in aABeatingExplodeEffectValue)
				{
					foreach(BeatingExplodeEffectValue kBeatingExplodeEffectValue in aBeatingExplodeEffectValue)
					{
						kPrecacheResourceTable[kBeatingExplodeEffectValue.m_sResource] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
					}
				}
			}
			
			foreach(List<List<BeatingExplodeEffectValue>> aABeatingExplodeEffectValue in m_kBeatingBehaveExplodeEffectTable.Values)
			{
				foreach(List<BeatingExplodeEffectValue> aBeatingExplodeEffectValue in aABeatingExplodeEffectValue)
				{
					foreach(BeatingExplodeEffectValue kBeatingExplodeEffectValue in aBeatingExplodeEffectValue)
					{
						kPrecacheResourceTable[kBeatingExplodeEffectValue.m_sResource] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
					}
				}
			}
			
			foreach(BeatingExplodeEffectValue kBeatingExplodeEffectValue in m_kDieExplodeEffectTable.Values)
			{
				kPrecacheResourceTable[kBeatingExplodeEffectValue.m_sResource] = AfterPrecacheOperateType.INSTANCE_BEFORE_DELETE;
			}
		}
		
		/// <summary>
		/// The argument is parsed as XML text by LoadXml, and a null XmlResolver keeps external
		/// DTDs and entities from being fetched. Child elements other than the three known names
		/// are skipped.
		/// </summary>
		public override void Init(string sFileName)
		{
			base.Init(sFileName);
			
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
            xmldoc.LoadXml(sFileName);
			XmlElement root = xmldoc.DocumentElement;	
			
			foreach (XmlNode xnd in root.ChildNodes) 
			{
				XmlElement xe = xnd as XmlElement;
				if(xe == null)
				{
				}
				
				else if (xe.Name == "SenderTypeTable") 
				{	
					BeatingSenderTypeValue kBeatingSenderTypeValue = GetSenderType( xe );
					List<List<BeatingExplodeEffectValue>>  aABeatingExplodeEffectValue = new List<List<BeatingExplodeEffectValue>>();
	                m_kBeatingExplodeEffectTable[kBeatingSenderTypeValue] = aABeatingExplodeEffectValue;
					
					ReadSetting(xe,aABeatingExplodeEffectValue);
				}
				
				else if (xe.Name == "BeatingBehaveTable") 
				{	
					string sBehaveType = xe.GetAttribute("Type");
					List<List<BeatingExplodeEffectValue>>  aABeatingExplodeEffectValue = new List<List<BeatingExplodeEffectValue>>();
	                // A repeated Type attribute replaces the earlier groups.
	                m_kBeatingBehaveExplodeEffectTable[sBehaveType] = aABeatingExplodeEffectValue;
					
					ReadSetting(xe,aABeatingExplodeEffectValue);
				}
				
				else if (xe.Name == "DieExplodeEffect") 
				{
					BeatingExplodeEffectValue kBeatingExplodeEffectValue = new BeatingExplodeEffectValue();
					kBeatingExplodeEffectValue.m_sResource = xe.GetAttribute("Resource");
					kBeatingExplodeEffectValue.m_fLifeTime = float.Parse(xe.GetAttribute("LifeTime"));
					// Each DieExplodeEffect element overwrites both entries, so the last one in
					// the file wins.
					m_kDieExplodeEffectTable[Damage_Type.CRIT] = kBeatingExplodeEffectValue;
					m_kDieExplodeEffectTable[Damage_Type.EXPOSEARMORANDCRIT] = kBeatingExplodeEffectValue;
				}
			}
		}
		
		/// <summary>
		/// Each child element of the entry becomes one group, and each element inside that child
		/// becomes one effect value; two children holding two and one elements give groups of two
		/// and one.
		/// </summary>
		void ReadSetting(System.Xml.XmlElement kXmlElement, List<List<BeatingExplodeEffectValue>> aABeatingExplodeEffectValue)
		{
			foreach (XmlNode xnd in kXmlElement.ChildNodes) 
			{
				XmlElement xe = xnd as XmlElement;
				if(xe == null)
				{
				}
				
				else
				{
					List<BeatingExplodeEffectValue> aBeatingExplodeEffectValue = new List<BeatingExplodeEffectValue>();
					aABeatingExplodeEffectValue.Add(aBeatingExplodeEffectValue);
					foreach (XmlNode xnd3 in xe.ChildNodes) 
					{
						XmlElement xe3 = xnd3 as XmlElement;
						if(xe3 == null)
						{
						}
						
						else
						{
							BeatingExplodeEffectValue kBeatingExplodeEffectValue = new BeatingExplodeEffectValue();
							kBeatingExplodeEffectValue.m_sResource = xe3.GetAttribute("Resource");
							if(xe3.HasAttribute("AngleRange"))
							{
								string sAngleRange = xe3.GetAttribute("AngleRange");
								string[] aAngleRange = sAngleRange.Split(new char[]{','});
								// A range must be exactly two comma-separated numbers, e.g.
								// "0,90"; any other count keeps the defaults (angle 0 and 0, scale
								// 1 and 1).
								if(aAngleRange.Length == 2)
								{
									kBeatingExplodeEffectValue.m_fMinAngle = float.Parse(aAngleRange[0]);
									kBeatingExplodeEffectValue.m_fMaxAngle = float.Parse(aAngleRange[1]);
								}
							}
							if(xe3.HasAttribute("ScaleRange"))
							{
								string sScaleRange = xe3.GetAttribute("ScaleRange");
								string[] aScaleRange = sScaleRange.Split(new char[]{','});
								if(aScaleRange.Length == 2)
								{
									kBeatingExplodeEffectValue.m_fMinScale = float.Parse(aScaleRange[0]);
									kBeatingExplodeEffectValue.m_fMaxScale = float.Parse(aScaleRange[1]);
								}
							}
							if(xe3.HasAttribute("XOffset"))
							{
								string sXOffset = xe3.GetAttribute("XOffset");
								kBeatingExplodeEffectValue.m_fXOffset = float.Parse(sXOffset);
							}
							if(xe3.HasAttribute("ScaleType"))
							{
								string sScaleType = xe3.GetAttribute("ScaleType");
								// Enum.Parse is case-sensitive here and throws on an unknown
								// ScaleType name.
								kBeatingExplodeEffectValue.m_eScaleType = (ScaleType)System.Enum.Parse(typeof(ScaleType),sScaleType);
							}
							// LifeTime is read with no HasAttribute guard, so an effect element
							// without it makes float.Parse throw and halts Init.
							string sLifeTime = xe3.GetAttribute("LifeTime");
							
							kBeatingExplodeEffectValue.m_fLifeTime = float.Parse(sLifeTime);
							aBeatingExplodeEffectValue.Add(kBeatingExplodeEffectValue);
	                    }
					}
				}
			}
		}
    }
}
