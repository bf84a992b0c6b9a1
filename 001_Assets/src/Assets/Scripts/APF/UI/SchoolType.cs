/*
 * Class codes numbered from 101; the enum has no zero member.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 职业
    /// </summary>
    public enum SchoolType
    {
        FENCER = 101,
        ALCHEMIST = 102,
        BLADEMASTER = 103,
    }
}
