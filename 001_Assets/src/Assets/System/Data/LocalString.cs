/// <summary>
/// Every member without an explicit value is numbered one above the member before it. Moving,
/// inserting or removing a line therefore changes the integer value of every later member. That
/// matters wherever these values are stored, sent or compared as numbers.
/// </summary>
public enum LocalStringIndex
{
    /// <summary>
    /// Min is -1, one below the first real index at 0, so it can never be confused with a string
    /// entry.
    /// </summary>
    Min = -1,
    /// <summary>
    /// Numbering is pinned to start at 0 here. default(LocalStringIndex), and any field never
    /// assigned, equals this member, not Min or NONE.
    /// </summary>
    STR_TOUXIANG_LEVEL = 0,            //头像等級
    STR_GLOBAL_GOLD,                    //金元宝
    STR_GLOBAL_SILVER,                  //银两
    STR_GLOBAL_TiRE,                    //体力
    STR_GLOBAL_COIN,                    //铜币
    STR_GLOBAL_ENERGY,                  //龙气
    STR_GLOBAL_REALLY_SPIRIT,           //元灵
    STR_GLOBAL_EXP,                     //经验
    STR_GLOBAL_TEN_THOUSAND,            //万
    STR_GLOBAL_DAY,                     //天
    STR_GLOBAL_HOUR,                    //小时
    STR_GLOBAL_MINUTE,                  //分钟
    STR_GLOBAL_SECOND,                  //秒
    STR_GLOBAL_BEFORE,
    STR_GLOBAL_OPERATE_FAILURE,
    STR_GLOBAL_OCCUPATION_SHUSHI,       //书生
    STR_GLOBAL_OCCUPATION_CIKE,         //刺客
    STR_GLOBAL_OCCUPATION_JIANSHI,      //剑师
    //怪物话语
    //普通怪物话语
    STR_MONSTERWORDS_GUCHONG,           //古冲
    STR_MONSTERWORDS_GUIHUN,            //鬼魂
    STR_MONSTERWORDS_RDAOKE,            //妖狼刀客
    STR_MONSTERWORDS_RJIANKE,           //妖狼剑客
    STR_MONSTERWORDS_YIJIAOMENTU,       //异教门徒
    STR_MONSTERWORDS_RWUSENG,           //妖狼武僧
    STR_MONSTERWORDS_RGONGSHOU,         //妖狼弓手
    STR_MONSTERWORDS_RYAODAO,           //妖狼妖道
    STR_MONSTERWORDS_RNVJIANXIAN,       //妖狼女剑仙
    STR_MONSTERWORDS_XINGYUAN,          //幸缘
    STR_MONSTERWORDS_JIANGSHIZHANSHI,   //僵尸战士
    STR_MONSTERWORDS_KULOUGONGSHOU,     // 骷髅弓手
    STR_MONSTERWORDS_SHEYAO,            //蛇妖
    STR_MONSTERWORDS_MONV,              //魔女
    STR_MONSTERWORDS_DAOTONG,           //道童
    STR_MONSTERWORDS_TOUHUOSENG,        //投火僧
    STR_MONSTERWORDS_YAREN,             //哑人
    STR_MONSTERWORDS_SHUYAO,            //树妖
    STR_MONSTERWORDS_CANXINSHOUWEI,     //残心守卫

    //章节名称
    STR_CHAPTER_NAME_1,//第一章 醉里挑灯
    STR_CHAPTER_NAME_2,//第二章 峥嵘岁月
    STR_CHAPTER_NAME_3,//第三章 镇魂之战
    STR_CHAPTER_NAME_4,//第四章 英雄遗迹
    STR_CHAPTER_NAME_5,//第五章 生死无间修罗场
    STR_CHAPTER_NAME_6,//第六章 神战遗迹
    STR_CHAPTER_NAME_7,//第七章 乱世烽烟
    STR_CHAPTER_NAME_8,//第八章 剑破苍穹
    STR_CHAPTER_NAME_9,
    STR_CHAPTER_NAME_10,
    TT_MAIN,      //主线任务
    TT_BRANCH,    //支线任务
    TT_DAILY,     //日常任务
    TT_CHALLENGE, //寻宝任务
    //任务系统字符串                
    Take,               //领取
    Progress,           //进行
    Complete,           //完成
    ButtonName_TakeTask,//领取任务
    ButtonName_CompletedTask,//完成任务
    ButtonName_ActNow, //立即前往任务地点
    TAKE_TASK_CONDITION_NOTENOUGH,//领取此任务的条件没有满足           任务前置条件不够
    NO_TAKE_DUNGEON_TASK,       //不能领取副本任务提示语，只能从冒险界面领取副本任务
    TASK_COMPLETE_NOTICE,       //任务完成提示语
    TASK_TAKE_SUCCESS,          //任务领取成功提示语
    TASK_GET_REWARD,            //领取奖励提示语
    TASK_TAKEN_MAX,             //任务接取达到上限提示语
    UNKNOWN_ERROE,              //未知错误
    KITBAG_FULL,              //背包已满
    SELECT_DUNGEON_KITBAG_FULL,//副本背包已满
    DEPENDSKILL_NOT_ENOUGH,//技能前置条件不够
    DEPENDSKILL_NOT_UPGRADE,//前置技能需要升级
    PLAYERTYPE_NOT_ENOUGH,//职业不符
    BUYITEM_CURRENCY_NOT_ENOUGH,//购买物品时货币不足
    PANEL_OPEN_LEVEL_BEFORE,//等级等级之前开启
    LEVEL_STRING,           //等级
    UNLOCK_STRING,          //解锁
    OPEN_STRING,            //开启
    UPGRADE_NEED_EXP,//升级还需
    OBTAIN_EXP,//获得经验

    AWARD_ALREADY,          //已领取

    PLEASE_INPUT_KEY,       //请先输入激活码
    KEY_EXCHANGE_SUCCEED,   //激活码兑换成功
    KEY_EXCHANGE_FAIL,      //激活码兑换失败
    KEY_SAME_REGCODE,       //激活码已领取
    KEY_REGCODE_EXCEED,     //激活码已全部领完
    
