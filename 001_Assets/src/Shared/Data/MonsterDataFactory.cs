/*
 * Singleton registry of MonsterData templates keyed by Id; the first template added under an id
 * wins, and later ones are ignored. CreateMonsterData returns a copy made with Clone(true), while
 * GetMonsterTemplet returns the stored template object itself, which all callers share. Creator is
 * only stored here for other code to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
    public class MonsterDataFactory : Singleton<MonsterDataFactory>
    {
        private IMonsterCreator m_creator;

        Dictionary<UInt32, MonsterData> m_monsterDataDict = new Dictionary<uint, MonsterData>();

        public void AddMonster(MonsterData monsterTemplet)
        {
            if (!m_monsterDataDict.Keys.Contains(monsterTemplet.Id))
            {
                m_monsterDataDict.Add(monsterTemplet.Id, monsterTemplet);
            }
        }

        public MonsterData GetMonsterTemplet(UInt32 monsterTempletId)
        {

            if (m_monsterDataDict.Keys.Contains(monsterTempletId))
            {
                return m_monsterDataDict[monsterTempletId];
            }
            return null;
        }

        public MonsterData CreateMonsterData(UInt32 monsterDataId)
        {
            var m = this.GetMonsterTemplet(monsterDataId);
            if (m == null)
            {
                // An unknown id throws here, whereas GetMonsterTemplet returns null for the same
                // case.
                throw new Exception("怪物数据模板：" + monsterDataId + "不存在，创建数据对象失败");
            }
            return m.Clone(true);
        }

        public void Clear()
        {
            // Only the templates are dropped; Creator keeps its value.
            m_monsterDataDict.Clear();
        }

        public IMonsterCreator Creator
        {
            get
            {
                return m_creator;
            }
            set
            {
                m_creator = value;
            }
        }
    }
}
