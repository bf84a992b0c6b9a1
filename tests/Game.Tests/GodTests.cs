// Job 25: the god (YuanShen) window from the town's button: breed, save, inject anima, practice to the next rank.
using Xunit;

public class GodTests
{
    /// <summary>
    /// Opens the god window from the town: the `Button_Zhong4` click, then half a second for the
    /// window to come up.
    /// </summary>
    private const string GOD = "click Image Button_Zhong4\nwait 0.5\n";
    /// <summary>
    /// Clicks the white crystal (item 130100001) on the practice page. The first test says five of
    /// them give the 100 anima rank 0 needs, so each adds 20.
    /// </summary>
    private const string CRYSTAL = "click Panel_Xiulian/130100001\nwait 0.3\n";

    [Fact]
    public void The_god_is_bred_and_practised_to_its_next_rank()
    {
        // Each test gets its own `GameRun`, and the role it creates starts at level 26
        // (`p_uNewRoleLevel`), the level the breed and practice pages are tried at here.
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 26;
            // breed for 20 silver and keep it; then five white crystals from the quick buy give the 100 anima rank 0 needs
            string s = kRun.Play(GameRun.TOWN + GOD + "click Panel_Qianghua/Toggle2\nclick Image Button_Qianghua\nwait 0.5\nshow\n"
                + "click Image Button_Baocun\nwait 0.5\nclick Panel_Yeqain/Toggle_2\nwait 0.3\n" + CRYSTAL
                + "click Button_QueDingLeft\nwait 1\nclick GameObject_1/1\nwait 0.5\nclick Button_QueDingLeft\nwait 1\nclick UIQuickBuy/Camera/Anchor/Panel_Di/Image Button\nwait 0.5\n"
                + CRYSTAL + CRYSTAL + "show\n" + CRYSTAL + CRYSTAL + CRYSTAL + "click Panel_Xiulian/Image Button1\nwait 0.3\nshow\nquit");
            // The first print of 40 of 100 anima splits the output. Everything before it comes
            // from the breed and save part of the script; everything after it comes from the
            // crystals and the practice.
            int nSaved = s.IndexOf("Panel_Xiulian/Sprite_Di/Label2 label=\"灵力40/100\"");
            // `IndexOf` gives -1 when the label never printed, so this also checks that the anima
            // reached 40/100 at some show.
            Assert.True(nSaved > 0);
            // The save button and the 180 silver asserted here belong to the show right after the
            // breed. 180 is 200 less the 20 silver the breed cost.
            string sBred = s.Substring(0, nSaved);
            Assert.Contains("Panel_Qianghua/Label7/Label2 label=\"+2\"", sBred);
            Assert.Contains("Panel_Qianghua/Image Button_Baocun button", sBred);
            Assert.Contains("Sprite_Yinyuanbao_Di/Label label=\"180\"", sBred);
            string sAfter = s.Substring(nSaved);
            // a new role's rate is the server's for rank 0 (100%)
            Assert.Contains("Panel_Xiulian/Label2 label=\"100%\"", s);
            // The attribute the breed raised by 2 stands at 2/10 once saved. Before any breed it
            // reads 0/10, as the last test asserts.
            Assert.Contains("Panel_Qianghua/Label7/Label1 label=\"2/10\"", s);
            Assert.Contains("Panel_Xiulian/130100001/Background/Label label=\"3\"", s);
            // Practising rank 0 spends the 100 anima and shows 0 anima toward 200, the next rank's
            // need.
            Assert.Contains("Panel_Xiulian/Sprite_Di/Label2 label=\"灵力0/200\"", sAfter);
            Assert.Contains("Panel_Qianghua/Label2 label=\"[ffffff]灵童\"", s);
            Assert.Contains("Label_Notice label=\"元神修炼成功\"", sAfter);
        }
    }

    // a breed cancelled and bred again rolls other changes (rank 0, basic value 1: each moves by -1 .. +3 for type 2)
    [Fact]
    public void A_second_breed_gives_other_changes()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 26;
            // Breeds once, shows, cancels with `Button_Quxiao`, breeds again and shows again.
            string s = kRun.Play(GameRun.TOWN + GOD + "click Panel_Qianghua/Toggle2\nclick Image Button_Qianghua\nwait 0.5\nshow\n"
                + "click Image Button_Quxiao\nwait 0.3\nclick Image Button_Qianghua\nwait 0.5\nshow\nquit");
            // Each show prints the `Toggle1` button line once, so two shows split the output into
            // three parts. `aShow[0]` is everything before the first show.
            string[] aShow = s.Split("Panel_Qianghua/Toggle1 button");
            Assert.Equal(3, aShow.Length);
            // First roll: +2 and +0. Second roll: +3 and +1. All four lie inside the -1 .. +3
            // range.
            Assert.Contains("Panel_Qianghua/Label7/Label2 label=\"+2\"", aShow[1]);
            Assert.Contains("Panel_Qianghua/Label8/Label2 label=\"+0\"", aShow[1]);
            Assert.Contains("Panel_Qianghua/Label7/Label2 label=\"+3\"", aShow[2]);
            Assert.Contains("Panel_Qianghua/Label8/Label2 label=\"+1\"", aShow[2]);
            // 160 is 200 less two breeds of 20 each, so the cancelled breed is not refunded.
            Assert.Contains("Sprite_Yinyuanbao_Di/Label label=\"160\"", aShow[2]);
        }
    }

    [Fact]
    public void A_breed_the_money_does_not_pay_asks_for_a_quick_buy()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 26;
            // `Toggle1` picks the breed paid in money (金币). A new role here does not have enough,
            // so the alert offers a quick buy.
            string s = kRun.Play(GameRun.TOWN + GOD + "click Panel_Qianghua/Toggle1\nclick Image Button_Qianghua\nwait 0.3\nshow\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"金币不足，是否快速购买？\"", s);
            Assert.Contains("Panel_Qianghua/Image Button_Qianghua button", s);
            // The value still reads 0/10, so the refused breed changed nothing and nothing waits
            // to be saved.
            Assert.Contains("Panel_Qianghua/Label7/Label1 label=\"0/10\"", s);
        }
    }
}
