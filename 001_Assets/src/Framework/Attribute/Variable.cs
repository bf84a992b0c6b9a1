/*
 * Variable holds one dynamic value as an object together with its EVariableType, and ConvertTo
 * converts between types. Assigning through Value converts the input to the variable's own type.
 * The As methods return a converted copy and leave the stored value unchanged. Serialize and
 * DeSerialize write or read one value of the variable's own type, so writer and reader must agree
 * on that type. The + operator changes and returns its left operand instead of building a new
 * variable.
 */
using System;
using System.Globalization;

namespace AssemblyCSharp
{
    /// <summary>
    /// 变体的值类型
    /// </summary>
    public enum EVariableType
    {
        /// <summary>
        /// EVT_NONE has a null default, and Serialize and DeSerialize write and read nothing for
        /// it.
        /// </summary>
        EVT_NONE = 0,
        EVT_BOOL,
        EVT_INT,
        EVT_UINT,
        EVT_ULONG,
        EVT_FLOAT,
        EVT_DOUBLE,
        EVT_STRING,
    }

    /// <summary>
    /// 变体：动态属性的值，按类型保存，可转换成各种类型读取
    /// </summary>
    public class Variable
    {
        private EVariableType m_eType;
        /// <summary>
        /// Written by the Value setter after conversion, or directly by DeSerialize, Clone and the
        /// + operator.
        /// </summary>
        private object m_kValue;

        /// <summary>
        /// 公式属性的结果是否已计算
        /// </summary>
        public bool m_bFormulaResultComputed;

        public Variable(EVariableType eType)
        {
            m_eType = eType;
            m_kValue = DefaultValue(eType);
        }

        public Variable(float fValue)
        {
            m_eType = EVariableType.EVT_FLOAT;
            m_kValue = fValue;
        }

        public Variable(uint uValue)
        {
            m_eType = EVariableType.EVT_UINT;
            m_kValue = uValue;
        }

        /// <summary>
        /// 变体的值。赋值时转换成变体自己的类型
        /// </summary>
        public object Value
        {
            get
            {
                // Returns the stored boxed value without conversion; for EVT_NONE it can be null.
                return m_kValue;
            }
            set
            {
                // For example, setting "12.5" on an EVT_INT variable parses the text to the double
                // 12.5 and stores the int 12.
                m_kValue = ConvertTo(m_eType, value);
            }
        }

        /// <summary>
        /// 根据属性配置中的类型名取得变体类型
        /// </summary>
        public static EVariableType GetTypeByTypeName(string sTypeName)
        {
            // Case and surrounding spaces are ignored, so " Int32 " maps to EVT_INT; a null name
            // throws from Trim before the switch.
            switch (sTypeName.Trim().ToLower())
            {
                case "bool":
                case "boolean":
                    return EVariableType.EVT_BOOL;
                case "int":
                case "int32":
                    return EVariableType.EVT_INT;
                case "uint":
                case "uint32":
                    return EVariableType.EVT_UINT;
                case "ulong":
                case "uint64":
                    return EVariableType.EVT_ULONG;
                case "float":
                case "single":
                    return EVariableType.EVT_FLOAT;
                case "double":
                    return EVariableType.EVT_DOUBLE;
                case "string":
                    return EVariableType.EVT_STRING;
            }
            // Any name not listed above throws, including "long" and "decimal".
            throw new Exception("变体类型不存在：" + sTypeName);
        }

        public bool AsBool()
        {
            // Each As method converts on every call; for example, a stored string "true" gives
            // AsInt 1, because the parsed bool becomes 1.
            return (bool)ConvertTo(EVariableType.EVT_BOOL, m_kValue);
        }

        public int AsInt()
        {
            return (int)ConvertTo(EVariableType.EVT_INT, m_kValue);
        }

        public uint AsUInt()
        {
            return (uint)ConvertTo(EVariableType.EVT_UINT, m_kValue);
        }

        public ulong AsULong()
        {
            return (ulong)ConvertTo(EVariableType.EVT_ULONG, m_kValue);
        }

        public float AsFloat()
        {
            return (float)ConvertTo(EVariableType.EVT_FLOAT, m_kValue);
        }

        public double AsDouble()
        {
            return (double)ConvertTo(EVariableType.EVT_DOUBLE, m_kValue);
        }

        public string AsString()
        {
            return (string)ConvertTo(EVariableType.EVT_STRING, m_kValue);
        }

