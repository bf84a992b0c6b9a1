/*
 * Provides a single, eagerly created shared instance and converts node paths from forward slashes
 * to backslashes.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class EffectGenerator
	{
		private static EffectGenerator m_kInstance = new EffectGenerator();
		public static EffectGenerator Instance
		{
			get
			{
				return m_kInstance;
			}
		}

		/// <summary>
		/// For example, "root/hand" becomes "root\hand".
		/// </summary>
		private string ConvertNodeName(string sNodeName)
		{
			string sResult = sNodeName.Replace("/", "\\");
			return sResult;
		}

		public GameObject GenerateEffect(SequenceEffectValue kSequenceEffectValue, EntityObject kEntityObject)
		{
			return null;
		}

		void Update()
		{
		}
	}
}
