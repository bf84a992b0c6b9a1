/*
 * Singleton store, filled by PlayerDataTable.Init, for PlayerData templates and persistent
 * attribute ids. CreatePlayerData clones a template and throws for an unknown id, while
 * GetPlayerDataTemplet returns the shared template or null. IsAttributePersitence is a linear scan
 * over the registered ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
    public class PlayerDataFactory : Singleton<PlayerDataFactory>
    {
        private IPlayerCreator m_creator;
        Dictionary<UInt32, PlayerData> m_playerDataTempletDict = new Dictionary<uint, PlayerData>();
        List<UInt32> m_persistenceList = new List<UInt32>();
        public void AddTemplet(PlayerData playerData)
        {
            // The first template per id wins; a later template with the same id is ignored.
            if (!m_playerDataTempletDict.Keys.Contains(playerData.Id))
            {
                m_playerDataTempletDict.Add(playerData.Id, playerData);
            }
        }

        public PlayerData GetPlayerDataTemplet(UInt32 playerId)
        {

            if (m_playerDataTempletDict.Keys.Contains(playerId))
            {
                return m_playerDataTempletDict[playerId];
            }
            return null;
        }

        public void RegisterPersistenceAttribute(uint attributeId)
        {
            // Duplicate ids are kept. They do not change the result of IsAttributePersitence.
            m_persistenceList.Add(attributeId);
        }
        public PlayerData CreatePlayerData(UInt32 playerId)
        {
            var m = this.GetPlayerDataTemplet(playerId);
            if (m == null)
            {
                throw new Exception("玩家数据模板：" + playerId + "不存在");
            }
            return m.Clone();
        }

        public bool IsAttributePersitence(UInt32 attributeId)
        {
            for (int i = 0; i < m_persistenceList.Count; i++)
            {
                if (m_persistenceList[i] == attributeId)
                {
                    return true;
                }
            }
            return false;
        }

        public void Clear()
        {
            // Only the templates are dropped; persistence ids and Creator remain. Loading the
            // table again after Clear therefore adds the same persistence ids a second time.
            m_playerDataTempletDict.Clear();
        }

        public IPlayerCreator Creator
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
