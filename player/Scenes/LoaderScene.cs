// Build scene 0: the opening logo, then the loader that takes the game to the Common scene.
using Assets.Scripts;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Views.UI.Loading;
using Assets.Scripts.Injection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    public static class LoaderScene
    {
        public static void Build()
        {
            var installer = Context<LoadingInstaller>();
            Obj("GameInitializationController", null, typeof(GameInitializationController));

            // The loading overlay outlives every scene (it calls DontDestroyOnLoad itself).
            var loading = Obj("LoadingView", null, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(StandardLoadingView));
            // The overlay sorts at 100, so it draws above canvases with a lower sorting order.
            loading.GetComponent<Canvas>().sortingOrder = 100;
            // The fade starts fully transparent so it does not hide the opening logo; it spans the
            // whole 1080 by 1920 layout.
            UI("Fade", loading.transform, 0, 0, 1080, 1920, typeof(CanvasGroup), typeof(Image)).GetComponent<CanvasGroup>().alpha = 0f;
            installer.LoadingView = loading.GetComponent<StandardLoadingView>();
            installer.InternetConnection = Obj("InternetConnection", null, typeof(InternetConnection)).GetComponent<InternetConnection>();

            var loader = Obj("GameLoaderController", null, typeof(GameLoaderController)).GetComponent<GameLoaderController>();
            loader.NextScene = SceneType.Common;
            loader.LoadMode = LoadSceneMode.Single;
            // The loader starts inactive so nothing moves toward Common while the logo plays.
            loader.gameObject.SetActive(false);

            var camera = MainCamera(new Vector3(0, 0, -10), 5f, typeof(AudioSource), typeof(OpeningLogoController));
            var logo = camera.GetComponent<OpeningLogoController>();
            logo.Animation = "Logo";
            logo.TargetBackColor = Color.black;
            logo.AudioSource = camera.GetComponent<AudioSource>();
            logo.OriginalLogo = Obj("OriginalLogo", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            logo.Skeleton1 = Obj("LogoSkeleton1", null, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
            logo.Skeleton2 = Obj("LogoSkeleton2", null, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
            // This listener is the only thing here that turns the loader on, so the logo has to
            // reach its end first.
            logo.DoAfter.AddListener(() => loader.gameObject.SetActive(true));

            FillBlanks(camera.gameObject);
        }
    }
}
