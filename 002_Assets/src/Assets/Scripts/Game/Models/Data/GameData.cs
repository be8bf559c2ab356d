/*
 * Holds the session and persisted game numbers as reactive properties that other code observes.
 * The constructor loads saved values from ObscuredPrefs and wires subscriptions that write changes
 * back. It raises high scores and the best speed level when a score or level beats them in the
 * matching mode, and it recomputes the badge whenever the total star count moves. AddStar passes
 * through the star-gain event, which raises the total and refreshes the badge, so it can then tell
 * whether a badge was reached.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Scripts.Game.Models.Blocks;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
    public class GameData
    {
        public int Width { get; set; }

        public Difficulty Difficulty { get; set; }
        public LongReactiveProperty ClassicScore { get; private set; }
        public ReactiveDictionary<Difficulty, long> ClassicHighScores { get; private set; }
        
        public const string TotalStarCountPref = "TotalStars";
        public const string DifficultyHighScorePrefPrefix = "HighScore";
        private const string MaxAchievedSpeedLevelPref = "MaxAchievedSpeedLevel";
        private const string WatchAdCount = "WatchAdCounter";

        public ReactiveProperty<GameMode> GameMode { get; private set; }
        public IntReactiveProperty LevelNo { get; private set; }

        public IntReactiveProperty MaxAchievedSpeedLevel { get; private set; }

        public bool LoadLastSavedGame { get; set; }

        public IntReactiveProperty StarCount { get; private set; }
        public LongReactiveProperty TotalStarCount { get; private set; }

        public float LastGameStartTime { get; set; }

        public IntReactiveProperty BombAmount { get; private set; }
        public IntReactiveProperty ContinuesSpent { get; private set; }
        

        public delegate void StarGainedEvent(StarInfo starInfo);

        public event StarGainedEvent OnStarGain;

        public delegate void BadgeLevelUpEvent(int badge);

        public event BadgeLevelUpEvent OnBadgeLevelUp;

        /// <summary>
        /// Derived from the total star count by RefreshBadgeAndRemainderStarsCache; setting it
        /// directly lasts only until the next refresh.
        /// </summary>
        public int Badge { get; set; }

        public int RemainderStars { get; private set; }
        public LongReactiveProperty PreviousHighScore { get; private set; }

        public IntReactiveProperty InstantDropCount { get; private set; }

        /// <summary>
        /// Share of the way to the next badge, for example 3 remaining stars against 10 required
        /// gives 0.3.
        /// </summary>
        public float StarMeterFill
        {
            get { return (float) RemainderStars / GameRules.GetStarsRequiredForNextBadge(Badge); }
        }

        public delegate void GameResetEvent();

        public event GameResetEvent OnGameReset;

        public GameData()
        { 
            Width = 7;
            // Classic games are played and ranked at Medium, the difficulty every high-score
            // reader uses.
            Difficulty = Difficulty.Medium;
            BombAmount = new IntReactiveProperty();
            StarCount = new IntReactiveProperty();
            LevelNo = new IntReactiveProperty();
            MaxAchievedSpeedLevel = new IntReactiveProperty(ObscuredPrefs.GetInt(MaxAchievedSpeedLevelPref));
            GameMode = new ReactiveProperty<GameMode>();
            ClassicScore = new LongReactiveProperty();
            ClassicHighScores = new ReactiveDictionary<Difficulty, long>();
            TotalStarCount = new LongReactiveProperty(ObscuredPrefs.GetLong(TotalStarCountPref));
            ContinuesSpent = new IntReactiveProperty(ObscuredPrefs.GetInt(WatchAdCount));
            InstantDropCount =  new IntReactiveProperty(0);
            // Relies on the Difficulty values from Easy to Hard being consecutive; each key is the
            // prefix plus the enum name. These Adds fire no replace event, so loading does not
            // write back.
            for (var difficulty = Difficulty.Easy; difficulty <= Difficulty.Hard; difficulty++)
            {
                ClassicHighScores.Add(difficulty, ObscuredPrefs.GetLong(DifficultyHighScorePrefPrefix + difficulty));
            }

            PreviousHighScore = new LongReactiveProperty();

            // A ReactiveProperty sends its current value on subscribing, so the loaded count is
            // written straight back once.
            ContinuesSpent.Subscribe(count =>
            {
                Debug.Log("Watch Ad New Value => " + count);
                ObscuredPrefs.SetInt(WatchAdCount, count);
            });

            ClassicHighScores.ObserveReplace().Subscribe(ev =>
            {
                ObscuredPrefs.SetLong(DifficultyHighScorePrefPrefix + ev.Key, ev.NewValue);
            });
            
            // Subscribed only after the loop fills every difficulty, since the first emission
            // reads ClassicHighScores right away and an absent key would throw.
            ClassicScore.Subscribe(score =>
            {
                if (score > ClassicHighScores[Difficulty] && GameMode.Value == Models.Data.GameMode.Classic)
                {
                    // Replacing an existing key triggers the ObserveReplace subscription above,
                    // which saves the new high score.
                    ClassicHighScores[Difficulty] = score;
                }
            });

            LevelNo.Subscribe(level =>
            {
                if (level > MaxAchievedSpeedLevel.Value && GameMode.Value == Models.Data.GameMode.Speed)
                {
                    MaxAchievedSpeedLevel.Value = level;
                }
            });

            MaxAchievedSpeedLevel.Subscribe(maxLevel =>
            {
                ObscuredPrefs.SetInt(MaxAchievedSpeedLevelPref, maxLevel);
            });
            
            TotalStarCount.Subscribe(cnt =>
            {
                ObscuredPrefs.SetLong(TotalStarCountPref, cnt);
                RefreshBadgeAndRemainderStarsCache();
            });


            // Added before any outside handler, so handlers attached later already see the raised
            // total and the refreshed badge.
            OnStarGain += info =>
            {
                TotalStarCount.Value += info.Amount;
            };

            RefreshBadgeAndRemainderStarsCache();
        }

        public void ResetScores()
        {
            ClassicScore.Value = 0;
            StarCount.Value = 0;
            BombAmount.Value = 0;
            // Keeps the high score as it stands when the game is reset, before this game can raise
            // it.
            PreviousHighScore.Value = ClassicHighScores[Difficulty];
            InstantDropCount.Value = 0;
            
            OnGameReset?.Invoke();
        }

        /// <summary>
        /// Badge is read before the event, because the event's handler raises TotalStarCount and
        /// its subscription then recomputes Badge. If Badge grew, a level-up is raised with the new
        /// badge.
        /// </summary>
        public void AddStar(Block source, int amount = 1)
        {
            var currentBadge = Badge;
            StarCount.Value+=amount;
            OnStarGain?.Invoke(new StarInfo{Source = source, Amount = amount});
            if (currentBadge < Badge)
            {
                OnBadgeLevelUp?.Invoke(Badge);
            }
        }

        public void RefreshBadgeAndRemainderStarsCache()
        {
            int remainderStars;
            // The cast to int truncates totals above int.MaxValue.
            Badge = GameRules.CalculateBadge((int) TotalStarCount.Value, out remainderStars);
            RemainderStars = remainderStars;
        }
    }
}
