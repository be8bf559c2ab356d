/*
 * A level manager where tapping above the faller stacks a new block on its column. The cell just
 * above the topmost faller block there is enabled as Topping and joins the faller. Any other tap
 * goes to the base Interact.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Helpers.Util;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Models.Levels.Types
{
	public class TopAligningLevelManager : BasicLevelManager
	{

		public override LevelInteractionResult Interact(Vector2Int loc)
		{
			if (PostRound) return LevelInteractionResult.None;
			if (Paused) return LevelInteractionResult.None;
			// Seeded with null, so the result is null when the faller has no block in the tapped
			// column and the tap falls through to the base.
			var highest = Faller.Blocks.Aggregate((BlockData) null, (a, b) => b == null || b.Coordinate.x != loc.x ? a : (a == null ? b : (a.Coordinate.y > b.Coordinate.y ? a : b)));
			if (highest != null)
			{
				if (highest.Coordinate.y < loc.y)
				{
					var newBlockLoc = highest.Coordinate + Vector2Int.up;
					var block = Grid[newBlockLoc];
					Faller.Blocks.Add(new BlockData {Block = block, Coordinate = newBlockLoc});
					// Joining Faller.Blocks means the new block moves with the faller from the
					// next drop on.
					block.Type = BlockType.Topping;
					block.Enabled = true;
					FireBlockToggleAttemptedEvent(block, true);
					return LevelInteractionResult.Drop;
				}
			}
			return base.Interact(loc);
		}
	}
}
