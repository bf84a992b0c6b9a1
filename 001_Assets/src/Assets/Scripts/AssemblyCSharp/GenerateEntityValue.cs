/*
 * Parameters for generating an entity: template, starting sequence, place, lifetime and HP
 * expressions, and generate subtype.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class GenerateEntityValue
	{
		public string m_sEntityTemplate;

		public string m_sBeginSequence;

		public Vector3 m_kPlace = Vector3.zero;

		public string m_sLifeTimeExpression = string.Empty;

		public string m_sHPExpression = string.Empty;

		public string m_kGenerateSubType = string.Empty;
	}
}
