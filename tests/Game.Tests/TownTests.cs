// Jobs 6-8: the town HUD (stamina purchase, buttons unlocked by level, quest navigation), the NPC quests, the
// daily quests of UIQuest, the novice guide and the town cut-scene.
using Xunit;

/// <summary>
/// Plays scripted GameRun sessions in town and checks the text dumps that each show command writes.
/// Some tests set the new role's level on the server before Play, so a script can start where a
/// feature opens. Several tests split the output on the head-board name path, which gives one
/// segment per show, so a segment can be checked against one screen. Tests that log in again call
/// Play a second time on the same GameRun and rely on what the first session left. Waits of several
/// seconds let walks, cut-scenes and auto-battle finish before the next click.
/// </summary>
public class TownTests
{
    private const string TOWN = GameRun.TOWN;
    /// <summary>
    /// Prefix of the quest window's paths in the dumps; assertions append the panel path under it.
    /// </summary>
    private const string QUEST = "GameClient/UI/UIQuest/Camera/Anchor/";
    /// <summary>
    /// Node of the town HUD's stamina counter; both its buy button and its label sit under it.
    /// </summary>
    private const string STAMINA = "GameObject_Tili/Sprite_Jinbi_Di/";

    [Fact]
    public void Stamina_is_bought_for_silver_until_the_vip_level_s_daily_count_is_used()
    {
        using (GameRun kRun = new GameRun())
        {
            // One purchase: open the buy prompt, confirm with the left button, then wait two
            // seconds before the next click.
            string sBuy = "click " + STAMINA + "Image Button\nwait 1\nclick Button_QueDingLeft\nwait 2\n";
            // The first show records the counter before any purchase; the third click on the buy
            // button is not confirmed, because the prompt it raises is the refusal that the last
            // show captures.
            string sScreen = kRun.Play(TOWN + "show\n" + sBuy + sBuy + "click " + STAMINA + "Image Button\nwait 1\nshow\nquit");
            Assert.Contains(STAMINA + "Label label=\"100/100\"", sScreen);
            // After the two purchases the counter reads 200/100, and the third purchase is
            // refused, so this vip level allows two a day.
            Assert.Contains(STAMINA + "Label label=\"200/100\"", sScreen);
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"今日购买体力次数已用完\"", sScreen);
        }
    }

    [Fact]
    public void A_quest_taken_from_one_npc_and_handed_in_to_another_raises_the_level_and_unlocks_the_skill_button()
    {
        // The first two dialogues take both quests: NextPage2 confirms the branch errand and
        // NextPage1 the main quest. The third dialogue hands in 2001 and then 1001. The six-second
        // wait before the last show lets the level-up land, and the closing click on the quest dot
        // only writes an error line if the dot is hidden.
        using (GameRun kRun = new GameRun())
        {
            // the branch errand 2001 taken too, from the same npc, and handed in first
            string sScreen = kRun.Play(TOWN + "click Btn_DialogueNpc\nwait 3\nshow\nclick Panel/2001\nclick Label_NextPage2\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nshow\nclick Panel/2001\nclick Label_NextPage2\nwait 2\nclick Panel/1001\nclick Label_NextPage1\nwait 6\nshow\n"
                + "click Image Button_Zuo4/Sprite_Dian\nquit");
            // The first and third dialogue dumps both land in sScreen. The main quest keeps its
            // orange tag from available to submittable, while the branch errand turns from white
            // to green once it can be handed in.
            Assert.Contains("UINpcDialogue/Camera/Anchor/Panel/1001 label=\"[ef7a11][主线]拜见掌柜(可接)[-]\"", sScreen);
            Assert.Contains("UINpcDialogue/Camera/Anchor/Panel/2001 label=\"[ffffff][支线]城外杂事(可接)[-]\"", sScreen);
            Assert.Contains("UINpcDialogue/Camera/Anchor/Panel/1001 label=\"[ef7a11][主线]拜见掌柜(可提交)[-]\"", sScreen);
            Assert.Contains("UINpcDialogue/Camera/Anchor/Panel/2001 label=\"[16be52][支线]城外杂事(可提交)[-]\"", sScreen);
            // Handing in raises the level to 2; only the prefix is matched because the rest of the
            // name label follows it.
            Assert.Contains("Player/Name label=\"Lv.2  ", sScreen);
            // This button under the bottom panel is the skill button that level 2 opens.
            Assert.Contains("Panel_Bottom/Panel_Bottom/Image Button_Zuo2 button", sScreen);
            // 500 for 1001 and 200 for 2001
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"700\"", sScreen);
            // the quest dot is on for the next main quest, open at level 2 (the host's click answers "no such object" on a hidden dot)
            Assert.DoesNotContain("no such object: Image Button_Zuo4/Sprite_Dian", sScreen);
        }
    }

    [Fact]
    public void A_quest_handed_in_after_an_experience_pill_adds_its_experience_on_the_level_table()
    {
        // Image Button_Zuo1 opens the character window, where Grid/10003 is the pill and Button1
        // uses it. Quest 1001 is then taken in one dialogue and handed in in the next.
        using (GameRun kRun = new GameRun())
        {
            // the pill's 1000 exp reach Lv.5 (levelUpConfig: 1000 in all), the quest's 100 more stay short of Lv.6 (1500);
            // the level's new skill shows once the buttons it opens have moved in, and is closed
            string sScreen = kRun.Play(TOWN + "click Image Button_Zuo1\nwait 1\nclick Grid/10003\nwait 1\nclick Panel_normal/Button1\nwait 1\n"
                + "click UICharacter/Camera/Anchor/Button_Close\nwait 8\nclick BottonPanel/Button_Close\nwait 1\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 4\nshow\nquit");
            // 1000 plus 100 gives 1100, which is at least 1000 and below 1500, so the level stays
            // 5.
            Assert.Contains("Player/Name label=\"Lv.5  ", sScreen);
            // 500 is quest 1001's reward alone; nothing else in this script pays gold.
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"500\"", sScreen);
        }
    }

    // the pill that reaches the daily quests' level (MeiRiRenWuOpenInfo, 5) brings them at once: the dailies page lists them
    [Fact]
    public void An_experience_pill_to_level_5_shows_the_daily_quests_at_once()
    {
        using (GameRun kRun = new GameRun())
        {
            // These are the same pill steps as the test above, with no quest handed in; Image
            // Button_2 then opens the quest window on its dailies page.
            string sScreen = kRun.Play(TOWN + "click Image Button_Zuo1\nwait 1\nclick Grid/10003\nwait 1\nclick Panel_normal/Button1\nwait 1\n"
                + "click UICharacter/Camera/Anchor/Button_Close\nwait 8\nclick BottonPanel/Button_Close\nwait 1\n"
                + "click Anchor_Youshang/Panel/Image Button_2\nwait 1\nshow\nquit");
            Assert.Contains("Player/Name label=\"Lv.5  ", sScreen);
            // Both daily quests appear as children 3001 and 3002 of the list, and the right panel
            // offers the take button.
            Assert.Contains(QUEST + "Panel_Yijie1/3001/Background/Label label=\"每日：古道除妖\"", sScreen);
            Assert.Contains(QUEST + "Panel_Yijie1/3002/Background/Label label=\"每日：古道巡查\"", sScreen);
            Assert.Contains(QUEST + "Panel_You/GameObject2/Image Button_Jiequ button", sScreen);
        }
    }

    [Fact]
    public void A_daily_quest_is_taken_its_star_raised_and_quickly_finished_for_silver_with_the_star_s_award()
    {
        using (GameRun kRun = new GameRun())
        {
            // The new role starts at level 5 on the server, so the dailies are open without the
            // pill.
            kRun.Server.p_uNewRoleLevel = 5;
            // Shows come before taking, after the two star refreshes and after the quick finish;
            // each Shuaxin click is one refresh.
            string sScreen = kRun.Play(TOWN + "click Anchor_Youshang/Panel/Image Button_2\nwait 1\nshow\nclick Image Button_Jiequ\nwait 1\n"
                + "click Image Button_Shuaxin\nwait 1\nclick Image Button_Shuaxin\nwait 1\nshow\nclick Image Button_Kuaisu\nwait 1\nshow\nquit");
            Assert.Contains(QUEST + "Panel_You/Sprite_1/Label_2 label=\"击败城郊古道的山贼(0/2)\"", sScreen);
            Assert.Contains(QUEST + "Panel_You/GameObject2/Sprite_Jinbi/Label1 label=\"1000\"", sScreen);
            // After the two refreshes the award panel shows the base 1000 and a x1.5 multiplier.
            Assert.Contains(QUEST + "Panel_You/GameObject2/Sprite_Jinbi/Label2 label=\"x1.5\"", sScreen);
            // Both silver figures are matched against the whole output, so neither is tied to a
            // particular screen.
            Assert.Contains(QUEST + "Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label label=\"160\"", sScreen);
            Assert.Contains(QUEST + "Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label label=\"60\"", sScreen);
            // 1000 times 1.5 gives the 1500 gold paid by the quick finish.
            Assert.Contains(QUEST + "Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"1500\"", sScreen);
        }
    }

    [Fact]
    public void A_quick_finish_without_enough_silver_is_refused_and_the_daily_quest_can_be_given_up()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 5;
            // The first quick finish is on 3001. Quest 3002 is then selected, taken and refreshed,
            // and its quick finish is the one refused.
            string sScreen = kRun.Play(TOWN + "click Anchor_Youshang/Panel/Image Button_2\nwait 1\nclick Image Button_Jiequ\nwait 1\n"
                + "click Image Button_Kuaisu\nwait 1\nclick Panel_Yijie1/3002\nclick Image Button_Jiequ\nwait 1\nclick Image Button_Shuaxin\nwait 1\n"
                + "click Image Button_Kuaisu\nwait 1\nshow\nclick Button_QueDingCenter\nclick Image Button_Fangqi\nwait 1\nclick Panel_Yijie1/3002\nshow\nquit");
            // Index 1 holds the show after the refused quick finish, and index 2 the show after
            // giving up.
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            // The refusal alert is on screen together with the give-up button for the taken 3002.
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"元宝不足\"", aScreens[1]);
            Assert.Contains(QUEST + "Panel_You/GameObject2/Image Button_Fangqi button", aScreens[1]);
            // Button_QueDingCenter closes the alert and Fangqi gives 3002 up before this screen;
            // silver reads 80 here.
            Assert.Contains(QUEST + "Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label label=\"80\"", aScreens[2]);
            Assert.Contains(QUEST + "Panel_You/Sprite_1/Label_2 label=\"赶走城郊古道的山贼(0/1)\"", aScreens[2]);
            // Once 3002 is given up, its panel offers neither giving it up nor taking it again.
            Assert.DoesNotContain("Image Button_Fangqi", aScreens[2]);
            Assert.DoesNotContain("Image Button_Jiequ", aScreens[2]);
        }
    }

    [Fact]
    public void The_novice_guide_to_the_next_quest_hides_the_npc_shortcut_until_the_quest_window_is_opened()
    {
        using (GameRun kRun = new GameRun())
        {
            // Used twice: the first dialogue takes 1001 and the second hands it in, reaching level
            // 2.
            string sHandIn = "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n";
            // The first show comes after the hand-in. Image Button_Zuo4 then opens the quest
            // window, and the Panel_Di button is clicked before the second show.
            string sScreen = kRun.Play(TOWN + sHandIn + sHandIn + "wait 2\nshow\nclick Image Button_Zuo4\nwait 2\n"
                + "click UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            // The level label directly follows the split text, so this segment begins at the first
            // show's head-board name.
            Assert.Contains("label=\"Lv.2  ", aScreens[1]);
            // While the guide points to the next quest the npc shortcut is absent; after the quest
            // window has been visited it is back.
            Assert.DoesNotContain("Anchor_Youshang/Panel/Btn_DialogueNpc button", aScreens[1]);
            Assert.Contains("Anchor_Youshang/Panel/Btn_DialogueNpc button", aScreens[2]);
        }
    }

    [Fact]
    public void Logging_in_again_with_the_letter_quest_in_progress_plays_the_town_cut_scene_clicked_through_to_the_novice_panel()
    {
        using (GameRun kRun = new GameRun())
        {
            // {0} takes the quest id; the same text takes a quest on one dialogue and hands it in
            // on the next.
            string sTake = "click Btn_DialogueNpc\nwait 3\nclick Panel/{0}\nclick Label_NextPage1\nwait 3\n";
            // First session: 1001 is taken and handed in, the quest window is visited for the
            // guide, then 1002 is taken and left in progress before quitting.
            string sFirst = kRun.Play(TOWN + string.Format(sTake, 1001) + string.Format(sTake, 1001)
                + "click Image Button_Zuo4\nwait 2\nclick UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\n" + string.Format(sTake, 1002) + "show\nquit");
            // The second Play types the credentials and logs in again. The shows follow Image
            // Button_X, each of the two Sp_DialogBox clicks, and Btn_Close.
            string sScreen = kRun.Play("wait 5\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n"
                + "click Button_Kaishi\nwait 10\nclick Image Button_X\nwait 1\nshow\nclick Sp_DialogBox\nwait 1\nshow\n"
                + "click Sp_DialogBox\nwait 1\nshow\nclick Btn_Close\nwait 1\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            // The first session never shows the cut-scene, so it only comes with the new login.
            Assert.DoesNotContain("UISceneDialogue/Pan_DuiHuaKuang", sFirst);
            Assert.Contains("UISceneDialogue/Pan_DuiHuaKuang/Dialogue_NPC/Lab_NPCName label=\"掌柜\"", aScreens[1]);
            Assert.Contains("UISceneDialogue/Pan_DuiHuaKuang/Dialogue_NPC/Lab_Dialogue label=\"信已封好，路上切莫拆看。\"", aScreens[1]);
            // The player's reply shows with no novice panel yet; the panel appears after the next
            // click, and Btn_Close removes it.
            Assert.Contains("UISceneDialogue/Pan_DuiHuaKuang/Dialogue_Player/Lab_Dialogue label=\"掌柜放心，我这就回师父那里。\"", aScreens[2]);
            Assert.DoesNotContain("UINovice", aScreens[2]);
            Assert.Contains("UINovice/Camera/Anchor/Button_Close/Btn_Close button", aScreens[3]);
            Assert.DoesNotContain("UINovice", aScreens[4]);
        }
    }

    // quests 1001 and 1002 handed in (with the guide's look at the quests), then the dungeon quest 1003 taken
    private const string DUNGEON_QUEST = "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 4\n"
        + "click Image Button_Zuo4\nwait 2\nclick UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 2\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 4\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 2\n";

    [Fact]
    public void Logging_in_again_the_quests_show_the_bandits_killed_and_the_daily_one_is_handed_in()
    {
        using (GameRun kRun = new GameRun())
        {
            // at level 5 the daily 3001 taken too, then 20101 won by auto-battle: both quests' goals are met
            kRun.Server.p_uNewRoleLevel = 5;
            // First session: after the quest chain, daily 3001 is taken, the quest window is left,
            // and dungeon 20101 is entered at the gate. Auto-battle is switched on, and 24 seconds
            // cover the fight before Button_Huicheng is clicked.
            kRun.Play(TOWN + DUNGEON_QUEST + "click Anchor_Youshang/Panel/Image Button_2\nwait 1\nclick Image Button_Jiequ\nwait 1\n"
                + "click UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\nclick Btn_FuBen\nwait 8\nclick UISelectDungeonPanel/Image Button_JinRu\nwait 6\n"
                + "click Panel_TuoGuan/Toggle\nwait 24\nclick Button_Huicheng\nwait 8\nquit");
            // Second login: the dailies page is shown, Wancheng hands 3001 in, the window is
            // closed, and the quest window is reopened for the last show.
            string sScreen = kRun.Play("wait 5\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n"
                + "click Button_Kaishi\nwait 10\nclick Image Button_X\nwait 1\nclick Anchor_Youshang/Panel/Image Button_2\nwait 1\nshow\n"
                + "click Image Button_Wancheng\nwait 1\nclick UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\nclick Image Button_Zuo4\nwait 2\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            // The two kills from the first session survive the re-login, so 3001 is complete and
            // offers the hand-in button.
            Assert.Contains(QUEST + "Panel_You/Sprite_1/Label_2 label=\"击败城郊古道的山贼(2/2)\"", aScreens[1]);
            Assert.Contains(QUEST + "Panel_You/GameObject2/Image Button_Wancheng button", aScreens[1]);
            // 1300 from 1001 and 1002, 20 from the dungeon, 1000 for the daily quest (level 5, one star)
            Assert.Contains(QUEST + "Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"2320\"", aScreens[2]);
            // After the hand-in, the description still quotes the finished goal.
            Assert.Contains("说明：击败城郊古道的山贼(2/2)\"", aScreens[2]);
        }
    }

    // a kill goal counts the dungeon cleared after its quest was taken: 20101 won for quest 1003, then the daily 3001 taken,
    // logged in again 3001 has no bandits killed, as in the session
    [Fact]
    public void Logging_in_again_a_daily_quest_taken_after_its_dungeon_was_won_shows_no_bandits_killed()
    {
        using (GameRun kRun = new GameRun())
        {
            // The role again starts at level 5, but here 20101 is won before daily 3001 is taken.
            kRun.Server.p_uNewRoleLevel = 5;
            kRun.Play(TOWN + DUNGEON_QUEST + "click Btn_FuBen\nwait 8\nclick UISelectDungeonPanel/Image Button_JinRu\nwait 6\n"
                + "click Panel_TuoGuan/Toggle\nwait 24\nclick Button_Huicheng\nwait 8\n"
                + "click Anchor_Youshang/Panel/Image Button_2\nwait 1\nclick Image Button_Jiequ\nwait 1\nquit");
            string sScreen = kRun.Play("wait 5\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n"
                + "click Button_Kaishi\nwait 10\nclick Image Button_X\nwait 1\nclick Anchor_Youshang/Panel/Image Button_2\nwait 1\nshow\nquit");
            // Kills made before the quest was taken do not count: the goal reads 0/2, and the
            // go-to button shows instead of hand-in.
            Assert.Contains(QUEST + "Panel_You/Sprite_1/Label_2 label=\"击败城郊古道的山贼(0/2)\"", sScreen);
            Assert.Contains(QUEST + "Panel_You/GameObject2/Image Button_Qianwang button", sScreen);
            Assert.DoesNotContain("Image Button_Wancheng", sScreen);
        }
    }

    [Fact]
    public void The_portal_button_walks_onto_the_town_gate_whose_dungeon_choice_enters_the_dungeon()
    {
        using (GameRun kRun = new GameRun())
        {
            // one click: the player walks to the gate (UITeleGate at 15,0) and stepping on it opens the gate's UI
            string sScreen = kRun.Play(TOWN + DUNGEON_QUEST + "show\nclick Btn_FuBen\nwait 8\nshow\n"
                + "click UISelectDungeonPanel/Image Button_JinRu\nwait 6\nshow\nquit");
            // Index 1 is the town after taking 1003, index 2 the screen after the walk to the
            // gate, and index 3 the screen inside the dungeon.
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            // With 1003 taken, the portal button carries its dungeon's name, and the selection
            // panel is not open yet.
            Assert.Contains("Anchor_Youshang/Panel/Btn_FuBen/Label label=\"城郊古道\"", aScreens[1]);
            Assert.DoesNotContain("UISelectDungeonPanel", aScreens[1]);
            Assert.Contains("UISelectDungeonPanel/Label_Zhangjie label=\"第一章 长安城郊\"", aScreens[2]);
            // Dungeon 20101 is preselected in the chapter's list.
            Assert.Contains("UISelectDungeonPanel/Panel_LieBiao1/Button20101 toggle=on", aScreens[2]);
            // In the dungeon the skill bar shows skill 11000, and no town UI is left.
            Assert.Contains("UISkillButton/Camera/Anchor/Panel/11000/Background sprite=skill_11000", aScreens[3]);
            Assert.DoesNotContain("UICity", aScreens[3]);
        }
    }
}
