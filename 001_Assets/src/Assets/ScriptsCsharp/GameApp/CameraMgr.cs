/*
 * CameraData holds one camera's name, parent, position, rotation, scale and render settings as
 * plain public fields, with no behaviour of its own.
 */
using UnityEngine;
using Util = System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 摄像机相关参数
    /// </summary>
    public class CameraData
    {
        public string Name;

        public Transform Parent;

        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;

        /// <summary>
        /// Fields from clearFlag to NearClipPlane mirror Camera settings, but nothing here applies
        /// them to a camera.
        /// </summary>
        public CameraClearFlags clearFlag;
        public Color BackgroundColor;
        public int CullingMask;
        public bool IsOrthographic;
        public float FarClipPlane;
        public float NearClipPlane;

        public Matrix4x4 TransMatrix;

        public RenderingPath RenderPath;
    }
}
