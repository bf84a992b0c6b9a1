// Job 29: the guild, from UICity's guild button (GuildMgr.ToggleWindow) to UIBangPai and its pages.
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test builds its own `GameRun`. Every `Play` on that run talks to the same server, so
/// accounts, roles, guilds and applications made in one `Play` are still there when a later `Play`
/// logs in again. The role and guild ids in the scripts come from the order of creation shown in
/// the `CREATE` comment.
/// </summary>
public class GuildTests
{
    // the guild button of the town HUD
    private const string GUILD = "click Panel_Center/Image Button_Zhong1\nwait 2\n";
    // a role of this account back in the town (the role list's start button)
    private const string BACK = "wait 5\ntype Object_1/Input {0}\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n"
        + "click Button_Kaishi\nwait 10\nclick Image Button_X\nwait 2\n";
    // on a fresh server: alice's role is 10001 (its first items, mails and magic ghosts follow), the first guild 10011, bob's role 10012, carol's 10022
    private const string CREATE = "click Panel_LieBiao/Left/CreateBtn\ntype Panel_Create/Input_Name {0}\nclick Panel_Create/CreateBtn\nwait 2\n";
    /// <summary>
    /// Picks the row of guild 10011 and presses join. 10011 is the first guild made on the run's
    /// server, so this only applies to the guild alice creates first.
    /// </summary>
    private const string APPLY = "click Panel_LieBiao/Table/Toggle_10011\nclick Panel_LieBiao/Left/JoinBtn\nwait 0.3\n";
    /// <summary>
    /// Opens the application list, selects the row of role 10012 (bob) and accepts it. One test
    /// swaps 10012 for 10022 with `Replace` to accept carol instead.
    /// </summary>
    private const string APPROVE = "click Panel_QiFu/ApplyMgrBtn\nwait 1\nclick ApplyList/Toggle_10012\nclick Panel_GuanLi/Sprite_Di/AcceptBtn\nwait 1\n";
    /// <summary>
    /// Prays once, then presses the guild upgrade and confirms its alert. The refused upgrade test
    /// shows that without this prayer the 100 guild funds the alert asks for are missing.
    /// </summary>
    private const string UPGRADE = "click Panel_QiFu/Qifu\nwait 1\nclick Panel_QiFu/UpgradeBtn\nwait 0.5\nclick Button_QueDingLeft\nwait 1\n";

    /// <summary>
    /// Builds the script that has a new account create a role and reach the town. It is
    /// `GameRun.TOWN` with every "alice" swapped for the account. The dice click is replaced by
    /// typing the account as the role name, so later asserts can look for a known name.
    /// </summary>
    private static string Town(string sAccount)
    {
        // the account's own role name: random names of several roles on one server may meet
        return GameRun.TOWN.Replace("alice", sAccount).Replace("click Button_Sezi\n", "type UICreateRole/Camera/Anchor/Panel/Input " + sAccount + "\n");
    }

    /// <summary>
    /// Logs an existing account back in with the password "secret", starts its listed role with
    /// `Button_Kaishi` and closes the announcement. It creates nothing.
    /// </summary>
    private static string Back(string sAccount)
    {
        return string.Format(BACK, sAccount);
    }

