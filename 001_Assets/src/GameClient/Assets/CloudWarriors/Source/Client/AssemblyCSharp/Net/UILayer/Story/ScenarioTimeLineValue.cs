/*
 * Maps each parsed time node to its directive list; ScenarioTimeLine splits this map by node keys.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class ScenarioTimeLineValue
	{
		public Dictionary<ScenarioTimeNode, List<ScenarioLineDirective>> m_kScenarioLineDirectiveTable = new Dictionary<ScenarioTimeNode, List<ScenarioLineDirective>>();

		public ScenarioTimeLineValue()
		{
		}
	}
}
