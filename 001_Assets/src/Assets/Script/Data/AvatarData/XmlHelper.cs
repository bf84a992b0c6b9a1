/*
 * Parses XML node text into Unity values: colors from comma-separated 0-255 channels, and vectors
 * through ValueParser.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 读取 XML 节点中的颜色和向量
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// 颜色节点的内容为 "r,g,b" 或 "r,g,b,a"（0-255）
        /// </summary>
        public static Color ReadColor(XmlNode node)
        {
            string[] aValue = node.InnerText.Split(',');
            // Alpha starts at 1, so '255,128,0' gives roughly (1, 0.5, 0, 1). Missing channels
            // become 0.
            Color kColor = new Color(0f, 0f, 0f, 1f);
            kColor.r = ParseChannel(aValue, 0);
            kColor.g = ParseChannel(aValue, 1);
            kColor.b = ParseChannel(aValue, 2);
            if (aValue.Length > 3)
            {
                kColor.a = ParseChannel(aValue, 3);
            }
            return kColor;
        }

        /// <summary>
        /// 向量节点的内容为 "x,y,z"
        /// </summary>
        public static Vector3 ReadVector3(XmlNode node)
        {
            return ValueParser.ConvertStringToVector(node.InnerText);
        }

        private static float ParseChannel(string[] aValue, int nIndex)
        {
            if (nIndex >= aValue.Length)
            {
                return 0f;
            }
            // Uses invariant culture and no clamping, so 510 yields 2. Empty or non-numeric text,
            // including an empty node, throws FormatException.
            return float.Parse(aValue[nIndex].Trim(), CultureInfo.InvariantCulture) / 255f;
        }
    }
}
