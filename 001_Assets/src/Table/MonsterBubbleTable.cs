/*
 * Holds monster speech-bubble settings read from XML. The root attributes give life, minimum and
 * maximum durations and a default text. Each child element maps one or more comma-separated types
 * to a text, optionally with a voice. GetMonsterBubbleText falls back to the default text, and
 * GetMonsterVoice looks voices up by bubble text.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class MonsterBubbleTable : DataTableBase
	{
		public float m_fLifeDuration;
		/// <summary>
		/// Init replaces these starting values, because it parses MinDuration and MaxDuration
		/// unconditionally. A missing attribute reads as an empty string, and float.Parse then
		/// throws.
		/// </summary>
		public float m_fMinDuration = 20.0f;
		public float m_fMaxDuration =  50.0f;
		string m_sDefaultText = string.Empty;
		
		Dictionary<string, string> m_kMonsterBubbleTable = new Dictionary<string, string>();
		Dictionary<string, string> m_kMonsterVoiceTable = new Dictionary<string, string>();
		
		public MonsterBubbleTable():base(){}

        public override void Init(string content)
        {
            base.Init(content);
			
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(content);
			
			XmlElement scrollFullScreenElement = xmlDoc.DocumentElement;
			
			string strLifeDuration = scrollFullScreenElement.GetAttribute("LifeDuration");
			m_fLifeDuration = float.Parse(strLifeDuration);

            string minDuration = scrollFullScreenElement.GetAttribute("MinDuration");
            m_fMinDuration = float.Parse(minDuration);

            string maxDuration = scrollFullScreenElement.GetAttribute("MaxDuration");
            m_fMaxDuration = float.Parse(maxDuration);
			
			m_sDefaultText = scrollFullScreenElement.GetAttribute("DefaultText");
			
			for(int i = 0; i < scrollFullScreenElement.ChildNodes.Count; ++i)
			{
				XmlElement childElement = scrollFullScreenElement.ChildNodes[i] as XmlElement;
				if(childElement == null)
					continue;
				string strText = childElement.GetAttribute("Text");
				string strType = childElement.GetAttribute("Type");
				// Type "1,2" with Text "Hi" maps both "1" and "2" to "Hi". Split does not trim, so
				// "1, 2" produces the key " 2". A later child with the same type overwrites the
				// earlier text.
				string[] typeList = strType.Split(',');
				for(int j = 0; j < typeList.Length; ++j)
				{
					m_kMonsterBubbleTable[typeList[j]] = strText;
				}
				if (childElement.HasAttribute("Voice"))
				{
					string strVoice = childElement.GetAttribute("Voice");
					// The voice is keyed by bubble text, not by type, so children that share a
					// text end up with the last voice read.
					m_kMonsterVoiceTable[strText] = strVoice;
				}
			}
		}
		
		public string GetMonsterBubbleText(string sType)
		{
			if(m_kMonsterBubbleTable.ContainsKey(sType))
			{
				string strReturn = m_kMonsterBubbleTable[sType];
				return strReturn;
			}
			return m_sDefaultText;
		}
		
		public string GetMonsterVoice(string sType)
		{
			if(m_kMonsterVoiceTable.ContainsKey(sType))
			{
				string strReturn = m_kMonsterVoiceTable[sType];
				return strReturn;
			}
			return string.Empty;
		}
	}
}
