// Job 33: the activities, from UICity's buttons: the activity hub (UIActivity) and an activity's entry (UIActivityEntry),
// and Sleepy Dudu (UISleepyDudu): a hunt, its countdown, and its reward taken.
using System.Text.RegularExpressions;
using Xunit;

public class ActivityTests
{
    private const string TREE = "GameClient/UI/UIImmortalTree/Camera/Anchor/";
    private const string SWORD = "GameClient/UI/UINineSword/Camera/Anchor/";

    [Fact]
    public void Sleepy_Dudu_hunts_at_the_golden_cave_and_brings_its_coins_home()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 40;
            // Toggle1 picks the place before Button starts the hunt. The 8 s wait is meant to
            // outlast the hunt's countdown, so that Button2 finds the reward ready.
            string sScreen = kRun.Play(GameRun.TOWN + "click Anchor_Youshang/Panel/Button1\nwait 1\nclick GameObject3/Toggle1\n"
                + "click GameObject3/Button\nwait 0.5\nshow\nwait 8\nclick Anchor_Youshang/Panel/Button2\nwait 1\nshow\n"
                + "click GameObject2/Button\nwait 1\nshow\nquit");
            Assert.Contains("Anchor_Youshang/Panel/Button3/Background/Sprite_Dudu sprite=zw_hd_dd_jinjiao", sScreen);
            Assert.Contains("GameObject2/Sprite_Di1/Label_Wupin label=\"铜币x500\"", sScreen);
            Assert.Contains("GameObject2/Label1 label=\"嘟嘟从金角洞带回了铜币\"", sScreen);
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"500\"", sScreen);
        }
    }

    [Fact]
    public void A_hunt_needs_a_place()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 40;
            // Button is clicked with no Toggle1 first, so no place is chosen.
            string sScreen = kRun.Play(GameRun.TOWN + "click Anchor_Youshang/Panel/Button1\nwait 1\nclick GameObject3/Button\n"
                + "wait 0.3\nshow\nquit");
            Assert.Contains("Label_Notice label=\"请选择一个寻宝地点！\"", sScreen);
            // The window's Button is still listed, so the refusal leaves the hunt window open.
            Assert.Contains("UISleepyDudu/Camera/Anchor/Panel/GameObject3/Button", sScreen);
        }
    }

    [Fact]
    public void The_escort_entry_shows_its_levels_and_refuses_the_one_above_the_role()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 40;
            string sScreen = kRun.Play(GameRun.TOWN + "click Anchor_Youshang/Panel/Image Button_3\nwait 1\n"
                + "click UIActivity/Camera/Anchor/Panel/GameObject3\nwait 1\nclick UIActivityEntry/GameObject2/Button\nwait 0.3\nshow\nquit");
            Assert.Contains("UIActivityEntry/Sprite_Biaoti sprite=Escort", sScreen);
            // These are the tries left before any escort. The escort test sees 2 after one try.
            Assert.Contains("UIActivityEntry/Panel/Label2/Label label=\"3\"", sScreen);
            Assert.Contains("UIActivityEntry/GameObject1/Sprite_Zhou/Label2 label=\"20级\"", sScreen);
            Assert.Contains("UIActivityEntry/GameObject2/Sprite_Huangdi/Sprite_Toumingdi/Label label=\"护送镖车到达终点\"", sScreen);
            Assert.Contains("Label_Notice label=\"您的等级不足\"", sScreen);
        }
    }

    // The zombie counter-attack (UIActivity's first activity, level 20 entered from UIActivityEntry: world 999998): after
    // UIZombieRevange's countdown ActivityGuChenNiXi sends its two waves (ActivityTables guchengnixi, 2 + 1 zombies) across
    // the gate; the pressed skill buttons kill them all, the counters show none left and none through, and the result
    // screen counts the kills, the score of the zombies killed (50 + 50 + 100) and the level's prize
    [Fact]
    public void The_zombie_counter_attack_s_waves_are_killed_and_the_result_counts_their_score()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 40;
            string sPresses = "";
            // This is 10 rounds of two presses 0.6 s apart, about 12 s of skills. The wait 4 after
            // them lets the result screen open.
            for (int i = 0; i < 10; i++)
            {
                sPresses += "press UISkillButton/Camera/Anchor/Panel/11001\nwait 0.6\npress UISkillButton/Camera/Anchor/Panel/11002\nwait 0.6\n";
            }
            string sScreen = kRun.Play(GameRun.TOWN + "click Anchor_Youshang/Panel/Image Button_3\nwait 1\n"
                + "click UIActivity/Camera/Anchor/Panel/GameObject1\nwait 1\nclick UIActivityEntry/GameObject1/20\nwait 5\nshow\n"
                + sPresses + "wait 4\nshow\nquit");
            // Each show lists Label_Shengyu once, so aShow[1] runs from the first show and
            // aShow[2] from the second. StartsWith also requires Label_Chuangru to be the very
            // next line.
            string[] aShow = sScreen.Split("GameClient/UI/UIDungeonCombat/Label_Shengyu");
            Assert.StartsWith(" label=\"0\"\nGameClient/UI/UIDungeonCombat/Label_Chuangru label=\"3\"", aShow[1]);
            Assert.StartsWith(" label=\"0\"\nGameClient/UI/UIDungeonCombat/Label_Chuangru label=\"0\"", aShow[2]);
            // There are 3 kills: the waves' 2 + 1 zombies.
            Assert.Contains("Panel_Guchen/GameObject1/Sprite_Di/Label1/Sprite/Label label=\"3\"", aShow[2]);
            // 200 = 50 + 50 + 100, the score of the three zombies killed.
            Assert.Contains("Panel_Guchen/GameObject1/Label_Huode/Label label=\"200\"", aShow[2]);
            Assert.Contains("UIFinishDungeon/20001 sprite=item_20001", aShow[2]);
        }
    }

    // The secret space (UIActivity's second activity, level 20: world 999995): after the rule shown SecretSpaceActivity sends
    // its first wave (ActivityTables SecretSpaceActivity, one bandit, then two) with its time; auto-battle clears
    // both waves, and the result screen shows the waves cleared and the reward counted for them (one 20001 a wave)
    [Fact]
    public void The_secret_space_s_two_waves_are_cleared_and_rewarded_per_wave()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 40;
            string sScreen = kRun.Play(GameRun.TOWN + "click Anchor_Youshang/Panel/Image Button_3\nwait 1\n"
                + "click UIActivity/Camera/Anchor/Panel/GameObject2\nwait 1\nclick UIActivityEntry/GameObject1/20\nwait 8\nshow\n"
                + "click Panel_TuoGuan/Toggle\nwait 30\nshow\nquit");
            // aShow[0] is everything before the dialogue box's button is first listed, so the
            // rule's sprite has to be shown before that.
            string[] aShow = sScreen.Split("GameClient/UI/UISceneDialogue/Sp_DialogBox button");
            Assert.Contains("UIDungeonCombat/Panel_Tianshi/Sprite2 sprite=zw_hd_gc_wenzi1", aShow[0]);
            // 2 of the 5 waves are cleared, and one 20001 a wave gives the count of 2 below.
            Assert.Contains("UIFinishDungeon/Panel_MiJing/GameObject1/Label_Jindu label=\"2/5\"", sScreen);
            Assert.Contains("UIFinishDungeon/Panel_MiJing/GameObject1/20001/Label label=\"2\"", sScreen);
        }
    }

    // The escort (UIActivity's third activity, level 20: world 999996): EscortActivity places the cargo (its HP bar on the
    // combat screen) and, after the countdown, sends it to its target place (ActivityTables YabiaoActivity); it gets there
    // whole, and the result screen shows the HP left that the activity reported and its reward (one 20001 a tenth of it);
    // back in town the escort's entry opens again (HintUpgradeCombatSysTable's HintCurrentSys row), one try fewer left
    [Fact]
    public void The_escorted_cargo_reaches_its_end_and_the_result_counts_its_hp_left()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 40;
            string sScreen = kRun.Play(GameRun.TOWN + "click Anchor_Youshang/Panel/Image Button_3\nwait 1\n"
                + "click UIActivity/Camera/Anchor/Panel/GameObject3\nwait 1\nclick UIActivityEntry/GameObject1/20\nwait 3\nshow\n"
                + "wait 15\nshow\nclick Button_Huicheng\nwait 3\nshow\nquit");
            Assert.Contains("UIDungeonCombat/Camera/Anchor_Center/Progress Bar_Xuetiao slider=1", sScreen);
            // There are two spaces because the object's name ends in one and Show adds another
            // before the value.
            Assert.Contains("UIFinishDungeon/Panel_Yabiao/GameObject1/Label_Biaoche  label=\"镖车剩余血量:100%\"", sScreen);
            // 10 = the 100 (% HP left) / 10, one 20001 a tenth.
            Assert.Contains("UIFinishDungeon/Panel_Yabiao/GameObject1/20001/Label label=\"10\"", sScreen);
            // This runs from the last listing of the result screen's Huicheng button to the end,
            // so it takes in the town show that follows.
            string sTown = sScreen.Substring(sScreen.LastIndexOf("Panel_Anniu/Button_Huicheng button"));
            Assert.Contains("UIActivityEntry/Sprite_Biaoti sprite=Escort", sTown);
            // This is one try fewer than the 3 shown before any escort.
            Assert.Contains("UIActivityEntry/Panel/Label2/Label label=\"2\"", sTown);
        }
    }

    // Job 34: the immortal tree (UICity's Xianshu button; the tree opens at title level 1): its ripe profit collected,
    // then two opponents found (robots of the role's level, the search paid from the collected money)
    [Fact]
    public void The_immortal_tree_s_profit_is_collected_and_pays_for_two_opponent_searches()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 8;
            kRun.Server.p_uNewRoleTitle = 1;
            string sScreen = kRun.Play(GameRun.TOWN + "click Image Button_Xianshu\nwait 1\nshow\nclick Button_ShouHuo\nwait 1\n"
                + "click Button_SouSuo\nwait 1\nshow\nclick Button_SouSuo\nwait 1\nshow\nclick Button_Close\nwait 0.5\nshow\nquit");
            // aShow[1] is the tree before collecting, aShow[2] the show after the first search,
            // and aShow[3] runs from the second search's show to the end.
            string[] aShow = sScreen.Split("Panel_MyTree/Button_ShouHuo button");
            Assert.Contains(TREE + "Panel_MyTree/Label_Money label=\"1000/1000\"", aShow[1]);
            Assert.Contains(TREE + "Panel_MyTree/Label_Money label=\"0/1000\"", aShow[2]);
            Assert.Contains(TREE + "Panel_Opponent/Label_Name label=\"金岛守卫1\"", aShow[2]);
            Assert.Contains(TREE + "Panel_Opponent/Label_Money label=\"200\"", aShow[2]);
            Assert.Contains(TREE + "Panel_Opponent/Sprite_Zhiye sprite=ZW_tx_ck", aShow[3]);
            Assert.Contains(TREE + "Panel_Opponent/Label_Name label=\"金岛守卫2\"", aShow[3]);
            // 800 = the 1000 collected less two searches of 100.
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"800\"", aShow[3]);
        }
    }

    [Fact]
    public void The_immortal_tree_has_no_profit_right_after_a_collection()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 8;
            kRun.Server.p_uNewRoleTitle = 1;
            string sScreen = kRun.Play(GameRun.TOWN + "click Image Button_Xianshu\nwait 1\nclick Button_ShouHuo\nwait 1\n"
                + "click Button_ShouHuo\nwait 0.3\nshow\nquit");
            // This is the second ShouHuo, clicked right after the first. The notice comes and the
            // money stays at 0.
            Assert.Contains("Label_Notice label=\"尚无收益\"", sScreen);
            Assert.Contains(TREE + "Panel_MyTree/Label_Money label=\"0/1000\"", sScreen);
        }
    }

    // The tree (level 1, opened with title level 1) grows to level 2 for 100 skill points bought in the skill window
    // (100 for 20 silver); level 3 would need title level 3, so the next upgrade is refused
    [Fact]
    public void The_immortal_tree_grows_a_level_for_skill_points_and_the_next_needs_a_higher_title()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 8;
            kRun.Server.p_uNewRoleTitle = 2;
            string sScreen = kRun.Play(GameRun.TOWN + "click Panel_Bottom/Panel_Bottom/Image Button_Zuo2\nwait 1\n"
                + "click Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Image Button\nwait 1\nclick GameObject_1/1\nwait 0.3\nclick Button_QueDingLeft\nwait 0.5\n"
                + "click UIQuickBuy/Camera/Anchor/Panel_Di/Image Button\nwait 0.5\nclick UISkill/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
                + "click Image Button_Xianshu\nwait 1\nshow\nclick Button_ShengJi\nwait 0.5\nshow\nclick Button_QueDingLeft\nwait 1\nshow\n"
                + "click Button_ShengJi\nwait 0.3\nshow\nquit");
            // The head board's name is listed once a show, so five parts are the text before the
            // first show and then the four shows in turn.
            string[] aShow = sScreen.Split("UIHeadBoard/Player/Name label=");
            Assert.Equal(5, aShow.Length);
            Assert.Contains(TREE + "Panel_MyTree/Label_Level label=\"1\"", aShow[1]);
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"仙树1级，是否消耗100龙气升级？\"", aShow[2]);
            Assert.Contains(TREE + "Panel_MyTree/Label_Level label=\"2\"", aShow[3]);
            Assert.Contains(TREE + "Panel_MyTree/Label_Level label=\"2\"", aShow[4]);
            // Title level 2 is below the 3 that the next level needs, so the same show still has
            // level 2.
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"公子等级需达到3级\"", aShow[4]);
        }
    }

    // the skill buttons pressed in turn for about 3 seconds a round (the host's press: the button's OnPress)
    private static string SkillPresses(int nRounds)
    {
        string sPresses = "";
        for (int i = 0; i < nRounds; i++)
        {
            foreach (string sSkill in new[] { "11001", "11002", "11003", "11004", "11000" })
            {
                sPresses += "press UISkillButton/Camera/Anchor/Panel/" + sSkill + "\nwait 0.6\n";
            }
        }
        return sPresses;
    }

    // the same presses half a second apart, against the gold island's robot: it attacks every 2/3 s (sq_attack's 0.6 s,
    // then its next Beat) and its hit, 0.2 s in, ends a skill pressed less than 0.2 s before it; presses 2/3 s apart (0.6 s
    // and the press's frames) can keep in step with it and never land a hit, these drift across its rhythm
    private static string OffBeatSkillPresses(int nRounds)
    {
        // At 0.5 s apart a round takes 2.5 s, so the 5 rounds the plunder tests use take 12.5 s.
        return SkillPresses(nRounds).Replace("wait 0.6", "wait 0.5");
    }

    // A plunder of the robot found (the gold island world 40000) by a level-20 role: the robot is of the nearest level
    // below that has a robot template (8); after the countdown the skill buttons beat the robot, then its gold bird; the
    // result screen counts the three stars' title exp (30) and the money plundered (a fifth of the robot's full tree,
    // 200); back in town the tree has its record and one free plunder less; a second search (100) and plunder (金岛守卫2,
    // the same client entity id as the first robot, which died) is won as the first
    [Fact]
    public void A_plunder_won_on_the_gold_island_brings_its_money_home_and_leaves_a_record()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            kRun.Server.p_uNewRoleTitle = 1;
            string sScreen = kRun.Play(GameRun.TOWN + "click Image Button_Xianshu\nwait 1\nclick Button_ShouHuo\nwait 1\n"
                + "click Button_SouSuo\nwait 1\nshow\nclick Button_TiaoZhan\nwait 6\n" + OffBeatSkillPresses(5) + "wait 4\nshow\n"
                + "click Button_Zhong\nwait 8\nclick Image Button_Xianshu\nwait 1\nshow\nclick Button_SouSuo\nwait 1\nclick Button_TiaoZhan\nwait 6\n"
                + OffBeatSkillPresses(5) + "wait 4\nclick Button_Zhong\nwait 8\nclick Image Button_Xianshu\nwait 1\nshow\nclick Button_Close\nwait 0.5\nshow\nquit");
            string sWon = "GameClient/UI/UIFinishDungeon/Camera/Anchor/Panel/Panel_Dabang/Panel_Xianshu/GameObject1/Sprite_ChengGong/";
            // aShow[1] holds the first search and the first result screen. aShow[2] is the tree
            // after the first plunder, and aShow[3] is the tree after the second plus the town
            // after Close.
            string[] aShow = sScreen.Split(TREE + "Panel_MyTree/Button_ShouHuo button");
            Assert.Contains(TREE + "Panel_Opponent/Label_Level label=\"8\"", aShow[1]);
            Assert.Contains(sWon + "GameObject1/Label2 label=\"+30\"", aShow[1]);
            Assert.Contains(sWon + "GameObject2/Label2 label=\"+200\"", aShow[1]);
            // These are the free plunders left: 2 after one plunder, 1 after two.
            Assert.Contains(TREE + "Panel_MyTree/Label_Count label=\"2\"", aShow[2]);
            Assert.Matches("Panel_Record/Grid/[0-9]+/Label_Name label=\"金岛守卫1\"", aShow[2]);
            Assert.Matches("Panel_Record/Grid/[0-9]+/Label_Money label=\"获得200铜币\"", aShow[2]);
            // The role's own plunders are recorded with no revenge button.
            Assert.DoesNotContain("Button_FuChou", aShow[2]);
            Assert.Contains(TREE + "Panel_MyTree/Label_Count label=\"1\"", aShow[3]);
            Assert.Matches("Panel_Record/Grid/[0-9]+/Label_Name label=\"金岛守卫2\"", aShow[3]);
            Assert.Equal(2, Regex.Matches(aShow[3], "Panel_Record/Grid/[0-9]+/Label_Money label=\"获得200铜币\"").Count);
            // 1200 = 1000 collected − 100 − 100 for the searches + 200 + 200 plundered.
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"1200\"", aShow[3]);
        }
    }

    // A bought plunder (role_plunders=0: no free one left): 挑战 asks to buy one for the plunderCost (20) with 5 to buy;
    // confirmed, the fight won counts as a free one's (title exp 30, 200 plundered) and its price comes from the role's
    // 200 silver (180 left, the sign-in window shows); the next challenge offers 4 more
    [Fact]
    public void A_bought_plunder_is_won_paid_from_silver_and_spends_a_bought_one()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;
            kRun.Server.p_uNewRoleTitle = 1;
            kRun.Server.p_uNewRolePlunders = 0;
            string sScreen = kRun.Play(GameRun.TOWN + "click Image Button_Xianshu\nwait 1\nclick Button_ShouHuo\nwait 1\n"
                + "click Button_SouSuo\nwait 1\nclick Button_TiaoZhan\nwait 0.5\nshow\nclick Button_QueDingLeft\nwait 6\n"
                + OffBeatSkillPresses(5) + "wait 4\nshow\nclick Button_Zhong\nwait 8\nclick Image Button_Xianshu\nwait 1\n"
                + "click Button_SouSuo\nwait 1\nclick Button_TiaoZhan\nwait 0.5\nshow\nclick Button_QuXiao\nwait 0.5\n"
                + "click Button_Close\nwait 0.5\nclick Image Button_5\nwait 2\nshow\nquit");
            string sWon = "GameClient/UI/UIFinishDungeon/Camera/Anchor/Panel/Panel_Dabang/Panel_Xianshu/GameObject1/Sprite_ChengGong/";
            // Here too there are four shows, one head board each, so aShow[1] to aShow[4] are the
            // shows in turn.
            string[] aShow = sScreen.Split("UIHeadBoard/Player/Name label=");
            Assert.Equal(5, aShow.Length);
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"购买1次挑战次数，是否消耗20元宝？（剩余5次）\"", aShow[1]);
            Assert.Contains(sWon + "GameObject1/Label2 label=\"+30\"", aShow[2]);
            Assert.Contains(sWon + "GameObject2/Label2 label=\"+200\"", aShow[2]);
            // The bought plunder has been spent, so 4 of the 5 are left to buy.
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"购买1次挑战次数，是否消耗20元宝？（剩余4次）\"", aShow[3]);
            // 180 = the 200 silver − the plunderCost of 20.
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label label=\"180\"", aShow[4]);
        }
    }

    // Revenge, the victim's side: bob's role (level 8) is plundered by alice's (level 40, so she wins by the skill buttons);
    // bob logged in again finds her record on his tree (the money lost, a revenge button), and the revenge takes him
    // to the gold island against her
    [Fact]
    public void A_plundered_role_finds_the_record_and_takes_revenge_on_the_gold_island()
    {
        using (GameRun kRun = new GameRun())
        {
            const string BOB = "wait 5\ntype Object_1/Input bob\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n";
            kRun.Server.p_uNewRoleLevel = 8;
            kRun.Server.p_uNewRoleTitle = 1;
            // This run only makes a role at level 8. The level is raised after it, so only roles
            // made later get 40 and this one keeps 8.
            kRun.Play(BOB + "type UICreateRole/Camera/Anchor/Panel/Input bob\nclick Button_Chuagjian\nwait 10\nquit");
            kRun.Server.p_uNewRoleLevel = 40;
            string sPlunder = kRun.Play(GameRun.TOWN + "click Image Button_Xianshu\nwait 1\nclick Button_ShouHuo\nwait 1\n"
                + "click Button_SouSuo\nwait 1\nshow\nclick Button_TiaoZhan\nwait 6\n" + SkillPresses(5) + "wait 4\nshow\nquit");
            string sRevenge = kRun.Play(BOB + "click Button_Kaishi\nwait 10\nclick Image Button_X\nwait 2\nclick Image Button_Xianshu\nwait 1\n"
                + "show\nclick Button_FuChou\nwait 6\nshow\nquit");
            // The plundering role's name is read off its head board, since the script never types
            // one.
            string sAlice = Regex.Match(sPlunder, "UIHeadBoard/Player/Name label=\"Lv.40  ([^\"]+)\"").Groups[1].Value;
            Assert.Contains(TREE + "Panel_Opponent/Label_Level label=\"8\"", sPlunder);
            Assert.Contains("Sprite_ChengGong/GameObject2/Label2 label=\"+200\"", sPlunder);
            // aShow[0] is the tree before the revenge button is first listed, and aShow[1] is the
            // gold island after the revenge.
            string[] aShow = sRevenge.Split("Button_FuChou button");
            // 800/1000 is the full 1000 less the 200 lost.
            Assert.Contains(TREE + "Panel_MyTree/Label_Money label=\"800/1000\"", aShow[0]);
            Assert.Matches("Panel_Record/Grid/[0-9]+/Label_Name label=\"" + sAlice + "\"", aShow[0]);
            Assert.Matches("Panel_Record/Grid/[0-9]+/Label_Money label=\"损失200铜币\"", aShow[0]);
            Assert.Contains("UIHeadBoard/Player/Name label=\"Lv.40  " + sAlice + "\"", aShow[1]);
        }
    }

    // Job 35: the nine-sword arena (UICity's Lunjian button, level 38): three opponents (robots when no other role is
    // on the server; for a level-42 role, of the nearest level RebotsTable holds, 40); a fight with the first in the
    // arena's world, won by auto-battle, scores 10; back in town the arena opens again by itself (UINineSword.PopupUI)
    // and counts the challenge and the win, and the score buys the first exchange item (the second, 20, stays out of reach)
    [Fact]
    public void A_won_nine_sword_fight_is_counted_and_its_score_buys_an_exchange_item()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 42;
            string sScreen = kRun.Play(GameRun.TOWN + "click Image Button_Lunjian\nwait 2\nshow\nclick Opponent1/Button_TiaoZhan\nwait 3\n"
                + "click Panel_TuoGuan/Toggle\nwait 12\nshow\nclick Button_Huicheng\nwait 4\nshow\n"
                + "click Panel_DuiHuan/Grid/1/Button\nwait 1\nclick Panel_DuiHuan/Grid/2/Button\nwait 1\nclick Button_Close\nwait 0.5\n"
                + "click Image Button_Zuo1\nwait 2\nshow\nquit");
            // aShow[1] holds the first show and the fight's result screen. aShow[2] is the arena
            // reopened in town, then the bag.
            string[] aShow = sScreen.Split(SWORD + "Opponent1/Button_TiaoZhan button");
            Assert.Contains(SWORD + "Opponent1/Label_Name label=\"论剑客1\"", aShow[1]);
            Assert.Contains(SWORD + "Label_Count label=\"5/5\"", aShow[1]);
            Assert.Contains(SWORD + "Panel_DuiHuan/Grid/1/Label_Need label=\"10\"", aShow[1]);
            Assert.Contains("Sprite_ShiBai/Label label=\"积分+10\"", aShow[1]);
            Assert.Contains(SWORD + "Label_Count label=\"4/5\"", aShow[2]);
            Assert.Contains(SWORD + "Label_ShengLi label=\"1\"", aShow[2]);
            // The first item needs 10, the fight's whole score, so it is bought. The second needs
            // 20 and stays unbought, so its icon must be missing.
            Assert.Matches("Panel_Beibao/Grid/[0-9]+/Sprite_Icon sprite=item_20001", aShow[2]);
            Assert.DoesNotMatch("Panel_Beibao/Grid/[0-9]+/Sprite_Icon sprite=item_20002", aShow[2]);
        }
    }

    [Fact]
    public void The_nine_sword_refresh_waits_for_its_cooldown()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 40;
            string sScreen = kRun.Play(GameRun.TOWN + "click Image Button_Lunjian\nwait 2\nclick Button_ShuaXin\nwait 1\n"
                + "click Button_ShuaXin\nwait 1\nshow\nquit");
            // After one refresh the first opponent is 论剑客4, not the 论剑客1 of the first list. The
            // second refresh falls within the cooldown.
            Assert.Contains(SWORD + "Opponent1/Label_Name label=\"论剑客4\"", sScreen);
            Assert.Matches("Button_ShuaXin/Label label=\"2[0-9]\"", sScreen);    // the cooldown's seconds left
        }
    }
}
