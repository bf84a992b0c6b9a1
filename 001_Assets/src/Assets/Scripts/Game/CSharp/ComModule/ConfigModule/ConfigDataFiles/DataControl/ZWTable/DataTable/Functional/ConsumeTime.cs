/*
 * Data holder for a single time-consumption value read from table data.
 */
namespace AssemblyCSharp
{
    public class ConsumeTime
    {
        //消耗的时间
        public float m_fConsumeTime;
    }
}
