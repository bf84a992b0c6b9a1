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
            Assert.Contains("UISkill/Camera/Anchor/Panel_Zhudongjineng/GameObject_1/11001 toggle=", s);
            Assert.Contains("UISkill/Camera/Anchor/Panel_Zhudongjineng/GameObject_Di4/GameObject1/11001 toggle=", s);
            Assert.Contains("UISkill/Camera/Anchor/Panel_Yeqian/GameObject_Yeqian/Toggle1 toggle=", s);
        }
    }

    [Fact]
    public void A_connection_lost_with_the_skill_window_open_goes_back_to_the_login_screen_without_an_error()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 5;
            // the server goes down a few seconds after the town's announcement setting is written, the skill window then open
            string sPrefs = System.IO.Path.Combine(kRun.PersistentData, "PlayerPrefs.txt");
            System.Threading.Tasks.Task.Run(() =>
            {
                while (!System.IO.File.Exists(sPrefs) || !System.IO.File.ReadAllText(sPrefs).Contains("IgnoreAnnouncement"))
                {
                    System.Threading.Thread.Sleep(200);
                }
                System.Threading.Thread.Sleep(5000);
                kRun.Server.Stop();
            });
            System.IO.TextWriter kError = System.Console.Error;
            System.IO.StringWriter kLog = new System.IO.StringWriter();
            System.Console.SetError(kLog);
            string s;
            try
            {
                s = kRun.Play(TOWN + "click Panel_Bottom/Panel_Bottom/Image Button_Zuo2\nwait 1\nshow\nwait 60\nclick Button_QueDingCenter\nwait 5\nshow\nquit");
            }
            finally
            {
                System.Console.SetError(kError);
            }
            // the lost connection's alert, confirmed, leads to the login screen
            int nSkill = s.IndexOf("UISkill/Camera/Anchor/Panel_Zhudongjineng/GameObject_1/11001 toggle=");
            Assert.True(nSkill >= 0, s);
            Assert.Contains("UILogin/Camera/Anchor/Panel_DengLu/Object_3/Button_DengLu button", s.Substring(nSkill));
            Assert.DoesNotContain("UISkill.OnDestroy", kLog.ToString());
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

    // the skill window at level 30: the school's skills up to that level, each at level 1; 破军斩 (11002) picked
    private const string SKILLS = "click Panel_Bottom/Panel_Bottom/Image Button_Zuo2\nwait 1\nclick Panel_Zhudongjineng/GameObject_2/11002\nwait 1\n";
    private const string UPGRADE = "click Panel_Yeqian/GameObject_Xia/Image Button\n";

    [Fact]
    public void A_skill_is_raised_a_level_for_its_money()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 30;
            // an experience pill sold from the bag pays the 10 gold that level 2 costs
            string s = kRun.Play(GameRun.TOWN + "click Image Button_Zuo1\nwait 1\nclick Grid/10003\nwait 1\nclick Panel_normal/Button2\nwait 1\n"
                + "click Button_QueDingLeft\nwait 1\nclick UICharacter/Camera/Anchor/Button_Close\nwait 1\n" + SKILLS + "show\n"
                + UPGRADE + "wait 1\nshow\nclick Panel_Yeqian/GameObject_Yeqian/Toggle2\nwait 1\nshow\nquit");
            int nAfter = s.IndexOf("Panel_Zhudongjineng/GameObject_2/Sprite_Di/Label_Jinengdengji label=\"Lv.2\"");
            Assert.True(nAfter > 0);
            Assert.Contains("Panel_Zhudongjineng/GameObject_2/Sprite_Di/Label_Jinengdengji label=\"Lv.1\"", s.Substring(0, nAfter));
            Assert.Contains("Panel_Zhudongjineng/GameObject_9/Sprite_Di/Label_Jinengdengji label=\"Lv.0\"", s);
            Assert.Contains("Panel_Zhudongjineng/GameObject_Di4/GameObject1/11001/Sprite_Icon sprite=skill_11001", s);
            string sAfter = s.Substring(nAfter);
            Assert.Contains("GameObject_Xia/Sprite_Jinbi/Label label=\"20\"", sAfter);
            Assert.Contains("Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"0\"", sAfter);
            Assert.Contains("GameObject_Shang/Label_3/Label_Baifenzhi label=\"110%攻击力\"", sAfter);
            // the worn skill's level counts in the combat power: its rise pops up
            Assert.Contains("UICombatPower/Camera/Anchor/Panel/AddPanel(Clone)/AddLabel label=\"5\"", s);
            Assert.Contains("Panel_Beidongjineng/GameObject_Beidongjineng/GameObject_1/19001", sAfter);
        }
    }

    [Fact]
    public void Without_the_money_a_skill_stays_at_its_level()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 30;
            string s = kRun.Play(GameRun.TOWN + SKILLS + UPGRADE + "show\nwait 0.3\nshow\nwait 0.3\nshow\nwait 1\nshow\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"金币不足，是否快速购买？\"", s);
            Assert.Contains("Panel_Zhudongjineng/GameObject_2/Sprite_Di/Label_Jinengdengji label=\"Lv.1\"", s);
            Assert.DoesNotContain("Label_Jinengdengji label=\"Lv.2\"", s);
        }
    }

    // the skill window at level 30: the first four skills stand in the four slots (the server's first free slot for each)
    private const string SKILL_WINDOW = "click Panel_Bottom/Panel_Bottom/Image Button_Zuo2\nwait 1\n";
    private const string REOPEN = "click UISkill/Camera/Anchor/Panel_Di/Image Button\nwait 1\n" + SKILL_WINDOW;

    [Fact]
    public void A_skill_dragged_onto_a_slot_takes_it_and_one_dragged_off_leaves_its_slot()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 30;
            // 战神怒 (11005) onto the second slot (破军斩 there), then the first slot's 横扫千军 dragged off; the window
            // opened again shows the slots as the server keeps them
            string s = kRun.Play(GameRun.TOWN + SKILL_WINDOW + "drag Panel_Zhudongjineng/GameObject_5/11005 GameObject_Di4/GameObject2/11002\nwait 1\nshow\n"
                + "drag GameObject_Di4/GameObject1/11001 Panel_Zhudongjineng/GameObject_9/11009\nwait 1\n" + REOPEN + "show\nquit");
            int nReopened = s.LastIndexOf("UIHeadBoard/Player/Name");
            string sFirst = s.Substring(0, nReopened), sAfter = s.Substring(nReopened);
            Assert.Contains("GameObject_Di4/GameObject2/11005/Sprite_Icon sprite=skill_11005", sFirst);
            Assert.Contains("GameObject_Di4/GameObject1/11001/Sprite_Icon sprite=skill_11001", sFirst);
            Assert.Contains("GameObject_Di4/GameObject1/Toggle_1 toggle=", sAfter);
            Assert.Contains("GameObject_Di4/GameObject2/11005/Sprite_Icon sprite=skill_11005", sAfter);
            Assert.Contains("GameObject_Di4/GameObject3/11003/Sprite_Icon sprite=skill_11003", sAfter);
            Assert.DoesNotContain("GameObject_Di4/GameObject2/11002", sAfter);
        }
    }

    [Fact]
    public void A_skill_not_learned_yet_is_not_put_in_a_slot()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 30;
            // 万剑归宗 (11009) is still at Lv.0
            string s = kRun.Play(GameRun.TOWN + SKILL_WINDOW + "drag Panel_Zhudongjineng/GameObject_9/11009 GameObject_Di4/GameObject4/11004\nwait 0.5\n"
                + REOPEN + "show\nquit");
            Assert.Contains("Panel_Zhudongjineng/GameObject_9/Sprite_Di/Label_Jinengdengji label=\"Lv.0\"", s);
            Assert.Contains("GameObject_Di4/GameObject4/11004/Sprite_Icon sprite=skill_11004", s);
            Assert.DoesNotContain("GameObject_Di4/GameObject4/11009", s);
        }
    }

    [Fact]
    public void A_level_reached_in_play_gives_the_skills_it_opens_and_the_passive_counts_at_once()
    {
        using (GameRun kRun = new GameRun())
        {
            // five experience pills take a new role from level 1 to 10: 旋风斩 (11004) opens at 8, the passive 铁骨 (19001, 50 life) at 10;
            // the open character screen shows the new values at once
            string sPills = "";
            for (int i = 0; i < 5; i++)
            {
                sPills += "click Grid/10003\nwait 0.5\nclick Panel_normal/Button1\nwait 0.5\n";
            }
            string s = kRun.Play(GameRun.TOWN + "click Image Button_Zuo1\nwait 1\n" + sPills + "show\n"
                + "click UICharacter/Camera/Anchor/Button_Close\nwait 1\n" + SKILL_WINDOW + "show\nquit");
            Assert.Contains("UICharacter/Camera/Anchor/Panel_Info/Label_Level label=\"10\"", s);
            Assert.Contains("UICharacter/Camera/Anchor/Panel_Info/Label_hpmax label=\"1050\"", s);
            Assert.Contains("UICharacter/Camera/Anchor/Panel_Info/Label_ZhanLi label=\"325\"", s);
            Assert.Contains("Panel_Zhudongjineng/GameObject_4/Sprite_Di/Label_Jinengdengji label=\"Lv.1\"", s);
            Assert.Contains("GameObject_Beidongjineng/GameObject_1/19001/Sprite/Label label=\"1\"", s);
        }
    }

    // pills take a new role to level 8: 破军斩, 裂地击 and 旋风斩 (11002-11004) open out of the slots, so the combat power counts
    // the slot's 横扫千军 alone (317); the 获得技能 window's OK opens the skill window, and 破军斩 dragged onto the second slot
    // counts at once (322)
    [Fact]
    public void A_skill_opened_in_play_waits_out_of_the_slots_and_counts_once_placed()
    {
        using (GameRun kRun = new GameRun())
        {
            string sPills = "";
            for (int i = 0; i < 3; i++)
            {
                sPills += "click Grid/10003\nwait 0.5\nclick Panel_normal/Button1\nwait 0.5\n";
            }
            string s = kRun.Play(GameRun.TOWN + "click Image Button_Zuo1\nwait 1\n" + sPills + "wait 1.5\nshow\n"
                + "click UIGetItemWindow/Camera/Anchor/Panel/Button_QueDing\nwait 1\nshow\n"
                + "drag Panel_Zhudongjineng/GameObject_2/11002 GameObject_Di4/GameObject2/Toggle_2\nwait 1\n"
                + "click UISkill/Camera/Anchor/Panel_Di/Image Button\nwait 1\nshow\nquit");
            string[] aShows = s.Split("UIHeadBoardRoot/UIHeadBoard/Player/Name");     // each show begins so
            Assert.Contains("UICity/Camera/Anchor_Renwutouxiang/Panel/Label_Zhali label=\"317\"", aShows[1]);
            Assert.Contains("GameObject_Di4/GameObject1/11001/Sprite_Icon sprite=skill_11001", aShows[2]);
            Assert.Contains("GameObject_Di4/GameObject2/Toggle_2 toggle=", aShows[2]);
            Assert.Contains("GameObject_Di4/GameObject3/Toggle_3 toggle=", aShows[2]);
            Assert.Contains("GameObject_Di4/GameObject4/Toggle_4 toggle=", aShows[2]);
            Assert.Contains("UICity/Camera/Anchor_Renwutouxiang/Panel/Label_Zhali label=\"322\"", aShows[3]);
        }
    }

    [Fact]
    public void A_skill_opened_by_a_pill_after_the_skill_window_was_closed_is_at_level_1()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 2;    // the skill window opens at level 2
            // the skill window opened and closed; a pill then takes the role to level 5, which opens 裂地击 (11003); the
            // notice's OK opens the skill window
            string s = kRun.Play(GameRun.TOWN + SKILL_WINDOW + "click UISkill/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
                + "click Image Button_Zuo1\nwait 1\nclick Grid/10003\nwait 0.5\nclick Panel_normal/Button1\nwait 0.5\n"
                + "click UICharacter/Camera/Anchor/Button_Close\nwait 3\nclick UIGetItemWindow/Camera/Anchor/Panel/Button_QueDing\nwait 1\nshow\nquit");
            Assert.Contains("UIHeadBoard/Player/Name label=\"Lv.5 ", s);
            Assert.Contains("Panel_Zhudongjineng/GameObject_3/11003/Sprite_Icon sprite=skill_11003", s);
            Assert.Contains("Panel_Zhudongjineng/GameObject_3/Sprite_Di/Label_Jinengdengji label=\"Lv.1\"", s);
        }
    }

    [Fact]
    public void Three_fragments_make_a_skill_book_fewer_are_refused_and_the_book_raises_its_skill()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 30;
            kRun.Server.p_bNewRoleSkillBooks = true;
            // the bag: 锐意秘籍 (10006, one) and 锐意残卷 (10007, five); the book raises the passive 锐意 (19003, Lv.1 at level 30)
            const string USE = "wait 0.5\nclick Panel_normal/Button1\nwait 0.3\nshow\n";
            string s = kRun.Play(GameRun.TOWN + "click Image Button_Zuo1\nwait 1\nclick Grid/10007\n" + USE + "click Grid/10007\n" + USE
                + "click Grid/10006\n" + USE + "click UIGetItemWindow/Camera/Anchor/Panel/Button_QueDing\nwait 1\n"   // its OK opens the skill window
                + "click Panel_Yeqian/GameObject_Yeqian/Toggle2\nwait 1\nshow\nclick UISkill/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
                + "click Image Button_Zuo1\nwait 1\nshow\nquit");
            string[] aShows = s.Split("UIHeadBoardRoot/UIHeadBoard/Player/Name");     // each show begins so
            Assert.Contains("Label_Notice label=\"获得[3f8ac7]锐意秘籍[-] x1\"", aShows[1]);     // the gain notice follows the combine's
            Assert.Contains("Panel_Beibao/Grid/10006/Label_Count label=\"2\"", aShows[1]);
            Assert.Contains("Panel_Beibao/Grid/10007/Label_Count label=\"2\"", aShows[1]);
            Assert.Contains("Label_Notice label=\"材料不足\"", aShows[2]);
            Assert.Contains("Panel_Beibao/Grid/10007/Label_Count label=\"2\"", aShows[2]);
            Assert.Contains("UIGetItemWindow/Camera/Anchor/Panel/Label_TiShi1 label=\"锐意\"", aShows[3]);
            Assert.Contains("GameObject_Beidongjineng/GameObject_2/19003/Sprite/Label label=\"2\"", aShows[4]);
            Assert.Contains("Panel_Beibao/Grid/10006/Label_Count label=\"1\"", aShows[5]);
        }
    }
}
