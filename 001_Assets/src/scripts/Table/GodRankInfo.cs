/*
 * A per-rank record with no logic. Its last six fields match OutGolw's outline fields one to one
 * in type and order: color, light strength, ring count, bloom, width and maximum distance.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 元神品阶（神表的 God 节点）：属性上限、注灵与培育数值、品阶颜色、外发光和描边
    /// </summary>
    public class GodRankInfo
    {
        public uint mRank;
        public uint mUpperSingleAttribute;
        public uint mNeedAnima;
        public float mSuccessRate;
        public uint mFailLoseAnima;
        public uint mBreedBasicValue;
        public Color mColor;
        public bool mIsShowOut;
        public Color mOutColor;
        public float mOutZoom;
        public string mGodEffectPath;
        public uint mPromoteSuccessRateConsume;
        public string mRankName;
        public Color mRankNameColor;

        // 角色外发光（描边）参数
        public Color Color;
        public float Light;
        public int LightNum;
        public float Bloom;
        public float OutLine;
        public float DIS;
    }
}
