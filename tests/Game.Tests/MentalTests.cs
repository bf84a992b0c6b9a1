// Job 24: mental arts (UIXinFa), from the town's button.
using Xunit;

public class MentalTests
{
    private const string XINFA = "click Image Button_Zuo6\nwait 2\n";
    // skill points (修为) for silver: practising without them offers the mental arts' quick buy, 100 for 20 silver each time
    private const string BUY = "click GameObject_1/1\nwait 0.3\nclick Button_QueDingLeft\nwait 0.5\n";
    private const string PRACTICE = "click Object_XinFa/Button_XiuLian\nwait 0.5\n";
    /// <summary>
    /// The first PRACTICE finds no skill points and raises the quick-buy alert, which the first
    /// show captures. Two BUYs then give the 200 points that the two charts spend at 100 each. The
    /// last click closes the quick-buy window.
    /// </summary>
    private const string SKILL_POINTS = PRACTICE + "show\nclick Button_QueDingLeft\nwait 1\n" + BUY + BUY + "click UIQuickBuy/Camera/Anchor/Panel_Di/Image Button\nwait 0.5\n";

    [Fact]
    public void The_mental_arts_window_shows_the_first_chart_from_the_table()
    {
        using (GameRun kRun = new GameRun())
        {
            // At level 30 charts 1 to 3 are open and chart 4, which opens at 31, is not.
            kRun.Server.p_uNewRoleLevel = 30;
            string s = kRun.Play(GameRun.TOWN + XINFA + "show\nquit");
            Assert.Contains("UIXinFa/Camera/Anchor/Panel_Di/Label_name label=\"太极心法\"", s);
            Assert.Contains("Object_XinFa/Label_JingXiuXiaoHaoNum label=\"100\"", s);
            Assert.Contains("Object_XinFa/Label_ChengGongLv2 label=\"100%\"", s);
            Assert.Contains("Object_XinFa/Label_JingLianGet2 label=\"物理攻击\\n物理防御\"", s);
        }
    }

    [Fact]
    public void Two_charts_are_practiced_for_skill_points_and_a_chart_above_the_level_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 30;
            // chart 1's first point (100%), then the next page, chart 2's first point (100%); chart 4 opens at 31
            string s = kRun.Play(GameRun.TOWN + XINFA + SKILL_POINTS + PRACTICE + "show\nclick Panel_Button/Button_Right\nwait 1\n" + PRACTICE
                + "show\nclick GameObject_point/Toggle4\nwait 1\n" + PRACTICE + "show\nquit");
            // Each show's dump begins with the head-board name, so aShows[0] is the text before
            // the first show. Any show added to the script shifts the indices below.
            string[] aShows = s.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            string sFirst = aShows[2], sSecond = aShows[3], sRefused = aShows[4];
            // aShows[1] is the show inside SKILL_POINTS, taken while the alert is up.
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"修为不足，是否快速购买？\"", aShows[1]);
            // chart 1: its first point lit, the second point's rate (80%) and attack (40) next, 100 of the 200 points left
            Assert.Contains("Object1/Object_Dian/Toggle1/Background_Cheng sprite=ZW_XF_huid", sFirst);
            Assert.Contains("Object_XinFa/Label_ChengGongLv2 label=\"80%\"", sFirst);
            Assert.Contains("Object_XinFa/Label_JingXiuTiShengNum label=\"40\"", sFirst);
            // 200 bought minus the 100 spent on chart 1 leaves 100. Chart 2 takes the other 100,
            // hence 0 below.
            Assert.Contains("Sprite_Yinyuanbao_Di/Label label=\"100\"", sFirst);
            // chart 2 shows its own name and values: its second point's attack (80)
            Assert.Contains("Panel_Di/Label_name label=\"两仪心法\"", sSecond);
            Assert.Contains("Object2/Object_Dian/Toggle1/Background_Cheng sprite=ZW_XF_huid", sSecond);
            Assert.Contains("Object_XinFa/Label_JingXiuTiShengNum label=\"80\"", sSecond);
            Assert.Contains("Sprite_Yinyuanbao_Di/Label label=\"0\"", sSecond);
            Assert.Contains("Panel_Di/Label_name/Label_Openlevel label=\"开启：[ff0000]31级[-]\"", sRefused);
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"等级达到31级开启\"", sRefused);
        }
    }
}