    AWARD_CONDITION_NOTENOUGH,//奖励条件不够
    AWARD_SUCCESS,            //奖励领取成功
    AWARD_FAILD_KITBAG_FULL,  //奖励不能领取，物品栏已满，请整理
    AWARD_TAKE_NOTICE,        //装备领取成功

    LEVEL_FULL,                 //等级不够

    JUNIOR_SKILL_NOT_SYUDY,     //低级技能没有学习
    SKILL_HAS_SYUDIED,          //该技能已经学习
    STRENGTHEN_EQUIPMENT_LEVEL_NOT_ENOUGH,//装备等级不足 
    STRENGTHEN_EQUIPMENT_ONE_KEY,//是否一键强化
    STRENGTHEN_EQUIPMENT_MONEY_NOT_ENOUGH,//银两不足 
    STRENGTHEN_EQUIPMENT_INGOT_NOT_ENOUGH,//元宝不足 
    STRENGTHEN_TIME_CD,//强化冷却中 
    STRENGTHEN_SUCCESS,//强化成功 
    RESET_STRENGTHENCD,//清除强化CD
    SELECT_EQUIPMENT,//请选择装备 
    EXPAND_KITBAG_FAIL,//扩充格子不足 
    TIRE_NOT_ENOUGH,//体力不足 
    MOPUP_SUCCEED,//扫荡成功 
    TIRE_NOT_MOPUP,

    DUNGEON_FAILD,//闯关失败 

    EXTRACT_LIFE_TIMES,//次数没有了，航行令补一个吧 ！ ！ ！ 
    TIMES_NOT_ENOUGH,//次数不足 

    LEVEL_UP_NOTIFY_START,//恭喜你 当前等级为 
    LEVEL_UP_NOTIFY_END,//级 


    SKILL_NOT_FOUND, //没有找到技能
    LEVEL_NOT_ENOUGH,//等级不足
    MONEY_NOT_ENOUGH,//银两不足
    ATTAINMENTS_NOT_ENOUGH,//技能成就不足
    LEARNCD_NOT_ENOUGH,//修炼冷却中
    SKILL_ALREADY_EQUIPPED,//技能已装备
    EQUIP_CELL_FULL,//装备格子已满
    SKILL_NONE_LEARN,  //技能未学习
    SKILLCELL_NONE_UNLOCK,//该技能格子未解锁
    SKILL_NOT_ENOUGH,//技能不足
    SKILL_LEVEL_MAX,//法则级别已满
    X_LEVEL_RESONEFFECT,//开启X级共鸣效果
    HAVE_SAMETYPE_GEM,//已有相同心法的宝石
    POSITION_NOTENOUGH,//没有合适的装备位置
    RESONLEVEL_FULL,//共鸣等级已达最高 
    EQUIP_NOENOUGH,//装备不足
    GODEQUIP_NOENOUGH,//神装不足
    EQUIP_NOGEM, //装备上没有宝石
    GEMNUM_NOTENOUGH,//宝石数量不足以合成更高等级的宝石
    INPUT_SAME_GEM,//输入的宝石需与合成的宝石种类相同
    BAGPOSITION_NOTENOUGH,//背包清理空间不足
    UNLOCK_BAG,//是否立即解锁背包
    UNLOCK_BAG_AFTER,//稍后解锁背包
    UNLOCK_HOLE_2,//将消耗2个装备孔，是否
    UNLOCK_HOLE_3,//将消耗3个装备孔，是否
    UNLOCK_BAG_SUCCESS,//解锁背包成功

    GEMLEVEL_FULL,//心法已达最高级别
    MONEY_NOTENOUGH,//银两不足

    INGOT_NOTENOUGH,//元宝不足
    SILVER_NOTENOUGH,//银两不足



    STONE_SELL_NOTICE,//本物品不可进行出售处理
    GEM_ADD_EFFECT,//镶嵌宝石后的效果变化提示
    WHETHER_SELL,//您是否确认出售
    ADD_HARM_VALUE,//增加法则伤害
    REDUCE_HARM_VALUE,//减少法则伤害
    //转职
    SCHOOLTYPE_NOT_AGREE,//职业不符合
    LEVEL_NOT_AGREE,     //等级不符合
    VIPLEVEL_NOT_AGREE,  //VIP等级不符合
    COUNT_NOT_ENOUGH,	//数量不足
    BUY_SUCCESS,		//购买成功
    BUY_FAIL,			//购买失败
    //玩家属性
    level,				//等级
    exp,				//经验最大值
    strength,			//力量
    intellect,			//智力
    peerless,			//格斗
    hpmax,				//生命值
    curhp,				//当前生命
    phyatk,				//刚
    PHYATK_SHORT,       //刚(短)
    phydef,				//防
    PHYDEF_SHORT,       //防(短)
    magatk,				//柔
    MAGATK_SHORT,       //柔(短)
    magdef,				//御
    MAGDEF_SHORT,       //御(短)
    peeratk,			//神
    PEERATK_SHORT,      //神(短)
    peerdef,			//圣
    PEERDEF_SHORT,      //圣(短)
    erupt,				//暴击
    tenacity,			//坚韧
    penetration,		//穿透
    shield,				//护盾
    hit,				//命中
    jouk,				//闪避
    HP_INCREASE_SHORT,  //生命值(短)
    STRENLEVEL,         //强化等级
    LEVELUP_COST,       //升级需花费
    HP_INCREASE,        //生命加成
    SELL_PRICE,         //出售价格
    NEED_PLAYERTYPE,    //需求职业
    NEED_LEVEL,         //需求等级
    USE_LEVEL,          //使用等级

    skilltype,          //技能类型
    skillpeeratk_per,   //技能物攻系数
    skillfixpeeratk,    //技能固定物攻
    skillopenLv,        //开放等级
    skillUpgradeLv,     //升级等级
    SkillYuanShen,      //元神消耗
    skillDamage,        //技能伤害
    SkillEffect,        //技能效果
    SkillJueGongDesc,   //技能描述

    skillprf,           //技能confing中 preferredType  超越点

