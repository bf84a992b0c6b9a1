// Job 26: the spirit (YuanLing) window from the town's button: summon at the altars, pick, sell, lock, fuse, devour, equip.
using Xunit;

public class SpiritTests
{
    /// <summary>
    /// Opens the spirit window from the town's bottom panel.
    /// </summary>
    private const string SPIRITS = "click Panel_Bottom/Image Button_Zuo4\nwait 1\n";
    /// <summary>
    /// One summon at the first altar. Each costs 100, so four leave 1000 - 400 = 600.
    /// </summary>
    private const string SUMMON = "click Sprite_Di_5/Toggle\nwait 0.5\n";
    /// <summary>
    /// Prefix of the spirits held in the window's bag; the worn one moves under Panel_Bag2.
    /// </summary>
    private const string BAG = "Panel_1/Panel_Bag/Object/Object_1/";

    [Fact]
    public void Summoned_spirits_are_picked_fused_and_the_best_equipped()
    {
        using (GameRun kRun = new GameRun())
        {
            // The level and money are set before GameRun.TOWN creates the role.
            kRun.Server.p_uNewRoleLevel = 24;
            kRun.Server.p_uNewRoleMoney = 1000;
            // four summons at the first altar for 100 each; the white one is sold when picked; the red fire spirit is
            // locked, so the fuse leaves it and the blue water spirit eats the green wood one; the water spirit is worn
            string s = kRun.Play(GameRun.TOWN + SPIRITS + SUMMON + SUMMON + SUMMON + SUMMON + "show\n"
                + "click GameObject1/1000010011\nwait 0.5\nclick GameObject1/1000010012\nwait 0.5\nclick GameObject1/1000010013\nwait 0.5\n"
                + "click GameObject1/1000010014\nwait 0.5\nclick Panel_Yeqain/GameObject/Toggle_2\nwait 1\n"
                + "press Object_1/1000010014\nclick Object_1/1000010014\nwait 0.5\nclick Panel_normal/Button2\nwait 0.5\nclick Panel_1/Image Button_Zuo\nwait 0.5\n"
                + "click Button_QueDingLeft\nwait 1\npress Object_1/1000010013\nclick Object_1/1000010013\nwait 0.5\nclick Panel_normal/Button1\nwait 1\nshow\nquit");
            // Screens before this point show the summoned row, screens after it the bag. The ids
            // run 1000010011 to 1000010014 in summon order.
            int nPicked = s.IndexOf("Panel_4/Panel_Bag/GameObject/GameObject1/1000010014/Label label=\"赤火灵\"");
            Assert.True(nPicked > 0);
            string sCache = s.Substring(0, nPicked);
            Assert.Contains("GameObject1/1000010011/Label label=\"青木灵\"", sCache);
            Assert.Contains("GameObject1/1000010012/Label label=\"灵屑\"", sCache);
            Assert.Contains("GameObject1/1000010013/Label label=\"玄水灵\"", sCache);
            Assert.Contains("Sprite_Jinbi_Di/Label label=\"600\"", s);
            string sAfter = s.Substring(nPicked);
            // Picking the white spirit 1000010012 sells it: 600 + 50 = 650.
            Assert.Contains("Sprite_Jinbi_Di/Label label=\"650\"", sAfter);
            Assert.Contains(BAG + "1000010014/Label label=\"赤火灵\"", sAfter);
            // 1000010011 was eaten by the fuse, and 1000010013 left the bag for the worn slot.
            Assert.DoesNotContain(BAG + "1000010011/", sAfter);
            Assert.DoesNotContain(BAG + "1000010013/", sAfter);
            Assert.Contains("Panel_1/Panel_Bag2/Object/Object_1/1000010013/Label label=\"玄水灵\"", sAfter);
        }
    }

    [Fact]
    public void A_spirit_dragged_onto_another_is_devoured_by_it()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 24;
            kRun.Server.p_uNewRoleMoney = 1000;
            // the blue water spirit dropped on the locked red one is refused; dropped on the green wood one, it is eaten:
            // the wood spirit gains its 100 experience (blue's devour bonus) and reaches level 2
            string s = kRun.Play(GameRun.TOWN + SPIRITS + SUMMON + SUMMON + SUMMON + SUMMON
                + "click GameObject1/1000010011\nwait 0.5\nclick GameObject1/1000010012\nwait 0.5\nclick GameObject1/1000010013\nwait 0.5\n"
                + "click GameObject1/1000010014\nwait 0.5\nclick Panel_Yeqain/GameObject/Toggle_2\nwait 1\n"
                + "press Object_1/1000010014\nclick Object_1/1000010014\nwait 0.5\nclick Panel_normal/Button2\nwait 0.5\n"
                + "drag Object_1/1000010013 Object_1/1000010014\nwait 0.2\nshow\nwait 3\ndrag Object_1/1000010013 Object_1/1000010011\nwait 0.5\nshow\n"
                + "click Button_QueDingLeft\nwait 1\npress Object_1/1000010011\nclick Object_1/1000010011\nwait 0.5\nshow\nquit");
            // The devour confirm splits the text. Before it come the lock refusal and the water
            // spirit still in the bag; after it, the result.
            int nAsked = s.IndexOf("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"青木灵将吞噬玄水灵\\n获得100点经验\"");
            Assert.True(nAsked > 0);
            Assert.Contains("Label_Notice label=\"元灵已锁定\"", s.Substring(0, nAsked));
            Assert.Contains(BAG + "1000010013/Label label=\"玄水灵\"", s.Substring(0, nAsked));
            string sAfter = s.Substring(nAsked);
            // The wood spirit's new level 2 holds the 100 gained as 100/200.
            Assert.Contains("Panel_normal/Label_Description label=\"等级：2\\n经验：100/200\\n", sAfter);
            Assert.Contains(BAG + "1000010011/Label label=\"青木灵\"", sAfter);
            Assert.Contains(BAG + "1000010014/Label label=\"赤火灵\"", sAfter);
            Assert.DoesNotContain(BAG + "1000010013/", sAfter);
        }
    }

    [Fact]
    public void Without_the_money_an_altar_asks_for_a_quick_buy()
    {
        using (GameRun kRun = new GameRun())
        {
            kRun.Server.p_uNewRoleLevel = 24;
            // No money is set, so the first summon already asks for a quick buy. The altar toggle
            // stays off and no spirit is made.
            string s = kRun.Play(GameRun.TOWN + SPIRITS + SUMMON + "show\nquit");
            Assert.Contains("UIAlertWindow/Camera/Anchor/Panel/Object_1/Label label=\"金币不足，是否快速购买？\"", s);
            Assert.Contains("Panel_4/Panel_Bag/GameObject/GameObject1/Toggle_1 toggle=off", s);
            Assert.DoesNotContain("GameObject1/1000010011", s);
        }
    }
}
