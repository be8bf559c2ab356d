/*
 * Runs one falling-block round on a BlockGrid. InitLevel fills the grid with disabled blocks,
 * places the basis on the first round and the faller, then starts the drop timer. Update scales
 * frame time by SpeedMultiplier and feeds it to Tick, which slides faller blocks toward their
 * cells. When the timer runs out, Tick calls GameLoop, which moves the faller down one row. Once
 * that fails, GameLoop enters the post-round and starts the subclass's LevelComplete coroutine,
 * whose callback raises OnLevelOver. Taps reach Interact, which toggles grid cells. Pausing is
 * held per source object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Audio;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Models.Levels
{
	public class RowsClearedInfo
	{
		public IList<RowInfo> Rows;
	}

	public class RowInfo
	{
		public int Y;
		public bool MixedRow;
	}

	public abstract class LevelManager : MonoBehaviour
	{
		/// <summary>
		/// DropDelay and DropDuration shape the eased slide in Tick. A block waits this long in its
		/// old row, then moves down over DropDuration.
		/// </summary>
		public const float DropDelay = 0.1f;
		public const float DropDuration = 0.1f;
		/// <summary>
		/// Remaining time below this is treated as zero, both in Update's loop and in Tick's expiry
		/// check.
		/// </summary>
		private const float TimeEpsilon = 0.0001f;
		/// <summary>
		/// Drop sets SpeedMultiplier to this, so the timer runs ten times as fast until InitLevel
		/// resets it to 1.
		/// </summary>
		private const float FastPushFactor = 10f;
		public BlockChunk Faller { get; private set; }

		/// <summary>
		/// Counts successful one-row drops; InitLevel resets it to 0 whenever it receives a level.
		/// </summary>
		public int GridSpaceTraveled { get; set; }

		public BlockGrid Grid { get; private set; }

		public event Action OnLevelInitilized;
		public event Action<bool> OnLevelOver;
		public event Action<bool> OnPlayingChanged;
		public event Action<Block, bool> OnBlockToggleAttempted;
		public event Action OnShift;
		public event Action<RowsClearedInfo> OnRowsCleared;
		public event Action OnDrop;
		public event Action OnPostLevelEntered;
		public event Action OnIslandBlocksContact;
		public event Action OnBlockedRowsUpdated;
		public event Action OnInstantDrop;
		public event Action<bool> OnPauseChanged;

		private AudioManager _audioManager;
		private float _timer;
		private float _currentInterval;
		private bool _postRound;
		private BlockFactory _blockFactory;
		private Coroutine _levelCompleteCoroutine;
		/// <summary>
		/// Holds the sources that currently request a pause; Paused is true while any source
		/// remains.
		/// </summary>
		private ICollection<object> _paused;
		public bool IsLevelContinue;
		public int CurrentDeathHeight { get; set; }
		protected BlockFactory BlockFactory
		{
			get { return _blockFactory; }
			private set { _blockFactory = value; }
		}

		public bool PostRound
		{
			get { return _postRound; }
			// OnPlayingChanged receives the inverse (playing = not post-round) and fires only on
			// an actual change.
			private set
			{
				if (_postRound == value)
				{
					return;
				}
				_postRound = value;
				OnPlayingChanged.SafeInvoke(!value);
			}
		}

		public bool Paused
		{
			get { return _paused.Any(); }
		}

		public float SpeedMultiplier { get; set; }
		public float Interval { get; set; }
		protected bool IsFirstRound { get; set; }
		protected bool IsWaCBombDropped { get; set; }
		protected bool IsAdBombDropped { get; set; }
		protected bool IsBlockBombDropped { get; set; }

		private TutorialData _tutorialData;

		public abstract IEnumerator LevelComplete(Action<bool> successCallback);
		
		[Inject]
		private void Initialize(AudioManager audioManager, TutorialData tutorialData)
		{
			_tutorialData = tutorialData;
			_audioManager = audioManager;
		}
		/// <summary>
		/// Creates the pause collection that Paused, Tick and SetPaused read, so Awake has to run
		/// before those are used.
		/// </summary>
		private void Awake()
		{
			Grid = GetComponentInChildren<BlockGrid>();
			IsFirstRound = true;
			SpeedMultiplier = 1f;
			_paused = new LinkedList<object>();
		}

		protected virtual void Update()
		{
			// Each pass removes at most the remaining timer from delta, so one long frame can
			// finish an interval and begin the next. With timer 0.1, delta 0.25 and Interval 0.5,
			// the first pass reaches zero and runs GameLoop. The second pass then spends the last
			// 0.15 on the new interval. The loop stops once the round enters post-round.
			float delta = Time.deltaTime*SpeedMultiplier;
			while (delta > TimeEpsilon && !PostRound)
			{
				var subtract = Mathf.Min(_timer, delta);
				Tick(delta);
				delta -= subtract;
			}
		}

		private void OnDestroy()
		{
			Grid = null;
			BlockFactory = null;
			Faller = null;
		}

		[Inject]
		public void Initialize(BlockFactory blockFactory)
		{
			BlockFactory = blockFactory;
		}

		public virtual void ResetLevel()
		{
			foreach (Transform child in Grid.transform)
			{
				Destroy(child.gameObject);
			}
			transform.localPosition = Vector3.zero;
			Grid.Init();
			IsFirstRound = true;
		}

		/// <summary>
		/// The width changes while the height stays the same. Empty cells get new disabled blocks
		/// from the factory, and the basis is placed only on the first round. beforeInit runs after
		/// placement but before the drop flags are cleared and OnLevelInitilized fires. The timer
		/// starts at a full Interval.
		/// </summary>
		public virtual void InitLevel(int width, LevelBlocksData level = null, Action beforeInit = null)
		{
			// A level-complete coroutine still running from the previous round is stopped so its
			// callback cannot end the new round.
			if (_levelCompleteCoroutine != null)
			{
				StopCoroutine(_levelCompleteCoroutine);
			}
			IsLevelContinue = true;
			SpeedMultiplier = 1f;
			Grid.Dimensions = new Vector2Int(width, Grid.Dimensions.y);
			if (!Grid.IsInitialized)
			{
				Grid.Init();
			}
			for (var x = 0; x < Grid.Dimensions.x; x++)
			{
				for (var y = 0; y < Grid.Dimensions.y; y++)
				{
					if (Grid[x, y]) continue;
					var block = BlockFactory.Create();
					block.transform.localPosition = Grid.GetIndexLocation(new Vector2Int(x, y));
					Grid[x, y] = block;
					block.Enabled = false;
				}
			}
			if (Faller != null)
			{
				Faller = null;
			}
			Faller = new BlockChunk();
			if (level != null) 
			{
				GridSpaceTraveled = 0;
				if (IsFirstRound)
				{
					SetBlockSetData(level.Basis, Vector2Int.zero, BlockType.Basis);
				}
				int fallerSpawnOffset = level.FallerSpawnOffset;
				// The faller is laid out starting at row FallerSpawnOffset, with its own random
				// horizontal offset.
				SetBlockSetData(level.Faller, new Vector2Int(0, fallerSpawnOffset), BlockType.Faller);
				CurrentDeathHeight = 10;
			}
			beforeInit.SafeInvoke();
			IsFirstRound = false;
			IsWaCBombDropped = false;
			IsAdBombDropped = false;
			IsBlockBombDropped = false;
			OnLevelInitilized.SafeInvoke();
			_currentInterval = Interval;
			_timer = _currentInterval;
			PostRound = false;
			FireBlockedRowsUpdated();
		}

		public void ContinueGame()
		{
			// Stops only the pending level-complete coroutine; PostRound and the other round state
			// are left as they are.
			if (_levelCompleteCoroutine != null)
			{
				StopCoroutine(_levelCompleteCoroutine);
			}
		}
		
		private void GameLoop()
		{
			// The timer restarts before the shift, so the next drop is a full Interval away
			// whichever branch runs.
			PostRound = false;
			_currentInterval = Interval;
			_timer = _currentInterval;
			var coords = Faller.GetCoords();
			// On success, the coordinate list passed to Grid.Shift is stored back into the faller.
			if (Grid.Shift(Vector2Int.down, coords))
			{
				Faller.SetCoords(coords);
				GridSpaceTraveled++;
			}
			else
			{
				// A blocked faller ends the round: ticking stops and the subclass's LevelComplete
				// decides success. OnDrop still fires after either branch.
				PostRound = true;
				OnPostLevelEntered.SafeInvoke();
			
				_levelCompleteCoroutine = StartCoroutine(LevelComplete(success =>
				{
					IsLevelContinue = false;
					OnLevelOver.SafeInvoke(success);
				}));
				
			}
			OnDrop.SafeInvoke();
		}

		private void Tick(float delta)
		{
			if (Paused)
			{
				return;
			}
			// The timer never goes below zero, so the expiry check below fires exactly once per
			// interval.
			_timer = Mathf.Max(_timer - delta, 0f);
			foreach (var block in Faller.Blocks)
			{
				var loc = block.Block.transform.localPosition;
				var indexLoc = Grid.GetIndexLocation(block.Coordinate);
				loc.x = indexLoc.x;
				// Below 1.5x speed the offset is eased. With Interval 1 and timer 0.85, (1 - 0.95)
				// / 0.1 = 0.5 places the block half a cell above its cell. Lerp clamps the outside
				// values to one cell and zero. At faster speeds the offset is timer / interval.
				// Min keeps a block from ever moving back up.
				loc.y = Mathf.Min(
					indexLoc.y + (Grid.SizePerElement.y *
					              (SpeedMultiplier < 1.5f ? Mathf.Lerp(1f, 0f, (_currentInterval - (_timer + DropDelay)) / DropDuration) : (_timer / _currentInterval))),
					loc.y);
				block.Block.transform.localPosition = loc;
			}
			if (_timer < TimeEpsilon)
			{
				GameLoop();
			}
		}

		private void SetBlockSetData(BlockSetData blockSetData, Vector2Int offset, BlockType blockType)
		{
			// Picks a random column shift from 0 to the spare width inclusive: for a 6-wide grid
			// and a 4-wide set, 0, 1 or 2.
			var random = UnityEngine.Random.Range(0, Grid.Dimensions.x - blockSetData.Dimensions.x + 1);
			offset += Vector2Int.right * random;
			for (int i = 0; i < blockSetData.Dimensions.y; i++)
			{
				for (int j = 0; j < blockSetData.Dimensions.x; j++)
				{	
					var gridBlock = Grid[j + offset.x, i + offset.y];
					// Cells already enabled are kept, so the new set never overwrites blocks in
					// place.
					if (gridBlock.Enabled)
					{ 
						continue;
					}
					var currentBlockInfo = blockSetData.GetBlockInfo(new Vector2Int(j, i));
					gridBlock.Enabled = currentBlockInfo.Exists;
					if (currentBlockInfo.Durability > 0)
					{
						gridBlock.BlockExtension = new HardBlockExtension(gridBlock, currentBlockInfo.Durability);
					}
					gridBlock.Type = blockType;
					// Faller and NextBasis cells that exist join the faller with their grid
					// coordinates, so GameLoop moves them.
					if (blockType == BlockType.Faller || blockType == BlockType.NextBasis)
					{
						if (currentBlockInfo.Exists)
						{
							Faller.Blocks.Add(new BlockData {Block = gridBlock, Coordinate = new Vector2Int(j, i) + offset});
						}
					}
				}
			}
		}

		protected void FireBlockToggleAttemptedEvent(Block block, bool success)
		{
			OnBlockToggleAttempted.SafeInvoke(block, success);
		}

		protected void FireShiftEvent()
		{
			OnShift.SafeInvoke();
		}

		protected void FireRowsClearedEvent(RowsClearedInfo rowsClearedInfo)
		{
			OnRowsCleared.SafeInvoke(rowsClearedInfo);
		}

		protected void FireIslandBlocksContactEvent()
		{
			OnIslandBlocksContact.SafeInvoke();
		}

		protected void FireBlockedRowsUpdated()
		{
			OnBlockedRowsUpdated.SafeInvoke();
		}

		public void Drop()
		{
			// OnInstantDrop fires only on the first Drop of a round, since later calls find the
			// multiplier already at the fast value.
			var changed = !Mathf.Approximately(SpeedMultiplier, FastPushFactor);
			SpeedMultiplier = FastPushFactor;
			if (changed)
			{
				OnInstantDrop.SafeInvoke();
			}
		}

		public virtual BlockSetData GenerateNextBasis(LevelBlocksData level)
		{
			return level.Basis.Clone();
		}
		

		public virtual LevelInteractionResult Interact(Vector2Int loc)
		{
			if (Paused)
			{
				return LevelInteractionResult.None;
			}
			if (PostRound)
			{
				return LevelInteractionResult.None;
			}
			// Only taps outside the faller count while it has blocks. The tap is ignored when it
			// lies above the topmost faller block found in its column.
			if (Faller.Blocks.Count > 0 &&
				Faller.Blocks.All(b => b.Coordinate != loc))
			{
				var highest = Faller.Blocks.Aggregate((a, b) => b == null || b.Coordinate.x != loc.x ? (a == null || a.Coordinate.x != loc.x ? b : a) : (a.Coordinate.y > b.Coordinate.y ? a : b));
				if (highest != null)
				{
					if (highest.Coordinate.y < loc.y)
					{
						return LevelInteractionResult.None;
					}
				}

				var obj = Grid[loc];
				// A toggleable cell becomes Basis, flips its state and snaps into its cell.
				// Enabled means Draw; disabled means Erase.
				if (obj.CanBeToggled)
				{
					obj.Type = BlockType.Basis;
					obj.Enabled = !obj.Enabled;
					obj.transform.localPosition = Grid.GetIndexLocation(loc);

					FireBlockToggleAttemptedEvent(obj, true);
					return obj.Enabled ? LevelInteractionResult.Draw : LevelInteractionResult.Erase;
				}
			
				// A failed toggle plays its sound only after the basic tutorial is done. The
				// attempt and failure event happen either way.
				if (_tutorialData.BasicTutorialCompleted.Value)
				{
					_audioManager.Play(AudioClipType.PurpleCell, true, 1f);
				}
				obj.AttemptToggle();
				FireBlockToggleAttemptedEvent(obj, false);
			}
			return LevelInteractionResult.None;
		}

		public bool RowHasBothBasisAndFaller(int y)
		{
			// NextBasis counts as faller, so a row with Basis and NextBasis blocks also returns
			// true.
			var hasBasis = false; var hasFaller = false;
			for (int x = 0; x < Grid.Dimensions.x; x++)
			{
				var currentBlock = Grid[x, y];
				var type = currentBlock.Type;
				if (type == BlockType.Faller || type == BlockType.NextBasis)
				{
					hasFaller = true;
				}
				else if(type == BlockType.Basis)
				{
					hasBasis = true;
				}
			}
			return hasBasis && hasFaller;
		}

		public void SetPaused(object source, bool b)
		{
			// Duplicate pauses and removals of absent sources are ignored. If sources A and B both
			// pause and only A resumes, the game stays paused and no event fires.
			var wasPaused = Paused;
			if (b)
			{
				if (_paused.Contains(source)) return;
				_paused.Add(source);
			}
			else
			{
				if (!_paused.Remove(source)) return;
			}
			if (wasPaused != Paused)
			{
				OnPauseChanged.SafeInvoke(b);
			}
		}

		public bool GetWaCBombDroppedStatus()
		{
			return IsWaCBombDropped;
		}

		public void SetWaCBombDroppedStatus(bool status)
		{
			IsWaCBombDropped = status;
		}

		public bool GetAdBombDroppedStatus()
		{
			return IsAdBombDropped;
		}

		public void SetAdBombDroppedStatus(bool status)
		{
			IsAdBombDropped = status;
		}

		public bool GetBlockBombDroppedStatus()
		{
			return IsBlockBombDropped;
		}

		public void SetBlockBombDroppedStatus(bool status)
		{
			IsBlockBombDropped = status;
		}

	}

	[Serializable]
	public class LevelBlocksData
	{
		public BlockSetData Faller;
		public BlockSetData Basis;
		/// <summary>
		/// The row at which the faller set is laid out in the grid.
		/// </summary>
		public int FallerSpawnOffset;
	}

	/// <summary>
	/// Zenject factory; InitLevel uses its Create to fill empty grid cells.
	/// </summary>
	public class BlockFactory : PlaceholderFactory<Block>
	{

	}
}