    ACTIVE_SKILL,       //主动
    PASSIVE_SKILL,      //被动
    PET_PASSIVE_SKILL,  //被动
    TRANSFER_SKILL,     //变身
    CLEAR_CD_NEED_BEFORE,//一个技能冷却中时，清除需要
    CLEAR_CD_NEED_AFTER, //清除需要
    LOGIN_SUCCESS,      //登录成功
    LOGIN_FAILURE,      //登录失败
    NO_ACCOUNT,         //账号不存在
    LOGIN_ERROR_PASSWORD,//密码错误
    ROLE_FULL,           //角色已满
    LOGIN_TIMEOUT,       //登陆超时重来一遍
    VERSION_ERROR,       //版本错误
    COMFIRM_DELETE_ROLE,
    ROLENAME_INVAILD,    //不能使用非法角色名称
    ROLENAME_EMPTY,      //角色名称不能为空
    ROLENAME_EXISTED,    //角色名称已经存在
    KICKED_BY_OTHER,//账号被其他人踢下线
    ROLENAME_ILLEGAL,    //含有非法字符

    //连接失败消息
    CONNECTION_FAILED,          //网络连接断开
    TERMINATE,                  //确定


    /// <summary>
    /// The note marks a {0} slot in this entry's text, so it needs one argument substituted before
    /// display.
    /// </summary>
    ELIMINATE_ENEMY_SIZE,//剿灭了 {0} 个精灵！
    IN_TIME,//恭喜！
    ARRIVE_SPIRIT_SUCCESS,//收服精灵成功！
    ARRIVE_SPIRIT_FAILURE,//已到达精灵最大数量，无法收服！
    ONEKEY_SPIRIT_SUCCESS,//一键收服精灵成功！
    ONEKEY_SPIRIT_FAILURE,//当前精灵达到上限，无法进行一键收服！
    ONEKEY_SPIRIT_FAILURE_BAG_FULL,//精灵背包已满，无法一键收服！
    SELL_SPIRIT_FAILURE,//精灵未锁定，无法出售！
    PICK_SPIRIT_FAILURE,//精灵已锁定，无法出售！
    DEVOUR_SUCCESS,//吞噬精灵成功！
    DEVOUR_FAILURE,//吞噬精灵失败！
    DEVOUR_HINT,//恭喜你获得如下灵犀石圣水结晶！
    SPIRIT_BAG_FULL,//精灵背包已满！
    SPIRIT_CACHE_BAG_FULL,//精灵在背包已满！
    /// <summary>
    /// Like ELIMINATE_ENEMY_SIZE, this entry is noted with a {0} slot for the count.
    /// </summary>
    INGOT_STAR_CONSUME,//将消耗 {0} 个精灵结晶，是否进行元宝加星？
    XIANWENG_ALREADY_EXIST,//不能领取以装备的仙翁精灵！
    SINGLE_SELL,//请选择精灵！
    SINGLE_PICK,//请选择精灵！
    SINGLE_SPIRIT_FRAGMENT,//请选择精灵进行圣骨合成！
    EXCHANGE_SPIRIT_SUCCESS,//精灵交换成功！
    EXCHANGE_SPIRIT_FAILURE,//精灵交换失败！
    ONEKEY_BLEND_CONFIRM,//将消耗 {0} 个圣骨结晶，是否进行补星？
    ONEKEY_BLEND_SUCCESS,//一键补星成功！
    ONEKEY_BLEND_FAILURE,//圣骨结晶不足，无法补星！
    EQUIP_SPIRIT_SUCCESS,//精灵装备成功！
    EQUIP_SPIRIT_FAILURE,//精灵装备失败！
    SPIRIT_EQUIP_CELL_FULL,//精灵装备栏已满
    SPIRIT_EQUIP_CANNOT,//精灵装备栏开启等级不足
    SPIRIT_LOCK_STATE,//精灵进入锁定状态！
    SPIRIT_LOCK_BUTTON_TEXT,//锁定
    SPIRIT_UNLOCK_BUTTON_TEXT,//解锁
    SPIRIT_SELL_NOTICE,//该精灵不可出售！

