// Jobs 18 and 22: the bag's items (pages, tips, use, sell) and the combat power, from the town.
using Xunit;

public class GrowthTests
{
    // log in, create a role, close the announcement (GameRun.TOWN once the lead lands it on main)
    private const string TOWN = "wait 4\ntype Object_1/Input carl\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
        + "type UICreateRole/Camera/Anchor/Panel/Input carly\nclick Button_Chuagjian\nwait 8\nclick Image Button_X\nwait 1\n";

    // a new role's first items: 10002 the sword it wears, 10003 five experience pills, 10004 a big pill (level 10)
    private const string BAG = "click Image Button_Zuo1\nwait 1\n";

    [Fact]
    public void Using_an_experience_pill_raises_the_level_and_selling_one_pays_its_price()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + BAG
                + "click Grid/10003\nwait 1\nshow\nclick Panel_normal/Button1\nwait 1\n"
                + "click Grid/10003\nwait 1\nclick Panel_normal/Button2\nwait 1\nclick Button_QueDingLeft\nwait 1\nshow\n"
                + "click UICharacter/Camera/Anchor/Button_Close\nwait 1\nshow\nquit");
            Assert.Contains("Panel_normal/Label_name label=\"[ffffff]经验丹\"", s);
            Assert.Contains("[ffe349]出售价格：10金币[-]", s);
            Assert.Contains("Panel_normal/Button1/Label label=\"使用\"", s);
            Assert.Contains("Panel_Info/Label_Level label=\"5\"", s);
            Assert.Contains("Grid/10003/Label_Count label=\"3\"", s);
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"10\"", s);
        }
    }

    [Fact]
    public void A_pill_above_the_role_level_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + BAG + "click Grid/10004\nwait 1\nclick Panel_normal/Button1\nshow\nquit");
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"等级不足，无法使用\"", s);
            Assert.Contains("Panel_Info/Label_Level label=\"1\"", s);
            Assert.Contains("Grid/10004/Label_Count label=\"1\"", s);
        }
    }

    [Fact]
    public void The_combat_power_counts_the_worn_sword()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + "show\n" + BAG + "show\nquit");
            Assert.Contains("Panel_Info/Label_phyatk label=\"80\"", s);
            Assert.Contains("Panel_Info/Label_ZhanLi label=\"313\"", s);
            Assert.Contains("UICity/Camera/Anchor_Renwutouxiang/Panel/Label_Zhali label=\"313\"", s);
        }
    }
}
