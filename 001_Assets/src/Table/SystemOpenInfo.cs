/*
 * Holds a system ID together with the level at which that system opens.
 */
namespace  AssemblyCSharp
{
    public class SystemOpenInfo
    {
        public uint SystemOpenLvl;
        public uint SystemID;
        public SystemOpenInfo(uint openlvl, uint sysID)
        {
            SystemOpenLvl = openlvl;
            SystemID = sysID;
        }
    }
}