    SPIRIT_LEVEL_LIMIT_NOTICE,//灵犀石等级不可超过主人等级！
    SPIRIT_EQUIP_MG_FAILED,//精灵装备格子未开启，无法进行炼魔！
    MG_FRAMENT_NOT_ENOUGH,//碎片数量不足，无法进行重铸！
    MG_OPER_TOO_MUCH,//重铸次数已达最大
    MG_DECOMPOSE_EQUIPED_NOT,//已装备的魔根不可以分解！
    MG_DECOMPOSE_BAGFULL_NOT,//魔根背包已满，无法进行炼魔！
    MG_DECOMPOSE_NOTICE,//魔根不可分解！
    MG_ALREADY_EQUIPPED_NOT,//该魔根已装备！
    MG_REFRESH_MONEY_NOT,//银两不足，无法进行洗练！
    MG_REFRESH_GOLD_NOT,//元宝不足，无法进行洗练！
    MG_REFRESH_NOTICE,//中级洗练可修改魔根属性，是否进行洗练？
    MG_REMOVE_TIMES_NOT,//神游令不足，无法进行打坐！
    MG_REMOVE_MONEY_NOT,//银两不足，无法进行打坐！
    MG_REMOVE_NOTICE,//魔根分离时保留洗练数值，是否进行分离？
    MG_EXTRACT_NOTICE1,//进入副本需消耗魔根，是否进行抽取？
    MG_CHALLENGE_BAGFULL_NOT,//魔根背包已满，无法挑战魔神！
    MG_CHALLENGE_NOTICE1,//挑战消耗神游令，是否进行挑战？
    MG_CHALLENGE_NOTICE2,//神游令不足，是否                                  获得神游令
    MG_GATHER_NOTEQUIPED_NOT,//未装备任何魔根，无法赤炼！
    MG_GATHER_UNLOCK_NOT,//未解除绑定的魔根不可以赤炼！
    MG_GATHER_BAGFULL_NOT,//魔根背包已满，无法赤炼
    MG_GATHER_NOTICE1,//赤炼后魔根将解除绑定，是否进行赤炼？
    MG_INHERIT_BEEMPTY_NOT,//请装备魔根，然后进行转移！
    MG_INHERIT_MONEY_NOT,//银两不足，无法进行转移！
    MG_INHERIT_NOTICE1,//转移魔根属性将消耗银两，是否进行属性转移？
    MG_CHALLENGE_FAILED, //挑战失败
    MG_CHALLENGE_WON,    //挑战胜利
    MG_LEVEL_LIMIT_NOTICE,    //公子等级不足，无法开启炼魔！卸下魔星后方可开启！
    MG_TAKEOFF_BAGFULL_NOT,   //魔根背包已满，无法卸下魔根！
    MG_PROMOTE_WON,           //晋升魔根成功
    MG_PROMOTE_FAILED,        //魔根晋升失败
    MG_QUALITYUPGRADE_COUNT_NOT,  //今日晋升次数已用尽！历练令和短剑可延长时间。
    MG_QUALITYUPGRADE_EXPMAX_NOT, //经验满，无法晋升！夺程析手可穿越世界~
    MG_UPGRADE_COUNT_NOT,        //今日升级次数已用尽！
    MG_UPGRADE_MAXLEVEL_NOT,     //等级已满，无法升级！
    MG_UPGRADE_EQUAL_NOT,        //魔根品阶回退时，需相同等级结晶，否则按公子等级同级结晶返还魔根经验，是否回退？
    MG_UPGRADE_MONTY_NOT,        //银两不足，不可执行回退！
    MG_AOTU_PUTIN_FAILED,        //当前槽位不符合魔根的穴位！
    MG_HUOQU_GATHER,            //获取赤炼令
    MG_HUOQU_CHALLENGE,         //获取神游令
    MG_HUOQU_NOTICE1,           //魔根不可进行冶炼赤炼处理，赤炼可产出魔根逆天夺程析，不重铸洗练随机魔属性分配的魔根，确定赤炼？
    MG_XINXI_CHUANCHENG_WON ,    //魔根转移成功！
    MG_EXIT_NOTICE,              //挑战中退出将导致本次挑战失败，是否退出？
    MG_REMOVE_SILVER_NOT,        //银两不足！
    MG_REMOVE_GOLD_NOT,          //元宝不足！
    MG_REMOVE_NOTICE_GOLD,       //分离魔根将消耗元宝，是否继续分离？
    MG_REMOVE_NOTICE_SILVER,     //分离魔根将消耗银两，是否继续分离？
    MG_TAKEOFF_YUANLING_NOT,     //元灵背包已满，无法卸下魔星！
    /// <summary>
    /// The note shows %s style markers rather than {0}, so whatever fills this entry has to use
    /// that marker style.
    /// </summary>
    MG_QUALITY_VALUE_FORMAT,     //[a2e3ed]%s[fdf9ea]         
    MG_LIANMO_LEVEL_LIMIT,       //当前魔星格子所开启的等级大于公子等级，无法镶嵌魔根！
    MG_LIANMO_NIL_TODEMON,       //开启后可在本魔星装备魔根
    MG_HIGH_LEVEL_REFRESH_NOTICE,             //已选魔根内包含高品魔属性##n4是否回退？

    MG_PLEASE_SELECT_NOTICE,     //请先选择魔根！
    MG_UNEQUIPPED_NOTICE,        //魔根既不在魔星上，存在公子背包，且并未进行抱元守真操作！
    MG_NOT_UPGRADE_NOTICE,       //魔根并未进行抱元守真操作！
    MG_NOT_QUALITY_NOTICE,       //魔根已回退至最低品阶！
    
    /*元灵*/
    WHITE_TIN,               //白锡 
    BRONZE,                  //青铜 
    WROUGHT_IRON,            //熟铁 
    STAINLESS_STEEL,         //精钢 
    STERLING_SILVER,         //纯银 
    GOLD,                    //黄金 
    KING_KONG,               //金刚 
    /// <summary>
    /// Counting from 0 at STR_TOUXIANG_LEVEL, this member comes out at 306 by implicit numbering.
    /// </summary>
    METEORITE_CRYSTAL,       //陨石结晶

    /*执仙树*/
    ITREE_NO_PROFIT = 307,       //尚无收益 
    ITREE_UNDER_ATTACK,      //正在遭到攻击 
    ITREE_INSUFFICIENT_TITLE,//公子等级不足 
    ITREE_INSUFFICIENT_ENERGY,//龙气不足 
    ITREE_UPGRADE_COMFIRM,   //是否消耗<color=#FF2D27>50万银两</color>提
    ITREE_PURCHASE_CHALLENGE,//购买1次挑战次数，是否消耗 
    ITREE_DEVOID_OF_CHALLENGE, //挑战次数为空       购买 
    ITREE_CANCEL_PROTECT,    //取消保护 
    /// <summary>
    /// MINITE is a member of its own, separate from STR_GLOBAL_MINUTE near the top, with a
    /// different number.
    /// </summary>
    MINITE,  //分钟 
    ITREE_CANT_REVENGE,  //今日次数已达上限 
    ITREE_LOSS,  //损失 
    ITREE_GAIN,  //获得 

    FD_STRONG,  //强 
    FD_CENTER,  //中
    FD_WEAK,    //弱

    FD_SLIVER_NOT_ENOUGH_RETURN_TO_TOWN, 
    FD_SLIVER_NOT_ENOUGH, 
    FD_LITTLE_GOLD,  
    FD_GOLD_AMOUNT,  
    FD_LITTLE_EXP,   
    FD_EXP_AMOUNT,    
    FD_LITTLE_SKILLPOINT, 
    FD_SKILLPOINT_AMOUNT, 
    FD_LITTLE_INGOT,     
    FD_INGOT_AMOUNT,      
    FD_POINT,
    MG_HUOQU_REFRESH_ERROR,

    /*end*/
    NONE,    //无
    SPRITE_LEVEL,
    SPRITE_EXP,
    USE_SKILLCANJUAN,
    USE_SKILLBOOK_FIRST,
    USE_SKILLBOOK_SECOND,

    SCHOOLTYPE_NOT_ENOUGH,
    USELEVEL_LIMIT,

    SELL_ITEM_NOTICE,            //销售物品

