/*
 * Data for operating on a model: nodes to show or hide, per-node colors, and a space translation
 * offset with its reference type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class ModelOperateValue
	{
		public SpaceTranslateReferenceType m_eSpaceTranslateReferenceType;

		public List<string> m_aVisibleNode = new List<string>();

		public List<string> m_aInvisibleNode = new List<string>();

		public Vector3 m_kSpaceTranslateOffset = Vector3.zero;

		public Dictionary<string, Color> m_kNodeColorTable = new Dictionary<string, Color>();
	}
}
