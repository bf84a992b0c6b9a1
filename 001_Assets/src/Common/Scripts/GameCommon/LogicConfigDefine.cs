/*
 * Shared enums, data structs and constant holders for the game logic: events, login results, item
 * and ghost data, skills, tasks, worlds, UI pages and guide IDs. It holds no methods and no state.
 * Enum values are compared, cast to and from numbers, or used as counts. Many enums give one value
 * several names. Several enums end with a member such as max, Max or MAX that equals the number of
 * entries before it.
 */
using System;

using System.Collections.Generic;



using UnityEngine;

namespace AssemblyCSharp
{
/// <summary>
/// Members are numbered from 0 in declaration order, so ReadyEnterWorld is 0 and MopupDungeon is
/// 46. Inserting a member shifts every later value, and any stored or exchanged number would then
/// map to a different event.
/// </summary>
public enum LogicEventType {
	ReadyEnterWorld,
	DungoneWon,
	DungoneFailed,
	MonsterDied,
	TaskListChanged,
	ItemChganged,
	ChallengeImmortalTree,
	ChallengeMagicGhost,
	DecomposeMagicGhost,
	UpgradeMagicGhost,
	PassRandomDungeon,
	PromoteMagicGhost,
	StrengthenEquipment,
	StrengthenSkill,
	UpgradeActiveSkill,
	UpgradePassiveSkill,
	GiveTireToFriend,
	GiveTireToMe,
	UpgradeYuanShenSkill,
	XiLianEquipment,
	XinFaJingXiu,
	XinFaXiuLian,
	YuanShenPeiYu,
	YuanShenZhuLing,
	ChallengeMGWon,
	ChallengeMGFailed,
	PlayerResurgence,
	PlayerDied,
	ExitDungeon,
	SpawnEntity,
	ImmortalTreeResult,
	NineSwordResult,
	ChallengeToDemonWon,
	ChallengeToDemonFailed,
	DemonAttributeTotal,
	DemonQualityState,
	EquipGemReson,
	StudySkill,
	EquipSkillCount,
	FinishTaskCount,
	CombatPowerCount,
	HaveStrengthEquip,
	ImmortalTreeUpgrade,
	XinFaXiuLianYuanMan,
	XinFaJingXiuHighest,
	LastMonsterDie,
	MopupDungeon,
	// 另一种写法：进入世界（场景就绪）
	READY_ENTER_WORLD = ReadyEnterWorld,
	/// <summary>
	/// These aliases all equal ReadyEnterWorld (0). A handler keyed on EntityWorld or
	/// ImmortalTreeStart also fires for world entry. A switch cannot list two of them as separate
	/// cases, and ToString on 0 may return any of these names.
	/// </summary>
	READY_ENTWER_WORLD = ReadyEnterWorld,
	EntityWorld = ReadyEnterWorld,
	ImmortalTreeStart = ReadyEnterWorld,
}

/// <summary>
/// LOT_UNKNOWN is 0, so default(LogicObjType) and any unset field read as unknown.
/// </summary>
public enum LogicObjType {
	LOT_UNKNOWN = 0x0,
	LOT_ITEM,
	LOT_PLAYER,
	LOT_BUFF,
	LOT_MONSTER,
	LOT_SKILL,
}

/// <summary>
/// RET_SUCCESS is 0, so an unset LoginResult reads as success. The failure codes run from 1
/// (FAIL_ACCOUNT_USING) to 10 (FAIL_CRC_INVALID).
/// </summary>
public enum LoginResult {
	RET_SUCCESS,
	FAIL_ACCOUNT_USING,
	FAIL_ACCOUNT_NOT_FOUND,
	FAIL_PASSWORD_WRONG,
	FAIL_VERSION_INVALID,
	FAIL_SERVER_ERROR,
	FAIL_AUTO_REGISTER_FAIL,
	FAIL_ACCOUNT_FREEZED,
	FAIL_IP_FREEZED,
	FAIL_LOGIN_VERIFY_FAIL,
	FAIL_CRC_INVALID,
}

/// <summary>
/// States run from WAIT_PLAY (0) to PICKED (5). MAX (6) equals the number of real states.
/// </summary>
enum MGEffectState {
	WAIT_PLAY,
	PLAY_EFFECT,
	SHOW_ENTITY,
	PICKABLE,
	PICKING,
	PICKED,
	MAX,
}

public struct MGFragmentConfig {
	public uint uMGItemID;
	public uint uFragmentID;
	public uint uConsumeCount;
	public uint uDungeonID;
}

public struct MGFragmentDropExpTable {
	public uint uQuality;
	public uint uDropExp;
	public uint uConsumeMoney;
}

/// <summary>
/// A default(MGItemColorConfig) has both lists null until they are assigned.
/// </summary>
public struct MGItemColorConfig {
	public int Quality;
	public List<MaterialColorInfo> MaterialList;
	public List<ParticleColorInfo> ParticleList;
}

struct MGLevel {
	public int nextLevelExp;
	public int dropmoney;
	public int dropexp;
	public int costmoney;
}

public enum MGNetEventID {
	MG_REFRESH,
	MG_REMOVE,
	MG_EXTRACT,
	MG_CHALLENGE,
	MG_GATHER,
	MG_PUTON,
	MG_TAKEOFF,
	MG_DECOMPOSE,
	MG_INHERIT,
	MG_QUALITYUP,
	MG_UPGRADE,
	MG_BUILD,
}

struct MGQualityData {
	public int id;
	public string name;
	public string colorValue;
	public float expValue;
	public int addRate;
	public float addValue;
	public string skillLevelDesc;
	public uint decomposeItem;
	public float devouraddTimes;
	public string cloudEffect;
	public int commonMagicNum;
}

/// <summary>
/// max is 16, the count of properties before it, and both aliases share that value. A new property
/// must go before max to keep it a valid count or array length.
/// </summary>
public enum MGSkillProperty {
	mgskillhpmax,
	mgskillstrength,
	mgskillintellect,
	mgskillpeerless,
	mgskillphyatk,
	mgskillmagatk,
	mgskillpeeratk,
	mgskillphydef,
	mgskillmagdef,
	mgskillpeerdef,
	mgskillpenetration,
	mgskillerupt,
	mgskillhit,
	mgskillshield,
	mgskilljouk,
	mgskilltenacity,
	max,
	MG_PROPERTY_MAX = max,
	MG_Property_End = max,
}

/// <summary>
/// max is 7, the count of special properties, and MG_AdditionProperty_End shares it.
/// </summary>
public enum MGSpecialProperty {
	mghpmaxspe,
	mgphyatkspe,
	mgphydefspe,
	mgmagatkspe,
	mgmagdefspe,
	mgpeeratkspe,
	mgpeerdefspe,
	max,
	MG_AdditionProperty_End = max,
}

/// <summary>
/// Normal is 1 and Boss is 2, and no member is 0. MPost uses the opposite numbers, so casting one
/// enum to the other swaps Boss and Normal.
/// </summary>
public enum MGType {
	Normal = 0x1,
	Boss = 0x2,
}

public enum MONSTERTYPE {
	NONE,
	RDAOKE,
	RJIANKE,
	YIJIAOMENTU,
	RWUSENG,
	RGONGSHOU,
	RYAODAO,
	RNVJIANXIAN,
	GUCHONG,
	XINGYUAN,
	MONIU,
	JIANGSHIZHANSHI,
	KULOUGONGSHOU,
	GUIHUN,
	KUANGLANG,
	SHEYAO,
	MONV,
	DAOTONG,
	TOUHUOSENG,
	ZHUYAO,
	YAREN,
	SHUYAO,
	CANXINSHOUWEI,
}

/// <summary>
/// Boss is 1, so Normal is 2. This is the reverse of MGType.
/// </summary>
public enum MPost {
	Boss = 0x1,
	Normal,
}

struct MagicGhostInfo {
	public string Name;
	public float QualityValue;
	public int MonsterID;
	public int Level;
	public int Type;
	public float RandomWeight;
	public bool HPmaxSpe;
	public bool HyatkSpe;
	public bool PhydefSpe;
	public bool MagatkSpe;
	public bool MagdefSpe;
	public bool PeeratkSpe;
	public bool PeerdefSpe;
}

/// <summary>
/// MT_NONE equals NoneType (0).
/// </summary>
public enum MagicGhostType {
	NoneType,
	DefenderMagicGhost,
	ToDemonMagicGhost,
	MT_NONE = NoneType,
}

public struct MaterialColorInfo {
	public string ObjectName;
	public string ColorChannel;
	public Color Color;
}

public struct MaterialItemInfo {
	public uint MaterialItemID;
	public uint Count;
}

public struct MentalAttributeInfo {
	public string Name;
	public string Value;
}

/// <summary>
/// Because Button_None is -1, Button_1 is 0 and Max is 2, the count of real buttons.
/// default(MoHunMainBtnStyle) is therefore Button_1, not Button_None.
/// </summary>
public enum MoHunMainBtnStyle {
	Button_None = -1,
	Button_1,
	Button_2,
	Max,
}

/// <summary>
/// Max is 5, the number of pages before it.
/// </summary>
public enum MoHunPages {
	ZhuangBei,
	BeiBao,
	ShengJi,
	PinZhi,
	Hecheng,
	Max,
}

/// <summary>
/// Values start at 1, so 0 has no name.
/// </summary>
public enum MoneyType {
	Money = 0x1,
	Gold,
	Silver,
}

public enum MonsterType {
	NORMAL,
	BOSS,
	OBSTACLE,
	CARGO,
}


public struct NineSwordAllKillRewardInfo {
	public uint ItemID;
	public uint ItemCount;
}

public struct NineSwordTargetItemInfo {
	public uint TargetItemID;
	public uint PointCount;
	public uint Location;
	public uint ItemCount;
}

public enum OPERATYPE {
	Add = 0x0,
	Remove,
	Changed,
	Any,
}

public enum OpenConditionType {
	NoneType = 0x0,
	LevelType,
	ItemSortType,
	CanHandTaskType,
	HandedTaskType,
	FinishTaskType,
	SkillType,
	BeforeNovideGuideFinish,
}

/// <summary>
/// Values of const fields are copied into the code that uses them when it is compiled, so changing
/// a string here needs the dependents rebuilt.
/// </summary>
public struct OpenLevelInfo {
	public const string ROOT_ELEMENT = "OpenLevel";
	
