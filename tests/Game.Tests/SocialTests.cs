// Jobs 9-13: chat, friends, mail, ranking, notices and settings, from the town a new role enters.
using Xunit;

public class SocialTests
{
    // log in with a new account, create a role, enter the town and close the announcement
    private const string TOWN = "wait 4\ntype Object_1/Input social\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
        + "click Button_Sezi\ntype UICreateRole/Camera/Anchor/Panel/Input Sue\nclick Button_Chuagjian\nwait 5\nclick Image Button_X\nwait 1\n";

    [Fact]
    public void Chat_sends_a_world_message_with_its_dirty_words_filtered()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + "click Anchor_Liaotian/Panel/Image Button\nwait 1\ntype Panel/Input hello fuck\n"
                + "click Image Button_Fasong\nwait 1\nshow\nquit");
            Assert.Contains("ChatTable/Msg_1000000/Label label=\"hello ****\"", s);
            Assert.Contains("ChatTable/Msg_1000000/Sprite_Touxiang2/Label label=\"Sue\"", s);
        }
    }

    [Fact]
    public void Chat_to_a_player_who_is_not_on_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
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
            string s = kRun.Play(TOWN + "click Image Button_Youjian\nwait 1\nclick Panel_MailList/10007\nwait 0.5\n"
                + "click ImageButton_Receive\nwait 1.5\nshow\nquit");
            Assert.Contains("Panel_MailList/10008/Background/Label_Title label=\"体力补给\"", s);
            Assert.Contains("MailContent/Label_FuJianMingCheng label=\"回春丹\"", s);
            Assert.Contains("ImageButton_Receive/Label label=\"已领取\"", s);
            Assert.Contains("Label_Notice label=\"获得[ffffff]回春丹[-] x5\"", s);
        }
    }

    [Fact]
    public void Mail_with_an_attachment_still_to_take_is_not_deleted()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + "click Image Button_Youjian\nwait 1\nclick Panel_MailList/10008\nwait 0.5\n"
                + "click ImageButton_Delete\nwait 0.5\nshow\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"邮件中还有附件，请先领取。\"", s);
            Assert.Contains("Panel_MailList/10008/Background/Label_Title label=\"体力补给\"", s);
        }
    }
}
