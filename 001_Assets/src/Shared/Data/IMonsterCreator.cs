/*
 * Hook that builds a MonsterData object for a monster template ID.
 */
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 怪物数据创建者(MonsterDataFactory.Creator): 克隆怪物数据模板时创建项目自己的怪物数据类型
    /// </summary>
    public interface IMonsterCreator
    {
        MonsterData CreateMonster(UInt32 monsterTempletId);
    }
}
