// Jobs 18, 19 and 22: the bag's items (pages, tips, use, sell), the equipment window and the combat power, from the town.
using Xunit;

public class GrowthTests
{
    // log in, create a role, close the announcement (GameRun.TOWN once the lead lands it on main)
    private const string TOWN = "wait 4\ntype Object_1/Input carl\ntype Object_2/Input secret\nclick Button_DengLu\nwait 4\n"
        + "type UICreateRole/Camera/Anchor/Panel/Input carly\nclick Button_Chuagjian\nwait 8\nclick Image Button_X\nwait 1\n";

    // a new role's first items: 10002 the sword it wears, 10003 five experience pills, 10004 a big pill (level 10)
    private const string BAG = "click Image Button_Zuo1\nwait 1\n";

    [Fact]
    public void Using_an_experience_pill_raises_the_level_and_selling_one_pays_its_price()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + BAG
                + "click Grid/10003\nwait 1\nshow\nclick Panel_normal/Button1\nwait 1\n"
                + "click Grid/10003\nwait 1\nclick Panel_normal/Button2\nwait 1\nclick Button_QueDingLeft\nwait 1\nshow\n"
                + "click UICharacter/Camera/Anchor/Button_Close\nwait 1\nshow\nquit");
            Assert.Contains("Panel_normal/Label_name label=\"[ffffff]经验丹\"", s);
            Assert.Contains("[ffe349]出售价格：10金币[-]", s);
            Assert.Contains("Panel_normal/Button1/Label label=\"使用\"", s);
            // one pill takes level 1 to 5
            Assert.Contains("Panel_Info/Label_Level label=\"5\"", s);
            // of five pills one was used and one sold
            Assert.Contains("Grid/10003/Label_Count label=\"3\"", s);
            // the role holds nothing but the sold pill's 10
            Assert.Contains("GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"10\"", s);
        }
    }

    [Fact]
    public void A_pill_above_the_role_level_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            string s = kRun.Play(TOWN + BAG + "click Grid/10004\nwait 1\nclick Panel_normal/Button1\nshow\nquit");
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"等级不足，无法使用\"", s);
            // refused: level and count stay as they were
            Assert.Contains("Panel_Info/Label_Level label=\"1\"", s);
            Assert.Contains("Grid/10004/Label_Count label=\"1\"", s);
        }
    }

    // pills from the open bag take a new role to level 8 (1, 5, 6, 8) as the buttons that level 5 opened have come in: the
    // 获得技能 window that opens then, while the level-up effect plays (GameClient/UIEffectSet, not a screen under UI), names 旋风斩
    [Fact]
    public void A_skill_opened_while_the_level_up_effect_plays_is_named_in_its_window()
    {
        using (GameRun kRun = new GameRun())
        {
            string sPills = "";
            // three pills take level 1 to 5, 6 and 8; 1.3 seconds lets each level-up effect start
            // before the next click
            for (int i = 0; i < 3; i++)
            {
                sPills += "click Grid/10003\nwait 0.5\nclick Panel_normal/Button1\nwait 1.3\n";
            }
            string s = kRun.Play(TOWN + BAG + sPills + "show\nquit");
            Assert.Contains("UIHeadBoard/Player/Name label=\"Lv.8 ", s);
            Assert.Contains("UIGetItemWindow/Camera/Anchor/Panel/Label_TiShi1 label=\"旋风斩\"", s);
        }
    }

    [Fact]
    public void The_combat_power_counts_the_worn_sword()
    {
        using (GameRun kRun = new GameRun())
        {
            // the first show is the town's, whose head shows the same combat power as the
            // character screen
            string s = kRun.Play(TOWN + "show\n" + BAG + "show\nquit");
            Assert.Contains("Panel_Info/Label_phyatk label=\"80\"", s);
            Assert.Contains("Panel_Info/Label_ZhanLi label=\"317\"", s);
            Assert.Contains("UICity/Camera/Anchor_Renwutouxiang/Panel/Label_Zhali label=\"317\"", s);
        }
    }
    // the town's strengthen button (level 3 opens it, 16 the baptize tabs); a new role has 5000 money
    private const string QIANGHUA = "click Image Button_Zuo3\nwait 2\n";
    private const string QH = "UIQiangHua/Camera/Anchor/";

    [Fact]
    public void Strengthening_the_sword_spends_money_raises_its_attack_and_pops_up_the_combat_power_rise()
    {
        using (GameRun kRun = new GameRun())
        {
            // 16 opens the baptize tabs as well as strengthening
            kRun.Server.p_uNewRoleLevel = 16;
            kRun.Server.p_uNewRoleMoney = 5000;
            string s = kRun.Play(GameRun.TOWN + QIANGHUA + "click Panel_Qianghua/Image Button_Qianghua\nwait 0.3\nshow\nwait 0.3\nshow\nwait 0.4\nshow\nwait 3\n"
                + "click Panel_Qianghua/Image Button_Yijian1ianghua\nwait 3\nshow\nquit");
            // the last level label is the one-key show's; the label before it is from the single
            // strengthen
            int nOneKey = s.LastIndexOf(QH + "Panel_Qianghua/Label_Zhuangbeidengji1");
            Assert.Contains(QH + "Panel_Qianghua/Label_Zhuangbeidengji1 label=\"白铁1级\"", s.Substring(0, nOneKey));
            Assert.Contains(QH + "Panel_Qianghua/Sprite_Dikuang1/Label_Shanbi1 label=\"+33\"", s);
            // 5000 less 100 for level 1
            Assert.Contains(QH + "Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"4900\"", s);
            Assert.Contains("UICombatPower/Camera/Anchor/Panel/AddPanel(Clone)/AddLabel label=\"1\"", s);
            // the combat power popup's 1 is the rise the single strengthen gives
            Assert.Contains(QH + "Panel_Di/Sprite_Zhandouli/Label label=\"353\"", s);
            // one key: levels 2 to 9 cost 4400 of the 4900, the tenth would cost 1000 more
            Assert.Contains(QH + "Panel_Qianghua/Label_Zhuangbeidengji1 label=\"白铁9级\"", s.Substring(nOneKey));
            Assert.Contains(QH + "Panel_Qianghua/Sprite_Dikuang1/Label_Shanbi1 label=\"+57\"", s);
            // 4900 less 4400 for levels 2 to 9
            Assert.Contains(QH + "Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"500\"", s);
        }
    }

    [Fact]
    public void Strengthening_past_the_role_level_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            // strengthening stops at the role's level 3
            kRun.Server.p_uNewRoleLevel = 3;
            kRun.Server.p_uNewRoleMoney = 5000;
            string s = kRun.Play(GameRun.TOWN + QIANGHUA + "click Panel_Qianghua/Image Button_Yijian1ianghua\nwait 3\n"
                + "click Panel_Qianghua/Image Button_Qianghua\nshow\nquit");
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"强化等级不能超过角色等级\"", s);
            Assert.Contains(QH + "Panel_Qianghua/Label_Zhuangbeidengji1 label=\"白铁3级\"", s);
            // levels 1 to 3 cost 600: 5000 less 600
            Assert.Contains(QH + "Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"4400\"", s);
        }
    }

    // from the god system's level (26) the window shows the worn demon card, which a role of that level wears
    [Fact]
    public void Strengthening_at_the_god_system_s_level_shows_the_worn_demon_card_and_raises_the_sword()
    {
        using (GameRun kRun = new GameRun())
        {
            // one above the god system's 26
            kRun.Server.p_uNewRoleLevel = 27;
            kRun.Server.p_uNewRoleMoney = 5000;
            string s = kRun.Play(GameRun.TOWN + QIANGHUA + "click Panel_Qianghua/Image Button_Qianghua\nwait 1\nshow\nquit");
            Assert.Contains(QH + "Panel_Di/GameObject_Huamozhuangbei/Label_Playername label=\"血魔\"", s);
            Assert.Contains(QH + "Panel_Qianghua/Label_Zhuangbeidengji1 label=\"白铁1级\"", s);
            // 5000 less 100 for level 1, as at level 16
            Assert.Contains(QH + "Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"4900\"", s);
        }
    }

    [Fact]
    public void A_baptize_hole_opens_rolls_again_and_refines_until_its_attribute_is_full()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 16;
            kRun.Server.p_uNewRoleMoney = 5000;
            string s = kRun.Play(GameRun.TOWN + QIANGHUA + "click GameObject_Yeqian/Toggle2\nclick Attribute1/active1\nwait 1\n"
                + "click Attribute1/unlock1\nshow\nclick GameObject_Yeqian/Toggle3\nclick Image ButtonJinglian\nwait 1\nshow\n"
                + "click GameObject_Yeqian/Toggle2\nclick Image Button_Xilian\nwait 1\nclick GameObject_Yeqian/Toggle3\nclick Image ButtonJinglian\nshow\nquit");
            // each show after a combat power popup starts a new piece, so piece 1 follows the
            // opening roll, 2 the refining, 3 the baptize
            string[] aShows = s.Split("UICombatPower/Camera/Anchor/Panel/AddPanel/AddLabel");
            // the first hole opens free with the first roll; one open hole is not locked
            Assert.Contains(QH + "Panel_Xilian/Sprite_Dikuang1/Attribute1/Label_AttributeModify label=\"[ffffff]+5\"", aShows[1]);
            Assert.Contains("Label_Notice label=\"至少保留一条未锁定的属性\"", aShows[1]);
            // refined for 10 silver: a fifth of its maximum (20) more
            Assert.Contains(QH + "Panel_Xilian/Jinglian/Toggle1/Background/Label_AttributeModify label=\"[ffffff]+9\"", aShows[2]);
            // 200 silver less the refining's 10
            Assert.Contains(QH + "Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label label=\"190\"", aShows[2]);
            // baptized for 100 money: the next roll is a full life bonus, which no refining raises
            Assert.Contains(QH + "Panel_Xilian/Jinglian/Toggle1/Background/Label_AttributeName label=\"[a67ad2]生命上限:\"", aShows[3]);
            // 5000 less the baptize's 100
            Assert.Contains(QH + "Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"4900\"", aShows[3]);
            Assert.Contains("Label_Notice label=\"属性已满。\"", aShows[3]);
        }
    }
    // the town's gem button (level 12 opens it); the gem window lists the worn sword and the three first gems (10005)
    private const string GEMS = "click Image Button_Zuo5\nwait 2\n";
    private const string GEM = "UIGem/Camera/Anchor/";

    [Fact]
    public void A_gem_is_inlaid_removed_crafted_and_sold_and_a_socket_opened()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // money for the socket and the craft; the sale and the socket are asked through the
            // alert's left button
            kRun.Server.p_uNewRoleMoney = 5000;
            string s = kRun.Play(GameRun.TOWN + GEMS + "click Panel_Beibao/Grid/10005\nclick Button_XiangQian\nwait 0.3\nshow\n"
                + "click Panel_Kong/Kong1\nclick Button_XieXia\nwait 0.3\nshow\nclick Panel_Beibao/Grid/10005\nclick Button_HeCheng\nwait 0.3\nshow\n"
                + "click Panel_Beibao/Grid/10012\nclick Button_ChuShou\nwait 0.3\nclick Button_QueDingLeft\nwait 0.3\nshow\n"
                + "click Panel_Kong/Kong3\nwait 0.3\nclick Button_QueDingLeft\nwait 0.3\nshow\nquit");
            string[] aShows = s.Split("UIHeadBoardRoot/UIHeadBoard/Player/Name");     // each show begins so
            Assert.Contains(GEM + "Panel_Kong/Kong1/Label label=\"一级红宝石\"", aShows[1]);
            // three first gems, one inlaid
            Assert.Contains(GEM + "Panel_Beibao/Grid/10005/Label_Count label=\"2\"", aShows[1]);
            Assert.Contains("Label_Notice label=\"镶嵌成功\"", aShows[1]);
            Assert.Contains(GEM + "Panel_Kong/Kong1/Label label=\"\"", aShows[2]);
            // the removed gem is back with the other two
            Assert.Contains(GEM + "Panel_Beibao/Grid/10005/Label_Count label=\"3\"", aShows[2]);
            // three first-level gems craft one of the second level (its gain notice follows the craft's)
            Assert.Contains("Label_Notice label=\"获得[16be52]二级红宝石[-] x1\"", aShows[3]);
            // the craft used all three, so the slot is gone
            Assert.DoesNotContain("Panel_Beibao/Grid/10005", aShows[3]);
            Assert.Contains(GEM + "Panel_Beibao/Grid/10012/Label_Count label=\"1\"", aShows[3]);
            Assert.Contains("Label_Notice label=\"出售成功\"", aShows[4]);
            // the one crafted gem was sold, so its slot is gone too
            Assert.DoesNotContain("Panel_Beibao/Grid/10012", aShows[4]);
            // the third socket opens for 20 silver (no gold)
            Assert.Contains("Label_Notice label=\"开孔成功\"", aShows[5]);
        }
    }

    [Fact]
    public void An_inlaid_gem_adds_its_life_to_the_character_and_its_combat_power()
    {
        using (GameRun kRun = new GameRun())
        {
            // no money set: an inlay costs none
            kRun.Server.p_uNewRoleLevel = 12;
            // a first-level ruby (50 life) into the worn sword; the character screen before: 1050 life, combat power 347
            string s = kRun.Play(GameRun.TOWN + GEMS + "click Panel_Beibao/Grid/10005\nclick Button_XiangQian\nwait 0.3\n"
                + "click UIGem/Camera/Anchor/Button_Close\nwait 1\n" + BAG + "show\nquit");
            // 1050 plus the ruby's 50; the combat power goes from 347 to 355
            Assert.Contains("UICharacter/Camera/Anchor/Panel_Info/Label_hpmax label=\"1100\"", s);
            Assert.Contains("UICharacter/Camera/Anchor/Panel_Info/Label_ZhanLi label=\"355\"", s);
            Assert.DoesNotContain("Panel_Zhuangbei/Grid/10011", s);      // the gem counts with the sword but is not listed as worn
        }
    }

    [Fact]
    public void A_second_gem_of_a_kind_is_not_inlaid_in_one_item()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            kRun.Server.p_uNewRoleMoney = 5000;
            string s = kRun.Play(GameRun.TOWN + GEMS + "click Panel_Beibao/Grid/10005\nclick Button_XiangQian\nwait 0.3\n"
                + "click Panel_Beibao/Grid/10005\nclick Button_XiangQian\nshow\nquit");
            Assert.Contains("Label_Notice label=\"该装备已镶嵌同类宝石\"", s);
            // refused: of the three, only the first inlay took one
            Assert.Contains(GEM + "Panel_Beibao/Grid/10005/Label_Count label=\"2\"", s);
        }
    }

    [Fact]
    public void Gem_resonance_asks_its_price_in_money_and_gold_and_without_the_gold_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            kRun.Server.p_uNewRoleMoney = 5000;
            // the worn sword's three sockets to level-6 gems: the closed second for 50000 money, each 96 gold, the third 20 more
            string s = kRun.Play(GameRun.TOWN + GEMS + "click Button_GongMing\nwait 0.3\nshow\nclick Button_QueDingLeft\nwait 1\nshow\nquit");
            // 308 gold: three gems at 96 each and 20 for the third socket, against the 5000 money
            // of 50000
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"共鸣花费（金币/元宝） 50000/308\"", s);
            Assert.DoesNotContain("共鸣成功", s);
            // the level in the last show, after the refusal
            Assert.Contains(GEM + "Panel_GongMing/Label_Level label=\"0\"", s.Substring(s.LastIndexOf("UIHeadBoard/Player/Name")));
        }
    }

    [Fact]
    public void Gem_resonance_paid_with_the_gold_a_test_gives_opens_the_sockets_and_raises_the_gem()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            kRun.Server.p_uNewRoleMoney = 50000;
            // this Play only creates alice's role, so the server knows the account the gold goes
            // to
            kRun.Play(GameRun.TOWN + "quit");
            kRun.Server.GiveGold("alice", 305);     // gold is paid currency: only this call gives it
            // a first-level ruby in the first socket: 50000 money and 305 gold (93 for the ruby, 96 and 116 for the closed sockets)
            string s = kRun.Play("wait 5\ntype Object_1/Input alice\ntype Object_2/Input secret\nclick Button_DengLu\nwait 8\nclick Button_Kaishi\nwait 10\n"
                + "click Image Button_X\nwait 2\n" + GEMS + "click Panel_Beibao/Grid/10005\nclick Button_XiangQian\nwait 0.3\nclick Button_GongMing\nwait 0.3\n"
                + "click Button_QueDingLeft\nwait 0.3\nshow\nclick Button_GongMing\nwait 0.3\nshow\nclick Button_QueDingLeft\nwait 0.3\n"
                + "click UIGem/Camera/Anchor/Button_Close\nwait 1\nshow\nquit");
            string[] aShows = s.Split("UIHeadBoardRoot/UIHeadBoard/Player/Name");     // each show begins so
            Assert.Contains("Label_Notice label=\"共鸣成功\"", aShows[1]);
            // then the sockets are open and the ruby at level 6: only the two empty sockets' gems are left to pay, which the gold no longer covers
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"共鸣花费（金币/元宝） 0/192\"", aShows[2]);
            // all 305 gold spent: the town's gold reads 0
            Assert.Contains("UICity/Camera/Anchor_Renwutouxiang/Panel/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"0\"", aShows[3]);
        }
    }
}
