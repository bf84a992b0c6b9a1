/*
 * Holds one camera track: an ID, a play mode that starts as Once, and an initially empty list of
 * TrackData entries.
 */
using System.Collections.Generic;
using UnityEngine;


namespace AssemblyCSharp
{
public class CameraTrackData
{
    //模式1 仅播放一次追踪就会结束
    //模式2 会重复播放整个追踪
    public uint ID;
    public CameraTrackMode TrackStyle;
    public List<TrackData> TrackDataList;


    public CameraTrackData()
    {
        TrackStyle = CameraTrackMode.Once;
        TrackDataList = new List<TrackData>();
    }
}
}
