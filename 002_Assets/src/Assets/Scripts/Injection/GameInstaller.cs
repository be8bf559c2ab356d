/*
 * Binds the game scene's inspector-assigned views and models into the scene container, plus a
 * factory that builds blocks from a prefab loaded from Resources. These bindings go on Container
 * itself, so they exist only while this scene's context lives. Most objects are bound by their
 * concrete type; the pool manager is exposed through its interface, and the top dimmer is offered
 * only to selected popups.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Ads;
using Assets.Scripts.Game.Models.Bombs;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Pool;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Game.Views.Grid;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Game.Views.UI.General;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Game.Views.UI.Tutorial;
using UnityEngine;
using Assets.Scripts.Game.Models.Liquids;

namespace Assets.Scripts.Injection
{
	using Zenject;

	public class GameInstaller : MonoInstaller
	{
		public LevelManager LevelManager;
		public GameController GameController;
		public Dimmer Dimmer;
		public GameOverView GameOverView;
		public WatchAdPopup WatchAdPopup;
		public NoInternetPopupView NoInternetPopup;
		public TutorialPopup TutorialPopup;
		public Dimmer TopDimmer;
		public CreaPoolManager CreaPoolManager;
		public Liquid Liquid;
		public BlockBomb BlockBomb;
		public AtomBomb AtomBomb;
		public ScoreDisplayView ScoreDisplayView;
		public BlockAd BlockAd;
		public InGameAdBomb InGameAdBomb;
		public GridVisualizerView GridVisualizerView;
		public ThanksForWatchingView ThanksForWatchingView;
		public UserAgreementPopupView UserAgreementPopupView;
		public ChangeUserNameView ChangeUserNameView;
		public LoginFailedPopupView LoginFailedPopupView;
		public PaymentFailedPopup PaymentFailedPopup;
		public PaymentSuccessPopup PaymentSuccessPopup;
		public NoAdsPopupView NoAdsPopupView;
		public NewVersionView NewVersionView;

		private GameObject _blockPrefab;

		public override void InstallBindings()
		{
			// The prefab must sit at this path under a Resources folder; Resources.Load returns
			// null otherwise.
			_blockPrefab = Resources.Load<GameObject>("Game/SpineBlock");
			Container.BindInstance(LevelManager).AsSingle();
			Container.BindInstance(GameOverView);
			Container.BindInstance(WatchAdPopup);
			Container.BindInstance(NoInternetPopup);
			Container.BindInstance(GameController).AsSingle();
			Container.Bind<BlockViewData>().AsSingle();

			// Each factory call instantiates a new copy of the prefab, returns its Block component
			// and parents it under the grid; the lambda reads LevelManager.Grid at creation time,
			// so the grid must exist by then.
			Container.BindFactory<Block, BlockFactory>()
				.FromComponentInNewPrefab(_blockPrefab)
				.UnderTransform(context => LevelManager.Grid.transform);

			// The three popups that have a conditional TopDimmer binding receive TopDimmer
			// instead, because Zenject prefers a matching conditional binding; all other
			// injections get this Dimmer.
			Container.BindInstance(Dimmer).AsCached();
			// Consumers ask for IPoolManager, not for the concrete pool class.
			Container.BindInstance<IPoolManager>(CreaPoolManager);
			Container.BindInstance(Liquid);
			Container.BindInstance(BlockBomb);
			Container.BindInstance(AtomBomb);
			Container.BindInstance(TutorialPopup);
			Container.BindInstance(ScoreDisplayView);
			Container.BindInstance(BlockAd);
			Container.BindInstance(InGameAdBomb);

			Container.BindInstance(TopDimmer).WhenInjectedInto<NoAdsPopupView>();
			Container.BindInstance(TopDimmer).WhenInjectedInto<NoInternetPopupView>();
			Container.BindInstance(GridVisualizerView);
			Container.BindInstance(NoAdsPopupView);
			Container.BindInstance(ThanksForWatchingView);
			Container.BindInstance(UserAgreementPopupView);
			Container.BindInstance(this.ChangeUserNameView);
			Container.BindInstance(LoginFailedPopupView);
			Container.BindInstance(PaymentFailedPopup);
			Container.BindInstance(PaymentSuccessPopup);
			Container.BindInstance(TopDimmer).WhenInjectedInto<LoginFailedPopupView>();
			Container.BindInstance(this.NewVersionView);
		}
	}
}
