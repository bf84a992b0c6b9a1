namespace AssemblyCSharp
{
    /// <summary>
    /// 剧情时间线中的新手引导步骤（ScenarioLineExecute.SetGuideUI按名称解析）
    /// </summary>
    public enum GuideStep
    {
        DIALOGUE,           //对话
        MOVE_CONTROL,       //移动操作
        SKILL,              //普通攻击
        SKILL2,             //技能按钮
    }
}
