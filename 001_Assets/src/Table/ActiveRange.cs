namespace AssemblyCSharp
{
    /// <summary>
    /// NPC 出现的任务区间
    /// </summary>
    public class ActiveRange
    {
        public uint StartTaskID;
        public uint EndTaskID;
    }
}
