/*
 * Colours the grid's cells to mark blocked rows, triggers the row-clear animations, and gives
 * feedback when an unstable block is toggled. Initialize loads the materials, maps the child cells
 * into a width-by-height array and subscribes to level and game events. SetBlockedRowMaterials
 * then overrides each cell's material through that array. The unstable-block warning tints a
 * private copy of the blocked material and tweens it back. Vibration is switched off after a lost
 * level until the game is reset.
 */
using System;
using System.Linq;
using Assets.Plugins.Raldadex.Vibration;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.BatchMaterialSwitcher;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.Grid
{
    public class GridVisualizerView : MonoBehaviour
    {
        private static readonly int SingleRowAnimationTrigger = Animator.StringToHash("SingleClear");
        private static readonly int MultiRowAnimationTrigger = Animator.StringToHash("MultiClear");
        private static readonly int ResetTrigger = Animator.StringToHash("Reset");
        
        private const float AnimationDelay = 0.5f;
        private const float BlockedRowMaterialWarningColorRevertDuration = 2f;
        private static readonly Color BlockedRowMaterialWarningColor = new Color(0.44f, 0.00f, 0.0f);
        
        [SerializeField]
        private Material _blockedRowMaterialSource;
        [SerializeField]
        private Material _blinkingBlockedRowMaterial;

        private Material _blockedRowMaterial;

        private LevelManager _levelManager;
        private GameData _gameData;
        private VibrationController _vibrationController;
        private Vector2Int _dimensions;
        private BatchMaterialSwitchElement[,] _elements;
        private Animator _animator;
        private IDisposable _rowClearAnimationDisposable;
        private Tween _blockedRowMaterialTween;
        private Color _blockedRowMaterialDefaultColor;
        /// <summary>
        /// Cleared when a level is lost and set again on game reset; it gates the whole
        /// unstable-block warning, tint included.
        /// </summary>
        private bool _shouldVibrate;

        [Inject]
        public void Initialize(LevelManager levelManager, GameData gameData, VibrationController vibrationController)
        {
            _shouldVibrate = true;
            _blinkingBlockedRowMaterial = Resources.Load<Material>("Game/Material/BlinkingGridBlocked");
            _blockedRowMaterialSource = Resources.Load<Material>("Game/Material/GridBlocked");
            _levelManager = levelManager;
            _gameData = gameData;
            _vibrationController = vibrationController;
            _animator = GetComponentInChildren<Animator>();
            // Height is the child count divided by the width using integer division, so 205
            // children at width 10 give 20 rows and the last 5 children are never mapped.
            _dimensions = new Vector2Int(_gameData.Width, transform.childCount / _gameData.Width);
            _elements = new BatchMaterialSwitchElement[_dimensions.x, _dimensions.y];
            // The tinting below acts on this copy, so the loaded material asset keeps its own
            // colour; the default colour is read from the copy before any tint.
            _blockedRowMaterial = Instantiate(_blockedRowMaterialSource);
            _blockedRowMaterialDefaultColor = _blockedRowMaterial.color;
            for (int y = 0; y < _dimensions.y; y++)
            {
                for (int x = 0; x < _dimensions.x; x++)
                {
                    // Children are read row by row: at width 10, cell (3, 2) is child 23.
                    _elements[x,  y] = transform.GetChild(_dimensions.x * y + x).GetComponent<BatchMaterialSwitchElement>();
                }
            }
            
            _levelManager.OnRowsCleared += rowsInfo =>
            {
                // Cancels a still-pending trigger so only the latest clear animates, 0.5 s after
                // it; three or more rows use the multi-row trigger, one or two rows the single-row
                // one.
                _rowClearAnimationDisposable.SafeDispose();
                _rowClearAnimationDisposable = Observable.Timer(TimeSpan.FromSeconds(AnimationDelay)).Subscribe(l => { _animator.SetTrigger(rowsInfo.Rows.Count > 2 ? MultiRowAnimationTrigger : SingleRowAnimationTrigger); });
            };
            
            _levelManager.OnBlockedRowsUpdated += () =>
            {
                SetBlockedRowMaterials(BlockedRowMaterialType.Standard);
            };

            // Runs whether or not the toggle succeeded. Killing the running tween without
            // completing it lets a repeat restart the red tint and its 2 s fade from the warning
            // colour.
            _levelManager.OnBlockToggleAttempted += (block, success) =>
            {
                if (block.Type != BlockType.Unstable || !_shouldVibrate)
                {
                    return;
                }
                
                _blockedRowMaterialTween.Kill(false);
                _blockedRowMaterial.color = BlockedRowMaterialWarningColor;
                _blockedRowMaterialTween = _blockedRowMaterial.DOColor(_blockedRowMaterialDefaultColor, BlockedRowMaterialWarningColorRevertDuration);
                _vibrationController.Vibrate(250);
            };
            
            _levelManager.OnLevelOver += success =>
            {
                if (success)
                {
                    return;
                }
                
                // Stop vibrating when out of lives
                _shouldVibrate = false;
            };
            
            _gameData.OnGameReset += OnGameReset;
        }

        private void OnDestroy()
        {
            _rowClearAnimationDisposable.SafeDispose();
            _gameData.OnGameReset -= OnGameReset;
        }

        private void OnGameReset()
        {
            _shouldVibrate = true;
            _rowClearAnimationDisposable.SafeDispose();
            _animator.SetTrigger(ResetTrigger);
        }

        public void SetBlockedRowMaterials(BlockedRowMaterialType materialType)
        {
            // With no faller, or a faller with no blocks, the current overrides are left as they
            // are.
            if (_levelManager.Faller == null)
            {
                return;
            }
            
            if (_levelManager.Faller.Blocks.Count <= 0)
            {
                return;
            }
            Material newMaterial = materialType == BlockedRowMaterialType.Blinking ? _blinkingBlockedRowMaterial : _blockedRowMaterial;
            // The row of the lowest faller block minus 2 is passed to the grid. If that block is
            // at y 12 the grid gets 10, and a result of 4 paints rows 0 to 4 while every row above
            // loses its override. A negative result clears all rows.
            int highestBlockedRowIndex = _levelManager.Grid.FindHighestClosedRow(_levelManager.Faller.Blocks.Min(block => block.Coordinate.y) - 2);
            for (int x = 0; x < _dimensions.x; x++)
            {
                for (int y = 0; y < _dimensions.y; y++)
                {
                    _elements[x, y].SetOverrideMaterial(y <= highestBlockedRowIndex ? newMaterial : null);
                }
            }
        }
    }
}
