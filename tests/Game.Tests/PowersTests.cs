// Jobs 23-26: skills, mental arts, god and spirits, from the town's buttons.
using Xunit;

public class PowersTests
{
    // log in, create a role and close the announcement (GameRun.TOWN once the lead has landed it)
    private const string TOWN = "wait 4\ntype Object_1/Input powers\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
        + "type UICreateRole/Camera/Anchor/Panel/Input powers\nclick Button_Chuagjian\nwait 6\nclick Panel_Di/Image Button_X\nwait 1\n";

    [Fact]
    public void The_skill_button_opens_the_skill_window_on_its_active_skills()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 5;
            string s = kRun.Play(TOWN + "click Panel_Bottom/Panel_Bottom/Image Button_Zuo2\nwait 1\nshow\nquit");
            Assert.Contains("UISkill/Camera/Anchor/Panel_Zhudongjineng/GameObject_1/Toggle toggle=", s);
            Assert.Contains("UISkill/Camera/Anchor/Panel_Zhudongjineng/GameObject_Di4/GameObject1/Toggle_1 toggle=", s);
            Assert.Contains("UISkill/Camera/Anchor/Panel_Yeqian/GameObject_Yeqian/Toggle1 toggle=", s);
        }
    }

    [Fact]
    public void Below_the_skill_open_level_the_town_shows_no_skill_button()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + "click Panel_Bottom/Panel_Bottom/Image Button_Zuo2\nwait 1\nshow\nquit");
            Assert.Contains("no such object: Panel_Bottom/Panel_Bottom/Image Button_Zuo2", s);
            Assert.Contains("UICity/Camera/Anchor_Youxia/Panel_Bottom/Panel_Bottom/Image Button_Zuo1 button", s);
            Assert.DoesNotContain("UISkill/", s);
        }
    }
}
