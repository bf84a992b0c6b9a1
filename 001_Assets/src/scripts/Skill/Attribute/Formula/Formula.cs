/*
 * Wraps BtsMathStringCalculator for one expression. The constructor turns the expression into
 * postfix once and collects the distinct variable names in the order they first occur in that
 * list. SetParamValue stores values under lower-cased names, and each CalculateExpression copies
 * those values into the calculator before evaluating. Clone parses the expression again and copies
 * the values.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 属性公式：四则运算表达式，变量为参数（如 level），由 BtsMathStringCalculator 计算
    /// </summary>
    public class Formula
    {
        private string m_sExpression;
        private BtsMathStringCalculator m_kCalculator = new BtsMathStringCalculator();
        private List<string> m_kParamNameList = new List<string>();
        private Dictionary<string, double> m_kParamValues = new Dictionary<string, double>();
        private bool m_bCalculating;

        public Formula(string sExpression)
        {
            m_sExpression = sExpression;
            if (m_kCalculator.SetSourceMathExpression(sExpression))
            {
                m_kCalculator.TurnStringExpressionToPostfix(m_kCalculator.m_sSourceMathExpression);
            }
            for (int i = 0; i < m_kCalculator.m_kListPostfixElement.Count; ++i)
            {
                MathVariableElement kVariable = m_kCalculator.m_kListPostfixElement[i] as MathVariableElement;
                // Contains keeps each name once, so for "level*2+level" the list holds level a
                // single time; the names keep the case they have in the expression, without the
                // lower-casing SetParamValue applies.
                if (kVariable != null && !m_kParamNameList.Contains(kVariable.m_sValue))
                {
                    m_kParamNameList.Add(kVariable.m_sValue);
                }
            }
        }

        /// <summary>
        /// 公式中的参数名列表
        /// </summary>
        public List<string> ParamNameList
        {
            get { return m_kParamNameList; }
        }

        public void SetParamValue(string sParamName, double dValue)
        {
            // Keys are lower-cased, so "Level" and "level" set the same parameter, and setting a
            // name again overwrites its value.
            m_kParamValues[sParamName.ToLower()] = dValue;
        }

        /// <summary>
        /// 用已设置的参数值计算公式结果
        /// </summary>
        public double CalculateExpression()
        {
            m_bCalculating = true;
            // A fresh copy is made on every call, so values set on this Formula reach the
            // calculator only at the next call.
            m_kCalculator.m_kdStringVariables = new Dictionary<string, double>(m_kParamValues);
            double dResult = m_kCalculator.CalculatePostfixExpression(m_kCalculator.m_kListPostfixElement);
            m_bCalculating = false;
            return dResult;
        }

        /// <summary>
        /// 是否正在计算中
        /// </summary>
        public bool IsCalculating()
        {
            return m_bCalculating;
        }

        public Formula Clone()
        {
            Formula kFormula = new Formula(m_sExpression);
            foreach (KeyValuePair<string, double> kParam in m_kParamValues)
            {
                kFormula.m_kParamValues.Add(kParam.Key, kParam.Value);
            }
            return kFormula;
        }
    }
}
