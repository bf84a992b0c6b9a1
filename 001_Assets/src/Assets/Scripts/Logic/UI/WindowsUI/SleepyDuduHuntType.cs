/*
 * Hunt type codes 1 to 3; inserting a member shifts the later values.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 贪睡嘟嘟的狩猎类型
    /// </summary>
    public enum SleepyDuduHuntType
    {
        JINJIAO = 1,
        SANGHUATURMAI,
        HAIXIANSHOU,
    }
}
