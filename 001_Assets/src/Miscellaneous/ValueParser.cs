/*
 * Static parsers that turn comma-separated config text into uint, float and enum lists, vectors,
 * colors and key:value tables. The vector and color parsers build on ConvertStringToFloat, so they
 * share its parsing and its exceptions. Element-count mismatches are logged and answered with a
 * default value instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ValueParser
    {
        //把用,分开的uint串转换为列表
        public static List<uint> ConvertStringToUInt(string sText)
        {
            // uint.Parse throws on empty, negative or non-numeric pieces, so an empty string or a
            // trailing comma throws; "1,2,3" gives [1, 2, 3].
            List<uint> aResult = new List<uint>();

            string[] aBuffer = sText.Split(',');
            foreach (string sBuffer in aBuffer)
            {
                uint uiBuffer = uint.Parse(sBuffer);
                aResult.Add(uiBuffer);
            }

            return aResult;
        }

        //把用sSeparator分开的uint串转换为列表
        public static List<uint> ConvertStringToUInt(string sText, char sSeparator)
        {
            List<uint> aResult = new List<uint>();

            string[] aBuffer = sText.Split(sSeparator);
            foreach (string sBuffer in aBuffer)
            {
                uint uiBuffer = uint.Parse(sBuffer);
                aResult.Add(uiBuffer);
            }

            return aResult;
        }

        //把用,分开的float串转换为列表
        public static List<float> ConvertStringToFloat(string sText)
        {
            // float.Parse uses the current culture's number format, so the expected decimal
            // separator depends on the machine's locale; an empty piece throws.
            List<float> aResult = new List<float>();

            string[] aBuffer = sText.Split(',');
            foreach (string sBuffer in aBuffer)
            {
                float fBuffer = float.Parse(sBuffer);
                aResult.Add(fBuffer);
            }

            return aResult;
        }

        //把用,分开的1到3个数串转换为向量
        public static Vector3 ConvertStringToVector(string sText)
        {
            // An empty string throws in ConvertStringToFloat before any count check, so the error
            // branch is reached only with four or more numbers. Two numbers fill x and z with y =
            // 0 ("3,4" gives (3,0,4)); a single number is copied to all axes ("2" gives (2,2,2)).
            List<float> aData = ConvertStringToFloat(sText);
            if (aData.Count == 3)
            {
                Vector3 kVector = new Vector3(aData[0], aData[1], aData[2]);
                return kVector;
            }
            else if (aData.Count == 2)
            {
                Vector3 kVector = new Vector3(aData[0], 0, aData[1]);
                return kVector;
            }
            else if (aData.Count == 1)
            {
                float fVector = aData[0];
                Vector3 kVector = Vector3.one * fVector;
                return kVector;
            }
            else
            {
                Debug.LogError(string.Format("字符串{0}转换为向量异常", sText));
            }
            return Vector3.zero;
        }

        public static Vector4 ConvertStringToVector4(string sText)
        {
            // Exactly four numbers are accepted; any other count logs an error and returns
            // Vector4.zero.
            List<float> aData = ConvertStringToFloat(sText);
            if (aData.Count == 4)
            {
                Vector4 kVector = new Vector4(aData[0], aData[1], aData[2], aData[3]);
                return kVector;
            }
            else
            {
                Debug.LogError(string.Format("字符串{0}转换为向量异常", sText));
            }
            return Vector4.zero;
        }
		
		/// <summary>
		/// Takes exactly two numbers but returns a Vector4 through the implicit Vector2 conversion,
		/// so "1,2" gives (1,2,0,0).
		/// </summary>
		public static Vector4 ConvertStringToVector2(string sText)
        {
            List<float> aData = ConvertStringToFloat(sText);
            if (aData.Count == 2)
            {
                Vector4 kVector = new Vector2(aData[0], aData[1]);
                return kVector;
            }
            else
            {
                Debug.LogError(string.Format("字符串{0}转换为向量异常", sText));
            }
            return Vector2.zero;
        }

        public static Color ConvertStringToColor(string sText)
        {
            // Components are on a 0–255 scale and divided by 255, so "255,128,0" gives roughly (1,
            // 0.502, 0) with alpha 1. A fourth number sets alpha; any other count logs an error
            // and returns white.
            List<float> aData = ConvertStringToFloat(sText);
            if (aData.Count == 3)
            {
                Color kColor = new Color(aData[0] / 255.0f, aData[1] / 255.0f, aData[2] / 255.0f);
                return kColor;
            }
            else if (aData.Count == 4)
            {
                Color kColor = new Color(aData[0] / 255.0f, aData[1] / 255.0f, aData[2] / 255.0f, aData[3] / 255.0f);
                return kColor;
            }
            else
            {
                Debug.LogError(string.Format("字符串{0}转换为颜色异常", sText));
            }
            return Color.white;
        }

        /// <summary>
        /// 转换字符串到整形列表 1:2,4:5,6:7
        /// </summary>
        /// <returns>The string to int table.</returns>
        /// <param name="sText">Text.</param>
        public static Dictionary<int, int> ConvertStringToIntTable(string sText)
        {
            // Pieces without exactly one colon are skipped, so "1:2,x,4:5" gives {1:2, 4:5} and an
            // empty string gives an empty table. Non-numeric halves still throw in int.Parse, and
            // a repeated key keeps its last value.
            Dictionary<int, int> table = new Dictionary<int, int>();

            string[] values = sText.Split(',');
            for (int i = 0; i < values.Length; i ++ )
            {
                string[] token = values[i].Split(':');
                if (token.Length == 2)
                {
                    string key = token[0];
                    int index = int.Parse(key);
                    string vkey = token[1];
                    int val = int.Parse(vkey);
                    table[index] = val;
                }
            }
            return table;
        }

        /// <summary>
        /// 转换字符串到UInt Float列表 1:2.4,4.3:5.4,6:7
        /// </summary>
        /// <returns>The string to U int T.</returns>
        /// <param name="sText">Text.</param>
        public static Dictionary<uint, float> ConvertStringToUIntFloatTable(string sText)
        {
            // Same skipping and last-wins rules as ConvertStringToIntTable, with uint keys and
            // culture-dependent float values: "1:2.4,6:7" gives {1:2.4, 6:7}.
            Dictionary<uint, float> table = new Dictionary<uint, float>();

            string[] values = sText.Split(',');
            for (int i = 0; i < values.Length; i++)
            {
                string[] token = values[i].Split(':');
                if (token.Length == 2)
                {
                    string kKey = token[0];
                    uint uIndex = uint.Parse(kKey);
                    string kValue = token[1];
                   float fValue = float.Parse(kValue);
                    table[uIndex] = fValue;
                }
            }
            return table;
        }

        /// <summary>
        /// Edits aType in place: a leading "-" removes the value, otherwise the value is added.
        /// Either way it logs instead of acting when the value is already absent or already
        /// present. Example: "A,-B" applied to [B] leaves [A]. Empty pieces, such as those from a
        /// trailing comma, are skipped, and Enum.Parse throws on an unknown name.
        /// </summary>
        public static void ConvertStringToEnumSet<T>(string sTypeSet, List<T> aType)
        {
            string[] aEnum = sTypeSet.Split(',');
            for (int i = 0; i < aEnum.Length; i++)
            {
                if (aEnum[i] == string.Empty)
                {
                    continue;
                }

                bool bIsRemove = false;
                string sEnum = aEnum[i];
                if (sEnum.IndexOf("-") == 0)
                {
                    sEnum = aEnum[i].Remove(0, 1);
                    bIsRemove = true;
                }

                T eEnum = (T)System.Enum.Parse(typeof(T), sEnum);

                if (bIsRemove)
                {
                    if (aType.Contains(eEnum))
                    {
                        aType.Remove(eEnum);
                    }
                    else
                    {
                        Debug.LogError(string.Format("移除{0}枚举集合异常", eEnum.ToString()));
                    }
                }
                else
                {
                    if (!aType.Contains(eEnum))
                    {
                        aType.Add(eEnum);
                    }
                    else
                    {
                        Debug.LogError(string.Format("添加{0}枚举集合异常", eEnum.ToString()));
                    }
                }

            }
        }

        /// <summary>
        /// Builds a fresh list with no duplicate check and no "-" handling; empty pieces are
        /// skipped.
        /// </summary>
        public static List<T> ConvertStringToEnumSet<T>(string sTypeSet)
        {
            List<T> aTypes = new List<T>();

            string[] aEnum = sTypeSet.Split(',');
            for (int i = 0; i < aEnum.Length; i++)
            {
                if (aEnum[i] == string.Empty)
                {
                    continue;
                }

                T eEnum = (T)System.Enum.Parse(typeof(T), aEnum[i]);
                aTypes.Add(eEnum);
            }

            return aTypes;
        }
    }
}
