/*
 * Holds a directive group's time and the time keys it needs.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class ScenarioTimeNode
	{
		public float m_fTime;
		public List<string> m_aTimeKey = new List<string>();

		public ScenarioTimeNode()
		{
		}
	}
}
