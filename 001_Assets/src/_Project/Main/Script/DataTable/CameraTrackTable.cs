/*
 * Parses a camera-track XML configuration into a lookup of CameraTrackData keyed by uint id. Init
 * loads the whole XML string and hands the root to AnalysisCameraTrackTable. That method keeps
 * only "cameratrack" elements, reads their id and Mode, and turns each child element into a
 * TrackData step, in document order. GetCameraTrackData then serves lookups and returns null for
 * an id that was never loaded.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
	public class CameraTrackTable : DataTableBase{
		private Dictionary<uint, CameraTrackData> m_mapCameraTrack;

		public CameraTrackTable(){
			m_mapCameraTrack = new Dictionary<uint, CameraTrackData> ();
		}

		public CameraTrackData GetCameraTrackData(uint uID){
            if (m_mapCameraTrack.ContainsKey(uID))
			{
				return m_mapCameraTrack[uID];
			}

			return null;
		}

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml( content );
			XmlElement root = xmlDoc.DocumentElement;	//根节点
            AnalysisCameraTrackTable(root);
        }


        public void AnalysisCameraTrackTable(XmlElement element)
        {
            XmlNodeList xmlNodeList = element.ChildNodes;

			for (int i = 0; i < xmlNodeList.Count; i++) {
					
				if(xmlNodeList[i].NodeType != XmlNodeType.Element)
					continue;

				XmlElement nodeElement = (XmlElement)xmlNodeList[i];

                // The name match is exact and case-sensitive, and any other element name is
                // skipped without error.
                if ("cameratrack" != nodeElement.Name)
					continue;

				CameraTrackData item = new CameraTrackData();
				item.ID = uint.Parse( nodeElement.Attributes["id"].Value );

				string strTrackStyle = nodeElement.Attributes["Mode"].Value;
				// Enum.Parse throws if Mode names no CameraTrackMode member.
				item.TrackStyle = (CameraTrackMode)System.Enum.Parse (typeof(CameraTrackMode), strTrackStyle);

				XmlNodeList trackDataNodeList = nodeElement.ChildNodes;
				// Every child element becomes a track step whatever its name, and a missing
				// endpos, endrotation or flytime attribute throws.
				for(int j =0 ;j < trackDataNodeList.Count; j ++ ){
					if(trackDataNodeList[j].NodeType != XmlNodeType.Element)
						continue;
					XmlElement trackDataNode = (XmlElement)trackDataNodeList[j];

					TrackData trackData;
					trackData = new TrackData ();

					string strValue = trackDataNode.Attributes["endpos"].Value;
					Vector3 pos = ValueParser.ConvertStringToVector(strValue);
                    trackData.EndPos = pos;

					strValue = trackDataNode.Attributes["endrotation"].Value;
					Vector3 rotation = ValueParser.ConvertStringToVector(strValue);
					trackData.EndRotation = rotation;

					trackData.FlyTime = float.Parse( trackDataNode.Attributes["flytime"].Value );
					
					item.TrackDataList.Add( trackData );
				}
				
				// Dictionary.Add throws on a repeated id, and the map is never cleared, so loading
				// the same content twice fails.
				m_mapCameraTrack.Add( item.ID, item );
			}
		}
	}
}
