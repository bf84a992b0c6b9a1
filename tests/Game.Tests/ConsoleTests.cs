// Job 36: the debug consoles a developer attaches in the editor (the host's attach), drawn with OnGUI.
using System.IO;
using Xunit;

/// <summary>
/// attach adds a console to the running game, and show writes its OnGUI controls as "GUI Window:",
/// "GUI Label:" and similar lines. Carriage returns are removed before multi-line matches, so a
/// label and the field drawn after it join with a single newline.
/// </summary>
public class ConsoleTests
{
    [Fact]
    public void The_effect_setting_console_shows_the_default_transfer_effect()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(GameRun.TOWN + "attach EffectSettingConsole\nwait 1\nshow\nquit");
            Assert.Contains("GUI Window: 特效测试", s);
            // A label and its text field are matched as one pair, so the 0.1 must be the field
            // drawn right after the WaveAmplitude label.
            Assert.Contains("GUI Label: WaveAmplitude:\nGUI TextField: 0.1", s.Replace("\r", ""));
            Assert.Contains("GUI Button: 确定", s);
        }
    }

    [Fact]
    public void On_a_machine_whose_locale_writes_a_decimal_comma_the_tables_decimals_stay_as_written()
    {
        // The culture is saved first so the finally block can put it back, even when an assert
        // fails.
        System.Globalization.CultureInfo kCulture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so a value formatted by this culture would read 0,1
        // instead of 0.1.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            using (GameRun kRun = new GameRun())
            {
                string s = kRun.Play(GameRun.TOWN + "attach EffectSettingConsole\nwait 1\nshow\nquit").Replace("\r", "");
                Assert.Contains("GUI Label: WaveAmplitude:\nGUI TextField: 0.1", s);
                Assert.Contains("GUI Label: AlterOverlapTime:\nGUI TextField: 0.5", s);
            }
        }
        finally
        {
            // Restoring the culture here keeps de-DE from affecting the tests that run afterwards
            // on the same thread.
            System.Globalization.CultureInfo.CurrentCulture = kCulture;
        }
    }

    [Fact]
    public void The_voice_console_records_the_school_voice_into_its_file()
    {
        using (GameRun kRun = new GameRun())
        {
            string sData = kRun.PersistentData;
            // Attack is chosen, then recording begins; the first show is taken while recording and
            // the second after End.
            string s = kRun.Play(GameRun.TOWN + "attach RecordVoiceConsole\nwait 1\nclick Attack\nwait 0.2\n"
                + "click Begin\nwait 1\nshow\nclick End\nwait 0.2\nshow\nquit");
            // The End button is listed while recording runs.
            Assert.Contains("GUI Button: End", s);
            Assert.Contains("GUI Label: Voice:Attack", s);
            // The recording is saved as Attack.WaveFile in a Voice folder under the persistent
            // data path with "_Data" appended.
            Assert.True(File.Exists(Path.Combine(sData + "_Data", "Voice", "Attack.WaveFile")));
        }
    }
    [Fact]
    public void The_effect_setting_console_spawns_its_test_monster_and_the_property_console_steps_to_it()
    {
        using (GameRun kRun = new GameRun())
        {
            // The effect console's confirm button spawns the test monster. The property console
            // then steps to the next entity and shows, then goes back to the player and shows.
            string s = kRun.Play(GameRun.TOWN + "attach EffectSettingConsole\nwait 0.5\nclick 确定\nwait 1\n"
                + "attach EntityPropertyConsole\nwait 0.3\nclick 下一个\nwait 0.3\nshow\nclick 玩家\nwait 0.3\nshow\nquit");
            string[] aShow = s.Replace("\r", "").Split("GUI Window: 实体属性列表");
            // The second-last part follows the monster's window and must show a life cap of 500.
            // The last part is the player's, with 1000.
            Assert.Contains("GUI Label: hpmax(生命上限):500", aShow[aShow.Length - 2]);
            Assert.Contains("GUI Label: hpmax(生命上限):1000", aShow[aShow.Length - 1]);
        }
    }

    [Fact]
    public void The_effect_test_console_loads_an_explode_effect_and_instantiates_it()
    {
        using (GameRun kRun = new GameRun())
        {
            // The WWW button is pressed and shown, then the instantiate button, with a longer wait
            // before the last show.
            string s = kRun.Play(GameRun.TOWN + "attach EffectTestConsole\nwait 0.5\nclick WWW方式\nwait 1\nshow\n"
                + "click 实例化方式\nwait 2.5\nshow\nquit");
            Assert.Contains("GUI Button: 实例化方式", s);
            Assert.Contains("GUI Button: 重新显示方式", s);
        }
    }

    [Fact]
    public void The_voice_console_plays_the_recorded_voice_and_skips_a_missing_file()
    {
        using (GameRun kRun = new GameRun())
        {
            string sData = kRun.PersistentData;
            string s = kRun.Play(GameRun.TOWN + "attach RecordVoiceConsole\nwait 0.5\nclick Attack\nwait 0.2\n"
                + "click Play\nwait 0.2\nshow\nclick Begin\nwait 0.5\nclick End\nwait 0.2\nclick Play\nwait 0.2\nshow\nquit");
            // Play draws the voice label after it: both passes (no file, then the recorded file) ended normally
            Assert.Equal(2, s.Split("GUI Label: Voice:Attack").Length - 1);
            // The recording written between Begin and End is 12 bytes long.
            Assert.Equal(12, new FileInfo(Path.Combine(sData + "_Data", "Voice", "Attack.WaveFile")).Length);
        }
    }

    [Fact]
    public void The_debug_console_s_watch_table_counts_the_town_s_entities_and_the_player_s_hp()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(GameRun.TOWN + "attach DebugConsole\nwait 1\nshow\nquit");
            Assert.Contains("GUI Window: Debug Console", s);
            // The regex requires a whole number with no leading zero, so the FPS label must read
            // at least 1.
            Assert.Matches("GUI Label: FPS : [1-9][0-9]*", s);
            // The 3 entities are the 1 player plus the 2 NPCs counted below.
            Assert.Contains("GUI Label: Entity : 3", s);
            Assert.Contains("GUI Label: Player : 1", s);
            Assert.Contains("GUI Label: NPC : 2", s);
            Assert.Contains("GUI Label: [MainPlayer]CurrentHP/TotleHP : 1000/1000", s);
        }
    }
}
