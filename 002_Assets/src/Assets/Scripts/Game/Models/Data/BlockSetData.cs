/*
 * A serializable grid of cells, each with an existence flag and a durability, stored as a
 * row-major flat array. It comes with helpers to fill, read, write and copy the grid.
 */
using System;
using Assets.Scripts.Game.Models.Blocks;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Data
{
	[Serializable]
	public class BlockInfo
	{
		public bool Exists;
		public int Durability;
	}

	[Serializable]
	public class BlockSetData
	{
		public Vector2Int Dimensions;
		// manually flattened 2d array
		public BlockInfo[] BlockInfos;

		public void InitializeAll(Vector2Int dimensions, bool initialState = false)
		{
			Dimensions = dimensions;
			BlockInfos = new BlockInfo[dimensions.x * dimensions.y];
			for (var i = 0; i < BlockInfos.Length; i++)
			{
				BlockInfos[i] = new BlockInfo {Exists = initialState};
			}
		}

		public BlockInfo GetBlockInfo(Vector2Int index)
		{
			// Cell (x, y) lives at y * width + x, so with Dimensions (4, 3) the cell (1, 2) is
			// index 9. The x is not checked against the width, so callers must keep it in range.
			return BlockInfos[index.y * Dimensions.x + index.x];
		}

		public void SetBlockInfo(Vector2Int index, BlockInfo block)
		{
			BlockInfos[index.y * Dimensions.x + index.x] = block;
		}

		public BlockSetData Clone()
		{
			// Each clone cell is a new BlockInfo object, so edits to the copy leave this set
			// untouched.
			var blockSetData = new BlockSetData {BlockInfos = new BlockInfo[BlockInfos.Length]};
			for (var i = 0; i < blockSetData.BlockInfos.Length; i++)
			{
				blockSetData.BlockInfos[i] = new BlockInfo()
				{
					Exists = BlockInfos[i].Exists
				};
			}
			blockSetData.Dimensions = Dimensions;
			return blockSetData;
		}
	}
}