    // alice leads Alpha and has taken bob in
    private static void AliceTakesInBob(GameRun kRun)
    {
        // The order is needed: alice must create Alpha (guild 10011) first, bob's new role (10012)
        // must apply next, and only then does alice's `APPROVE` find the `Toggle_10012` row to
        // accept.
        kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + "quit");
        kRun.Play(Town("bob") + GUILD + APPLY + "quit");
        kRun.Play(Back("alice") + GUILD + APPROVE + "quit");
    }

    /// <summary>
    /// Returns the text from the last occurrence of `sMark` to the end, which is the last show that
    /// printed that mark. If the mark never printed, `LastIndexOf` gives -1 and `Substring` throws,
    /// which fails the test.
    /// </summary>
    private static string After(string sScreen, string sMark)
    {
        return sScreen.Substring(sScreen.LastIndexOf(sMark));
    }

    [Fact]
    public void A_guild_made_from_the_list_page_shows_its_name_and_its_leader()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // One show right after creation gives the guild's info page: its name, one member of
            // 20, and alice's own row marked online and leader.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + "show\nquit");
            Assert.Contains("Panel_Di/Sprite_Beibaodikuang1/Label label=\"Alpha\"", sScreen);
            // A level 1 guild holds 20. After one upgrade the cap reads 30.
            Assert.Contains("Panel_Di/Label_Renshu label=\"人数：1/20\"", sScreen);
            Assert.Contains("Toggle_10001/Label_LiXianTime label=\"在线\"", sScreen);
            Assert.Contains("Label_ZhiWei label=\"帮主\"", sScreen);
        }
    }

    [Fact]
    public void A_one_letter_guild_name_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // Tries two names with a show after each. The first is the single letter A; the second
            // is the input's own hint text typed in as the name.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + "click Panel_LieBiao/Left/CreateBtn\ntype Panel_Create/Input_Name A\n"
                + "click Panel_Create/CreateBtn\nwait 0.2\nshow\ntype Panel_Create/Input_Name 请输入帮派名称\nclick Panel_Create/CreateBtn\nwait 0.2\nshow\nquit");
            Assert.Contains("Label_Notice label=\"帮派名称需为2到10个字\"", sScreen);
            // the input's hint text left as the name is no name either
            Assert.Contains("Label_Notice label=\"请输入帮派名称\"", sScreen);
            // `Panel_XinXi` is the page a guild's members see. It never printed, so neither
            // refused name made a guild.
            Assert.DoesNotContain("Panel_XinXi", sScreen);
        }
    }

    [Fact]
    public void A_search_lists_only_the_guild_of_that_name()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + "quit");
            kRun.Play(Town("bob") + GUILD + string.Format(CREATE, "Beta") + "quit");
            // carol belongs to no guild, so her first show is the full list page. The search then
            // narrows it to Beta.
            string sScreen = kRun.Play(Town("carol") + GUILD + "show\nclick Panel_LieBiao/Left/SearchBtn\n"
                + "type Panel_SouSuo/Input_Name Beta\nclick Panel_SouSuo/ConfirmBtn\nwait 1\nshow\nquit");
            // The text before the first mention of the search's confirm button is carol's first
            // show, the unfiltered list, where both guilds appear.
            string sList = sScreen.Substring(0, sScreen.IndexOf("Panel_SouSuo/ConfirmBtn"));
            Assert.Contains("Label_BangPai label=\"Alpha\"", sList);
            Assert.Contains("Label_BangPai label=\"Beta\"", sList);
            // `Panel_YeQian` prints with each show, so the text after its last occurrence is the
            // show after the search.
            string sFound = After(sScreen, "Panel_YeQian");
            Assert.Contains("Label_BangPai label=\"Beta\"", sFound);
            Assert.DoesNotContain("Label_BangPai label=\"Alpha\"", sFound);
        }
    }

    [Fact]
    public void A_search_for_a_guild_nobody_made_says_so()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + "click Panel_LieBiao/Left/SearchBtn\n"
                + "type Panel_SouSuo/Input_Name Gamma\nclick Panel_SouSuo/ConfirmBtn\nwait 0.3\nshow\nquit");
            Assert.Contains("Label_Notice label=\"帮派不存在\"", sScreen);
        }
    }

    [Fact]
    public void An_application_the_leader_accepts_makes_a_member()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + "quit");
            // bob applies, shows, then presses join again on the same selected row. The second
            // press is refused as a repeat application.
            string sApply = kRun.Play(Town("bob") + GUILD + APPLY + "show\nclick Panel_LieBiao/Left/JoinBtn\nwait 0.3\nshow\nquit");
            Assert.Contains("Label_Notice label=\"申请已提交\"", sApply);
            Assert.Contains("Label_Notice label=\"该帮派已申请过！\"", After(sApply, "Panel_YeQian"));
            // alice opens the applications and shows them, then selects bob's row and accepts.
            string sScreen = kRun.Play(Back("alice") + GUILD + "click Panel_QiFu/ApplyMgrBtn\nwait 1\nshow\n"
                + "click ApplyList/Toggle_10012\nclick Panel_GuanLi/Sprite_Di/AcceptBtn\nwait 1\nshow\nquit");
            string sApplications = sScreen.Substring(0, sScreen.IndexOf("Panel_YeQian"));
            // bob's application lists his level. Lv.20 is the level `p_uNewRoleLevel` gave every
            // new role on this server.
            Assert.Contains("Panel_GuanLi/ApplyList/Toggle_10012/Background/Label_DengJi label=\"Lv.20\"", sScreen);
            // The last show after accepting: two members, bob a plain member, and his row gone
            // from the application list.
            string sAfter = After(sScreen, "Panel_Di/Label_Renshu");
            Assert.Contains("Label_Renshu label=\"人数：2/20\"", sAfter);
            Assert.Contains("Panel_MemberList/Table/Toggle_10012/Label_ZhiWei label=\"帮众\"", sAfter);
            Assert.DoesNotContain("Panel_GuanLi/ApplyList/Toggle_10012", sAfter);
        }
    }

    [Fact]
    public void Accepting_with_no_application_chosen_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // The leader opens the applications and accepts with no row selected. Nothing changes
            // and the count stays 1 of 20.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha")
                + "click Panel_QiFu/ApplyMgrBtn\nwait 1\nclick Panel_GuanLi/Sprite_Di/AcceptBtn\nwait 0.3\nshow\nquit");
            Assert.Contains("Label_Notice label=\"请先选择申请人\"", sScreen);
            Assert.Contains("Label_Renshu label=\"人数：1/20\"", sScreen);
        }
    }

    [Fact]
    public void The_leader_names_an_assistant_and_puts_out_a_member()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            AliceTakesInBob(kRun);
            kRun.Play(Town("carol") + GUILD + APPLY + "quit");
            // carol's application is accepted with the 10022 variant of `APPROVE`. Then bob's row
            // is selected and `Button5` (labelled 任命) pressed, and carol's row selected and
            // `Button4` pressed. Three members minus carol leaves 2/20.
            string sScreen = kRun.Play(Back("alice") + GUILD + APPROVE.Replace("10012", "10022")
                + "click Panel_MemberList/Table/Toggle_10012\nwait 0.3\nshow\nclick Panel_Tishi1/Image Button5\nwait 1\nshow\n"
                + "click Panel_MemberList/Table/Toggle_10022\nwait 0.3\nclick Panel_Tishi1/Image Button4\nwait 1\nshow\nquit");
            Assert.Contains("Panel_Tishi1/Image Button5/Label label=\"任命\"", sScreen);
            string sAfter = After(sScreen, "Panel_Di/Label_Renshu");
            Assert.Contains("Label_Renshu label=\"人数：2/20\"", sAfter);
            Assert.Contains("Toggle_10012/Label_ZhiWei label=\"副帮主\"", sAfter);
            Assert.DoesNotContain("Toggle_10022", sAfter);
        }
    }

    [Fact]
    public void An_assistant_cannot_be_put_out()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            AliceTakesInBob(kRun);
            // bob is first named assistant with `Button5`. Then `Button4` is tried on him, which
            // is refused, so the count stays 2.
            string sScreen = kRun.Play(Back("alice") + GUILD + "click Panel_MemberList/Table/Toggle_10012\nwait 0.3\n"
                + "click Panel_Tishi1/Image Button5\nwait 1\nclick Panel_MemberList/Table/Toggle_10012\nwait 0.3\n"
                + "click Panel_Tishi1/Image Button4\nwait 0.3\nshow\nquit");
            Assert.Contains("Label_Notice label=\"不能驱逐副帮主，请先解除其职位\"", sScreen);
            Assert.Contains("Label_Renshu label=\"人数：2/20\"", sScreen);
        }
    }

    [Fact]
    public void A_member_leaves_and_sees_the_guild_list_again()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            AliceTakesInBob(kRun);
            // bob presses leave, shows the alert asking to confirm, confirms, and shows again.
            string sScreen = kRun.Play(Back("bob") + GUILD + "click Panel_QiFu/LeaveBtn\nwait 0.3\nshow\n"
                + "click Button_QueDingLeft\nwait 1\nshow\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"确定退出帮派吗？\"", sScreen);
            // The last print of the window's `Panel_Di` button marks bob's final show. In it he
            // sees the list page again, and Alpha is back to one member.
            string sAfter = After(sScreen, "UIBangPai/Camera/Anchor/Panel_Di/Image Button");
            Assert.Contains("Panel_LieBiao/Left/CreateBtn", sAfter);
            Assert.Contains("Panel_LieBiao/Table/Toggle_10011/Label_RenShu label=\"1/20\"", sAfter);
        }
    }

    [Fact]
    public void The_leader_has_no_leave_button_but_a_disband_one()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // The leader shows her page, then tries to click `LeaveBtn`. The script runner reports
            // the missing object instead of clicking.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + "show\nclick Panel_QiFu/LeaveBtn\nquit");
            Assert.Contains("Panel_QiFu/DissolveBtn button", sScreen);
            Assert.DoesNotContain("Panel_QiFu/LeaveBtn button", sScreen);
            Assert.Contains("no such object: Panel_QiFu/LeaveBtn", sScreen);
        }
    }

    [Fact]
    public void The_leader_disbands_the_guild_after_two_confirmations()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // Disbanding asks twice. The show between the two confirmations captures the second
            // alert. After the second, reopening the guild window gives the list page without
            // Alpha.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha")
                + "click Panel_QiFu/DissolveBtn\nwait 0.3\nclick Button_QueDingLeft\nwait 0.3\nshow\nclick Button_QueDingLeft\nwait 1\n"
                + GUILD + "show\nquit");
            Assert.Contains("Object_1/Label label=\"解散后帮派将不复存在，确定解散吗？\"", sScreen);
            string sAfter = After(sScreen, "UIBangPai/Camera/Anchor/Panel_Di/Image Button");
            Assert.Contains("Panel_LieBiao/Left/CreateBtn", sAfter);
            Assert.DoesNotContain("Label_BangPai label=\"Alpha\"", sAfter);
        }
    }

    [Fact]
    public void A_prayer_pays_the_upgrade_and_the_level_two_pages_open()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // `UPGRADE` raises the guild to level 2. The cap goes from 20 to 30, and the toggles
            // of tabs 2 and 4 now print, though not chosen.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + UPGRADE + "show\nquit");
            Assert.Contains("Panel_XinXi/Panel_QiFu/Sprite/Label2 label=\"2\"", sScreen);
            Assert.Contains("Label_Renshu label=\"人数：1/30\"", sScreen);
            Assert.Contains("Panel_YeQian/Toggle_2 toggle=off", sScreen);
            Assert.Contains("Panel_YeQian/Toggle_4 toggle=off", sScreen);
        }
    }

    [Fact]
    public void An_upgrade_without_the_fortune_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // Without a prayer the upgrade alert still states its cost of 100 guild funds.
            // Confirming is refused and the level stays 1.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha")
                + "click Panel_QiFu/UpgradeBtn\nwait 0.5\nshow\nclick Button_QueDingLeft\nwait 0.3\nshow\nquit");
            Assert.Contains("Object_1/Label label=\"升级帮派需要消耗100帮派资金，确定升级吗？\"", sScreen);
            Assert.Contains("Label_Notice label=\"帮派资金不足\"", sScreen);
            Assert.Contains("Panel_XinXi/Panel_QiFu/Sprite/Label2 label=\"1\"", sScreen);
        }
    }

    [Fact]
    public void The_notice_the_leader_writes_is_what_a_member_reads()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            AliceTakesInBob(kRun);
            // bob's first show carries the default notice text that a fresh guild has.
            string sBefore = kRun.Play(Back("bob") + GUILD + "show\nquit");
            Assert.Contains("Panel_Di/Input input=\"帮主很懒，什么也没写\"", sBefore);
            // alice types the notice and then switches to tab 1 before quitting. bob's next login
            // reads the new text.
            kRun.Play(Back("alice") + GUILD + "type Panel_Di/Input Hello all\nclick Panel_YeQian/Toggle_1\nwait 1\nquit");
            string sScreen = kRun.Play(Back("bob") + GUILD + "show\nquit");
            Assert.Contains("Panel_Di/Input input=\"Hello all\"", sScreen);
        }
    }

    [Fact]
    public void The_guild_magic_ghost_page_shows_its_level_and_values()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // After the one upgrade, tab 2 is the magic ghost page: level 1 with its values 5000
            // and 120 and its level 1 icon.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + UPGRADE
                + "click Panel_YeQian/Toggle_2\nwait 1\nshow\nquit");
            Assert.Contains("Panel_MoHun/Label_Level label=\"Lv.1\"", sScreen);
            Assert.Contains("Panel_MoHun/Sprite_1/Label_2 label=\"5000\"", sScreen);
            Assert.Contains("Panel_MoHun/Sprite_2/Label_2 label=\"120\"", sScreen);
            Assert.Contains("Panel_MoHun/Sprite_Icon/Sprite sprite=zw_mh_bangpai1", sScreen);
        }
    }

    [Fact]
    public void The_magic_ghost_upgrade_without_the_fortune_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // The single prayer in `UPGRADE` paid the guild upgrade, so the magic ghost upgrade
            // that follows is refused and stays at Lv.1.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + UPGRADE
                + "click Panel_YeQian/Toggle_2\nwait 1\nclick Panel_MoHun/Image Button\nwait 0.3\nshow\nquit");
            Assert.Contains("Label_Notice label=\"帮派资金不足\"", sScreen);
            Assert.Contains("Panel_MoHun/Label_Level label=\"Lv.1\"", sScreen);
        }
    }

    [Fact]
    public void The_leader_opens_the_boss_and_its_damage_list_has_nobody_yet()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // Shows the boss page before opening it, then opens the boss and shows its damage
            // list.
            string sScreen = kRun.Play(GameRun.TOWN + GUILD + string.Format(CREATE, "Alpha") + UPGRADE
                + "click Panel_YeQian/Toggle_4\nwait 1\nshow\nclick Panel_Boss/Button_KaiQi\nwait 1\n"
                + "click Panel_Boss/Button_PaiHang\nwait 1\nshow\nquit");
            // The text up to the first `Button_KaiQi` print is the show before the boss was
            // opened: not started, 50000 of 50000 hp. If that print were missing, `IndexOf` gives
            // -1, the substring is empty and the asserts fail.
            string sBefore = sScreen.Substring(0, sScreen.IndexOf("Panel_Boss/Button_KaiQi button") + 1);
            Assert.Contains("Panel_Boss/Label_State label=\"未开启\"", sBefore);
            Assert.Contains("Panel_Boss/Label_Hp label=\"50000/50000\"", sBefore);
            // The last `Label_Level` of the boss page belongs to the show after opening. There the
            // enter button appears, and alice has no rank ("-") and 0 harm.
            string sAfter = After(sScreen, "Panel_Boss/Label_Level");
            Assert.Contains("Panel_Boss/Label_State label=\"已开启\"", sAfter);
            Assert.Contains("Panel_Boss/Button_JinRu button", sAfter);
            Assert.Contains("Panel_BossDamageList/Label_MyRank label=\"-\"", sAfter);
            Assert.Contains("Panel_BossDamageList/Label_MyHarm label=\"0\"", sAfter);
        }
    }

    [Fact]
    public void The_leader_hands_the_lead_to_a_member_and_becomes_a_member()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            AliceTakesInBob(kRun);
            // alice selects bob's row and presses `Button6`, which asks to confirm handing the
            // lead to bob, then confirms.
            string sScreen = kRun.Play(Back("alice") + GUILD + "click Panel_MemberList/Table/Toggle_10012\nwait 0.3\n"
                + "click Panel_Tishi1/Image Button6\nwait 0.3\nshow\nclick Button_QueDingLeft\nwait 1\nshow\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"确定将帮主之位传给bob吗？\"", sScreen);
            // In the last show bob leads and alice is a plain member. Her page now has the leave
            // button and no longer the disband one.
            string sAfter = After(sScreen, "Panel_XinXi/Panel_QiFu/Sprite/Label2");
            Assert.Contains("Toggle_10012/Label_ZhiWei label=\"帮主\"", sAfter);
            Assert.Contains("Toggle_10001/Label_ZhiWei label=\"帮众\"", sAfter);
            Assert.Contains("Panel_QiFu/LeaveBtn button", sAfter);
            Assert.DoesNotContain("Panel_QiFu/DissolveBtn button", sAfter);
        }
    }

    [Fact]
    public void Two_prayers_pay_the_guild_upgrade_and_the_magic_ghost_upgrade()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            AliceTakesInBob(kRun);
            // bob's prayer here and alice's prayer inside `UPGRADE` make two. The first 100 funds
            // pay the guild upgrade and the second 100 pay the magic ghost upgrade, which reaches
            // Lv.2 with values 8000 and 180.
            kRun.Play(Back("bob") + GUILD + "click Panel_QiFu/Qifu\nwait 1\nquit");
            string sScreen = kRun.Play(Back("alice") + GUILD + UPGRADE + "click Panel_YeQian/Toggle_2\nwait 1\n"
                + "click Panel_MoHun/Image Button\nwait 0.3\nshow\nclick Button_QueDingLeft\nwait 1\nshow\nquit");
            Assert.Contains("Object_1/Label label=\"升级魔魂需要消耗100帮派资金，确定升级吗？\"", sScreen);
            string sAfter = After(sScreen, "Panel_XinXi/Panel_QiFu/Sprite/Label2");
            Assert.Contains("Panel_MoHun/Label_Level label=\"Lv.2\"", sAfter);
            Assert.Contains("Panel_MoHun/Sprite_1/Label_2 label=\"8000\"", sAfter);
            Assert.Contains("Panel_MoHun/Sprite_2/Label_2 label=\"180\"", sAfter);
            Assert.Contains("Panel_MoHun/Sprite_Icon/Sprite sprite=zw_mh_bangpai2", sAfter);
        }
    }

    [Fact]
    public void The_harm_an_auto_battle_does_to_the_boss_fills_the_damage_list()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            // the boss's dungeon (999994) lasts 20 seconds; when they are over the client reports its harm; back in town the
            // guild window opens again by itself (HintUpgradeCombatMgr), and its boss page has the damage list
            string sScreen = kRun.Play(Town("alice") + GUILD + string.Format(CREATE, "Alpha") + UPGRADE
                + "click Panel_YeQian/Toggle_4\nwait 1\nclick Panel_Boss/Button_KaiQi\nwait 1\nclick Panel_Boss/Button_JinRu\nwait 6\n"
                + "click Panel_TuoGuan/Toggle\nwait 25\nshow\nclick Panel_AnNiu/Button_Zhong\nwait 8\n"
                + "click Panel_YeQian/Toggle_4\nwait 1\nclick Panel_Boss/Button_PaiHang\nwait 1\nshow\nquit");
            // Reads the harm from the battle's result panel. The boss hp must then be 50000 less
            // that harm: for example, 1200 harm gives "48800/50000".
            Match kHarm = Regex.Match(sScreen, "Sprite_ChengGong/GameObject1/Label1 label=\"对BOSS造成伤害：([0-9]+)\"");
            Assert.True(kHarm.Success);
            int nHarm = int.Parse(kHarm.Groups[1].Value);
            Assert.True(nHarm > 0);
            Assert.Contains("Sprite_ChengGong/GameObject2/Label1 label=\"伤害排行：第1名\"", sScreen);
            // The last `Label_Level` print comes from the show after reopening the damage list
            // back in town. There alice is first, with the same harm the result panel gave.
            string sList = After(sScreen, "Panel_Boss/Label_Level");
            Assert.Contains("Panel_Boss/Label_Hp label=\"" + (50000 - nHarm) + "/50000\"", sList);
            Assert.Contains("Panel_BossDamageList/Label_MyRank label=\"1\"", sList);
            Assert.Contains("Panel_BossDamageList/Label_MyHarm label=\"" + nHarm + "\"", sList);
            Assert.Contains("Panel_List/Grid/1/Label_Name label=\"alice\"", sList);
            Assert.Contains("Panel_List/Grid/1/Label_Harm label=\"" + nHarm + "\"", sList);
        }
    }
}
