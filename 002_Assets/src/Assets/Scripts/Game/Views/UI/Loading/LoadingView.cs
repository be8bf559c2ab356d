/*
 * Base class for loading screens that swap scenes behind them; subclasses decide how the screen is
 * shown and hidden. LoadSceneCoroutine shows the screen, unloads the active scene and records the
 * new one in SceneData. It also frees unused assets and tweens, waits for the async load, then
 * hides the screen and runs the callback.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.Loading
{
    public abstract class LoadingView : MonoBehaviour
    {
        public bool IsSceneLoading;

        protected SceneData SceneData { get; private set; }

        [Inject]
        public void InitializeLoading(SceneData sceneData)
        {
            SceneData = sceneData;
        }

        public abstract void ShowLoading();
        public abstract void HideLoading();

        public IEnumerator LoadSceneCoroutine(SceneType scene, LoadSceneMode mode = LoadSceneMode.Single, Action callback = null)
        {
            // A call made while a load is in progress ends at once and never runs its callback.
            if (IsSceneLoading)
            {
                yield break;
            }
            IsSceneLoading = true;

            ShowLoading();
            // Waiting to the end of the frame lets the loading screen render before the scene is
            // torn down.
            yield return new WaitForEndOfFrame();

            var prevScene = SceneManager.GetActiveScene();
            SceneManager.UnloadSceneAsync(prevScene);

            SceneData.CurrentScene = scene;
            Resources.UnloadUnusedAssets();
            GC.Collect();
            // Every DOTween tween is killed so none keeps animating objects of the scene being
            // unloaded.
            DOTween.KillAll();
            // The scene is loaded by the enum member's name, so each SceneType member must match a
            // scene name in the build.
            var async = SceneManager.LoadSceneAsync(scene.ToString(), mode);

            yield return new WaitUntil(() => async.isDone);
            yield return new WaitForEndOfFrame();

            IsSceneLoading = false;
            HideLoading();
            callback.SafeInvoke();
        }
    }
}