    /*锻造*/
    DRAWING_NOT_LIVE, 
    MATERIAL_NOT_ENOUGH,
    FIRST_SELECT_METERIAL,
    LEVEL_NOTENOUGH_CANNOT_BUILD,
    DUNGEON_NOT_OPEN,
    OBTAIN_DRAWING,
    OBTAIN_EQUIP,
    OBTAIN_SKILL,

    OBTAIN_ONE_SKILL,
    OBTAIN_ONE_DRAWING,
    OBTAIN_ONE_EQUIP,
    CLEAR_CD,           //清除CD

    /*仙魔合战*/
    /*活动开启/未开启/结束提示*/
    NOT_START_BOSS,
    START_GUILD_BOSS_DUNGEON,

    DAMAGE_TO_BOSS,   //对BOSS造成伤害：
    GUILD_BOSS_REWARD, //数值结算完毕，恭喜获得
    GUILD_BOSS_RANKING, //伤奶减插排行榜

    /*仙盟*/
    GUILD_OPEN_LEVEL_LIMIT,  //等级不够，无法开启仙盟
    GUILD_OPEN_FUNCTION_LIMIT,  //公子等级到15即可开启此功能

    GUILD_CREATE_NONAME_NOTICE, //请输入仙盟名称
    GUILD_APPLY_RESIBMIT_NOTICE, //已申请此仙盟，请勿重复递交
    GUILD_OPT_NOSELECTED_NOTICE, //选择无
    GUILD_OPT_NONOMAIL_NOTICE, //选择无无无，取消！
    /// <summary>
    /// This entry is noted with three %s markers, so all three values must be supplied in order.
    /// </summary>
    GUILD_OPT_NEEDNOMAIL_NOTICE, //是否委任%s为%s，您会失去%s权限！###1选择闲人并点确认，比如刚刚从护法降到闲人
    GUILD_OPT_ASSISTANT_COUNT_LIMIT, //护法人数已达上限
    GUILD_OPT_KICK_LEADER_ERROR, //踢出仙梦
    GUILD_OPT_KICK_SAMEPOST_ERROR, //操作对象职务权限不足

    GUILD_NOSELECTED_SKILL, //请选择需升级的玄雷技能
    GUILD_MAXLEVEL_SKILL, //皇城可学习技能
    GUILD_SKILLMAXLEVEL_FORGUILD, //皇城技能已满，学习其他技能吧！
    GUILD_UPGRADE_MGSKILL_SUCCEED,//升级技能成功
    GUILD_REPRAY_TODAY,  //今日已重建皇城
    GUILD_OPEN_SUCCEED, //恭喜开启皇城修炼
    GUILD_SEARCH_NOTExIST,//仙逆界中不存在该仙盟
    GUILD_SEARCH_ENTERNAME, //请输入需查找的仙盟名称
    GUILD_JOIN_SUBMITEDAPPLY, //是否确定递交已选仙盟之申请？加入后将取消现有所有申请。

    GUILD_JOIN_NOTSELECTGUILD, //请先选择需加入的仙盟

    GUILD_CREATE_NONAME, //请先输入仙盟名称
    GUILD_CREATE_NOTNAME, //请输入如沐春风的名字
    GUILD_CREATE_RENAME, //请重新输入仙盟名

    GUILD_CREATE_ERROR, //抱歉，该仙盟已存在
    GUILD_SIGN_REPEAT, //已重复职位
    GUILD_DISBAND_NOTICE, //是否创建新仙盟以取消解散？
    GUILD_DISBAND_AGAINNOTICE, //是否确认再次解散皇城
    GUILD_APPLY_SUBMITTED, //申请已递交，等待处理
    GUILD_PROCESSING_WAIT, //正在处理，请稍等
    GUILD_CREATE_SUCCEED, //仙盟成立！
    GUILD_OPERATE_PORTECTED, //对方已被齐心玉保护，无法操作！
    GUILD_APPLY_DEFEND, //不接受申请！
    GUILD_APPLY_INGUILD, //已加入仙盟
    GUILD_APPLY_NOROLE, //对方繁花乱眼
    GUILD_OPERATE_NOT_HAVE_RIGHT, //无权操作

    GUILD_LEAVE_LEADER_NO, //仙梦不可退会哦~
    GUILD_UPGRADE_MAXLEVEL, //皇城：格局已开，无法继续升级！
    GUILD_UPGRADEMG_MAXLEVEL,//技能已满，无法升级

    GUILD_HEADCOUNT_FULL, //仙盟人数已满
    GUILD_TREASURE_NOTENOUGH, //皇城秘境不足，无法建设皇城
    GUILD_ASSiSTANT_FULL, //护法已满

    GUILD_RESOURCE_NOTENOUGH, //供奉资源不足
    GUILD_ALREADY_PRAYED, // 当前仙盟已被上供
    GUILD_NOTICE_DEFAULT_LEADER,// 在此随意修改，但不要骂人
    GUILD_NOTICE_DEFAULT_NORMAL,// 仙盟，仙盟还是仙盟
    GUILD_OPEN_GUILD_NOTICE, // 已开放仙盟，可查找喜爱仙盟加入。也可自创一个

    GUILD_UPGRADE_TREASURE_NOT, // 升级资源不足
    GUILD_MGUPGRADE_TREASURE_NOT, // 升级技能，技能书与皇宫神器不足
    GUILD_MGSKILLUPGRADE_CONTRIBUTE_NOT, // 升级神器，皇城贡献不足
    /// <summary>
    /// This entry is noted with two %s markers, filled in order.
    /// </summary>
    GUILD_PRAY_NOTICE_TEMPLATE,  //%s上供了%s，为本仙盟积累发展史的厚重感。
    GUILD_MEMBER_STATE_ONLINE, //灵魂在线
    GUILD_KICK_MEMBER_PROTECT, //目标齐心玉未生效，无法踢除
    GUILD_JION_NOTICE_NOTSELECTED, //选择无含义，请选择要加入的仙盟
    GUILD_CREATE_NOTICE_MONEY,  //创建需要XX元宝，请问是否创建？ **创建公会##XXX
    GUILD_CREATE_NAME_NOT, //名称不可用
    GUILD_CHANGE_LEADER_NOTICE, //是否真的确定移交会长？你会掉到闲人
    GUILD_LEAVE_NOTICE, //不是真的退会了
    GUILD_KICKMEMBER_ERROR_LEADER_ASSISTANT, //只有会长/护法可以踢人
    GUILD_MEMBER_COUNT_CONTENT, //公会人数过少，意味着更容易凉
    GUILD_MEMBER_COUNT_FULL, //仙盟人数已满
    /*end*/

