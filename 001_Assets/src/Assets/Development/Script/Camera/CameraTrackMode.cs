namespace AssemblyCSharp
{
    /// <summary>
    /// 镜头轨迹的播放方式（配置表中的名字）
    /// </summary>
    public enum CameraTrackMode
    {
        Once = 0,
    }
}
