/*
 * Plain pair of uint values, m_Type and m_Count.
 */
namespace AssemblyCSharp
{
    public class PeiYuConsume
    {
        public uint m_Type;
        public uint m_Count;

        public PeiYuConsume()
        {

        }
    }
}
