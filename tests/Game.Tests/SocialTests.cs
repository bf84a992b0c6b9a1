// Jobs 9-13: chat, friends, mail, ranking, notices and settings, from the town a new role enters.
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// Each test opens its own GameRun, plays a newline-separated script of wait, type, click, drag and
/// show commands, and asserts on the text that Play returns. Several tests split that text on a
/// head-board label so that each piece holds one show's output.
/// </summary>
public class SocialTests
{
    // log in with a new account, create a role, enter the town and close the announcement
    private static readonly string TOWN = Town("social", "Sue");

    /// <summary>
    /// Builds the script that logs in with account sAccount and password secret, creates a role
    /// named sRole and closes the announcement. Every test that enters the town uses it, either
    /// through TOWN or directly for a second account.
    /// </summary>
    private static string Town(string sAccount, string sRole)
    {
        return "wait 4\ntype Object_1/Input " + sAccount + "\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
            + "click Button_Sezi\ntype UICreateRole/Camera/Anchor/Panel/Input " + sRole + "\nclick Button_Chuagjian\nwait 5\n"
            + "click Image Button_X\nwait 1\n";
    }

    // a second player, Ann, enters the town first (her role is the server's first: guid 10001) and stays a while
    private static Task<string> AnnInTown(GameRun kRun)
    {
        // Play runs on a pool thread so that Ann stays in town for 40 seconds while the caller's
        // own script runs. Callers wait on the task inside their using block, so her run ends
        // before the GameRun is disposed.
        return Task.Run(() => kRun.Play(Town("ann", "Ann") + "wait 40\nquit"));
    }

    [Fact]
    public void Chat_sends_a_world_message_with_its_dirty_words_filtered()
    {
        using (GameRun kRun = new GameRun())
        {
            // The filtered message is expected as "hello ****", with four asterisks for the
            // four-letter word.
            string s = kRun.Play(TOWN + "click Anchor_Liaotian/Panel/Image Button\nwait 1\ntype Panel/Input hello fuck\n"
                + "click Image Button_Fasong\nwait 1\nshow\nquit");
            // Msg_1000000 is the object name the chat table gives this first message.
            Assert.Contains("ChatTable/Msg_1000000/Label label=\"hello ****\"", s);
            Assert.Contains("ChatTable/Msg_1000000/Sprite_Touxiang2/Label label=\"Sue\"", s);
        }
    }

