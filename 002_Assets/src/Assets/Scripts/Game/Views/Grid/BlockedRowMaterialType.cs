/*
 * Material choice for a blocked row: Standard or Blinking, with None as zero.
 */
namespace Assets.Scripts.Game.Views.Grid
{
	public enum BlockedRowMaterialType 
	{
		None = 0,
		Standard = 1,
		Blinking = 2,
	}
}
