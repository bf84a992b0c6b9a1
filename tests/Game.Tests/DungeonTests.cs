// Jobs 30-32: the dungeon choice, reached as the code reaches it (the dungeon quest's UICity button, Btn_FuBen), the fight
// (auto-battle, a skill button pressed) and the result (money, items, the flip cards, back to town); the sweep of a cleared dungeon;
// the elite dungeon, a death and its revive; the chapter's star chest once both dungeons have their stars.
using System.Text.RegularExpressions;
using Xunit;

public class DungeonTests
{
    // quests 1001 and 1002 taken and handed in (the guide after 1001 asks for a look at the quests), then the dungeon quest 1003 taken
    private const string QUESTS = "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 4\n"
        + "click Image Button_Zuo4\nwait 2\nclick UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"   // the novice guide's step
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 2\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 4\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 2\n";
    private const string PANEL = "GameClient/UI/UISelectDungeonPanel/";
    private const string CHAPTER = "click Btn_FuBen\nwait 8\nclick Btn_FuBen\nwait 4\n";
    private const string WON = CHAPTER + "click UISelectDungeonPanel/Image Button_JinRu\nwait 6\nclick Panel_TuoGuan/Toggle\nwait 24\n";
    private const string CARDS = "GameClient/UI/UIFinishDungeon/Camera/Anchor/Panel_Fanpai/";
    // back in town the won quest 1003 handed in and the next one, 1004 (dungeon 20102), taken: the quest's button opens the chapter
    private const string NEXT_QUEST = "click Button_Huicheng\nwait 8\nclick Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 4\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1004\nclick Label_NextPage1\nwait 2\nclick Btn_FuBen\nwait 8\n";

    [Fact]
    public void The_dungeon_quest_s_button_walks_to_the_gate_and_opens_the_chapter_with_its_dungeon_and_rewards()
    {
        using (GameRun kRun = new GameRun())
        {
            // the first click walks to the gate (town scene 2), the second opens the choice there
            string sScreen = kRun.Play(GameRun.TOWN + QUESTS + "show\nclick Btn_FuBen\nwait 8\nclick Btn_FuBen\nwait 4\nshow\nquit");
            Assert.Contains("Btn_FuBen/Label label=\"城郊古道\"", sScreen);
            Assert.Contains(PANEL + "Label_Zhangjie label=\"第一章 长安城郊\"", sScreen);
            Assert.Contains(PANEL + "Panel_LieBiao1/Button20101 toggle=on", sScreen);
            Assert.Contains(PANEL + "Sprite_DiBan_XianShi/Label_FuBenMing label=\"城郊古道\"", sScreen);
            Assert.Contains(PANEL + "Panel_Di/Toggle_BaoShi1/Background sprite=item_20001", sScreen);
            Assert.Contains(PANEL + "Label_ShuLiang label=\"0/6\"", sScreen);
        }
    }

    [Fact]
    public void Auto_battle_kills_the_dungeon_s_bandits_and_the_won_dungeon_shows_its_money_and_cards()
    {
        using (GameRun kRun = new GameRun())
        {
            // into 20101 from the chapter's enter button; the auto-battle toggle fights the two 10101 bandits
            string sScreen = kRun.Play(GameRun.TOWN + QUESTS + "click Btn_FuBen\nwait 8\nclick Btn_FuBen\nwait 4\n"
                + "click UISelectDungeonPanel/Image Button_JinRu\nwait 6\nshow\nclick Panel_TuoGuan/Toggle\nwait 20\nshow\nquit");
            Assert.Contains("UISkillButton/Camera/Anchor/Panel/11000/Background sprite=skill_11000", sScreen);
            Assert.Contains("UIDungeonCombat/Camera/Anchor_Right/Panel_UICombo/LianJiPanel/Label_ComboNum label=", sScreen);
            Assert.Contains("Sprite_ChengGong/GameObject1/Label1 label=\"20\"", sScreen);
            Assert.Contains("UIFinishDungeon/Camera/Anchor/Panel_Fanpai/GameObject_MianFeiPai/Object_Pai1 button", sScreen);
        }
    }

