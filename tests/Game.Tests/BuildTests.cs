// Job 21: building equipment from a drawing (UIBuildEquipment), from the bag's drawing tips.
using Xunit;

/// <summary>
/// Every test opens a GameRun in a using block and drives it with one script string:
/// newline-separated click, wait, show, attach and quit steps. Play returns all shown screens as
/// one text, and the asserts search that text. Server settings are made before Play, which runs the
/// whole script in one call.
/// </summary>
public class BuildTests
{
    // the bag, then the drawing's tips and its build button (the setting role_drawings gives the drawing: guid 10006)
    private const string DRAWING = "click Image Button_Zuo1\nwait 1\nclick Grid/10006\nwait 1\nclick Panel_normal/Button1\nwait 1\n";
    /// <summary>
    /// Prefix of every build-window path asserted below, so the checks differ only in the panel and
    /// label under the anchor.
    /// </summary>
    private const string BE = "UIBuildEquipment/Camera/Anchor/";

    [Fact]
    public void Building_the_drawing_spends_the_sword_and_materials_and_gives_the_new_sword()
    {
        using (GameRun kRun = new GameRun())
        {
            // Drawings, level 16 and 5000 money are set before Play; the script strengthens the
            // worn sword and then opens the drawing, both of which this test relies on.
            kRun.Server.p_bNewRoleDrawings = true;
            kRun.Server.p_uNewRoleLevel = 16;
            kRun.Server.p_uNewRoleMoney = 5000;
            // the worn sword strengthened to level 9 first (one key, 4500 money): the built sword is at level 4 with its values
            string s = kRun.Play(GameRun.TOWN + "click Image Button_Zuo3\nwait 2\nclick Panel_Qianghua/Image Button_Yijian1ianghua\nwait 3\n"
                + "click UIQiangHua/Camera/Anchor/Panel_Di/Image Button\nwait 1\n" + DRAWING + "show\nclick Button_Hecheng\nwait 1\nshow\n"
                + "click UIGetItemWindow/Camera/Anchor/Panel/Button_QueDing\nwait 1\nshow\nquit");
            // LastIndexOf gives -1 when the build button was never listed. The check on nBuilt
            // comes before any Substring(nBuilt), so a missing screen fails the assert instead of
            // throwing.
            int nBuilt = s.LastIndexOf(BE + "Panel/Button_Hecheng");  // the second show follows the last of the build screen
            // These four checks run on the whole output, so they may match the first show, the one
            // taken on the build screen before building.
            Assert.Contains(BE + "Panel/Sprite/Label1 label=\"[3f8ac7]玄铁剑\"", s);
            Assert.Contains(BE + "Panel_Liebiao/Toggle1/Label1 label=\"[16be52]青锋剑\"", s);
            Assert.Contains(BE + "Panel_Liebiao/20101/Label1 label=\"[16be52]玄铁\"", s);
            Assert.Contains(BE + "Panel_Liebiao/20102/Label2 label=\"3\"", s);
            Assert.True(nBuilt > 0);
            // Cut at nBuilt, so only the screens after the build click count: the get-item window
            // must name and picture the new sword.
            Assert.Contains("UIGetItemWindow/Camera/Anchor/Panel/Label_TiShi1 label=\"[3f8ac7]玄铁剑\"", s.Substring(nBuilt));
            Assert.Contains("UIGetItemWindow/Camera/Anchor/Panel/Sprite_Di5 sprite=Icon_Jian_2", s.Substring(nBuilt));
            // its OK opens the strengthen window on it: 玄铁剑's 60 attack and 10 peerless attack, four tenths more
            Assert.Contains("UIQiangHua/Camera/Anchor/Panel_Qianghua/Label_Zhuangbeidengji1 label=\"白铁4级\"", s.Substring(nBuilt));
            // The plus values are the base values with four tenths added: 60 × 1.4 = 84 and 10 ×
            // 1.4 = 14.
            Assert.Contains("UIQiangHua/Camera/Anchor/Panel_Qianghua/Sprite_Dikuang1/Label_Shanbi1 label=\"+84\"", s.Substring(nBuilt));
            Assert.Contains("UIQiangHua/Camera/Anchor/Panel_Qianghua/Sprite_Dikuang1/Label_Renxing1 label=\"+14\"", s.Substring(nBuilt));
        }
    }

    [Fact]
    public void Going_to_a_material_dungeon_not_yet_cleared_says_it_is_not_open()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_bNewRoleDrawings = true;
            // No quest is taken and nothing is cleared, so going to the material's dungeon must
            // stop at the toast.
            string s = kRun.Play(GameRun.TOWN + DRAWING + "click Panel_Liebiao/20101\nclick Button_Qiangwang\nshow\nquit");
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"副本尚未开启\"", s);
            // Searched in the whole output, so the select-dungeon panel must never be listed at
            // any point in the run.
            Assert.DoesNotContain("UISelectDungeonPanel", s);
        }
    }

    [Fact]
    public void Going_to_the_material_dungeon_of_the_quest_in_hand_opens_its_chapter_at_that_dungeon()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_bNewRoleDrawings = true;
            // quests 1001 and 1002 handed in, the dungeon quest 1003 (dungeon 20101) taken
            string sQuests = "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 4\n"
                + "click Image Button_Zuo4\nwait 2\nclick UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 4\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 2\n";
            string s = kRun.Play(GameRun.TOWN + sQuests + DRAWING + "click Panel_Liebiao/20101\nclick Button_Qiangwang\nwait 2\nshow\nquit");
            // With quest 1003 in hand, the not-open toast text must not appear anywhere in the
            // run.
            Assert.DoesNotContain("副本尚未开启", s);
            Assert.Contains("UISelectDungeonPanel/Label_Zhangjie label=\"第一章 长安城郊\"", s);
            // "toggle=on" on Button20101 means the chapter opened with that dungeon already
            // chosen.
            Assert.Contains("UISelectDungeonPanel/Panel_LieBiao1/Button20101 toggle=on", s);
        }
    }

    [Fact]
    public void Going_to_a_cleared_material_dungeon_after_its_quest_is_handed_in_opens_its_chapter_with_its_stars()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_bNewRoleDrawings = true;
            // quests 1001 and 1002 handed in, the dungeon quest 1003 taken; 20101 won by auto-battle, back in town 1003 handed in
            string sQuests = "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 4\n"
                + "click Image Button_Zuo4\nwait 2\nclick UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 4\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 2\n";
            string sWin = "click Btn_FuBen\nwait 8\nclick UISelectDungeonPanel/Image Button_JinRu\nwait 6\nclick Panel_TuoGuan/Toggle\nwait 20\n"
                + "click Button_Huicheng\nwait 8\nclick Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 4\n";
            string s = kRun.Play(GameRun.TOWN + sQuests + sWin + DRAWING + "click Panel_Liebiao/20101\nclick Button_Qiangwang\nwait 2\nshow\nquit");
            // Only the start of the head-board name is matched, so any name after "Lv.3" and its
            // two spaces passes. This proves the auto-battle and hand-ins ran.
            Assert.Contains("UIHeadBoard/Player/Name label=\"Lv.3  ", s);
            Assert.DoesNotContain("副本尚未开启", s);
            Assert.Contains("UISelectDungeonPanel/Label_Zhangjie label=\"第一章 长安城郊\"", s);
            // The star sprite under Button20101 is only asserted here, after the dungeon was won;
            // the uncleared-dungeon tests never look for it.
            Assert.Contains("UISelectDungeonPanel/Panel_LieBiao1/Button20101/Sprite_Kong1 sprite=zw_xs_xingxingshiti", s);
        }
    }
}