    /*仙逆排行榜*/

    DATATYPE_1,//金钱
    DATATYPE_2,//等级
    DATATYPE_3,//战力
    DATATYPE_4,//雷尊妖神
    DATATYPE_5,//幻魔秘境
    DATATYPE_6,//冒险

    /// <summary>
    /// RANKING_01 to RANKING_06 are consecutive in the same way. So are the RANKING_Two_* and
    /// RANKING_STTRIBUTE_* rows below, six members each.
    /// </summary>
    RANKING_01,//领取成功    收到金钱成就奖励，不要%s了啊
    RANKING_02,//已领取    别%s了
    RANKING_03,//未完成/已领取
    RANKING_04,//要%s了么，乐天派
    RANKING_05,//领取成功    断代排行
    RANKING_06,//已领取    仅开服首日计算
    /*第二排*/
    RANKING_Two_01,//第%s名    段%s或者%s
    RANKING_Two_02,//第%s名    公子%s或者%s
    RANKING_Two_03,//第%s级    神仙%s或者%s
    RANKING_Two_04,//第%s级    公子%s或者%s
    RANKING_Two_05,//第%s级    断代%s或者%s
    RANKING_Two_06,//第%s级    章节%s
    /*第三排*/
    RANKING_STTRIBUTE_01,//占全服%s%    数量除以总服总人数##F表示数值是浮点而非int，需要#.##&化##n20值代表皇城额次数战力是服内排名
    RANKING_STTRIBUTE_02,//战力碾压%s%    取百分比
    RANKING_STTRIBUTE_03,//战力屠掉%s%
    RANKING_STTRIBUTE_04,//属性拉低%s%
    RANKING_STTRIBUTE_05,//属性搞烂%s%
    RANKING_STTRIBUTE_06,//属性灰飞%s%
    /*第四排*/
    SORRY_NOT_IN_RANKING,//抱歉，未上排行榜##n7标题本身
    NOT_IN_RANKING,//暂无上榜玩家##n7奖励具体内容
    MY_RANKING,//我的排名：

    /*end*/

    TIRE_NOTICE,   //#count 点击此按钮，可花费 #price 银两购买#ConfigTiRE

    TIRE_BUY_SUCCESS,//体力购买成功
    TIRE_FAILED_NO_SILVER, //体力购买失败，没有足够的银两
    TIRE_FAILED_MAX_COUNT,  //体力购买失败，购买次数已达上限

    FRIEND_COUNT_LIMIT,        //好友已达上限
    REMOVE_FRIEND,             //您确定要删除该好友
    NOTONLINE_CANNOTCHAT,      //您选择的好友不在线，不能聊天
    CANNOT_ADDSELF,            //不能添加自己为好友
    INPUT_FRIEND_NAME,         //请输入要查询的昵称
    ADDFRIEND_FAIL,            //添加好友失败
    PLAYER_NOTLIVE,            //该玩家不存在
    PLAYER_NOTONLINE,          //该玩家不在线
    PLAYER_ISYOUR_FRIEND,      //该玩家已是你的好友
    ADDFRIEND_SUCCESS,         //添加好友成功
    DELETEFRIEND_FAIL,         //删除好友失败
    DELETEFRIEND_SUCCESS,      //删除好友成功
    REFER_FAIL,                //查询失败

    FRIEND_OPEN_LEVEL_NOTICE,//好友系统在等级达到30级后开启

    GOD_DENGJI_MAN,  //已满级
    GOD_OPEN_NOTICE_NONMG,//请先装备一枚魔根，才能进行神装升级

    USESKILLBOOK_STUDYSKILL,//消耗技能书学习技能
    USESILVER_ADDSUCCESSRATE,//消耗银两增加成功率
    USUCCESSRATE_MAX          ,//已达到该次升级成功概率上限
    ITEMCOUNT_NOT_ENOUGH,//物品不足,强化失败
    GODANIMA_MAX             ,//您的神瑞兽已达到最高等级
    GODANIMA_NOTENOUGH       ,//神兽包不足，无法进行抱元守真
    GODLEVEL_MAX             ,//等级已满，无法升级
    GODLEVEL_MAX_NOZHULING   ,//<color=#cfc2de>\n#type销魂枪等级达到#level级后开放
    GODLEVEL_MAX_NOADDRATE   ,//<color=#cfc2de>\n#type销魂枪等级达到#level级后开放
    ATTRIBUTE_MAX_CANNOTPEIYU,//您所洗练的武器已无法进行培育
    SELECT_PEIYU_TYPE,//请选择神兽类型进行培育
    PRACTICE_SUCCESS ,//离神枪神技习练成功
    PRACTICE_FAIL,//离神枪神技习练失败
    CLICK_SOFAST,//点击过快，请重新点击

    SKILLLVL_CANT_GODLVL,//神技等级需小于武器
    CHALLENGE_TIMES_NOT_GOD,//挑战次数用尽，前往充值抽取角色扩充！##N11寰剑终式
    EXTRACT_TIMES_NOT_GOD,//抽取次数用尽，前往充值抽取角色扩充！##N11寰剑终式
    PLEASE_EXTRACT_NOT_GOD,//请至少抽取一位公子入局，方可开启！##N11寰剑终式
    DEMON_DECOMPOST_NOTICE,//已选中神剑#count柄，将获得#number份碎片，是否进行分解？
    DEMON_EXCHANGE_NOTICE,//消耗#count元宝，是否兑换#itemnum个神装碎片
    DEMON_EXCHANGE_CANNOT,//一键兑换次数已达上限
    DEMON_EXTRACT_TIME,//本次游戏剩余抽取次数#number次
    DEMON_EXTRACT_NOTICE,//是否消耗#count个抽取卡进行幻魔寻宝
    DEMON_PART_UPPER_LIMIT_NOTICE,//幻魔神碎片数量已达上限，是否继续寻宝

