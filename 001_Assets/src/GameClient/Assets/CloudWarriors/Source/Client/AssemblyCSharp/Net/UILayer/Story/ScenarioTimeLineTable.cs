/*
 * Parses story timelines from XML text and hands out ScenarioTimeLine instances. Each root child
 * element is one timeline. An element named GenericScenarioTerm becomes the fallback; any other
 * element is keyed by a ScenarioTerm built from its WorldID and optional TaskID. A timeline's
 * child elements are time nodes, and each node owns a directive list built from a ScenarioState
 * preset plus nested directive elements, which ReadScenarioLineDirective reads recursively.
 * GetEligibleScenarioTimeLine returns a keyed timeline or, when the dialogue table allows, the
 * generic one.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
	public class ScenarioTimeLineTable : DataTableBase
	{
		private Dictionary<ScenarioTerm, ScenarioTimeLineValue> m_kScenarioTimeLineTable = new Dictionary<ScenarioTerm, ScenarioTimeLineValue>();
		private ScenarioTimeLineValue m_kGenericScenarioTimeLineValue;

		public ScenarioTimeLineTable()
		{
		}

		public override void Init(string sFileName)
		{
			XmlDocument kXmlDocument = new XmlDocument();
			kXmlDocument.LoadXml(sFileName);

			XmlElement kXMLTop = kXmlDocument.DocumentElement;

			for (int i = 0; i < kXMLTop.ChildNodes.Count; ++i) {
				XmlElement kXMLScenarioTimeLine = kXMLTop.ChildNodes[i] as XmlElement;
				if (kXMLScenarioTimeLine == null) {
					continue;
				}

				ScenarioTimeLineValue kScenarioTimeLineValue = new ScenarioTimeLineValue();
				if (kXMLScenarioTimeLine.Name == "GenericScenarioTerm") {
					// A second GenericScenarioTerm element replaces the first.
					m_kGenericScenarioTimeLineValue = kScenarioTimeLineValue;
				}
				else {
					ScenarioTerm kScenarioTerm = new ScenarioTerm();
					{
						string sWorldID = kXMLScenarioTimeLine.GetAttribute("WorldID");
						// WorldID is parsed without a presence check, while TaskID is optional.
						kScenarioTerm.m_uWorldID = UInt32.Parse(sWorldID);
					}
					if (kXMLScenarioTimeLine.HasAttribute("TaskID")) {
						string sTaskID = kXMLScenarioTimeLine.GetAttribute("TaskID");
						kScenarioTerm.m_uTaskID = UInt32.Parse(sTaskID);
					}
					m_kScenarioTimeLineTable[kScenarioTerm] = kScenarioTimeLineValue;
				}

				for (int j = 0; j < kXMLScenarioTimeLine.ChildNodes.Count; ++j) {
					XmlElement kXMLTimeNode = kXMLScenarioTimeLine.ChildNodes[j] as XmlElement;
					if (kXMLTimeNode == null) {
						continue;
					}

					// Each element gets a fresh node object. ScenarioTimeNode does not override
					// Equals, so nodes are keyed by reference and two nodes with equal Time never
					// clash here.
					ScenarioTimeNode kScenarioTimeNode = new ScenarioTimeNode();
					{
						if (kXMLTimeNode.HasAttribute("Time")) {
							string sTime = kXMLTimeNode.GetAttribute("Time");
							// Parsed with the thread's current culture.
							kScenarioTimeNode.m_fTime = float.Parse(sTime);
						}

						if (kXMLTimeNode.HasAttribute("Key")) {
							string sKey = kXMLTimeNode.GetAttribute("Key");
							// Keys are split on commas without trimming, so "a, b" yields "a" and
							// " b".
							string[] aKey = sKey.Split(new char[]{','});
							kScenarioTimeNode.m_aTimeKey = new List<string>(aKey);
						}
					}

					List<ScenarioLineDirective> aScenarioLineDirective = new List<ScenarioLineDirective>();

					// The list is stored before it is filled; later additions still show through
					// the shared reference.
					kScenarioTimeLineValue.m_kScenarioLineDirectiveTable[kScenarioTimeNode] = aScenarioLineDirective;

					if (kXMLTimeNode.HasAttribute("ScenarioState")) {
						string sState = kXMLTimeNode.GetAttribute("ScenarioState");
						// Upper-casing lets the attribute be written in any case.
						ScenarioState eState = (ScenarioState)Enum.Parse(typeof(ScenarioState), sState.ToUpper());

						// Preset directives are added before the node's own child directives, so
						// they run first in the group.
						if (eState == ScenarioState.BEGIN) {
							ScenarioLineDirective kScenarioLineDirective = new ScenarioLineDirective();
							kScenarioLineDirective.m_sExecute = "SetAbleControlMove";
							kScenarioLineDirective.m_aArgument.Add("False");
							aScenarioLineDirective.Add(kScenarioLineDirective);

							kScenarioLineDirective = new ScenarioLineDirective();
							kScenarioLineDirective.m_sExecute = "PauseAI";
							aScenarioLineDirective.Add(kScenarioLineDirective);
						}
						else if (eState == ScenarioState.END) {
							ScenarioLineDirective kScenarioLineDirective = new ScenarioLineDirective();
							kScenarioLineDirective.m_sExecute = "SetAbleControlMove";
							kScenarioLineDirective.m_aArgument.Add("True");
							aScenarioLineDirective.Add(kScenarioLineDirective);

							kScenarioLineDirective = new ScenarioLineDirective();
							kScenarioLineDirective.m_sExecute = "ResumeAI";
							aScenarioLineDirective.Add(kScenarioLineDirective);
						}
					}

					for (int k = 0; k < kXMLTimeNode.ChildNodes.Count; ++k) {
						XmlElement kXMLScenarioLineDirective = kXMLTimeNode.ChildNodes[k] as XmlElement;
						if (kXMLScenarioLineDirective == null) {
							continue;
						}

						ScenarioLineDirective kScenarioLineDirective = ReadScenarioLineDirective(kXMLScenarioLineDirective);

						aScenarioLineDirective.Add(kScenarioLineDirective);
					}
				}
			}
		}

		private ScenarioLineDirective ReadScenarioLineDirective(XmlElement kXmlElement)
		{
			ScenarioLineDirective kScenarioLineDirective = new ScenarioLineDirective();
			if (kXmlElement.HasAttribute("Execute")) {
				kScenarioLineDirective.m_sExecute = kXmlElement.GetAttribute("Execute");
			}
			if (kXmlElement.HasAttribute("Argument")) {
				string sArgument = kXmlElement.GetAttribute("Argument");
				string[] aArgument = sArgument.Split(new char[]{','});
				// The comma-split arguments replace the whole argument list.
				kScenarioLineDirective.m_aArgument = new List<string>(aArgument);
			}

			for (int i = 0; i < kXmlElement.ChildNodes.Count; ++i) {
				XmlElement kChildElement = kXmlElement.ChildNodes[i] as XmlElement;
				if (kChildElement == null) {
					continue;
				}

				// Only children that carry Result become follow-ups, grouped by result string. For
				// example, two children with Result="1" both run when the directive's result is 1.
				if (kChildElement.HasAttribute("Result")) {
					string sResult = kChildElement.GetAttribute("Result");
					ScenarioLineDirective kNextScenarioLineDirective = ReadScenarioLineDirective(kChildElement);

					if (!kScenarioLineDirective.m_kResultScenarioLineDirectiveTable.ContainsKey(sResult)) {
						kScenarioLineDirective.m_kResultScenarioLineDirectiveTable[sResult] = new List<ScenarioLineDirective>();
					}
					List<ScenarioLineDirective> aNextScenarioLineDirective = kScenarioLineDirective.m_kResultScenarioLineDirectiveTable[sResult];
					aNextScenarioLineDirective.Add(kNextScenarioLineDirective);
				}
			}

			return kScenarioLineDirective;
		}

		public ScenarioTimeLine GetEligibleScenarioTimeLine(ScenarioTerm kScenarioTerm)
		{
			var kAllPairs = m_kScenarioTimeLineTable.GetEnumerator();
			while (kAllPairs.MoveNext()) {
				if (kScenarioTerm.Equals(kAllPairs.Current.Key)) {
					// Each call builds a new ScenarioTimeLine with its own clock and key state
					// over the shared value.
					ScenarioTimeLineValue kScenarioTimeLineValue = m_kScenarioTimeLineTable[kAllPairs.Current.Key];
					ScenarioTimeLine kScenarioTimeLine = new ScenarioTimeLine(kScenarioTimeLineValue);
					return kScenarioTimeLine;
				}
			}

			DialogueTable kDialogueTable = Singleton<DataTableMgr>.Instance.GetDataTable<DialogueTable>(DataTableName.DIALOGUE_TABLE);
			SceneDialogue kSceneDialogue = kDialogueTable.GetSceneDialogue(kScenarioTerm.m_uWorldID);
			// The fallback needs a scene dialogue for the world whose TaskId equals the term's
			// task ID; otherwise null is returned.
			if (kSceneDialogue != null && kSceneDialogue.TaskId == kScenarioTerm.m_uTaskID) {
				ScenarioTimeLine kScenarioTimeLine = new ScenarioTimeLine(m_kGenericScenarioTimeLineValue);
				return kScenarioTimeLine;
			}

			return null;
		}
	}
}
