/*
 * Holds the client's shared constants and small lookup tables: fixed dungeon, quest and timing
 * values, hex colour strings and UnityEngine.Color values for item quality and label tiers, sprite
 * names for icons, and a counter that hands out toggle group numbers. The lookup methods turn an
 * enum into an index into a parallel static array, so each array's order must match the enum's
 * integer values. Most members are stateless. The mutable state is MONSTER_TRIGGER_TIME, which is
 * not readonly, and the static counter in UIToggleGroupID, which advances on every call.
 */
using UnityEngine;
namespace AssemblyCSharp
{
    public partial class GlobalVars
    {
        /// <summary>
        /// Dungeon and quest identifiers are static readonly rather than const, so they are fixed
        /// at type initialisation and read at run time instead of being copied into calling code.
        /// </summary>
        public static readonly uint TOWN_ID = 10001;
        public static readonly uint NOVICE_DUNGEON_ID = 990001;
        /// <summary>
        /// Never assigned, so it holds the uint default of 0.
        /// </summary>
        public static readonly uint INVALID_ID;
        public static readonly uint ZOMBIE_COUNTER_ATTACK_DUNGEON_ID = 999998;
        public static readonly uint ESCORT_DUNGEON_ID = 999996;
        public static readonly uint SECRET_SPACE_ID = 999995;
        public static readonly uint MG_CHALLENGE_DUNGEON_ID = 30000u;
        public static readonly uint DEMON_CHALLENGE_DUNGEON_ID = 60000u;
        public static readonly uint ITREE_CHALLENGE_DUNGEON_ID = 40000u;
        public static readonly uint GUILD_BOSS_DUNGEON_ID = 999994u;
        public static readonly uint NOVICE_QUEST_ID = 1u;
        /// <summary>
        /// This is the only field in this class without readonly, so any code can change it at run
        /// time and every later reader sees the new value.
        /// </summary>
        public static float MONSTER_TRIGGER_TIME = 30f;
        public static readonly float PLAYER_HEADBOARD_OFFSET = 0.5f;
        public static readonly uint PLAYER_REBORN_TIME = 3;
        public static readonly uint COMMON_SKILL_POSITION = 5;
        /// <summary>
        /// This is a float of 680, which differs from the 720 used as SCREEN_STANDARD_HEIGHT in
        /// GameConfig, so the two are not interchangeable.
        /// </summary>
        public static readonly float ORIGINAL_SCREEN_HEIGHT = 680;
        public static readonly float CLICK_EFFECT_TIME = .3f;
        /// <summary>
        /// Kept as a string so the leading zero survives; converting it to a number would drop it.
        /// </summary>
        public static readonly string GUILD_BOSS_HAG = "03900001";

