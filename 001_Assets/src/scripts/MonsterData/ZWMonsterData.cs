/*
 * Monster data that is also its own factory: CreateMonster returns a new instance whose Id is the
 * given template id.
 */
namespace AssemblyCSharp
{
    public class ZWMonsterData : MonsterData, IMonsterCreator
    {
        public ZWMonsterData()
        {
        }

        public ZWMonsterData(uint monsterTempletId)
        {
            this.Id = monsterTempletId;
        }

        public MonsterData CreateMonster(uint monsterTempletId)
        {
            ZWMonsterData mm = new ZWMonsterData(monsterTempletId);
            return mm;
        }
    }
}