    [Fact]
    public void The_free_card_and_the_paid_card_give_their_rewards_and_the_town_shows_the_money_and_stamina_left()
    {
        using (GameRun kRun = new GameRun())
        {
            // the next button turns to the cards, dealt once the server's rewards are in; the free row's second card, then the paid
            // row's third (20 gold), then back to town
            string sScreen = kRun.Play(GameRun.TOWN + QUESTS + WON + "click Button_Fanhui\nwait 4\nclick GameObject_MianFeiPai/Object_Pai2\nwait 1\nshow\n"
                + "click GameObject_JinBinPai/Object_Pai3\nwait 1\nshow\nclick Button_Huicheng\nwait 8\nshow\nclick Image Button_Zuo1\nwait 1\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            Assert.Contains(CARDS + "GameObject_JinBinPai/Sprite1/Label label=\"20\"", aScreens[1]);
            Assert.Contains(CARDS + "GameObject_MianFeiPai/Object_Pai2/Background_2/Label label=\"金币x50\"", aScreens[1]);
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"获得铜币 x50\"", aScreens[1]);
            Assert.Contains(CARDS + "GameObject_JinBinPai/Object_Pai3/Background_2/Label label=\"强化石x2\"", aScreens[2]);
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"获得强化石 x2\"", aScreens[2]);
            // 1300 from the quests, 20 from the dungeon, 50 from the free card, 20 paid for the second; 6 stamina spent
            Assert.DoesNotContain("UIFinishDungeon", aScreens[3]);
            Assert.Contains("GameObject_Tili/Sprite_Jinbi_Di/Label label=\"94/100\"", aScreens[3]);
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"1350\"", aScreens[3]);
            // the bag: the dungeon's two items, one each, and the paid card's two whetstones on the same stack
            Assert.Contains("Panel_Beibao/Grid/10011/Sprite_Icon sprite=item_20001", aScreens[4]);
            Assert.Contains("Panel_Beibao/Grid/10011/Label_Count label=\"1\"", aScreens[4]);
            Assert.Contains("Panel_Beibao/Grid/10012/Sprite_Icon sprite=item_20002", aScreens[4]);
            Assert.Contains("Panel_Beibao/Grid/10012/Label_Count label=\"3\"", aScreens[4]);
        }
    }

    [Fact]
    public void A_pressed_skill_button_hits_the_bandits_and_its_cooldown_stops_a_second_press()
    {
        using (GameRun kRun = new GameRun())
        {
            string sSkill = "press UISkillButton/Camera/Anchor/Panel/11001\nwait 0.5\nshow\n";
            string sScreen = kRun.Play(GameRun.TOWN + QUESTS + CHAPTER + "click UISelectDungeonPanel/Image Button_JinRu\nwait 8\nshow\n" + sSkill + sSkill + "quit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            string sCombat = "GameClient/UI/UIDungeonCombat/Camera/";
            Assert.DoesNotContain("Label_ComboNum", aScreens[1]);
            Assert.DoesNotContain("Panel_Monster/Label_name", aScreens[1]);
            // the press hits (a bandit may dodge: the hit test is the game's own roll); the second, in the cooldown, adds no hit
            Assert.Matches("Anchor_BottomLeft/Panel_Damage/PlayerDamageNum/[0-9]+ label=", aScreens[2]);
            Assert.Contains(sCombat + "Anchor_TopRight/Panel_Monster/Label_name label=\"山贼\"", aScreens[2]);
            Assert.Equal(Regex.Match(aScreens[2], "Label_ComboNum label=\"[0-9]*\"").Value, Regex.Match(aScreens[3], "Label_ComboNum label=\"[0-9]*\"").Value);
        }
    }

    [Fact]
    public void A_dungeon_cleared_with_three_stars_is_swept_for_its_money_and_stamina_and_the_chapter_chest_stays_shut_at_three_of_six()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 10;   // the sweep opens at level 10
            kRun.Play(GameRun.TOWN + QUESTS + WON + "click Button_Zhong\nwait 8\nquit");
            // logged in again the won quest 1003 is handed in and 1004 taken, whose button opens the chapter; the sweep button
            // carries the dungeon's id
            string sScreen = kRun.Play("wait 5\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n"
                + "click Button_Kaishi\nwait 10\nclick Image Button_X\nwait 2\nclick Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 4\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1004\nclick Label_NextPage1\nwait 2\n" + CHAPTER + "click Button20101\nwait 1\nshow\nclick Panel_Di/20101\nwait 1\nshow\n"
                + "click UISelectDungeonPanel/Sprite_BaoXiang\nwait 1\nclick Button_LingQu\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            Assert.Contains(PANEL + "Panel_LieBiao1/Button20101/Sprite_Kong3 sprite=zw_xs_xingxingshiti", aScreens[1]);
            Assert.Contains(PANEL + "Label_ShuLiang label=\"3/6\"", aScreens[1]);
            Assert.Contains(PANEL + "GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"94/100\"", aScreens[1]);
            Assert.Contains(PANEL + "Camera/Anchor/Panel_Saodang/Label_Jinbi label=\"20\"", aScreens[2]);
            Assert.Contains(PANEL + "GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"84/100\"", aScreens[2]);
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=", aScreens[3]);
        }
    }

    [Fact]
    public void The_elite_dungeon_s_monks_kill_the_idle_player_who_revives_for_silver_and_leaves_for_town()
    {
        using (GameRun kRun = new GameRun())
        {
            // the chapter after 1004 is taken: 20101 cleared, 20102 opened; 20101's elite toggle, then into 21101 and no fighting
            string sScreen = kRun.Play(GameRun.TOWN + QUESTS + WON + NEXT_QUEST + "show\nclick Button20101\nclick Toggle_JingYing\nwait 1\nshow\n"
                + "click UISelectDungeonPanel/Image Button_JinRu\nwait 31\nshow\nwait 3\nclick Panel_AnNiu/Button_Zuo\nwait 2\nshow\n"
                + "click Panel_TuoGuan/Toggle\nwait 2\nshow\nclick Button_TuiChu\nwait 1\nclick Button_QueDingLeft\nwait 8\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            string sDead = "GameClient/UI/UIFinishDungeon/Camera/Anchor/Panel/Panel_Dabang/";
            Assert.Contains(PANEL + "Panel_LieBiao1/Button20101/Sprite_Kong3 sprite=zw_xs_xingxingshiti", aScreens[1]);
            Assert.Contains(PANEL + "Panel_LieBiao1/Button20102 toggle=on", aScreens[1]);
            Assert.Contains(PANEL + "Label_FuBenMing label=\"城郊古道（精英）\"", aScreens[2]);
            Assert.Contains(PANEL + "Label_Zhanlizhi label=\"300\"", aScreens[2]);
            // dead: the revive offer with the dungeon's standard against the player's strength
            Assert.Contains(sDead + "Panel_Fuben/GameObject1/Sprite_FuHuo/GameObject1/Label label=\"偏弱\"", aScreens[3]);
            Assert.Contains(sDead + "Panel_Fuben/GameObject1/Sprite_FuHuo/GameObject3/Label label=\"一般\"", aScreens[3]);
            Assert.Contains(sDead + "Panel_Fuben/GameObject1/Sprite_FuHuo/Label label=\"请提高生命力\"", aScreens[3]);
            Assert.Contains(sDead + "Panel_AnNiu/Button_Zuo button", aScreens[3]);
            // revived (10 of the role's 200 silver): the fight's screen again
            Assert.DoesNotContain("UIFinishDungeon", aScreens[4]);
            Assert.Contains("UIDungeonCombat/Camera/Anchor_TopRight/Button_TuiChu button", aScreens[4]);
            // the revived player gets up and fights on: auto-battle hits the monks
            Assert.Matches("Anchor_BottomLeft/Panel_Damage/PlayerDamageNum/[0-9]+ label=", aScreens[5]);
            Assert.Contains("UIDungeonCombat/Camera/Anchor_Right/Panel_UICombo/LianJiPanel/Label_ComboNum label=", aScreens[5]);
            // left: 6 stamina for 20101 and 12 for its elite spent; the fight's skill buttons are gone
            Assert.Contains("GameObject_Tili/Sprite_Jinbi_Di/Label label=\"82/100\"", aScreens[6]);
            Assert.DoesNotContain("UISkillButton", aScreens[6]);
        }
    }

    // the screens HintUpgradeCombatSysTable names for the hints open up to level 22, by their icons
    private static readonly System.Collections.Generic.Dictionary<string, string> HINT_SCREENS = new System.Collections.Generic.Dictionary<string, string>
    {
        { "zw_ts_jineng", "UISkill" }, { "zw_ts_qianghua", "UIQiangHua" }, { "zw_ts_fengmo", "UIMoHun" }, { "zw_ts_baoshi", "UIGem" }, { "zw_ts_xinfa", "UIXinFa" }
    };

    [Fact]
    public void A_fight_lost_at_level_20_brings_hints_whose_button_opens_the_hinted_screen()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 20;   // the hints come after a fight lost at level 20 and above
            // the elite monks kill the idle player, who goes back to town without reviving; the first hint's 前往
            string sScreen = kRun.Play(GameRun.TOWN + QUESTS + WON + NEXT_QUEST + "click Button20101\nclick Toggle_JingYing\nwait 1\n"
                + "click UISelectDungeonPanel/Image Button_JinRu\nwait 31\nclick Panel_AnNiu/Button_You\nwait 8\nshow\n"
                + "click UIHint/Camera/Anchor/Hint1/Button\nwait 2\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            // two of the screens open at the role's level, picked at random (HintUpgradeCombatMgr.GetOpenSystem); UISkill, the
            // one in the global namespace, opens too
            Match kHint = Regex.Match(aScreens[1], "UIHint/Camera/Anchor/Hint1/Sprite_Icon sprite=(\\w+)");
            Assert.True(kHint.Success);
            Assert.Contains("UIHint/Camera/Anchor/Hint1/Button/Label label=\"前往\"", aScreens[1]);
            Assert.Contains("GameClient/UI/" + HINT_SCREENS[kHint.Groups[1].Value] + "/", aScreens[2]);
            Assert.DoesNotContain("UIHint", aScreens[2]);
        }
    }

    [Fact]
    public void Both_dungeons_of_the_chapter_won_with_three_stars_open_its_chest_and_it_pays_its_award()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 5;    // the daily quests open at level 5
            kRun.Play(GameRun.TOWN + QUESTS + WON + NEXT_QUEST + "click UISelectDungeonPanel/Image Button_JinRu\nwait 6\nclick Panel_TuoGuan/Toggle\nwait 24\n"
                + "click Button_Huicheng\nwait 8\nquit");
            // logged in again the won quest 1004 waits for its hand-in: the daily 3001 taken, its button opens the chapter,
            // whose chest at 6/6 is opened and taken
            string sScreen = kRun.Play("wait 5\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\n"
                + "click Button_Kaishi\nwait 10\nclick Image Button_X\nwait 2\nclick Anchor_Youshang/Panel/Image Button_2\nwait 1\nclick Image Button_Jiequ\nwait 1\n"
                + "click Image Button_Qianwang\nwait 8\nshow\n"
                + "click UISelectDungeonPanel/Sprite_BaoXiang\nwait 1\nshow\nclick Button_LingQu\nwait 1\nshow\nquit");
            string[] aScreens = sScreen.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            Assert.Contains(PANEL + "Panel_LieBiao1/Button20101/Sprite_Kong3 sprite=zw_xs_xingxingshiti", aScreens[1]);
            Assert.Contains(PANEL + "Panel_LieBiao1/Button20102/Sprite_Kong3 sprite=zw_xs_xingxingshiti", aScreens[1]);
            Assert.Contains(PANEL + "Sprite_DiBan_XianShi/Label_FuBenMing label=\"荒山野庙\"", aScreens[1]);
            Assert.Contains(PANEL + "Label_ShuLiang label=\"6/6\"", aScreens[1]);
            Assert.Contains(PANEL + "Camera/Anchor/Panel_ManXingTips/Button_LingQu button", aScreens[2]);
            // FullStarAward's chapter 1: 3 money and a 小还丹 (20001); the tips close
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"获得[16be52]小还丹[-] x1\"", aScreens[3]);
            Assert.DoesNotContain("Panel_ManXingTips", aScreens[3]);
        }
    }
}