	public const string ZHANSHI_ELEMENT = "ZhanShi";
	
	public const string FASHI_ELEMENT = "FaShi";
	
	public const string CIKE_ELEMENT = "CiKe";
	
	public const string OPEN_SKILL_ELEMENT = "OpenSkill";
	
	public const string PLAYER_OPEN_LEVEL = "playeropenlevel";
	
	public const string SKILL_ID = "skillid";
}

public enum OrnamentType {
	MagicBottle,
	YuanShen,
}

public enum PacketAwardType {
	MONEY = 0x1,
	SILVER,
	SKILLPOINT,
	TIRE,
}

public struct ParticleColorInfo {
	public string ObjectName;
	public Color Color;
}

public struct ParticleDefine {
	public string Name;
	public float EmissionRate;
}

public enum ParticleEmitterShapeType {
	CUBE,
	CYLINDER,
}

public enum ParticleScaleType {
	SCALE_NONE_DIRECTION,
	SCALE_DIRECTION,
	/// <summary>
	/// SCALE equals SCALE_NONE_DIRECTION (0).
	/// </summary>
	SCALE = SCALE_NONE_DIRECTION,
}

public enum ParticleTransferType {
	NONE = 0x0,
	SPHERE = 0x1,
}

public enum PerformType {
	IDLE,
	MOVE,
	DEFEND,
	BEAT,
	BEATEN,
	DEAD,
}

public enum PetType {
	MagicGhost,
}

/// <summary>
/// FENCER, ALCHEMIST and ASSASSIN are 101, 102 and 103 in decimal. PLAYERTYPE_ALL is 0, which is
/// also the default value.
/// </summary>
public enum PlayerType {
	FENCER = 0x65,
	ALCHEMIST = 0x66,
	ASSASSIN = 0x67,
	PLAYERTYPE_ALL = 0,
}

enum QualityBoxType {
	ItemQualityBox,
	CardQualityBox,
}

struct QuickBuyItemInfo {
	public uint Order;
	public uint MoneyType;
	public uint Price;
	public uint BuyType;
	public uint Count;
	public string Describe;
}

public enum QuickBuyItemType {
	XUANJING = 0x2,
	HUNSHI = 0x7,
}

/// <summary>
/// MONEY is 1, so ORANGE_HUNSHI is 12. NONE is declared last but is 0, the default.
/// </summary>
public enum QuickBuyType {
	MONEY = 0x1,
	SKILLPOINT,
	WHITEXUANJING,
	GREENXUANJING,
	BLUEXUANJING,
	PURPLEXUANJING,
	ZHENYUAN,
	WHITE_HUNSHI,
	GREEN_HUNSHI,
	BLUE_HUNSHI,
	PURPLE_HUNSHI,
	ORANGE_HUNSHI,
	NONE = 0,
}

public enum RefiningState {
	RefiningState_Refining,
	RefiningState_PreciseRefining,
}

public enum RefiningTabs {
	RefiningTabs_None = 0x0,
	RefiningTabs_PlayerEquipment,
	RefiningTabs_GodEquipment,
}

public enum ReflectType {
	AUTO = 0x0,
	ROTATEY = 0x1,
	ROTATEZ = 0x2,
	SCALE = 0x3,
	VELOCITY = 0x4,
	ANGLE = 0x5,
	PLANE = 0x6,
	PARTICLE = 0x7,
}

public enum RelativeToCameraRegionType {
	LEFT = 0x0,
	IN = 0x1,
	RIGHT = 0x2,
}

public enum ResUpdateType {
	ClientRes_Nothing = 0x0,
	ClientRes_Update = 0x1,
	ClientRes_Download = 0x2,
}

public struct Reward {
	public uint Money;
	public uint Exp;
	public uint SkillPoint;
	public List<uint> ItemList;
}

public enum RewardType {
	NONE = 0x0,
	MONEY = 0x1,
	EXP = 0x2,
	SKILLPOINT = 0x3,
	SILVER = 0x4,
	ITEM = 0x5,
	TIRE = 0x6,
}

public enum RoleShowState {
	Unselect = 0x0,
	Unselecting = 0x1,
	Selecting = 0x2,
	Selected = 0x3,
}

/// <summary>
/// NONE is 0 and the default. The named reasons run 1 to 11.
/// </summary>
public enum SKILL_CANNOT_LEARN_TYPE {
	NONE = 0x0,
	LEVEL_NOT_ENOUGH = 0x1,
	MONEY_NOT_ENOUGH = 0x2,
	ATTAINMENTS_NOT_ENOUGH = 0x3,
	LEARNCD_NOT_ENOUGH = 0x4,
	DEPENDSKILL_NOT_ENOUGH = 0x5,
	SKILL_NOT_EXIST = 0x6,
	SKILL_TYPE_ERROR = 0x7,
	SKILL_STUDYED = 0x8,
	SKILL_NONE_LEARN = 0x9,
	SKILL_LEVEL_MAX = 0xa,
	SKILL_HUAMO_LEVEL_NOT_ENOUGH = 0xb,
}

public enum ScaleType {
	NONE = 0x0,
	SCALE = 0x1,
}

public enum ScenarioLineDirectiveType {
	EXECUTE = 0x0,
}

public enum ScenarioState {
	BEGIN,
	END,
}

public struct SceneSentence {
	public string Speaker;
	public string m_sImageName;
	public string Content;
	public float m_fTime;
	public string m_sWave;
}

public enum ScopeType
{
    EVERYWHERE,
    PEACE,
    BATTLE,
}

public enum SequenceEventTiming
{
    BEGIN,
    TIME_OVER,
    END,
    LANDING,
}

public enum SequenceOperateType
{
    IDLE,
    MOVE,
    OFFSET,
    BEAT,
    BEATEN,
    DEAD,
}

public enum SequenceSpeedChannel
{
    BEATING,
    TARGET,
    TIME_LINE_SCALE,
}

public enum SequenceSpeedOperateType
{
    NONE,
    PAUSE,
}

/// <summary>
/// SEARCH_TARGET equals BEGIN (0), so the two cannot be told apart.
/// </summary>
public enum SequenceTargetOperateType
{
    BEGIN,
    MOVE_TO_TARGET,
    TERMINATE,
    SEARCH_TARGET = BEGIN,
}

enum SerializeMark {
	SEK_ALL,
	SEK_PART,
	SEK_PLACE,
	SEK_ATTRIBUTE,
}

/// <summary>
/// ServerPort is a ushort, so it holds 0 to 65535.
/// </summary>
public struct Server {
	public string ServerName;
	public string ServerIp;
	public ushort ServerPort;
}

public enum ServerState {
	Null,
	Leisure,
	Crowd,
	Full,
}

public delegate void SetEntitySceneEffectSettingDelegate();

/// <summary>
/// ALTER_EXPLODE and RADIO_EXPLODE follow implicitly as 3 and 4.
/// </summary>
public enum ShaderEffectMode
{
	NONE=0,
	EXPLODE_ROTATE = 1,
	CYLINDER_EXPLODE_ROTATE = 2,
	ALTER_EXPLODE,
	RADIO_EXPLODE,
}

public enum ShakeAbleType
{
	FIXED,
	ABLE_SHAKE,
}

public enum ShareDamageOperateType
{
    ADD,
    REMOVE,
}

/// <summary>
/// INITIATIVE is 1, so TRANSFER is 4, and 0 has no name.
/// </summary>
public enum SkillSortType
{
    INITIATIVE = 1,     // 主动技能
    PASSIVE,            // 被动技能
    PET,                // 神宠技能
    TRANSFER,           // 转移技能
}

/// <summary>
/// INITIATIVE is 10, so SKILL_ATTACK through SKILL_MAX follow as 11 to 15. SKILL_MAX bounds only
/// that run and not the later members.
/// </summary>
public enum SkillType {
	INITIATIVE = 0xa,
	SKILL_ATTACK,
	SKILL_COMMON,
	SKILL_MOVE,
	SKILL_RANGE,
	SKILL_MAX,
	/// <summary>
	/// PASSIVE is 20 and differs from SKILL_PASSIVE (2) below, so a comparison against one never
	/// matches the other.
	/// </summary>
	PASSIVE = 0x14,
	// 技能属性 skilltype 的值（与 SkillSortType 同值）
	SKILL_PASSIVE = (int)SkillSortType.PASSIVE,
	SKILL_Curse = 5,
	/// <summary>
	/// ST_MAGIC is 2 and ST_PEERLESS is 5, so they cannot be told apart from SKILL_PASSIVE and
	/// SKILL_Curse.
	/// </summary>
	ST_MAGIC = SKILL_PASSIVE,
	ST_PEERLESS = SKILL_Curse,
}

public struct SkillUpgardeNeed {
	public uint needMoney;
	public uint needSkillPoint;
	public uint needPlayerLevel;
}

public struct SkillsFormationInfo {
	public const string ROOT_ELEMENT = "Skills";
	
