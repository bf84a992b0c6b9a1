// Job 24: mental arts (UIXinFa), from the town's button.
using Xunit;

public class MentalTests
{
    private const string XINFA = "click Image Button_Zuo6\nwait 2\n";

    [Fact]
    public void The_mental_arts_window_shows_the_first_chart_from_the_table()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 30;
            string s = kRun.Play(GameRun.TOWN + XINFA + "show\nquit");
            Assert.Contains("UIXinFa/Camera/Anchor/Panel_Di/Label_name label=\"太极心法\"", s);
            Assert.Contains("Object_XinFa/Label_JingXiuXiaoHaoNum label=\"100\"", s);
            Assert.Contains("Object_XinFa/Label_ChengGongLv2 label=\"100%\"", s);
            Assert.Contains("Object_XinFa/Label_JingLianGet2 label=\"物理攻击\\n物理防御\"", s);
        }
    }
}
