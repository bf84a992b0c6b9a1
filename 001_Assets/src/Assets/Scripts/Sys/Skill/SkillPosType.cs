namespace AssemblyCSharp
{
    /// <summary>
    /// 技能槽位
    /// </summary>
    public enum SkillPosType
    {
        SKILLPOS_TYPE_DEFENSESKILL = 4,
    }
}
