/*
 * Turns a named script command into a reflective call on the ScenarioLineExecute singleton. Each
 * string argument is converted to the type of the parameter at the same position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 剧本指令: 按名字调用ScenarioLineExecute的方法, 参数由字符串转换;
	/// System.Action参数对应的字符串是时间键, 方法完成时确定该时间键;
	/// 返回值对应的结果指令继续执行
	/// </summary>
	public class ScenarioLineDirective
	{
		public string m_sExecute = string.Empty;
		public List<string> m_aArgument = new List<string>();
		public Dictionary<string, List<ScenarioLineDirective>> m_kResultScenarioLineDirectiveTable = new Dictionary<string, List<ScenarioLineDirective>>();

		public object Process(Action<string> dDeterminateTimeKey)
		{
			// GetMethod by name finds only public methods, and it throws if the name is
			// overloaded.
			MethodInfo kMethod = typeof(ScenarioLineExecute).GetMethod(m_sExecute);
			if (kMethod == null)
			{
				Debug.LogError(string.Format("剧本指令{0}不存在", m_sExecute));
				return null;
			}

			ParameterInfo[] aParameter = kMethod.GetParameters();
			object[] aValue = new object[aParameter.Length];
			for (int i = 0; i < aParameter.Length; ++i)
			{
				// Missing trailing arguments become empty strings and extra ones are ignored. An
				// empty string fails both Enum.Parse and numeric conversion.
				string sArgument = i < m_aArgument.Count ? m_aArgument[i].Trim() : string.Empty;
				Type kParameterType = aParameter[i].ParameterType;
				if (kParameterType == typeof(Action))
				{
					string sTimeKey = sArgument;
					// Each Action argument reports its own argument string as the time key when
					// the method calls it.
					aValue[i] = (Action)delegate()
					{
						if (dDeterminateTimeKey != null)
						{
							dDeterminateTimeKey(sTimeKey);
						}
					};
				}
				else if (kParameterType == typeof(string))
				{
					aValue[i] = sArgument;
				}
				else if (kParameterType.IsEnum)
				{
					aValue[i] = Enum.Parse(kParameterType, sArgument, true);
				}
				else
				{
					// Uses invariant culture, so a trimmed '1.5' parses as 1.5 in any locale.
					aValue[i] = Convert.ChangeType(sArgument, kParameterType, CultureInfo.InvariantCulture);
				}
			}

			return kMethod.Invoke(ScenarioLineExecute.Instance, aValue);
		}
	}
}
