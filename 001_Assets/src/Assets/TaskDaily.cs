/*
 * Holds one daily task entry's id, state and star value, read from an archive and copied by Clone.
 */
namespace AssemblyCSharp
{
    public class TaskDaily
    {
        public TaskDaily()
        {
        }

        public uint TaskID
        {
            get { return m_uTaskID; }
            set { m_uTaskID = value; }
        }

        public uint State
        {
            get { return m_uState; }
            set { m_uState = value; }
        }

        public uint Star
        {
            get { return m_uStar; }
            set { m_uStar = value; }
        }

        public void DeSerialize(MemoryArchive memoryArchive)
        {
            // Reads three uints in fixed order: task id, then state, then star.
            TaskID = memoryArchive.GetUInt();
            State = memoryArchive.GetUInt();
            Star = memoryArchive.GetUInt();
        }

        public TaskDaily Clone()
        {
            // The three values are copied into a fresh object, so changing the copy does not touch
            // the original.
            TaskDaily dt = new TaskDaily();
            dt.TaskID = this.TaskID;
            dt.State = this.State;
            dt.Star = this.Star;
            return dt;
        }

        private uint m_uTaskID;
        private uint m_uState;
        private uint m_uStar;
    }
}