        /// <summary>
        /// A linear search over a literal list that returns true only for an exact match with one
        /// of its sixteen ids, and false otherwise, including for INVALID_ID (0). The list holds
        /// literals rather than the constants above, so although it contains 30000 and 40000 (the
        /// current values of MG_CHALLENGE_DUNGEON_ID and ITREE_CHALLENGE_DUNGEON_ID), changing
        /// those constants will not change it. Example: 50203 matches at index 9 and returns true,
        /// while 50206 runs past all sixteen entries and returns false.
        /// </summary>
        public static bool IsSpecialDungeon(uint uDungeonID)
        {
            // The array is local and built on each call, so no caller can alter the set of ids.
            uint[] uArray = new uint[] 
            {
                30000, 40000, 50101, 50102, 50103, 
                50104, 50105, 50201, 50202, 50203, 
                50204, 50205, 50301, 50302, 50303, 
                50304
            };
            for (int i = 0; i < uArray.Length; i++)
            {
                if (uArray[i] == uDungeonID)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Maps an item quality to a six-digit hex colour string with no leading # and no brackets.
    /// </summary>
    public static class QualityColorValue
    {
        public static string GetQualityColorValue(ItemColor quality)
        {
            // Any quality outside ITEM_COLOR_GREY..ITEM_COLOR_PINK falls back to the same string
            // as entry 6 (YELLOW), so an unknown quality shows in yellow rather than throwing.
            if (quality < ItemColor.ITEM_COLOR_GREY || quality > ItemColor.ITEM_COLOR_PINK)
            {
                return "d9de32";
            }
            // Indexes by the enum's integer value, which requires ITEM_COLOR_GREY through
            // ITEM_COLOR_PINK to land on positions 0 to 7 in the same order as the array.
            return QualityColorValueArray[(int)quality];
        }

        /// <summary>
        /// Entries run grey, white, green, blue, purple, orange, yellow, pink, and the named
        /// properties below read fixed positions, so inserting an entry shifts every later one. The
        /// array reference is readonly but its elements are not, so assigning an element changes
        /// every later lookup.
        /// </summary>
        public static readonly string[] QualityColorValueArray = new string[] { "7f9196", "ffffff", "16be52", "3f8ac7", "a67ad2", "ef7a11", "d9de32", "ff4ba2" };

        public static string GREY { get { return QualityColorValueArray[0]; } }
        public static string WHITE { get { return QualityColorValueArray[1]; } }
        public static string GREEN { get { return QualityColorValueArray[2]; } }
        public static string BLUE { get { return QualityColorValueArray[3]; } }
        public static string PURPLE { get { return QualityColorValueArray[4]; } }
        public static string ORANGE { get { return QualityColorValueArray[5]; } }
        public static string YELLOW { get { return QualityColorValueArray[6]; } }
        public static string PINK { get { return QualityColorValueArray[7]; } }
    }

    /// <summary>
    /// Gives one dark tint per label tier for the same eight tiers, as Color values.
    /// </summary>
    public static class LabelEffectColorType
    {
        /// <summary>
        /// There is no range check here, unlike GetLabelColorValue: the enum's integer value is
        /// used directly as the index. Callers must therefore pass a value from 0 to 7, because the
        /// array indexer throws for anything else.
        /// </summary>
        public static Color GetLabelEffectColorValue(LabelColor quality)
        {
            return LabelEffectColorTypeArray[(int)quality];
        }
        /// <summary>
        /// Filled once at type initialisation by reading the properties below, so it holds copies
        /// of those colours in tier order.
        /// </summary>
        public static readonly Color[] LabelEffectColorTypeArray = new Color[] { GREY, WHITE, GREEN, BLUE, PURPLE, ORANGE, YELLOW, PINK };

        /// <summary>
        /// Each component is divided by 255 because Color takes floats from 0 to 1. The f suffix
        /// keeps the division floating-point, whereas 2 / 255 in integers would give 0. For
        /// example, 29f / 255 is about 0.114. Each read builds a new Color value.
        /// </summary>
        public static Color GREY { get { return new Color(2f / 255, 29f / 255, 37f / 255); } }
        public static Color WHITE { get { return new Color(1f, 1f, 1f); } }
        public static Color GREEN { get { return new Color(7f / 255, 52f / 255, 23f / 255); } }
        public static Color BLUE { get { return new Color(13f / 255, 52f / 255, 84f / 255); } }
        public static Color PURPLE { get { return new Color(42f / 255, 12f / 255, 72f / 255); } }
        public static Color ORANGE { get { return new Color(81f / 255, 47f / 255, 16f / 255); } }
        public static Color YELLOW { get { return new Color(39f / 255, 40f / 255, 85f / 255); } }
        public static Color PINK { get { return new Color(44f / 255, 7f / 255, 25f / 255); } }
    }

    /// <summary>
    /// The first eight entries are the same hex values as QualityColorValueArray, wrapped in square
    /// brackets, followed by five extra tiers.
    /// </summary>
    public static class LabelColorType
    {
        public static string GetLabelColorValue(LabelColor quality)
        {
            // Guards both ends: a value below GREY, or at or past the array length of 13, returns
            // the black bracket string. Example: an integer value of 13 returns "[000000]", while
            // 12 returns the LIGHTBLUE string.
            if (quality < LabelColor.GREY || (int)quality >= LabelColorTypeArray.Length)
            {
                return "[000000]";
            }
            return LabelColorTypeArray[(int)quality];
        }
        public static readonly string[] LabelColorTypeArray = new string[] { "[7f9196]", "[ffffff]", "[16be52]", "[3f8ac7]", "[a67ad2]", "[ef7a11]", "[d9de32]", "[ff4ba2]", "[ffe349]", "[ff0000]", "[feca9e]", "[6ad32a]", "[13d1f3]" };

        public static string GREY { get { return LabelColorTypeArray[0]; } }
        public static string WHITE { get { return LabelColorTypeArray[1]; } }
        public static string GREEN { get { return LabelColorTypeArray[2]; } }
        public static string BLUE { get { return LabelColorTypeArray[3]; } }
        public static string PURPLE { get { return LabelColorTypeArray[4]; } }
        public static string ORANGE { get { return LabelColorTypeArray[5]; } }
        public static string YELLOW { get { return LabelColorTypeArray[6]; } }
        public static string PINK { get { return LabelColorTypeArray[7]; } }
        public static string GOLDEN { get { return LabelColorTypeArray[8]; } }
        public static string RED { get { return LabelColorTypeArray[9]; } }
        public static string LIGHTYELLOW { get { return LabelColorTypeArray[10]; } }
        /// <summary>
        /// LIGHTBLUE reads index 12 and LIGHTGREEN reads index 11, so the property order here does
        /// not follow array order.
        /// </summary>
        public static string LIGHTBLUE { get { return LabelColorTypeArray[12]; } }
        public static string LIGHTGREEN { get { return LabelColorTypeArray[11]; } }
    }

    /// <summary>
    /// Returns fixed sprite names for currency, class and material icons. Several properties return
    /// identical strings: Money and SmallMoney, Gold and ResGold, and Silver and ResSilver. Because
    /// each is a separate literal, editing one does not change its twin.
    /// </summary>
    public static class IconName
    {
        public static string BangGong { get { return "zw_gongxian"; } }
        public static string SmallMoney { get { return "ZW_ziyuanfengbao_jinbi"; } }
        public static string Money { get { return "ZW_ziyuanfengbao_jinbi"; } }
        public static string SkillPoint { get { return "ZW_ziyuanfengbao_xiuwei"; } }
        public static string Gold { get { return "zw_cz_yuanbaojinse"; } }
        public static string Silver { get { return "zw_cz_yuanbaohuise"; } }
        public static string GraySilver { get { return "ZW_ziyuanfengbao_shaoliangyuanbao"; } }
        public static string Exp { get { return "ZW_ziyuanfengbao_shaolangjingyan"; } }
        public static string Tire { get { return "ZW_ziyuanfengbao_tili"; } }
        public static string LittleTire { get { return "ZW_ziyuanfengbao_shaoliangtili"; } }
        public static string LotTire { get { return "ZW_ziyuanfengbao_dalingtili"; } }
        public static string LotSilver { get { return "ZW_ziyuanfengbao_daliangyinyuanbao"; } }
        public static string LotSkillPoint { get { return "ZW_ziyuanfengbao_daliangxiuwei"; } }
        public static string LotGold { get { return "ZW_ziyuanfengbao_daliangjinyuanbao"; } }
        public static string LotMoney { get { return "ZW_ziyuanfengbao_daliangjinbi"; } }
        public static string ZhenYuan { get { return "ZW_ziyuanfengbao_zhenyuan"; } }

        public static string FENCER_ICO { get { return "ZW_tx_zs"; } }
        public static string ALCHEMIST_ICO { get { return "ZW_tx_ys"; } }
        public static string ASSASSIN_ICO { get { return "ZW_tx_ck"; } }

        public static string BLUEXUANJING { get { return "ZW_ZB_xuanjing3"; } }
        public static string GREENXUANJING { get { return "ZW_ZB_xuanjing2"; } }
        public static string PURPLEXUANJING { get { return "ZW_ZB_xuanjing4"; } }
        public static string WHITEXUANJING { get { return "ZW_ZB_xuanjing1"; } }

        public static string ResMoney { get { return "zw_cz_jinbi"; } }
        public static string ResSilver { get { return "zw_cz_yuanbaohuise"; } }
        public static string ResGold { get { return "zw_cz_yuanbaojinse"; } }
        public static string ResTire { get { return "zw_cz_yaoping"; } }
        public static string ResSkillPoint { get { return "zw_cz_xiuwei"; } }
        public static string ResBangPaiCaiFu { get { return "zw_bp_caifu"; } }

        public static string WuPin_Background { get { return "ZW_BB_wupink"; } }
        public static string WuPin_PinZhiKuang { get { return "ZW_BB_wupinkuang"; } }
        public static string WuPin_HunShiGrey { get { return "ZW_ZB_hunshi0"; } }
    }

    /// <summary>
    /// Frame tints per quality as Color values. Green, blue, purple, orange and pink use the same
    /// RGB as the matching QualityColorValueArray strings (22, 190, 82 is 16be52), while grey,
    /// white and yellow differ from them.
    /// </summary>
    public static class ItemQualityBoxSpriteName
    {
        public static Color QualityBox_GRAY { get { return new Color(136f / 255, 137f / 255, 136f / 255); } }
        public static Color QualityBox_WHITE { get { return new Color(102f / 255, 86f / 255, 76f / 255); } }
        public static Color QualityBox_GREEN { get { return new Color(22f / 255, 190f / 255, 82f / 255); } }
        public static Color QualityBox_BLUE { get { return new Color(63f / 255, 138f / 255, 199f / 255); } }
        public static Color QualityBox_PURPLE { get { return new Color(166f / 255, 122f / 255, 210f / 255); } }
        public static Color QualityBox_ORANGE { get { return new Color(239f / 255, 122f / 255, 17f / 255); } }
        public static Color QualityBox_YELLOW { get { return new Color(237f / 255, 237f / 255, 46f / 255); } }
        public static Color QualityBox_PINK { get { return new Color(255f / 255, 75f / 255, 162f / 255); } }
        /// <summary>
        /// Same components as QualityBox_GRAY.
        /// </summary>
        public static Color WuPin_Background { get { return new Color(136f / 255, 137f / 255, 136f / 255); } }
    }

    /// <summary>
    /// Has five tints only, with no white, yellow or pink entry, so callers cannot map all eight
    /// qualities here.
    /// </summary>
    public static class MoHunQualityColor
    {
        public static Color MoHun_GRAY { get { return new Color(198f / 255, 154f / 255, 120f / 255); } }
        public static Color MoHun_GREEN { get { return new Color(22f / 255, 180f / 255, 82f / 255); } }
        public static Color MoHun_BLUE { get { return new Color(63f / 255, 139f / 255, 178f / 255); } }
        public static Color MoHun_PURPLE { get { return new Color(154f / 255, 116f / 255, 202f / 255); } }
        public static Color MoHun_ORANGE { get { return new Color(239f / 255, 129f / 255, 17f / 255); } }
    }

    /// <summary>
    /// A fixed palette in which each read returns a new Color built from 0-255 components scaled to
    /// the 0-1 range.
    /// </summary>
    public static class ListItemBgSpriteName
    {
        public static Color Violet { get { return new Color(138f / 255, 48f / 255, 146f / 255); } }
        public static Color Pink { get { return new Color(223f / 255, 72f / 255, 145f / 255); } }
        public static Color Orange { get { return new Color(232f / 255, 103f / 255, 70f / 255); } }
        public static Color OrangeYellow { get { return new Color(248f / 255, 165f / 255, 73f / 255); } }
        public static Color Yellow { get { return new Color(255f / 255, 226f / 255, 90f / 255); } }
        public static Color Gray { get { return new Color(165f / 255, 167f / 255, 146f / 255); } }
        public static Color Green { get { return new Color(40f / 255, 154f / 255, 103f / 255); } }
        public static Color Verdancy { get { return new Color(93f / 255, 210f / 255, 69f / 255); } }
        public static Color Blue { get { return new Color(25f / 255, 130f / 255, 191f / 255); } }
    }

    public static class ButtonBackgroundColor
    {
        /// <summary>
        /// Blue is passed directly as 1f, which equals 255f / 255.
        /// </summary>
        public static Color BrightBlue { get { return new Color(111f / 255, 205f / 255, 1f); } }
        public static Color DeepBlue { get { return new Color(72f / 255, 96f / 255, 214f / 255); } }
        public static Color PinkRed { get { return new Color(201f / 255, 56f / 255, 120f / 255); } }
        public static Color DeepPurple { get { return new Color(120f / 255, 45f / 255, 199f / 255); } }
        public static Color Yellow { get { return new Color(233f / 255, 200f / 255, 69f / 255); } }
        public static Color Gray { get { return new Color(146f / 255, 146f / 255, 146f / 255); } }
        public static Color Green { get { return new Color(64f / 255, 174f / 255, 68f / 255); } }
        public static Color Orange { get { return new Color(231f / 255, 103f / 255, 46f / 255); } }
    }

    /// <summary>
    /// Hands out integer group numbers starting at 1000.
    /// </summary>
    public static class UIToggleGroupID
    {
        /// <summary>
        /// Static and never saved, so the counter is shared by every caller for the life of the
        /// process and the numbers are unique only within one run.
        /// </summary>
        private static int m_nGroupBaseID = 1000;

        public static int GetUniqueGroupID()
        {
            // Post-increment returns the current value and then advances it, so the first call
            // gets 1000 and the second gets 1001.
            return m_nGroupBaseID++;
        }
    }
}
