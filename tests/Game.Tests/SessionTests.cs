// Jobs 2-5: log in, choose a channel and a role, create a role, enter the world.
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test drives a GameRun with a script of commands (wait, type, click, swipe, show, quit)
/// through Play, then searches the returned text of the shown screens for object paths and labels.
/// Several tests call Play more than once on one run, so accounts and roles made by an earlier play
/// are still there for the next login. LOGIN is a format string whose {0} is the password. Where a
/// script shows the screen more than once, the text is cut at an index to check one screen alone.
/// </summary>
public class SessionTests
{
    /// <summary>
    /// The leading "wait 5\n" is exactly seven characters, which is why the retry in the
    /// wrong-password test can drop it with Substring(7).
    /// </summary>
    private const string LOGIN = "wait 5\ntype Object_1/Input alice\ntype Object_2/Input {0}\nclick Button_DengLu\nwait 8\n";

    [Fact]
    public void A_new_account_creates_a_role_and_enters_the_town()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(GameRun.TOWN + "show\nquit");
            // The name label holds the level, two spaces, then the role's name; \w+ accepts
            // whatever name the role was given.
            Assert.Matches("UIHeadBoard/Player/Name label=\"Lv.1  \\w+\"", s);
            Assert.Contains("UICity/Camera/Anchor_Renwutouxiang/Panel/Image Button_Touxiang/Background/Sprite_Di/Label label=\"1\"", s);
            // the password is kept on the device only when the login screen's save-password toggle asks for it
            Assert.DoesNotContain("secret", System.IO.File.ReadAllText(System.IO.Path.Combine(kRun.PersistentData, "PlayerPrefs.txt")));
        }
    }

    [Fact]
    public void The_next_login_lists_the_role_and_deleting_it_empties_the_list()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Play(GameRun.TOWN + "quit");
            // The same account logs in again, so the role list shows the level 1 role from the
            // first play; the delete needs the alert's confirm.
            string s = kRun.Play(string.Format(LOGIN, "secret") + "show\nclick Button_Shanchu\nwait 1\nshow\n"
                + "click Button_QueDingLeft\nwait 3\nshow\nquit");
            Assert.Contains("UISelectRole/Camera/Anchor/Panel/Sprite_Dengjidi/Label label=\"1\"", s);
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"确定要删除该角色吗？\"", s);
            // Only the screen after the last alert, the confirmed delete, is checked, so role
            // names shown before the delete don't count.
            string sAfter = s.Substring(s.LastIndexOf("UIAlertWindow"));
            Assert.DoesNotContain("Sprite_Mingzidi/Label", sAfter);
        }
    }

    [Fact]
    public void A_wrong_password_is_refused_with_the_string_table_message_and_the_retry_gets_in()
    {
        using (GameRun kRun = new GameRun())
        {
            // The first play logs in with the right password, so the account exists before the
            // wrong one is tried.
            kRun.Play(string.Format(LOGIN, "secret") + "quit");
            // The retry drops LOGIN's opening wait, since the client is already running, and types
            // the form again.
            string s = kRun.Play(string.Format(LOGIN, "wrong") + "show\nclick Button_QueDingCenter\nwait 3\n"
                + string.Format(LOGIN, "secret").Substring(7) + "show\nquit");
            // The alert's position splits the text: no role choice may appear before it, and after
            // it the role-free account reaches role creation.
            int nRetry = s.IndexOf("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"密码错误\"");
            Assert.True(nRetry >= 0, s);
            Assert.DoesNotContain("UISelectRole", s.Substring(0, nRetry));
            Assert.Contains("UICreateRole/Camera/Anchor/Panel/Button_Chuagjian", s.Substring(nRetry));
        }
    }

    [Fact]
    public void A_second_server_chosen_from_the_list_shows_on_the_login_screen()
    {
        using (GameRun kRun = new GameRun())
        {
            // a server list of two servers (both the stand-in's login server), read from GAME_SERVER_ADDRESS as GameConfig does
            string sFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "serverlist-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(sFolder);
            // Both entries point at the same local login port and differ only in the name filled
            // into {0}.
            string sServer = "<server><servername>{0}</servername><serverip>127.0.0.1</serverip><serverport>" + kRun.Server.p_nLoginPort
                + "</serverport><serverstate>1</serverstate></server>";
            System.IO.File.WriteAllText(System.IO.Path.Combine(sFolder, "ServerList.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<serverlist>"
                + "<globalloginserverip>127.0.0.1</globalloginserverip><globalloginserverport>" + kRun.Server.p_nLoginPort
                + "</globalloginserverport><servergroup name=\"Local\">" + string.Format(sServer, "First") + string.Format(sServer, "Second")
                + "</servergroup></serverlist>");
            System.Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", "file://" + sFolder);
            string s = kRun.Play("wait 5\nclick Button_QieHuan\nwait 1\nshow\nclick Server_1\nwait 2\nshow\nquit");
            // The folder is deleted before the asserts, so a failing assert leaves no files
            // behind.
            System.IO.Directory.Delete(sFolder, true);
            Assert.Contains("Server_1/Label_Quminzi label=\"Second\"", s);
            // Only text after the last list dump is searched, so the login form's label must show
            // the chosen server's name.
            Assert.Contains("Panel_DengLu/Object_3/Label_2 label=\"Second\"", s.Substring(s.LastIndexOf("Server_1")));
        }
    }

    [Fact]
    public void A_swipe_on_the_role_choice_turns_from_the_role_played_last_to_the_other_which_enters_the_town()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Play(GameRun.TOWN + "quit");
            // A second role, Bob, is created from the role choice, which makes Bob the role played
            // last.
            kRun.Play(string.Format(LOGIN, "secret") + "click UISelectRole/Camera/Anchor/Panel/Button_Chuagjian\nwait 2\n"
                + "type UICreateRole/Camera/Anchor/Panel/Input Bob\nclick UICreateRole/Camera/Anchor/Panel/Button_Chuagjian\nwait 10\nquit");
            // The swipe drags leftward from x 900 to x 300 at the same height.
            string s = kRun.Play(string.Format(LOGIN, "secret") + "show\nswipe 900 360 300 360\nwait 2\nshow\nclick Button_Kaishi\nwait 10\nshow\nquit");
            MatchCollection aShown = Regex.Matches(s, "UISelectRole/Camera/Anchor/Panel/Sprite_Mingzidi/Label label=\"(\\w+)\"");
            // The first match belongs to the first show, before the swipe.
            Assert.Equal("Bob", aShown[0].Groups[1].Value);   // the role played last comes first
            // The last match comes from the show after the swipe, the role turned to, which must
            // then enter the town.
            string sTurnedTo = aShown[aShown.Count - 1].Groups[1].Value;
            Assert.NotEqual("Bob", sTurnedTo);
            Assert.Contains("UIHeadBoard/Player/Name label=\"Lv.1  " + sTurnedTo + "\"", s);
        }
    }

    [Fact]
    public void The_register_panel_s_return_shows_the_login_form_again()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play("wait 5\nclick Panel_DengLu/Object_3/Button_ZhuCe\nwait 1\nclick Panel_ZhuCe/Object_3/Button_FanHui\nwait 1\nshow\nquit");
            Assert.Contains("UILogin/Camera/Anchor/Panel_DengLu/Object_1/Input", s);
            Assert.Contains("UILogin/Camera/Anchor/Panel_DengLu/Object_3/Button_DengLu", s);
        }
    }

    [Fact]
    public void An_empty_role_name_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            // With no name typed, the create button must bring the alert and never reach the town.
            string s = kRun.Play(string.Format(LOGIN, "secret") + "click Button_Chuagjian\nwait 1\nshow\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"请输入角色名\"", s);
            Assert.DoesNotContain("UICity", s);
        }
    }
}