    /// <summary>
    /// These three are separate from the STR_GLOBAL_OCCUPATION_* members near the top and carry
    /// different numbers.
    /// </summary>
    ALCHEMIST,
    ASSASSIN,
    FENCER,

    ALLSCHOOLTYPE_CAN_USE,//每个职业均可装备
    MAG_CAN_USE,//全职业可装备
    EQUIPMENT_PROPERTIES,//装备属性

    CHAT_MODE_WORLD,    //世界频道
    CHAT_MODE_GUILD,    //仙盟频道
    CHAT_MODE_PRIVATE,  //私聊频道
    CHAT_MODE_CITY,     //同屏聊天
	CHAT_FIREND_ADD,    //设置百变通讯录
	CHAT_FIREND_DEL,    //解除百变通讯录
	CHAT_FRIEND_,       // 你已

    CHAT_NO_GUILD,//暂无仙盟
    CHAT_NO_PRIVATE,//暂无私聊对象
    CHAT_CANNOT_WITH_SELF,//不能和自己聊天
    CHAT_NO_BODY,//暂无聊天对象
    CHAT_NO_CHAT_CONTENT,//请输入聊天内容
    CHAT_NO_NAME,//请输入玩家名

    PLEASE_ACTIVE,//请先激活
    PLEASE_CHOOSE_REFINING_EQUIP,//请选择炼魂武器
    PLEASE_CHOOSE_PRECISEREFINING_EQUIP,//请选择精炼1至3位置
    PLEASE_CHOOSE_PRECISEREFINING_OR_REFINING_EQUIP,//请选择炼魂武器或者精炼装备
    MONEY_EMTY,//银两不足！
    GOLD_EMTY,//元宝不足！
    FULL,//已达最大阶段
    CAN_NOT_LOCK,//该属性还未激活！
    NOT_ACTIVE,//未激活
    REFINING_DATA,//炼魂属性加成
    ACTIVE_SECOND_DATA_COST,//第二领悟花费
    ACTIVE_THIRST_DATA_COST,//第三领悟花费

    /// <summary>
    /// The *_NOTENOUGH members from here to QUICK_BUY_TYPE_NOT_ENOUGH follow one after another with
    /// no explicit values. They stay consecutive only as long as no member is placed between them.
    /// </summary>
    BLUEXUANJING_NOTENOUGH,//神品玄晶不足
    GREENXUANJING_NOTENOUGH,//榜上玄晶不足
    PURPLEXUANJING_NOTENOUGH,//精品玄晶不足
    WHITEXUANJING_NOTENOUGH,//良品玄晶不足
    ORANGEXUANJING_NOTENOUGH,//极品玄晶不足
    WHITE_HUNSHI_NOTENOUGH,//白品魂石不足
    GREEN_HUNSHI_NOTENOUGH , //绿品魂石不足
    BLUE_HUNSHI_NOTENOUGH, //蓝品魂石不足
    PURPLE_HUNSHI_NOTENOUGH, //紫品魂石不足
    ORANGE_HUNSHI_NOTENOUGH,//橙品魂石不足
    MONEY_NOTENOUGH_OPENQUICKSHOP,//银两不足无法激活属性，是否开启快速购买
    SKILLPOINT_NOTENOUGH_OPENQUICKSHOP,//天冢宝图不足无法激活属性，是否开启快速购买
    ZHENYUAN_NOTENOUGH_OPENQUICKSHOP,//玄元不足无法激活属性，是否开启快速购买
    WHETHER_BUY_RES,//本次购买需#count，是否立即购买？
    WHETHER_BUY_MONEY,//您是否要购买1000银两
    WHETHER_BUY_SKILLPOINT,//您是否要购买10天冢宝图
    WHETHER_BUY_BLUEXUANJING,//您是否要购买1个神品玄晶
    WHETHER_BUY_GREENXUANJING,//您是否要购买1个榜上玄晶
    WHETHER_BUY_PURPLEXUANJING,//您是否要购买1个精品玄晶
    WHETHER_BUY_WHITEXUANJING,//您是否要购买1个良品玄晶
    WHETHER_BUY_ZHENYUAN,//您是否要购买10玄元
    QUICK_BUY_TYPE_NOT_ENOUGH,//快速购买类型错误
    /*end*/

    GODSYS_OPEN_LVL,//御剑系统等级达到40级开启
    STRENGTHSYS_OPEN_LVL,//强化系统等级达到30级开启
    GEMSYS_OPEN_LVL,//宝石系统等级达到30级开启
    XINFASYS_OPEN_LVL,//雷尊等级达到20级开启
    XINFASYS_XIULIAN_LVL,//雷尊等级达到20级开启
    XINFASYS_JINGXIU_LVL,//雷尊等级达到25级开启
    XINFASYS_XIULIAN_SUCCEED,//修炼成功，法术等级提升。
    XINFASYS_XIULIAN_FAILD,//修炼失败，法术等级未提升。
    XINFASYS_JINGXIU_SUCCEED,//剑意初生，剑意等级提升。
    XINFASYS_JINGXIU_FAILD,//心意未澄，剑意等级未提升。
    XILIANSYS_OPEN_LVL,//洗练系统等级达到30级开启
    RESDUNGEON_OPEN_LVL,//达到等级即可进入资源副本
    IMMORTALTREESYS_OPEN_LVL,//公子等级到达25级即可开放本功能
    EXP_DUNGEON_LVL,//次数还有剩余，今日该时间内仅可进入一次，否则将会异常
    SKILLPOINT_DUNGEON_LVL,//公子等达25级后可进入副本
    SILVER_DUNGEON_LVL,//公子等级已达15级，开启首次银两副本
    RES_LVL_NOTENOUGH,//等级未达到资源副本开启条件，无法进入副本
    SURE_ENTER_RESDUNGEON,//是否消耗#value点体力进入资源副本
    TODAYCOUNT_NOTENOUGH,//当前副本今日剩余进入次数为0
    VIP_BUY_GOLD,//可消耗#value元宝进行购买
    VIP_DRAW_GIFT,//领取VIP#value级礼包
    VIP_GIFT_DREW,//VIP礼包已领取
    VIP_GIFT_UNDONE,//本级VIP礼包尚未完成
    AWARD_FAILD_GEM_KITBAG_FULL,//奖励不能领取，宝石背包已满，请整理
    AWARD_FAILD_SPIRIT_KITBAG_FULL,//奖励不能领取，灵犀石背包已满，请整理
    AWARD_FAILD_HUAMO_PART_KITBAG_FULL,//奖励不能领取，幻魔神背包已满，请整理
	GAIN_NOTICE_FORMAT,//获得#itemname
    TURN_CARD_COST,//您是否要消耗#cost%s来重置幻翻牌？
    ANY_WHITE_CARD,//白级蓝牌
    SAME_PHASE_CARD,//同阶套牌
    ALL_PHASE_CARD,//全阶套牌
    CARD_NOT_ENOUGH,//幻翻牌数量不足，无法重置
    BAG_SPACE_NOT_ENOUGH,//幻魔神背包已满，无法领取
    BE_OR_NOT_SELL_ALL_CARD,//点卡不能购买多张幻翻牌。点击确认开启一键出售，点卡购买的翻牌将自动出售。
    NO_CARD_TO_SELL,//无可出售的幻翻牌
    REWARD_TYPE_1,//散财模式
    REWARD_TYPE_2,//蓝钻双倍模式
    REWARD_TYPE_3,//黄钻双倍模式
	REWARD_TYPE_4,//VIP双倍模式。
    QUIT_GAME,//退出游戏

