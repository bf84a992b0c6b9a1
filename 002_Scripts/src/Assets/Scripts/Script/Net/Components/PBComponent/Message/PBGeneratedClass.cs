/*
 * Declares protobuf-net contract enums for reward options, reward pages, reward kinds, ranking
 * categories, server results and shop item types. Each attributed member pairs its C# name with a
 * contract name and an integer value. Enum values are carried as those integers, so two sides
 * agree only by number, not by name. Two of the enums also hold unattributed alias members that
 * reuse existing numbers, so either name gives the same value.
 */
namespace vallerel {

    [global::ProtoBuf.ProtoContract(Name = "REWARD_OPTION")]
    public enum REWARD_OPTION {
        [global::ProtoBuf.ProtoEnum(Name = "OPTION_DAILY_REWARD", Value = 1)]
        OPTION_DAILY_REWARD = 1,
        [global::ProtoBuf.ProtoEnum(Name = "OPTION_VIP_DAILY_REWARD", Value = 2)]
        OPTION_VIP_DAILY_REWARD = 2,
        [global::ProtoBuf.ProtoEnum(Name = "OPTION_TITLE_DAILY_REWARD", Value = 3)]
        OPTION_TITLE_DAILY_REWARD = 3,
        [global::ProtoBuf.ProtoEnum(Name = "OPTION_VIP_REWARD", Value = 4)]
        OPTION_VIP_REWARD = 4,
        [global::ProtoBuf.ProtoEnum(Name = "OPTION_RECHARGE_REWARD", Value = 5)]
        OPTION_RECHARGE_REWARD = 5,
        [global::ProtoBuf.ProtoEnum(Name = "OPTION_COMPENSATION_OR_GIFT", Value = 6)]
        OPTION_COMPENSATION_OR_GIFT = 6,
        [global::ProtoBuf.ProtoEnum(Name = "OPTION_WEEKSIGN_REWARD", Value = 7)]
        OPTION_WEEKSIGN_REWARD = 7,
        /// <summary>
        /// These aliases add no new values. REWARD_OPTION_DAILY_LOGIN equals OPTION_DAILY_REWARD
        /// (1) and REWARD_OPTION_WEEK equals OPTION_WEEKSIGN_REWARD (7), so comparing them yields
        /// true. ToString on a shared value may print either name. Values 5 and 6 have no alias.
        /// </summary>
        REWARD_OPTION_DAILY_LOGIN = 1,
        REWARD_OPTION_VIP_LOGIN = 2,
        REWARD_OPTION_NOBILITY_REWARD = 3,
        OPTION_VIP = 4,
        REWARD_OPTION_WEEK = 7,
    }
    
    [global::ProtoBuf.ProtoContract(Name = "REWARD_PAGE_TYPE")]
    public enum REWARD_PAGE_TYPE {
        [global::ProtoBuf.ProtoEnum(Name = "PAGE_DAILY_REWARD", Value = 1)]
        PAGE_DAILY_REWARD = 1,
        [global::ProtoBuf.ProtoEnum(Name = "PAGE_RECHARGE_REWARD", Value = 2)]
        PAGE_RECHARGE_REWARD = 2,
        [global::ProtoBuf.ProtoEnum(Name = "PAGE_COMPENSATION_OR_GIFT", Value = 3)]
        PAGE_COMPENSATION_OR_GIFT = 3,
        /// <summary>
        /// The aliasing here works as in REWARD_OPTION: each of these three names equals the
        /// attributed member with the same number, so REWARD_COMPENSATION_GIFT ==
        /// PAGE_COMPENSATION_OR_GIFT.
        /// </summary>
        REWARD_PAGE_DAILY_LOGINREWARD = 1,
        REWARD_PAGE_CHANNEL_RECHARGE = 2,
        REWARD_COMPENSATION_GIFT = 3,
    }
    
