/*
 * Turns one guide command given as text into a call on NoviceGuideMethod. ProcessFunction finds
 * the public method named by m_sFuncName and checks that m_aParameter has exactly as many entries
 * as the method has parameters. It then converts each string by the parameter's declared type and
 * invokes the method on NoviceGuideMethod.Instance. For example, "SetModuleActive" with
 * ["UI/UICity", "true"] becomes SetModuleActive("UI/UICity", true). An unknown name or a wrong
 * argument count is logged and skipped, and the call is not made.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace AssemblyCSharp
{
/// <summary>
/// 实现反射机制来执行引导功能
/// 根据函数名称寻找NoviceGuideMethod中相应的方法，将字符串参数转换为对应类型后调用。
/// </summary>
public class NoviceGuideReflect
{

	// <summary>
	// 函数名称
	// </summary>
    public string m_sFuncName;

	// <summary>
	// 参数列表(参数各个类型均为字符串)
	// </summary>
    public List<string> m_aParameter = new List<string>();


    /// <summary>
    /// Main function.
    /// </summary>
    public void ProcessFunction()
    {

        // GetMethod(string) finds only public methods and throws AmbiguousMatchException for
        // overloaded names such as WorldToUIPOsiton, so a command name should refer to a single
        // public method.
        MethodInfo kMethodInfo = typeof(NoviceGuideMethod).GetMethod(m_sFuncName);
        if (kMethodInfo == null)
        {
            Debug.LogError(string.Format("指令{0}不存在", m_sFuncName));
            return;
        }

        ParameterInfo[] aMethodParameterInfo = kMethodInfo.GetParameters();
        // Counts must match exactly; optional parameters still need a string each, since no
        // default values are filled in.
        if (m_aParameter.Count != aMethodParameterInfo.Length)
        {
            Debug.LogError(string.Format("指令{0}的参数个数:{1:D}个 与函数需求:{2:D}个 不一致", m_sFuncName, m_aParameter.Count, aMethodParameterInfo.Length));
            return;
        }

        // 数据列表
        object[] aData = new object[aMethodParameterInfo.Length];

        int i = 0;

        // The index i goes up together with the parameters, so the strings are used in the same
        // order as the method's parameters.
        foreach (ParameterInfo kPara in aMethodParameterInfo)
        {
            string sPara = m_aParameter[i];

            // 字符串类型
            if (kPara.ParameterType == typeof(string))
            {
                aData[i] = sPara;
            }
            // 整数类型
            else if (kPara.ParameterType == typeof(int))
            {
                int temp = int.Parse(sPara);
                aData[i] = temp;
            }
            // 32位无符号整数
            else if (kPara.ParameterType == typeof(uint))
            {
                uint temp = uint.Parse(sPara);
                aData[i] = temp;
            }

            // 单precision浮点类型
            else if (kPara.ParameterType == typeof(float))
            {
                // float.Parse without a culture uses the current culture's decimal separator; int,
                // uint and bool parsing throw FormatException on bad text and stop the command.
                float temp = float.Parse(sPara);
                aData[i] = temp;
            }
            // 布尔类型
            else if (kPara.ParameterType == typeof(bool))
            {
                bool temp = bool.Parse(sPara);
                aData[i] = temp;
            }
            else
            {
                // An unsupported parameter type only logs an error; its slot stays null and the
                // method is still called.
                Debug.LogError(string.Format("参数类型{0}不被支持", kPara.ToString()));
            }

            i++;
        }

        // Any exception raised inside the invoked command comes back wrapped in a
        // TargetInvocationException.
        kMethodInfo.Invoke(NoviceGuideMethod.Instance, aData);
    }
}
}
