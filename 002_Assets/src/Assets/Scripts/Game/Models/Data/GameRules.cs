/*
 * Holds the game's tuning values as mutable static fields and turns them into scores, generated
 * level layouts and badge progress. The point calculators share ScoreMultiplier, so changing it
 * rescales every later row, drop and hard-block score. GetLevel picks a difficulty tier from a
 * star count, samples a FallerInfo index from that tier and hands the caps to GenerateFaller,
 * which builds a random block set. The badge helpers all read StarsPerBadge, whose tiers must stay
 * in ascending start order for their Last lookups and running sums to agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Math;
using Assets.Scripts.Helpers.Utility;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
    /// <summary>
    /// Used to hold important number chunks for the game. Always accessible static statements
    /// </summary>
    public static class GameRules
    {
        public static float HardBlockPossibility = 0.5f;
        
        public static int PointsPerPureRow = 20;//new one for each classic row
        public static int[] PointsPerMixedRow = {0, 100, 150, 230, 350, 530};

        //new durability mechanic
        public static int[] ClassicDurabilityCheckPoints = {0, 0, 0, 5, 10};

        public static int SpeedLevelIncrements = 5;
        /// <summary>
        /// Keys step by SpeedLevelIncrements, from 0 to 40.
        /// </summary>
        public static Dictionary<int, float> SpeedIntervalDictionary = new Dictionary<int, float>()
        {
            {0,  0.8f},
            {5,  0.75f},
            {10, 0.70f},
            {15, 0.65f},
            {20, 0.60f},
            {25, 0.55f},
            {30, 0.50f},
            {35, 0.45f},
            {40, 0.40f}
        };
        public static int[] SpeedDurabilityCheckPoints = new int[3];

        public static int ContinueLimit = 2;
        public static float[] DifficultyList = new[] { 1f, 0.65f, 0.5f };

        /// <summary>
        /// Indexed by a row's position in the cleared list in CalculateRowPoints; positions past
        /// the ninth all reuse the last entry, 265.
        /// </summary>
        public static int[] PointsPerRow = {100, 125, 145, 165, 185, 205, 225, 245, 265};
        /// <summary>
        /// Indexed by starting hardness in CalculateHardBlockPoints after clamping to 0..5, so
        /// hardness 0 or 1 scores nothing.
        /// </summary>
        public static int[] PointsPerHardBlock = {0, 0, 45, 60, 75, 90};

        /// <summary>
        /// Read together with the next two fields: a drop of up to 3 grid spaces earns 200, each
        /// further space costs 25, and the bonus reaches 0 at 11 spaces.
        /// </summary>
        public static int DropButtonMaxPoints = 200;
        public static int DropButtonGridspaceTolerance = 3;
        public static int DropButtonBonusDetriment = 25;

        public static int BombWipedRowAmount = 2;

        public static int AdBombWipedRowAmount = 8;

        public static int IngameAdBombExplodedRowAmount = 3;

        public static float AdShowFrequency = 75.0F;//seconds
        public static float AdBombFrequency = 20.0F;//seconds
        public static int AdBlockStarMin = 3;//limit
        public static int AdBlockStarMax = 6;//limit

        /// <summary>
        /// One entry per index 0..11, as the inline comments number them.
        /// </summary>
        public static float[] LiquidSpawnPossibilities =
        {
            0.0f, //0
            0.0f, //1
            0.0f, //2
            0.1f, //3
            0.1f, //4
            0.15f, //5
            0.2f, //6
            0.2f, //7
            0.25f, //8
            0.25f, //9
            0.25f, //10
            0.25f //11
        };

        /// <summary>
        /// Twelve maps, each pairing an AdBomb weight with a BlockBomb weight.
        /// </summary>
        public static PossibilityMap<BombType>[] BombPossibilities =
        {
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.00f), new PossibleElement<BombType>(BombType.BlockBomb, 0.00f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.00f), new PossibleElement<BombType>(BombType.BlockBomb, 0.00f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.00f), new PossibleElement<BombType>(BombType.BlockBomb, 0.05f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.00f), new PossibleElement<BombType>(BombType.BlockBomb, 0.20f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.20f), new PossibleElement<BombType>(BombType.BlockBomb, 0.20f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.50f), new PossibleElement<BombType>(BombType.BlockBomb, 0.10f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.50f), new PossibleElement<BombType>(BombType.BlockBomb, 0.15f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.10f), new PossibleElement<BombType>(BombType.BlockBomb, 0.60f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.05f), new PossibleElement<BombType>(BombType.BlockBomb, 0.70f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.05f), new PossibleElement<BombType>(BombType.BlockBomb, 0.70f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.05f), new PossibleElement<BombType>(BombType.BlockBomb, 0.70f) },
            new PossibilityMap<BombType> { new PossibleElement<BombType>(BombType.AdBomb, 0.05f), new PossibleElement<BombType>(BombType.BlockBomb, 0.70f) },
        };

        /// <summary>
        /// Indexed by the value GetLevel samples from a DifficultyCheckpoints map; those values run
        /// 0..5, matching these six entries. MaxDurability only matters where MaxHardBlocks is
        /// above zero.
        /// </summary>
        public static FallerInfo[] DifficultyFallerInfos =
        {
            new FallerInfo { MaxGaps = 0, MaxHeight = 2, MaxHardBlocks = 0, MaxDurability = 0 },
            new FallerInfo { MaxGaps = 2, MaxHeight = 2, MaxHardBlocks = 0, MaxDurability = 0 },
            new FallerInfo { MaxGaps = 3, MaxHeight = 3, MaxHardBlocks = 1, MaxDurability = 4 },
            new FallerInfo { MaxGaps = 3, MaxHeight = 3, MaxHardBlocks = 2, MaxDurability = 4 },
            new FallerInfo { MaxGaps = 3, MaxHeight = 3, MaxHardBlocks = 2, MaxDurability = 5 },
            new FallerInfo { MaxGaps = 3, MaxHeight = 3, MaxHardBlocks = 3, MaxDurability = 5 }
        };

        /// <summary>
        /// Pairs of minimum star count and a map of FallerInfo indices. GetLevel takes the last
        /// pair whose threshold is at or below the stars, so thresholds must stay ascending; 30
        /// stars selects the entry for 25.
        /// </summary>
        public static Pair<int, PossibilityMap<int>>[] DifficultyCheckpoints =
        {
            new Pair<int, PossibilityMap<int>>(0, new PossibilityMap<int> { new PossibleElement<int>(0, 0.55f), new PossibleElement<int>(1, 0.45f) }),
            new Pair<int, PossibilityMap<int>>(15, new PossibilityMap<int> { new PossibleElement<int>(0, 0.15f), new PossibleElement<int>(1, 0.65f), new PossibleElement<int>(2, 0.20f) }),
            new Pair<int, PossibilityMap<int>>(25, new PossibilityMap<int> { new PossibleElement<int>(0, 0.05f), new PossibleElement<int>(1, 0.20f), new PossibleElement<int>(2, 0.50f), new PossibleElement<int>(3, 0.25f) }),
            new Pair<int, PossibilityMap<int>>(40, new PossibilityMap<int> { new PossibleElement<int>(1, 0.10f), new PossibleElement<int>(2, 0.15f), new PossibleElement<int>(3, 0.50f), new PossibleElement<int>(4, 0.25f) }),
            new Pair<int, PossibilityMap<int>>(55, new PossibilityMap<int> { new PossibleElement<int>(2, 0.05f), new PossibleElement<int>(3, 0.15f), new PossibleElement<int>(4, 0.40f), new PossibleElement<int>(5, 0.40f) })
        };

        // Map
        public static int BadgesPerRank = 15;
        /// <summary>
        /// Pairs of first badge of a tier and stars needed per badge in it: badges 0-14 cost 10
        /// each, 15-29 cost 90 each, and the last tier covers every badge from 60 on.
        /// </summary>
        public static Pair<int, int>[] StarsPerBadge = 
        {
            new Pair<int, int>(0, 10),
            new Pair<int, int>(BadgesPerRank, 90),
            new Pair<int, int>(BadgesPerRank * 2, 120),
            new Pair<int, int>(BadgesPerRank * 3, 180),
            new Pair<int, int>(BadgesPerRank * 4, 250),
        };

        public static int TextsFrequencySuper = 60;
        public static int TextsFrequencyPerfect = 60;
        public static int TextsFrequencyAmazing = 45;
        public static int TextsFrequencyFantastic = 30;
        public static int TextsFrequencyAwesome = 60;

        public static int NotificationRateUs = 15;
        public static int NotificationBadgeScreen = 1;

        /// <summary>
        /// Shared by all three point calculators; each result is rounded to the nearest int after
        /// multiplying.
        /// </summary>
        public static float ScoreMultiplier = 1f;

        public static int RateUsPopupBadgeCount = 15;

        // Facebook
        public static int FacebookPopupBadgeCount = 5;

        // Notifications
        public static int NotificationPermissionsPopupInitialBadgeCount = 10;
        public static int NotificationPermissionsPopupIntervalBadgeCount = 3;

        public static int RateUsNotificationBadgeThreshold = 1;

        /// <summary>
        /// Calculate all the points for each row when a drop happens
        /// </summary>
        /// <param name="rows">Cleared rows information</param>
        public static int[] CalculateRowPoints(RowsClearedInfo rows)
        {
            // One score per entry of rows.Rows, in the same order.
            var result = new int[rows.Rows.Count];
            for (var i = 0; i < result.Length; i++)
            {
                var row = rows.Rows[i].Y;

                // Rows with a Y of 11 or more score 0; otherwise the i-th cleared row takes
                // PointsPerRow[i], clamped to the last entry, so the third row (i = 2) scores 145
                // at multiplier 1.
                result[i] = row >= 11 ? 
                    0 : 
                    Mathf.RoundToInt(PointsPerRow[Mathf.Min(i, PointsPerRow.Length - 1)] * ScoreMultiplier);
            }

            return result;
        }

        /// <summary>
        /// Calculate the points given for an instant drop
        /// </summary>
        public static int CalculateInstantDropPoints(int gridSpaceTraveled)
        {
            // The penalty starts only after the tolerance, and the bonus is floored at 0 before
            // scaling: 5 spaces gives 200 - 2 * 25 = 150.
            return Mathf.RoundToInt(Mathf.Max(DropButtonMaxPoints - Mathf.Max(0, gridSpaceTraveled - DropButtonGridspaceTolerance) * DropButtonBonusDetriment, 0)*ScoreMultiplier);
        }

        /// <summary>
        /// Calculate the points to be given after destroying blocks with hardness
        /// </summary>
        public static int CalculateHardBlockPoints(int startingHardness)
        {
            // Clamping keeps any hardness in range: 3 gives 60, and 9 is treated as 5 and gives
            // 90.
            return Mathf.RoundToInt(PointsPerHardBlock[Mathf.Clamp(startingHardness, 0, PointsPerHardBlock.Length - 1)] * ScoreMultiplier);
        }

        public static LevelBlocksData GetLevel(int starCount)
        {
            // Last throws when no threshold matches, which happens for a negative star count
            // because the first threshold is 0.
            var difficultyCheckpoint = DifficultyCheckpoints.Last(c => c.Variable1 <= starCount);
            
            // The faller uses the FallerInfo whose index the chosen tier's map Evaluate returns;
            // the basis does not depend on stars.
            return new LevelBlocksData
            {
                Basis = GenerateBasis(),
                FallerSpawnOffset = 10,
                Faller = GenerateFaller(DifficultyFallerInfos[difficultyCheckpoint.Variable2.Evaluate()])
            };
        }

        private static BlockSetData GenerateBasis()
        {
            var result = new BlockSetData();
            // A fixed 7 by 2 set prepared through InitializeAll, with no random content.
            result.InitializeAll(new Vector2Int(7, 2));
            return result;
        }

        private static BlockSetData GenerateFaller(FallerInfo info)
        {
            var result = new BlockSetData();
            // The faller grid is 7 columns by 3 rows; a MaxHeight above 3 would address cells
            // outside it.
            result.InitializeAll(new Vector2Int(7, 3));
            
            var gaps = 0;
            for (var x = 0; x < 7; x++)
            {
                // Random.Range with ints excludes its upper bound, so height falls in
                // min..MaxHeight inclusive. The minimum is 0 only while fewer than MaxGaps columns
                // are empty; with MaxGaps 2, once two columns come out empty, every later column
                // gets at least one block.
                var height = UnityEngine.Random.Range(gaps < info.MaxGaps ? 0 : 1, info.MaxHeight + 1);
                if (height == 0) gaps++;

                for (var y = 0; y < height; y++)
                {
                    // Each column is filled from the highest y index downward, so a height of 2
                    // sets y = 2 and y = 1.
                    result.GetBlockInfo(new Vector2Int(x, result.Dimensions.y - y - 1)).Exists = true;
                }
            }

            // Only blocks that exist are candidates for extra durability.
            var validBlocks = result.BlockInfos.Where(b => b.Exists).ToList();

            // Between 0 and MaxHardBlocks inclusive; the break below stops early when candidates
            // run out.
            var hardBlockCount = UnityEngine.Random.Range(0, info.MaxHardBlocks + 1);
            for (var h = 0; h < hardBlockCount; h++)
            {
                if (validBlocks.Count <= 0) break;
                // Durability is drawn from 2..MaxDurability inclusive, e.g. 2..4 for a
                // MaxDurability of 4.
                validBlocks.RandomElementRemove().Durability = UnityEngine.Random.Range(2, info.MaxDurability + 1);
            }

            return result;
        }

        public static int GetStarsRequiredForNextBadge(int currentBadge)
        {
            // Uses the last tier starting at or before the badge: badge 20 falls in the tier
            // starting at 15 and returns 90.
            return StarsPerBadge.Last(pair => pair.Variable1 <= currentBadge).Variable2;
        }

        public static int GetTotalStarsRequiredForBadge(int badge)
        {
            var result = 0;
            var badgeStartCheck = 0;

            for (var i = 0; i < StarsPerBadge.Length; i++)
            {
                var current = StarsPerBadge[i];
                // Each tier contributes the badges inside it, capped at the tier's width; the last
                // tier has no cap and takes all remaining badges. Badge 20 gives 15 * 10 + 5 * 90
                // = 600.
                var count = i + 1 < StarsPerBadge.Length 
                                ? Mathf.Min(badge - badgeStartCheck, StarsPerBadge[i + 1].Variable1 - current.Variable1)
                                : badge - badgeStartCheck;

                badgeStartCheck += count;
                result += count * current.Variable2;
            }

            return result;
        }

        /// <summary>
        /// Calculates the badge reached with the given stars
        /// </summary>
        /// <param name="stars"></param>
        /// <param name="remainders">Stars left over towards the next badge</param>
        public static int CalculateBadge(int stars, out int remainders)
        {
            var currentStar = 0;
            var currentStarCheck = StarsPerBadge[currentStar];
            var maxBadge = StarsPerBadge.Length * BadgesPerRank;
            // Whole ranks are consumed first, each costing its tier's per-badge stars times
            // BadgesPerRank (150 for the first tier, 1350 for the second); the index bound ends
            // the loop after the last tier, leaving currentStarCheck on it.
            while (currentStar < StarsPerBadge.Length && stars >= currentStarCheck.Variable2 * BadgesPerRank )
            {
                stars -= currentStarCheck.Variable2 * BadgesPerRank;
                currentStar++;
                if (currentStar < StarsPerBadge.Length) currentStarCheck = StarsPerBadge[currentStar];
            }

            // Leftover stars buy badges at the per-badge cost of the tier reached: 600 stars spend
            // 150 on rank 0, leaving 450 at 90 each, giving badge 20 with remainder 0, matching
            // GetTotalStarsRequiredForBadge(20).
            var badge = currentStar * BadgesPerRank;
            var nextMinStars = GetStarsRequiredForNextBadge(badge);
            badge += stars / nextMinStars;
            // Caps the badge at StarsPerBadge.Length * BadgesPerRank, 75 with the current table;
            // remainders still come from the uncapped leftover.
            if (badge > maxBadge) badge = maxBadge;
            remainders = stars % nextMinStars;
            
            return badge;
        }

        /// <summary>
        /// Convenience overload that discards the leftover stars.
        /// </summary>
        public static int CalculateBadge(int stars)
        {
            int remainders;
            return CalculateBadge(stars, out remainders);
        }
    }

    /// <summary>
    /// Caps that GenerateFaller reads when building one faller.
    /// </summary>
    public class FallerInfo
    {
        public int MaxGaps;
        public int MaxHeight;
        public int MaxHardBlocks;
        public int MaxDurability;
    }
}
