// Jobs 27-28: magic ghosts (MoHun) and demon cards (HuaMo), from the town's buttons.
using Xunit;

/// <summary>
/// Each test sets the new role's level before Play where the window needs it. The tests that set no
/// level show that the FengMo and HuaMo buttons stay hidden. FRAGMENTS_WON ends with one show,
/// taken on the finished-dungeon screen, before returning to town.
/// </summary>
public class CardsTests
{
    /// <summary>
    /// Local alias, so the scripts below can concatenate the town start without the class prefix.
    /// </summary>
    private const string TOWN = GameRun.TOWN;
    // the magic ghost window, and the list of the role's magic ghosts from the equip page's boss slot
    private const string GHOST_LIST = "click Panel_Center/Image Button_Zhong5\nwait 1\nclick Panel_ZhuangBei/Sprite_Touxiang/GameObject\nwait 1\n";

    // quests 1001 and 1002 handed in, the dungeon quest 1003 taken, then 20101 (MagicFragmentTable's DungeonID) won by auto-battle, back in town
    private const string FRAGMENTS_WON = "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 2\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1001\nclick Label_NextPage1\nwait 4\n"
        + "click Image Button_Zuo4\nwait 2\nclick UIQuest/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 2\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1002\nclick Label_NextPage1\nwait 4\n"
        + "click Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 2\n"
        + "click Btn_FuBen\nwait 8\nclick Btn_FuBen\nwait 4\nclick UISelectDungeonPanel/Image Button_JinRu\nwait 6\nclick Panel_TuoGuan/Toggle\nwait 24\n"
        + "show\nclick Button_Huicheng\nwait 8\n";

