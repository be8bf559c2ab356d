/*
 * Runs one play session. Initialize stores the injected services, checks for an app update,
 * restores the star count from an existing save, and hooks level manager events to scoring, saving
 * and spawning. On each level start that hook can add liquid, bombs, an ad block and one star.
 * Start then begins a new game or resumes the snapshot in SavableLevelStateData, and Start relies
 * on the fields Initialize filled. Save rewrites that snapshot after each drop, after a won level
 * and on destroy. GameData is the shared state every method reads and writes.
 */
using Assets.Scripts.Ads;
using Assets.Scripts.Game.Models.Ads;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Bombs;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Models.Liquids;
using Assets.Scripts.Game.Views.Levels;
using Assets.Scripts.Game.Views.Levels.Star;
using Assets.Scripts.Helpers.Request;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Utility;
using CodeStage.AntiCheat.ObscuredTypes;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    public partial class GameController : SerializedMonoBehaviour
    {
        #region Actions
        /// <summary>
        /// Static, so listeners need no reference to this controller. GameStarted is raised by
        /// Start for a new game, by Restart and by FireGameStarted; GameRestart only by Restart;
        /// GameOver only by FireGameOver.
        /// </summary>
        public static event Action GameStarted, GameRestart, GameOver;
        #endregion Actions

        #region Fields
        private const string IsWatchAdWatched = nameof(IsWatchAdWatched);

        private LevelManager _levelManager;
        private GameData _gameData;
        private SavableLevelStateData _savableLevelStateData;
        private AdData _adData;
        private Liquid _liquid;
        private Bomb _bomb;
        private BlockBomb _blockBomb;
        private BlockAd _blockAd;
        private InGameAdBomb _inGameAdBomb;
        private AdManager _adManager;
        private GameConfigManager _gameConfigManager;
        private NewVersionView _newVersionView;
        #endregion Fields

        #region Properties & Indexers

        /// <summary>
        /// While true, Save deletes the snapshot instead of writing it. Start and Restart clear it.
        /// </summary>
        [HideInInspector]
        public bool IsGameOvered;
        #endregion Properties & Indexers

        #region Methods

        #region Public Methods

        /// <summary>
        /// Zenject calls this with the bound services. It fills every field before CheckVersion and
        /// the event hooks use them.
        /// </summary>
        [Inject]
        public void Initialize(GameData gameData, SavableLevelStateData savableLevelStateData,
            LevelManager levelManager, Liquid liquid, AtomBomb bomb, BlockBomb blockBomb, BlockAd blockAd, InGameAdBomb inGameAdBomb,
            AdData adData, AdManager adManager, GameConfigManager gameConfigManager, NewVersionView newVersionView)
        {
            _liquid = liquid;
            _bomb = bomb;
            _blockBomb = blockBomb;
            _blockAd = blockAd;
            _inGameAdBomb = inGameAdBomb;
            _gameData = gameData;
            _savableLevelStateData = savableLevelStateData;
            _levelManager = levelManager;
            _adData = adData;
            _adManager = adManager;
            _gameConfigManager = gameConfigManager;
            _newVersionView = newVersionView;

            CheckVersion();

            // UniRx checks LatestUpdateResult for changes and reruns CheckVersion when it changes.
            // AddTo ends the subscription when this GameObject is destroyed.
            _gameConfigManager.ObserveEveryValueChanged(x => x.LatestUpdateResult).Subscribe(result =>
            {
                CheckVersion();
            }).AddTo(this.gameObject);


            _gameData.ResetScores();
#pragma warning disable 612
            // 612 is the compiler's obsolete-member warning, silenced around the StarCount reads
            // and writes.
            if (_savableLevelStateData.SaveExists)
                _gameData.StarCount.Value = _savableLevelStateData.SavableLevelState.StarCount;
#pragma warning restore 612

            // Speed mode keeps whatever level number GameData already holds; every other mode
            // counts from level 0.
            if (_gameData.GameMode.Value != GameMode.Speed)
                _gameData.LevelNo.Value = 0;

            _levelManager.OnPauseChanged += (paused) =>
            {
                // A time scale of 0 stops time-scaled movement while paused. OnDestroy puts it
                // back to 1 so the paused value does not outlive this controller.
                Time.timeScale = paused ? 0 : 1;
            };

            _levelManager.OnLevelOver += (success) =>
           {
               // Tutorial levels never save or advance.
               if (_gameData.GameMode.Value == GameMode.Tutorial)
                   return;

               if (success)
               {
                   // This saves as post-round first, so a resume after this point starts a fresh
                   // level rather than continuing the finished one.
                   Save(true);
                   _gameData.LevelNo.Value++;
                   StartGame();
               }
               else
               {
                   // A lost level leaves nothing to resume.
                   _savableLevelStateData.Delete();
               }
           };

            _levelManager.OnRowsCleared += rowsClearedInfo =>
            {
                int rowScore = GameRules.CalculateRowPoints(rowsClearedInfo).Sum();
                _gameData.ClassicScore.Value += GameRules.CalculateRowPoints(rowsClearedInfo).Sum();
            };

            _levelManager.OnDrop += () =>
            {
                if (_gameData.GameMode.Value == GameMode.Tutorial)
                    return;
                // Saves a mid-round snapshot on each drop, so LoadLastAndStart can continue the
                // level in progress.
                Save(false);
            };

            _levelManager.OnInstantDrop += () =>
            {
                int score = GameRules.CalculateInstantDropPoints(_levelManager.GridSpaceTraveled);
                // The points depend on how far the piece fell. InstantDropCount is saved and
                // restored with the rest of the state.
                _gameData.ClassicScore.Value += GameRules.CalculateInstantDropPoints(_levelManager.GridSpaceTraveled);
                _gameData.InstantDropCount.Value++;
            };

            // Block events are static and are removed in OnDestroy, so a destroyed controller is
            // no longer called.
            Block.BlockDestroyed += OnBlockDestroyed;
            Block.StarGained += OnStarGained;

            // Decides what the new falling piece carries. How full the grid is, measured by its
            // highest closed row, indexes the liquid and bomb probability tables.
            _levelManager.OnLevelInitilized += () =>
            {
                if (_gameData.GameMode.Value == GameMode.Tutorial)
                    return;
                if (this._levelManager.Faller == null || _levelManager.Faller.Blocks == null || _levelManager.Faller.Blocks.Count == 0)
                    return;
                // Searches from two rows past the faller's smallest y. For example, faller blocks
                // at y 10 to 12 give maxY 8. A negative highestRow skips the liquid and bomb step,
                // but the ad block and star steps still run.
                int maxY = _levelManager.Faller.Blocks.Min((BlockData g) => g.Coordinate.y) - 2;
                int highestRow = this._levelManager.Grid.FindHighestClosedRow(maxY);
                if (_levelManager.Faller.Blocks.Count > 0)
                {
                    if (highestRow >= 0)
                    {
                        // Random.value lies in [0,1]. A table entry of 0.3 therefore gives liquid
                        // about 30% of the time.
                        bool spawnLiquid = UnityEngine.Random.value < GameRules.LiquidSpawnPossibilities[highestRow];
                        BombType bombType = GameRules.BombPossibilities[highestRow].Evaluate();

                        Debug.Log("Spawn:" + bombType.ToString());
                        Debug.Log("Spawn Rate:" + GameRules.BombPossibilities[highestRow][0].Possibility.ToString());

                        if (bombType == BombType.AdBomb)
                        {
                            Debug.Log("AdBomb activated");
                            Debug.Log("AdBomb Check:" + _adData.CheckAdShowRequirements(InGameAdTypes.AdBomb));
                            if (!_adData.CheckAdShowRequirements(InGameAdTypes.AdBomb))
                            {
                                Debug.Log("AdBomb Check:" + _blockBomb.CheckBlockBombRequirements());
                                // An AdBomb whose ad cannot be shown becomes a BlockBomb when the
                                // block bomb's own checks pass. Otherwise it falls back to
                                // BombType's zero value.
                                bombType = _blockBomb.CheckBlockBombRequirements() ? BombType.BlockBomb : 0;
                            }
                        }

                        if (spawnLiquid || bombType == BombType.BlockBomb)
                        {
                            int minX = _levelManager.Faller.Blocks.Min((BlockData k) => k.Coordinate.x);
                            int maxX = _levelManager.Faller.Blocks.Max((BlockData m) => m.Coordinate.x);
                            // Both the liquid and the block bomb go in one faller column within
                            // the faller's x range, the column that FindClosedColumnWithMostSpaces
                            // picks.
                            int x = this._levelManager.Grid.FindClosedColumnWithMostSpaces(minX, maxX, maxY);
                            var columnBlocks = _levelManager.Faller.Blocks.Where(t => t.Coordinate.x == x).ToList();
                            // If the chosen column holds no faller block, neither liquid nor block
                            // bomb is placed.
                            if (columnBlocks.Count > 0)
                            {
                                if (spawnLiquid)
                                {
                                    // Takes the topmost faller block in the column and moves one
                                    // cell above it. A top block at (3,7) gives (3,8).
                                    Vector2Int maxYElement = columnBlocks.OrderByDescending((BlockData b) => b.Coordinate.y).First().Block.GridIndex;
                                    maxYElement.y++;
                                    Block block = this._levelManager.Grid[maxYElement];
                                    // That cell joins the faller and is enabled only if it is not
                                    // already part of it, so the liquid block falls with the
                                    // piece.
                                    if (_levelManager.Faller.Blocks.All(b => b.Block != block))
                                    {
                                        block.Enabled = true;
                                        _levelManager.Faller.Blocks.Add(new BlockData() { Block = block, Coordinate = maxYElement });
                                    }
                                    block.BlockExtension = new LiquidBlockExtension(block, _liquid);
                                }
                                if (bombType == BombType.BlockBomb)
                                {
                                    Block bombBlock = columnBlocks.RandomElement().Block;
                                    bombBlock.BlockExtension = new BombBlockExtension(bombBlock, _blockBomb);
                                }
                            }
                        }
                        if (bombType == BombType.AdBomb)
                        {
                            // Row for the in-game ad bomb. With highestRow 10 and an exploded row
                            // amount of 3, this is min(8, 5) = 5. With highestRow 3 it is min(1,
                            // 2) = 1.
                            int adBombRow = Mathf.Min(highestRow - GameRules.IngameAdBombExplodedRowAmount + 1, Mathf.CeilToInt((float)highestRow * 0.5f));
                            List<int> freeColumns = new List<int>();
                            for (int k = 0; k < this._levelManager.Grid.Dimensions.x; k++)
                            {
                                Block rowBlock = this._levelManager.Grid[k, adBombRow];
                                // A cell counts as free when it is null or disabled. The bomb
                                // appears only if the row has at least one free cell.
                                if (rowBlock == null || !rowBlock.Enabled)
                                {
                                    freeColumns.Add(k);
                                }
                            }
                            if (freeColumns.Count != 0)
                            {
                                _inGameAdBomb.Appear(new Vector2Int(freeColumns.RandomElement(), adBombRow));
                            }
                        }
                    }
                    // An ad block needs no active ad bomb, no visible block ad, the AdBlock show
                    // checks passing, and highestRow of at most 4. A -1 from an empty grid also
                    // passes that last test.
                    if (!_inGameAdBomb.Active && !_blockAd.gameObject.activeSelf && _adData.CheckAdShowRequirements(InGameAdTypes.AdBlock) && highestRow <= 4)
                    {
                        var standardBlocks = _levelManager.Faller.Blocks.Select(b => b.Block).Where(b => b.BlockExtension is StandardBlockExtension).ToList();
                        if (standardBlocks.Count > 0)
                        {
                            Block adBlock = standardBlocks.RandomElement<Block>();
                            adBlock.BlockExtension = new AdBlockExtension(adBlock, _blockAd, _levelManager);
                            // Records now as the AdBlock time right after placing one;
                            // CheckAdShowRequirements for AdBlock runs above before any placement.
                            _adData.LastWatchedAdTimes[InGameAdTypes.AdBlock] = DateTime.Now;
                        }
                    }
                    // Every non-tutorial level with a faller gets exactly one star block. That
                    // block may also carry a liquid, bomb or ad extension.
                    _levelManager.Faller.Blocks.RandomElement().Block.HasStar = true;
                }
            };
        }

        /// <summary>
        /// Shows the update popup at most once. It returns early while the popup is open or after
        /// NewVersionView records it as shown.
        /// </summary>
        private void CheckVersion()
        {
            if(_newVersionView.IsActive || NewVersionView.IsShowed)
                return;

            if (_gameConfigManager.LatestUpdateResult == GameConfigManager.UpdateResult.Optional)
            {
                string lastShowTime = ObscuredPrefs.GetString("VersionControl");
                string versionId = "1.0";

                versionId = _gameConfigManager.LatestVersion.android_version;

                // An optional update is offered unless the stored "VersionControl" value equals
                // the latest android_version. In this branch, ShowPopup's first argument is always
                // false.
                if (string.IsNullOrEmpty(lastShowTime) || lastShowTime != versionId)
                {
                    _newVersionView.ShowPopup(_gameConfigManager.LatestUpdateResult == GameConfigManager.UpdateResult.Required, versionId);
                }
            }
            else if (_gameConfigManager.LatestUpdateResult == GameConfigManager.UpdateResult.Required)
            {
                // A required update always shows the forced popup, with "0" as its version text.
                _newVersionView.ShowPopup(true, "0");
            }
        }

        /// <summary>
        /// Tutorial mode zeroes continues and stars and refreshes the star view, but starts no
        /// level here.
        /// </summary>
        private void Start()
        {
            StarView starView = FindObjectOfType<StarView>();
            IsGameOvered = false;

            if (_gameData.GameMode.Value == GameMode.Tutorial)
            {
                _gameData.ContinuesSpent.Value = 0;
                _gameData.StarCount.Value = 0;

                starView.SetStarView();

                return;
            }

            bool isLoad = _gameData.GameMode.Value == GameMode.LoadLast;
            // A new game's first level is picked from no stars, not from an old save's.
            if (!isLoad)
                _gameData.StarCount.Value = 0;
            StartGame();

            // Only a new game clears continues (and, above, stars) and raises GameStarted. A loaded
            // game keeps its saved counts and resets the ad timers instead.
            if (!isLoad)
            {
                Debug.Log("Reseting ContinuesSpent Count");
                _gameData.ContinuesSpent.Value = 0;
                GameStarted.SafeInvoke();
            }
            else
            {
                CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Debug, "Reset Timer");
                _adData.ResetLastWatchedAdTimes();
            }

            if (starView != null)
            {
                starView.SetStarView();
            }
            // Time.time is scaled seconds since startup, so paused time does not advance it.
            _gameData.LastGameStartTime = Time.time;
        }

        /// <summary>
        /// Saves as post-round on the way out; in a game over or the tutorial, Save deletes the
        /// snapshot instead. Resets the time scale and hides the banner ad.
        /// </summary>
        private void OnDestroy()
        {
            Block.BlockDestroyed -= OnBlockDestroyed;
            Block.StarGained -= OnStarGained;
            Save(true);
            Time.timeScale = 1;
            _adManager.HideBanner();
        }

        private void OnBlockDestroyed(Block block)
        {
            // Only hard blocks score. The points use their starting durability, not what was left.
            HardBlockExtension extension = block.BlockExtension as HardBlockExtension;
            if (extension != null)
                _gameData.ClassicScore.Value += GameRules.CalculateHardBlockPoints(extension.StartDurability);
        }

        private void OnStarGained(Block block)
        {
            _gameData.AddStar(block, 1);
        }

        /// <summary>
        /// Picks the next level from the star count. Classic mode sets the drop interval from
        /// Difficulty first; Speed mode does not set it here. LoadLast mode hands off to
        /// LoadLastAndStart instead.
        /// </summary>
        public void StartGame()
        {
            if (_gameData.GameMode.Value == GameMode.Classic)
                _levelManager.Interval = GameRules.DifficultyList[(int)_gameData.Difficulty];

            if (_gameData.GameMode.Value == GameMode.LoadLast)
            {
                Debug.Log($"=====> Continues Count => {_gameData.ContinuesSpent.Value} : {_gameData.StarCount.Value}");
                LoadLastAndStart();
                return;
            }

            _levelManager.InitLevel(_gameData.Width, GameRules.GetLevel(_gameData.StarCount.Value));
        }

        public void Restart()
        {
            IsGameOvered = false;
            _gameData.ContinuesSpent.Value = 0;
            // The bomb and ad objects are hidden and moved back under this controller's transform
            // before the level resets.
            _blockBomb.gameObject.SetActive(false);
            _blockBomb.transform.SetParent(transform);
            _blockAd.transform.SetParent(transform);
            _blockAd.gameObject.SetActive(false);
            _inGameAdBomb.transform.SetParent(transform);
            _inGameAdBomb.gameObject.SetActive(false);
            // Stops the level manager's running coroutines before GameRestart listeners and
            // ResetLevel run.
            _levelManager.StopAllCoroutines();
            GameRestart.SafeInvoke();
            _levelManager.ResetLevel();
            if (_gameData.GameMode.Value == GameMode.Speed)
            {
                // Speed mode rounds the level down to a multiple of SpeedLevelIncrements. With
                // increments of 5, level 13 becomes 10.
                _gameData.LevelNo.Value -= _gameData.LevelNo.Value % GameRules.SpeedLevelIncrements;
            }
            else
            {
                _gameData.LevelNo.Value = 0;
            }

            _gameData.ResetScores();
            _gameData.LastGameStartTime = Time.time;
            _levelManager.ResetLevel();
            StartGame();
            GameStarted.SafeInvoke();
        }

        public void DropBomb()
        {
            // Does nothing with no bombs left or after the round. Otherwise it spends one bomb and
            // calls the two-argument DropBomb overload, which wipes GameRules.BombWipedRowAmount
            // rows.
            if (_gameData.BombAmount.Value > 0 && !_levelManager.PostRound)
            {
                _gameData.BombAmount.Value--;
                this.DropBomb(GameRules.BombWipedRowAmount, null);
            }
        }

        public void FireGameOver()
        {
            GameOver.SafeInvoke();
        }

        public void FireGameStarted()
        {
            _gameData.LastGameStartTime = Time.time;
            GameStarted.SafeInvoke();
        }

        /// <summary>
        /// Rebuilds the grid at the saved width with no level data. The callback passed to
        /// InitLevel restores the counters, GameMode, the blocks and the drop interval.
        /// </summary>
        private void LoadLastAndStart()
        {
            SavableLevelState savableLevelState = _savableLevelStateData.SavableLevelState;
            _levelManager.InitLevel(savableLevelState.Dimensions.x,
                null, () =>
                {
                    _gameData.LevelNo.Value = savableLevelState.Level;
                    _gameData.Difficulty = savableLevelState.Difficulty;
                    _gameData.ClassicScore.Value = savableLevelState.Score;
                    _gameData.GameMode.Value = savableLevelState.GameMode;
                    _levelManager.GridSpaceTraveled = savableLevelState.GridSpaceTraveled;
                    _levelManager.CurrentDeathHeight = savableLevelState.DeathHeight;
#pragma warning disable 612
                    _gameData.StarCount.Value = savableLevelState.StarCount;
#pragma warning restore 612
                    _gameData.BombAmount.Value = savableLevelState.BombAmount;
                    _gameData.ContinuesSpent.Value = savableLevelState.ContinuesSpent;
                    _gameData.PreviousHighScore.Value = savableLevelState.PreviousHighScore;
                    _gameData.InstantDropCount.Value = savableLevelState.InstantDropCount;

                    // Each saved cell gets back its type and enabled flag. A durability above 0
                    // marks a hard block, matching the 0 that Save writes for other blocks.
                    foreach (SavableBlockInfo savableBlockInfo in savableLevelState.Blocks)
                    {
                        Block block = _levelManager.Grid[savableBlockInfo.Coordinate];
                        if (savableBlockInfo.Durability > 0)
                        {
                            block.BlockExtension = new HardBlockExtension(block, savableBlockInfo.StartDurability)
                            {
                                Durability = { Value = savableBlockInfo.Durability }
                            };
                        }
                        block.Type = savableBlockInfo.Type;
                        block.Enabled = savableBlockInfo.Enabled;
                        // Enabled Faller and NextBasis cells rebuild the faller's block list from
                        // the grid.
                        if (savableBlockInfo.Enabled && (savableBlockInfo.Type == BlockType.Faller || savableBlockInfo.Type == BlockType.NextBasis))
                        {
                            _levelManager.Faller.Blocks.Add(new BlockData() { Block = block, Coordinate = block.GridIndex });
                        }
                    }
                    switch (_gameData.GameMode.Value)
                    {
                        case GameMode.Classic:
                            _levelManager.Interval = GameRules.DifficultyList[(int)_gameData.Difficulty];
                            break;
                        case GameMode.Speed:
                            // Uses the value of the largest key that is not above the level. Keys
                            // 0, 10 and 20 with level 15 give key 10's value. Last needs at least
                            // one key no greater than the level.
                            _levelManager.Interval = GameRules.SpeedIntervalDictionary
                                .OrderBy(x => x.Key)
                                .Last(x => x.Key <= _gameData.LevelNo.Value).Value;
                            break;
                        default:
                            break;
                    }
                });

            // A continued level with faller blocks resumes in place. A post-round save, or an
            // empty faller, starts a level through StartGame, which reads the GameMode set from
            // the save. A save that is neither and still has faller blocks calls neither.
            if (savableLevelState.IsLevelContinue && _levelManager.Faller.Blocks.Count > 0)
            {
                _levelManager.ContinueGame();
            }
            else if (savableLevelState.IsPostRound || _levelManager.Faller.Blocks.Count == 0)
            {
                this.StartGame();
            }
        }

        /// <summary>
        /// Writes into the existing snapshot object and then persists it. isPostRound tells
        /// LoadLastAndStart whether to start a new level or continue this one.
        /// </summary>
        private void Save(bool isPostRound)
        {
            if (IsGameOvered || _gameData.GameMode.Value == GameMode.Tutorial)
            {
                _savableLevelStateData.Delete();
                return;
            }

            SavableLevelState savableLevelState = _savableLevelStateData.SavableLevelState;
            savableLevelState.Level = _gameData.LevelNo.Value;
            savableLevelState.Difficulty = _gameData.Difficulty;
            savableLevelState.Dimensions = _levelManager.Grid.Dimensions;
            // A new list on each save, so cells from the previous save are not kept.
            savableLevelState.Blocks = new System.Collections.Generic.List<SavableBlockInfo>();
            savableLevelState.GameMode = _gameData.GameMode.Value;
            savableLevelState.GridSpaceTraveled = _levelManager.GridSpaceTraveled;
            savableLevelState.Score = _gameData.ClassicScore.Value;
            savableLevelState.DeathHeight = _levelManager.CurrentDeathHeight;
            savableLevelState.StarCount = _gameData.StarCount.Value;
            savableLevelState.IsPostRound = isPostRound;
            savableLevelState.BombAmount = _gameData.BombAmount.Value;
            savableLevelState.ContinuesSpent = _gameData.ContinuesSpent.Value;
            savableLevelState.PreviousHighScore = _gameData.PreviousHighScore.Value;
            savableLevelState.InstantDropCount = _gameData.InstantDropCount.Value;
            savableLevelState.IsLevelContinue = _levelManager.IsLevelContinue;
            // Records every grid cell, not only enabled ones, so loading can restore disabled
            // cells as well.
            _levelManager.Grid.ForEach(delegate (Vector2Int coord, Block block)
            {
                HardBlockExtension hardBlockExtension = block.BlockExtension as HardBlockExtension;
                savableLevelState.Blocks.Add(new SavableBlockInfo
                {
                    Enabled = block.Enabled,
                    Coordinate = coord,
                    Type = block.Type,
                    Durability = ((hardBlockExtension == null) ? 0 : hardBlockExtension.Durability.Value),
                    StartDurability = ((hardBlockExtension == null) ? 0 : hardBlockExtension.StartDurability)
                });
            });
            _savableLevelStateData.Save();
        }

        #endregion Public Methods
        #endregion Methods
    }
}