	public const string SKILL_ELEMENT = "Skill";
	
	public const string GODSKILL_ELEMENT = "GodSkill";
	
	public const string SKILL_ID = "skillid";
	
	public const string FORMATION = "formation";
}

public enum SpaceTranslateReferenceType {
	NONE,
	SELF,
	SCENE,
}

public struct SpecialSkillsInfo {
	public const string ROOT_ELEMENT = "SpecialSkills";
	
	public const string SKILL_ELEMENT = "Skill";
	
	public const string SKILL_ID = "skillid";
	
	public const string LEVELUP_COST_ELEMENT = "LevelupCost";
	
	public const string LEVEL = "level";
	
	public const string NEED_MONEY = "needmoney";
	
	public const string NEED_SKILL_POINT = "needskillpoint";
	
	public const string NEED_PLAYER_LEVEL = "needplayerlevel";
}

public enum SystemType {
	XianShu = 0x1,
	HuaMo,
	FengMo,
	RenWu,
	JiangLi,
	Vip,
	LiaoTian,
	HuoDong,
	JiNeng,
	QiangHua,
	HaoYou,
	BangPai,
	XinFa,
	Shop,
	MailBox,
	NineSword,
}

public enum TakeTaskType {
	LEVELLIMIT,
	PRETASK,
	PLAYERTYPE,
	OPPOSEDTASK,
}

public struct TargetItemInfo {
	public uint TargetItemID;
	public uint Occupation;
}

/// <summary>
/// The members are declared in descending order, but the explicit values give AWARD_EXP 1,
/// AWARD_ITEM 2 and AWARD_MONEY 3. No member is 0.
/// </summary>
public enum TaskAwardType {
	AWARD_MONEY = 3,
	AWARD_ITEM = 2,
	AWARD_EXP = 1,
}

public enum TaskDialogueType {
	Take = 0x0,
	Progress,
	Complete,
	Max,
}

/// <summary>
/// MAX is 5, the number of task types before it.
/// </summary>
public enum TaskType {
	TT_GUIDE,
	TT_MAIN,
	TT_BRANCH,
	TT_DAILY,
	TT_CHALLENGE,
	MAX,
}

enum TeleGateState {
	OPEN,
	CLOSE,
}

public struct TimeStoreItem {
	public uint ItemID;
	public string ItemName;
	public uint ItemNum;
	public uint MoneyType;
	public uint ItemPrice;
}

/// <summary>
/// The buttons use bit values 1, 2, 4 and 8, with Show_None as 0, so they can be combined with |
/// and tested with &amp;. Without [Flags], ToString on a combination such as Btn_FangRu |
/// Btn_XieXia prints "3".
/// </summary>
public enum TipsButtonType {
	Btn_FangRu = 0x1,
	Btn_XieXia = 0x2,
	Btn_FenJie = 0x4,
	Show_None = 0x0,
	Show_Fangxia = 0x8,
}

public enum TipsType {
	General,
	MaterialAndXuanJing,
	GiftBag,
	PacketBag,
	GemBag,
	Drawing,
	SkillBook,
	SkillChapters,
	GemNotInset,
	GemDown,
	SpriteLock,
	SpriteUnlock,
	SpriteDown,
	HuaMoPart,
	HunShi,
	MGPART,
}

public struct TrackData
{
    public Vector3 EndPos;
    public Vector3 EndRotation;
    public float   FlyTime;
}

public enum TriggerAfterSequenceType
{
    NEVER,
    IF_REQUESTED,
    FORCE,
}


public enum TriggerSequenceType
{
    NEVER,
    IF_REQUESTED,
    IF_ALIVE,
    IF_TARGET_EXIST,
    FORCE,
}

public struct TurnUpCardAwardInfo 
{
    public Int32 AwardType;
    public Int32 MinCount;
    public Int32 MaxCount;
}

public struct VipGift {
	public uint id;
	public uint count;
	public uint occupation;
}

public struct VipPrivilege {
	public uint buyHp;
	public uint buyITree;
	public uint buyIHuaMo;
	public float dungeonExp;
	public float discount;
}

public enum VisibleInEntityViewState {
	VISIBLE,
	INVISIBLE,
}

public enum WeaponReason {
	SKILL,
	BUFF,
	SKILL_BEHAVE = SKILL,
}

/// <summary>
/// Reward is a struct holding a List, so copying a WorldInfo copies only the list reference and
/// both copies share one ItemList. WorldType here is a uint, not the WorldType enum, so it must be
/// cast for comparison.
/// </summary>
public struct WorldInfo {
	public uint WorldID;
	public uint WorldType;
	public int WorldLevel;
	public string WorldDifficulty;
	public string WorldName;
	public string WorldFile;
	public List<string> WorldFatherFile;
	public string DungeonDesc;
	public uint DungeonType;
	public bool IsHardMode;
	public uint OtherModeID;
	public Reward RewardInfo;
}

/// <summary>
/// TOWN is 0, DUNGEON is 1 and NONE is 2. An unset WorldType therefore reads as TOWN, not NONE.
/// </summary>
public enum WorldType {
	TOWN = 0x0,
	DUNGEON,
	NONE,
	// 另一种写法：主城
	NORMAL = TOWN,
	/// <summary>
	/// Every alias down to PVE equals TOWN (0), and WORLD_TYPE_NONE equals NONE (2). A switch
	/// cannot separate these names.
	/// </summary>
	HomeLand = TOWN,
	TOWN_NETGAME = TOWN,
	WORLD = TOWN,
	WORLD_TOWN = TOWN,
	TownWorld = TOWN,
	REAL_WORLD = TOWN,
	SERVER = TOWN,
	SCHOOL_PANDORA = TOWN,
	PVE = TOWN,
	WORLD_TYPE_NONE = NONE,
}

/// <summary>
/// All members are const, so their values are copied into calling code when it is compiled.
/// </summary>
public static class ZwNoviceGuidCommonDataDefine
 {
	public const int MAX_TASK_ID = 9999;

