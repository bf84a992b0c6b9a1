// Job 29: the guild, from UICity's guild button (GuildMgr.ToggleWindow) to UIBangPai and its pages.
using Xunit;

public class GuildTests
{
    // log in, make a level-20 role (the guild opens at 20), close the announcement, open the guild window
    private static string Town(string sAccount)
    {
        return "wait 4\ntype Object_1/Input " + sAccount + "\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
            + "type UICreateRole/Camera/Anchor/Panel/Input " + sAccount + "\nclick Button_Chuagjian\nwait 6\n"
            + "click Panel_Di/Image Button_X\nwait 1\nclick Panel_Center/Image Button_Zhong1\nwait 2\n";
    }

    [Fact]
    public void A_guild_made_from_the_list_page_shows_its_name_and_its_leader()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            string sScreen = kRun.Play(Town("lead") + "click Panel_LieBiao/Left/CreateBtn\ntype Panel_Create/Input_Name Alpha\n"
                + "click Panel_Create/CreateBtn\nwait 2\nshow\nquit");
            Assert.Contains("Panel_Di/Sprite_Beibaodikuang1/Label label=\"Alpha\"", sScreen);
            Assert.Contains("Panel_Di/Label_Renshu label=\"人数：1/20\"", sScreen);
            Assert.Contains("Label_Name label=\"lead\"", sScreen);
            Assert.Contains("Label_ZhiWei label=\"帮主\"", sScreen);
        }
    }

    [Fact]
    public void A_one_letter_guild_name_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            string sScreen = kRun.Play(Town("lead") + "click Panel_LieBiao/Left/CreateBtn\ntype Panel_Create/Input_Name A\n"
                + "click Panel_Create/CreateBtn\nwait 0.2\nshow\nquit");
            Assert.Contains("Label_Notice label=\"帮派名称需为2到10个字\"", sScreen);
            Assert.DoesNotContain("Panel_XinXi", sScreen);
        }
    }
}
