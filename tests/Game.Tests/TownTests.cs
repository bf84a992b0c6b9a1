// Jobs 6-7: the town HUD (stamina purchase, buttons unlocked by level, quest navigation) and the NPC quests.
using Xunit;

public class TownTests
{
    // log in, create a role, enter the town and close the announcement (GameRun.TOWN once the lead lands it)
    private const string TOWN = "wait 4\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
        + "type UICreateRole/Camera/Anchor/Panel/Input Alice\nclick Button_Chuagjian\nwait 6\nclick Image Button_X\nwait 1\n";
    private const string STAMINA = "GameObject_Tili/Sprite_Jinbi_Di/";

    [Fact]
    public void Stamina_is_bought_for_silver_until_the_vip_level_s_daily_count_is_used()
    {
        using (GameRun kRun = new GameRun())
        {
            string sBuy = "click " + STAMINA + "Image Button\nwait 1\nclick Button_QueDingLeft\nwait 2\n";
            string sScreen = kRun.Play(TOWN + "show\n" + sBuy + sBuy + "click " + STAMINA + "Image Button\nwait 1\nshow\nquit");
            Assert.Contains(STAMINA + "Label label=\"100/100\"", sScreen);
            Assert.Contains(STAMINA + "Label label=\"200/100\"", sScreen);
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"今日购买体力次数已用完\"", sScreen);
        }
    }

    [Fact]
    public void A_quest_taken_from_one_npc_and_handed_in_to_another_raises_the_level_and_unlocks_the_skill_button()
    {
        using (GameRun kRun = new GameRun())
        {
            string sScreen = kRun.Play(TOWN + "click Btn_DialogueNpc\nwait 3\nshow\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nshow\nclick Panel/1001\nclick Label_NextPage1\nwait 6\nshow\nquit");
            Assert.Contains("UINpcDialogue/Camera/Anchor/Panel/1001 label=\"[ef7a11][主线]拜见掌柜(可接)[-]\"", sScreen);
            Assert.Contains("UINpcDialogue/Camera/Anchor/Panel/2001 label=\"[ffffff][支线]城外杂事(可接)[-]\"", sScreen);
            Assert.Contains("UINpcDialogue/Camera/Anchor/Panel/1001 label=\"[ef7a11][主线]拜见掌柜(可提交)[-]\"", sScreen);
            Assert.Contains("Player/Name label=\"Lv.2  Alice\"", sScreen);
            Assert.Contains("Panel_Bottom/Panel_Bottom/Image Button_Zuo2 button", sScreen);
        }
    }
}