    [global::ProtoBuf.ProtoContract(Name = "REWARD_TYPE")]
    public enum REWARD_TYPE {
        /// <summary>
        /// Numbering starts at 1 with no zero member. A default-initialized REWARD_TYPE therefore
        /// holds 0, which has no name here. The same holds for every enum in this namespace except
        /// ServerResponse.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = "REWARD_MONEY", Value = 1)]
        REWARD_MONEY = 1,
        [global::ProtoBuf.ProtoEnum(Name = "REWARD_EXPERIENCE", Value = 2)]
        REWARD_EXPERIENCE = 2,
        [global::ProtoBuf.ProtoEnum(Name = "REWARD_SKILLPOINT", Value = 3)]
        REWARD_SKILLPOINT = 3,
        [global::ProtoBuf.ProtoEnum(Name = "REWARD_SILVER", Value = 4)]
        REWARD_SILVER = 4,
        [global::ProtoBuf.ProtoEnum(Name = "REWARD_ITEM", Value = 5)]
        REWARD_ITEM = 5,
        [global::ProtoBuf.ProtoEnum(Name = "REWARD_TIRE", Value = 6)]
        REWARD_TIRE = 6,
    }
    
    [global::ProtoBuf.ProtoContract(Name = "RankingType")]
    public enum RankingType {
        [global::ProtoBuf.ProtoEnum(Name = "RANK_COMBATPOWER", Value = 1)]
        RANK_COMBATPOWER = 1,
        [global::ProtoBuf.ProtoEnum(Name = "RANK_FAME", Value = 2)]
        RANK_FAME = 2,
        [global::ProtoBuf.ProtoEnum(Name = "RANK_ATTACK", Value = 3)]
        RANK_ATTACK = 3,
        [global::ProtoBuf.ProtoEnum(Name = "RANK_DEFENCE", Value = 4)]
        RANK_DEFENCE = 4,
        [global::ProtoBuf.ProtoEnum(Name = "RANK_HPMAX", Value = 5)]
        RANK_HPMAX = 5,
        [global::ProtoBuf.ProtoEnum(Name = "RANK_GOD", Value = 6)]
        RANK_GOD = 6,
        [global::ProtoBuf.ProtoEnum(Name = "RANK_LEVEL", Value = 7)]
        RANK_LEVEL = 7,
    }
    
    [global::ProtoBuf.ProtoContract(Name = "ServerResponse")]
    public enum ServerResponse {
        /// <summary>
        /// This is the only enum that defines zero, so default(ServerResponse) is RESULT_SUCCESS. A
        /// result that was never set therefore reads as success rather than as an unnamed value.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_SUCCESS", Value = 0)]
        RESULT_SUCCESS = 0,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_FAILURE", Value = 1)]
        RESULT_FAILURE = 1,
        [global::ProtoBuf.ProtoEnum(Name = "RESULT_TIMEOUT", Value = 2)]
        RESULT_TIMEOUT = 2,
    }
    
    [global::ProtoBuf.ProtoContract(Name = "ShopItemType")]
    public enum ShopItemType {
        /// <summary>
        /// Casting an integer outside 1 to 5, such as 9, still yields a ShopItemType, just one that
        /// matches none of these names.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = "TYPE_OTHERS", Value = 1)]
        TYPE_OTHERS = 1,
        [global::ProtoBuf.ProtoEnum(Name = "TYPE_STONES", Value = 2)]
        TYPE_STONES = 2,
        [global::ProtoBuf.ProtoEnum(Name = "TYPE_SPIRIT", Value = 3)]
        TYPE_SPIRIT = 3,
        [global::ProtoBuf.ProtoEnum(Name = "TYPE_BUILDS", Value = 4)]
        TYPE_BUILDS = 4,
        [global::ProtoBuf.ProtoEnum(Name = "TYPE_SNAPUP", Value = 5)]
        TYPE_SNAPUP = 5,
    }
}
