/*
 * Subclasses EventDelegate to carry an extra integer, nArg, which defaults to 100.
 */
namespace AssemblyCSharp
{
    class dele:EventDelegate
    {
        public int nArg = 100;
        public dele(EventDelegate.Callback call) : base(call)
        {
        }
    }
}
