// Jobs 14-17: shop, recharge and VIP, rewards, from the town HUD (UICity) through the server stand-in.
using Xunit;

/// <summary>
/// Each test builds its own GameRun, so it gets a fresh server and persistent-data folder. It plays
/// one command script from a new account standing in town and then searches the printed screens for
/// exact widget lines. The tests share only the constants below, so they can run in any order.
/// </summary>
public class EconomyTests
{
    /// <summary>
    /// This is GameRun's login and create-role script, so every script here starts with the new
    /// role in town.
    /// </summary>
    private const string TOWN = GameRun.TOWN;
    /// <summary>
    /// Opens the reward screen with Image Button_5 and claims the first sign-in day, which raises
    /// silver from 200 to 400.
    /// </summary>
    private const string SIGN_IN = "click Image Button_5\nwait 2\nclick Panel_Qiandaojiangli/GameObject1/Image Button\nwait 1\n";
    /// <summary>
    /// Ends in "label=" so appending a quoted number gives a whole expected line, e.g. SILVER +
    /// "\"400\"" matches a silver label reading 400.
    /// </summary>
    private const string SILVER = "GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label label=";

    [Fact]
    public void The_first_sign_in_gives_the_days_silver_and_item_once()
    {
        using (GameRun kRun = new GameRun())
        {
            // The first day's button is clicked again after SIGN_IN has already claimed it. Silver
            // still reading 400 shows the second claim adds nothing.
            string sScreen = kRun.Play(TOWN + SIGN_IN + "click Panel_Qiandaojiangli/GameObject1/Image Button\nwait 1\nshow\nquit");
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/" + SILVER + "\"400\"", sScreen);           // 200 to start, 200 the first day
            Assert.Contains("Panel_Qiandaojiangli/GameObject1/Image Button/Label label=\"已领取\"", sScreen);
            Assert.Contains("Panel_Qiandaojiangli/GameObject2/Image Button/Label label=\"未达成\"", sScreen);
        }
    }

    [Fact]
    public void The_shop_sells_for_silver_and_the_server_takes_the_price()
    {
        using (GameRun kRun = new GameRun())
        {
            // After the sign-in, silver is 400. The reward screen is closed through its Panel_Di
            // button, the shop is opened with Image Button_6, and 20001 is bought through the
            // Panel_Tishi buy button.
            string sScreen = kRun.Play(TOWN + SIGN_IN + "click UIJiangLi/Camera/Anchor/Panel_Di/Image Button\nwait 1\nclick Image Button_6\nwait 2\n"
                + "click GameObject_1/GameObject_1/20001\nwait 1\nclick Panel_Tishi/Button_GouMai\nwait 1\nshow\nquit");
            // 400 silver after the sign-in minus 350 left means 20001 was sold for 50 silver.
            Assert.Contains("UIShop/Camera/Anchor/Panel_Di/" + SILVER + "\"350\"", sScreen);
            Assert.DoesNotContain("20004", sScreen);           // VIP 1 only
        }
    }

    [Fact]
    public void A_shop_tab_with_nothing_to_sell_leaves_the_first_tab_s_items_to_come_back()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 12;   // the gem tab opens at 12; ShopItems holds no item of its type
            // Toggle3 is the empty gem tab and Toggle1 returns to the first tab. The assert checks
            // that 20001's label is listed again after the empty tab was shown.
            string sScreen = kRun.Play(TOWN + "click Image Button_6\nwait 2\nclick GameObject_Yeqian/Toggle3\nwait 1\n"
                + "click GameObject_Yeqian/Toggle1\nwait 1\nshow\nquit");
            Assert.Contains("UIShop/Camera/Anchor/Panel_Rexiao/GameObject/GameObject_1/GameObject_1/20001/Background/Label label=\"[16be52]小还丹\"", sScreen);
        }
    }

    [Fact]
    public void The_shop_refuses_a_gold_item_without_gold()
    {
        using (GameRun kRun = new GameRun())
        {
            // 20003 in the third group is priced in gold, and a new role has none, as the second
            // assert's 0 shows. The buy is answered with a notice instead.
            string sScreen = kRun.Play(TOWN + "click Image Button_6\nwait 2\nclick GameObject_1/GameObject_3/20003\nwait 1\n"
                + "click Panel_Tishi/Button_GouMai\nwait 0.1\nshow\nquit");
            Assert.Contains("Label_Notice label=\"金元宝不足\"", sScreen);
            Assert.Contains("GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label label=\"0\"", sScreen);
        }
    }

    [Fact]
    public void Recharge_stays_unpaid_and_the_vip_gift_stays_unclaimed()
    {
        using (GameRun kRun = new GameRun())
        {
            // The recharge screen's first VIP gift button may only raise the not-open notice. Then
            // the VIP screen is opened through Panel_Shang's button and its gift button is clicked
            // while the VIP level is still 0.
            string sScreen = kRun.Play(TOWN + "click Image Button_Chongzhi\nwait 2\nclick Panel_VIPlibao/GameObject1/Button\nwait 0.1\nshow\n"
                + "click Panel_Shang/Sprite_Di/Button\nwait 2\nclick UIVip/Camera/Anchor/Panel_Libao/Button\nwait 1\nshow\nquit");
            Assert.Contains("Label_Notice label=\"充值系统暂未开放。\"", sScreen);
            Assert.Contains("UIRecharge/Camera/Anchor/Panel_Di/GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label label=\"0\"", sScreen);
            Assert.Contains("UIVip/Camera/Anchor/Panel_Shang/Sprite_Di/Sprite_Vip/Label label=\"0\"", sScreen);
            Assert.Contains("UIVip/Camera/Anchor/Panel_Libao/Toggle2/Background/Sprite sprite=item_20004", sScreen);
            // Every reward toast in these tests begins with 获得. Its absence means neither gift
            // button gave anything.
            Assert.DoesNotContain("获得", sScreen);
        }
    }

    [Fact]
    public void The_shop_exchange_page_trades_a_bought_pill_for_a_charm()
    {
        using (GameRun kRun = new GameRun())
        {
            // One 20001 is bought first so the exchange page (Toggle4) shows 1 of the 1 needed for
            // 20005. The same material label is then read after the exchange: white 1/1 before,
            // red 0/1 after.
            string sScreen = kRun.Play(TOWN + "click Image Button_6\nwait 2\nclick GameObject_1/GameObject_1/20001\nwait 1\nclick Panel_Tishi/Button_GouMai\nwait 1\n"
                + "click Toggle4\nwait 1\nshow\nclick GameObject_1/GameObject_1/20005\nwait 1\nclick Panel_Duihuanerji/Button_GouMai\nwait 0.5\nshow\nquit");
            Assert.Contains("GameObject_1/GameObject_1/Label_1 label=\"[ffffff]1[-]/1\"", sScreen);
            Assert.Contains("GameObject_1/GameObject_1/Label_1 label=\"[ff0000]0[-]/1\"", sScreen);
            Assert.Contains("GameObject_1/GameObject_2/20006/Background/Label label=\"[a67ad2]聚宝盆\"", sScreen);
        }
    }

    [Fact]
    public void The_shop_exchange_page_refuses_without_enough_material()
    {
        using (GameRun kRun = new GameRun())
        {
            // Nothing has been bought, so 20006's material stands at 0 of 3 and the exchange is
            // refused.
            string sScreen = kRun.Play(TOWN + "click Image Button_6\nwait 2\nclick Toggle4\nwait 1\nclick GameObject_1/GameObject_2/20006\nwait 1\n"
                + "click Panel_Duihuanerji/Button_GouMai\nwait 0.1\nshow\nquit");
            Assert.Contains("Label_Notice label=\"材料不足\"", sScreen);
            Assert.Contains("GameObject_1/GameObject_2/Label_1 label=\"[ff0000]0[-]/3\"", sScreen);
        }
    }

    [Fact]
    public void Quick_buy_from_the_town_s_money_button_turns_silver_into_money()
    {
        using (GameRun kRun = new GameRun())
        {
            // The money button opens quick buy, and offer 1 is confirmed with Button_QueDingLeft.
            // Money starts at 0, as the gold-offer test below shows, so the trade turns 50 silver
            // (200 to 150) into 10000 money.
            string sScreen = kRun.Play(TOWN + "click GameObject_Jinbi/Sprite_Jinbi_Di/Image Button\nwait 1\nclick GameObject_1/1\nwait 0.5\n"
                + "click Button_QueDingLeft\nwait 1\nshow\nquit");
            Assert.Contains("UIQuickBuy/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"10000\"", sScreen);
            Assert.Contains("UIQuickBuy/Camera/Anchor/Panel_Di/GameObject_Yinyuanbao/Sprite_Jinbi_Di/Label label=\"150\"", sScreen);
        }
    }

    [Fact]
    public void Quick_buy_refuses_a_gold_offer_without_gold()
    {
        using (GameRun kRun = new GameRun())
        {
            // Offer 2 costs gold, which a new role lacks. Money staying at 0 after the refusal
            // also shows a fresh role's starting money.
            string sScreen = kRun.Play(TOWN + "click GameObject_Jinbi/Sprite_Jinbi_Di/Image Button\nwait 1\nclick GameObject_2/2\nwait 0.5\n"
                + "click Button_QueDingLeft\nwait 0.1\nshow\nquit");
            Assert.Contains("Label_Notice label=\"金元宝不足\"", sScreen);
            Assert.Contains("UIQuickBuy/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"0\"", sScreen);
        }
    }

    [Fact]
    public void The_daily_reward_page_gives_the_everyday_reward_once()
    {
        using (GameRun kRun = new GameRun())
        {
            // Toggle2 is the daily page. Claiming its first entry takes money from 0 to 1000, and
            // its sprite shows item 20002.
            string sScreen = kRun.Play(TOWN + "click Image Button_5\nwait 2\nclick Toggle2\nwait 1\nclick Panel_Meirijiangli/GameObject1/Image Button\nwait 1\nshow\nquit");
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"1000\"", sScreen);
            Assert.Contains("Panel_Meirijiangli/GameObject1/Image Button/Label label=\"已领取\"", sScreen);
            Assert.Contains("Panel_Meirijiangli/GameObject1/Sprite_Di/Sprite2 sprite=item_20002", sScreen);
            Assert.Contains("Panel_Meirijiangli/GameObject2/Image Button/Label label=\"未达成\"", sScreen);   // title reward: level 8
        }
    }

    [Fact]
    public void A_level_gift_is_given_once_at_its_level_and_one_above_the_level_stays_shut()
    {
        using (GameRun kRun = new GameRun())
        {
            // At the starting level the level-1 gift is claimed. The level-5 gift is clicked too
            // but stays at 未达成.
            string sScreen = kRun.Play(TOWN + "click Image Button_5\nwait 2\nclick Toggle3\nwait 1\nclick Panel_Dengji/1/Image Button\nwait 1\n"
                + "click Panel_Dengji/5/Image Button\nwait 0.5\nshow\nquit");
            // The 500 money comes from the level-1 gift alone. The unchanged silver in the last
            // assert shows the level-5 gift gave nothing.
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/GameObject_Jinbi/Sprite_Jinbi_Di/Label label=\"500\"", sScreen);
            Assert.Contains("Panel_Dengji/1/Image Button/Label label=\"已领取\"", sScreen);
            Assert.Contains("Panel_Dengji/5/Image Button/Label label=\"未达成\"", sScreen);
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/" + SILVER + "\"200\"", sScreen);    // the level 5 gift's silver not given
        }
    }

    [Fact]
    public void The_title_reward_is_given_at_level_8()
    {
        using (GameRun kRun = new GameRun())
        {
            // Set before Play so the created role already has level 8, the level the daily page's
            // second entry needs.
            kRun.Server.p_uNewRoleLevel = 8;
            string sScreen = kRun.Play(TOWN + "click Image Button_5\nwait 2\nclick Toggle2\nwait 1\nclick Panel_Meirijiangli/GameObject2/Image Button\nwait 1\nshow\nquit");
            // 200 starting silver plus 100 for the title reward.
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/" + SILVER + "\"300\"", sScreen);
            Assert.Contains("Panel_Meirijiangli/GameObject2/Image Button/Label label=\"已领取\"", sScreen);
        }
    }

    [Fact]
    public void A_serial_code_the_server_knows_gives_its_reward_and_a_wrong_one_is_refused()
    {
        using (GameRun kRun = new GameRun())
        {
            // Three tries in one run: an unknown code, then welcome2015, then welcome2015 again.
            // Each try types into the same input before clicking.
            string sScreen = kRun.Play(TOWN + "click Image Button_5\nwait 2\nclick Toggle5\nwait 1\ntype Panel_Libao/Input BADCODE\nclick Panel_Libao/Button\nwait 0.5\nshow\n"
                + "type Panel_Libao/Input welcome2015\nclick Panel_Libao/Button\nwait 1\nshow\n"
                + "type Panel_Libao/Input welcome2015\nclick Panel_Libao/Button\nwait 0.5\nshow\nquit");
            Assert.Contains("Label_Notice label=\"兑换码无效\"", sScreen);
            // 200 starting silver plus 100 from welcome2015, and nothing from the repeated code.
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/" + SILVER + "\"300\"", sScreen);
            // the same code a second time
            Assert.Contains("Label_Notice label=\"该兑换码已使用过\"", sScreen);
        }
    }

    [Fact]
    public void The_title_page_gives_the_title_s_reward_once()
    {
        using (GameRun kRun = new GameRun())
        {
            // The title reward is clicked twice. A single 100 in the silver shows the second click
            // is refused.
            string sScreen = kRun.Play(TOWN + "click Image Button_5\nwait 2\nclick Toggle4\nwait 1\nclick Panel_Touxianjiangli/Image Button\nwait 1\n"
                + "click Panel_Touxianjiangli/Image Button\nwait 1\nshow\nquit");
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/" + SILVER + "\"300\"", sScreen);      // 200 to start, 100 for title 0, once
            Assert.Contains("Panel_Touxianjiangli/Image Button/Label label=\"已领取\"", sScreen);
        }
    }

    [Fact]
    public void The_vip_daily_reward_stays_shut_at_vip_0()
    {
        using (GameRun kRun = new GameRun())
        {
            // The third daily entry stays shut while the VIP level is 0. A new role's VIP label
            // reads 0 in the recharge test above.
            string sScreen = kRun.Play(TOWN + "click Image Button_5\nwait 2\nclick Toggle2\nwait 1\nclick Panel_Meirijiangli/GameObject3/Image Button\nwait 1\nshow\nquit");
            Assert.Contains("Panel_Meirijiangli/GameObject3/Image Button/Label label=\"未达成\"", sScreen);
            Assert.Contains("UIJiangLi/Camera/Anchor/Panel_Di/" + SILVER + "\"200\"", sScreen);
            Assert.DoesNotContain("获得", sScreen);
        }
    }
}