        public Variable Clone()
        {
            // The copy gets the same type, the same stored object and the same formula flag, with
            // no conversion.
            Variable kVariable = new Variable(m_eType);
            kVariable.m_kValue = m_kValue;
            kVariable.m_bFormulaResultComputed = m_bFormulaResultComputed;
            return kVariable;
        }

        public void Serialize(MemoryArchive stream)
        {
            // Writes one field of the variable's own type through the matching As method; EVT_NONE
            // writes nothing.
            switch (m_eType)
            {
                case EVariableType.EVT_BOOL:
                    stream.SetBool(AsBool());
                    break;
                case EVariableType.EVT_INT:
                    stream.SetInt(AsInt());
                    break;
                case EVariableType.EVT_UINT:
                    stream.SetUInt(AsUInt());
                    break;
                case EVariableType.EVT_ULONG:
                    stream.SetULong(AsULong());
                    break;
                case EVariableType.EVT_FLOAT:
                    stream.SetFloat(AsFloat());
                    break;
                case EVariableType.EVT_DOUBLE:
                    stream.SetDouble(AsDouble());
                    break;
                case EVariableType.EVT_STRING:
                    stream.SetString(AsString());
                    break;
            }
        }

        public void DeSerialize(MemoryArchive stream)
        {
            // Assigns the stream's value directly, without ConvertTo; the fields must be read in
            // the same order Serialize wrote them.
            switch (m_eType)
            {
                case EVariableType.EVT_BOOL:
                    m_kValue = stream.GetBool();
                    break;
                case EVariableType.EVT_INT:
                    m_kValue = stream.GetInt();
                    break;
                case EVariableType.EVT_UINT:
                    m_kValue = stream.GetUInt();
                    break;
                case EVariableType.EVT_ULONG:
                    m_kValue = stream.GetULong();
                    break;
                case EVariableType.EVT_FLOAT:
                    m_kValue = stream.GetFloat();
                    break;
                case EVariableType.EVT_DOUBLE:
                    m_kValue = stream.GetDouble();
                    break;
                case EVariableType.EVT_STRING:
                    m_kValue = stream.GetString();
                    break;
            }
        }

        /// <summary>
        /// 累加到左边的变体上（合成属性按引用传递变体，在原变体上累加）
        /// </summary>
        public static Variable operator +(Variable kLeft, Variable kRight)
        {
            // A null right side leaves the left side unchanged. A null left side throws when its
            // type is read.
            if (kRight == null)
            {
                return kLeft;
            }
            // The left side's type picks the rule: strings are concatenated and bools are ORed
            // together.
            if (kLeft.m_eType == EVariableType.EVT_STRING)
            {
                kLeft.m_kValue = kLeft.AsString() + kRight.AsString();
            }
            else if (kLeft.m_eType == EVariableType.EVT_BOOL)
            {
                kLeft.m_kValue = kLeft.AsBool() || kRight.AsBool();
            }
            else if (IsWholeNumber(kLeft.m_eType) && IsWholeNumber(kRight.m_eType))
            {
                // Two whole-number types are added as decimal, so large ulong values stay exact.
                // For example, EVT_UINT 4294967295 plus int 1 gives decimal 4294967296, and the
                // setter wraps that to 0 through long.
                kLeft.Value = Convert.ToDecimal(kLeft.m_kValue, CultureInfo.InvariantCulture) + Convert.ToDecimal(kRight.m_kValue, CultureInfo.InvariantCulture);
            }
            else
            {
                // Any other pair is added as double and converted back by the setter. For example,
                // EVT_INT 3 plus EVT_FLOAT 2.5 gives 5.5, which is stored as int 5.
                kLeft.Value = kLeft.AsDouble() + kRight.AsDouble();
            }
            return kLeft;
        }

        public static Variable operator +(Variable kLeft, float fRight)
        {
            // The float is wrapped as an EVT_FLOAT variable, so the double branch applies unless
            // the left side is a string or bool.
            return kLeft + new Variable(fRight);
        }

        private static object DefaultValue(EVariableType eType)
        {
            switch (eType)
            {
                case EVariableType.EVT_BOOL: return false;
                case EVariableType.EVT_INT: return 0;
                case EVariableType.EVT_UINT: return 0u;
                case EVariableType.EVT_ULONG: return 0ul;
                case EVariableType.EVT_FLOAT: return 0f;
                case EVariableType.EVT_DOUBLE: return 0d;
                case EVariableType.EVT_STRING: return string.Empty;
            }
            // Reached only for EVT_NONE among the declared types.
            return null;
        }

