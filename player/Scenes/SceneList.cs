// The build list of the player: the four scenes in build order (names as SceneType names them) and
// the Resources the code loads.
using Assets.Scripts.Game.Models.Data;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class SceneList
    {
        public static void Register()
        {
            SceneManager.RegisterScene(SceneType.Loader.ToString(), LoaderScene.Build);
            SceneManager.RegisterScene(SceneType.Common.ToString(), CommonScene.Build);
            SceneManager.RegisterScene(SceneType.MainMenu.ToString(), MainMenuScene.Build);
            SceneManager.RegisterScene(SceneType.Game.ToString(), GameScene.Build);
            Prefabs.Register();
        }
    }
}
