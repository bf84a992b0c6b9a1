namespace AssemblyCSharp
{
    /// <summary>
    /// 受击特效
    /// </summary>
    public class HitEffect
    {
        /// <summary>
        /// Starts empty rather than null, so reading it needs no null check.
        /// </summary>
        public string effect = string.Empty;
    }
}