        private static bool IsWholeNumber(EVariableType eType)
        {
            return eType == EVariableType.EVT_INT || eType == EVariableType.EVT_UINT || eType == EVariableType.EVT_ULONG;
        }

        /// <summary>
        /// 把值转换成指定类型；小数转整数时去掉小数部分（先消除浮点误差）
        /// </summary>
        private static object ConvertTo(EVariableType eType, object kValue)
        {
            // A null value converts to the target type's default, for example 0 for EVT_INT.
            if (kValue == null)
            {
                return DefaultValue(eType);
            }
            if (eType == EVariableType.EVT_STRING)
            {
                // Every value, including a bool, becomes its invariant-culture text; true gives
                // "True".
                return Convert.ToString(kValue, CultureInfo.InvariantCulture);
            }
            string sValue = kValue as string;
            if (sValue != null)
            {
                // Text is parsed as bool, then ulong, then long, then double; blank text gives the
                // target type's default.
                kValue = ParseString(sValue.Trim());
                if (kValue == null)
                {
                    return DefaultValue(eType);
                }
            }
            if (kValue is bool)
            {
                if (eType == EVariableType.EVT_BOOL)
                {
                    return kValue;
                }
                // A bool becomes 1 or 0 for every numeric target.
                kValue = (bool)kValue ? 1 : 0;
            }
            switch (eType)
            {
                case EVariableType.EVT_BOOL:
                    // Any non-zero number is true, so 0.5 gives true.
                    return Convert.ToDouble(kValue, CultureInfo.InvariantCulture) != 0;
                case EVariableType.EVT_FLOAT:
                    return Convert.ToSingle(kValue, CultureInfo.InvariantCulture);
                case EVariableType.EVT_DOUBLE:
                    return Convert.ToDouble(kValue, CultureInfo.InvariantCulture);
            }
            decimal dWhole;
            if (kValue is float || kValue is double)
            {
                double dValue = Convert.ToDouble(kValue, CultureInfo.InvariantCulture);
                // Values within 1e-6 of a whole number snap to it before truncating, so 2.9999999
                // gives 3 while 2.5 gives 2.
                double dRound = Math.Round(dValue);
                if (Math.Abs(dValue - dRound) < 1e-6)
                {
                    dValue = dRound;
                }
                dWhole = (decimal)Math.Truncate(dValue);
            }
            else
            {
                // Whole numbers and decimals are truncated toward zero; for example, decimal -1.7
                // gives -1.
                dWhole = decimal.Truncate(Convert.ToDecimal(kValue, CultureInfo.InvariantCulture));
            }
            switch (eType)
            {
                case EVariableType.EVT_INT:
                    // Narrowing goes through long unchecked, so a value that fits in long but not
                    // in the target wraps. For example, -1 as EVT_UINT gives 4294967295.
                    return unchecked((int)(long)dWhole);
                case EVariableType.EVT_UINT:
                    return unchecked((uint)(long)dWhole);
                case EVariableType.EVT_ULONG:
                    // Negative values wrap through long, so -1 gives 18446744073709551615;
                    // non-negative values convert directly up to ulong.MaxValue.
                    return dWhole < 0 ? unchecked((ulong)(long)dWhole) : (ulong)dWhole;
            }
            // Reached only for EVT_NONE among the declared types; it returns the value after
            // string parsing and bool mapping.
            return kValue;
        }

        private static object ParseString(string sValue)
        {
            // Empty text gives null, which makes ConvertTo return the default.
            if (sValue.Length == 0)
            {
                return null;
            }
            bool bValue;
            // bool.TryParse accepts "true" or "false" in any letter case.
            if (bool.TryParse(sValue, out bValue))
            {
                return bValue;
            }
            ulong uValue;
            // ulong is tried before long, so values above long.MaxValue still parse; negative
            // integers fall through to long.
            if (ulong.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out uValue))
            {
                return uValue;
            }
            long lValue;
            if (long.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
            {
                return lValue;
            }
            // Text that is not an integer must be a float literal such as 1.5 or 1e3; anything
            // else makes double.Parse throw FormatException.
            return double.Parse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
