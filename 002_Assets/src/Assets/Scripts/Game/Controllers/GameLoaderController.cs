/*
 * Keeps itself alive across a scene change, starts the injected loading view's coroutine with the
 * configured target scene and load mode, and destroys itself in that coroutine's completion
 * callback.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    public class GameLoaderController : MonoBehaviour
    {
        public SceneType NextScene;

        public LoadSceneMode LoadMode;

        LoadingView _loadingView;

        

        [Inject]
        public void Initialize(LoadingView loadingView)
        {
            _loadingView = loadingView;
        }

        private void Start()
        {
            // Without this, a Single-mode load would destroy this object and stop the coroutine it
            // runs before the load finishes.
            DontDestroyOnLoad(gameObject);
            
            StartCoroutine(
                _loadingView.LoadSceneCoroutine(
                    NextScene,
                    LoadMode,
                    () => { Destroy(gameObject); }
                    ));
        }
    }
}
