// Job 36: the debug consoles a developer attaches in the editor (the host's attach), drawn with OnGUI.
using System.IO;
using Xunit;

public class ConsoleTests
{
    [Fact]
    public void The_effect_setting_console_shows_the_default_transfer_effect()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(GameRun.TOWN + "attach EffectSettingConsole\nwait 1\nshow\nquit");
            Assert.Contains("GUI Window: 特效测试", s);
            Assert.Contains("GUI Label: WaveAmplitude:\nGUI TextField: 0.1", s.Replace("\r", ""));
            Assert.Contains("GUI Button: 确定", s);
        }
    }

    [Fact]
    public void The_voice_console_records_the_school_voice_into_its_file()
    {
        string sData = Path.Combine(Path.GetTempPath(), "voice-" + System.Guid.NewGuid().ToString("N"));
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", sData);
        try
        {
            using (GameRun kRun = new GameRun())
            {
                string s = kRun.Play(GameRun.TOWN + "attach RecordVoiceConsole\nwait 1\nclick Attack\nwait 0.2\n"
                    + "click Begin\nwait 1\nshow\nclick End\nwait 0.2\nshow\nquit");
                Assert.Contains("GUI Button: End", s);
                Assert.Contains("GUI Label: Voice:Attack", s);
                Assert.True(File.Exists(Path.Combine(sData + "_Data", "Voice", "Attack.WaveFile")));
            }
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", null);
        }
    }
}
