// Job 30: the dungeon choice, reached as the code reaches it (the dungeon quest's UICity button, Btn_FuBen).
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
}
