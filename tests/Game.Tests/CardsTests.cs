// Jobs 27-28: magic ghosts (MoHun) and demon cards (HuaMo), from the town's buttons.
using Xunit;

public class CardsTests
{
    // log in, create a role and close the announcement (GameRun.TOWN once the lead has landed it)
    private const string TOWN = "wait 4\ntype Object_1/Input cards\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
        + "type UICreateRole/Camera/Anchor/Panel/Input cards\nclick Button_Chuagjian\nwait 6\nclick Panel_Di/Image Button_X\nwait 1\n";

    [Fact]
    public void The_FengMo_button_opens_the_magic_ghost_window_on_its_equip_page()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nshow\nquit");
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_Yeqain/Toggle_1 toggle=on", s);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ZhuangBei/Sprite_Di/Label_1 label=\"物攻\"", s);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ZhuangBei/Sprite_Di/Label_7 label=\"生命\"", s);
        }
    }

    [Fact]
    public void Below_the_open_level_the_town_shows_no_FengMo_button()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nshow\nquit");
            Assert.Contains("no such object: Panel_Center/Image Button_Zhong5", s);
            Assert.Contains("UICity/Camera/Anchor_Youxia/Panel_Bottom/Panel_Bottom/Image Button_Zuo1 button", s);
            Assert.DoesNotContain("UIMoHun/", s);
        }
    }
}
