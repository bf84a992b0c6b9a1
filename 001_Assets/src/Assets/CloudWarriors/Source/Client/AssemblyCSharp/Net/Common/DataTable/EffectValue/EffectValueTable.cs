/*
 * Loads effect settings from XML text and serves them by name. Init reads two sections. In
 * TransferEffectTable, each child element is a named template whose own child elements each become
 * one EffectValue. In SizeTable, each child element becomes a named EffectSizeDefine. ParseXML
 * builds a template's list, and ParseXML2 builds one entry by applying its attributes over the
 * constructor defaults. GetEffectValue and GetEffectSize look names up, and GetEffectValue falls
 * back to the template named Default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
	public class EffectValueTable : DataTableBase
	{
		/// <summary>
		/// Maps a template name to its effect entries in order. A later template with the same name
		/// replaces the earlier list.
		/// </summary>
		private Dictionary<string, List<EffectValue>> m_kEffectValueTable = new Dictionary<string, List<EffectValue>>();
		private Dictionary<string, EffectSizeDefine> m_kEffectSizeDefineTable = new Dictionary<string, EffectSizeDefine>();

		public EffectValueTable()
		{
		}

		public override void Init(string sFileName)
		{
			var kXmlDocument = new XmlDocument();
			// LoadXml parses the argument as XML text, not as a path to open.
			kXmlDocument.LoadXml(sFileName);

			var kXmlElement = kXmlDocument.DocumentElement;
			var kTransferEffectTable = kXmlElement["TransferEffectTable"];

			for (int i = 0; i < kTransferEffectTable.ChildNodes.Count; ++ i) {
				var kXmlTemplate = kTransferEffectTable.ChildNodes[i] as XmlElement;
				// Comments, whitespace and text nodes are skipped, so only elements count as
				// templates.
				if (kXmlTemplate == null) {
					continue;
				}
				ParseXML(kXmlTemplate);
			}

			{
				var kSizeTable= kXmlElement["SizeTable"];
				for (int i = 0; i < kSizeTable.ChildNodes.Count; ++ i) {
					var kSizeDefine = kSizeTable.ChildNodes[i] as XmlElement;
					if (kSizeDefine == null) {
						continue;
					}
					string sName = kSizeDefine.GetAttribute("Name");

					EffectSizeDefine kEffectSizeDefine = new EffectSizeDefine();

					// A missing XLength or YRange keeps the EffectSizeDefine defaults, 0 and
					// Vector2.zero.
					if (kSizeDefine.HasAttribute("XLength")) {
						string sXLength = kSizeDefine.GetAttribute("XLength");

						kEffectSizeDefine.m_fXLength = float.Parse(sXLength, CultureInfo.InvariantCulture);
					}

					if (kSizeDefine.HasAttribute("YRange")) {
						string sYRange = kSizeDefine.GetAttribute("YRange");

						kEffectSizeDefine.m_kYRange = ValueParser.ConvertStringToVector2(sYRange);
					}


					// This is an indexer assignment, so a duplicate Name keeps the last
					// definition.
					m_kEffectSizeDefineTable[sName] = kEffectSizeDefine;
				}
			}		
		}

		/// <summary>
		/// Returns null when the name has no size definition, so callers must check the result.
		/// </summary>
		public EffectSizeDefine GetEffectSize(string sEntityTemplateName)
		{
			if (m_kEffectSizeDefineTable.ContainsKey(sEntityTemplateName)) {
				return m_kEffectSizeDefineTable[sEntityTemplateName];
			}
			return null;
		}

		public List<EffectValue> GetEffectValue(string sEntityTemplateName)
		{
			if (m_kEffectValueTable.ContainsKey(sEntityTemplateName)) {
				return m_kEffectValueTable[sEntityTemplateName];
			}
			// Unknown names get the Default template's list. If no template named Default was
			// loaded, this indexer throws KeyNotFoundException. The same list instance is returned
			// on every call, so a change made by one caller is seen by later callers.
			return m_kEffectValueTable["Default"];
		}

		private void ParseXML(XmlElement kXmlElement)
		{
			string sName = kXmlElement.GetAttribute("Name");

			List<EffectValue> aEffectValues = new List<EffectValue>();

			for (int i = 0; i < kXmlElement.ChildNodes.Count; ++i) {
				XmlElement kXmlPartDefine = kXmlElement.ChildNodes[i] as XmlElement;
				if (kXmlPartDefine == null) {
					continue;
				}
				// Each child element becomes one entry, and entries stay in document order.
				EffectValue kEffectValue = ParseXML2(kXmlPartDefine);
				aEffectValues.Add(kEffectValue);
			}

			m_kEffectValueTable[sName] = aEffectValues;
		}

		private EffectValue ParseXML2(XmlElement kXmlElement)
		{
			// Passing true marks the entry as effective. Any attribute left out keeps its
			// constructor default; for example, TimeLength stays 2.0.
			EffectValue kEffectValue = new EffectValue(true);
			if (kXmlElement.HasAttribute("ShaderEffectMode")) {
				string sShaderEffectMode = kXmlElement.GetAttribute("ShaderEffectMode");
				// Enum.Parse is case-sensitive here, so the attribute must match a
				// ShaderEffectMode member name exactly.
				kEffectValue.m_eShaderEffectMode = (ShaderEffectMode)Enum.Parse(typeof(ShaderEffectMode), sShaderEffectMode);
			}
			if (kXmlElement.HasAttribute("TimeLength")) {
				string sTimeLength = kXmlElement.GetAttribute("TimeLength");
				// Numbers are parsed with InvariantCulture, so a dot is the decimal separator
				// whatever the device locale.
				kEffectValue.m_fTimeLength = float.Parse(sTimeLength, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("DivideSize")) {
				string sDivideSize = kXmlElement.GetAttribute("DivideSize");
				kEffectValue.m_kDivideSize = ValueParser.ConvertStringToVector4(sDivideSize);
			}
			if (kXmlElement.HasAttribute("NoiseScale")) {
				string sNoiseScale = kXmlElement.GetAttribute("NoiseScale");
				kEffectValue.m_fNoiseScale = float.Parse(sNoiseScale, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("WaveAmplitude")) {
				string sWaveAmplitude = kXmlElement.GetAttribute("WaveAmplitude");
				kEffectValue.m_fWaveAmplitude = float.Parse(sWaveAmplitude, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("WaveFrequency")) {
				string sWaveFrequency = kXmlElement.GetAttribute("WaveFrequency");
				kEffectValue.m_fWaveFrequency = float.Parse(sWaveFrequency, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("Angle")) {
				string sAngle = kXmlElement.GetAttribute("Angle");
				kEffectValue.m_fAngle = float.Parse(sAngle, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("AlterOverlapTime")) {
				string sAlterOverlapTime = kXmlElement.GetAttribute("AlterOverlapTime");
				kEffectValue.m_fAlterOverlapTime = float.Parse(sAlterOverlapTime, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("SliderScale")) {
				string sSliderScale = kXmlElement.GetAttribute("SliderScale");
				kEffectValue.m_fSliderScale = float.Parse(sSliderScale, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("ExplodeLength")) {
				string sExplodeLength = kXmlElement.GetAttribute("ExplodeLength");
				kEffectValue.m_fExplodeLength = float.Parse(sExplodeLength, CultureInfo.InvariantCulture);
			}

			if (kXmlElement.HasAttribute("XCenterOffset")) {
				string sXCenterOffset = kXmlElement.GetAttribute("XCenterOffset");
				kEffectValue.m_fXCenterOffset = float.Parse(sXCenterOffset, CultureInfo.InvariantCulture);
			}
			if (kXmlElement.HasAttribute("YCenterOffset")) {
				string sYCenterOffset = kXmlElement.GetAttribute("YCenterOffset");
				kEffectValue.m_fYCenterOffset = float.Parse(sYCenterOffset, CultureInfo.InvariantCulture);
			}

			if (kXmlElement.HasAttribute("Progress")) {
				string sProgress = kXmlElement.GetAttribute("Progress");

				kEffectValue.m_kProgressTable = new SortedDictionary<float, float>();

				// Progress is a comma-separated list of time:value pairs. For example,
				// "0.5:0.2,2:1" maps time 0.5 to 0.2 and time 2 to 1, kept sorted by time. A
				// repeated time keeps its last value, and a pair without a colon throws
				// IndexOutOfRangeException.
				string[] aProgress = sProgress.Split(new char[]{','});
				for (int i = 0; i < aProgress.Length; ++ i) {
					string[] aTimeAndProgress = aProgress[i].Split(new char[]{':'});
					float fTime = float.Parse(aTimeAndProgress[0], CultureInfo.InvariantCulture);
					float fProgress = float.Parse(aTimeAndProgress[1], CultureInfo.InvariantCulture);

					kEffectValue.m_kProgressTable[fTime] = fProgress;
				}
			}
			return kEffectValue;
		}
	}
}
