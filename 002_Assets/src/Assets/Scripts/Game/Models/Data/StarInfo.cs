/*
 * Pairs a source Block with an int amount; as a struct, assignment copies both fields.
 */
using Assets.Scripts.Game.Models.Blocks;

namespace Assets.Scripts.Game.Models.Data
{
	public struct StarInfo
	{
		public Block Source;
		public int Amount;
	}
}
