/// <summary>
/// 玩家的动态属性名
/// </summary>
public static class PlayerAttributes
{
    /// <summary>
    /// Each constant's value equals its own name; these strings are the lookup keys for the
    /// player's dynamic attributes.
    /// </summary>
    public const string name = "name";
    public const string level = "level";
    public const string exp = "exp";
    public const string money = "money";
    public const string silver = "silver";
    public const string gold = "gold";
    public const string fragment = "fragment";
    public const string godexp = "godexp";
    public const string godlevel = "godlevel";
    public const string godrank = "godrank";
    public const string spibutton = "spibutton";
    public const string spicellcount = "spicellcount";
    public const string spiritindex = "spiritindex";
}

/// <summary>
/// 物品（元灵、魔宠）的动态属性名
/// </summary>
public static class HeroAttributes
{
    /// <summary>
    /// name and level use the same key strings as the two player keys of the same name above.
    /// </summary>
    public const string name = "name";
    public const string level = "level";
    public const string ico = "ico";
    public const string atlas = "atlas";
    public const string itemtype = "itemtype";
    public const string itemcolor = "itemcolor";
    public const string itemindex = "itemindex";
    public const string itemexp = "itemexp";
    public const string itemprice = "itemprice";
    public const string itemlockstate = "itemlockstate";
    public const string itemtips1 = "itemtips1";
}

/// <summary>
/// 魔宠的动态属性名
/// </summary>
public static class GhostAttributes
{
    /// <summary>
    /// The only magic-pet-specific key; the item keys that magic pets share are in HeroAttributes.
    /// </summary>
    public const string mgmonsterhag = "mgmonsterhag";
}
