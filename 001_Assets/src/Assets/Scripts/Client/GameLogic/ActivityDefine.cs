/*
 * Holds the string names of activity table nodes, attributes and columns as plain constants, with
 * no logic of their own.
 */
namespace AssemblyCSharp
{
    public sealed class ActivityDefine
    {
		public const string ROOT = "activitytables";
		public const string GUCHENNIXI = "guchengnixi";
		public const string LEVEL = "level";
		public const string VALUE = "value";
		public const string SPAWNDATA = "spawndata";
		public const string ENTITYDATA = "entitydata";
		public const string DELAYTIME = "delaytime";
		public const string COUNT = "count";
		public const string REWARDPOINT = "rewardpoint";
		public const string ENTITYTEMPLATE = "entitytemplate";
		public const string SLEEPYDUDU = "SleepyDudu";
		public const string ESCORT = "YabiaoActivity";
		public const string HUNTTABLE = "HuntTable";
		public const string HUNTTYPE = "HuntType";
		public const string REWARD = "Reward";
		public const string REWARDTYPE = "RewardType";
		public const string NUMBER = "Number";
		public const string DESCRIBE = "Describe";
		/// <summary>
		/// This differs from VALUE only in letter case, so the two are separate names and can't
		/// stand in for each other in a case-sensitive lookup.
		/// </summary>
		public const string DUDUVALUE = "Value";
		public const string CONSUMETIME = "ConsumeTime";
		public const string NECESSARYREWARDTYPE = "NecessaryRewardType";

		public const string PLACENAME = "PlaceName";

		public const string FOURPHASETREASURETABLE = "FourPhaseTreasureTable";
		public const string TURNUPCARSCONSUMETABLE = "TurnUpCardConsumeTable";
		public const string FOURPHASECARDTABLE = "FourPhaseCardTable";
		public const string OTHERCARDTABLE = "OtherCardTable";
		public const string CARDEXCHANGETABLE = "CardExchangeTable";
   }
}
