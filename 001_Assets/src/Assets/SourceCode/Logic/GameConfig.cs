/*
 * A central table of client configuration: where the server list and announcements are fetched,
 * where packed assets live, relative paths of atlas, effect, table, music and font resources, and
 * the reference screen size plus a UI scale chosen from the live aspect ratio. All members are
 * static and mutable, and the fields are set during type initialisation in textual order. That
 * order matters because the two list addresses are built by concatenating onto SERVER_ADDRESS.
 * UIScale is the one computed member and reads Screen on every access.
 */
namespace AssemblyCSharp
{
    using System;
    using UnityEngine;

    public class GameConfig
    {
        // the server list and the announcement come from a setting (a folder or address on this machine), not the fixed address
        public static string SERVER_ADDRESS = Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS") ?? ("file://" + Application.streamingAssetsPath);
        /// <summary>
        /// Built once from SERVER_ADDRESS; assigning SERVER_ADDRESS later updates neither this nor
        /// SERVER_LIST_ADDRESS.
        /// </summary>
        public static string ANNOUNCEMENT_LIST_ADDRESS = SERVER_ADDRESS + "/announcement.xml";
        public static string ASSET_PATH = ("jar:file://" + Application.dataPath + "!/assets/");
        public static string DABANG_ATLAS = "Atlas/DabangAtlas.zwres";
        public static string DUNGEON_ATLAS = "Atlas/ZhandouAtlas.zwres";
        public static string EFFECT_BAOSHI_001 = "Effects/UI/UIBaoshi/Effect_BaoShi_001.zwres";
        public static string EFFECT_BAOSHI_XIANGQIAN = "Effects/UI/UIBaoshi/Effect_UI_GongMing_001.zwres";
        public static string EFFECT_BAOSHIGONGMING = "Effects/UI/UIBaoshi/Effect_BaoShiGongMing.zwres";
        public static string EFFECT_BIRD_BIRTH = "Effects/NPC/JinNiao/Effect_NPC_JinNiaoMask_001.zwres";
        public static string EFFECT_CHONGZHI = "Effects/UI/UIJiangLi/Effect_UI_JiangLi_002.zwres";
        public static string EFFECT_COMMON_XINSHOU = "Effects/UI/UIDungeonCombat/Effect_Common_XinShou_001.zwres";
        public static string EFFECT_COMMON_XINSHOU_003 = "Effects/UI/UICity/Effect_Common_XinShou_003.zwres";
        public static string EFFECT_COMMOM_JISHA = "Effects/UI/UIDungeonCombat/Effect_Common_JiSha_001.zwres";
        public static string EFFECT_FENGMOPING = "Effects/GongYong/Effect_FengHunPing.zwres";
        public static string EFFECT_FENGMOPING_EFFECT = "Effects/GongYong/Effect_Common_FengHunPing_001.zwres";
        public static string EFFECT_GAMEOBJECT = "Effects/UI/UISkillButton/GameObject.zwres";
        public static string EFFECT_GHOST = "Effects/GongYong/Effect_Common_Dead_001.zwres";
        public static string EFFECT_GONGNENGKAIFANG = "Effects/UI/UICity/Effect_GongNengKaiFang.zwres";
        public static string EFFECT_GUILD_BOSS = "Effects/Scene/ChuanSongMen/Effect_Scene_ChuanSongMen_002.zwres";
        public static string EFFECT_HUAMO = "Effects/GongYong/Effect_HuaMo_002.zwres";
        public static string EFFECT_HUAMO_FOG = "Effects/GongYong/Effect_HuaMo_003.zwres";
        public static string EFFECT_HUAMO_FOG1 = "Effects/GongYong/Effect_HuaMo_001.zwres";
        public static string EFFECT_JIAODI = "Effects/GongYong/Effect_Role_JiaoDi_001.zwres";
        public static string EFFECT_JINBIDIAOLUO1 = "Effects/GongYong/Effect_Common_JinBi_001.zwres";
        public static string EFFECT_JINBIDIAOLUO2 = "Effects/GongYong/Effect_Common_JinBi_002.zwres";
        public static string EFFECT_JUEJI = "Effects/UI/UIFengmo/Effect_Jueji.zwres";
        public static string EFFECT_LEVELUP = "Effects/GongYong/Effect_Jn_shengji_001.zwres";
        public static string EFFECT_PVP_GO = "Effects/UI/UIDungeonCombat/Effect_UI_Common_Start_001.zwres";
        public static string EFFECT_RENWU = "Effects/GongYong/Effect_RenWu.zwres";
        public static string EFFECT_SHOUHUN_GUANGQUAN = "Effects/GongYong/Effect_Common_MoHun_001.zwres";
        public static string EFFECT_SHOUHUN_LIZI = "Effects/GongYong/Effect_Common_MoHun_002.zwres";
        public static string EFFECT_SHOUHUN_QIU = "Effects/GongYong/Effect_Common_MoHunQiu_001.zwres";
        public static string EFFECT_SHUAXIN = "Effects/UI/UIDungeonCombat/ShuaXinyuan_01.zwres";
        public static string EFFECT_SHUAXIN_JINENG = "Effects/UI/UIJineng/ShuaXin_03.zwres";
        public static string EFFECT_SHUAXIN_PATH = "Effects/UI/UIFengmo/ShuaXin_01.zwres";
        public static string EFFECT_SHUAXIN_YUANLING = "Effects/UI/UIYuanling/ShuaXin_04.zwres";
        public static string EFFECT_UI_ICON_001 = "Effects/UI/UICity/Effect_UI_Icon_001.zwres";
        public static string EFFECT_UI_JINDAN_001 = "Effects/UI/UIXianshu/Effect_UI_JinDan_001.zwres";
        public static string EFFECT_UI_JINDAN_002 = "Effects/UI/UIXianshu/Effect_UI_JinDan_002.zwres";
        public static string EFFECT_UI_LEVELUP = "Effects/UI/LevelUp/Effect_UI_LevelUp_001.zwres";
        public static string EFFECT_UI_XUETIAOSHUAIJIAN = "Effects/UI/UIDungeonCombat/Effect_UI_XueTiaoShuaiJian_001.zwres";
        public static string EFFECT_UI_ZITI = "Effects/UI/UIDungeonCombat/Effect_UI_ZiTi_001.zwres";
        public static string EFFECT_WUDI = "Effects/Player/HuaMo/Effect_NPC_XueMang_WuDi_001.zwres";
        public static string EFFECT_XILIANTEXIAO = "Effects/UI/UIQianghua/Effect_xiliantexiao.zwres";
        public static string EFFECT_ZHENGZAISHOUSUO = "Effects/UI/UIXianshu/Effect_ZhengZaiShouSuo.zwres";
        public static string EFFECT_ZHENGZAISHOUSUOPANELEFFECT = "Effects/UI/UIXianshu/Effect_UI_ShouSuoJieMian_001.zwres";
        /// <summary>
        /// Holds the same path as Effect_UI_BuildEquipment, so the two can be edited apart without
        /// either noticing.
        /// </summary>
        public static string Effect_CENTEREQUIP_EFFECT = "Effects/UI/UISixiangcangbao/Effect_SiXiangBaoZangShuaXin_01.zwres";
        public static string Effect_GONGMING__1 = "Effects/UI/UIBaoshi/Effect_UI_GongMingHeCheng_Root_001.zwres";
        public static string Effect_GONGMING__2 = "Effects/UI/UIBaoshi/Effect_UI_GongMingHeCheng_Root_002.zwres";
        public static string Effect_GONGMING__3 = "Effects/UI/UIYuanshen/Effect_Rank.zwres";
        public static string Effect_UI_BuildEquipment = "Effects/UI/UISixiangcangbao/Effect_SiXiangBaoZangShuaXin_01.zwres";
        public static string Effect_UI_LiBao_Root_001 = "Effects/UI/UICity/Effect_UI_LiBao_Root_001.zwres";
        /// <summary>
        /// 0x3e8 is 1000.
        /// </summary>
        public static int LOADING_REFRESH_RATE = 0x3e8;
        public static string LOGIN_ATLAS = "Atlas/LoginAtlas.zwres";
        public static string MUSIC_TODEMON_BACKGROUND = "Music/bgm/MutationBackgroundSound.mp3";
        public static string RANDOM_NAME_TABLE = "DataTable/GameLogic/Client/RandomNameTable.zwres";
        public static int SCREEN_REFRESH_RATE = 30;
        public static int SCREEN_STANDARD_HEIGHT = 720;
        /// <summary>
        /// 0x500 is 1280, which with SCREEN_STANDARD_HEIGHT gives a 1280 x 720 reference size, the
        /// same as UI_STANDARD_WIDTH and UI_STANDARD_HEIGHT.
        /// </summary>
        public static int SCREEN_STANDARD_WIDTH = 0x500;
        /// <summary>
        /// Declared after SERVER_ADDRESS, so textual initialisation order gives it the final
        /// SERVER_ADDRESS value. If SERVER_ADDRESS were moved below this line, the concatenation
        /// would treat it as null and leave only "/ServerList.xml".
        /// </summary>
        public static string SERVER_LIST_ADDRESS = SERVER_ADDRESS + "/ServerList.xml";
        /// <summary>
        /// Recomputed on every read from the current window size: an aspect ratio within 0.001 of
        /// 4:3 gets 0.0025, and everything else gets 0.0027. Example: 1024 x 768 gives 1.3333, a
        /// difference under 0.001, so the result is 0.0025; 1280 x 720 gives 1.7778, so the result
        /// is 0.0027.
        /// </summary>
        public static float UIScale
        {
            get
            {
                // A height of 0 yields Infinity or NaN, and neither passes the comparison, so the
                // result is then 0.0027.
                float num = ((float) Screen.width) / ((float) Screen.height);
                // The 0.001 tolerance absorbs float rounding, so ratios like 800 / 600 still count
                // as 4:3.
                if (Math.Abs((float) (num - 1.333333f)) <= 0.001f)
                {
                    return 0.0025f;
                }
                return 0.0027f;
            }
        }

        public static string UIGUARDPANEL = "Maps/ZheDang_01.zwres";
        public static string UI_FINISHDUNGEON_EFFECT = "Effects/UI/GameResult/Effect_UI_GameResult_001.zwres";
        public static int UI_STANDARD_HEIGHT = 720;
        public static int UI_STANDARD_WIDTH = 0x500;
        public static string KAPAI_ATLAS = "Atlas/KapaiAtlas.zwres";
        public static string TONGYONG_ATLAS = "Atlas/TongyongAtlas.zwres";
        public static string CITY_ATLAS = "Atlas/CityAtlas.zwres";
        public static string JINENG_ATLAS = "Atlas/JinengAtlas.zwres";
        public static string ZHUANGBEI_ATLAS = "Atlas/ZhuangbeiAtlas.zwres";
        public static string CAILIAO_ATLAS = "Atlas/CailiaoAtlas.zwres";
        public static string BAOSHI_ATLAS = "Atlas/BaoshiAtlas.zwres";
        public static string TUZHI_ATLAS = "Atlas/TuzhiAtlas.zwres";
        public static string ZW_FONT = "Font/SIMHEI";
    }
}
