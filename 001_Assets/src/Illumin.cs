/*
 * Plain value pair: an illumination color and a float factor.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 角色渲染器的自发光(着色器_IlluminColor/_IlluminFactor)
    /// </summary>
    public struct Illumin
    {
        public Color color;
        public float factor;
    }
}