	public const float MAX_WAIT_GUID_TIME = 500f;

	public const uint FANPAI_GUIDE_ID = 1u;

	public const uint QIANGHUA_GUIDE_ID = 21u;

	public const uint XI_LIAN = 22u;

	public const uint SKILL_GUIDE_ID = 31u;

	public const uint PASSIVE_SKILL_GUIDE_ID = 33u;

	public const uint TIAOZHANMOHUN_GUIDE_ID = 41u;

	public const uint GEM_GUIDE_ID = 51u;

	public const uint XIANSHUTIAOZHAN_GUIDE_ID = 61u;

	public const uint HUA_MO_CHOU_QU = 43u;

	public const uint GOD_PEIYU_GUIDE_ID = 45u;

	public const uint HUAMO_GUIDE_ID = 46u;

	public const uint XINFA_GUIDE_ID = 71u;

	public const uint YUANLING_GUIDE_ID = 77u;

	/// <summary>
	/// RECOVER_ID and NEXT_ID are both 0, so they cannot be told apart by value.
	/// </summary>
	public const uint RECOVER_ID = 0u;

	public const uint NEXT_ID = 0u;

	/// <summary>
	/// The finished state is an int flag: 1 means finished and 0 means not finished.
	/// </summary>
	public const int SERVER_DATA_FINISH = 1;

	public const int SERVER_DATA_NOT_FINISH = 0;
}
}
