/*
 * Evaluates arithmetic expressions over numbers and named variables in two stages. First a string
 * is split into an infix list of element objects (numbers, variables, the four binary operators
 * and brackets). A shunting-yard pass then reorders that list into m_kListPostfixElement.
 * CalculatePostfixExpression runs a value stack over a postfix list and replaces each variable
 * with its value from m_kdStringVariables. Each operator class carries its own precedence, operand
 * count and arithmetic, so conversion and evaluation only dispatch on them.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    //操作数非1即2
    public abstract class MathElement
    {
        public enum MathElementType
        {
            MET_UNKNOWN = 0,
            MET_L_BRACKET = 1, 
            MET_R_BRACKET = 2,
            MET_NUM_VALUE = 3,
            MET_OPERATOR = 4,
            MET_OPERATOR_PLUS = 5,
            MET_OPERATOR_MINUS = 6,
            MET_OPERATOR_MULTIPLY = 7,
            MET_OPERATOR_DIVIDE = 8,
            MET_VARIABLE = 9,
        }
        public abstract MathElementType GetMathElementType();
    }

    public class MathBracketElement : MathElement
    {
        /// <summary>
        /// The tokenizer sets this to MET_L_BRACKET or MET_R_BRACKET, and the postfix converter
        /// reads it to tell the two sides apart.
        /// </summary>
        public MathElementType m_eMathElementType;

        public override MathElementType GetMathElementType()
        {
            return m_eMathElementType;
        }
    }

    //变量 不可以是数字，但可以包含数字
    public class MathVariableElement : MathElement
    {
        /// <summary>
        /// The variable name as tokenized: a run of letters, already lower-cased when the
        /// expression went through SetSourceMathExpression.
        /// </summary>
        public string m_sValue = string.Empty;
        public override MathElementType GetMathElementType()
        {
            return MathElementType.MET_VARIABLE;
        }
    }

    public class MathNumValueElement : MathElement
    {
        public double m_dValue;
        public override MathElementType GetMathElementType()
        {
            return MathElementType.MET_NUM_VALUE;
        }
    }

    public abstract class MathOperatorElement : MathElement
    {
        /// <summary>
        /// A higher value binds tighter: OPT_1 for plus and minus, OPT_2 for multiply and divide.
        /// </summary>
        public enum OperatorPrecedenceType
        {
            OPT_1                      = 1,
            OPT_2                      = 2,
        }

        /// <summary>
        /// Number of operands; evaluation sizes its argument array from this value.
        /// </summary>
        public enum OperatorDimensionType
        {
            ODT_1                       = 1,
            ODT_2                       = 2,
        }

        public abstract OperatorPrecedenceType GetPrecedence();
        public abstract OperatorDimensionType GetDimension();
        /// <summary>
        /// Receives the operands in source order: slot 0 holds the left operand and slot 1 the
        /// right.
        /// </summary>
        public abstract double GetCalculate(double[] dValue);

    }
    public class MathOperatorPlusElement : MathOperatorElement
    {
        public override MathElementType GetMathElementType()
        {
            return MathElementType.MET_OPERATOR_PLUS;
        }
        public override OperatorPrecedenceType GetPrecedence()
        {
            return OperatorPrecedenceType.OPT_1;
        }
        public override OperatorDimensionType GetDimension()
        {
            return OperatorDimensionType.ODT_2;
        }
        public override double GetCalculate(double[] dValue)
        {
            return dValue[0] + dValue[1];
        }
    }
    public class MathOperatorMinusElement : MathOperatorElement
    {
        public override MathElementType GetMathElementType()
        {
            return MathElementType.MET_OPERATOR_MINUS;
        }
        public override OperatorPrecedenceType GetPrecedence()
        {
            return OperatorPrecedenceType.OPT_1;
        }
        public override OperatorDimensionType GetDimension()
        {
            return OperatorDimensionType.ODT_2;
        }
        public override double GetCalculate(double[] dValue)
        {
            return dValue[0] - dValue[1];
        }
    }
    public class MathOperatorMultiplyElement : MathOperatorElement
    {
        public override MathElementType GetMathElementType()
        {
            return MathElementType.MET_OPERATOR_MULTIPLY;
        }

        public override OperatorPrecedenceType GetPrecedence()
        {
            return OperatorPrecedenceType.OPT_2;
        }

        public override OperatorDimensionType GetDimension()
        {
            return OperatorDimensionType.ODT_2;
        }

        public override double GetCalculate(double[] dValue)
        {
            return dValue[0] * dValue[1];
        }
    }
    public class MathOperatorDivideElement : MathOperatorElement
    {
        public override MathElementType GetMathElementType()
        {
            return MathElementType.MET_OPERATOR_DIVIDE;
        }

        public override OperatorPrecedenceType GetPrecedence()
        {
            return OperatorPrecedenceType.OPT_2;
        }

        public override OperatorDimensionType GetDimension()
        {
            return OperatorDimensionType.ODT_2;
        }
        public override double GetCalculate(double[] dValue)
        {
            // A zero divisor gives 0 rather than an infinity or NaN, so 5/0 evaluates to 0.
            if (dValue[1] == 0) 
                return 0;
            return dValue[0] / dValue[1];
        }
    }
    class BtsMathStringCalculator
    {
        public string m_sSourceMathExpression = string.Empty;
        //后缀表达式列表
        public List<MathElement> m_kListPostfixElement = new List<MathElement>();
        /// <summary>
        /// Lookups use the default case-sensitive comparer against tokens that
        /// SetSourceMathExpression has lower-cased, so a name added with capitals does not match
        /// such an expression.
        /// </summary>
        public Dictionary<string, double> m_kdStringVariables = new Dictionary<string, double>();

        public BtsMathStringCalculator() { }
        public BtsMathStringCalculator(string sExpression)
        {
            SetSourceMathExpression(sExpression);
        }

        public bool SetSourceMathExpression(string sExpression)
        {
            bool bResult = false;
            if (string.IsNullOrEmpty(sExpression))
            {
                return bResult;
            }

            // Only space characters are removed; tabs and other whitespace stay in the string and
            // make tokenizing stop.
            sExpression = sExpression.Replace(" ", string.Empty);

            sExpression = sExpression.ToLower();

            m_sSourceMathExpression = sExpression;
            bResult = true;

            return bResult;
        }

        public void AddStringVariables(string sName, double dValue)
        {
            // Dictionary.Add throws when the name is already present, so each variable can be
            // added only once per calculator.
            m_kdStringVariables.Add(sName, dValue);
        }

        public void AddStringVariables(Dictionary<string, double> kList)
        {
            foreach (var item in kList)
            {
                // A duplicate key throws part-way through, and the entries of kList added before
                // it stay in the table.
                m_kdStringVariables.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// The expression comes from the argument, not from m_sSourceMathExpression. Postfix
        /// conversion runs only if tokenizing succeeds, and its output is appended to
        /// m_kListPostfixElement, which is never cleared here.
        /// </summary>
        public bool TurnStringExpressionToPostfix(string sExpression)
        {
            bool bResult = false;
            List<MathElement> kTempList = new List<MathElement>();
            if (TurnStringExpressionToNifix(sExpression, kTempList))
            {
                bResult = TurnNifixToPostfix(kTempList);
            }

            return bResult;
        }

        public double CalculatePostfixExpression(List<MathElement> kListPostfixElement)
        {
            double dResult = 0;
            // An empty list evaluates to 0.
            if (kListPostfixElement.Count == 0)
            {
                return dResult;
            }

            Stack<MathNumValueElement> kAnswerStack = new Stack<MathNumValueElement>();
            for (int i = 0; i < kListPostfixElement.Count; ++i)
            {
                if (kListPostfixElement[i] is MathNumValueElement)
                {
                    // Number elements are pushed as they are, so the stack holds the list's own
                    // objects until operators replace them with new result elements.
                    kAnswerStack.Push((MathNumValueElement)kListPostfixElement[i]);
                }
                else if (kListPostfixElement[i] is MathVariableElement)
                {
                    MathVariableElement kTempChar = (MathVariableElement)kListPostfixElement[i];
                    // A variable with no entry in m_kdStringVariables pushes nothing.
                    if (m_kdStringVariables.ContainsKey(kTempChar.m_sValue))
                    {
                        MathNumValueElement kTempMathNumValue = new MathNumValueElement();
                        kTempMathNumValue.m_dValue = m_kdStringVariables[kTempChar.m_sValue];
                        kAnswerStack.Push(kTempMathNumValue);
                    }
                    else
                    {
                    }
                }
                else if (kListPostfixElement[i] is MathOperatorElement )
                {
                    MathOperatorElement kTempOperator = (MathOperatorElement)kListPostfixElement[i];
                    // The first pop is the right-hand operand and the second the left, which is
                    // why kTempRight fills slot 0. Example: 8 2 - pops 2 and then 8 and computes 8
                    // - 2 = 6; 2 3 4 + * gives 3 + 4 = 7, then 2 * 7 = 14.
                    MathNumValueElement kTempLeft = kAnswerStack.Pop();
                    MathNumValueElement kTempRight = kAnswerStack.Pop();

                    MathNumValueElement kTempAnswer = new MathNumValueElement();
                    double[] kdValue =  new double[(int)kTempOperator.GetDimension()] ;

                    kdValue[0] = kTempRight.m_dValue;
                    kdValue[1] = kTempLeft.m_dValue;
                    kTempAnswer.m_dValue = kTempOperator.GetCalculate(kdValue);

                    kAnswerStack.Push(kTempAnswer);
                }
                else
                {
                    //ERROR.
                }
            }

            // The result is the value left on top of the stack; a well-formed expression leaves
            // exactly one.
            MathNumValueElement kTempFinalAnswer = kAnswerStack.Pop();
            dResult = kTempFinalAnswer.m_dValue;

            return dResult;
        }

        #region 辅助函数
        //按运算符优先级比较，如果kop1>kop2  true
        private bool OperatorPrecedenceCompare(MathOperatorElement.OperatorPrecedenceType kop1, MathOperatorElement.OperatorPrecedenceType kop2)
        {
            bool bResult = false;
            // The comparison is strictly greater, so an operator of equal precedence already on
            // the stack is popped first, which gives left-to-right evaluation.
            if (kop1 > kop2)
            {
                bResult = true;
            }

            return bResult;
        }

        //把中缀字符串，转换成中缀队列
        private bool TurnStringExpressionToNifix(string sExpression, List<MathElement> kListMathElement)
        {
            bool bResult = false;
            string sTemp = string.Empty;
            for (int i = 0; i < sExpression.Length; ++i)
            {
                char cTemp = sExpression[i];
                // A letter starts a variable name that continues only while letters follow, so x2
                // becomes variable x followed by number 2.
                if (Char.IsLetter(cTemp))
                {
                    sTemp += cTemp;
                    while ((i+1 < sExpression.Length) && (Char.IsLetter(sExpression[i + 1])))
                    {
                        i++;
                        sTemp += sExpression[i];

                    }
                    if (null != sTemp)
                    {
                        MathVariableElement kMathVariable = new MathVariableElement();
                        kMathVariable.m_sValue = sTemp;
                        kListMathElement.Add(kMathVariable);
                        sTemp = string.Empty;
                    }
                }
                else if (Char.IsDigit(cTemp))
                {
                    sTemp += cTemp;
                    // A number takes in digits and dots and is parsed with the invariant culture,
                    // so the decimal separator is always '.'; a run such as 1.2.3 makes
                    // double.Parse throw.
                    while ((i + 1 < sExpression.Length) && ((Char.IsDigit(sExpression[i + 1]) || sExpression[i + 1] == '.')))
                    {
                        i++;
                        sTemp += sExpression[i];

                    }
                    if (null != sTemp)
                    {
                        MathNumValueElement kMathNumValue = new MathNumValueElement();
                        kMathNumValue.m_dValue = double.Parse(sTemp, System.Globalization.CultureInfo.InvariantCulture);
                        kListMathElement.Add(kMathNumValue);
                        sTemp = string.Empty;
                    }
                }
                else if (cTemp == '+')
                {
                    sTemp += cTemp;
                    MathOperatorPlusElement kMathOpPlus = new MathOperatorPlusElement();
                    kListMathElement.Add(kMathOpPlus);
                    sTemp = string.Empty;
                }
                else if (cTemp == '-')
                {
                    sTemp += cTemp;
                    MathOperatorMinusElement kMathOpMinus = new MathOperatorMinusElement();
                    kListMathElement.Add(kMathOpMinus);
                    sTemp = string.Empty;
                }
                else if (cTemp == '*')
                {
                    sTemp += cTemp;
                    MathOperatorMultiplyElement kMathOpMultiply = new MathOperatorMultiplyElement();
                    kListMathElement.Add(kMathOpMultiply);
                    sTemp = string.Empty;
                }
                else if (cTemp == '/')
                {
                    sTemp += cTemp;
                    MathOperatorDivideElement kMathOpDivide = new MathOperatorDivideElement();
                    kListMathElement.Add(kMathOpDivide);
                    sTemp = string.Empty;
                }
                else if (cTemp == '(')
                {
                    sTemp += cTemp;
                    MathBracketElement kMathBracket = new MathBracketElement();
                    kMathBracket.m_eMathElementType = MathElement.MathElementType.MET_L_BRACKET;
                    kListMathElement.Add(kMathBracket);
                    sTemp = string.Empty;
                }
                else if (cTemp == ')')
                {
                    sTemp += cTemp;
                    MathBracketElement kMathBracket = new MathBracketElement();
                    kMathBracket.m_eMathElementType = MathElement.MathElementType.MET_R_BRACKET;
                    kListMathElement.Add(kMathBracket);
                    sTemp = string.Empty;
                }
                else
                {
                    // Any other character ends tokenizing with false, and the tokens added before
                    // it stay in the list.
                    bResult = false;
                    break;
                }

                // The result reflects only whether the last character examined was accepted, so an
                // empty string returns false.
                bResult = true;
            }

            return bResult;
        }

        //将中缀队列转为后缀队列
        private bool TurnNifixToPostfix(List<MathElement> kNifixList)
        {
            bool bResult = true;
            Stack<MathElement> kStack = new Stack<MathElement>();

            for (int i = 0; i < kNifixList.Count; ++i)
            {
                if (kNifixList[i] is MathNumValueElement)
                {
                    // Operands go straight to the output in their original order.
                    m_kListPostfixElement.Add(kNifixList[i]);
                }
                else if (kNifixList[i] is MathVariableElement)
                {
                    m_kListPostfixElement.Add(kNifixList[i]);
                }
                else if (kNifixList[i] is MathBracketElement)
                {
                    MathBracketElement kTempMathBracketElement = (MathBracketElement)kNifixList[i];
                    if (kTempMathBracketElement.m_eMathElementType == MathElement.MathElementType.MET_L_BRACKET)
                    {
                        // A left bracket is always pushed and acts as a floor that later operators
                        // do not pop past.
                        kStack.Push(kNifixList[i]);
                        continue;

                    }
                    else if (kTempMathBracketElement.m_eMathElementType == MathElement.MathElementType.MET_R_BRACKET)
                    {
                        // Pops operators to the output until the matching left bracket is reached,
                        // then discards that bracket; right brackets never enter the stack.
                        while (true)
                        {
                            if (kStack.Peek() is MathBracketElement)
                            {
                                MathBracketElement kTempMathBracketElementStackPeek = (MathBracketElement)kStack.Peek();
                                if (kTempMathBracketElementStackPeek.m_eMathElementType == MathElement.MathElementType.MET_L_BRACKET)
                                {
                                    kStack.Pop();
                                    break;
                                }
                            }
                            else
                            {
                                m_kListPostfixElement.Add(kStack.Pop());
                            }
                        }
                        continue;
                    }

                    bResult = true;
                }
                else if (kNifixList[i] is MathOperatorElement)
                {
                    // An incoming operator pops each stacked operator of equal or higher
                    // precedence and then goes on top. Example: 2*(3+4) gives 2 3 4 + *, and a-b+c
                    // gives a b - c +.
                    while (true)
                    {
                        if (kStack.Count == 0)
                        {
                            kStack.Push(kNifixList[i]);
                            break;
                        }
                        else if (kStack.Peek() is MathBracketElement)
                        {
                            MathBracketElement kTempMathBracketElementStackPeek = (MathBracketElement)kStack.Peek();
                            if (kTempMathBracketElementStackPeek.m_eMathElementType == MathElement.MathElementType.MET_L_BRACKET)
                            {
                                kStack.Push(kNifixList[i]);
                                break;
                            }
                        }
                        else if (kStack.Peek() is MathOperatorElement)
                        {
                            MathOperatorElement kTempMathOperatorElementNifixList = (MathOperatorElement)kNifixList[i];
                            MathOperatorElement kTempMathOperatorElementStack = (MathOperatorElement)kStack.Peek();
                            if (OperatorPrecedenceCompare(kTempMathOperatorElementNifixList.GetPrecedence(), kTempMathOperatorElementStack.GetPrecedence()))
                            {
                                kStack.Push(kNifixList[i]);
                                break;
                            }
                            else
                            {
                                m_kListPostfixElement.Add(kStack.Pop());
                            }
                        }
                    }

                    continue;
                }
                else
                {
                    bResult = false;
                    break;
                }
            }

            // Operators still on the stack at the end are appended in pop order, so the last one
            // pushed comes first.
            while (kStack.Count > 0)
            {
                m_kListPostfixElement.Add(kStack.Pop());
            }

            return bResult;
        }
        #endregion
    }
}
