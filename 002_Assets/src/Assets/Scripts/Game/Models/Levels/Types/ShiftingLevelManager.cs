/*
 * A level manager that banks finished rows when a round ends. Rows below the lowest incomplete row
 * leave the grid, are parented under OldBlocksParent and marked Solidated. The level is raised by
 * their height and the remaining enabled blocks shift down by the same count, so nothing moves on
 * screen. ResetLevel also destroys the banked blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Models.Levels.Types;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Levels.Types
{
	public class ShiftingLevelManager : BasicLevelManager
	{
		public Transform OldBlocksParent;
		public override void ResetLevel()
		{
			base.ResetLevel();
			foreach (Transform child in OldBlocksParent)
			{
				Destroy(child.gameObject);
			}
		}
		public override IEnumerator LevelComplete(Action<bool> successCallback)
		{
			// Rows from 0 up to, but not including, this row are treated as finished and removed.
			var lowestRow = Grid.FindLowestIncompleteRow();
			for (int y = 0; y < lowestRow; y++)
			{
				for (int x = 0; x < Grid.Dimensions.x; x++)
				{
					var block = Grid[x, y];
					block.transform.localPosition = Grid.GetIndexLocation(new Vector2Int(x, y));
					block.transform.SetParent(OldBlocksParent);
					block.Type = BlockType.Solidated;
					Grid[x, y] = null;
				}
			}
			// With lowestRow 2, the level rises two cell heights while the blocks drop two rows,
			// so each block keeps its on-screen place.
			transform.localPosition += Grid.SizePerElement.y*Vector3.up*lowestRow;

			var shift = new List<Vector2Int>();
			for (int y = 0; y < Grid.Dimensions.y; y++)
			{
				for (int x = 0; x < Grid.Dimensions.x; x++)
				{
					var b = Grid[x, y];
					if (b==null||!b.Enabled) continue;
					shift.Add(new Vector2Int(x,y));
				}
			}
			if (lowestRow>0)
			{
				// Listeners are told only after the grid shift, and positions are snapped to their
				// cells before a one-frame wait.
				Grid.Shift(new Vector2Int(0, -lowestRow), shift);
				FireShiftEvent();
				foreach (var sh in shift)
				{
					Grid[sh].transform.localPosition = Grid.GetIndexLocation(sh);
				}
				yield return null;
			}
			yield return base.LevelComplete(successCallback);
		}
	}
}
