/*
 * Runs the bottom popup that sells the no-ads purchase. Show opens it only when there is a
 * connection and a localized price; otherwise it shows the no-internet popup instead. BuyClicked
 * locks both buttons, shows a spinning loading icon and starts the purchase. The static completed
 * and failed events from PurchaseManager then unlock the buttons, open the success or failed popup
 * and hide this one.
 */
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Views.UI.MainMenu;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Utility;
using Assets.Scripts.Payment;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.General
{
    public class NoAdsPopupView : BottomPopup
    {
        [SerializeField] public PaymentSuccessPopup _paymentSuccessPopup;
        [SerializeField] private PaymentFailedPopup _paymentFailedPopup;
        private PurchaseManager _iapManager;
        [SerializeField] private NoInternetPopupView _noInternetPopupView;
        private AnalyticsController _analyticsController;

        [SerializeField] private Button _noAdsButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Transform _loadingIcon;
        [SerializeField] private Text _priceText;
        /// <summary>
        /// Rotation rate of the loading icon, scaled per frame in Update.
        /// </summary>
        public float speed;

        [Inject]
        public void Initialize(PurchaseManager iapManager, AnalyticsController analyticsController)
        {
            _iapManager = iapManager;
            _analyticsController = analyticsController;
        }

        private void OnDestroy()
        {
            // The purchase events are static, so handlers left attached would keep referencing and
            // running on this destroyed object.
            PurchaseManager.PurchaseCompletedEvent -= PurchaseCompleted;
            PurchaseManager.PurchaseFailedEvent -= PurchaseFailed;
        }

        public void BuyClicked()
        {
            // Both buttons are locked first so a second tap cannot start another purchase while
            // one is pending. The no-connection branch and both purchase callbacks unlock them
            // again.
            _noAdsButton.interactable = false;
            _cancelButton.interactable = false;

            if (!PliqUtils.HasInternetConnection())
            {
                _noAdsButton.interactable = true;
                _cancelButton.interactable = true;
                _noInternetPopupView.Show();
                Hide();
                return;
            }

            _loadingIcon.gameObject.SetActive(true);
            // Removing before adding leaves exactly one subscription per handler, so repeated taps
            // never make a callback run several times.
            PurchaseManager.PurchaseCompletedEvent -= PurchaseCompleted;
            PurchaseManager.PurchaseFailedEvent -= PurchaseFailed;
            PurchaseManager.PurchaseCompletedEvent += PurchaseCompleted;
            PurchaseManager.PurchaseFailedEvent += PurchaseFailed;
            _iapManager.BuyNonConsumable();
        }

        public void SetPrice(string price)
        {
            _priceText.text = price;
        }

        public override void Show()
        {
            if (!PliqUtils.HasInternetConnection())
            {
                _noInternetPopupView.Show();
                return;
            }

            string price = _iapManager.GetNoAdLocalizedPrice();

            // A null price is handled like a missing connection: the no-internet popup opens and
            // this popup stays closed.
            if (price == null)
            {
                _noInternetPopupView.Show();
                return;
            }

            // Analytics is recorded only once both checks pass and the popup actually opens.
            _analyticsController.NoAdButtonClicked();
            SetPrice(price);
            _loadingIcon.gameObject.SetActive(false);
            base.Show();
        }

        public override void Hide()
        {
            _loadingIcon.gameObject.SetActive(false);
            base.Hide();
        }

        private void Update()
        {
            if (!_loadingIcon.gameObject.activeSelf)
            {
                return;
            }

            Vector3 euler = _loadingIcon.transform.localEulerAngles;
            // While the icon is active, each frame adds speed times 0.02 degrees to its z
            // rotation; with speed 100 that is 2 degrees per frame.
            euler.z += speed * 0.02f;
            _loadingIcon.localEulerAngles = euler;
        }

        /// <summary>
        /// Both callbacks ignore the status flag. Which event fired decides between the success and
        /// failed popups.
        /// </summary>
        private void PurchaseCompleted(bool status)
        {
            _noAdsButton.interactable = true;
            _cancelButton.interactable = true;
            _paymentSuccessPopup.Show();
            _loadingIcon.gameObject.SetActive(false);
            Hide();
        }

        private void PurchaseFailed(bool status)
        {
            _noAdsButton.interactable = true;
            _cancelButton.interactable = true;
            _paymentFailedPopup.Show();
            _loadingIcon.gameObject.SetActive(false);
            Hide();
        }
    }
}