    [Fact]
    public void Chat_to_a_player_who_is_not_on_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            // The private target is set to a name no role has, so the send is refused by a toast.
            // The header label still names Nobody.
            string s = kRun.Play(TOWN + "click Anchor_Liaotian/Panel/Image Button\nwait 1\nclick Image Button_Siliao\n"
                + "type Sprite_Dikuang/Input Nobody\nclick Sprite_Dikuang/Image Button1\nwait 1\ntype Panel/Input hi\n"
                + "click Image Button_Fasong\nwait 0.3\nshow\nquit");
            Assert.Contains("Panel/Background/Label label=\"您对Nobody说：\"", s);
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"对方不在线，无法私聊\"", s);
        }
    }

    [Fact]
    public void Mail_attachment_goes_into_the_bag()
    {
        using (GameRun kRun = new GameRun())
        {
            // The shows 0.3 seconds apart catch the gain toast before it fades. The pill is then
            // found in the bag under Grid/10011, its tip is opened, and Button1 uses one.
            string s = kRun.Play(TOWN + "click Image Button_Youjian\nwait 1\nclick Panel_MailList/10007\nwait 0.5\n"
                + "click ImageButton_Receive\nwait 0.3\nshow\nwait 0.3\nshow\nwait 0.3\nshow\nwait 0.6\nshow\n"
                + "click ImageButton_X\nwait 0.5\nclick Image Button_Zuo1\nwait 1\nclick Grid/10011\nwait 1\nshow\n"
                + "click Panel_normal/Button1\nwait 1\nshow\nquit");
            // Mail 10008 is still listed after 10007's attachment is taken, so taking an
            // attachment does not remove the mail.
            Assert.Contains("Panel_MailList/10008/Background/Label_Title label=\"经验补给\"", s);
            Assert.Contains("MailContent/Label_FuJianMingCheng label=\"经验丹\"", s);
            Assert.Contains("ImageButton_Receive/Label label=\"已领取\"", s);
            Assert.Contains("Label_Notice label=\"获得[ffffff]经验丹[-] x5\"", s);
            // its tip opens from the bag, and its use gives the pill's 1000 exp: Lv.5
            Assert.Contains("UITips/Panel_normal/Label_name label=\"[ffffff]经验丹\"", s);
            // Only the last show follows the pill's use, so the level and count checks are
            // narrowed to it. The count falls from 5 to 4 after one use.
            string sUsed = s.Substring(s.LastIndexOf("UIHeadBoard/Player/Name"));
            Assert.Contains("Panel_Info/Label_Level label=\"5\"", sUsed);
            Assert.Contains("Panel_Beibao/Grid/10011/Label_Count label=\"4\"", sUsed);
        }
    }

    [Fact]
    public void Mail_with_an_attachment_still_to_take_is_not_deleted()
    {
        using (GameRun kRun = new GameRun())
        {
            // 10008 still holds its attachment, so the delete is refused with an alert. The mail
            // stays in the list.
            string s = kRun.Play(TOWN + "click Image Button_Youjian\nwait 1\nclick Panel_MailList/10008\nwait 0.5\n"
                + "click ImageButton_Delete\nwait 0.5\nshow\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"邮件中还有附件，请先领取。\"", s);
            Assert.Contains("Panel_MailList/10008/Background/Label_Title label=\"经验补给\"", s);
        }
    }

    [Fact]
    public void Friends_add_a_near_player_show_its_details_and_delete_it()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 6;
            // Ann's script starts first. Sue's own script waits 12 seconds so that Ann's role,
            // guid 10001, already exists and stands in the town.
            Task<string> kAnn = AnnInTown(kRun);
            // Toggle_1 is Ann's row in the near list, and Button2 on it adds her. Her friend entry
            // is named by her guid, 10001. Button3 on that entry shows her details, and Button2 on
            // it deletes her after the confirm.
            string s = kRun.Play("wait 12\n" + TOWN + "click Image Button_Zhong2\nwait 1\nclick Panel_Liebiao/Toggle_1\n"
                + "click Panel_Tishi1/Sprite/Image Button2\nwait 1\nclick Panel_Haoyouliebiao/10001\nclick Panel_Tishi1/Sprite/Image Button3\n"
                + "wait 1\nshow\nclick Panel_Haoyouliebiao/10001\nclick Panel_Tishi1/Sprite/Image Button2\nwait 0.5\nclick Button_QueDingLeft\n"
                + "wait 0.3\nshow\nquit");
            kAnn.Wait();
            // Sue's head-board label, with two spaces after the level, begins each show. Two shows
            // therefore give three pieces, and piece 0 holds the output from before any show.
            string[] aShown = s.Split(new string[] { "Name label=\"Lv.6  Sue\"" }, System.StringSplitOptions.None);
            Assert.Equal(3, aShown.Length);
            Assert.Contains("Panel_Liebiao/Toggle_1/Background/Label_Jiaosemingcheng label=\"Ann\"", aShown[1]);
            Assert.Contains("Panel_Haoyouliebiao/10001/Background/Label_Jiaosemingcheng label=\"Ann\"", aShown[1]);
            // The friend count goes from 0/50 to 1/50 after the add, and back to 0/50 after the
            // delete.
            Assert.Contains("Panel_Bantou/Sprite/Label label=\"1/50\"", aShown[1]);
            Assert.Contains("Panel_Shuxing/GameObject/Label_1 label=\"6\"", aShown[1]);
            // Ann's values: her school's row, her worn sword's attack (30) on top of the row's 50
            Assert.Contains("Panel_Shuxing/GameObject/Label_3 label=\"80\"", aShown[1]);
            Assert.Contains("Panel_Shuxing/GameObject/Label_4 label=\"20\"", aShown[1]);
            Assert.Contains("Label_Notice label=\"删除好友成功\"", aShown[2]);
            Assert.Contains("Panel_Bantou/Sprite/Label label=\"0/50\"", aShown[2]);
            Assert.DoesNotContain("Panel_Haoyouliebiao/10001", aShown[2]);
        }
    }

    [Fact]
    public void Friends_refuse_a_name_no_player_has()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 6;
            // The name is typed into the add-by-name box. A name no player has gives a toast, and
            // the count stays 0/50.
            string s = kRun.Play(TOWN + "click Image Button_Zhong2\nwait 1\nclick Image Button_Tianjia\n"
                + "type Panel_Tishi2/Sprite_Dikuang/Input Nobody\nclick Panel_Tishi2/Sprite_Dikuang/Image Button1\nwait 0.3\nshow\nquit");
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"该玩家不存在\"", s);
            Assert.Contains("Panel_Bantou/Sprite/Label label=\"0/50\"", s);
        }
    }

    [Fact]
    public void Chat_opens_private_with_a_friend_from_the_friend_list()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 6;
            Task<string> kAnn = AnnInTown(kRun);
            // Ann is added by name this time. Button1 on her friend entry then opens private chat
            // with her, as the "您对Ann说：" header shows.
            string s = kRun.Play("wait 12\n" + TOWN + "click Image Button_Zhong2\nwait 1\nclick Image Button_Tianjia\n"
                + "type Panel_Tishi2/Sprite_Dikuang/Input Ann\nclick Panel_Tishi2/Sprite_Dikuang/Image Button1\nwait 1\n"
                + "click Panel_Haoyouliebiao/10001\nclick Panel_Tishi1/Sprite/Image Button1\nwait 1\ntype Panel/Input hello Ann\n"
                + "click Image Button_Fasong\nwait 1\nshow\nquit");
            kAnn.Wait();
            Assert.Contains("Panel/Background/Label label=\"您对Ann说：\"", s);
            Assert.Contains("label=\"hello Ann\"", s);
        }
    }

    [Fact]
    public void Ranking_lists_the_roles_by_kind_and_titles_the_first()
    {
        using (GameRun kRun = new GameRun())
        {
            // Ann at level 20 has two life passives (+150), Sue at 18 one (+50) and her sword strengthened once
            kRun.Server.p_uNewRoleLevel = 20;
            // Ann's run ends before Sue's starts. Her role is therefore created at level 20,
            // before p_uNewRoleLevel is lowered to 18 for Sue.
            kRun.Play(Town("ann", "Ann") + "quit");
            kRun.Server.p_uNewRoleLevel = 18;
            // The 100 money pays for the single strengthening of Sue's sword, done in UIQiangHua
            // before the ranking opens.
            kRun.Server.p_uNewRoleMoney = 100;
            // The script has four shows: the power list, then Toggle_2, Toggle_3 and Toggle_5.
            // Each show prints one Label_Chenghao, so the split gives five pieces, and piece n
            // holds the nth list.
            string s = kRun.Play(TOWN + "click Image Button_Zuo3\nwait 2\nclick Panel_Qianghua/Image Button_Qianghua\nwait 1\n"
                + "click UIQiangHua/Camera/Anchor/Panel_Di/Image Button\nwait 1\nclick Image Button_Zhong3\nwait 1\nshow\nclick Panel_Di/Toggle_2\nwait 1\nshow\nclick Panel_Di/Toggle_3\nwait 1\nshow\n"
                + "click Panel_Di/Toggle_5\nwait 1\nshow\nquit");
            // The "我的声望：" label belongs to the list behind Toggle_2. Its first index marks where
            // that list's output starts.
            int nSecond = s.IndexOf("Label_WoDeXX label=\"我的声望：\"");
            string[] aLists = s.Split("Sprite_DiBan_XianShi/Label_Chenghao label=");
            Assert.Equal(5, aLists.Length);
            // each row holds the list's value of that role, the same as the client adds up for its own (Label_XX)
            Assert.StartsWith("\"战力榜\"", aLists[1]);
            Assert.Contains("Sprite_DiBan_XianShi/Label_XX label=\"353\"", aLists[1]);
            Assert.Contains("GameObject1/Toggle1/Label_JueSeMingCheng label=\"Ann\"", aLists[1]);
            Assert.Contains("GameObject1/Toggle2/Label_JueSeMingCheng label=\"Sue\"", aLists[1]);
            Assert.Contains("GameObject1/Toggle2/Label_LV label=\"战力 353\"", aLists[1]);
            Assert.Contains("UIHeadBoard/Player/Sprite/Sprite_1 sprite=", s);
            Assert.True(nSecond > 0);
            Assert.Contains("Label_WoDeXX/Sprite sprite=ZW_touxian_0", s.Substring(nSecond));
            // the attack list: Sue's strengthened sword first; the life list: Ann's two passives first
            Assert.StartsWith("\"攻击榜\"", aLists[3]);
            Assert.Contains("Sprite_DiBan_XianShi/Label_PaiMing label=\"1\"", aLists[3]);
            Assert.Contains("GameObject1/Toggle1/Label_JueSeMingCheng label=\"Sue\"", aLists[3]);
            // Sue leads the attack list with 193 against Ann's 190, so her strengthened sword
            // outweighs Ann's higher level here.
            Assert.Contains("GameObject1/Toggle1/Label_LV label=\"攻击 193\"", aLists[3]);
            Assert.Contains("GameObject1/Toggle2/Label_JueSeMingCheng label=\"Ann\"", aLists[3]);
            Assert.Contains("GameObject1/Toggle2/Label_LV label=\"攻击 190\"", aLists[3]);
            Assert.StartsWith("\"生命榜\"", aLists[4]);
            // Label_PaiMing is Sue's own place, so it reads 1 in the attack list and 2 in the life
            // list.
            Assert.Contains("Sprite_DiBan_XianShi/Label_PaiMing label=\"2\"", aLists[4]);
            Assert.Contains("GameObject1/Toggle1/Label_JueSeMingCheng label=\"Ann\"", aLists[4]);
            // The life values fit a common base of 1000: Ann's two passives make 1000 + 150 =
            // 1150, and Sue's one makes 1000 + 50 = 1050.
            Assert.Contains("GameObject1/Toggle1/Label_LV label=\"生命 1150\"", aLists[4]);
            Assert.Contains("GameObject1/Toggle2/Label_LV label=\"生命 1050\"", aLists[4]);
        }
    }

    [Fact]
    public void Settings_hide_the_other_players()
    {
        using (GameRun kRun = new GameRun())
        {
            // No level is set, so both roles are created at Lv.1, which the split label below
            // relies on.
            Task<string> kAnn = AnnInTown(kRun);
            string s = kRun.Play("wait 12\n" + TOWN + "show\nclick Image Button_You1\nwait 0.5\nclick Panel/Toggle_1\nwait 0.5\nshow\n"
                + "click Image Button_HuiFuMoRen\nwait 0.5\nshow\nquit");
            kAnn.Wait();
            // each show starts with Sue's own head board
            string[] aShown = s.Split(new string[] { "Name label=\"Lv.1  Sue\"" }, System.StringSplitOptions.None);
            // Three shows give four pieces: before hiding, with Toggle_1 on, and after the reset
            // to defaults.
            Assert.Equal(4, aShown.Length);
            Assert.Contains("UIHeadBoard/Player/Name label=\"Lv.1  Ann\"", aShown[1]);
            Assert.Contains("Panel/Toggle_1 toggle=on", aShown[2]);
            // The check covers the whole piece, so no text at all may name Ann while others are
            // hidden.
            Assert.DoesNotContain("Ann", aShown[2]);
            Assert.Contains("Panel/Toggle_1 toggle=off", aShown[3]);
            Assert.Contains("UIHeadBoard/Player/Name label=\"Lv.1  Ann\"", aShown[3]);
        }
    }

    [Fact]
    public void Settings_mute_a_volume_open_the_announcement_and_switch_role()
    {
        using (GameRun kRun = new GameRun())
        {
            // The role switch waits 3 seconds before the show, which is expected to hold the
            // role-select screen listing Sue.
            string s = kRun.Play(TOWN + "click Image Button_You1\nwait 0.5\nclick GameObject_YinYue\nwait 0.5\nshow\n"
                + "click Image Button_Gonggao\nwait 1\nshow\nclick UIAnnouncement/Camera/Anchor/Panel_Di/Image Button_X\nwait 0.5\n"
                + "click Image Button_You1\nwait 0.5\nclick UISystemConfig/Camera/Anchor/Panel/Image Button_QeiHuanJueSe\nwait 3\nshow\nquit");
            Assert.Contains("UISystemConfig/Camera/Anchor/Panel/Slider_YinXiao slider=0", s);
            Assert.Contains("UISystemConfig/Camera/Anchor/Panel/Slider_YinYue slider=1", s);
            Assert.Contains("UIAnnouncement/Camera/Anchor/Panel_Huodong/公告/Background/Label label=\"公告\"", s);
            Assert.Contains("UISelectRole/Camera/Anchor/Panel/Sprite_Mingzidi/Label label=\"Sue\"", s);
        }
    }
}
