/*
 * Picks the first scene to open after common loading: the main menu, or the game scene in tutorial
 * mode while the basic tutorial is not completed. It waits out any scene load already running on
 * the loading view, then asks that view to load the chosen scene and destroys itself in the
 * completion callback.
 */
using System.Collections;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    public class PostCommonLoadController : MonoBehaviour
    {
        private LoadingView _loadingView;
        private GameData _gameData;
        private TutorialData _tutorialData;

        [Inject]
        public void Initialize(LoadingView loadingView, GameData gameData, TutorialData tutorialData)
        {
            _loadingView = loadingView;
            _gameData = gameData;
            _tutorialData = tutorialData;
        }

        private void Start()
        {
            // Keeps this object, and with it the running coroutine, alive when the Single-mode
            // load unloads the current scene.
            DontDestroyOnLoad(gameObject);
            StartCoroutine(LoadGameScene());
        }

        private IEnumerator LoadGameScene()
        {
            var nextScene = SceneType.MainMenu;
            if (!_tutorialData.BasicTutorialCompleted.Value)
            {
                nextScene = SceneType.Game;
                _gameData.GameMode.Value = GameMode.Tutorial;
            }

            // Polls every 0.1 s so the new load does not start while the view reports another
            // scene still loading.
            while (_loadingView.IsSceneLoading)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            StartCoroutine(_loadingView.LoadSceneCoroutine(nextScene, LoadSceneMode.Single, () =>
                {
                    Destroy(gameObject);
                }));
        }
    }
}
