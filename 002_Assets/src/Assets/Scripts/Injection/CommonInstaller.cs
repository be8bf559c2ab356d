/*
 * Registers services shared by all scenes in the parent project container, so they outlive the
 * scene that holds this installer. Bindings marked AsSingle alone are built on first injection.
 * The NonLazy ones that are followed by Resolve are constructed right after binding, so their
 * constructors run during installation in the order listed. Scene objects assigned in the
 * inspector are kept across scene loads and bound as instances.
 */
using System.Collections.Generic;
using Assets.Scripts.Ads;
using Assets.Scripts.Data;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Request;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Notification;
using Assets.Scripts.Payment;
using Assets.Scripts.Social;
using Assets.Plugins.Raldadex.Vibration;
using Assets.Plugins.Raldadex.Analytics.Firebase;
using Raldadex.Analytics;
using Raldadex.Analytics.Combined;
using Raldadex.Analytics.Firebase;
using Raldadex.Analytics.Unity;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Injection
{
    public class CommonInstaller : MonoInstaller
    {
        [SerializeField]
        private AudioManager _audioManager;

        [SerializeField]
        private OneSignalManager _oneSignalManager;

        [SerializeField]
        private Sprite[] _badges;

        [SerializeField]
        private FacebookFriendsAvatarController _facebookFriendsAvatarController;

        public override void InstallBindings() // Bind in order of execution.
        {
            // The first parent container is the project-wide one; bindings made on Container
            // itself would vanish together with this scene.
            var projectContainer = Container.ParentContainers[0]; // Bind in ProjectContext.
            projectContainer.Bind<SavableLevelStateData>().AsSingle();
            projectContainer.Bind<GameData>().AsSingle();
            projectContainer.Bind<ScreenData>().AsSingle();
            projectContainer.Bind<VibrationController>().AsSingle();

            // Scene objects bound into the project container outlive the Common scene.
            DontDestroyOnLoad(_audioManager.gameObject);
            DontDestroyOnLoad(_facebookFriendsAvatarController.gameObject);
            DontDestroyOnLoad(_oneSignalManager.gameObject);
            projectContainer.BindInstance(_audioManager).AsSingle();
            projectContainer.Bind<AudioFadeManager>().AsSingle();

            // These three services are built by hand so they share one init object; the init
            // object and the remote config manager are marked NonLazy.
            var firebaseInit = new FirebaseInit();
            projectContainer.BindInstance(firebaseInit).NonLazy();
            var firebaseRcManager = new FirebaseRemoteConfigManager(firebaseInit);
            projectContainer.BindInstance(firebaseRcManager).NonLazy();
            var firebase = new FirebaseAnalyticsManager(firebaseInit);
            projectContainer.BindInstance(firebase);
            // Injecting IAnalyticsManager yields one combined manager, built from the Firebase
            // manager above and a new Unity Analytics manager.
            projectContainer.BindInstance<IAnalyticsManager>(new CombinedAnalyticsManager(firebase, new UnityAnalyticsManager())).AsSingle();

            // The sprite list is offered only to BadgeViewData, so other IList<Sprite> requests do
            // not receive it.
            projectContainer.BindInstance<IList<Sprite>>(_badges).WhenInjectedInto<BadgeViewData>();
            projectContainer.Bind<BadgeViewData>().AsSingle();
            projectContainer.Bind<TutorialData>().AsSingle();
            projectContainer.Bind<AdData>().AsSingle();
            projectContainer.Bind<AdManager>().AsSingle().NonLazy();
            // Resolving here constructs the manager on the spot, so everything it depends on must
            // already be bound above this line; a binding moved below it cannot be found at this
            // point.
            projectContainer.Resolve<AdManager>();
            projectContainer.Bind<PlayerPrefsManager>().AsSingle().NonLazy();
            projectContainer.Resolve<PlayerPrefsManager>();

            projectContainer.BindInstance(_facebookFriendsAvatarController).AsSingle();
            projectContainer.Bind<SocialController>().AsSingle().NonLazy();
            projectContainer.Resolve<SocialController>();

            projectContainer.Bind<GameConfigManager>().AsSingle();
            projectContainer.Bind<UserDataManager>().AsSingle();

            // The config and user data managers just above are created on first injection, which
            // may be this resolve.
            projectContainer.Bind<DataController>().AsSingle().NonLazy();
            projectContainer.Resolve<DataController>();
            projectContainer.Bind<RankingManager>().AsSingle().NonLazy();
            projectContainer.Resolve<RankingManager>();

            projectContainer.BindInstance(_oneSignalManager).AsSingle();
            
            projectContainer.Bind<AnalyticsController>().AsSingle().NonLazy();
            projectContainer.Resolve<AnalyticsController>();
            
            // Resolved last, so it is constructed after the analytics, data and social services
            // above.
            projectContainer.Bind<PurchaseManager>().AsSingle().NonLazy();
            projectContainer.Resolve<PurchaseManager>();
        }
    }
}
