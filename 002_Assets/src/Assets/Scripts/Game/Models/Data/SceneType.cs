/*
 * Scene kinds valued 0–3; Loader is zero and so an unset field's default.
 */
namespace Assets.Scripts.Game.Models.Data
{
	public enum SceneType 
	{
        Loader = 0,
        Common = 1,
		MainMenu = 2,
		Game = 3
	}
}
