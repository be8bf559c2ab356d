/*
 * Shows floating "+N" score texts from pooled text objects: one for each scoring cleared row, one
 * for each destroyed hard block, and one rising from the drop button after an instant drop. Row
 * texts only display the points, while hard-block and instant-drop texts also add their points to
 * the score display. Row and hard-block texts are skipped in Speed mode. Each text is recycled
 * when its tween sequence ends, and every sequence runs independent of time scale.
 */
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Helpers.Pool;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.Levels.Row
{
	public class ScoreView : MonoBehaviour
	{
		private const float Delay = 0.25f;
		private const float FadeDuration = 0.25f;
		private const float RowWipeScoreReachDuration = 0.25f;
		private const float BlockDestroyScoreReachDuration = 0.5f;
		private const float InBetweenScoreReachDelay = 0.25f;
		private const float ScaleInDuration = 0.125f;
		private const float DropScoreOffset = 1f;
		private const float DropScoreDuration = 1f;

		[SerializeField]
		private RectTransform _dropButton;
		[SerializeField]
		private GameObject _textPrefab;

		private ScoreDisplayView _scoreDisplayView;
		private GameData _gameData;
		private LevelManager _levelManager;
		private IPoolManager _poolManager;

		[Inject]
		public void Initialize(LevelManager levelManager, GameData gameData, IPoolManager poolManager, ScoreDisplayView scoreDisplayView)
		{
			_levelManager = levelManager;
			_poolManager = poolManager;
			_gameData = gameData;
			_scoreDisplayView = scoreDisplayView;
			
			_levelManager.OnRowsCleared += OnRowsCleared;
			_levelManager.OnInstantDrop += OnInstantDrop;
			Block.BlockDestroyed += OnBlockDestroyed;
		}

		/// <summary>
		/// Block.BlockDestroyed is static and outlives this view, so the handler has to be removed
		/// here.
		/// </summary>
		private void OnDestroy()
		{
			Block.BlockDestroyed -= OnBlockDestroyed;
		}

		private void OnRowsCleared(RowsClearedInfo rowsClearedInfo)
		{
			if (_gameData.GameMode.Value == GameMode.Speed)
			{
				return;
			}

			// rowPoints follows the rows' order; i only advances for rows that show text, and
			// staggers their pop-ins.
			int[] rowPoints = GameRules.CalculateRowPoints(rowsClearedInfo);

			int i = 0;
			int rowIndex = 0;
			foreach (RowInfo row in rowsClearedInfo.Rows)
			{
				TextMeshPro textMesh;
				int points = rowPoints[rowIndex++];
				if (points == 0)
				{
					continue;
				}
				
				textMesh = _poolManager.Spawn(_textPrefab, transform).GetComponent<TextMeshPro>();
				textMesh.text = "+" + points;
				// Only the row's height is used; x is set to 0.
				Vector2 location = _levelManager.Grid.GetIndexLocation(new Vector2Int(0, row.Y));
				location.x = 0;
				textMesh.transform.position = location;
				// The text stays invisible until its scale-in starts after 0.25 + 0.25 × i s, so
				// the third shown row pops in at 0.75 s. It then shrinks back to normal size and
				// fades, taking 0.25 s for each step.
				textMesh.alpha = 0;
				
				Sequence textSequence = DOTween.Sequence()
					.Append(textMesh.transform.DOScale(Vector3.one * 2f, ScaleInDuration).SetEase(Ease.OutElastic).SetDelay(Delay + FadeDuration * i).SetEase(Ease.OutElastic, 1f, 0f)
						.OnStart(() => { textMesh.alpha = 1f; }))
					.Append(textMesh.transform.DOScale(Vector3.one, FadeDuration))
					.Append(textMesh.DOFade(0f, FadeDuration))
					.OnComplete(() => { _poolManager.Recycle(textMesh.gameObject); });
				textSequence.SetUpdate(true);
				i++;
			}
		}

		private void OnBlockDestroyed(Block block)
		{
			if (_gameData.GameMode.Value == GameMode.Speed)
			{
				return;
			}
			
			if (block.BlockExtension is HardBlockExtension hardBlockExtension)
			{
				// Points depend on the block's starting durability and are added once the text
				// finishes growing, 0.5 s in, before it fades.
				int scoreAddition = GameRules.CalculateHardBlockPoints(hardBlockExtension.StartDurability);
				TextMeshPro textMesh = _poolManager.Spawn(_textPrefab, transform).GetComponent<TextMeshPro>();
				textMesh.text = "+" + scoreAddition;
				textMesh.transform.position = _levelManager.Grid.GetIndexLocation(block.GridIndex);
				textMesh.alpha = 1;
				
				DOTween.Sequence().Append(textMesh.transform.DOScale(Vector3.one * 2f, BlockDestroyScoreReachDuration)
					.OnComplete(() => { _scoreDisplayView.AddScore(scoreAddition); }))
						.Append(textMesh.DOFade(0f, FadeDuration))
						.OnComplete(() => { _poolManager.Recycle(textMesh.gameObject); })
						.SetUpdate(true);
			}
		}

		private void OnInstantDrop()
		{
			int points = GameRules.CalculateInstantDropPoints(_levelManager.GridSpaceTraveled);
			TextMeshPro textMesh = _poolManager.Spawn(_textPrefab, transform).GetComponent<TextMeshPro>();
			textMesh.transform.position = _dropButton.position;
			textMesh.text = "+0";
			textMesh.alpha = 1;

			// Moves the text up 1 unit over 1 s.
			Tweener movementTween = textMesh.transform.DOMoveY(DropScoreOffset, DropScoreDuration).SetRelative();
			float accumulatedScore = 0f;
			movementTween.OnUpdate(() =>
			{
				// Mathf.Lerp clamps its factor, so the count reaches the full value a quarter of
				// the way through the tween: for 40 points it shows 16 at 10% and 40 from 25% on.
				// Each update adds only the change since the previous update.
				float position = Mathf.Lerp(0, points, movementTween.ElapsedPercentage() * 4f);
				textMesh.text = "+" + Mathf.RoundToInt(position);
				_scoreDisplayView.AddScore(position - accumulatedScore);
				accumulatedScore = position;
			}).OnComplete(() =>
			{
				// Adds whatever the updates had not yet added, so the total added equals points.
				_scoreDisplayView.AddScore(points - accumulatedScore);
			});
				
			DOTween.Sequence().Append(movementTween)
				.Append(textMesh.DOFade(0f, FadeDuration))
				.OnComplete(() => { _poolManager.Recycle(textMesh.gameObject); })
				.SetUpdate(true);
		}
	}
}
