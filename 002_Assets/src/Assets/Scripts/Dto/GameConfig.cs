/*
 * Holds configuration made only of auto-properties: version fields, user data, a CommonConfig with
 * store products and reward values, default rankings and many numeric tuning values. Nothing here
 * sets defaults or checks ranges. Any property left unfilled keeps its type's default: null for
 * strings, lists and nested objects, 0 for numbers and false for bools. StoreProduct and
 * CommonConfig are public nested classes, so other code names them GameConfig.StoreProduct and
 * GameConfig.CommonConfig.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Dto;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Dto
{
	public class GameConfig
	{
		/// <summary>
		/// latest_version and version are separate strings, and CommonConfig.currentVersion is a
		/// double. Nothing here keeps the three in step.
		/// </summary>
		public string latest_version { get; set; }
		public bool required { get; set; }

		public UserData userData { get; set; }

		public CommonConfig commonConfig { get; set; }



		public class StoreProduct
        {
			public bool oneTimeOnly{ get; set; }

			public double priceInEur{ get; set; }

			/// <summary>
			/// Each product carries one id per store, and the choice between productIdApple and
			/// productIdGoogle happens outside this class.
			/// </summary>
			public string productIdApple{ get; set; }

			public string productIdGoogle{ get; set; }

			/// <summary>
			/// productTier and productType are doubles, not enums, so code selecting by them
			/// compares numbers. For example, a type read as 2.0 equals 2.
			/// </summary>
			public double productTier{ get; set; }

			public double productType{ get; set; }

			public bool showInStore { get; set; }
        }

		public class CommonConfig
        {
			public double currentVersion { get; set; }

			public int fbLoginReward { get; set; }

			public int gameLevelCount { get; set; }

			/// <summary>
			/// Null when not filled, and a foreach over a null list throws.
			/// </summary>
			public List<StoreProduct> storeProducts { get; set; }

			public double watchVideoRewardMultiplier { get; set; }

			public int watchVideoStoreReward { get; set; }
			
		}

		// Ranking configs 
		public List<Ranking> defaultLocalRanking {  get; set; }

		/// <summary>
		/// Both ranking lists hold the Ranking class from Data.Dto.
		/// </summary>
		public List<Ranking> defaultGlobalRanking { get; set; }

		public int rankingUpdateFrequency { get; set; }

		// End Ranking configs

		public string version { get; set; }

		// Game configs
		public int adBombFrequency { get; set; }

		public int adCellFrequency { get; set; }

		public int watchAndContinue { get; set; }

		public int textsFrequencySuper { get; set; }

		public int textsFrequencyPerfect { get; set; }

		public int textsFrequencyAmazing { get; set; }

		public int textsFrequencyFantastic { get; set; }

		public int textsFrequencyAwesome { get; set; }

		/// <summary>
		/// powerUpAdCellMax and powerUpAdCellMin are independent ints, and nothing here keeps Min
		/// at or below Max.
		/// </summary>
		public int powerUpAdCellMax { get; set; }

		public int powerUpAdCellMin { get; set; }

		public int powerUpWatchAndContinue { get; set; }

		public int powerUpAdBomb { get; set; }

		public int powerUpFreeBomb { get; set; }

		/// <summary>
		/// Five badge thresholds, Junior through Elite, stored as plain ints with no ordering
		/// enforced.
		/// </summary>
		public int badgeStarsJunior { get; set; }

		public int badgeStarsSenior { get; set; }

		public int badgeStarsMaster { get; set; }

		public int badgeStarsExpert { get; set; }

		public int badgeStarsElite { get; set; }

		/// <summary>
		/// Twelve numbered groups follow, dr1 to dr12, each with FreeBomb, AddBomb and Filler
		/// floats, 36 in all. There is no array, so code picking a group by number must map it to
		/// properties itself. For example, 3 maps to the dr3 trio.
		/// </summary>
		public float dr1LineBlockedFreeBomb { get; set; }

		public float dr1LineBlockedAddBomb { get; set; }

		public float dr1LineBlockedFiller { get; set; }

		public float dr2LineBlockedFreeBomb { get; set; }

		public float dr2LineBlockedAddBomb { get; set; }

		public float dr2LineBlockedFiller { get; set; }

		public float dr3LineBlockedFreeBomb { get; set; }

		public float dr3LineBlockedAddBomb { get; set; }

		public float dr3LineBlockedFiller { get; set; }

		public float dr4LineBlockedFreeBomb { get; set; }

		public float dr4LineBlockedAddBomb { get; set; }

		public float dr4LineBlockedFiller { get; set; }

		public float dr5LineBlockedFreeBomb { get; set; }

		public float dr5LineBlockedAddBomb { get; set; }

		public float dr5LineBlockedFiller { get; set; }

		public float dr6LineBlockedFreeBomb { get; set; }

		public float dr6LineBlockedAddBomb { get; set; }

		public float dr6LineBlockedFiller { get; set; }

		public float dr7LineBlockedFreeBomb { get; set; }

		public float dr7LineBlockedAddBomb { get; set; }

		public float dr7LineBlockedFiller { get; set; }

		public float dr8LineBlockedFreeBomb { get; set; }

		public float dr8LineBlockedAddBomb { get; set; }

		public float dr8LineBlockedFiller { get; set; }

		public float dr9LineBlockedFreeBomb { get; set; }

		public float dr9LineBlockedAddBomb { get; set; }

		public float dr9LineBlockedFiller { get; set; }

		public float dr10LineBlockedFreeBomb { get; set; }

		public float dr10LineBlockedAddBomb { get; set; }

		public float dr10LineBlockedFiller { get; set; }

		public float dr11LineBlockedFreeBomb { get; set; }

		public float dr11LineBlockedAddBomb { get; set; }

		public float dr11LineBlockedFiller { get; set; }

		public float dr12LineBlockedFreeBomb { get; set; }

		public float dr12LineBlockedAddBomb { get; set; }

		public float dr12LineBlockedFiller { get; set; }



		/// <summary>
		/// Five stage counts. The fifth is named stage_count_five, so names built from the pattern
		/// stage_X_count miss it.
		/// </summary>
		public int stage_one_count { get; set; }
		
		public int stage_two_count { get; set; }
		
		public int stage_three_count { get; set; }
		
		public int stage_four_count { get; set; }
		
		public int stage_count_five { get; set; }

		/// <summary>
		/// Stages 1 to 6 each have four limits (max_gaps, max_height, max_durability,
		/// max_hard_block), 24 ints in all and one stage more than the counts above.
		/// </summary>
		public int stage_1_max_gaps { get; set; }

		public int stage_1_max_height { get; set; }

		public int stage_1_max_durability { get; set; }

		public int stage_1_max_hard_block { get; set; }

		public int stage_2_max_gaps { get; set; }

		public int stage_2_max_height { get; set; }

		public int stage_2_max_durability { get; set; }

		public int stage_2_max_hard_block { get; set; }

		public int stage_3_max_gaps { get; set; }

		public int stage_3_max_height { get; set; }

		public int stage_3_max_durability { get; set; }

		public int stage_3_max_hard_block { get; set; }

		public int stage_4_max_gaps { get; set; }

		public int stage_4_max_height { get; set; }

		public int stage_4_max_durability { get; set; }

		public int stage_4_max_hard_block { get; set; }

		public int stage_5_max_gaps { get; set; }

		public int stage_5_max_height { get; set; }

		public int stage_5_max_durability { get; set; }

		public int stage_5_max_hard_block { get; set; }

		public int stage_6_max_gaps { get; set; }

		public int stage_6_max_height { get; set; }

		public int stage_6_max_durability { get; set; }

		public int stage_6_max_hard_block { get; set; }
		

		/// <summary>
		/// Thirty floats forming a 5 by 6 grid. The first index runs 1 to 5 and the second 1 to 6,
		/// so stage_translations_2_3 is row 2, column 3.
		/// </summary>
		public float stage_translations_1_1 { get; set; }

		public float stage_translations_1_2 { get; set; }

		public float stage_translations_1_3 { get; set; }

		public float stage_translations_1_4 { get; set; }

		public float stage_translations_1_5 { get; set; }

		public float stage_translations_1_6 { get; set; }

		public float stage_translations_2_1 { get; set; }

		public float stage_translations_2_2 { get; set; }

		public float stage_translations_2_3 { get; set; }

		public float stage_translations_2_4 { get; set; }

		public float stage_translations_2_5 { get; set; }

		public float stage_translations_2_6 { get; set; }

		public float stage_translations_3_1 { get; set; }

		public float stage_translations_3_2 { get; set; }

		public float stage_translations_3_3 { get; set; }

		public float stage_translations_3_4 { get; set; }

		public float stage_translations_3_5 { get; set; }

		public float stage_translations_3_6 { get; set; }

		public float stage_translations_4_1 { get; set; }

		public float stage_translations_4_2 { get; set; }

		public float stage_translations_4_3 { get; set; }

		public float stage_translations_4_4 { get; set; }

		public float stage_translations_4_5 { get; set; }

		public float stage_translations_4_6 { get; set; }

		public float stage_translations_5_1 { get; set; }

		public float stage_translations_5_2 { get; set; }

		public float stage_translations_5_3 { get; set; }

		public float stage_translations_5_4 { get; set; }

		public float stage_translations_5_5 { get; set; }

		public float stage_translations_5_6 { get; set; }



		/// <summary>
		/// gameSpeed is a float but scoreMultiplier is an int, so the multiplier holds whole
		/// numbers only.
		/// </summary>
		public float gameSpeed { get; set; }

		public int scoreMultiplier { get; set; }
		// End Game configs


		public int askPermissionRateUs { get; set; }

		public int askPermissionRateUsThreshold { get; set; }

		public int askPermissionNotification { get; set; }

		public int askPermissionNotificationInterval { get; set; }

		public int askPermissionFacebookLogin { get; set; }

		public int buttonNotificationBadgesScreen { get; set; }

		public int buttonNotificationRateUs { get; set; }

	}
}