    [Fact]
    public void The_FengMo_button_opens_the_magic_ghost_window_on_its_equip_page()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // No tab is clicked, so whatever the asserts find is the window's opening page.
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nshow\nquit");
            // Toggle_1 being on shows that the window opens on the equip page, whose value labels
            // are checked next.
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_Yeqain/Toggle_1 toggle=on", s);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ZhuangBei/Sprite_Di/Label_1 label=\"物攻\"", s);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ZhuangBei/Sprite_Di/Label_7 label=\"生命\"", s);
        }
    }

    [Fact]
    public void Below_the_open_level_the_town_shows_no_FengMo_button()
    {
        using (GameRun kRun = new GameRun())
        {
            // No level is set here, unlike the level-12 tests, so the button the script clicks is
            // not there.
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nshow\nquit");
            // Play reports the missing object and goes on. The later show still lists the town's
            // own bottom button, and no magic ghost window path appears.
            Assert.Contains("no such object: Panel_Center/Image Button_Zhong5", s);
            Assert.Contains("UICity/Camera/Anchor_Youxia/Panel_Bottom/Panel_Bottom/Image Button_Zuo1 button", s);
            Assert.DoesNotContain("UIMoHun/", s);
        }
    }

    [Fact]
    public void A_magic_ghost_picked_from_the_list_is_worn_and_its_values_shown_on_the_equip_page_then_a_second_in_its_place_then_taken_off()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // Flow: pick the first ghost and wear it, switch pages and back to refresh, show. Open
            // the list again and show, wear the second ghost and show. Open the list, pick the
            // second ghost and take it off, then a last show.
            string s = kRun.Play(TOWN + GHOST_LIST + "click Panel_Kapai/GameObject/GameObject_1/GameObject_1\nwait 1\n"
                + "click Panel_TongyongTips/Sprite_Di/Button\nwait 1\nclick Panel_Yeqain/Toggle_2\nclick Panel_Yeqain/Toggle_1\nwait 1\nshow\n"
                + "click Panel_ZhuangBei/Sprite_Touxiang/GameObject\nwait 1\nshow\nclick Panel_Kapai/GameObject/GameObject_1/GameObject_2\nwait 1\n"
                + "click Panel_TongyongTips/Sprite_Di/Button\nwait 1\nshow\nclick Panel_ZhuangBei/Sprite_Touxiang/GameObject\nwait 1\n"
                + "click Panel_Kapai/GameObject/GameObject_1/GameObject_2\nwait 1\nclick Panel_TongyongTips/Sprite_Di/Button_Xiexia\nwait 1\nshow\nquit");
            // Checked on the whole output, so these match the show after the first ghost is worn:
            // name, 50 in Label_1 and 300 in Label_7.
            Assert.Contains("Panel_ZhuangBei/Sprite_Touxiang/GameObject/Label_Name label=\"九尾狐\"", s);
            Assert.Contains("Panel_ZhuangBei/Sprite_Di/Label_1/Label label=\"50\"", s);
            Assert.Contains("Panel_ZhuangBei/Sprite_Di/Label_7/Label label=\"300\"", s);
            // the second one worn in its place, then taken off
            Assert.Contains("Panel_ZhuangBei/Sprite_Touxiang/GameObject/Label_Name label=\"山魈\"", s);
            // The last listing of the boss slot falls in the final show, after the take-off. sOff
            // therefore holds only the state with nothing worn.
            string sOff = s.Substring(s.LastIndexOf("Panel_ZhuangBei/Sprite_Touxiang/GameObject button"));
            Assert.DoesNotContain("Sprite_Touxiang/GameObject/Label_Name", sOff);
            // With nothing worn, Label_7's value falls from 300 to 0.
            Assert.Contains("Panel_ZhuangBei/Sprite_Di/Label_7/Label label=\"0\"", sOff);
        }
    }

    [Fact]
    public void Taking_off_a_magic_ghost_when_none_is_worn_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // No ghost is worn before the take-off button is pressed, so the refusal path is the
            // only one taken.
            string s = kRun.Play(TOWN + GHOST_LIST + "click Panel_Kapai/GameObject/GameObject_1/GameObject_2\nwait 1\n"
                + "click Panel_TongyongTips/Sprite_Di/Button_Xiexia\nwait 0.5\nshow\nquit");
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"请先装备魔魂！\"", s);
            // The slot's name label must be absent in every show, so the refused take-off did not
            // wear anything either.
            Assert.DoesNotContain("Panel_ZhuangBei/Sprite_Touxiang/GameObject/Label_Name", s);
        }
    }

    [Fact]
    public void A_magic_ghost_decomposed_from_the_bag_page_leaves_it_for_its_level_s_money_and_a_soul_stone()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // The ghost in the bag's second card slot is decomposed: a show with the confirmation
            // tips open, then confirm and a second show.
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nclick Panel_Yeqain/Toggle_2\nwait 1\n"
                + "click Panel_BeiBao/Panel_Kapai/GameObject/GameObject_1/Kapai_2_10010\nwait 0.5\nclick Panel_TongyongTips/Sprite_Di/Button_Fenjie\nwait 0.5\n"
                + "show\nclick Panel_Fenjietips/Button_Queding\nwait 1\nshow\nquit");
            // The tips' Label1 shows the money the decompose will give, 100.
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_Fenjietips/Sprite/Label1 label=\"100\"", s);
            // sAfter starts at the last listing of the tips' amount, so the money, bag and toast
            // checks look only at text from there on.
            string sAfter = s.Substring(s.LastIndexOf("Panel_Fenjietips/Sprite/Label1"));
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"100\"", sAfter);
            // Only the first card slot is still listed, and the checked name must not appear, so
            // the decomposed ghost left the bag.
            Assert.Contains("Panel_BeiBao/Panel_Kapai/GameObject/GameObject_1/Kapai_1_10009/Label_Name label=\"九尾狐\"", sAfter);
            Assert.DoesNotContain("山魈", sAfter);
            // The toast reports one soul stone received, beside the 100 money.
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"获得[16be52]魂石[-] x1\"", sAfter);
        }
    }

    [Fact]
    public void Without_a_soul_stone_the_quality_page_offers_quick_buy_and_the_bought_stone_raises_the_quality()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // Flow: open the quality page and pick the first ghost, then press raise with no stone
            // and show the quick-buy question. Confirm, pick the first buy entry, confirm the
            // purchase, press raise again, and show.
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nclick Panel_Yeqain/Toggle_4\nwait 1\n"
                + "click Panel_PinZhi/Sprite_Touxiangyou/GameObject1\nwait 1\nclick Panel_MochongList/Panel_Kapai/GameObject/GameObject_1/GameObject_1\nwait 1\n"
                + "click Panel_TongyongTips/Sprite_Di/Button\nwait 1\nclick Panel_PinZhi/Button_Tisheng\nwait 1\nshow\n"
                + "click Button_QueDingLeft\nwait 1\nclick GameObject_1/1\nwait 0.5\nclick Button_QueDingLeft\nwait 1\nclick Panel_PinZhi/Button_Tisheng\nwait 1\nshow\nquit");
            // The first raise, with no stone held, asks whether to buy quickly instead of raising.
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"白品魂石不足，是否快速购买？\"", s);
            // Progress 1/10 is asserted on the whole output, so it belongs to the first show,
            // before any stone was bought.
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_PinZhi/Sprite_Touxiangyou/Sprite/Label label=\"1/10\"", s);
            // The last alert listing is in the first show, so sAfter covers the rest of it and the
            // second show.
            string sAfter = s.Substring(s.LastIndexOf("UIAlertWindow"));
            // One bought stone moves the quality progress from 1/10 to 2/10.
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_PinZhi/Sprite_Touxiangyou/Sprite/Label label=\"2/10\"", sAfter);
            Assert.Contains("UIQuickBuy/Camera/Anchor/Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label label=\"180\"", sAfter);
        }
    }

    [Fact]
    public void Crafting_a_magic_ghost_without_its_fragments_is_refused_and_points_to_their_dungeon()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // The second craft entry's button is pressed with no fragments, then the alert's left
            // button goes to the fragments' dungeon.
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nclick Panel_Yeqain/Toggle_5\nwait 1\n"
                + "click ItemList_2/Button\nwait 0.5\nshow\nclick Button_QueDingLeft\nwait 0.5\nshow\nquit");
            // The red colour code around 0/1 marks zero held against one needed.
            Assert.Contains("Panel_Hecheng/Panel/GameObject/ItemList_2/Sprite_Kuang/Label label=\"[ff0000]0/1[-]\"", s);
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"碎片数量不足，无法合成！是否前往获取？\"", s);
            // no quest of that dungeon and never cleared: the way there is not open yet
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"副本尚未开启\"", s);
            // No "Kapai_3_" slot may appear in any show: crafting adds the bag's third card, as
            // the next test's Kapai_3_10015 shows, and here nothing is crafted.
            Assert.DoesNotContain("Kapai_3_", s);
        }
    }

    [Fact]
    public void The_fragments_of_a_won_dungeon_craft_both_magic_ghosts()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // FRAGMENTS_WON wins 20101 first. Then both craft entries are pressed, with the bag
            // page shown at the end.
            string s = kRun.Play(TOWN + FRAGMENTS_WON + "click Panel_Center/Image Button_Zhong5\nwait 1\nclick Panel_Yeqain/Toggle_5\nwait 1\nshow\n"
                + "click ItemList_1/Button\nwait 3\nclick ItemList_2/Button\nwait 3\nclick Panel_Yeqain/Toggle_2\nwait 1\nshow\nquit");
            // The finished-dungeon screen lists 2 of fragment 180100001 as the win's reward.
            Assert.Contains("UIFinishDungeon/Camera/Anchor/Panel/Panel_Dabang/Panel_Fuben/GameObject1/Sprite_ChengGong/180100001/Sprite_Kuang/Label label=\"2\"", s);
            // Each recipe shows 2 held against 1 needed in white, which means both can be crafted.
            Assert.Contains("Panel_Hecheng/Panel/GameObject/ItemList_1/Sprite_Kuang/Label label=\"[ffffff]2/1[-]\"", s);
            Assert.Contains("Panel_Hecheng/Panel/GameObject/ItemList_2/Sprite_Kuang/Label label=\"[ffffff]2/1[-]\"", s);
            // Only text after the last listing of the second entry's count is kept, so the new
            // cards are looked for after the crafting.
            string sAfter = s.Substring(s.LastIndexOf("Panel_Hecheng/Panel/GameObject/ItemList_2/Sprite_Kuang"));
            // The two crafted ghosts take the third and fourth bag slots, after the two the role
            // starts with.
            Assert.Contains("Panel_BeiBao/Panel_Kapai/GameObject/GameObject_1/Kapai_3_10015/Label_Name label=\"九尾狐\"", sAfter);
            Assert.Contains("Panel_BeiBao/Panel_Kapai/GameObject/GameObject_1/Kapai_4_10016/Label_Name label=\"山魈\"", sAfter);
        }
    }

    [Fact]
    public void Fragments_put_in_on_the_level_up_page_raise_the_magic_ghost_two_levels_for_their_money_and_a_second_win_s_past_level_three()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // DEVOUR picks the first ghost on the level-up page, puts in fragments chosen under
            // Toggle2, and shows the preview. It then devours and shows again, so each use adds
            // two shows.
            const string DEVOUR = "click Panel_Center/Image Button_Zhong5\nwait 1\nclick Panel_Yeqain/Toggle_3\nwait 1\n"
                + "click Panel_ShengJi/Sprite_Touxiang/GameObject1\nwait 1\nclick Panel_MochongList/Panel_Kapai/GameObject/GameObject_1/GameObject_1\nwait 1\n"
                + "click Panel_TongyongTips/Sprite_Di/Button\nwait 1\nclick Panel_ShengJi/Button_Fangru\nwait 0.5\n"
                + "click Panel_Suipianfenlei/Toggle2\nclick Panel_Suipianfenlei/Button\nwait 0.5\nshow\nclick Panel_ShengJi/Button_Tunshi\nwait 3\nshow\n";
            // then 1003 handed in, 1004 taken, and 20101 won again from the chapter for four more fragments
            string s = kRun.Play(TOWN + FRAGMENTS_WON + DEVOUR + "click UIMoHun/Camera/Anchor/Panel_Di/Image Button\nwait 1\n"
                + "click Btn_DialogueNpc\nwait 3\nclick Panel/1003\nclick Label_NextPage1\nwait 4\nclick Btn_DialogueNpc\nwait 3\nclick Panel/1004\nclick Label_NextPage1\nwait 2\n"
                + "click Btn_FuBen\nwait 8\nclick Button20101\nclick UISelectDungeonPanel/Image Button_JinRu\nwait 6\nclick Panel_TuoGuan/Toggle\nwait 24\n"
                + "click Button_Huicheng\nwait 8\n" + DEVOUR + "quit");
            const string LEVEL = "UIMoHun/Camera/Anchor/Panel_ShengJi/Sprite_Touxiang/";
            // The first preview: 0 experience plus the fragments' 400 against the level's 100.
            // Label6 gives 3 as the level this would reach.
            Assert.Contains(LEVEL + "Sprite/Label1 label=\"0+[00ff00]400[-]/100\"", s);
            Assert.Contains(LEVEL + "Sprite/Label6 label=\"3\"", s);
            // the preview to level 3 adds the two levels' gain of each value (items.zwres' formulas in level)
            Assert.Contains(LEVEL + "Sprite_Di/Label_Shengming/Label1 label=\"60\"", s);
            Assert.Contains(LEVEL + "Sprite_Di/Label_Wugong/Label1 label=\"10\"", s);
            // The fragment put in is shown with its quality colour code around the fragment's
            // name.
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ShengJi/GameObject_4/CardItem/Label_Name label=\"[16be52]九尾狐碎片[-]\"", s);
            // the shows: the won dungeon, then before and after each of the two devours
            string[] aScreens = s.Split("GameClient/UI/UIHeadBoardRoot/UIHeadBoard/Player/Name");
            // FRAGMENTS_WON's one show plus two per DEVOUR gives 5 shows. If each lists the
            // head-board name once, the split yields 6 parts.
            Assert.Equal(6, aScreens.Length);
            // Part k holds the text after the k-th listing of that name: 1 is the won dungeon, 2
            // and 3 surround the first devour, 4 and 5 the second.
            string sAfter = aScreens[3];
            Assert.Contains(LEVEL + "GameObject1/Label_Lv label=\"3\"", sAfter);
            // Two levels up from 400 put in, the ghost keeps 100 of level 3's 400.
            Assert.Contains(LEVEL + "Sprite/Label1 label=\"100/400\"", sAfter);
            // The previewed gains of 60 and 10 now show in the value labels as 360 and 60.
            Assert.Contains(LEVEL + "Sprite_Di/Label_Shengming/Label label=\"360\"", sAfter);
            Assert.Contains(LEVEL + "Sprite_Di/Label_Wugong/Label label=\"60\"", sAfter);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"920\"", sAfter);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ShengJi/Label_Yinyuanbaoshu label=\"0\"", sAfter);
            // the level-3 ghost at 100/400 fed 400 more: level 4 (mgLevels' level 4 row) at 100 of its 700, for 400 money
            Assert.Contains(LEVEL + "Sprite/Label1 label=\"100+[00ff00]400[-]/400\"", aScreens[4]);
            // Before the second devour the money reads 1940. After it, the money reads 1540 (1940
            // − 400 = 1540).
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"1940\"", aScreens[4]);
            Assert.Contains(LEVEL + "GameObject1/Label_Lv label=\"4\"", aScreens[5]);
            Assert.Contains(LEVEL + "Sprite/Label1 label=\"100/700\"", aScreens[5]);
            // Label6, which previewed 3 before the first devour, reads 5 here.
            Assert.Contains(LEVEL + "Sprite/Label6 label=\"5\"", aScreens[5]);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"1540\"", aScreens[5]);
        }
    }

    [Fact]
    public void Levelling_up_a_magic_ghost_without_fragments_put_in_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;
            // Raise is pressed without Button_Fangru, so nothing is put in.
            string s = kRun.Play(TOWN + "click Panel_Center/Image Button_Zhong5\nwait 1\nclick Panel_Yeqain/Toggle_3\nwait 1\n"
                + "click Panel_ShengJi/Sprite_Touxiang/GameObject1\nwait 1\nclick Panel_MochongList/Panel_Kapai/GameObject/GameObject_1/GameObject_1\nwait 1\n"
                + "click Panel_TongyongTips/Sprite_Di/Button\nwait 1\nclick Panel_ShengJi/Button_Tunshi\nwait 1\nshow\nquit");
            // The refusal comes as an alert, not a toast, asking first for fragments to devour.
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"请先放入要吞噬的魔魂碎片！\"", s);
            // The bar stays at 0/100 and the level at 1, so the refused devour changed nothing.
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ShengJi/Sprite_Touxiang/Sprite/Label1 label=\"0/100\"", s);
            Assert.Contains("UIMoHun/Camera/Anchor/Panel_ShengJi/Sprite_Touxiang/GameObject1/Label_Lv label=\"1\"", s);
        }
    }

    [Fact]
    public void A_free_draw_in_the_HuaMo_window_shows_the_demon_card_to_challenge()
    {
        using (GameRun kRun = new GameRun())
        {
            // Level 28 is set so the HuaMo button is listed; the last test shows that without it
            // the button is missing.
            kRun.Server.p_uNewRoleLevel = 28;
            string s = kRun.Play(TOWN + "click Image Button_Huamo\nwait 2\nclick Panel_Tiaozhan/Image Button_Chouqu\nwait 3\nshow\nquit");
            // After the single free draw, the remaining-draws label reads 0.
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Tiaozhan/Label_1 label=\"本次游戏剩余抽取次数0次\"", s);
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Tiaozhan/GameObject_Kapai/Label_Mingzi label=\"血魔\"", s);
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Tiaozhan/Image Button_Tiaozhan button", s);
        }
    }

    [Fact]
    public void After_a_draw_the_HuaMo_refresh_raises_the_card_s_fragment_count_for_silver()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 28;
            // Two refreshes after the draw; the show follows the second.
            string s = kRun.Play(TOWN + "click Image Button_Huamo\nwait 2\nclick Panel_Tiaozhan/Image Button_Chouqu\nwait 3\n"
                + "click Panel_Tiaozhan/GameObject_Shuaxin/Image Button_Shuaxin\nwait 1\nclick Panel_Tiaozhan/GameObject_Shuaxin/Image Button_Shuaxin\nwait 1\nshow\nquit");
            // After two refreshes the fragment count reads 2, and the silver label reads 180.
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Tiaozhan/GameObject_Shuaxin/Label2 label=\"2\"", s);
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Di/GameObject_Yinyuanbao/Sprite_Yinyuanbao_Di/Label label=\"180\"", s);
        }
    }

    [Fact]
    public void Combining_a_demon_card_without_its_fragments_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 28;
            // The tips of fragment 150100001 are opened and shown first, then its combine button
            // is pressed.
            string s = kRun.Play(TOWN + "click Image Button_Huamo\nwait 2\nclick Panel_Yeqain/Toggle_2\nwait 1\n"
                + "click Panel_Suipian/GameObject/GameObject1/150100001\nwait 0.5\nshow\nclick Panel_Suipian/Panel_Suipiantips/Sprite_Suipiantips/Button\nwait 0.3\nshow\nquit");
            Assert.Contains("Panel_Suipian/Panel_Suipiantips/Sprite_Suipiantips/Label_Texingneirong label=\"血魔之力\"", s);
            // The tips report 0 held, which is why the combine is refused with the toast below.
            Assert.Contains("Panel_Suipian/Panel_Suipiantips/Sprite_Suipiantips/Label_Suipianshu1 label=\"0\"", s);
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"魔魂碎片不足\"", s);
        }
    }

    [Fact]
    public void A_won_HuaMo_challenge_gives_fragments_that_build_a_demon_card_to_wear()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 28;
            string sRefresh = "click Panel_Tiaozhan/GameObject_Shuaxin/Image Button_Shuaxin\nwait 0.5\n";
            // Five refreshes before the challenge. In the refresh test, two refreshes gave a count
            // of 2; this run's reward reads X5.
            string s = kRun.Play(TOWN + "click Image Button_Huamo\nwait 2\nclick Panel_Tiaozhan/Image Button_Chouqu\nwait 3\n"
                + sRefresh + sRefresh + sRefresh + sRefresh + sRefresh
                + "click Panel_Tiaozhan/Image Button_Tiaozhan\nwait 6\nclick Panel_TuoGuan/Toggle\nwait 20\nshow\nclick Button_Zhong\nwait 10\n"
                + "click Image Button_Huamo\nwait 2\nclick Panel_Yeqain/Toggle_2\nwait 1\nclick Panel_Suipian/GameObject/GameObject1/150100001\nwait 0.5\n"
                + "click Panel_Suipian/Panel_Suipiantips/Sprite_Suipiantips/Button\nwait 2\nclick Panel_Yeqain/Toggle_3\nwait 1\n"
                + "click Panel_Beibao/Panel_Mohun/GameObject/CardBag1/10013\nwait 0.5\nclick Panel_Beibao/Panel_Suipiantips/Sprite_Suipiantips/Button\nwait 2\nshow\nquit");
            Assert.Contains("UIFinishDungeon/Camera/Anchor/Panel/Panel_Dabang/Panel_Tiaozhan/GameObject1/GameObject1/Label_Name label=\"血魔\"", s);
            // The challenge's result screen names the card fought and gives "X5" as the fragment
            // reward.
            Assert.Contains("UIFinishDungeon/Camera/Anchor/Panel/Panel_Dabang/Panel_Tiaozhan/GameObject1/Sprite_Di/Label2 label=\"X5\"", s);
            // Cut at the last finished-dungeon listing, so the bag and card checks see only the
            // state after combining and wearing.
            string sAfter = s.Substring(s.LastIndexOf("UIFinishDungeon"));
            // After combining, fragment 150100001's count is back to 0.
            Assert.Contains("Panel_Suipian/Panel_Suipian/GameObject/GameObject1/150100001/Label1 label=\"0\"", sAfter);
            Assert.Contains("Panel_Beibao/Panel_Mohun/GameObject/CardBag1/10013/GameObject_Kapai/Label_Mingzi label=\"血魔\"", sAfter);
            // Wearing card 10013 puts its name on the bag page's label.
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Beibao/Label label=\"血魔\"", sAfter);
        }
    }

    [Fact]
    public void Two_fragments_of_a_won_demon_card_exchange_for_one_of_another_card_but_not_of_the_same()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 28;
            string sRefresh = "click Panel_Tiaozhan/GameObject_Shuaxin/Image Button_Shuaxin\nwait 0.5\n";
            const string EXCHANGE = "click Panel_Duihuan/Panel_Suipian/GameObject/GameObject1/";
            // After the won challenge, exchange is opened from fragment 150100001. Picking the
            // same fragment is tried first, then 150100002.
            string s = kRun.Play(TOWN + "click Image Button_Huamo\nwait 2\nclick Panel_Tiaozhan/Image Button_Chouqu\nwait 3\n"
                + sRefresh + sRefresh + sRefresh + sRefresh + sRefresh
                + "click Panel_Tiaozhan/Image Button_Tiaozhan\nwait 6\nclick Panel_TuoGuan/Toggle\nwait 20\nclick Button_Zhong\nwait 10\n"
                + "click Image Button_Huamo\nwait 2\nclick Panel_Yeqain/Toggle_2\nwait 1\nclick Panel_Suipian/GameObject/GameObject1/150100001\nwait 0.5\n"
                + "click Panel_Suipian/Panel_Suipiantips/Sprite_Suipiantips/Button_Duihuan\nwait 0.5\nshow\n"
                + EXCHANGE + "150100001\nwait 0.5\nshow\n" + EXCHANGE + "150100002\nwait 3\nshow\nquit");
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Duihuan/Panel_Suipian/Sprite_Di/Label label=\"选择要用血魔碎片兑换的化魔碎片\"", s);
            Assert.Contains("UIHuaMo/Camera/Anchor/Panel_Duihuan/Panel_Suipian/GameObject/GameObject1/150100002/Background/Label label=\"骨魔碎片\"", s);
            // Choosing the fragment being spent as the target is refused with this toast.
            Assert.Contains("UIToast/Camera/Anchor/Panel/Label_Notice label=\"不能兑换相同的碎片\"", s);
            string sAfter = s.Substring(s.LastIndexOf("UIToast"));
            // After the exchange, 5 won minus 2 spent leaves 3 of 150100001, and 150100002 gains
            // 1.
            Assert.Contains("Panel_Suipian/Panel_Suipian/GameObject/GameObject1/150100001/Label1 label=\"3\"", sAfter);
            Assert.Contains("Panel_Suipian/Panel_Suipian/GameObject/GameObject1/150100002/Label1 label=\"1\"", sAfter);
        }
    }

    [Fact]
    public void Below_the_open_level_the_town_shows_no_HuaMo_button()
    {
        using (GameRun kRun = new GameRun())
        {
            // No level is set, so the HuaMo button the script clicks is missing and its window
            // never opens.
            string s = kRun.Play(TOWN + "click Image Button_Huamo\nwait 1\nshow\nquit");
            Assert.Contains("no such object: Image Button_Huamo", s);
            Assert.DoesNotContain("UIHuaMo/", s);
        }
    }
}
