/*
 * Parses world and chapter definitions from XML text into lookup tables. Each World element,
 * whether top-level or nested in a Chapter, becomes a WorldValue keyed by its ID, along with the
 * scene file names for its scene ID range. Chapter elements also record the sorted world IDs they
 * contain, which GetChapterID searches in reverse. After parsing, Init pairs each easy dungeon
 * with its elite counterpart. A lookup by a missing world ID logs and falls back to null or an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
	public class GlobalTable : DataTableBase
	{
		/// <summary>
		/// Maps world ID to its parsed definition; ReadWorldXmlElement writes here, and a repeated
		/// ID overwrites the earlier entry.
		/// </summary>
		private Dictionary<uint, WorldValue> m_kWorldValueTable = new Dictionary<uint, WorldValue>();

		/// <summary>
		/// Maps chapter number to the ascending world IDs parsed inside that chapter.
		/// </summary>
		private Dictionary<uint, List<uint>> m_kChapterDungeonIDTable = new Dictionary<uint, List<uint>>();

		/// <summary>
		/// Maps world ID to scene file names, one per scene ID in the inclusive range; it is
		/// public, so callers can change it directly.
		/// </summary>
		public Dictionary<uint, List<string>> m_kWorldSceneFileTable = new Dictionary<uint, List<string>>();

		public Dictionary<uint, WorldValue> p_kWorldValueTable
		{
			get
			{
				return m_kWorldValueTable;
			}
		}

		public Dictionary<uint, List<uint>> p_kChapterDungeonIDTable
		{
			get
			{
				return m_kChapterDungeonIDTable;
			}
		}

		/// <summary>
		/// Linear search over every chapter's list; returns the first chapter whose list holds the
		/// ID, or 0 when none does, so a miss can't be told apart from a chapter numbered 0.
		/// </summary>
		public uint GetChapterID(uint uDungeonID)
		{
			Dictionary<uint, List<uint>>.Enumerator enumerator = m_kChapterDungeonIDTable.GetEnumerator();
			while (enumerator.MoveNext())
			{
				foreach (uint item in enumerator.Current.Value)
				{
					if (uDungeonID == item)
					{
						return enumerator.Current.Key;
					}
				}
			}
			return 0u;
		}

		public override void Init(string sFileName)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// LoadXml parses the argument as XML text, not as a path, so the caller must pass the
			// document content.
			xmlDocument.LoadXml(sFileName);
			XmlElement documentElement = xmlDocument.DocumentElement;
			XmlNodeList childNodes = documentElement.ChildNodes;
			foreach (XmlNode node in childNodes)
			{
				XmlElement iter = node as XmlElement;
				if (!(iter == null))
				{
					if (iter.Name == "Chapter")
					{
						// Number must parse as uint or uint.Parse throws; the chapter's
						// SceneFileFolder is prefixed to each child world's own folder.
						string attribute = iter.GetAttribute("Number");
						string attribute2 = iter.GetAttribute("SceneFileFolder");
						uint num = uint.Parse(attribute);
						List<uint> list = new List<uint>();
						// A repeated chapter number replaces the earlier list, though the worlds
						// it read stay in the world tables.
						m_kChapterDungeonIDTable[num] = list;
						XmlNodeList childNodes2 = iter.ChildNodes;
						foreach (XmlNode node2 in childNodes2)
						{
							XmlElement iter2 = node2 as XmlElement;
							// Every child element is read as a world, whatever its tag name.
							if (!(iter2 == null))
							{
								List<string> list2 = new List<string>();
								uint num2 = ReadWorldXmlElement(list2, iter2, attribute2);
								list.Add(num2);
								m_kWorldSceneFileTable[num2] = list2;
							}
						}
						// Sorted so that readers of the chapter table see world IDs in ascending
						// order, regardless of XML order.
						list.Sort();
					}
					else if (iter.Name == "World")
					{
						List<string> list3 = new List<string>();
						// Top-level worlds get no folder prefix.
						uint num3 = ReadWorldXmlElement(list3, iter, string.Empty);
						m_kWorldSceneFileTable[num3] = list3;
					}
				}
			}
			// Pairing pass: when world 101 is EASY with EliteDungeonID 201 and 201 exists, world
			// 201 becomes ELITE with m_uRelateDungeonID 101. Only fields of the stored objects
			// change, so the dictionary isn't modified while it is enumerated.
			Dictionary<uint, WorldValue>.Enumerator enumerator3 = m_kWorldValueTable.GetEnumerator();
			while (enumerator3.MoveNext())
			{
				uint key = enumerator3.Current.Key;
				WorldValue value = enumerator3.Current.Value;
				if (value.m_eDungeonLevelType == DungeonLevelType.EASY && m_kWorldValueTable.ContainsKey(value.m_uRelateDungeonID))
				{
					WorldValue worldValue = m_kWorldValueTable[value.m_uRelateDungeonID];
					worldValue.m_eDungeonLevelType = DungeonLevelType.ELITE;
					worldValue.m_uRelateDungeonID = key;
				}
			}
		}

		/// <summary>
		/// Builds one WorldValue from an element, stores it in m_kWorldValueTable, fills aSceneFile
		/// and returns the parsed ID for the caller to key its own tables.
		/// </summary>
		private uint ReadWorldXmlElement(List<string> aSceneFile, XmlElement kXmlElement, string sSceneFileFolder)
		{
			string attribute = kXmlElement.GetAttribute("ID");
			uint uID = uint.Parse(attribute);
			WorldValue worldValue = new WorldValue();
			string attribute2 = kXmlElement.GetAttribute("SceneFileFolder");
			worldValue.m_sSceneFileFolder = sSceneFileFolder + attribute2;
			string attribute3 = kXmlElement.GetAttribute("Type");
			string value = string.Format("{0}", attribute3);
			value = value.ToUpper();
			// Type is upper-cased before Enum.Parse, so a lowercase name matches an upper-case
			// member; an unknown name throws.
			worldValue.m_eWorldType = (WorldType)Enum.Parse(typeof(WorldType), value);
			string attribute4 = kXmlElement.GetAttribute("SceneIDRange");
			// Expects "begin,end"; any other count of parts logs an error and leaves both scene
			// IDs as WorldValue set them.
			string[] array = attribute4.Split(',');
			if (array.Length == 2)
			{
				worldValue.m_nBeginSceneID = int.Parse(array[0]);
				worldValue.m_nEndSceneID = int.Parse(array[1]);
			}
			else
			{
				Debug.LogError(string.Format("场景ID范围{0}异常", attribute4));
			}
			// The range is inclusive: "3,5" yields the scene files for 3, 4 and 5, and an end
			// below the begin yields none.
			for (int i = worldValue.m_nBeginSceneID; i <= worldValue.m_nEndSceneID; i++)
			{
				string sSceneFile = worldValue.GetSceneFile(i);
				aSceneFile.Add(sSceneFile);
			}
			string attribute5 = kXmlElement.GetAttribute("PlayerBeginSceneBeginPlace");
			// Expects "x,z"; y is fixed at 0, and a malformed value logs an error and keeps the
			// zero vector.
			string[] array2 = attribute5.Split(',');
			Vector3 m_kPlayerBeginSceneBeginPlace = new Vector3();
			if (array2.Length == 2)
			{
				string s = array2[0];
				m_kPlayerBeginSceneBeginPlace.x = float.Parse(s);
				string s2 = array2[1];
				m_kPlayerBeginSceneBeginPlace.z = float.Parse(s2);
				m_kPlayerBeginSceneBeginPlace.y = 0f;
			}
			else
			{
				Debug.LogError(string.Format("{0:D}号世界玩家出生位置{1}定义异常", uID, attribute5));
			}
			worldValue.m_kPlayerBeginSceneBeginPlace = m_kPlayerBeginSceneBeginPlace;
			worldValue.m_sName = kXmlElement.GetAttribute("Name");
			if (kXmlElement.HasAttribute("DungeonOverTerm"))
			{
				string attribute6 = kXmlElement.GetAttribute("DungeonOverTerm");
				// Takes the form "Term" or "Term:value"; the term is parsed case-sensitively, and
				// the float is read only when there are exactly two parts.
				string[] array3 = attribute6.Split(':');
				if (array3.Length > 0)
				{
					string s3 = array3[0];
					worldValue.m_eDungeonOverTerm = (DungeonOverTerm)Enum.Parse(typeof(DungeonOverTerm), s3);
				}
				if (array3.Length == 2)
				{
					string s4 = array3[1];
					worldValue.m_fDungeonOverTermValue = float.Parse(s4);
				}
			}
			// The presence of EliteDungeonID marks this world EASY and records its pair for the
			// pass at the end of Init.
			if (kXmlElement.HasAttribute("EliteDungeonID"))
			{
				worldValue.m_eDungeonLevelType = DungeonLevelType.EASY;
				string attribute7 = kXmlElement.GetAttribute("EliteDungeonID");
				worldValue.m_uRelateDungeonID = uint.Parse(attribute7);
			}
			if (kXmlElement.HasAttribute("SceneEffectTemplate"))
			{
				worldValue.m_sSceneEffectTemplate = kXmlElement.GetAttribute("SceneEffectTemplate");
			}
			if (kXmlElement.HasAttribute("Describe"))
			{
				worldValue.m_sDescribe = kXmlElement.GetAttribute("Describe");
			}
			if (kXmlElement.HasAttribute("Power"))
			{
				worldValue.m_sPower = kXmlElement.GetAttribute("Power");
			}
			if (kXmlElement.HasAttribute("ConsumeTire"))
			{
				worldValue.m_uConsumeTire = uint.Parse(kXmlElement.GetAttribute("ConsumeTire"));
			}
			m_kWorldValueTable[uID] = worldValue;
			return uID;
		}

		public WorldValue GetWorldValue(uint uWorldID)
		{
			if (m_kWorldValueTable.ContainsKey(uWorldID))
			{
				WorldValue result = m_kWorldValueTable[uWorldID];
				return result;
			}
			// A missing ID logs and returns null, so callers must check the result.
			Debug.Log(string.Format("GlobalTable文件中无{0:D}号世界信息", uWorldID));
			return null;
		}

		public List<string> GetSceneFile(uint uWorldID)
		{
			if (m_kWorldSceneFileTable.ContainsKey(uWorldID))
			{
				return m_kWorldSceneFileTable[uWorldID];
			}
			// A miss logs an error and returns a fresh empty list, so adding to it changes no
			// table.
			Debug.LogError(string.Format("场景文件{0:D}获取异常", uWorldID));
			return new List<string>();
		}
	}
}
