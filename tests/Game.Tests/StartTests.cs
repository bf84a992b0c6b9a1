// Job 1: the start, from GameClient's first frame to the login screen.
using Xunit;

/// <summary>
/// Runs the client with only a four-second wait and one show, then checks that the login screen
/// dump has both input fields and the listed server named Local.
/// </summary>
public class StartTests
{
    [Fact]
    public void The_start_shows_the_login_screen_with_the_server_from_the_list()
    {
        using (GameRun kRun = new GameRun())
        {
            string sScreen = kRun.Play("wait 4\nshow\nquit");
            Assert.Contains("UILogin/Camera/Anchor/Panel_DengLu/Object_1/Input", sScreen);
            Assert.Contains("UILogin/Camera/Anchor/Panel_DengLu/Object_2/Input", sScreen);
            Assert.Contains("Panel_DengLu/Object_3/Label_2 label=\"Local\"", sScreen);
        }
    }
}
