/*
 * Plain data holder: a camera position and rotation, both Vector3.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 选人、创建角色场景的镜头位置与朝向
    /// </summary>
    public class CameraConfig
    {
        public Vector3 Position;
        public Vector3 Rotation;
    }
}
