/*
 * Binds the main menu scene's inspector-assigned popups, views and controllers into the scene
 * container, each by its own concrete type, so menu objects can inject them while this scene is
 * loaded. Several of these types are also bound by the game scene's installer, and each scene's
 * container supplies its own instance.
 */
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Views.UI.General;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Payment;
using UnityEngine;

namespace Assets.Scripts.Injection
{
	using Zenject;

	public class MainMenuInstaller : MonoInstaller
	{
		public Dimmer Dimmer;
		public ContinuePopupView ContinuePopupView;
		public ChangeUserNameView ChangeUserNameView;
		public GenericPopup GenericPopup;
		public SettingsView SettingsView;
		public LoginFailedPopupView LoginFailedPopupView;
		public ProcessWillBeDeletedPopup ProcessWillBeDeletedPopup;
		public PaymentFailedPopup PaymentFailedPopup;
		public PaymentSuccessPopup PaymentSuccessPopup;
		public NoAdsPopupView NoAdsPopupView;
		public ScheduledPopupsController ScheduledPopupsController;
		public MainMenuController MainMenuController;
		public NoInternetPopupView NoInternetPopupView;
		public NewVersionView NewVersionView;
		public LoginFacebookPopUp LoginFacebookPopUp;
		public NotificationGenericPopup NotificationGenericPopup;
		public RateUsGenericPopup RateUsGenericPopup;
		
		public override void InstallBindings()
		{
			// Unlike the game scene, no second dimmer is bound here, so every Dimmer injection in
			// this scene receives this one.
			Container.BindInstance(Dimmer);
			Container.BindInstance(ContinuePopupView);
			Container.BindInstance(this.ChangeUserNameView);
			Container.BindInstance(GenericPopup);
			Container.BindInstance(SettingsView);
			Container.BindInstance(LoginFailedPopupView);
			Container.BindInstance(this.ProcessWillBeDeletedPopup);
			Container.BindInstance(NoAdsPopupView);
			Container.BindInstance(PaymentFailedPopup);
			Container.BindInstance(PaymentSuccessPopup);
			// These are bound as existing instances without AsSingle; Zenject still hands out the
			// same object each time, because a bound instance is never recreated.
			Container.BindInstance(ScheduledPopupsController);
			Container.BindInstance(MainMenuController);
			Container.BindInstance(NoInternetPopupView);
			Container.BindInstance(this.NewVersionView);
			Container.BindInstance(LoginFacebookPopUp);
			Container.BindInstance(this.RateUsGenericPopup);
			Container.BindInstance(this.NotificationGenericPopup);
		}
	}
}
