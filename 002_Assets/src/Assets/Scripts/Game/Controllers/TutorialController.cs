/*
 * Runs the game's scripted tutorials by driving the level manager, the grid's blocks and a set of
 * on-screen hint objects from Unity coroutines. A first-time tutorial game plays a fixed list of
 * step coroutines in order: Tap, Slide, a run of Match steps and a Drop after each. Each step
 * restricts input by toggling per-cell tutorial extensions, animates a hand and block ghosts with
 * DOTween, and polls game state or the mouse until the player does the asked-for action. A second,
 * one-screen tutorial about blocked rows is started from the level-initialized event when a closed
 * row exists, and it destroys the controller once done. Shared state such as the hand, ghosts,
 * indicators and the dimmed-graphics list carries over from one step to the next, so the steps
 * rely on running in the listed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Views.Grid;
using Assets.Scripts.Game.Views.UI.Tutorial;
using Assets.Scripts.Helpers.Utility;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Game.Controllers
{
    public class TutorialController : MonoBehaviour
    {
        /// <summary>
        /// Key read through ObscuredPrefs in Tap; the basic tutorial's start is reported to
        /// TutorialData only when the stored value is above 0.
        /// </summary>
        public const string UserAgreementAcceptedPref = "UserAgreementAccepted";
        public Renderer WorldDimmer;
        public Button DropButton;
        public Button PauseButton;
        public Views.UI.GameUI.StarMeterView StarMeterView;
        public Canvas DimmedCanvas;
        public LevelBlocksData[] Data;

        /// <summary>
        /// Prefabs are loaded from Resources in Initialize and set to null when the blocked-block
        /// tutorial ends, so assets can be unloaded.
        /// </summary>
        [Header("Prefabs")] private TutorialAnimation _tutorialAnimationPrefab;
        private TutorialBlockGhost _tutorialBlockGhostPrefab;
        private TutorialTextBox _tutorialTextBoxPrefab;
        private TutorialMultiCellPointer _multiCellPointerPrefab;

        private GameData _gameData;
        private TutorialData _tutorialData;
        private AdData _adData;
        private LevelManager _levelManager;

        /// <summary>
        /// Set while either tutorial coroutine runs, so a level-initialized event cannot start the
        /// blocked-block tutorial on top of a running tutorial.
        /// </summary>
        private bool _tutorialOngoing;
        /// <summary>
        /// Objects made by the Spawn methods, destroyed together by ClearTutorialInstantiateds; the
        /// text box and multi-cell pointer are created directly and are not tracked here.
        /// </summary>
        [SerializeField] private ICollection<GameObject> _instantiated;
        /// <summary>
        /// Each dimmed graphic with its colour before dimming; null means the screen is not dimmed,
        /// which Dim and Undim both test.
        /// </summary>
        private ICollection<Pair<Graphic, Color>> _dimmedList;
        private TutorialPopup _tutorialPopup;
        /// <summary>
        /// Counts completed Drop steps so each one reports a distinct step name; reset to 0 in Tap.
        /// </summary>
        private int _dropNo;
        private GridVisualizerView _gridVisualizerView;
        private GameController _gameController;

        /// <summary>
        /// World-space y shift of the hand below cell (3,0) in the slide hint.
        /// </summary>
        private const float HandYOffset = -0.25f;
        private TutorialAnimation _blockIndicator;
        private TutorialAnimation _blockIndicator2;
        private TutorialAnimation _hand;
        /// <summary>
        /// Looping hint tween for the current step; steps kill it when the player acts and set it
        /// to null so the hint can be restarted later.
        /// </summary>
        private Tween _handAnim;
        /// <summary>
        /// Tap creates the first ghost and Slide adds four more, giving five; the later steps reuse
        /// these by index and assume at least as many as they address.
        /// </summary>
        private IList<TutorialBlockGhost> _blockGhosts;
        private TutorialTextBox _tutorialTextBox;
        private TutorialMultiCellPointer _multiCellPointer;

        /// <summary>
        /// One tutorial step, run as a nested coroutine; the caller waits for it to finish before
        /// starting the next.
        /// </summary>
        private delegate IEnumerator TutorialStep();

        /// <summary>
        /// A new array is built on each read; BasicTutorial reads it once. Drop follows Slide's
        /// three Match steps and Match4 so the player drops once after each, giving four Drop runs.
        /// </summary>
        private TutorialStep[] BasicTutorialSteps => new TutorialStep[]
        {
            Tap,
            Slide,
            Match,
            Drop,
            Match2,
            Drop,
            Match3,
            Drop,
            Match4,
            Drop
        };

        private TutorialStep[] BlockedBlockTutorialSteps => new TutorialStep[]
        {
            BlockedBlockTutorialStep
        };

        /// <summary>
        /// Called by Zenject once the dependencies are ready; WorldDimmer must already be assigned
        /// in the inspector, since it is used here.
        /// </summary>
        [Inject]
        public void Initialize(GameData gameData, TutorialData tutorialData, AdData adData, LevelManager levelManager, TutorialPopup tutorialPopup,
            GridVisualizerView gridVisualizerView, GameController gameController)
        {
            _gameData = gameData;
            _tutorialData = tutorialData;
            _adData = adData;
            _levelManager = levelManager;
            _tutorialPopup = tutorialPopup;
            _gridVisualizerView = gridVisualizerView;
            _gameController = gameController;
            _instantiated = new LinkedList<GameObject>();
            // Subscribed here and removed in OnDestroy or when the blocked-block tutorial
            // finishes, so a destroyed controller gets no more events.
            _levelManager.OnLevelInitilized += TutorialOnLevelInitialized;
            // The dimmer draws at -102, and block indicators are set to -101, so indicators show
            // above the dimmed world while other world objects stay under it.
            WorldDimmer.sortingOrder = -102;

            _tutorialAnimationPrefab = Resources.Load<TutorialAnimation>("TutorialPrefabs/TutorialAnimation");
            _tutorialBlockGhostPrefab = Resources.Load<TutorialBlockGhost>("TutorialPrefabs/BlockGhost");
            _tutorialTextBoxPrefab = Resources.Load<TutorialTextBox>("TutorialPrefabs/TutorialTextBox");
            _multiCellPointerPrefab = Resources.Load<TutorialMultiCellPointer>("TutorialPrefabs/TutorialMultiCellPointer");
        }

        /// <summary>
        /// Starts the blocked-block tutorial after a level loads only if no tutorial runs, it was
        /// never completed, and GetHighestClosedRow finds a row (a result of 0 or more).
        /// </summary>
        private void TutorialOnLevelInitialized()
        {
            if (!_tutorialOngoing && !_tutorialData.BlockedBlockTutorialCompleted.Value && GetHighestClosedRow() >= 0)
            {
                StartCoroutine(BlockedBlockTutorial());
            }
        }

        /// <summary>
        /// In Tutorial mode the basic tutorial runs; otherwise, if the blocked-block tutorial is
        /// already done, the controller has nothing left to do and removes itself. Otherwise it
        /// stays and waits for level-initialized events.
        /// </summary>
        private void Start()
        {
            if (_gameData.GameMode.Value == GameMode.Tutorial)
            {
                StartCoroutine(BasicTutorial());
            }
            else if (_tutorialData.BlockedBlockTutorialCompleted.Value)
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            _levelManager.OnLevelInitilized -= TutorialOnLevelInitialized;
        }

        /// <summary>
        /// Picks the row to search down from: the top row when the faller has no blocks, else two
        /// rows below the faller's lowest block. For example, a faller whose lowest block is at y =
        /// 7 gives a start row of 5, and Grid.FindHighestClosedRow does the search from there.
        /// </summary>
        private int GetHighestClosedRow()
        {
            var highestUsedRow = _levelManager.Faller.Blocks == null || _levelManager.Faller.Blocks.Count <= 0
                ? _levelManager.Grid.Dimensions.y - 1
                : _levelManager.Faller.Blocks.Min(block => block.Coordinate.y) - 2;
            return _levelManager.Grid.FindHighestClosedRow(highestUsedRow);
        }

        /// <summary>
        /// Uses difficulty entry 1 for the fall interval and builds the first level from Data[0];
        /// Match2, Match3 and Match4 later load Data[1] to Data[3].
        /// </summary>
        private IEnumerator BasicTutorial()
        {
            _tutorialOngoing = true;

            _levelManager.Interval = GameRules.DifficultyList[1];
            _levelManager.InitLevel(_gameData.Width, Data[0]);
            // yield return on a step's IEnumerator makes Unity run that step as a nested coroutine
            // and resume here only after it finishes.
            foreach (var t in BasicTutorialSteps)
            {
                yield return t();
            }

            // EndBasicTutorial restores the UI and grid before the mode switches to Classic at
            // Medium difficulty and the game-started event fires.
            EndBasicTutorial();

            _tutorialData.BasicTutorialCompleted.Value = true;
            _gameData.GameMode.Value = GameMode.Classic;
            _gameData.Difficulty = Difficulty.Medium;

            _gameController.FireGameStarted();

            _tutorialOngoing = false;

            // Second clear after the one in EndBasicTutorial; objects spawned after that one are
            // covered here.
            ClearTutorialInstantiateds();
        }

        /// <summary>
        /// Runs the single blocked-block step, records completion, then releases the prefabs,
        /// unsubscribes from level events and unloads assets nothing references any more before
        /// destroying this object.
        /// </summary>
        private IEnumerator BlockedBlockTutorial()
        {
            _tutorialOngoing = true;

            foreach (var t in BlockedBlockTutorialSteps)
            {
                yield return t();
            }

            _tutorialData.BlockedBlockTutorialCompleted.Value = true;

            _tutorialOngoing = false;
            _tutorialAnimationPrefab = null;
            _tutorialTextBoxPrefab = null;
            _tutorialBlockGhostPrefab = null;
            _multiCellPointerPrefab = null;

            _levelManager.OnLevelInitilized -= TutorialOnLevelInitialized;

            Resources.UnloadUnusedAssets();

            // The second argument of DestroyImmediate is allowDestroyingAssets, set to true here.
            DestroyImmediate(gameObject, true);
        }

        /// <summary>
        /// Spawned as a child of this controller and recorded for later deletion; the callers set
        /// sorting order and position.
        /// </summary>
        private TutorialAnimation SpawnTutorialAnimation()
        {
            var tutAnim = Instantiate(_tutorialAnimationPrefab, transform, false);
            _instantiated.Add(tutAnim.gameObject);
            return tutAnim;
        }

        private TutorialBlockGhost SpawnTutorialBlockGhost()
        {
            var ghost = Instantiate(_tutorialBlockGhostPrefab, transform, false);
            _instantiated.Add(ghost.gameObject);
            return ghost;
        }

        private void ClearTutorialInstantiateds()
        {
            // The coroutine takes what has been spawned so far; a second call, or a later spawn,
            // starts on a new list instead of changing the one being destroyed.
            StartCoroutine(DeleteInstantiatedObjects());
            _instantiated = new LinkedList<GameObject>();
        }

        /// <summary>
        /// Destroys one object, then waits three seconds before the next, so a list of n objects
        /// takes about 3·(n−1) seconds to empty.
        /// </summary>
        private IEnumerator DeleteInstantiatedObjects()
        {
            foreach (var obj in _instantiated)
            {
                Destroy(obj);
                yield return new WaitForSeconds(3);
            }

            _instantiated.Clear();
        }

        /// <summary>
        /// Returns at once if already dimmed; without this guard a second call would store the
        /// darkened colours as the originals and Undim could not restore them.
        /// </summary>
        private void Dim()
        {
            if (_dimmedList != null)
            {
                return;
            }

            StarMeterView.KillTween();
            // Color.Lerp with 0.6 moves each channel 60% of the way to black, e.g. white (1,1,1,1)
            // becomes (0.4,0.4,0.4,1); alpha also moves toward 1, so 0.5 becomes 0.8. ToList runs
            // the Select at once, since the lazy query alone would change no colour.
            _dimmedList = DimmedCanvas.GetComponentsInChildren<Graphic>()
                                      .Select(graphic =>
                                       {
                                           var origVal = new Pair<Graphic, Color>(graphic, graphic.color);
                                           graphic.color = Color.Lerp(graphic.color, Color.black, 0.6f);
                                           return origVal;
                                       })
                                      .ToList();
            // The world dimmer is set to 60% opaque black to match the canvas darkening.
            WorldDimmer.material.color = new Color(0,0,0,0.6f);
            WorldDimmer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Puts back every saved colour, hides the dimmer and resets the list to null so Dim can
        /// work again.
        /// </summary>
        private void Undim()
        {
            if (_dimmedList == null)
            {
                return;
            }

            foreach (var graphicColorPair in _dimmedList)
            {
                graphicColorPair.Variable1.color = graphicColorPair.Variable2;
            }

            WorldDimmer.gameObject.SetActive(false);
            StarMeterView.RefreshTween();
            _dimmedList = null;
        }

        /// <summary>
        /// First step: the player taps one cell to fill it, then taps again to clear it. The text
        /// box made here is kept outside the spawn list and destroyed at the end of Match.
        /// </summary>
        private IEnumerator Tap()
        {
            _tutorialTextBox = Instantiate(_tutorialTextBoxPrefab, transform, false);

            if (ObscuredPrefs.GetInt(UserAgreementAcceptedPref, 0) > 0)
            {
                _tutorialData.StartTutorial(TutorialType.BasicTutorial);
            }

            _dropNo = 0;

            DropButton.gameObject.SetActive(false);
            Dim();
            // Speed stays at 0 through Tap and Slide; Match sets it to 1 when the falling part of
            // the tutorial starts.
            _levelManager.SpeedMultiplier = 0;
            _blockGhosts = new List<TutorialBlockGhost>(5)
            {
                SpawnTutorialBlockGhost(),
            };
            // Every cell gets a tutorial extension; the steps then toggle Locked on chosen cells
            // to decide which ones the player may change.
            _levelManager.Grid.ForEach((coord, block) =>
            {
                block.BlockExtension = new TutorialBlockExtension(block, true);
            });

            // Cell (3,1) is the single tap target; its ghost sits on it and it alone is unlocked.
            var targetBlock = _levelManager.Grid[3, 1];
            var targetLoc = _levelManager.Grid.GetIndexLocation(targetBlock.GridIndex);
            _blockGhosts[0].transform.position = targetLoc;
            targetBlock.GetTutorialBlockExtension().Locked = false;
            _blockIndicator = SpawnTutorialAnimation();
            _blockIndicator.GetComponentInChildren<Renderer>().sortingOrder = -101;
            _hand = SpawnTutorialAnimation();
            _hand.GetComponent<Renderer>().sortingOrder = 1;
            _handAnim = HandClickAnimation(targetLoc, false);
            // One frame passes after spawning before the text box and cube indicator are shown.
            yield return null;
            _tutorialTextBox.Show(targetLoc, ScriptLocalization.Game_Tutorial_TapBuild);
            _blockIndicator.Play(TutorialAnimationType.CubeAppear, false, targetLoc);

            // Polls each frame until the tap fills the target cell.
            yield return new WaitUntil(() => targetBlock.Enabled);

            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "create");
            _handAnim.Kill(false);
            _tutorialTextBox.ShowThumbsUp(targetLoc);
            // The target is locked during the 1.5 s thumbs-up so the player cannot undo the tap,
            // then unlocked for the clear part.
            targetBlock.GetTutorialBlockExtension().Locked = true;
            yield return new WaitForSeconds(1.5f);
            targetBlock.GetTutorialBlockExtension().Locked = false;
            _blockGhosts[0].Play(TutorialBlockGhostAnimationType.Appear, true);
            _handAnim = HandClickAnimation(targetLoc, true);
            _tutorialTextBox.Show(targetLoc, ScriptLocalization.Game_Tutorial_TapClear);

            // Waits until the player clears the cell again.
            yield return new WaitUntil(() => !targetBlock.Enabled);

            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "delete");
            _blockGhosts[0].Play(TutorialBlockGhostAnimationType.Disappear, true);
            _handAnim.Kill(false);
            _tutorialTextBox.ShowThumbsUp(targetLoc);
            targetBlock.GetTutorialBlockExtension().Locked = true;
            yield return new WaitForSeconds(1.5f);
            _tutorialTextBox.Hide();
        }

        /// <summary>
        /// Builds an endless click hint: the hand starts half a unit plus one cell height below the
        /// target, rises in 0.5 s to half a unit below it, clicks and toggles ghost 0, then returns
        /// after a 0.3 s pause. With a cell height of 1, it travels from 1.5 below the target up to
        /// 0.5 below it. The delete flag swaps which ghost state shows at click and at return.
        /// </summary>
        private Tween HandClickAnimation(Vector2 targetPos, bool delete)
        {
            var startPos = targetPos + (-0.5f - _levelManager.Grid.SizePerElement.y) * Vector2.up;
            _hand.Play(TutorialAnimationType.HandAppear, false, startPos);
            return DOTween.Sequence()
                          .Append(_hand.transform.DOMove(targetPos + -0.5f * Vector2.up, 0.5f)
                                       .OnComplete(() =>
                                       {
                                           _hand.Play(TutorialAnimationType.HandClick, false);
                                           _blockGhosts[0].Play(delete ? TutorialBlockGhostAnimationType.Disappear : TutorialBlockGhostAnimationType.Appear, false);
                                       }))
                          .Append(_hand.transform.DOMove(startPos, 0.5f)
                                       .SetDelay(0.3f)
                                       .OnComplete(() =>
                                       {
                                           _blockGhosts[0].Play(delete ? TutorialBlockGhostAnimationType.Appear : TutorialBlockGhostAnimationType.Disappear, true);
                                       }))
                          .SetLoops(-1, LoopType.Restart)
                          .OnKill(() =>
                          {
                              _hand.transform.position = startPos;
                          });
        }

        /// <summary>
        /// Second step: the player drags across five cells of row 1 in one press to fill them, then
        /// drags back to clear them.
        /// </summary>
        private IEnumerator Slide()
        {
            // Brings the ghost count from one to five, one per cell in the blocks array below.
            for (var i = 0; i < 4; i++)
            {
                _blockGhosts.Add(SpawnTutorialBlockGhost());
            }

            foreach (var blockGhost in _blockGhosts)
            {
                blockGhost.Play(TutorialBlockGhostAnimationType.Disappear, true);
            }

            _blockIndicator.Play(TutorialAnimationType.RowAppear, false);

            var textPos = _levelManager.Grid.GetIndexLocation(new Vector2Int(3, 1));
            _handAnim = HandSlideAnimation();
            _tutorialTextBox.Show(textPos, ScriptLocalization.Game_Tutorial_SlideBuild);

            var blocks = new[]
            {
                _levelManager.Grid[1, 1],
                _levelManager.Grid[2, 1],
                _levelManager.Grid[3, 1],
                _levelManager.Grid[4, 1],
                _levelManager.Grid[5, 1],
            };
            for (var i = 0; i < blocks.Length; i++)
            {
                var ghost = _blockGhosts[i];
                ghost.transform.position = _levelManager.Grid.GetIndexLocation(blocks[i].GridIndex);
                ghost.Play(TutorialBlockGhostAnimationType.Disappear, true);
            }
            blocks.SetAllTutorialBlocksLocked(false);

            // While the button is held, success is checked and the hint is stopped so it doesn't
            // cover the drag; on release without success all five cells are reset to empty and the
            // hint restarts. A partial drag therefore never counts; all five must be filled in one
            // press.
            yield return new WaitUntil(() =>
            {
                if (Input.GetMouseButton(0))
                {
                    if (blocks.All(block=>block.Enabled))
                    {
                        return true;
                    }

                    _handAnim.Kill(false);
                    _handAnim = null;
                }
                else
                {
                    foreach (var block in blocks)
                    {
                        block.Enabled = false;
                    }

                    if (_handAnim == null)
                    {
                        _handAnim = HandSlideAnimation();
                    }
                }

                return false;
            });

            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "slide_create");
            // Cells are locked during the thumbs-up pause and unlocked before the clear part.
            blocks.SetAllTutorialBlocksLocked(true);
            foreach (var blockGhost in _blockGhosts)
            {
                blockGhost.Play(TutorialBlockGhostAnimationType.Appear, true);
            }

            _tutorialTextBox.Hide();
            _handAnim.Kill(false);
            _tutorialTextBox.ShowThumbsUp(textPos);
            yield return new WaitForSeconds(1.5f);
            blocks.SetAllTutorialBlocksLocked(false);
            _tutorialTextBox.Show(textPos, ScriptLocalization.Game_Tutorial_SlideClear);
            _handAnim = HandSlideAnimation(true);

            // Mirror of the first wait: success needs all five cleared in one press, and a release
            // refills every cell.
            yield return new WaitUntil(() =>
            {
                if (Input.GetMouseButton(0))
                {
                    if (blocks.All(block => !block.Enabled))
                    {
                        return true;
                    }

                    _handAnim.Kill(false);
                    _handAnim = null;
                }
                else
                {
                    foreach (var block in blocks)
                    {
                        block.Enabled = true;
                    }

                    if (_handAnim == null)
                    {
                        _handAnim = HandSlideAnimation(true);
                    }
                }

                return false;
            });

            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "slide_delete");
            _handAnim.Kill(false);
            _tutorialTextBox.ShowThumbsUp(textPos);
            foreach (var blockGhost in _blockGhosts)
            {
                blockGhost.Play(TutorialBlockGhostAnimationType.Disappear, true);
            }

            blocks.SetAllTutorialBlocksLocked(true);
            yield return new WaitForSeconds(1.5f);
            _tutorialTextBox.Hide();
        }

        /// <summary>
        /// Hand hint for Slide: it moves to a point two cells left and one cell up from start
        /// (right when reverse), holds, slides four cells the other way in 2 s, releases, then
        /// returns in 1 s. Starting near cell (3,0), the non-reverse path runs from about cell
        /// (1,1) to (5,1), over the five target cells.
        /// </summary>
        private Tween HandSlideAnimation(bool reverse = false)
        {
            Vector2 startPos = _levelManager.Grid.GetIndexLocation(new Vector2Int(3, 0)) + HandYOffset * Vector2.up;
            var endPos = startPos + new Vector2(_levelManager.Grid.SizePerElement.x * 2 * (reverse ? 1 : -1), _levelManager.Grid.SizePerElement.y);
            _hand.Play(TutorialAnimationType.HandAppear, false, startPos);
            var slideAnim = _hand.transform.DOMoveX(4 * (reverse ? -1 : 1) * _levelManager.Grid.SizePerElement.x, 2)
                                 .SetRelative()
                                 .SetEase(Ease.Linear)
                                 .OnComplete(() =>
                                 {
                                     _hand.Play(TutorialAnimationType.HandRelease, false);
                                 });
            slideAnim.OnUpdate(() =>
            {
                // Ghosts follow the hand: numGrey = ceil(progress × ghost count). With 5 ghosts at
                // 50%, ceil(2.5) = 3. The < binds tighter than ^, so the test is reverse ^ (i <
                // numGrey): forward, ghosts 0–2 appear and 3–4 are hidden; reverse indexes from
                // the end and flips the test, so ghosts 4, 3 and 2 are hidden while 1 and 0 stay
                // visible.
                var numGrey = Mathf.CeilToInt(slideAnim.ElapsedPercentage() * _blockGhosts.Count);
                for (var i = 0; i < _blockGhosts.Count; i++)
                {
                    var ghostIndex = reverse ? _blockGhosts.Count - 1 - i : i;
                    _blockGhosts[ghostIndex].Play((reverse ^ i < numGrey) ? TutorialBlockGhostAnimationType.Appear : TutorialBlockGhostAnimationType.Disappear, false);
                }
            });

            return DOTween.Sequence()
                          .Append(_hand.transform.DOMove(endPos, 0.5f)
                                       .OnComplete(() =>
                                       {
                                           _hand.Play(TutorialAnimationType.HandClickHold, false);
                                       }))
                          .Append(slideAnim)
                          .Append(_hand.transform.DOMove(startPos, 1f)
                                       .SetDelay(0.3f))
                          .SetLoops(-1, LoopType.Restart)
                          .OnKill(() =>
                          {
                              _hand.transform.position = startPos;
                              foreach (var blockGhost in _blockGhosts)
                              {
                                  blockGhost.Play(TutorialBlockGhostAnimationType.Disappear, true);
                              }
                          });
        }

        /// <summary>
        /// Third step: lets the level move until it has travelled 4 grid spaces, stops it, and asks
        /// the player to fill row 0 cells 1–4 plus cell (2,1) to match the shape at the faller
        /// space marked at (2,8).
        /// </summary>
        private IEnumerator Match()
        {
            _hand.Play(TutorialAnimationType.None, false);
            _levelManager.SpeedMultiplier = 1;
            _blockIndicator.gameObject.SetActive(false);

            yield return new WaitUntil(() => _levelManager.GridSpaceTraveled >= 4);

            _levelManager.SpeedMultiplier = 0;

            var fallerSpaceIndicator = SpawnTutorialAnimation();
            yield return null;
            fallerSpaceIndicator.Play(TutorialAnimationType.FallerSpaceAppear, false, _levelManager.Grid.GetIndexLocation(new Vector2Int(2, 8)));
            // A new indicator replaces the reference; the previous one stays deactivated and is
            // destroyed with the other spawned objects.
            _blockIndicator = SpawnTutorialAnimation();
            _blockIndicator.GetComponentInChildren<Renderer>().sortingOrder = -101;
            _blockIndicator.gameObject.SetActive(true);
            _blockIndicator.Play(TutorialAnimationType.BasisFillAppear, false, _levelManager.Grid.GetIndexLocation(new Vector2Int(2, 0)));

            var blocks = new[]
            {
                    _levelManager.Grid[1, 0],
                    _levelManager.Grid[2, 0],
                    _levelManager.Grid[3, 0],
                    _levelManager.Grid[4, 0],
                    _levelManager.Grid[2, 1]
            };

            // Walks all five ghosts and indexes blocks with the same index, so the ghost count
            // must not exceed this array's five entries.
            for (var i = 0; i < _blockGhosts.Count; i++)
            {
                var ghost = _blockGhosts[i];
                ghost.transform.position = _levelManager.Grid.GetIndexLocation(blocks[i].GridIndex);
                ghost.Play(TutorialBlockGhostAnimationType.Disappear, true);
            }

            _handAnim = HandMatchAnimation();
            blocks.SetAllTutorialBlocksLocked(false);

            // Success is checked every frame whether or not the button is held. Unlike Slide,
            // releasing does not reset cells already filled, and the hint only pauses during a
            // press.
            yield return new WaitUntil(() =>
            {
                if (blocks.All(block => block.Enabled))
                {
                    _handAnim.Kill(false);
                    return true;
                }

                if (Input.GetMouseButton(0))
                {
                    _handAnim.Kill(false);
                    _handAnim = null;
                }
                else if (_handAnim == null)
                {
                    _handAnim = HandMatchAnimation();
                }

                return false;
            });

            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "match1");

            blocks.SetAllTutorialBlocksLocked(true);
            _blockIndicator.Play(TutorialAnimationType.None, false);
            fallerSpaceIndicator.Play(TutorialAnimationType.None, false);
            _handAnim.Kill(false);
            // The text box is not used after this step, so it is destroyed here.
            Destroy(_tutorialTextBox.gameObject);
            yield return new WaitForSeconds(1);
            _levelManager.SpeedMultiplier = 1;
            // Speed returns to 1 after a 1 s pause, and the step ends once the level has travelled
            // 8 grid spaces, so the next Drop step starts from there.
            yield return new WaitUntil(() => _levelManager.GridSpaceTraveled >= 8);
        }

        /// <summary>
        /// Hand hint for Match. Start is cell (2,0) shifted one cell height and 0.25 further down;
        /// endPos is one cell left and one cell up from there. The hand first goes one cell right
        /// and up of endPos to click and show the last ghost, then drops to endPos, holds, and
        /// slides three cells right in 1 s while ghosts 0–3 fill.
        /// </summary>
        private Tween HandMatchAnimation()
        {
            var startPos = _levelManager.Grid.GetIndexLocation(new Vector2Int(2, 0)) - _levelManager.Grid.SizePerElement.y * Vector2.up + 0.25f * Vector2.down;
            var endPos = startPos + new Vector2(-_levelManager.Grid.SizePerElement.x, _levelManager.Grid.SizePerElement.y);
            _hand.Play(TutorialAnimationType.HandAppear, false, startPos);
            var slideAnim = _hand.transform.DOMoveX(3 * _levelManager.Grid.SizePerElement.x, 1)
                .SetRelative()
                .SetEase(Ease.Linear)
                .OnComplete(() => { _hand.Play(TutorialAnimationType.HandRelease, false); });
            slideAnim.OnUpdate(() =>
            {
                // Four ghosts fill in turn: at 30% progress ceil(1.2) = 2, so ghosts 0 and 1 show.
                var numGrey = Mathf.CeilToInt(slideAnim.ElapsedPercentage() * 4f);
                for (var i = 0; i < 4; i++)
                {
                    _blockGhosts[i].Play((i < numGrey) ? TutorialBlockGhostAnimationType.Appear : TutorialBlockGhostAnimationType.Disappear, false);
                }
            });

            return DOTween.Sequence()
                .Append(_hand.transform.DOMove(endPos + _levelManager.Grid.SizePerElement, 0.5f).OnComplete(() =>
                {
                    _hand.Play(TutorialAnimationType.HandClick, false);
                    _blockGhosts[_blockGhosts.Count - 1].Play(TutorialBlockGhostAnimationType.Appear, false);
                }))
                .Append(_hand.transform.DOMove(endPos, 0.25f)
                    .OnComplete(() =>
                    {
                        _hand.Play(TutorialAnimationType.HandClickHold, false);
                    })
                    .SetDelay(0.5f))
                .Append(slideAnim)
                .Append(_hand.transform.DOMove(startPos, 0.5f)
                    .SetDelay(0.3f))
                .SetLoops(-1, LoopType.Restart)
                .OnKill(() =>
                {
                    _hand.transform.position = startPos;
                    foreach (var blockGhost in _blockGhosts)
                    {
                        blockGhost.Play(TutorialBlockGhostAnimationType.Disappear, true);
                    }
                })
                .OnStepComplete(() =>
                {
                    // At the end of each loop the ghost at the last index is hidden again, so
                    // every pass shows it being clicked anew.
                    _blockGhosts[_blockGhosts.Count-1].Play(TutorialBlockGhostAnimationType.Disappear, false);
                });
        }

        /// <summary>
        /// Shows the drop button and a clicking hand over it; the hand's sorting order 1001 puts it
        /// above other renderers so it stays visible on the button.
        /// </summary>
        private IEnumerator Drop()
        {
            _hand.gameObject.SetActive(true);
            _hand.Play(TutorialAnimationType.None, false);
            _levelManager.SpeedMultiplier = 0;
            DropButton.gameObject.SetActive(true);
            _hand.GetComponentInChildren<Renderer>().sortingOrder = 1001;
            _hand.Play(TutorialAnimationType.HandClick, true, DropButton.transform.position - 0.5f * Vector3.up);

            // This class leaves SpeedMultiplier at 0 during the wait, so it ends only when other
            // code raises it above 0.1.
            yield return new WaitUntil(()=> _levelManager.SpeedMultiplier > 0.1f);

            _hand.gameObject.SetActive(false);
            DropButton.gameObject.SetActive(false);

            _dropNo++;
            // The four Drop runs report fast_drop1 to fast_drop4.
            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "fast_drop" + _dropNo);
        }

        /// <summary>
        /// Fourth step: waits for the round to end, pauses 2 s, loads Data[1] and asks for three
        /// cells on an L path from (3,1) down to (3,0) and right to (4,0).
        /// </summary>
        private IEnumerator Match2()
        {
            yield return new WaitUntil(() => _levelManager.PostRound);

            yield return new WaitForSeconds(2);

            _levelManager.InitLevel(_gameData.Width, Data[1]);
            _levelManager.SpeedMultiplier = 0;
            var blocks = new[]
            {
                _levelManager.Grid[3, 1],
                _levelManager.Grid[3, 0],
                _levelManager.Grid[4, 0]
            };
            for (var i = 0; i < blocks.Length; i++)
            {
                _blockGhosts[i].transform.position = _levelManager.Grid.GetIndexLocation(blocks[i].GridIndex);
            }

            _blockIndicator.gameObject.SetActive(true);
            _blockIndicator.transform.position = _levelManager.Grid.GetIndexLocation(new Vector2Int(3, 0));
            _blockIndicator.Play(TutorialAnimationType.BasisLAnimation, false);
            // Only cells without a tutorial extension get a new one, so cells that already have
            // one keep their current Locked state.
            _levelManager.Grid.ForEach((coord, block) =>
            {
                if(!(block.BlockExtension is TutorialBlockExtension))
                {
                    block.BlockExtension = new TutorialBlockExtension(block, true);
                }
            });
            blocks.SetAllTutorialBlocksLocked(false);
            _handAnim = HandMatch2Animation();

            yield return new WaitUntil(() =>
            {
                if (blocks.All(block => block.Enabled))
                {
                    return true;
                }

                if (Input.GetMouseButton(0))
                {
                    _handAnim.Kill();
                    _handAnim = null;
                }
                else if (_handAnim == null)
                {
                    _handAnim = HandMatch2Animation();
                }

                return false;
            });
            _handAnim.Kill();
            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "match2");

            blocks.SetAllTutorialBlocksLocked(true);
            _blockIndicator.gameObject.SetActive(false);
        }

        /// <summary>
        /// Drags the hand down one cell and then right one cell, 0.5 s each, along the three target
        /// cells, looping until killed. At the end of each loop the hand is deactivated and all
        /// ghosts are hidden.
        /// </summary>
        private Tween HandMatch2Animation()
        {
            _hand.gameObject.SetActive(true);
            var startPos = _levelManager.Grid.GetIndexLocation(new Vector2Int(3, 1));
            _hand.Play(TutorialAnimationType.HandClickHold, false, startPos);
            var retVal = DOTween.Sequence()
                .Append(_hand.transform.DOMove(-_levelManager.Grid.SizePerElement.y * Vector2.up, 0.5f).SetRelative())
                .Append(_hand.transform.DOMove(Vector2.right * _levelManager.Grid.SizePerElement.x, 0.5f).SetRelative())
                .SetLoops(-1, LoopType.Restart)
                .OnKill(() =>
                {
                    _hand.transform.position = startPos;
                })
                .OnStepComplete(() =>
                {
                    _hand.gameObject.SetActive(false);
                    foreach (var ghost in _blockGhosts)
                    {
                        ghost.Play(TutorialBlockGhostAnimationType.Disappear, true);
                    }
                });
            retVal.OnUpdate(() =>
            {
                // Ghosts fill as time passes: numGrey = floor(elapsed / duration × 3 − 0.1). With
                // a 1 s loop, 0 s gives floor(−0.1) = −1 (none shown), 0.5 s gives floor(1.4) = 1
                // (ghosts 0 and 1), and just before 1 s gives 2 (all three).
                var numGrey = Mathf.FloorToInt(retVal.Elapsed(false) / retVal.Duration(false) * 3f + -0.1f);
                for (var i = 0; i < 3; i++)
                {
                    _blockGhosts[i].Play(i <= numGrey ? TutorialBlockGhostAnimationType.Appear : TutorialBlockGhostAnimationType.Disappear , false);
                }
            });
            return retVal;
        }

        /// <summary>
        /// Fifth step: after the next round ends, loads Data[2] and marks a single cube at (3,0)
        /// and a vertical shape at (6,0,6,1); it waits, with no hand hint, until all three cells
        /// are filled.
        /// </summary>
        private IEnumerator Match3()
        {
            yield return new WaitUntil(() => _levelManager.PostRound);

            yield return new WaitForSeconds(2);
            _levelManager.InitLevel(_gameData.Width, Data[2]);
            _levelManager.SpeedMultiplier = 0;
            _blockIndicator2 = SpawnTutorialAnimation();
            _blockIndicator2.GetComponentInChildren<Renderer>().sortingOrder = -101;
            var blocks = new[]
            {
                _levelManager.Grid[3, 0],
                _levelManager.Grid[6, 0],
                _levelManager.Grid[6, 1]
            };
            _blockIndicator = SpawnTutorialAnimation();
            _blockIndicator.GetComponentInChildren<Renderer>().sortingOrder = -101;
            _blockIndicator.gameObject.SetActive(true);
            _blockIndicator.transform.position = _levelManager.Grid.GetIndexLocation(new Vector2Int(3, 0));
            _blockIndicator2.transform.position = _levelManager.Grid.GetIndexLocation(new Vector2Int(6, 0));
            _blockIndicator.Play(TutorialAnimationType.CubeAppear, false);
            _blockIndicator2.Play(TutorialAnimationType.BasisIAnimation, false);
            _levelManager.Grid.ForEach((coord, block) =>
            {
                if (!(block.BlockExtension is TutorialBlockExtension))
                {
                    block.BlockExtension = new TutorialBlockExtension(block, true);
                }
            });
            blocks.SetAllTutorialBlocksLocked(false);

            yield return new WaitUntil(() => blocks.All(block => block.Enabled));

            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "match3");

            blocks.SetAllTutorialBlocksLocked(true);
            _blockIndicator.gameObject.SetActive(false);
            _blockIndicator2.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sixth step: after the next round ends, loads Data[3] and asks for two shapes at once,
        /// row 0 cells 0–3 with (1,1), and an inverse L of (5,0),(6,0),(6,1). It waits, with no
        /// hand hint, until all eight cells are filled.
        /// </summary>
        private IEnumerator Match4()
        {
            yield return new WaitUntil(() => _levelManager.PostRound);

            yield return new WaitForSeconds(2);
            _levelManager.InitLevel(_gameData.Width, Data[3]);
            _levelManager.SpeedMultiplier = 0;
            var blocks = new[]
            {
                _levelManager.Grid[0, 0],
                _levelManager.Grid[1, 0],
                _levelManager.Grid[2, 0],
                _levelManager.Grid[3, 0],
                _levelManager.Grid[1, 1],
                _levelManager.Grid[5, 0],
                _levelManager.Grid[6, 0],
                _levelManager.Grid[6, 1]
            };
            _blockIndicator = SpawnTutorialAnimation();
            _blockIndicator.GetComponentInChildren<Renderer>().sortingOrder = -101;
            _blockIndicator2 = SpawnTutorialAnimation();
            _blockIndicator2.GetComponentInChildren<Renderer>().sortingOrder = -101;
            _blockIndicator.gameObject.SetActive(true);
            _blockIndicator2.gameObject.SetActive(true);
            _blockIndicator.transform.position = _levelManager.Grid.GetIndexLocation(new Vector2Int(1, 0));
            _blockIndicator2.transform.position = _levelManager.Grid.GetIndexLocation(new Vector2Int(6, 0));
            _blockIndicator.Play(TutorialAnimationType.BasisFillAppear, false);
            _blockIndicator2.Play(TutorialAnimationType.InverseL, false);
            _levelManager.Grid.ForEach((coord, block) =>
            {
                if (!(block.BlockExtension is TutorialBlockExtension))
                {
                    block.BlockExtension = new TutorialBlockExtension(block, true);
                }
            });
            blocks.SetAllTutorialBlocksLocked(false);

            yield return new WaitUntil(() => blocks.All(block => block.Enabled));

            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "match4");

            blocks.SetAllTutorialBlocksLocked(true);
            _blockIndicator.gameObject.SetActive(false);
            _blockIndicator2.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the hidden buttons, undims, removes the extension from every cell so normal
        /// input resumes, resets ad watch times, and queues spawned objects for deletion.
        /// </summary>
        private void EndBasicTutorial()
        {
            DropButton.gameObject.SetActive(true);
            PauseButton.gameObject.SetActive(true);
            Undim();
            _levelManager.Grid.ForEach((coord, block) =>
            {
                block.BlockExtension = null;
            });
            _adData.ResetLastWatchedAdTimes();

            ClearTutorialInstantiateds();
        }

        /// <summary>
        /// Blocked-row step: freezes the level, hides the buttons, and points at two cells of the
        /// highest closed row before showing two popups in turn. Play resumes after the second is
        /// closed.
        /// </summary>
        private IEnumerator BlockedBlockTutorialStep()
        {
            yield return null;
            _gridVisualizerView.SetBlockedRowMaterials(BlockedRowMaterialType.Blinking);
            _multiCellPointer = Instantiate(_multiCellPointerPrefab, transform, false);
            _multiCellPointer.Initialize(_levelManager);
            DropButton.gameObject.SetActive(false);
            PauseButton.gameObject.SetActive(false);
            _levelManager.SpeedMultiplier = 0;
            // Only cells with a standard extension are swapped for a tutorial one; cells with
            // other extension types or none are left as they are.
            for (var x = 0; x < _levelManager.Grid.Dimensions.x; x++)
            {
                for (var y = 0; y < _levelManager.Grid.Dimensions.y; y++)
                {
                    var block = _levelManager.Grid[x, y];
                    if (block.BlockExtension is StandardBlockExtension)
                    {
                        block.BlockExtension = new TutorialBlockExtension(block, true);
                    }
                }
            }

            var highestUsedRow = GetHighestClosedRow();
            // Finds the first column whose cell in the closed row is empty while the cell above is
            // filled; if none matches, column 0 is used.
            var targetX = 0;
            for (var x = 0; x < _levelManager.Grid.Dimensions.x; x++)
            {
                if (!_levelManager.Grid[x, highestUsedRow].Enabled && _levelManager.Grid[x, highestUsedRow + 1].Enabled)
                {
                    targetX = x;
                    break;
                }
            }
            _multiCellPointer.Show(new[] { new Vector2Int(targetX, highestUsedRow), new Vector2Int(targetX, highestUsedRow + 1) });
            _tutorialPopup.Show(ScriptLocalization.Game_Tutorial_Mismatch, new Vector2(0.5f, 0.75f), ScriptLocalization.Game_Tutorial_Next);
            _tutorialPopup.SetButton(() =>
            {
                _tutorialPopup.Hide();
            });
            // Each popup's button hides it, and the wait ends when the popup object is no longer
            // active.
            yield return new WaitUntil(() => !_tutorialPopup.gameObject.activeSelf);
            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "popup_next1");
            _tutorialPopup.Show(ScriptLocalization.Game_Tutorial_PerfectMatch, new Vector2(0.5f, 0.75f), ScriptLocalization.Game_Tutorial_Ok);
            _tutorialPopup.SetButton(() =>
            {
                _tutorialPopup.Hide();
            });
            yield return new WaitUntil(() => !_tutorialPopup.gameObject.activeSelf);
            _multiCellPointer.Hide();
            _levelManager.SpeedMultiplier = 1;
            DropButton.gameObject.SetActive(true);
            PauseButton.gameObject.SetActive(true);
            // Every cell that now has a tutorial extension is left with none, including cells that
            // had a standard extension before this step.
            for (var x = 0; x < _levelManager.Grid.Dimensions.x; x++)
            {
                for (var y = 0; y < _levelManager.Grid.Dimensions.y; y++)
                {
                    var block = _levelManager.Grid[x, y];
                    if (block.BlockExtension is TutorialBlockExtension)
                    {
                        block.BlockExtension = null;
                    }
                }
            }
            Destroy(_multiCellPointer.gameObject);
            _gridVisualizerView.SetBlockedRowMaterials(BlockedRowMaterialType.Standard);
            _tutorialData.TutorialStep(TutorialType.BasicTutorial, "popup_next2");
            // Events from this step are recorded under the basic tutorial type, then that tutorial
            // is marked complete.
            _tutorialData.CompleteTutorial(TutorialType.BasicTutorial);
        }
    }
}