	BUILD_SUCCESS,//建筑成功
    XIEXIA_SUCCESS,//卸下
    XIANGQIAN_SUCCESS,//镶嵌成功 
    OPEN_SUCCESS,//开启神器第四属性
    GONGMING_SUCCESS,//共鸣成功
    CHUSHOU_SUCCESS,//出售
    DUIHUAN_SUCCESS,//兑换
	GOD_XUANJING_NOTENOUGH,//开传国印玺将消耗神品玄晶如果不足将用极品玄晶抵消。

    /// <summary>
    /// The KR_* members run in one unbroken sequence from KR_UNKNOWN to
    /// KR_ACCOUNT_NORMAL_STATE_TIMEOUT. Inserting a member inside the run changes the value of
    /// every later KR_* member.
    /// </summary>
    KR_UNKNOWN,               //未知错误
    KR_TIMEOUT,               //登陆超时
    KR_RELOGIN,               //该角色已登录
    KR_CHEAT,                 //作弊被踢
    KR_SERVER_FAIL,           //服务器出现异常，请重新登录
    KR_HEART_BEAT,            //网络状态不稳定，请重新登录
    KR_GMTOOL,                //您的角色已被踢下线
    KR_SERVER_FULL,           //服务器爆满
    KR_GM_FREEZE,             //角色已被冻结
    KR_TAKE_OVER_ACCOUNT,     //账号在其他地方登陆
    KR_DELETE_ROLE,            //角色已删除
    KR_HEART_SPEED_ABNORMAL,       //加速器（变速齿轮、游戏加速器），并且禁止充值
    KR_SERVER_CLOSE,          //服务器维护
    KR_CHANGE_SCENE_ERROR,    //切换场景异常
    KR_INFORM_DATA_ADD_AUCTION_TIMEOUT,//商会物品上架超时
    KR_ILLEGALITY_DESTROY_SWSRPLAYER,	//非法角色被摧毁
    KR_ORDER_CHECK_WRONG,				//检测订单出错
    KR_CONNECTED_STATE_TIMEOUT,		//处于连接状态超时
    KR_ACCOUNT_NORMAL_STATE_TIMEOUT,	//处于登陆状态的时间超时了
    COMBAT_POWER,                   //战力
    REMAIN_CHALLENGE_COUNT,//今日剩余挑战次数
    NINE_SWORD_SCORE,//九剑积分
    REFRESH,//是否刷新为全新的对手（消耗九剑积分）
    REFRESH_TIME_LIMIT,//本次刷新不消耗九剑积分，今日剩余免费刷新次数为0
    CHALLENGE_COUNT_LIMIT,//今日剩余挑战次数为0
    NEED_SCORE,//#number积分
    SCORE_NOT_ENOUGH,//九剑积分不足
    SCORE_EXCHANGE_ZHENYUAN,//将消耗#number积分兑换#number玄元
    SCORE_EXCHANGE_ITEM,//将消耗#number积分兑换#itemname
    REFRESH_TISHI,//将消耗#number积分刷新对手
    TAKE_SANSHA_REWARD,//获得三杀奖励宝箱，请及时领取！否则24小时后系统会自动为你领取！

    OPPONENT_ALREADY_DIE,//对手已死亡，挑战结束

    COMMON_KITBAG_FULL,//玩家背包已满！
    GEM_KITBAG_FULL,//宝石包已满！
    YUANLING_KITBAG_FULL,//元灵背包已满！
    YUANLING_KITBAG_CACHE_FULL,//元灵临时背包已满！
    HUAMO_PART_KITBAG_FULL,//幻魔神背包已满！
    MOCHONG_PART_KITBAG_FULL,//魔根包已满！

    HUODONG_HOT_TISHI,//活跃！
    SERVERSTATE_MAINTENANCE,//维护(系统维护中)
    SERVERSTATE_LEISURE,//舒畅
    SERVERSTATE_ROWD,//繁忙(较为拥挤)
    SERVERSTATE_FULL,//爆满
    JIANG_LI_WEI_DA_CHENG,//奖励未达成
    GUILD_NOTICE_DEFAULT,//帮派默认公告
    GUILD_NOTICE_EMPTY,//帮派公告为空
    /// <summary>
    /// MAX has no explicit value, so it is always one above the last real entry. Members start at 0
    /// and the pinned 307 leaves no gap, so its value equals the number of string entries listed
    /// above it. New entries belong above this line for that count to stay true.
    /// </summary>
    MAX,//字符串数量

    /// <summary>
    /// Max is a fixed literal and does not move when entries are added. MAX is the member that
    /// follows the list. Max is also lower than MAX, so it shares its value with one of the
    /// ordinary entries.
    /// </summary>
    Max = 635
}
