/*
 * Hook that builds a Skill object for a skill ID.
 */
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 技能创建者(SkillFactory.Creator): 克隆技能模板时创建项目自己的技能类型
    /// </summary>
    public interface ISkillCreator
    {
        Skill CreateObject(UInt32 skillId);
    }
}
